/*
 * Provides 2D types: paired horizontal and vertical alignments, a point, a polygon with a fixed
 * vertex count, and ear-clipping triangulation. G2dTriPolIndici.Suddividi reads a G2dPoligono,
 * works out its winding from the signed area, and cuts one convex, empty corner at a time. It
 * stores each triangle as three vertex indices into the polygon, and Indici returns them as an
 * array.
 */
using System;
using System.Collections.Generic;

namespace MideVan
{
    /// <summary>
    /// Tipi di geometria 2d.
    /// </summary>
    public static class G2d
    {
        [Serializable]
        public enum AllinOriz
        {
            Sinistra,
            Centro,
            Destra,
            /// <summary>
            /// An alias with the same value as Centro, so the two compare equal and share a hash.
            /// </summary>
            Centrale = Centro,
        }

        [Serializable]
        public enum AllinVert
        {
            Sotto,
            Centro,
            Sopra,
            Centrale = Centro,
            /// <summary>
            /// Centrale and Superiore are aliases of Centro and Sopra, as in AllinOriz.
            /// </summary>
            Superiore = Sopra,
        }

        /// <summary>
        /// Allineamento orizzontale e verticale rispetto a un punto.
        /// </summary>
        [Serializable]
        public struct Allineamento
        {
            public static readonly Allineamento Centrato = new Allineamento(AllinOriz.Centro, AllinVert.Centro);
            public static readonly Allineamento SopraDestra = new Allineamento(AllinOriz.Destra, AllinVert.Sopra);
            public static readonly Allineamento SopraSinistra = new Allineamento(AllinOriz.Sinistra, AllinVert.Sopra);
            public static readonly Allineamento SottoCentro = new Allineamento(AllinOriz.Centro, AllinVert.Sotto);
            public static readonly Allineamento SottoDestra = new Allineamento(AllinOriz.Destra, AllinVert.Sotto);

            private AllinOriz m_or;
            private AllinVert m_ve;

            public Allineamento(AllinOriz or, AllinVert ve)
            {
                m_or = or;
                m_ve = ve;
            }

            public AllinOriz AllinOr { get { return m_or; } }
            public AllinVert AllinVe { get { return m_ve; } }

            public static bool operator ==(Allineamento a, Allineamento b) { return a.m_or == b.m_or && a.m_ve == b.m_ve; }
            public static bool operator !=(Allineamento a, Allineamento b) { return !(a == b); }
            public override bool Equals(object obj) { return obj is Allineamento && this == (Allineamento)obj; }
            /// <summary>
            /// Each enum has three distinct values (0 to 2), so or·3 + ve maps the nine
            /// combinations to distinct values 0 to 8.
            /// </summary>
            public override int GetHashCode() { return (int)m_or * 3 + (int)m_ve; }
        }
    }

    /// <summary>
    /// Punto 2d.
    /// </summary>
    [Serializable]
    public struct G2dPunto
    {
        public double x;
        public double y;

        public G2dPunto(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// Exact comparison of doubles, with no tolerance.
        /// </summary>
        public static bool operator ==(G2dPunto a, G2dPunto b) { return a.x == b.x && a.y == b.y; }
        public static bool operator !=(G2dPunto a, G2dPunto b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is G2dPunto && this == (G2dPunto)obj; }
        public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode(); }
    }

    /// <summary>
    /// Poligono 2d.
    /// </summary>
    [Serializable]
    public sealed class G2dPoligono
    {
        private G2dPunto[] m_v;

        public G2dPoligono(int n)
        {
            m_v = new G2dPunto[n];
        }

        public int NumVertici { get { return m_v.Length; } }

        public G2dPunto this[int i]
        {
            get { return m_v[i]; }
            set { m_v[i] = value; }
        }
    }

    /// <summary>
    /// Suddivisione in triangoli di un poligono semplice, convesso o no, in entrambi i versi.
    /// </summary>
    public sealed class G2dTriPolIndici
    {
        /// <summary>
        /// A flat list with three entries per triangle. Suddividi rebuilds it, and Indici reads it.
        /// </summary>
        private List<int> m_ind = new List<int>();

        /// <summary>
        /// Taglia un orecchio alla volta; un poligono che non si può suddividere solleva un'eccezione.
        /// </summary>
        public void Suddividi(G2dPoligono p)
        {
            // Clearing first keeps repeated calls from piling up triangles from earlier polygons.
            m_ind.Clear();
            List<int> r = new List<int>();
            double a = 0;
            // r holds the indices still to cut. Summing the cross products about the origin gives
            // twice the signed area: the unit square (0,0),(1,0),(1,1),(0,1) sums 0+1+1+0 = 2,
            // positive for counterclockwise.
            for (int i = 0; i < p.NumVertici; i++)
            {
                r.Add(i);
                a += Prodotto(p[i], p[(i + 1) % p.NumVertici], new G2dPunto());
            }
            // Fewer than three vertices, or zero total area, throws before anything is added.
            if (p.NumVertici < 3 || a == 0)
                throw new InvalidOperationException("Poligono degenere: impossibile suddividerlo in triangoli.");
            // Each pass emits one triangle and removes one index, so n vertices give n − 2
            // triangles; a square gives 6 indices.
            while (r.Count > 3)
            {
                int k = 0;
                // Takes the first ear found, scanning from position 0 of the remaining indices.
                while (k < r.Count && !Orecchio(p, r, k, Math.Sign(a)))
                    k++;
                // When no corner qualifies, the exception leaves in m_ind the triangles emitted so
                // far.
                if (k == r.Count)
                    throw new InvalidOperationException("Poligono non semplice: impossibile suddividerlo in triangoli.");
                // Previous, ear and next, in the polygon's own winding order.
                m_ind.AddRange(new int[] { r[(k + r.Count - 1) % r.Count], r[k], r[(k + 1) % r.Count] });
                r.RemoveAt(k);
            }
            // The last three indices form the final triangle.
            m_ind.AddRange(r);
        }

        public int[] Indici()
        {
            // ToArray returns a new array, so changes by the caller do not reach m_ind.
            return m_ind.ToArray();
        }

        private static bool Orecchio(G2dPoligono p, List<int> r, int k, int verso)
        {
            G2dPunto a = p[r[(k + r.Count - 1) % r.Count]], b = p[r[k]], c = p[r[(k + 1) % r.Count]];
            // The corner must turn the same way as the whole polygon; a collinear corner (sign 0)
            // is also rejected.
            if (Math.Sign(Prodotto(a, b, c)) != verso)
                return false;
            // A remaining vertex that lies inside the triangle, or on one of its edges,
            // disqualifies the ear. Points equal to a or c are skipped, so repeated coordinates do
            // not block it.
            foreach (int i in r)
            {
                G2dPunto q = p[i];
                if (i == r[k] || (q.x == a.x && q.y == a.y) || (q.x == c.x && q.y == c.y))
                    continue;
                if (Math.Sign(Prodotto(a, b, q)) != -verso && Math.Sign(Prodotto(b, c, q)) != -verso && Math.Sign(Prodotto(c, a, q)) != -verso)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Doppia area con segno del triangolo a, b, c (positiva se antiorario).
        /// </summary>
        private static double Prodotto(G2dPunto a, G2dPunto b, G2dPunto c)
        {
            // For example, a = (0,0), b = (1,0) and c = (0,1) give 1·1 − 0·0 = 1.
            return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
        }
    }
}
