/*
 * Holds a list of triangles whose corners each carry a position and a colour, and draws them
 * through the shared vertex-colour effect. Every constructor converts its points with
 * XnaBase.RHPunto, stores them as a flat triangle list (three vertices per triangle) and caches
 * the bounding sphere. The base class calls the Ele overrides to draw the triangles, optionally
 * outline each one, sort by depth along the view direction and test rays against the triangles.
 * The vertices never change after construction, so the cached sphere stays valid.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace MideVan
{
    public sealed class XnaEleTriColore : XnaElemento
    {
        /// <summary>
        /// Flat triangle list: vertices 3k, 3k+1 and 3k+2 form triangle k.
        /// </summary>
        private VertexPositionColor[] m_v;
        private CullMode m_cm;
        private bool m_ab;
        private bool m_eb;

        /// <summary>
        /// Computed once from m_v in each constructor; the copy constructor takes it over
        /// unchanged.
        /// </summary>
        private BoundingSphere m_bs;

        /// <summary>
        /// Empty element: no vertices, a zero-radius sphere at the origin, and EleHaLimiti is
        /// false.
        /// </summary>
        public XnaEleTriColore()
        {
            m_v = new VertexPositionColor[0];
            m_cm = CullMode.None;
            m_ab = false;
            m_eb = false;
            m_bs = CalcolaSferaCircoscritta();
        }

        public XnaEleTriColore(G3dPunto p0, Color c0, G3dPunto p1, Color c1, G3dPunto p2, Color c2, CullMode cm, bool ab, bool eb) :
            this(p0, c0, p1, c1, p2, c2, cm, ab, eb, string.Empty)
        {
        }

        public XnaEleTriColore(G3dPunto p0, Color c0, G3dPunto p1, Color c1, G3dPunto p2, Color c2, CullMode cm, bool ab, bool eb, string eis) :
            this(p0, c0, p1, c1, p2, c2, cm, ab, eb, eis, XnaBase.EleStato.Nessuno)
        {
        }

        public XnaEleTriColore(G3dPunto p0, Color c0, G3dPunto p1, Color c1, G3dPunto p2, Color c2, CullMode cm, bool ab, bool eb, string eis, XnaBase.EleStato st) :
            base(st, eis)
        {
            m_v = new VertexPositionColor[3];
            m_v[0] = new VertexPositionColor(XnaBase.RHPunto(p0), c0);
            m_v[1] = new VertexPositionColor(XnaBase.RHPunto(p1), c1);
            m_v[2] = new VertexPositionColor(XnaBase.RHPunto(p2), c2);
            m_cm = cm;
            m_ab = ab;
            m_eb = eb;
            m_bs = CalcolaSferaCircoscritta();
        }

        public XnaEleTriColore(IList<G3dPunto> p, IList<Color> c, CullMode cm, bool ab, bool eb) :
            this(p, c, cm, ab, eb, string.Empty)
        {

        }

        public XnaEleTriColore(IList<G3dPunto> p, IList<Color> c, CullMode cm, bool ab, bool eb, string eis) :
            this(p, c, cm, ab, eb, eis, XnaBase.EleStato.Nessuno)
        {

        }

        public XnaEleTriColore(IList<G3dPunto> p, IList<Color> c, CullMode cm, bool ab, bool eb, string eis, XnaBase.EleStato st) :
            base(st, eis)
        {
            // Extra points or extra colours are dropped, e.g. 6 points and 5 colours give 5
            // vertices, which is one triangle plus two unused vertices.
            int nv = Math.Min(p.Count, c.Count);
            m_v = new VertexPositionColor[nv];
            for (int i = 0; i < nv; i++)
            {
                m_v[i] = new VertexPositionColor(XnaBase.RHPunto(p[i]), c[i]);
            }
            m_cm = cm;
            m_ab = ab;
            m_eb = eb;
            m_bs = CalcolaSferaCircoscritta();
        }

        /// <summary>
        /// Builds a new vertex array, so the clone does not share m_v with the source.
        /// </summary>
        public XnaEleTriColore(XnaEleTriColore xe) :
            base(xe)
        {
            m_v = new VertexPositionColor[xe.m_v.Length];
            for (int i = 0; i < xe.m_v.Length; i++)
            {
                m_v[i] = new VertexPositionColor(xe.m_v[i].Position, xe.m_v[i].Color);
            }
            m_cm = xe.m_cm;
            m_ab = xe.m_ab;
            m_eb = xe.m_eb;
            m_bs = xe.m_bs;
        }

        /// <summary>
        /// Integer division drops leftover vertices, e.g. 7 vertices give 2 triangles and the 7th
        /// is never drawn.
        /// </summary>
        public int NumeroTriangoli
        {
            get
            {
                return m_v.Length / 3;
            }
        }

        private BoundingSphere CalcolaSferaCircoscritta()
        {
            if (m_v.Length <= 0)
            {
                return new BoundingSphere(Vector3.Zero, 0.0f);
            }
            Vector3[] vv = new Vector3[m_v.Length];
            for (int i = 0; i < m_v.Length; i++)
            {
                vv[i] = m_v[i].Position;
            }
            // All vertices are passed, including leftovers that do not complete a triangle.
            return XnaBase.CalcolaSferaCircoscrittaBubble(vv, true);
        }

        protected override bool EleHaLimiti
        {
            get
            {
                return NumeroTriangoli > 0;
            }
        }

        /// <summary>
        /// The triangles are drawn straight from the managed array with DrawUserPrimitives, so no
        /// setup or device resources are needed here.
        /// </summary>
        protected override void EleInizializza(GraphicsDevice dev, XnaBase.OpzDisegno opzd)
        {
        }

        protected override void EleCreaRisorse(GraphicsDevice dev, XnaRisorse ris, XnaBase.OpzDisegno opzd)
        {
        }

        protected override void EleDistruggiRisorse()
        {
        }

        protected override void EleAggiorna(TimeSpan tt, TimeSpan dt, XnaBase.OpzDisegno opzd)
        {
        }

        protected override void EleDisegna2D(SpriteBatch sb, XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd)
        {
        }

        protected override void EleDisegna3D(XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd)
        {
            int nt = NumeroTriangoli;
            if (nt <= 0)
            {
                return;
            }

            // Positions are stored already transformed, so the world matrix must be identity, or a
            // matrix left by an earlier element would move the triangles.
            eff.MatriceMondo = Microsoft.Xna.Framework.Matrix.Identity;

            // m_ab and m_cm choose the effect configuration; the second argument is always false
            // here.
            Effect eftct = eff.EffVertexColor(m_ab, false, m_cm);
            foreach (EffectPass ep in eftct.CurrentTechnique.Passes)
            {
                ep.Apply();
                eff.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, m_v, 0, nt);
            }

            // The effect is reset before the outline pass so that the wireframe drawing does not
            // inherit the fill settings.
            eff.EffReset();
            if (m_eb)
            {
                // Four vertices with the first repeated last make a closed loop around each
                // triangle, e.g. a, b, c, a.
                VertexPositionColor[] vpc = new VertexPositionColor[4];
                for (int i = 0; i < NumeroTriangoli; i++)
                {
                    vpc[0].Position = m_v[3 * i].Position;
                    vpc[0].Color = m_v[3 * i].Color;
                    vpc[1].Position = m_v[3 * i + 1].Position;
                    vpc[1].Color = m_v[3 * i + 1].Color;
                    vpc[2].Position = m_v[3 * i + 2].Position;
                    vpc[2].Color = m_v[3 * i + 2].Color;

                    vpc[3].Position = vpc[0].Position;
                    vpc[3].Color = vpc[0].Color;
                    XnaBase.DisegnaWireFramePunti(eff, vpc);
                }
            }
        }

        protected override BoundingSphere EleSferaCircoscritta(XnaRisorse ris)
        {
            return m_bs;
        }

        protected override void EleOrdinaDistanza(Vector3 p, Vector3 v, XnaRisorse ris, out float d, out int ili)
        {
            Vector3 pc = m_bs.Center;
            // Signed distance of the sphere centre from p along v; this is the true distance only
            // when v has unit length.
            d = Vector3.Dot(v, (pc - p));
            // Elements at or behind p are sent to infinity, e.g. p at the origin, v = (0,0,1) and
            // centre (0,0,-5) give d = -5, so d becomes infinity.
            if (d <= 0)
            {
                d = float.PositiveInfinity;
            }
            // Elements with m_ab set are placed in group 1 and the others in group 0.
            ili = m_ab ? 1 : 0;
        }

        protected override bool EleIntersecaRaggio(Ray r, bool cc, bool vic, float toll, Predicate<XnaElemento> pred, XnaRisorse ris, out Vector3 pi, out string ie)
        {
            // With cc set, only the base class test is used, with no per-triangle check.
            if (cc)
            {
                return base.EleIntersecaRaggio(r, true, vic, toll, pred, ris, out pi, out ie);
            }
            // The base test acts as a coarse filter; the triangles are tested only if it passes.
            if (!base.EleIntersecaRaggio(r, true, vic, toll, pred, ris, out pi, out ie))
            {
                return false;
            }
            double? mindi = null;
            // The i + 2 bound skips leftover vertices that do not complete a triangle.
            for (int i = 0; i + 2 < m_v.Length; i += 3)
            {
                float? f = XnaBase.IntersecaRaggioTriangolo(r, m_v[i].Position, m_v[i + 1].Position, m_v[i + 2].Position);
                if (f.HasValue == true)
                {
                    // Without vic, the first triangle hit is returned, which is not necessarily
                    // the nearest.
                    if (vic == false)
                    {
                        pi = r.Position + f.Value * r.Direction;
                        ie = InfoStringa;
                        return true;
                    }
                    else if (mindi.HasValue == false || mindi.Value > f.Value)
                    {
                        pi = r.Position + f.Value * r.Direction;
                        ie = InfoStringa;
                        mindi = f;
                    }
                }
            }
            if (mindi.HasValue)
            {
                return true;
            }
            // The outputs from the base test are cleared when no triangle was hit.
            pi = Vector3.Zero;
            ie = string.Empty;
            return false;
        }

        public override XnaElemento Clone()
        {
            return new XnaEleTriColore(this);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, null))
            {
                return false;
            }
            if (!(obj is XnaEleTriColore))
            {
                return false;
            }
            XnaEleTriColore o = obj as XnaEleTriColore;
            if (m_v.Length != o.m_v.Length)
            {
                return false;
            }
            for (int i = 0; i < m_v.Length; i++)
            {
                if (m_v[i] != o.m_v[i])
                {
                    return false;
                }
                if (m_v[i] != o.m_v[i])
                {
                    return false;
                }
                if (m_v[i] != o.m_v[i])
                {
                    return false;
                }
            }
            if (m_cm != o.m_cm)
            {
                return false;
            }
            if (m_ab != o.m_ab)
            {
                return false;
            }
            if (m_eb != o.m_eb)
            {
                return false;
            }
            // All local fields match, so the base class makes the final decision.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Based only on the base class, which stays consistent with Equals because Equals also
            // requires base.Equals to be true.
            return base.GetHashCode();
        }
    }
}
