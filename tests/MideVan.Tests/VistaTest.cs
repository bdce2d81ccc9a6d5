/*
 * Checks the camera API. It covers setting and reading the view, and fitting the scene for the
 * default view, each standard view and a custom direction. It also covers a camera animation,
 * viewport margins with a JPEG screenshot, and the lighting options passed on to an element's
 * effect. Distanza gives a point's distance from the pick ray through a pixel. Inquadrata uses it
 * on the centre and edge pixels of the 400×300 control to tell whether a sphere is framed.
 * InputTest reuses Sfera, Distanza and Vista.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MideVan;
using Xunit;

public class VistaTest
{
    internal static XnaEleIVBSferaColori Sfera(double x, double y, double z, double r, string nome)
    {
        return new XnaEleIVBSferaColori(new G3dPunto(x, y, z), r, Color.Red, Color.Red, 16, 16, false, false, nome);
    }

    /// <summary>
    /// Distance of a point from the ray through a pixel.
    /// </summary>
    internal static double Distanza(CtrMiniXna c, int x, int y, G3dPunto p)
    {
        G3dPunto pr; G3dVettore vr;
        c.XnaRicercaInfo(x, y, out pr, out vr);
        // |(p − pr) × vr| / |vr| is the distance from p to the line through pr along vr; dividing
        // by |vr| means vr need not be unit length.
        return (p - pr).ProdVett(vr).Modulo / vr.Modulo;
    }

    internal static void Vista(CtrMiniXna c, out G3dPunto pos, out G3dVettore aob)
    {
        G3dVettore asu;
        // The up vector is read and dropped.
        c.XnaVistaLeggi(out pos, out aob, out asu);
    }

    /// <summary>
    /// The sphere is in view: its centre on the middle ray, and the edge rays of the control pass
    /// it at its radius or just inside (the fit brings the sphere's middle disc to the edges).
    /// </summary>
    static void Inquadrata(Banco b, G3dPunto c, double r)
    {
        // Paints first so the rays come from the current view.
        b.Dipingi();
        Assert.True(Distanza(b.Ctr, 200, 150, c) < 0.01 * r, "centro " + Distanza(b.Ctr, 200, 150, c));
        // The rays through the four edge midpoints pass the centre at more than 0.9·r. The ray 10
        // pixels from the top passes within r, so the sphere also fills the view and is not framed
        // too loosely.
        foreach (int[] p in new[] { new[] { 200, 0 }, new[] { 200, 299 }, new[] { 0, 150 }, new[] { 399, 150 } })
            Assert.True(Distanza(b.Ctr, p[0], p[1], c) > 0.9 * r, p[0] + " " + p[1] + " " + Distanza(b.Ctr, p[0], p[1], c) + " " + r);
        Assert.True(Distanza(b.Ctr, 200, 10, c) < r, "10 " + Distanza(b.Ctr, 200, 10, c));
    }

    [Fact]
    public void ImpostaLeggiEOttimizza()
    {
        using (Banco b = new Banco())
        {
            CtrProva c = b.Ctr;
            int cambi = 0;
            // Counts camera changes; setting, fitting and animating must raise at least two by the
            // end.
            c.XnaCameraChanged += delegate { cambi++; };
            c.XnaScenaAggiungi(new XnaElemento[] { Sfera(0, 0, 0, 1, "a"), Sfera(4, 2, 0, 1, "b") });
            G3dPunto pos; G3dVettore aob, asu, asu0;
            // The first paint keeps the default view's up axis.
            using (CtrMiniXna n = new CtrMiniXna())
                n.XnaVistaLeggi(out pos, out aob, out asu0);
            b.Dipingi();
            c.XnaVistaLeggi(out pos, out aob, out asu);
            Assert.True((asu + -1 * asu0).Modulo < 1e-5, asu0 + " " + asu);
            // The values set are read back within 1e-5.
            c.XnaVistaImposta(new G3dPunto(1, -20, 3), new G3dVettore(0, 1, 0), new G3dVettore(0, 0, 1));
            c.XnaVistaLeggi(out pos, out aob, out asu);
            Assert.True(G3d.DistanzaPuntoPunto(pos, new G3dPunto(1, -20, 3)) < 1e-5);
            Assert.True((aob + -1 * new G3dVettore(0, 1, 0)).Modulo < 1e-5);
            Assert.True((asu + -1 * new G3dVettore(0, 0, 1)).Modulo < 1e-5);

            c.XnaScenaCalcolaDimensioni();
            BoundingSphere s = ScenaTest.Campo<BoundingSphere>(c, "m_mv0");
            // The bounding sphere is in XNA axes and is converted to the program's axes for
            // Distanza.
            G3dPunto cs = XnaBase.RHPunto(s.Center);
            c.XnaVistaOttimizza();
            Inquadrata(b, cs, s.Radius);
            // Every standard view must frame the same sphere.
            foreach (XnaBase.VistaStandard vs in Enum.GetValues(typeof(XnaBase.VistaStandard)))
            {
                c.XnaVistaOttimizza(vs);
                Inquadrata(b, cs, s.Radius);
            }
            c.XnaVistaOttimizza(new G3dVettore(1, 1, -1), new G3dVettore(0, 0, 1));
            Inquadrata(b, cs, s.Radius);
            Vista(c, out pos, out aob);
            // The stored direction is (1, 1, −1) normalised, that is divided by √3.
            Assert.True((aob + new G3dVettore(1, 1, -1) * (-1 / Math.Sqrt(3))).Modulo < 1e-5);

            // The callback places the camera at (100 + t, 0, 0). Across a 50 ms pause between
            // paints, x must grow by more than 0.04 while y stays 0.
            c.XnaVistaAnimazione((t, dt) => new G3dPunto(100 + t, 0, 0));
            b.Dipingi();
            Vista(c, out pos, out aob);
            System.Threading.Thread.Sleep(50);
            b.Dipingi();
            G3dPunto dopo;
            Vista(c, out dopo, out aob);
            Assert.True(pos.x > 100 && dopo.x > pos.x + 0.04);
            Assert.Equal(0, dopo.y, 5);
            Assert.True(cambi >= 2);
        }
    }

    [Fact]
    public void ScreenshotEMargini()
    {
        using (Banco b = new Banco())
        {
            CtrProva c = b.Ctr;
            c.BackColor = System.Drawing.Color.FromArgb(10, 200, 30);
            c.XnaScenaAggiungi(Sfera(0, 0, 0, 1, "a"));
            // A 20-pixel background-coloured margin shrinks the 400×300 viewport to 360×260 at
            // (20, 20).
            c.XnaModoMargini = CtrMiniXna.ModoMargini.ColoreSfondo;
            c.XnaMarginiPixel = 20;
            b.Dipingi();
            Assert.Equal(new Rectangle(20, 20, 360, 260), c.GraphicsDevice.Viewport.Bounds);
            string f = Path.Combine(ObjTest.Cartella(), "s.jpg");
            // The screenshot is taken at the viewport's size, not the control's. Its centre pixel
            // must show the background colour within 8 per channel, allowing for JPEG loss.
            c.XnaSalvaScreenshotJpg(f);
            using (System.Drawing.Bitmap j = new System.Drawing.Bitmap(f))
            {
                Assert.Equal(new System.Drawing.Size(360, 260), j.Size);
                System.Drawing.Color p = j.GetPixel(180, 130);
                Assert.True(Math.Abs(p.R - 10) < 8 && Math.Abs(p.G - 200) < 8 && Math.Abs(p.B - 30) < 8, p.ToString());
            }
            // With no margins, the viewport covers the whole control again.
            c.XnaModoMargini = CtrMiniXna.ModoMargini.Nessuno;
            b.Dipingi();
            Assert.Equal(new Rectangle(0, 0, 400, 300), c.GraphicsDevice.Viewport.Bounds);
        }
    }

    /// <summary>
    /// An element of the program's own that keeps the effect it is given to draw with.
    /// </summary>
    sealed class EleEffetto : XnaElemento
    {
        public BasicEffect Effetto;
        /// <summary>
        /// It reports no limits, so it is kept out of the scene bounds.
        /// </summary>
        protected override bool EleHaLimiti { get { return false; } }
        protected override void EleInizializza(GraphicsDevice dev, XnaBase.OpzDisegno opzd) { }
        protected override void EleCreaRisorse(GraphicsDevice dev, XnaRisorse ris, XnaBase.OpzDisegno opzd) { }
        protected override void EleDistruggiRisorse() { }
        protected override void EleAggiorna(TimeSpan tt, TimeSpan dt, XnaBase.OpzDisegno opzd) { }
        protected override void EleDisegna2D(SpriteBatch sb, XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd) { }
        /// <summary>
        /// Keeps the lit vertex-colour effect that the control hands out during the 3D pass.
        /// </summary>
        protected override void EleDisegna3D(XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd) { Effetto = (BasicEffect)eff.EffVertexColor(false, true, CullMode.None); }
        protected override BoundingSphere EleSferaCircoscritta(XnaRisorse ris) { return new BoundingSphere(); }
        public override XnaElemento Clone() { return new EleEffetto(); }
    }

    [Fact]
    public void LuciEOpzioniDiDisegno()
    {
        using (Banco b = new Banco())
        {
            CtrProva c = b.Ctr;
            EleEffetto e = new EleEffetto();
            c.XnaScenaAggiungi(new XnaElemento[] { e, Sfera(0, 0, 0, 1, "a") });
            // Lighting is on with the default lights off, and the ambient colour is (51, 102,
            // 153), that is 0.2, 0.4, 0.6 as floats. After a paint, the effect the element
            // received must carry these settings.
            c.XnaLuci.AttivaLuci = true;
            c.XnaLuci.UsaLuciPredefinite = false;
            c.XnaLuci.LuceAmbiente = new Color(51, 102, 153, 255);
            c.XnaOpzioniDisegno.LimitiDisegna = true;
            b.Dipingi();
            Assert.True(e.Effetto.LightingEnabled);
            Assert.Equal(new Color(51, 102, 153, 255).ToVector3(), e.Effetto.AmbientLightColor);
        }
    }
}
