using System;
using Microsoft.Xna.Framework.Graphics;
using XMatrix = Microsoft.Xna.Framework.Matrix;
using XVector2 = Microsoft.Xna.Framework.Vector2;
using XVector3 = Microsoft.Xna.Framework.Vector3;
using XVector4 = Microsoft.Xna.Framework.Vector4;
using XBoundingSphere = Microsoft.Xna.Framework.BoundingSphere;
using XColor = Microsoft.Xna.Framework.Color;
using XRay = Microsoft.Xna.Framework.Ray;
using XPlane = Microsoft.Xna.Framework.Plane;
using XContainmentType = Microsoft.Xna.Framework.ContainmentType;
using XPlaneIntersectionType = Microsoft.Xna.Framework.PlaneIntersectionType;
using XSpriteBatch = Microsoft.Xna.Framework.Graphics.SpriteBatch;
using XSpriteEffects = Microsoft.Xna.Framework.Graphics.SpriteEffects;
using XTexture2D = Microsoft.Xna.Framework.Graphics.Texture2D;
using XVertexBuffer = Microsoft.Xna.Framework.Graphics.VertexBuffer;
using XVertexDeclaration = Microsoft.Xna.Framework.Graphics.VertexDeclaration;
using XVertexPosition = Microsoft.Xna.Framework.Graphics.VertexPosition;
using XVertexPositionColor = Microsoft.Xna.Framework.Graphics.VertexPositionColor;

namespace MideVan
{
    // Segmento nello spazio 3D con estremi colorati
    public sealed class XnaEleSegmentoColori : XnaElemento
    {
        private XVertexPositionColor[] m_v;


        #region Costruttori 
        // Costruttori pubblici obbligatori
        public XnaEleSegmentoColori()
            : base()
        {
            m_v = new XVertexPositionColor[2];
        }

        // Costruttore di un segmento da un punto ad un altro
        public XnaEleSegmentoColori(G3dPunto p0, XColor c0, G3dPunto p1, XColor c1)
            : this(p0, c0, p1, c1, String.Empty)
        {
        }

        // Costruttore di un segmento da un punto ad un altro con stringa informativa
        public XnaEleSegmentoColori(G3dPunto p0, XColor c0, G3dPunto p1, XColor c1, string eis)
            : this(p0, c0, p1, c1, eis, XnaBase.EleStato.Nessuno)
        {
        }

        // Costruttore di un segmento specificando ogni singolo parametro
        public XnaEleSegmentoColori(G3dPunto p0, XColor c0, G3dPunto p1, XColor c1, string eis, XnaBase.EleStato st)
            : base(st, eis)
        {
            m_v = new XVertexPositionColor[2];
            // Positions pass through XnaBase.RHPunto on the way in, and the Vertice properties
            // apply the same call on the way out.
            m_v[0] = new XVertexPositionColor(XnaBase.RHPunto(p0), c0);
            m_v[1] = new XVertexPositionColor(XnaBase.RHPunto(p1), c1);
        }

        // Costruttore della copia
        public XnaEleSegmentoColori(XnaEleSegmentoColori xe)
            : base(xe)
        {
            m_v = new XVertexPositionColor[2];
            // The copy gets its own vertex array, so later changes to either segment do not affect
            // the other.
            m_v[0] = new XVertexPositionColor(xe.m_v[0].Position, xe.m_v[0].Color);
            m_v[1] = new XVertexPositionColor(xe.m_v[1].Position, xe.m_v[1].Color);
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
                m_v[0].Position = XnaBase.RHPunto(value);
            }
        }

        // Colore del primo vertice
        public XColor Colore0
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
        public XColor Colore1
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
        protected override void EleDisegna2D(XSpriteBatch sb, XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd)
        {
        }

        // Disegna l'ausilio 3d
        protected override void EleDisegna3D(XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd)
        {
            // The vertices are already stored in world coordinates, so the world matrix is reset
            // to identity before drawing.
            eff.MatriceMondo = XMatrix.Identity;
            var effetto = eff.EffWireframe();
            foreach (var passata in effetto.CurrentTechnique.Passes)
            {
                passata.Apply();
                // LineStrip with one primitive draws exactly the two vertices in m_v, and the
                // colour is interpolated between them along the line.
                eff.GraphicsDevice.DrawUserPrimitives<XVertexPositionColor>(PrimitiveType.LineStrip, m_v, 0, 1);
            }
            // The shared effects are restored after drawing so the next element does not inherit
            // this element's settings.
            eff.EffReset();
        }

        // Restituisce la sfera circoscritta all'elemento
        protected override XBoundingSphere EleSferaCircoscritta(XnaRisorse ris)
        {
            return XBoundingSphere.CreateFromPoints(new XVector3[] { m_v[0].Position, m_v[1].Position });
        }

        // Calcolo della distanza di intersezione
        protected override void EleOrdinaDistanza(XVector3 p, XVector3 v, XnaRisorse ris, out float d, out int ili)
        {
            // The depth key uses the segment midpoint. For endpoints (0,0,0) and (2,0,4) the
            // midpoint is (1,0,2).
            XVector3 xp = m_v[0].Position;
            xp += m_v[1].Position;
            xp *= 0.5f;
            // d is the projection of the midpoint offset on v, so it is a true distance only when
            // v has unit length.
            d = XVector3.Dot(v, xp - p);
            // Segments whose midpoint lies at or behind p get infinite distance, which sorts them
            // after every element in front.
            if (d <= 0.0)
            {
                d = float.PositiveInfinity;
            }
            ili = 0;
        }

        // Intersezione con un raggio
        protected override bool EleIntersecaRaggio(XRay r, bool cc, bool vic, float toll, Predicate<XnaElemento> pred, XnaRisorse ris, out XVector3 pi, out string ie)
        {
            // With cc set the segment is tested only by the base class check, not by the closer
            // distance test against the segment.
            if (cc)
            {
                return base.EleIntersecaRaggio(r, true, vic, toll, pred, ris, out pi, out ie);
            }
            // The base class check runs first as a quick rejection, so the closest-approach
            // computation runs only for rays that already pass it.
            if (!base.EleIntersecaRaggio(r, true, vic, toll, pred, ris, out pi, out ie))
            {
                return false;
            }
            XVector3 ppr, psm;
            // This direction is normalised so the dot products below project along the segment. If
            // both endpoints coincide the vector is zero and normalising it gives no usable
            // direction.
            XVector3 vsm = m_v[1].Position - m_v[0].Position;
            vsm.Normalize();
            XnaBase.IntersecaRette(r.Position, r.Direction, m_v[0].Position, vsm, out ppr, out psm);
            // A closest point behind the ray origin is moved back to the origin, so only the
            // forward half of the ray counts.
            if (XVector3.Dot(ppr - r.Position, r.Direction) < 0.0f)
            {
                ppr = r.Position;
            }
            // The closest point on the infinite line is clamped to the segment: before vertex 0 it
            // becomes vertex 0, past vertex 1 it becomes vertex 1.
            if (XVector3.Dot(psm - m_v[0].Position, vsm) < 0.0f)
            {
                psm = m_v[0].Position;
            }
            if (XVector3.Dot(psm - m_v[1].Position, vsm) > 0.0f)
            {
                psm = m_v[1].Position;
            }
            // The hit counts when the gap between the ray point and the clamped segment point is
            // within toll. For example, a gap of 0.02 with toll 0.05 is a hit, and pi is the point
            // on the segment.
            float d = XVector3.Distance(ppr, psm);
            if (d <= toll)
            {
                pi = psm;
                ie = InfoStringa;
                return true;
            }
            pi = XVector3.Zero;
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
            // Vertices are compared by position and colour, so endpoints given in reverse order
            // make the segments unequal.
            if (m_v[0] != xe.m_v[0])
            {
                return false;
            }
            if (m_v[1] != xe.m_v[1])
            {
                return false;
            }
            return base.Equals(obj);
        }

        // GetHashCode
        public override int GetHashCode()
        {
            // The hash comes only from the base class. Since equality also requires base.Equals,
            // equal segments still share a hash.
            return base.GetHashCode();
        }
        #endregion
    }
}
