/*
 * Holds a structural model as plain data: nodes with coordinates, analysis displacements and
 * applied forces, and elements that refer to those node objects. A single Fs3Modello keeps one
 * list per element kind and exposes each list through a count and an indexed getter. The shared
 * base Fs3Elemento derives length, a local right-handed axis set and displaced points along the
 * axis from its first two nodes. Bars and beams add end values from the analysis and interpolate
 * them linearly along the length. Element methods read node coordinates and displacements at call
 * time, so they reflect values set on the nodes after the elements were built.
 */
using System;
using System.Collections.Generic;

namespace MideVan
{
    /// <summary>
    /// Il modello strutturale, come lo riempie chi ha eseguito l'analisi.
    /// </summary>
    [Serializable]
    public sealed class Fs3Modello
    {
        /// <summary>
        /// Each list starts empty. The private setters stop the list references from being
        /// replaced, but callers add items directly to the lists.
        /// </summary>
        public Fs3Modello()
        {
            this.Nodi = new List<Fs3Nodo>();
            this.EleMolla = new List<Fs3EleMolla>();
            this.EleAsta = new List<Fs3EleAsta>();
            this.EleTrave = new List<Fs3EleTrave>();
            this.EleTraveWinkler = new List<Fs3EleTraveWinkler>();
        }

        public List<Fs3Nodo> Nodi { get; private set; }
        public List<Fs3EleMolla> EleMolla { get; private set; }
        public List<Fs3EleAsta> EleAsta { get; private set; }
        public List<Fs3EleTrave> EleTrave { get; private set; }
        public List<Fs3EleTraveWinkler> EleTraveWinkler { get; private set; }

        /// <summary>
        /// The counts and the get_ accessors read the same lists, so they reflect every item added
        /// through the list properties. An index out of range throws ArgumentOutOfRangeException
        /// from List.
        /// </summary>
        public int NumeroNodi { get { return this.Nodi.Count; } }
        public int NumeroEleMolla { get { return this.EleMolla.Count; } }
        public int NumeroEleAsta { get { return this.EleAsta.Count; } }
        public int NumeroEleTrave { get { return this.EleTrave.Count; } }
        public int NumeroEleTraveWinkler { get { return this.EleTraveWinkler.Count; } }

        public Fs3Nodo get_Nodo(int i) { return this.Nodi[i]; }
        public Fs3EleMolla get_EleMolla(int i) { return this.EleMolla[i]; }
        public Fs3EleAsta get_EleAsta(int i) { return this.EleAsta[i]; }
        public Fs3EleTrave get_EleTrave(int i) { return this.EleTrave[i]; }
        public Fs3EleTraveWinkler get_EleTraveWinkler(int i) { return this.EleTraveWinkler[i]; }
    }

    /// <summary>
    /// Forze e coppie concentrate applicate a un nodo.
    /// </summary>
    [Serializable]
    public sealed class Fs3ForzaNodo
    {
        public double ForzaX { get; set; }
        public double ForzaY { get; set; }
        public double ForzaZ { get; set; }
        public double CoppiaX { get; set; }
        public double CoppiaY { get; set; }
        public double CoppiaZ { get; set; }
    }

    /// <summary>
    /// Il nodo, con le coordinate, gli spostamenti dell'analisi e le forze applicate.
    /// </summary>
    [Serializable]
    public sealed class Fs3Nodo
    {
        /// <summary>
        /// Holds the params array as passed, without a copy. When no forces are given, C# supplies
        /// an empty array, so NumeroForze is 0.
        /// </summary>
        private Fs3ForzaNodo[] m_for;

        public Fs3Nodo(int id, string nome, G3dPunto c, params Fs3ForzaNodo[] forze)
        {
            this.Id = id;
            this.Nome = nome;
            this.Coordinate = c;
            this.m_for = forze;
        }

        public int Id { get; private set; }
        public string Nome { get; private set; }
        public G3dPunto Coordinate { get; private set; }
        /// <summary>
        /// Displacements start at 0 and are filled in after the analysis. PuntoSuAsse interpolates
        /// them between the two nodes of an element.
        /// </summary>
        public double SpostamentoX { get; set; }
        public double SpostamentoY { get; set; }
        public double SpostamentoZ { get; set; }
        public int NumeroForze { get { return this.m_for.Length; } }

        public Fs3ForzaNodo get_Forze(int i) { return this.m_for[i]; }
    }

    /// <summary>
    /// Le sei sollecitazioni in una sezione: sforzi lungo gli assi locali e momenti attorno a essi.
    /// </summary>
    [Serializable]
    public sealed class SdcSestettoSol
    {
        public double NorX { get; set; }
        public double NorY { get; set; }
        public double NorZ { get; set; }
        public double MomX { get; set; }
        public double MomY { get; set; }
        public double MomZ { get; set; }

        public void Azzera()
        {
            this.NorX = this.NorY = this.NorZ = 0.0;
            this.MomX = this.MomY = this.MomZ = 0.0;
        }

        /// <summary>
        /// Interpolazione lineare tra a (t = 0) e b (t = 1).
        /// </summary>
        internal static SdcSestettoSol Interpola(SdcSestettoSol a, SdcSestettoSol b, double t)
        {
            // Each component is interpolated the same way. For example, with NorX 10 at a and 30
            // at b, t = 0.25 gives 10 + 20·0.25 = 15. A t outside 0..1 extrapolates.
            return new SdcSestettoSol
            {
                NorX = a.NorX + (b.NorX - a.NorX) * t,
                NorY = a.NorY + (b.NorY - a.NorY) * t,
                NorZ = a.NorZ + (b.NorZ - a.NorZ) * t,
                MomX = a.MomX + (b.MomX - a.MomX) * t,
                MomY = a.MomY + (b.MomY - a.MomY) * t,
                MomZ = a.MomZ + (b.MomZ - a.MomZ) * t,
            };
        }
    }

    /// <summary>
    /// La base degli elementi: id, nome e nodi. Per gli elementi a due nodi dà anche la
    /// lunghezza e la terna locale destrorsa, con x dal primo nodo al secondo.
    /// </summary>
    [Serializable]
    public abstract class Fs3Elemento
    {
        /// <summary>
        /// Index 0 is the start node and index 1 the end node. Lunghezza, VersoreAsseX and
        /// PuntoSuAsse read both, so they need an element built with two nodes; with a single node,
        /// index 1 is out of range.
        /// </summary>
        private Fs3Nodo[] m_nod;

        protected Fs3Elemento(int id, string nome, params Fs3Nodo[] nodi)
        {
            this.Id = id;
            this.Nome = nome;
            this.m_nod = nodi;
        }

        public int Id { get; private set; }
        public string Nome { get; private set; }

        public Fs3Nodo get_Nodo(int i) { return this.m_nod[i]; }

        /// <summary>
        /// For example, nodes at (0,0,0) and (3,4,0) give 5.
        /// </summary>
        public double Lunghezza()
        {
            return G3d.DistanzaPuntoPunto(this.m_nod[0].Coordinate, this.m_nod[1].Coordinate);
        }

        public G3dVettore VersoreAsseX()
        {
            // The vector is stored in a local because Versore changes the struct it is called on.
            // Nodes (0,0,0) and (3,4,0) give (0.6, 0.8, 0); coincident nodes give the zero vector,
            // which Versore leaves at zero.
            G3dVettore x = this.m_nod[1].Coordinate - this.m_nod[0].Coordinate;
            x.Versore();
            return x;
        }

        /// <summary>
        /// La parte di Kz normale all'asse (di Jy se l'asse è verticale).
        /// </summary>
        public G3dVettore VersoreAsseZ(G3dVettore x)
        {
            G3dVettore r = G3dVettore.VersoreKz;
            // x is a unit vector, so a cross product within 1e-9 of zero means x is (almost)
            // parallel to Kz, and Jy is used as the reference instead.
            if (x.ProdVett(r).Nullo(1e-9))
                r = G3dVettore.VersoreJy;
            // For a unit x, x × (r × x) is the part of r normal to x. With x = (1,0,0) it gives
            // Kz; with a vertical x = (0,0,1) it gives Jy.
            G3dVettore z = x.ProdVett(r.ProdVett(x));
            z.Versore();
            return z;
        }

        public G3dVettore VersoreAsseY(G3dVettore x, G3dVettore z)
        {
            // z × x completes the right-handed set (x × y = z). No normalisation is needed because
            // x and z are orthogonal unit vectors; for x = Ix and z = Kz it gives Jy.
            return z.ProdVett(x);
        }

        /// <summary>
        /// Il punto a distanza s lungo l'asse, spostato di k volte gli spostamenti dei nodi
        /// interpolati in s.
        /// </summary>
        protected G3dPunto PuntoSuAsse(double s, double k)
        {
            // s is measured from the first node, and k scales the displacements. For example, with
            // length 4, s = 1, the first node not displaced and the second moved by (0,0,-0.02), t
            // is 0.25, d is (0,0,-0.005), and k = 100 lowers the point by 0.5.
            double t = s / this.Lunghezza();
            Fs3Nodo a = this.m_nod[0], b = this.m_nod[1];
            G3dVettore d = new G3dVettore(
                a.SpostamentoX + (b.SpostamentoX - a.SpostamentoX) * t,
                a.SpostamentoY + (b.SpostamentoY - a.SpostamentoY) * t,
                a.SpostamentoZ + (b.SpostamentoZ - a.SpostamentoZ) * t);
            return a.Coordinate + this.VersoreAsseX() * s + d * k;
        }
    }

    [Serializable]
    public sealed class Fs3EleMolla : Fs3Elemento
    {
        public Fs3EleMolla(int id, string nome, Fs3Nodo n)
            : base(id, nome, n)
        {
        }

        public double RigidezzaKtX { get; set; }
        public double RigidezzaKtY { get; set; }
        public double RigidezzaKtZ { get; set; }
        public double RigidezzaKrX { get; set; }
        public double RigidezzaKrY { get; set; }
        public double RigidezzaKrZ { get; set; }
    }

    /// <summary>
    /// L'asta: solo sforzo normale, dato dall'analisi ai due estremi.
    /// </summary>
    [Serializable]
    public sealed class Fs3EleAsta : Fs3Elemento
    {
        public Fs3EleAsta(int id, string nome, Fs3Nodo n0, Fs3Nodo n1)
            : base(id, nome, n0, n1)
        {
        }

        public double Area { get; set; }
        public double ModEl { get; set; }
        /// <summary>
        /// The analysis sets these two values; Sollecitazione interpolates between them.
        /// </summary>
        public double SollecitazioneInizio { get; set; }
        public double SollecitazioneFine { get; set; }

        public G3dPunto PuntoSuAsta(double s, double k)
        {
            return this.PuntoSuAsse(s, k);
        }

        public double Sollecitazione(double s)
        {
            // Linear in s. For example, start 10, end -20, length 5 and s = 2 give 10 − 30·2/5 =
            // −2.
            return this.SollecitazioneInizio + (this.SollecitazioneFine - this.SollecitazioneInizio) * s / this.Lunghezza();
        }
    }

    /// <summary>
    /// La trave: le sei sollecitazioni date dall'analisi ai due estremi.
    /// </summary>
    [Serializable]
    public class Fs3EleTrave : Fs3Elemento
    {
        public Fs3EleTrave(int id, string nome, Fs3Nodo n0, Fs3Nodo n1)
            : base(id, nome, n0, n1)
        {
            // Both ends start as all-zero sextets, so Sollecitazioni works before the analysis
            // sets them; the setters let callers replace them.
            this.SollecitazioniInizio = new SdcSestettoSol();
            this.SollecitazioniFine = new SdcSestettoSol();
        }

        public double Area { get; set; }
        public double ModEl { get; set; }
        public double ModG { get; set; }
        public double MomJx { get; set; }
        public double MomJy { get; set; }
        public double MomJz { get; set; }
        public int NumeroCarichiTrapeziX { get; set; }
        public int NumeroCarichiTrapeziPianoXY { get; set; }
        public int NumeroCarichiTrapeziPianoXZ { get; set; }
        public SdcSestettoSol SollecitazioniInizio { get; set; }
        public SdcSestettoSol SollecitazioniFine { get; set; }

        public G3dPunto PuntoSuTrave(double s, double k)
        {
            return this.PuntoSuAsse(s, k);
        }

        public SdcSestettoSol Sollecitazioni(double s)
        {
            // s is turned into the fraction t = s / Lunghezza(), so s = 0 returns the start values
            // and s = Lunghezza() the end values.
            return SdcSestettoSol.Interpola(this.SollecitazioniInizio, this.SollecitazioniFine, s / this.Lunghezza());
        }
    }

    /// <summary>
    /// La trave su suolo elastico alla Winkler.
    /// </summary>
    [Serializable]
    public sealed class Fs3EleTraveWinkler : Fs3EleTrave
    {
        /// <summary>
        /// Takes every property and method from Fs3EleTrave; only the three ModK values are added.
        /// </summary>
        public Fs3EleTraveWinkler(int id, string nome, Fs3Nodo n0, Fs3Nodo n1)
            : base(id, nome, n0, n1)
        {
        }

        public double ModKx { get; set; }
        public double ModKy { get; set; }
        public double ModKz { get; set; }
    }
}
