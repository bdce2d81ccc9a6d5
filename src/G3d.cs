/*
 * Provides 3D value types — a point, a vector with a rescalable length and a cross product — and a
 * rigid transform made of a 3x3 rotation matrix followed by a translation. The transform is built
 * from an angle about an axis through a point, and ComponiPrima chains transforms in place. A
 * point is rotated and then translated, while a vector is only rotated. G3dPolilinea keeps an
 * array of points that such a transform can move in place.
 */
using System;

namespace MideVan
{
    /// <summary>
    /// Funzioni di geometria 3d.
    /// </summary>
    public static class G3d
    {
        /// <summary>
        /// Punto a frazione t del segmento p0-p1 (t = 0.5 è il punto medio).
        /// </summary>
        public static G3dPunto PuntoMedio(G3dPunto p0, G3dPunto p1, double t)
        {
            // t outside 0..1 extrapolates. For example, p0 = (0,0,0), p1 = (2,4,0) and t = 0.25
            // give (0.5, 1, 0).
            return p0 + (p1 - p0) * t;
        }

        public static double DistanzaPuntoPunto(G3dPunto p0, G3dPunto p1)
        {
            return (p1 - p0).Modulo;
        }
    }

    /// <summary>
    /// Punto 3d.
    /// </summary>
    [Serializable]
    public struct G3dPunto
    {
        public double x;
        public double y;
        public double z;

        public G3dPunto(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// The default struct, so every coordinate is 0.
        /// </summary>
        public static G3dPunto Zero { get { return new G3dPunto(); } }

        public static G3dPunto operator +(G3dPunto p, G3dVettore v) { return new G3dPunto(p.x + v.u, p.y + v.v, p.z + v.w); }
        public static G3dPunto operator -(G3dPunto p, G3dVettore v) { return new G3dPunto(p.x - v.u, p.y - v.v, p.z - v.w); }
        /// <summary>
        /// The left operand is the end point: p1 − p0 is the vector from p0 to p1.
        /// </summary>
        public static G3dVettore operator -(G3dPunto p1, G3dPunto p0) { return new G3dVettore(p0, p1); }
        public static bool operator ==(G3dPunto a, G3dPunto b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
        public static bool operator !=(G3dPunto a, G3dPunto b) { return !(a == b); }

        public override bool Equals(object obj) { return obj is G3dPunto && this == (G3dPunto)obj; }
        public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode(); }
        public override string ToString() { return string.Format("({0}; {1}; {2})", x, y, z); }
    }

    /// <summary>
    /// Vettore 3d.
    /// </summary>
    [Serializable]
    public struct G3dVettore
    {
        public double u;
        public double v;
        public double w;

        public G3dVettore(double u, double v, double w)
        {
            this.u = u;
            this.v = v;
            this.w = w;
        }

        /// <summary>
        /// Vettore da p0 a p1.
        /// </summary>
        public G3dVettore(G3dPunto p0, G3dPunto p1)
            : this(p1.x - p0.x, p1.y - p0.y, p1.z - p0.z)
        { }

        /// <summary>
        /// Vettore con la direzione di d e modulo m.
        /// </summary>
        public G3dVettore(G3dVettore d, double m)
            : this(d.u, d.v, d.w)
        {
            // A zero d stays zero whatever m is, because the setter skips a zero length.
            Modulo = m;
        }

        public static G3dVettore Zero { get { return new G3dVettore(); } }
        public static G3dVettore VersoreIx { get { return new G3dVettore(1, 0, 0); } }
        public static G3dVettore VersoreJy { get { return new G3dVettore(0, 1, 0); } }
        public static G3dVettore VersoreKz { get { return new G3dVettore(0, 0, 1); } }

        /// <summary>
        /// Lunghezza; impostarla riscala il vettore (un vettore nullo resta nullo).
        /// </summary>
        public double Modulo
        {
            get { return Math.Sqrt(u * u + v * v + w * w); }
            set
            {
                // For example, (3,4,0) set to 10: m = 5, the factor is 2, giving (6,8,0). As a
                // member of a struct, it changes only the variable it is called on, so callers
                // keep the vector in a local before rescaling it.
                double m = Modulo;
                if (m > 0)
                {
                    u *= value / m;
                    v *= value / m;
                    w *= value / m;
                }
            }
        }

        public bool Nullo(double toll)
        {
            // Uses ≤, so a tolerance of 0 is true only for the exact zero vector.
            return Modulo <= toll;
        }

        /// <summary>
        /// Normalizza il vettore.
        /// </summary>
        public void Versore()
        {
            Modulo = 1.0;
        }

        public G3dVettore ProdVett(G3dVettore b)
        {
            // This is this × b. For example, Ix × Jy = (0·0 − 0·1, 0·0 − 1·0, 1·1 − 0·0) = Kz.
            return new G3dVettore(v * b.w - w * b.v, w * b.u - u * b.w, u * b.v - v * b.u);
        }

        public static G3dVettore operator +(G3dVettore a, G3dVettore b) { return new G3dVettore(a.u + b.u, a.v + b.v, a.w + b.w); }
        public static G3dVettore operator *(G3dVettore a, double k) { return new G3dVettore(a.u * k, a.v * k, a.w * k); }
        public static G3dVettore operator *(double k, G3dVettore a) { return a * k; }
        public static bool operator ==(G3dVettore a, G3dVettore b) { return a.u == b.u && a.v == b.v && a.w == b.w; }
        public static bool operator !=(G3dVettore a, G3dVettore b) { return !(a == b); }

        public override bool Equals(object obj) { return obj is G3dVettore && this == (G3dVettore)obj; }
        public override int GetHashCode() { return u.GetHashCode() ^ v.GetHashCode() ^ w.GetHashCode(); }

        public override string ToString() { return string.Format("[{0}; {1}; {2}]", u, v, w); }
    }

    /// <summary>
    /// Trasformazione 3d: rotazione r (matrice 3x3) seguita dalla traslazione t.
    /// </summary>
    [Serializable]
    public sealed class G3dTrasf
    {
        /// <summary>
        /// m_r is applied as the matrix times a column vector; m_t is added after the rotation.
        /// </summary>
        private double[,] m_r;
        private double[] m_t;

        public G3dTrasf()
            : this(0, 0, 0)
        { }

        /// <summary>
        /// Traslazione.
        /// </summary>
        public G3dTrasf(double dx, double dy, double dz)
        {
            // The identity matrix, so only the translation acts.
            m_r = new double[,] { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
            m_t = new double[] { dx, dy, dz };
        }

        /// <summary>
        /// Rotazione di ang attorno all'asse di direzione (nu, nv, nw) passante per (px, py, pz).
        /// </summary>
        public G3dTrasf(double ang, double nu, double nv, double nw, double px, double py, double pz)
            : this()
        {
            ImpRuotaN(ang, nu, nv, nw, px, py, pz);
        }

        public void ImpRuotaN(double ang, double nu, double nv, double nw, double px, double py, double pz)
        {
            G3dVettore n = new G3dVettore(nu, nv, nw);
            n.Versore();
            // The rotation matrix about the unit axis n, with the angle in radians, as Math.Cos
            // and Math.Sin use. For example, π/2 about Kz gives rows (0,−1,0), (1,0,0), (0,0,1),
            // turning Ix into Jy (right-hand rule).
            double c = Math.Cos(ang), s = Math.Sin(ang), k = 1 - c;
            m_r = new double[,] {
                { c + n.u * n.u * k, n.u * n.v * k - n.w * s, n.u * n.w * k + n.v * s },
                { n.v * n.u * k + n.w * s, c + n.v * n.v * k, n.v * n.w * k - n.u * s },
                { n.w * n.u * k - n.v * s, n.w * n.v * k + n.u * s, c + n.w * n.w * k } };
            // The axis point stays fixed: t = p - R p.
            G3dVettore rp = Ruota(new G3dVettore(px, py, pz));
            m_t = new double[] { px - rp.u, py - rp.v, pz - rp.w };
        }

        /// <summary>
        /// Rotazione attorno a I di rx, poi attorno a J di ry, poi attorno a K di rz.
        /// </summary>
        public void ImpRuotaIJK(double rx, double ry, double rz)
        {
            // ImpRuotaN replaces both the matrix and the translation, dropping any earlier state.
            // Each ComponiPrima then applies the next rotation after the ones before, all about
            // axes through the origin.
            ImpRuotaN(rx, 1, 0, 0, 0, 0, 0);
            ComponiPrima(new G3dTrasf(ry, 0, 1, 0, 0, 0, 0));
            ComponiPrima(new G3dTrasf(rz, 0, 0, 1, 0, 0, 0));
        }

        /// <summary>
        /// Compone t dopo questa trasformazione: il risultato applica prima questa, poi t.
        /// </summary>
        public void ComponiPrima(G3dTrasf t)
        {
            // The new matrix is t.R · R, so a point x goes to t(this(x)).
            double[,] r = new double[3, 3];
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    for (int k = 0; k < 3; k++)
                        r[i, j] += t.m_r[i, k] * m_r[k, j];
            // The old translation is carried through t. For example, a translation by (1,0,0)
            // composed with π/2 about Kz gives the matrix of that rotation and the translation
            // (0,1,0), so the origin lands at (0,1,0).
            G3dPunto p = t.Trasforma(new G3dPunto(m_t[0], m_t[1], m_t[2]));
            m_r = r;
            m_t = new double[] { p.x, p.y, p.z };
        }

        public G3dPunto Trasforma(G3dPunto p)
        {
            G3dVettore r = Ruota(new G3dVettore(p.x, p.y, p.z));
            return new G3dPunto(r.u + m_t[0], r.v + m_t[1], r.w + m_t[2]);
        }

        /// <summary>
        /// Un vettore ruota soltanto.
        /// </summary>
        public G3dVettore Trasforma(G3dVettore v)
        {
            // The translation is ignored, so a direction stays a direction.
            return Ruota(v);
        }

        private G3dVettore Ruota(G3dVettore v)
        {
            return new G3dVettore(
                m_r[0, 0] * v.u + m_r[0, 1] * v.v + m_r[0, 2] * v.w,
                m_r[1, 0] * v.u + m_r[1, 1] * v.v + m_r[1, 2] * v.w,
                m_r[2, 0] * v.u + m_r[2, 1] * v.v + m_r[2, 2] * v.w);
        }
    }

    /// <summary>
    /// Posizione (X, Y, Z) e rotazioni attorno agli assi (RotX, RotY, RotZ).
    /// </summary>
    [Serializable]
    public sealed class G3dRotPos
    {
        public G3dRotPos(G3dPunto p)
        {
            // The rotations are not set here and start at 0.
            X = p.x;
            Y = p.y;
            Z = p.z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double RotX { get; set; }
        public double RotY { get; set; }
        public double RotZ { get; set; }
    }

    /// <summary>
    /// Polilinea 3d.
    /// </summary>
    [Serializable]
    public sealed class G3dPolilinea
    {
        private G3dPunto[] m_v;

        public G3dPolilinea(int n)
        {
            m_v = new G3dPunto[n];
        }

        public int NumVertici { get { return m_v.Length; } }

        public G3dPunto this[int i]
        {
            get { return m_v[i]; }
            set { m_v[i] = value; }
        }

        public G3dPunto get_Vertice(int i)
        {
            return m_v[i];
        }

        public void set_Vertice(int i, G3dPunto p)
        {
            m_v[i] = p;
        }

        /// <summary>
        /// A new polyline is built empty and given its own copy of the array. G3dPunto is a struct,
        /// so the copy holds separate values, and later changes to either polyline do not affect
        /// the other.
        /// </summary>
        public G3dPolilinea Clone()
        {
            G3dPolilinea p = new G3dPolilinea(0);
            p.m_v = (G3dPunto[])m_v.Clone();
            return p;
        }

        public void Trasforma(G3dTrasf t)
        {
            // Changes the vertices in place.
            for (int i = 0; i < m_v.Length; i++)
                m_v[i] = t.Trasforma(m_v[i]);
        }

        public override bool Equals(object obj)
        {
            G3dPolilinea p = obj as G3dPolilinea;
            // Polylines are equal only with the same vertex count and exactly equal vertices,
            // position by position.
            if (object.ReferenceEquals(p, null) || p.m_v.Length != m_v.Length)
                return false;
            for (int i = 0; i < m_v.Length; i++)
                if (p.m_v[i] != m_v[i])
                    return false;
            return true;
        }

        public override int GetHashCode()
        {
            // Equal polylines have the same length, so hashing on the count alone agrees with
            // Equals.
            return m_v.Length;
        }
    }
}
