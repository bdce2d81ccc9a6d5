/*
 * Exercises the control's named resource stores: an OBJ model with a textured material, and a 2D
 * texture loaded from a file. Each resource is added under a name, drawn by an element that refers
 * to that name, then removed one by one or by clearing its store. In these checks, adding a name
 * already present returns false, and so does removing a missing one. The model test also reads the
 * scene's bounding sphere under a fixed and an animated transform.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MideVan;
using Xunit;

public class RisorseTest
{
    [Fact]
    public void ModelloObjConMaterialeETexture()
    {
        string d = ObjTest.Cartella();
        // Writes a green PNG into the folder, to be named by the material's map_Kd.
        ElementiTest.Immagine(d, "t.png", System.Drawing.Color.Green);
        File.WriteAllText(Path.Combine(d, "q.mtl"), "newmtl verde\nKd 0 1 0\nmap_Kd t.png\n");
        // A 2×2 square in z = 0 centred at (1, 1, 0). Its half diagonal is √2 ≈ 1.414, hence the
        // expected radius range.
        File.WriteAllText(Path.Combine(d, "q.obj"), "mtllib q.mtl\nv 0 0 0\nv 2 0 0\nv 2 2 0\nv 0 2 0\nvt 0 0\nvt 1 0\nvt 1 1\nvt 0 1\nusemtl verde\nf 1/1 2/2 3/3 4/4\n");
        using (Banco b = new Banco())
        {
            CtrProva c = b.Ctr;
            XnaModFileObj m = new XnaModFileObj(Path.Combine(d, "q.obj"));
            Assert.True(c.XnaModelloAggiungi("quadro", m));
            // A second add under the same name fails, even with a different model object.
            Assert.False(c.XnaModelloAggiungi("quadro", new XnaModFileObj(Path.Combine(d, "q.obj"))));
            // The model's private texture store, read by reflection, holds the single texture from
            // map_Kd.
            Assert.Single(ScenaTest.Campo<SortedDictionary<string, Texture2D>>(m, "m_tx"));
            XnaTrFissa tr = new XnaTrFissa();
            tr.ImpostaTraslazione(10, 0, 0);
            c.XnaScenaAggiungi(new XnaEleModello("quadro", tr, "modello"));
            b.Dipingi();
            // Computes m_mv0, the scene's bounding sphere, after a paint has loaded the model.
            c.XnaScenaCalcolaDimensioni();
            BoundingSphere s = ScenaTest.Campo<BoundingSphere>(c, "m_mv0");
            // The model's centre goes through the element's base quarter turn, then the translation.
            Vector3 cm = Vector3.Transform(XnaBase.RHPunto(new G3dPunto(1, 1, 0)), Matrix.CreateFromAxisAngle(Vector3.UnitX, MathHelper.PiOver2));
            Assert.True(Vector3.Distance(cm + new Vector3(10, 0, 0), s.Center) < 0.05f, s.ToString());
            Assert.InRange(s.Radius, 1.41f, 1.45f);
            // The animation sets a translation of (20, 0, 0) on each update, so after a paint the
            // centre shifts by 20 instead of 10.
            XnaTrAnimata ta = new XnaTrAnimata { Animazione = (t, dt, srt) => srt.ImpostaTraslazione(20, 0, 0) };
            c.XnaScenaSvuota();
            c.XnaScenaAggiungi(new XnaEleModello("quadro", ta, "animato"));
            b.Dipingi();
            c.XnaScenaCalcolaDimensioni();
            s = ScenaTest.Campo<BoundingSphere>(c, "m_mv0");
            Assert.True(Vector3.Distance(cm + new Vector3(20, 0, 0), s.Center) < 0.05f, s.ToString());
            Assert.True(c.XnaModelloEsiste("quadro"));
            Assert.True(c.XnaModelloRimuovi("quadro"));
            Assert.False(c.XnaModelloEsiste("quadro"));
            Assert.False(c.XnaModelloRimuovi("quadro"));
            Assert.True(c.XnaModelloAggiungi("a", new XnaModFileObj(Path.Combine(d, "q.obj"))));
            // Clears the whole model store. The paint that follows must still run with no models
            // loaded.
            c.XnaModelliSvuota();
            Assert.False(c.XnaModelloEsiste("a"));
            b.Dipingi();
        }
    }

    [Fact]
    public void TextureDaFileUsataPerNome()
    {
        string f = ElementiTest.Immagine(ObjTest.Cartella(), "t.png", System.Drawing.Color.Blue);
        using (Banco b = new Banco())
        {
            CtrProva c = b.Ctr;
            // The texture is loaded from a file under the name "blu", and the 2D element draws it
            // by that name.
            Assert.True(c.XnaTexture2dAggiungi("blu", f));
            Assert.False(c.XnaTexture2dAggiungi("blu", f));
            Assert.True(c.XnaTexture2dEsiste("blu"));
            c.XnaScenaAggiungi(new XnaEleTexture2D(G2d.Allineamento.Centrato, G2d.Allineamento.Centrato, "blu"));
            b.Dipingi();
            Assert.True(c.XnaTexture2dRimuovi("blu"));
            Assert.False(c.XnaTexture2dEsiste("blu"));
            Assert.False(c.XnaTexture2dRimuovi("blu"));
            Assert.True(c.XnaTexture2dAggiungi("a", f));
            // Clears every texture, and the next paint runs with the store empty.
            c.XnaTexture2dSvuota();
            Assert.False(c.XnaTexture2dEsiste("a"));
            b.Dipingi();
        }
    }
}
