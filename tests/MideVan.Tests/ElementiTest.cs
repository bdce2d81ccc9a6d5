/*
 * Builds scene elements of each kind, adds each one alone to the control's scene and paints it.
 * Where an element has bounds, the test checks its bounding sphere against an expected centre and
 * radius. It then fits the view and checks that a pick at the centre of the 400×300 client returns
 * the element's info string. Further checks cover triangle lists whose vertex count is not a
 * multiple of three, area-chart vertex buffers read back from the device, and an animated text
 * element.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MideVan;
using Xunit;

public class ElementiTest
{
    /// <summary>
    /// Writes a 4×2 PNG filled with one colour into folder d and returns its path, so it can be
    /// loaded as a texture.
    /// </summary>
    internal static string Immagine(string d, string nome, System.Drawing.Color c)
    {
        string f = Path.Combine(d, nome);
        using (System.Drawing.Bitmap b = new System.Drawing.Bitmap(4, 2))
        {
            for (int x = 0; x < 4; x++)
                for (int y = 0; y < 2; y++)
                    b.SetPixel(x, y, c);
            b.Save(f, System.Drawing.Imaging.ImageFormat.Png);
        }
        return f;
    }

    /// <summary>
    /// Pairs consecutive values as x,y at height z; an odd trailing value is dropped by the integer
    /// division. For example, Poligono(0, 0,0, 2,0, 2,2, 0,2) gives the four corners of a 2×2
    /// square.
    /// </summary>
    internal static G3dPolilinea Poligono(double z, params double[] xy)
    {
        G3dPolilinea p = new G3dPolilinea(xy.Length / 2);
        for (int i = 0; i < p.NumVertici; i++)
            p[i] = new G3dPunto(xy[2 * i], xy[2 * i + 1], z);
        return p;
    }

    /// <summary>
    /// A right triangle with legs 2. Its expected bounds are centre (1,1,0) and radius √2, half its
    /// hypotenuse. The colours are one per vertex.
    /// </summary>
    static readonly G3dPunto[] s_tri = { new G3dPunto(0, 0, 0), new G3dPunto(2, 0, 0), new G3dPunto(0, 2, 0) };
    static readonly Color[] s_col = { Color.Red, Color.Green, Color.Blue };

    [Fact]
    public void OgniElementoCostruisceLimitiEDisegna()
    {
        using (Banco b = new Banco())
        {
            CtrProva c = b.Ctr;
            // Registers texture "tx", which both the textured triangle list and the 2D texture
            // element refer to.
            Assert.True(c.XnaTexture2dAggiungi("tx", Immagine(ObjTest.Cartella(), "t.png", System.Drawing.Color.Red)));
            // Each element with the centre and radius of its bounds, in the library's axes; null where it has none.
            var ee = new List<Tuple<XnaElemento, double[]>>
            {
                Tuple.Create<XnaElemento, double[]>(new XnaEleIVBSferaColori(new G3dPunto(1, 2, 3), 2, Color.Red, Color.Blue, 8, 8, true, false, "sfera"), new[] { 1, 2, 3, 2.0 }),
                Tuple.Create<XnaElemento, double[]>(new XnaEleIVBCilindroColori(new G3dPunto(0, 0, 0), new G3dPunto(0, 0, 4), 1, 1, Color.Red, Color.Blue, 8, 2, true, false, "cilindro"), new[] { 0, 0, 2, Math.Sqrt(5) }),
                Tuple.Create<XnaElemento, double[]>(new XnaEleIVBParallelepipedoColori(new G3dRotPos(new G3dPunto(1, 1, 1)), 2, 2, 2, Color.Red, true, false, "scatola"), new[] { 1, 1, 1, Math.Sqrt(3) }),
                Tuple.Create<XnaElemento, double[]>(new XnaEleIVBPoligono3dColori(Poligono(0, 0, 0, 2, 0, 2, 2, 0, 2), Color.Red, true, false, "poligono"), new[] { 1, 1, 0, Math.Sqrt(2) }),
                Tuple.Create<XnaElemento, double[]>(new XnaEleIVBPoli3dCollegateColori(Poligono(0, 0, 0, 2, 0, 2, 2, 0, 2), Poligono(2, 0, 0, 2, 0, 2, 2, 0, 2), Color.Red, Color.Blue, 2, true, false, "collegate"), new[] { 1, 1, 1, Math.Sqrt(3) }),
                Tuple.Create<XnaElemento, double[]>(new XnaEleIVBListaTriIndColori(s_tri, s_col, new uint[] { 0, 1, 2 }, CullMode.None, false, true, "lista"), new[] { 1, 1, 0, Math.Sqrt(2) }),
                Tuple.Create<XnaElemento, double[]>(new XnaEleIVBListaTriIndColoriTexture(s_tri, s_col, new[] { new G2dPunto(0, 0), new G2dPunto(1, 0), new G2dPunto(0, 1) }, new uint[] { 0, 1, 2 }, "tx", CullMode.None, null, false, true, "listatex"), new[] { 1, 1, 0, Math.Sqrt(2) }),
                Tuple.Create<XnaElemento, double[]>(new XnaEleFrecciaColori(new G3dPunto(0, 0, 0), new G3dPunto(0, 0, 4), 1, Color.Red, Color.Black, "freccia", 1, true, false, "freccia"), new double[] { 0, 0, 2, 2 }),
                Tuple.Create<XnaElemento, double[]>(new XnaEleGraficoAreaColori(new G3dPunto(0, 0, 0), new G3dVettore(4, 0, 0), new G3dVettore(0, 0, 2), new double[] { 0, 1, 2 }, new double[] { -1, 2, 1 }, Color.Blue, Color.White, Color.Red, true, Color.WhiteSmoke, true, false, "grafico"), null),
                Tuple.Create<XnaElemento, double[]>(new XnaElePolilineaColore(Poligono(0, 0, 0, 2, 0, 2, 2), Color.Black, "polilinea"), new[] { 1, 1, 0, Math.Sqrt(2) }),
                Tuple.Create<XnaElemento, double[]>(new XnaEleSegmentoColori(new G3dPunto(0, 0, 0), Color.Red, new G3dPunto(2, 2, 0), Color.Blue, "segmento"), new[] { 1, 1, 0, Math.Sqrt(2) }),
                Tuple.Create<XnaElemento, double[]>(new XnaEleTriColore(s_tri[0], Color.Red, s_tri[1], Color.Green, s_tri[2], Color.Blue, CullMode.None, false, true, "tri"), new[] { 1, 1, 0, Math.Sqrt(2) }),
                Tuple.Create<XnaElemento, double[]>(new XnaEleTriColoreNormale(s_tri, s_col, CullMode.None, false, true, "trinormale"), new[] { 1, 1, 0, Math.Sqrt(2) }),
                Tuple.Create<XnaElemento, double[]>(new XnaEleTexture2D(G2d.Allineamento.SopraSinistra, G2d.Allineamento.SottoDestra, "tx"), null),
                Tuple.Create<XnaElemento, double[]>(new XnaEleTesto2D(new G3dPunto(1, 2, 3), "testo", 1f, "testo"), null),
                Tuple.Create<XnaElemento, double[]>(new XnaEleTesto2DCangiante(new G3dPunto(1, 2, 3), "cangiante", 1f, "cangiante"), null),
            };
            // The expected values follow from the geometry. For example, a cylinder along z from 0
            // to 4 with radius 1 gives centre (0,0,2) and radius √(2² + 1²) = √5. A 2×2×2 box
            // centred at (1,1,1) gives its half-diagonal, √3.
            foreach (var t in ee)
            {
                // Emptying the scene first ensures that bounds, view fitting and picking concern
                // this element only.
                c.XnaScenaSvuota();
                c.XnaScenaAggiungi(t.Item1);
                // Every element is painted, including those with no expected bounds, and Dipingi
                // fails the test if Draw threw.
                b.Dipingi();
                if (t.Item2 == null)
                    continue;
                Assert.True(t.Item1.HaLimiti, t.Item1.InfoStringa);
                BoundingSphere s = t.Item1.SferaCircoscritta(null);
                // RHPunto brings the centre back from XNA space to the library's axes before the
                // comparison.
                G3dPunto cs = XnaBase.RHPunto(s.Center);
                // The centre may be off by up to 20% of the expected radius, and the radius may
                // range from 95% to 125% of it, so a sphere somewhat looser than the tightest one
                // still passes.
                Assert.True(G3d.DistanzaPuntoPunto(cs, new G3dPunto(t.Item2[0], t.Item2[1], t.Item2[2])) < 0.2 * t.Item2[3], t.Item1.InfoStringa + " " + cs);
                Assert.InRange(s.Radius, 0.95 * t.Item2[3], 1.25 * t.Item2[3]);
                // Fitting the view to the scene should put the element under pixel (200,150), the
                // middle of the client area.
                c.XnaVistaOttimizza();
                b.Dipingi();
                Assert.Equal(t.Item1.InfoStringa, c.XnaRicercaInfo(200, 150, true));
            }

            // Lists whose length is not a multiple of three keep their whole triangles.
            G3dPunto[] p4 = { new G3dPunto(0, 0, 0), new G3dPunto(2, 0, 0), new G3dPunto(1, 2, 0), new G3dPunto(1, 1, 0) };
            // Four vertices make one whole triangle plus one left over. Two constructors are
            // tried, one without explicit normals and one with them.
            Color[] c4 = { Color.Red, Color.Green, Color.Blue, Color.Red };
            G3dVettore[] n4 = { new G3dVettore(0, 0, 1), new G3dVettore(0, 0, 1), new G3dVettore(0, 0, 1), new G3dVettore(0, 0, 1) };
            foreach (XnaElemento e in new XnaElemento[] { new XnaEleTriColoreNormale(p4, c4, CullMode.None, false, true, "tri4"), new XnaEleTriColoreNormale(p4, n4, c4, CullMode.None, false, true, "vertici4") })
            {
                c.XnaScenaSvuota();
                c.XnaScenaAggiungi(e);
                // Looking straight down from z = 10 with y up, the centre pixel aims at (1, 0.75).
                // At y = 0.75 the first triangle spans x from 0.375 to 1.625, so the pick must hit
                // it.
                c.XnaVistaImposta(new G3dPunto(1, 0.75, 10), new G3dVettore(0, 0, -1), new G3dVettore(0, 1, 0));
                b.Dipingi();
                G3dPunto hp; string info;
                // A pick at the centre with a small tolerance must succeed and return the
                // element's info string.
                Assert.True(c.XnaRicercaInfo(200, 150, false, true, 0.0001f, null, out hp, out info));
                Assert.Equal(e.InfoStringa, info);
            }

            // Area chart: a value below a positive median blends toward the minimum colour, and the
            // opaque background leaves the strip between the curve and the median to the chart.
            Func<double[], double[], bool, XnaBase.VertexPositionNormalColor[]> vertici = (gy, lim, sf) =>
            {
                // With lim null the chart finds its own range. Otherwise the three values are
                // passed explicitly, and the calls below use 0, 2 and 4.
                XnaEleGraficoAreaColori g = lim == null
                    ? new XnaEleGraficoAreaColori(G3dPunto.Zero, new G3dVettore(4, 0, 0), new G3dVettore(0, 0, 2), new double[] { 0, 1, 2 }, gy, Color.Blue, Color.White, Color.Red, sf, Color.WhiteSmoke, false, false)
                    : new XnaEleGraficoAreaColori(G3dPunto.Zero, new G3dVettore(4, 0, 0), new G3dVettore(0, 0, 2), new double[] { 0, 1, 2 }, gy, lim[0], lim[1], lim[2], Color.Blue, Color.White, Color.Red, sf, Color.WhiteSmoke, false, false);
                c.XnaScenaSvuota();
                c.XnaScenaAggiungi(g);
                b.Dipingi();
                // Reads the private m_db field and copies the first buffer's vertices back from
                // the device, so colours and positions can be checked directly.
                VertexBuffer vb = ScenaTest.Campo<XnaEleIndVerBuffer<XnaBase.VertexPositionNormalColor>.DatiBuffer[]>(g, "m_db")[0].BufVertexBuffer;
                XnaBase.VertexPositionNormalColor[] v = new XnaBase.VertexPositionNormalColor[vb.VertexCount];
                vb.GetData(0, v, 0, v.Length);
                return v;
            };
            // With range 0 to 2 to 4, the value 1 lies halfway from the minimum to the median. Its
            // colour is therefore halfway between White, the median colour, and Blue, the minimum
            // colour.
            Assert.Equal(Color.Lerp(Color.White, Color.Blue, 0.5f), vertici(new double[] { 0, 1, 4 }, new double[] { 0, 2, 4 }, false)[3].Color);
            // With the opaque background on, the checked vertex lies at x = 2, the middle x value
            // 1 mapped onto the 4-long axis. It sits at the top edge for all-falling values and,
            // below, at the bottom edge for rising ones.
            Assert.Equal(XnaBase.RHPunto(new G3dPunto(2, 0, 2)), vertici(new double[] { 0, -2, -4 }, null, true)[1].Position);
            Assert.Equal(XnaBase.RHPunto(new G3dPunto(2, 0, 0)), vertici(new double[] { 0, 2, 4 }, null, true)[6].Position);
        }
    }

    [Fact]
    public void TestoCangianteConPosizioneEStringaAnimate()
    {
        using (Banco b = new Banco())
        {
            // The text starts empty; the animations set below supply its real string and position.
            XnaEleTesto2DCangiante t = new XnaEleTesto2DCangiante(G3dPunto.Zero, "", 1f, "t");
            // Both animations return one value at time zero and another once tt is positive.
            t.Punto = new XnaPosAnimata(G3dPunto.Zero, (tt, dt) => new G3dPunto(7, tt > 0 ? 1 : 0, 0));
            t.Testo = new XnaStrAnimata("", (tt, dt) => tt > 0 ? "dopo" : "prima");
            b.Ctr.XnaScenaAggiungi(t);
            b.Dipingi();
            Assert.Equal("dopo", t.Testo.Txt);
            // One paint with positive time moves the bounds to the animated point, converted to
            // XNA axes.
            Assert.Equal(XnaBase.RHPunto(new G3dPunto(7, 1, 0)), t.SferaCircoscritta(null).Center);
        }
    }
}
