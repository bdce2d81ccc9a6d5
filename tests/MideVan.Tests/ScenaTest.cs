/*
 * Checks how the control's scene keeps its elements. It covers adding one element or many,
 * removing and deleting by index or predicate, clearing, computing the bounding sphere, sorting
 * for drawing, and splitting a concave polygon into triangles. Private state is read by reflection
 * through Campo. Elementi reaches the element list through the scene field, and Nomi maps that
 * list to InfoStringa values so order can be compared.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MideVan;
using Xunit;

public class ScenaTest
{
    internal static T Campo<T>(object o, string nome)
    {
        // GetField with NonPublic and Instance does not return private fields declared on a base
        // class, so the loop walks up the base types. It throws MissingFieldException when no type
        // has the field.
        for (Type t = o.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(nome, BindingFlags.NonPublic | BindingFlags.Instance);
            if (f != null)
                return (T)f.GetValue(o);
        }
        throw new MissingFieldException(nome);
    }

    internal static XnaInsElementi Elementi(CtrMiniXna c)
    {
        return Campo<XnaInsElementi>(Campo<XnaScena>(c, "m_sce"), "m_ele");
    }

    static XnaEleIVBSferaColori Sfera(double x, double r, string nome)
    {
        return new XnaEleIVBSferaColori(new G3dPunto(x, 0, 0), r, Color.Red, Color.Red, 8, 8, false, false, nome);
    }

    static string[] Nomi(CtrMiniXna c)
    {
        return Elementi(c).Select(e => e.InfoStringa).ToArray();
    }

    [Fact]
    public void AggiungiRimuoviEliminaSvuota()
    {
        using (Banco b = new Banco())
        {
            CtrProva c = b.Ctr;
            XnaEleIVBSferaColori d = Sfera(3, 1, "d");
            c.XnaScenaAggiungi(Sfera(0, 1, "a"));
            c.XnaScenaAggiungi(new XnaElemento[] { Sfera(1, 1, "b"), Sfera(2, 1, "c"), d });
            Assert.Equal(new[] { "a", "b", "c", "d" }, Nomi(c));
            Assert.True(d.HaLimiti);
            // The list was a, b, c, d and ends as a, c after Elimina(1). So XnaScenaRimuovi took d
            // off the end and cleared its limits, and Elimina removed the zero-based index 1, b.
            c.XnaScenaRimuovi();
            Assert.False(d.HaLimiti);
            c.XnaScenaElimina(1);
            Assert.Equal(new[] { "a", "c" }, Nomi(c));
            c.XnaScenaElimina(e => e.InfoStringa == "c");
            Assert.Equal(new[] { "a" }, Nomi(c));
            c.XnaScenaSvuota();
            Assert.Empty(Nomi(c));
            c.XnaScenaAggiungi(Sfera(0, 1, "a"));
            Assert.True(c.XnaTexture2dAggiungi("tx", ElementiTest.Immagine(ObjTest.Cartella(), "t.png", System.Drawing.Color.Red)));
            // XnaSvuotaTutto empties the elements and the texture store together.
            c.XnaSvuotaTutto();
            Assert.Empty(Nomi(c));
            Assert.False(c.XnaTexture2dEsiste("tx"));
        }
    }

    [Fact]
    public void DimensioniEOrdineDellaScena()
    {
        using (Banco b = new Banco())
        {
            CtrProva c = b.Ctr;
            XnaEleIVBSferaColori nascosta = Sfera(100, 1, "nascosta"), ignorata = Sfera(-100, 1, "ignorata");
            nascosta.StatoAggiungi(XnaBase.EleStato.Nascosto);
            ignorata.StatoAggiungi(XnaBase.EleStato.IgnoraLimiti);
            c.XnaScenaAggiungi(new XnaElemento[] { Sfera(0, 1, "vicina"), new XnaEleTesto2D(new G3dPunto(0, 0, 0), "etichetta", 1f, "etichetta"), Sfera(10, 1, "lontana"), nascosta, ignorata });
            // The spheres at ±100 are hidden or set to ignore limits, so the bounds come from x =
            // −1 to 11: centre 5, radius 6. The label at the origin lies inside that span.
            c.XnaScenaCalcolaDimensioni();
            BoundingSphere s = Campo<BoundingSphere>(c, "m_mv0");
            Assert.Equal(5.0f, s.Center.X, 3);
            Assert.Equal(6.0f, s.Radius, 3);
            // Looking along +x from behind the origin: the sphere at x = 10 is farther.
            c.XnaVistaImposta(new G3dPunto(-20, 0, 0), new G3dVettore(1, 0, 0), new G3dVettore(0, 0, 1));
            // Sorting puts the farther sphere before the nearer one and the 2D label last.
            c.XnaScenaOrdinaElementi();
            string[] n = Nomi(c);
            Assert.True(Array.IndexOf(n, "lontana") < Array.IndexOf(n, "vicina"));
            Assert.Equal("etichetta", n.Last());
        }
    }

    [Fact]
    public void PoligonoConcavoInTriangoli()
    {
        using (Banco b = new Banco())
        {
            // An L of six vertices, clockwise: 4 triangles whose areas add up to the L's, 3.
            XnaEleIVBPoligono3dColori l = new XnaEleIVBPoligono3dColori(ElementiTest.Poligono(0, 0, 0, 0, 2, 1, 2, 1, 1, 2, 1, 2, 0), Color.Red, true, false);
            // A two-vertex polyline encloses no area, and no draw data is built for it (m_db stays
            // null).
            XnaEleIVBPoligono3dColori linea = new XnaEleIVBPoligono3dColori(ElementiTest.Poligono(0, 0, 0, 1, 1), Color.Red, true, false);
            b.Ctr.XnaScenaAggiungi(new XnaElemento[] { l, linea });
            b.Dipingi();
            // Reads the first entry of the element's m_db and its BufIndexBuffer by reflection.
            // Six vertices give 6 − 2 = 4 triangles, hence 12 indices.
            var db = Campo<Array>(l, "m_db");
            IndexBuffer ib = (IndexBuffer)db.GetValue(0).GetType().GetProperty("BufIndexBuffer").GetValue(db.GetValue(0));
            uint[] ii = new uint[ib.IndexCount];
            ib.GetData(ii);
            Assert.Equal(12, ii.Length);
            double area = 0;
            G3dPolilinea p = ElementiTest.Poligono(0, 0, 0, 0, 2, 1, 2, 1, 1, 2, 1, 2, 0);
            for (int i = 0; i < ii.Length; i += 3)
            {
                // Each triangle's area is half the z component of the cross product of two edges.
                // The absolute value makes winding irrelevant, and the four areas must add up to
                // the L's area of 3.
                G3dVettore u = p[(int)ii[i + 1]] - p[(int)ii[i]], v = p[(int)ii[i + 2]] - p[(int)ii[i]];
                area += Math.Abs(u.ProdVett(v).w) / 2;
            }
            Assert.Equal(3.0, area, 9);
            Assert.Null(Campo<Array>(linea, "m_db"));
        }
    }
}
