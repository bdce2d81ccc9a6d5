/*
 * Renders a tube or truncated cone between two points as three indexed triangle meshes: the side
 * surface and a flat cap at each end, each end with its own radius and color. The full constructor
 * stores the settings and then builds one closed ring of points around the axis at each end. These
 * two rings are the only geometry the other methods read: buffer creation, the bounding sphere and
 * the optional edge wireframe all use them. The blending flag chooses premultiplied colors, the
 * effect's cull mode and the reorder level. The world matrix is the identity because ring vertices
 * are already placed at absolute positions.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace MideVan
{
    /// <summary>
    /// No shown member changes the settings after construction, so the rings and the buffers made
    /// from them stay consistent with the fields.
    /// </summary>
    public sealed class XnaEleIVBCilindroColori : XnaEleIndVerBuffer<XnaBase.VertexPositionNormalColor>
    {
        private G3dPunto m_pt0; // punto iniziale
        private G3dPunto m_pt1; // punto finale
        private double m_r0; // raggio iniziale
        private double m_r1; // raggio finale
        private Color m_col0; // colore iniziale
        private Color m_col1; // colore finale
        private int m_nv; // n° vertici poligoni (lati delle sfaccettature)
        private int m_nl; // n° livelli intermedi (x sfaccettare il tubolare)
        private bool m_eb; // disegna wireframe
        private bool m_ab; // abilita miscelamento trasparenza (alpha)
        private bool m_al; //abilita illuminazione
        /// <summary>
        /// Each ring holds m_nv+1 vertices, and only CreaPolilinee builds them from the fields
        /// above.
        /// </summary>
        private G3dPolilinea m_pol0; // x creare tubolare: parallela verso m_pt0
        private G3dPolilinea m_pol1; // x creare tubolare: parallela verso m_pt1

        /// <summary>
        /// Defaults: both points at the origin, zero radii, three sides, one level, cornflower blue
        /// at both ends, no edges and no blending.
        /// </summary>
        public XnaEleIVBCilindroColori()
            : this(G3dPunto.Zero, G3dPunto.Zero, 0.0, 0.0, Color.CornflowerBlue,
            Color.CornflowerBlue, 3, 1, false, false)
        {
        }

        /// <summary>
        /// The shorter constructors supply, in turn, an empty string, lighting enabled and state
        /// Nessuno.
        /// </summary>
        public XnaEleIVBCilindroColori(G3dPunto pt0, G3dPunto pt1,
            double r0, double r1, Color col0, Color col1, int nv, int nl, bool eb, bool ab)
            : this(pt0, pt1, r0, r1, col0, col1, nv, nl, eb, ab, string.Empty)
        {
        }

        public XnaEleIVBCilindroColori(G3dPunto pt0, G3dPunto pt1,
            double r0, double r1, Color col0, Color col1, int nv, int nl, bool eb, bool ab, string eis)
            : this(pt0, pt1, r0, r1, col0, col1, nv, nl, eb, ab, true, eis)
        {
        }

        public XnaEleIVBCilindroColori(G3dPunto pt0, G3dPunto pt1,
            double r0, double r1, Color col0, Color col1, int nv, int nl, bool eb, bool ab, bool al, string eis)
            : this(pt0, pt1, r0, r1, col0, col1, nv, nl, eb, ab, al, eis, XnaBase.EleStato.Nessuno)
        {
        }

        public XnaEleIVBCilindroColori(G3dPunto pt0, G3dPunto pt1,
            double r0, double r1, Color col0, Color col1, int nv, int nl, bool eb, bool ab, bool al, string eis, XnaBase.EleStato st)
            : base(eis, st)
        {
            m_pt0 = pt0;
            m_pt1 = pt1;
            m_r0 = r0;
            m_r1 = r1;
            m_col0 = col0;
            m_col1 = col1;
            m_nv = nv;
            m_nl = nl;
            m_eb = eb;
            m_ab = ab;
            m_al = al;
            // The rings must be built after every field is set, since CreaPolilinee reads the
            // points, the radii and m_nv.
            CreaPolilinee();
        }

        public XnaEleIVBCilindroColori(XnaEleIVBCilindroColori xe)
            : base(xe)
        // non deep ma sicuro perché immutabili
        {
            m_pt0 = xe.m_pt0;
            m_pt1 = xe.m_pt1;
            m_r0 = xe.m_r0;
            m_r1 = xe.m_r1;
            m_col0 = xe.m_col0;
            m_col1 = xe.m_col1;
            m_nv = xe.m_nv;
            m_nl = xe.m_nl;
            m_eb = xe.m_eb;
            m_ab = xe.m_ab;
            m_al = xe.m_al;
            // The rings are cloned rather than shared, so the copy owns its own polyline objects;
            // the other fields are assigned directly.
            m_pol0 = xe.m_pol0.Clone();
            m_pol1 = xe.m_pol1.Clone();
        }

        /// <summary>
        /// Crea le due polilinee necessarie al tracciamento del cilindro.
        /// La poli0 degli m_nv punti (equidistanti) sul cerchio di raggio m_r0 centrato in m_pt0.
        /// La poli1 degli m_nv punti (equidistanti) sul cerchio di raggio m_r1 centrato in m_pt1.
        /// In coda replica il punto iniziale, così da avere sempre m_nv+1 punti
        /// (serve all'algoritmo di triangolazione).
        /// Il versore radiale N0 è il prodotto vettoriale dell'asse con Kz (o con -Jy se l'asse è parallelo a Kz).
        /// I punti successivi si ottengono ruotando di 2*PI / m_nv attorno all'asse.
        /// Se il raggio è 0 si hanno m_nv punti coincidenti.
        /// </summary>
        private void CreaPolilinee()
        {
            G3dVettore vAsse = new G3dVettore(m_pt0, m_pt1);
            
            // Crossing the axis with Kz gives a direction perpendicular to it. When the axis has
            // no x or y component, that cross product would be the zero vector, hence the switch
            // to -Jy.
            G3dVettore vN0 = G3dVettore.VersoreKz;
            if (vAsse.u == 0 && vAsse.v == 0)
            {
                vN0 = -1 * G3dVettore.VersoreJy; // caso limite
            }
            vN0 = vAsse.ProdVett(vN0);
            // Normalizing here means that scaling by m_r0 and m_r1 gives radial offsets of exactly
            // those lengths.
            vN0.Versore();
            double alfagiro = 0;
            // With m_nv zero the angle stays 0 and the loop below never runs, so there is no
            // division by zero.
            if (m_nv > 0)
            {
                // Example: m_nv = 6 gives 2π/6 ≈ 1.047 rad, so there are six points 60 degrees
                // apart plus the closing seventh.
                alfagiro = (2 * Math.PI) / m_nv;
            }

            G3dVettore vP000 = new G3dVettore(vN0, m_r0);
            G3dVettore vP001 = new G3dVettore(vN0, m_r1);
            m_pol0 = new G3dPolilinea(m_nv + 1);
            m_pol1 = new G3dPolilinea(m_nv + 1);
            int i;
            G3dTrasf Ruota = new G3dTrasf();
            // The axis is normalized only here, after it has served in the cross product. Its unit
            // components and m_pt0 then define the rotation line.
            vAsse.Versore();
            Ruota.ImpRuotaN(alfagiro, vAsse.u, vAsse.v, vAsse.w, m_pt0.x, m_pt0.y, m_pt0.z);
            // Both offsets go through the same rotation at each step, so vertex i of both rings
            // sits at the same angle around the axis.
            for (i = 0; i < m_nv; i++)
            {
                m_pol0.set_Vertice(i, m_pt0 + vP000);
                m_pol1.set_Vertice(i, m_pt1 + vP001);
                vP000 = Ruota.Trasforma(vP000);
                vP001 = Ruota.Trasforma(vP001);
            }
            m_pol0.set_Vertice(m_nv, m_pol0.get_Vertice(0));
            m_pol1.set_Vertice(m_nv, m_pol1.get_Vertice(0));
        }

        #region XnaEleIndVerBuffer abstract PrivateMembers

        protected override DatiBuffer[] EleIndVerCreaDatiBuffer(GraphicsDevice dev, XnaRisorse ris,
            XnaBase.OpzDisegno opzd, BufferUsage usage)
        {
            VertexBuffer VBuffer;
            IndexBuffer IBuffer;
            int NV;
            int NP;
            DatiBuffer[] aVB = new DatiBuffer[3];

            // With blending on, FromNonPremultiplied turns a straight-alpha color into
            // premultiplied form. For example, white with alpha 128 becomes about
            // (128,128,128,128). Without blending the colors pass through unchanged.
            Color coldf0 = m_ab ? Color.FromNonPremultiplied(m_col0.ToVector4()) : m_col0;
            Color coldf1 = m_ab ? Color.FromNonPremultiplied(m_col1.ToVector4()) : m_col1;

            // Buffer 0 is the side surface joining the two rings, built with m_nl levels and
            // colored from coldf0 at one end to coldf1 at the other.
            XnaBase.BCCreaSupPoli3dCollegate(dev, m_pol0, m_pol1, coldf0, coldf1, m_nl,
                usage, out VBuffer, out IBuffer, out NV, out NP);

            aVB[0] = new DatiBuffer();
            aVB[0].PrimitiveType = PrimitiveType.TriangleList;
            aVB[0].BaseVertex = 0;
            aVB[0].MinVertexIndex = 0;
            aVB[0].NumVertices = NV;
            aVB[0].StartIndex = 0;
            aVB[0].PrimitiveCount = NP;
            aVB[0].BufVertexBuffer = VBuffer;
            aVB[0].BufIndexBuffer = IBuffer;
            // This is the same point set EleIndVerCalcolaSferaCircoscritta uses, so this sphere
            // equals the element's own.
            Microsoft.Xna.Framework.Vector3[] aPn = XnaBase.BCPuntiSupPoli3dCollegate(m_pol0, m_pol1, m_nl);
            aVB[0].BoundingSphere = XnaBase.CalcolaSferaCircoscrittaBubble(aPn, true);
            aVB[0].Id = string.Empty;

            // Buffer 1 is the cap from m_pt0 out to ring 0, in a single color. The cap at m_pt1
            // differs in its center, ring and color, and in passing true for the boolean argument.
            XnaBase.BCCreaSupPoli3dPunto(dev, m_pt0, m_pol0, coldf0, coldf0, false,
                usage, out VBuffer, out IBuffer, out NV, out NP);
            aVB[1] = new DatiBuffer();
            aVB[1].PrimitiveType = PrimitiveType.TriangleList;
            aVB[1].BaseVertex = 0;
            aVB[1].MinVertexIndex = 0;
            aVB[1].NumVertices = NV;
            aVB[1].StartIndex = 0;
            aVB[1].PrimitiveCount = NP;
            aVB[1].BufVertexBuffer = VBuffer;
            aVB[1].BufIndexBuffer = IBuffer;
            // The cap's sphere is computed from its ring vertices after they are converted by
            // RHPunto.
            aPn = new Vector3[m_pol0.NumVertici];
            for (int i = 0; i < m_pol0.NumVertici; i++)
            {
                aPn[i] = XnaBase.RHPunto(m_pol0.get_Vertice(i));
            }
            aVB[1].BoundingSphere = XnaBase.CalcolaSferaCircoscrittaBubble(aPn, true);
            aVB[1].Id = string.Empty;

            XnaBase.BCCreaSupPoli3dPunto(dev, m_pt1, m_pol1, coldf1, coldf1, true,
                usage, out VBuffer, out IBuffer, out NV, out NP);
            aVB[2] = new DatiBuffer();
            aVB[2].PrimitiveType = PrimitiveType.TriangleList;
            aVB[2].BaseVertex = 0;
            aVB[2].MinVertexIndex = 0;
            aVB[2].NumVertices = NV;
            aVB[2].StartIndex = 0;
            aVB[2].PrimitiveCount = NP;
            aVB[2].BufVertexBuffer = VBuffer;
            aVB[2].BufIndexBuffer = IBuffer;
            aPn = new Vector3[m_pol1.NumVertici];
            for (int i = 0; i < m_pol1.NumVertici; i++)
            {
                aPn[i] = XnaBase.RHPunto(m_pol1.get_Vertice(i));
            }
            aVB[2].BoundingSphere = XnaBase.CalcolaSferaCircoscrittaBubble(aPn, true);
            aVB[2].Id = string.Empty;

            // All three buffers are triangle lists that start at index and vertex zero and have an
            // empty Id.
            return aVB;
        }

        protected override BoundingSphere EleIndVerCalcolaSferaCircoscritta()
        {
            Vector3[] aPn = XnaBase.BCPuntiSupPoli3dCollegate(m_pol0, m_pol1, m_nl);
            return XnaBase.CalcolaSferaCircoscrittaBubble(aPn, true);
        }

        protected override Matrix EleIndVerCreaMatriceMondo()
        {
            // No transform is needed because the rings were built around m_pt0 and m_pt1 directly.
            return Matrix.Identity;
        }

        protected override bool EleIndVerAggiorna(TimeSpan tt, TimeSpan dt)
        {
            // The geometry does not depend on time, so this returns false whatever tt and dt are.
            return false;
        }

        protected override Effect EleIndImpostaEffetto(XnaEffetti eff, XnaRisorse ris,
            XnaBase.OpzDisegno opzd, int ind, string id)
        {
            // ind and id are ignored, so all three buffers get the same effect, and m_al carries
            // the lighting choice. With blending, culling is off so inner faces show through the
            // transparent surface. Opaque cylinders cull clockwise faces.
            if (m_ab)
            {
                return eff.EffVertexColor(true, m_al, CullMode.None);
            }
            else
            {
                return eff.EffVertexColor(false, m_al, CullMode.CullClockwiseFace);
            }
        }

        protected override int EleIndLivelloRiordino
        {
            get
            {
                // Transparent cylinders report level 1 and opaque ones 0, which keeps the two
                // groups in separate reorder levels.
                if (m_ab)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }

        protected override void EleDisegna3D(XnaEffetti eff,
            XnaRisorse ris, XnaBase.OpzDisegno opzd)
        {
            // The base draws the filled buffers first. Edges are drawn over them only when m_eb is
            // set, in border colors that opzd derives from the unconverted end colors.
            base.EleDisegna3D(eff, ris, opzd);
            if (m_eb)
            {
                XnaBase.DisegnaWireFramePoli3dCollegate(eff, m_pol0, m_pol1, opzd.ColoreBordo(m_col0), opzd.ColoreBordo(m_col1), false);
            }
        }

        #endregion

        #region Public method

        public override XnaElemento Clone()
        {
            // Cloning goes through the copy constructor, so the clone gets its own rings.
            return new XnaEleIVBCilindroColori(this);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (!(obj is XnaEleIVBCilindroColori))
            {
                return false;
            }
            XnaEleIVBCilindroColori v = obj as XnaEleIVBCilindroColori;
            // Equals compares the eleven settings one by one but not the rings, which are derived
            // from them, and then defers to the base.
            if (m_pt0 != v.m_pt0)
            {
                return false;
            }
            if (m_pt1 != v.m_pt1)
            {
                return false;
            }
            if (m_r0 != v.m_r0)
            {
                return false;
            }
            if (m_r1 != v.m_r1)
            {
                return false;
            }
            if (m_col0 != v.m_col0)
            {
                return false;
            }
            if (m_col1 != v.m_col1)
            {
                return false;
            }
            if (m_nv != v.m_nv)
            {
                return false;
            }
            if (m_nl != v.m_nl)
            {
                return false;
            }
            if (m_eb != v.m_eb)
            {
                return false;
            }
            if (m_ab != v.m_ab)
            {
                return false;
            }
            if (m_al != v.m_al)
            {
                return false;
            }
            return base.Equals(v);
        }

        public override int GetHashCode()
        {
            // Only the base contributes to the hash, so elements that differ only in the fields
            // compared above share a hash code.
            return base.GetHashCode();
        }
        #endregion
    }
}
