/*
 * Captures Trace output with a listener and checks the registration messages written when
 * CtrMiniXna is created and disposed. At run time only the AsmControl check for MideVan.XnaScena
 * appears. Under a design-time license context the FlightControl check for MideVan.CtrMiniXna
 * appears as well. The finally block restores the license context and removes the listener so
 * later tests see neither.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Text;
using MideVan;
using Xunit;

public class RegistrazioneTest
{
    /// <summary>
    /// Collects every Write and WriteLine into one buffer for Contains checks.
    /// </summary>
    sealed class Ascolto : TraceListener
    {
        public readonly StringBuilder Testo = new StringBuilder();
        public override void Write(string message) { Testo.Append(message); }
        public override void WriteLine(string message) { Testo.AppendLine(message); }
    }

    [Fact]
    public void ControlliDiRegistrazioneEseguiti()
    {
        Ascolto a = new Ascolto();
        Trace.Listeners.Add(a);
        LicenseContext lc = LicenseManager.CurrentContext;
        try
        {
            new CtrMiniXna().Dispose();
            Assert.Contains("AsmControl: no registration found for MideVan.XnaScena", a.Testo.ToString());
            Assert.DoesNotContain("FlightControl", a.Testo.ToString());
            // A DesigntimeLicenseContext switches LicenseManager to design-time usage for the
            // second control.
            LicenseManager.CurrentContext = new DesigntimeLicenseContext();
            new CtrMiniXna().Dispose();
            Assert.Contains("FlightControl: no registration found for MideVan.CtrMiniXna", a.Testo.ToString());
        }
        finally
        {
            LicenseManager.CurrentContext = lc;
            Trace.Listeners.Remove(a);
        }
    }
}
