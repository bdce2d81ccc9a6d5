using System;
using System.Drawing;
using System.Windows.Forms;
using MideVan;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A Form holding the control, shown as a program shows it.
/// </summary>
internal sealed class Banco : IDisposable
{
    public readonly Form Form;
    public readonly CtrMiniXna Ctr;

    public Banco() : this(new CtrMiniXna()) { }

    public Banco(CtrMiniXna c)
    {
        Form = new Form { ClientSize = new Size(400, 300) };
        Ctr = c;
        Ctr.Dock = DockStyle.Fill;
        Form.Controls.Add(Ctr);
        Form.Show();
        Application.DoEvents();
    }

    public void Dipingi()
    {
        Ctr.Refresh();
        Application.DoEvents();
    }

    public void Dispose()
    {
        Form.Dispose();
    }
}
