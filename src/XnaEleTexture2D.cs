/*
 * Draws one 2D texture, looked up by key, in screen space against the current viewport; it has no
 * 3D part. PuntoOrigine picks an anchor point in the viewport from m_o and shifts it by dx and dy.
 * PuntoTexture then turns that anchor into the texture's top-left corner using m_a. Dimensioni
 * supplies the drawn size when a width or height is set. Ray picking never hits this element, and
 * its bounding sphere is the default one.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace MideVan
{
    public sealed class XnaEleTexture2D : XnaElemento
    {
        #region Variabili riservate

        /// <summary>
        /// Chooses the viewport point used as origin, read through its AllinOr and AllinVe parts.
        /// </summary>
        private G2d.Allineamento m_o;
        /// <summary>
        /// Places the texture relative to that origin: horizontal Sinistra puts it left of the
        /// origin, vertical Sopra puts it above.
        /// </summary>
        private G2d.Allineamento m_a;
        private int m_dx;
        private int m_dy;
        /// <summary>
        /// Optional width and height in pixels. When both are null, the native size is used; when
        /// only one is null, it is derived from the other through the texture's aspect ratio.
        /// </summary>
        private int? m_b;
        private int? m_h;
        /// <summary>
        /// Key looked up in ris.Texture2d at draw time; null or empty means nothing is drawn.
        /// </summary>
        private string m_t2d;

        #endregion

        #region Costruttori

        /// <summary>
        /// Questo costruttore inizializza le variabili come:
        /// G2d.Allineamento.SopraSinistra, G2d.Allineamento.SottoDestra, string.Empty
        /// </summary>
        public XnaEleTexture2D()
            : this(G2d.Allineamento.SopraSinistra, G2d.Allineamento.SottoDestra, string.Empty)
        {

        }

        /// <summary>
        /// Questo costruttore inizializza lo scostamento dx e dy come 0 e chiama il costruttore che ha richiesto tutti gli altri parametri
        /// </summary>
        
        public XnaEleTexture2D(G2d.Allineamento o, G2d.Allineamento a, string t2d)
            : this(o, a, 0, 0, t2d)
        {
            
        }

        /// <summary>
        /// Questo costruttore inizializza la base e l'altezza come null e chiama il costruttore che ha richiesto tutti gli altri parametri
        /// </summary>

        public XnaEleTexture2D(G2d.Allineamento o, G2d.Allineamento a, int dx, int dy, string t2d)
            : this(o, a, dx, dy, null, null, t2d)
        {

        }

        public XnaEleTexture2D(G2d.Allineamento o, G2d.Allineamento a, int dx, int dy, int? b, int? h, string t2d)
        {
            this.m_o = o;
            this.m_a = a;
            this.m_dx = dx;
            this.m_dy = dy;
            this.m_b = b;
            this.m_h = h;
            this.m_t2d = t2d;
        }

        /// <summary>
        /// Used by Clone; base(xe) copies the base state, then all seven fields of this class are
        /// copied.
        /// </summary>
        public XnaEleTexture2D(XnaEleTexture2D xe)
            : base(xe)
        {
            this.m_dx = xe.m_dx;
            this.m_dy = xe.m_dy;
            this.m_b = xe.m_b;
            this.m_h = xe.m_h;
            this.m_o = xe.m_o;
            this.m_a = xe.m_a;
            this.m_t2d = xe.m_t2d;
        }

        #endregion

        #region Metodi riservati

        private Point PuntoOrigine(Rectangle vb)
        {
            // Starts at the viewport's top-left corner, so a horizontal alignment other than
            // Centro or Destra keeps Left, and a vertical one other than Sotto or Centro keeps
            // Top.
            Point pO = new Point(vb.Left, vb.Top);
            switch (this.m_o.AllinOr)
            {
                case G2d.AllinOriz.Centro:
                    {
                        // The shift by one halves the sum, e.g. Left 0 and Right 800 give 400.
                        pO.X = (vb.Left + vb.Right) >> 1;
                        break;
                    }
                case G2d.AllinOriz.Destra:
                    {
                        pO.X = vb.Right;
                        break;
                    }
            }
            switch (this.m_o.AllinVe)
            {
                case G2d.AllinVert.Sotto:
                    {
                        pO.Y = vb.Bottom;
                        break;
                    }
                case G2d.AllinVert.Centro:
                    {
                        pO.Y = (vb.Top + vb.Bottom) >> 1;
                        break;
                    }
            }

            // The offset is added after alignment, so it moves away from the chosen anchor, e.g.
            // Destra with dx = -10 on an 800-wide viewport gives X = 790.
            pO.X += this.m_dx;
            pO.Y += this.m_dy;

            return pO;
        }

        private Point PuntoTexture(Point o, int b, int h)
        {
            // The result is the texture's top-left corner. Horizontal alignments not listed leave
            // the texture to the right of the origin, and vertical ones not listed leave it below.
            // Origin (400,300), Centro both ways, 100x50 texture gives (350,275).
            Point a = o;

            switch (this.m_a.AllinOr)
            {
                case G2d.AllinOriz.Sinistra:
                    {
                        a.X -= b;
                        break;
                    }
                case G2d.AllinOriz.Centro:
                    {
                        a.X -= b >> 1;
                        break;
                    }
            }
            switch (this.m_a.AllinVe)
            {
                case G2d.AllinVert.Centro:
                    {
                        a.Y -= h >> 1;
                        break;
                    }
                case G2d.AllinVert.Sopra:
                    {
                        a.Y -= h;
                        break;
                    }
            }

            return a;
        }

        private Point Dimensioni(Texture2D t2d)
        {
            // Neither size set: the texture's own pixels are kept.
            if (!this.m_b.HasValue && !this.m_h.HasValue)
            {
                return new Point(t2d.Width, t2d.Height);
            }
            else if (!this.m_b.HasValue)
            {
                // A zero or negative requested height yields a 1x1 size instead of a division
                // result.
                if (this.m_h.Value <= 0)
                {
                    return new Point(1, 1);
                }
                float fF = this.m_h.Value;
                fF = fF / (t2d.Height);
                // Width follows the height ratio: a 200x100 texture with height 50 gives fF = 0.5
                // and width 100; Convert.ToInt32 rounds to nearest, with ties to even.
                int b = Convert.ToInt32(fF * t2d.Width);
                return new Point(b, this.m_h.Value);
            }
            else if (!this.m_h.HasValue)
            {
                if (this.m_b.Value <= 0)
                {
                    return new Point(1, 1);
                }
                float fF = this.m_b.Value;
                fF = fF / (t2d.Width);
                int h = Convert.ToInt32(fF * t2d.Height);
                return new Point(this.m_b.Value, h);
            }
            // Both sizes set: they are used as given, with no check for zero or negative values
            // and no aspect correction.
            return new Point(this.m_b.Value, this.m_h.Value);
        }

        #endregion

        #region XnaElemento

        protected override bool EleHaLimiti
        {
            get
            {
                return false;
            }
        }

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
            // No key means no lookup and no draw.
            if (string.IsNullOrEmpty(this.m_t2d))
            {
                return;
            }

            Texture2D t2d = null;
            ris.Texture2d.Leggi(this.m_t2d, out t2d);

            // A key not found in the resources leaves t2d null and the element is skipped
            // silently.
            if (object.ReferenceEquals(t2d, null))
            {
                return;
            }

            // Bounds come from the sprite batch's device, so the position follows whatever
            // viewport is current when drawing.
            Rectangle vb = sb.GraphicsDevice.Viewport.Bounds;
            Point pO = this.PuntoOrigine(vb);

            // Native size: drawing at a position only avoids any scaling.
            if (!this.m_b.HasValue && !this.m_h.HasValue)
            {
                pO = this.PuntoTexture(pO, t2d.Width, t2d.Height);
                sb.Draw(t2d, new Vector2(pO.X, pO.Y), Color.White);
                return;
            }

            /*
             * Se devo ridimensionare
             */
            Point size = this.Dimensioni(t2d);
            pO = this.PuntoTexture(pO, size.X, size.Y);
            // The destination rectangle stretches the texture to the size from Dimensioni.
            Rectangle tD = new Rectangle(pO.X, pO.Y, size.X, size.Y);
            sb.Draw(t2d, tD, Color.White);
        }

        protected override void EleDisegna3D(XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd)
        {
 
        }

        protected override BoundingSphere EleSferaCircoscritta(XnaRisorse ris)
        {
            return new BoundingSphere();
        }

        protected override void EleOrdinaDistanza(Vector3 p, Vector3 v, XnaRisorse ris, out float d, out int ili)
        {
            // Distance is infinite for this element, whatever the eye position p and direction v.
            d = float.PositiveInfinity;
            ili = 3;
        }

        protected override bool EleIntersecaRaggio(Ray r, bool cc, bool vic, float toll, Predicate<XnaElemento> pred, XnaRisorse ris, out Vector3 pi, out string ie)
        {
            // Always reports no hit, so picking passes through this element.
            pi = Vector3.Zero;
            ie = string.Empty;
            return false;
        }

        public override XnaElemento Clone()
        {
            return new XnaEleTexture2D(this);
        }

        #endregion

        #region object
        /// <summary>
        /// Equal only when the other object is the same type and every field of this class matches;
        /// the base comparison is checked last.
        /// </summary>
        public override bool Equals(object obj)
        {
            if(object.ReferenceEquals(obj, null))
            {
                return false;
            }

            if(!(obj is XnaEleTexture2D))
            {
                return false;
            }

            XnaEleTexture2D ele2d = obj as XnaEleTexture2D;

            if(this.m_dx != ele2d.m_dx)
            {
                return false;
            }
            if(this.m_dy != ele2d.m_dy)
            {
                return false;
            }
            if(this.m_b != ele2d.m_b)
            {
                return false;
            }
            if(this.m_h != ele2d.m_h)
            {
                return false;
            }
            if(this.m_o != ele2d.m_o)
            {
                return false;
            }
            if(this.m_a != ele2d.m_a)
            {
                return false;
            }
            if(this.m_t2d != ele2d.m_t2d)
            {
                return false;
            }
            return base.Equals(obj);
        }

        /// <summary>
        /// The hash comes from the base alone, so the fields of this class do not take part in it.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion
    }
}
