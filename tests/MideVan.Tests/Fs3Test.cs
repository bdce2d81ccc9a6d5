/*
 * Checks the scene elements that the structural drawing builds from a small model: three nodes, a
 * spring, a bar, a beam and a Winkler beam. It verifies their kind and order, how far each hide
 * option shortens the list, which per-node options the conditions select, and how many points a
 * bar's deformed shape gets for its length. Elements are compared by type name with the "XnaEle"
 * prefix removed.
 */
using System;
using System.Linq;
using MideVan;
using Xunit;

public class Fs3Test
{
    /// <summary>
    /// Node 1 carries a z force and an x couple, node 2 a z displacement, and node 3 an empty name.
    /// The bar has a constant stress of 3, while the beam has a start moment, an end normal of 2
    /// and a tiny y value of 1e-10.
    /// </summary>
    static Fs3Modello Modello()
    {
        Fs3Modello m = new Fs3Modello();
        Fs3Nodo n0 = new Fs3Nodo(1, "nodoA", new G3dPunto(0, 0, 0),
            new Fs3ForzaNodo { ForzaZ = -10 }, new Fs3ForzaNodo(), new Fs3ForzaNodo { CoppiaX = 5 });
        Fs3Nodo n1 = new Fs3Nodo(2, "nodoB", new G3dPunto(12, 0, 0)) { SpostamentoZ = 0.001 };
        Fs3Nodo n2 = new Fs3Nodo(3, "", new G3dPunto(12, 0, 12));
        m.Nodi.AddRange(new[] { n0, n1, n2 });
        m.EleMolla.Add(new Fs3EleMolla(1, "molla", n0));
        m.EleAsta.Add(new Fs3EleAsta(2, "asta", n0, n1) { SollecitazioneInizio = 3, SollecitazioneFine = 3 });
        Fs3EleTrave t = new Fs3EleTrave(3, "trave", n1, n2);
        t.SollecitazioniInizio.MomZ = 8;
        t.SollecitazioniFine.NorX = 2;
        t.SollecitazioniFine.NorY = 1e-10;
        m.EleTrave.Add(t);
        m.EleTraveWinkler.Add(new Fs3EleTraveWinkler(4, "winkler", n0, n2));
        return m;
    }

    static string[] Tipi(XnaElemento[] ee)
    {
        // Strips the shared prefix so that the expected lists stay short.
        return ee.Select(e => e.GetType().Name.Replace("XnaEle", "")).ToArray();
    }

    [Fact]
    public void DisegnaInOrdineEOgniOpzioneNascondeLaSuaParte()
    {
        Fs3DisegnoCad d = new Fs3DisegnoCad();
        string[] tutto = Tipi(d.Disegna(Modello()));
        Assert.Equal(new[] {
            "IVBSferaColori", "Testo2D", "IVBSferaColori", "Testo2D", "IVBSferaColori", "Testo2D",
            "IVBSferaColori", "PolilineaColore", "Testo2D",
            "PolilineaColore", "Testo2D", "PolilineaColore", "Testo2D", "PolilineaColore", "Testo2D",
            "IVBCilindroColori", "Testo2D", "IVBCilindroColori", "Testo2D",
            "IVBSferaColori", "IVBSferaColori", "IVBSferaColori", "PolilineaColore", "PolilineaColore", "PolilineaColore",
            "GraficoAreaColori", "GraficoAreaColori", "GraficoAreaColori" }, tutto);
        // Kept proportions: the beam's N (0 to 2) is drawn on the range of the bar's (3).
        Func<bool, double> massimoN = p => ScenaTest.Campo<double>(new Fs3DisegnoCad { MantieniProporzioneSollecitazioni = p }.Disegna(Modello()).Last(), "m_gymax");
        Assert.Equal(3, massimoN(true));
        Assert.Equal(2, massimoN(false));

        Action<Fs3DisegnoCad>[] opzioni = {
            x => x.NascondiNodi = true, x => x.NascondiElementi = true, x => x.NascondiAzioniNodali = true,
            x => x.NascondiDeformata = true, x => x.NascondiSollecitazioni = true };
        // The counts follow the expected list: 6 for the three node sphere/label pairs, 9 for the
        // four elements' shapes and labels, 4 for the two cylinders with labels, 6 for the
        // deformed shape's spheres and polylines, and 3 for the charts.
        int[] tolti = { 6, 9, 4, 6, 3 };
        for (int i = 0; i < opzioni.Length; i++)
        {
            Fs3DisegnoCad x = new Fs3DisegnoCad();
            opzioni[i](x);
            // A fresh drawer per option means each count measures that option alone.
            Assert.Equal(tutto.Length - tolti[i], x.Disegna(Modello()).Length);
        }
    }

    [Fact]
    public void OpzioniDiNodoScelteDallaPrimaCondizioneVera()
    {
        // Everything except nodes is hidden. The base text height differs from the conditional
        // one, and only the last condition entry hides information.
        Func<Fs3DisegnoCad.DatiCondizione[], int[]> nascosti = cc =>
        {
            Fs3DisegnoCad d = new Fs3DisegnoCad { NascondiElementi = true, NascondiAzioniNodali = true, NascondiDeformata = true, NascondiSollecitazioni = true };
            d.OpzioniNodoBase.TestoAltezza = 1;
            for (int i = 0; i < cc.Length; i++)
                d.OpzioniNodo.Add(new Fs3DisegnoCad.OpzNodo { Condizione = cc[i], NascondiInformazioni = i == cc.Length - 1, TestoAltezza = 2 });
            // Nodes alone are drawn: each sphere is followed by its label unless that is hidden.
            XnaElemento[] ee = d.Disegna(Modello());
            // A sphere counts as unlabelled when it is last or is not followed by a text. Its
            // position among the spheres, plus one, gives the node number 1 to 3.
            return Enumerable.Range(0, ee.Length).Where(i => ee[i] is XnaEleIVBSferaColori && (i + 1 == ee.Length || !(ee[i + 1] is XnaEleTesto2D)))
                .Select(i => Array.IndexOf(ee.Where(e => e is XnaEleIVBSferaColori).ToArray(), ee[i]) + 1).ToArray();
        };
        Assert.Equal(new[] { 2 }, nascosti(new[] { Fs3DisegnoCad.DatiCondizione.CreaPerIdUguale(2) }));
        Assert.Equal(new[] { 1, 3 }, nascosti(new[] { Fs3DisegnoCad.DatiCondizione.CreaPerIdNonUguale(2) }));
        Assert.Equal(new[] { 1 }, nascosti(new[] { Fs3DisegnoCad.DatiCondizione.CreaPerNomeUguale("nodoA") }));
        Assert.Equal(new[] { 1, 2 }, nascosti(new[] { Fs3DisegnoCad.DatiCondizione.CreaPerNomeContiene("nodo") }));
        Assert.Equal(new[] { 3 }, nascosti(new[] { Fs3DisegnoCad.DatiCondizione.CreaPerNomeNonContiene("nodo") }));
        Assert.Equal(new[] { 1, 3 }, nascosti(new[] { Fs3DisegnoCad.DatiCondizione.CreaPerNomeNonUguale("nodoB") }));
        // The first list entry that holds wins: node 2 takes the first, which keeps its label.
        Assert.Equal(new[] { 1 }, nascosti(new[] { Fs3DisegnoCad.DatiCondizione.CreaPerIdUguale(2), Fs3DisegnoCad.DatiCondizione.CreaPerNomeContiene("nodo") }));
        // When no node matches, the base options apply and every label is drawn.
        Assert.Empty(nascosti(new[] { Fs3DisegnoCad.DatiCondizione.CreaPerIdUguale(9) }));
    }

    [Fact]
    public void PuntiDellaDeformataPerLunghezzaEPasso()
    {
        // Builds a bar from 0 to l along x whose end moves in y; with elements and stresses
        // hidden, only the deformed polyline remains.
        Func<double, int> punti = l =>
        {
            Fs3Modello m = new Fs3Modello();
            Fs3Nodo a = new Fs3Nodo(1, "", new G3dPunto(0, 0, 0)), b = new Fs3Nodo(2, "", new G3dPunto(l, 0, 0)) { SpostamentoY = 0.001 };
            m.EleAsta.Add(new Fs3EleAsta(1, "", a, b));
            XnaElemento[] ee = new Fs3DisegnoCad { NascondiElementi = true, NascondiSollecitazioni = true }.Disegna(m);
            XnaElePolilineaColore pol = (XnaElePolilineaColore)ee.Single();
            int n = 0;
            // Counts the polyline's points by indexing until the index goes out of range.
            try { for (; ; n++) { G3dPunto p = pol[n]; } }
            catch (IndexOutOfRangeException) { }
            // A displacement of 0.001 ends at y = 10, so the deformed shape is drawn magnified.
            Assert.Equal(10.0, pol[n - 1].y, 4);
            return n;
        };
        Assert.Equal(2, punti(4));
        Assert.Equal(3, punti(10));
        // Lengths 10 and 12 both give three points while 14 gives four, so the count rises in
        // steps with length rather than in proportion to it.
        Assert.Equal(3, punti(12));
        Assert.Equal(4, punti(14));
    }
}
