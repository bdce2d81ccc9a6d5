/*
 * Tests the control hosted in a Banco form in three ways. The first test covers start-up,
 * painting, resizing and disposal. The second covers the device queries and settings. The third
 * covers the default font's text measurement and how the metrics reader handles an unfinished
 * file. Each Banco lives inside a using block, so its form and control are disposed before the
 * test ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MideVan;
using Xunit;

public class AvvioTest
{
    [Fact]
    public void AvvioDisegnoEChiusura()
    {
        // Declared outside the using block so the service can still be inspected after the form
        // has been disposed.
        XnaGraphicsDeviceService gds;
        using (Banco b = new Banco())
        {
            CtrProva c = b.Ctr;
            Assert.NotNull(c.GraphicsDevice);
            gds = (XnaGraphicsDeviceService)c.Services.GetService(typeof(IGraphicsDeviceService));
            Assert.Same(c.GraphicsDevice, gds.GraphicsDevice);
            // Drops the calls logged during start-up, so the index 0 check sees only what the next
            // paint does.
            c.Chiamate.Clear();
            b.Dipingi();
            // Only the first two entries are compared, since a paint may log more calls after
            // them.
            Assert.Equal(new[] { "Update", "Draw" }, c.Chiamate.GetRange(0, 2));
            b.Form.ClientSize = new System.Drawing.Size(600, 500);
            b.Dipingi();
            // The control fills the form, so the back buffer follows the new 600-pixel client
            // width after a repaint.
            Assert.Equal(600, c.GraphicsDevice.PresentationParameters.BackBufferWidth);
        }
        // Disposing the form leaves the service holding no device.
        Assert.Null(gds.GraphicsDevice);
    }

    [Fact]
    public void Device()
    {
        using (Banco b = new Banco())
        {
            string[] ll = b.Ctr.XnaDeviceListaAdapter();
            Assert.Single(ll);
            Assert.Contains("DEFAULT ADAPTER", ll[0]);
            Assert.Contains("DEVICE", b.Ctr.XnaDeviceInfo());
            Assert.Contains("DeviceName", b.Ctr.XnaDeviceInfoAdapter(0));
            // Index 1 does not exist, and the call returns a message string rather than throwing.
            Assert.Equal("Adapter not found", b.Ctr.XnaDeviceInfoAdapter(1));
            // Only the multisample count is given. The read-back below finds 4 samples with a
            // 24-bit depth format.
            Assert.True(b.Ctr.XnaDeviceImposta(null, null, null, 4, null, null));
            SurfaceFormat bbf; DepthFormat dsf; PresentInterval pi; int msc; DisplayOrientation dor; RenderTargetUsage rtu;
            b.Ctr.XnaDeviceInfo(out bbf, out dsf, out pi, out msc, out dor, out rtu);
            Assert.Equal(4, msc);
            Assert.Equal(DepthFormat.Depth24, dsf);
            Assert.True(b.Ctr.XnaDeviceImpostaAdapter(0));
            Assert.False(b.Ctr.XnaDeviceImpostaAdapter(1));
        }
    }

    [Fact]
    public void FontPredefinitoMisuraIlTesto()
    {
        using (Banco b = new Banco())
        {
            XnaRisorse r = new XnaRisorse(b.Ctr.Services);
            XnaFontDaBitmap f = r.DefaultFont();
            Assert.NotNull(f);
            Vector2 d = f.MisuraTesto("abc" + Environment.NewLine + "defgh");
            // The widest line has five characters and sets the width (5 × 18); two lines give a
            // height of 2 × 30.
            Assert.Equal(new Vector2(5 * 18, 2 * 30), d);
            // The empty middle line still counts, so there are three lines and the height is 90.
            Assert.Equal(3 * 30, f.MisuraTesto("a" + Environment.NewLine + Environment.NewLine + "b").Y);
            r.DistruggiRisorse();
        }
        // A metrics file that ends inside a character is refused, not read forever.
        string m = Path.Combine(ObjTest.Cartella(), "m.xml");
        File.WriteAllText(m, "<fontMetrics><character key=\"65\"><x>1</x><y>2</y></character></fontMetrics>");
        // Reading on a task with a five-second wait turns an endless read into a test failure
        // instead of a hang.
        System.Threading.Tasks.Task<bool> t = System.Threading.Tasks.Task.Run(() => new XnaFontInfoMetrica().Leggi(m));
        Assert.True(t.Wait(5000));
        Assert.False(t.Result);
    }
}
