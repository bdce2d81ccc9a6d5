using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MideVan;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The control as a program drives it: its input goes through the control's own handlers, and
/// what a paint calls, or throws, is recorded.
/// </summary>
internal sealed class CtrProva : CtrMiniXna
{
    public readonly List<string> Chiamate = new List<string>();
    public readonly List<Exception> Errori = new List<Exception>();
    protected override void Update(TimeSpan tt, TimeSpan dt) { Chiamate.Add("Update"); base.Update(tt, dt); }
    protected override void Draw()
    {
        Chiamate.Add("Draw");
        try { base.Draw(); }
        catch (Exception e) { Errori.Add(e); }
    }
    public void Tasto(Keys k) { OnKeyDown(new KeyEventArgs(k)); }
    public void Premi(MouseButtons b, int x, int y) { OnMouseDown(new MouseEventArgs(b, 1, x, y, 0)); }
    public void Muovi(int x, int y) { OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, x, y, 0)); }
    public void Rilascia(MouseButtons b, int x, int y) { OnMouseUp(new MouseEventArgs(b, 1, x, y, 0)); }
    public void Rotella(int delta) { OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, 200, 150, delta)); }
    public void DoppioClic() { OnDoubleClick(EventArgs.Empty); }
}

/// <summary>
/// A Form holding the control, shown as a program shows it.
/// </summary>
internal sealed class Banco : IDisposable
{
    public readonly Form Form;
    public readonly CtrProva Ctr = new CtrProva();

    public Banco()
    {
        Form = new Form { ClientSize = new Size(400, 300) };
        Ctr.Dock = DockStyle.Fill;
        Form.Controls.Add(Ctr);
        Form.Show();
        Application.DoEvents();
    }

    public void Dipingi()
    {
        Ctr.Refresh();
        Application.DoEvents();
        Assert.Empty(Ctr.Errori);
    }

    public void Dispose()
    {
        Form.Dispose();
    }
}
