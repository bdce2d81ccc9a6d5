/*
 * Represents a 3D line segment with its own color at each end, as a drawable, pickable scene
 * element. Its only state is the two-vertex array. Points are converted by XnaBase.RHPunto when
 * stored and converted back when read through the properties. Drawing, the bounding sphere, depth
 * sorting and ray picking all read that array. The setup, resource and update hooks are empty, and
 * drawing hands the array straight to DrawUserPrimitives.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MideVan
{
    // Segmento nello spazio 3D con estremi colorati
    public sealed class XnaEleSegmentoColori : XnaElemento
    {
        /// <summary>
        /// Always two entries: index 0 is the first endpoint and index 1 the second. Every member
        /// indexes them directly.
        /// </summary>
        private VertexPositionColor[] m_v;


        #region Costruttori 
        // Costruttori pubblici obbligatori
        public XnaEleSegmentoColori()
            : base()
        {
            // Both vertices stay at their default value, so the position is the origin and every
            // color channel is zero.
            m_v = new VertexPositionColor[2];
        }

        // Costruttore di un segmento da un punto ad un altro
        public XnaEleSegmentoColori(G3dPunto p0, Color c0, G3dPunto p1, Color c1)
            : this(p0, c0, p1, c1, String.Empty)
        {
        }

        // Costruttore di un segmento da un punto ad un altro con stringa informativa
        public XnaEleSegmentoColori(G3dPunto p0, Color c0, G3dPunto p1, Color c1, string eis)
            : this(p0, c0, p1, c1, eis, XnaBase.EleStato.Nessuno)
        {
        }

        // Costruttore di un segmento specificando ogni singolo parametro
        public XnaEleSegmentoColori(G3dPunto p0, Color c0, G3dPunto p1, Color c1, string eis, XnaBase.EleStato st)
            : base(st, eis)
        {
            m_v = new VertexPositionColor[2];
            // Positions are stored already converted. The Vertice getters convert them back to
            // G3dPunto.
            m_v[0] = new VertexPositionColor(XnaBase.RHPunto(p0), c0);
            m_v[1] = new VertexPositionColor(XnaBase.RHPunto(p1), c1);
        }

        // Costruttore della copia
        public XnaEleSegmentoColori(XnaEleSegmentoColori xe)
            : base(xe)
        {
            // A new array is built so the copy and the source never share vertex storage, and
            // editing one leaves the other unchanged.
            m_v = new VertexPositionColor[2];
            m_v[0] = new VertexPositionColor(xe.m_v[0].Position, xe.m_v[0].Color);
            m_v[1] = new VertexPositionColor(xe.m_v[1].Position, xe.m_v[1].Color);
        }
        #endregion


        #region Proprietà di XnaEleSegmentoColori
        // Primo vertice del segmento
        public G3dPunto Vertice0
        {
            get
            {
                return XnaBase.RHPunto(m_v[0].Position);
            }
            set
            {
                // The array element is modified in place, so only the position changes and the
                // color is kept.
                m_v[0].Position = XnaBase.RHPunto(value);
            }
        }

        // Colore del primo vertice
        public Color Colore0
        {
            get
            {
                return m_v[0].Color;
            }
            set
            {
                m_v[0].Color = value;
            }
        }

        // Secondo vertice del segmento
        public G3dPunto Vertice1
        {
            get
            {
                return XnaBase.RHPunto(m_v[1].Position);
            }
            set
            {
                m_v[1].Position = XnaBase.RHPunto(value);
            }
        }

        // Colore del secondo vertice
        public Color Colore1
        {
            get
            {
                return m_v[1].Color;
            }
            set
            {
                m_v[1].Color = value;
            }
        }
        #endregion


        #region Funzioni conformi ai contratti specificati in XnaElemento
        // Questo elemento ha limiti
        protected override bool EleHaLimiti
        {
            get
            {
                return true;
            }
        }

        // Inizializza lo stato dell'elemento
        protected override void EleInizializza(GraphicsDevice dev, XnaBase.OpzDisegno opzd)
        {
        }

        // Crea le eventuali risorse dell'elemento
        protected override void EleCreaRisorse(GraphicsDevice dev, XnaRisorse ris, XnaBase.OpzDisegno opzd)
        {
        }

        // Distrugge le eventuali risorse dell'elemento
        protected override void EleDistruggiRisorse()
        {
        }

        // Aggiorna lo stato dell'elemento
        protected override void EleAggiorna(TimeSpan tt, TimeSpan dt, XnaBase.OpzDisegno opzd)
        {
        }

        // Disegna l'ausilio 2d
        protected override void EleDisegna2D(SpriteBatch sb, XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd)
        {
        }

        // Disegna l'ausilio 3d
        protected override void EleDisegna3D(XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd)
        {
            // Identity world matrix, because the stored positions are used as they are.
            eff.MatriceMondo = Matrix.Identity;
            var effetto = eff.EffWireframe();
            foreach (var passata in effetto.CurrentTechnique.Passes)
            {
                passata.Apply();
                // A line strip of one primitive draws the single line from vertex 0 to vertex 1.
                eff.GraphicsDevice.DrawUserPrimitives<VertexPositionColor>(PrimitiveType.LineStrip, m_v, 0, 1);
            }
            // Runs after all passes, so the next element starts from a reset effect.
            eff.EffReset();
        }

        // Restituisce la sfera circoscritta all'elemento
        protected override BoundingSphere EleSferaCircoscritta(XnaRisorse ris)
        {
            // The sphere is built from just the two endpoints, so it encloses the whole segment.
            return BoundingSphere.CreateFromPoints(new Vector3[] { m_v[0].Position, m_v[1].Position });
        }

        // Calcolo della distanza di intersezione
        protected override void EleOrdinaDistanza(Vector3 p, Vector3 v, XnaRisorse ris, out float d, out int ili)
        {
            // Sort depth is the midpoint projected on the view direction. For example, endpoints
            // (0,0,0) and (4,0,0) with p at the origin and v = (1,0,0) give a midpoint of (2,0,0)
            // and d = 2.
            Vector3 xp = m_v[0].Position;
            xp += m_v[1].Position;
            xp *= 0.5f;
            d = Vector3.Dot(v, xp - p);
            if (d <= 0.0)
            {
                // A midpoint at or behind p gets infinite distance, which places it last in the
                // ordering.
                d = float.PositiveInfinity;
            }
            // The segment has a single part, so the index is always 0.
            ili = 0;
        }

        // Intersezione con un raggio
        protected override bool EleIntersecaRaggio(Ray r, bool cc, bool vic, float toll, Predicate<XnaElemento> pred, XnaRisorse ris, out Vector3 pi, out string ie)
        {
            // When cc is set, the result is only the base test.
            if (cc)
            {
                return base.EleIntersecaRaggio(r, true, vic, toll, pred, ris, out pi, out ie);
            }
            // Otherwise the base test must pass before the precise line test runs.
            if (!base.EleIntersecaRaggio(r, true, vic, toll, pred, ris, out pi, out ie))
            {
                return false;
            }
            Vector3 ppr, psm;
            Vector3 vsm = m_v[1].Position - m_v[0].Position;
            vsm.Normalize();
            // Gives a point on the ray's line (ppr) and a point on the segment's line (psm).
            XnaBase.IntersecaRette(r.Position, r.Direction, m_v[0].Position, vsm, out ppr, out psm);
            // A point behind the ray origin is moved onto the origin.
            if (Vector3.Dot(ppr - r.Position, r.Direction) < 0.0f)
            {
                ppr = r.Position;
            }
            // Clamps psm to the endpoints. For example, with the segment (0,0,0)–(4,0,0), a psm of
            // (6,0,0) lies beyond vertex 1 along vsm and becomes (4,0,0).
            if (Vector3.Dot(psm - m_v[0].Position, vsm) < 0.0f)
            {
                psm = m_v[0].Position;
            }
            if (Vector3.Dot(psm - m_v[1].Position, vsm) > 0.0f)
            {
                psm = m_v[1].Position;
            }
            float d = Vector3.Distance(ppr, psm);
            // A hit occurs when ray and segment pass within toll of each other. The reported point
            // lies on the segment.
            if (d <= toll)
            {
                pi = psm;
                ie = InfoStringa;
                return true;
            }
            // On a miss, the outputs are cleared even though the base test set them.
            pi = Vector3.Zero;
            ie = String.Empty;
            return false;
        }
        #endregion


        #region Funzioni membro pubbliche
        // Clona l'elemento
        public override XnaElemento Clone()
        {
            return new XnaEleSegmentoColori(this);
        }

        // Equals
        public override bool Equals(object obj)
        {
            if (Object.ReferenceEquals(obj, null))
            {
                return false;
            }
            XnaEleSegmentoColori xe = (obj as XnaEleSegmentoColori);
            if (Object.ReferenceEquals(xe, null))
            {
                return false;
            }
            // Vertex comparison checks both position and color.
            if (m_v[0] != xe.m_v[0])
            {
                return false;
            }
            if (m_v[1] != xe.m_v[1])
            {
                return false;
            }
            // After the vertices match, the base class compares its own state.
            return base.Equals(obj);
        }

        // GetHashCode
        public override int GetHashCode()
        {
            // The hash comes only from base state. This agrees with Equals, because equal segments
            // also pass base.Equals.
            return base.GetHashCode();
        }
        #endregion
    }
}
