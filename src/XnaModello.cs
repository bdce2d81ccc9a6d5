/*
 * Defines an abstract, cloneable model base in which each public and internal method passes its
 * arguments unchanged to a protected abstract counterpart prefixed Mod. A subclass therefore
 * supplies opacity, the bounding sphere, resource setup and teardown, 2D and 3D drawing, and ray
 * picking. The resource calls are internal, so only code in the same assembly drives that
 * lifecycle, while drawing and queries are public. Equality is decided by type alone.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MideVan
{
    [Serializable]
    public abstract class XnaModello : ICloneable
    {
        protected abstract bool ModOpaco();
        protected abstract BoundingSphere ModSferaCircoscritta();
        protected abstract void ModInizializza(GraphicsDevice dev, XnaBase.OpzDisegno opzd);
        protected abstract void ModCreaRisorse(GraphicsDevice dev, XnaBase.OpzDisegno opzd);
        protected abstract void ModDistruggiRisorse();
        protected abstract void ModDisegna2D(SpriteBatch sb, XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd);
        protected abstract void ModDisegna3D(XnaEffetti eff, XnaRisorse ris, float mal, XnaBase.OpzDisegno opzd);
        protected abstract bool ModIntersecaRaggio(Ray r, Matrix m, out Vector3 pi);
        // pubblica inizializzatori

        public abstract XnaModello Clone();

        /// <summary>
        /// Satisfies the untyped interface by returning the typed abstract Clone, so both calls
        /// yield the same result.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        public XnaModello()
        {
        }

        /// <summary>
        /// The base holds no fields, so the copy constructor has nothing to copy.
        /// </summary>
        public XnaModello(XnaModello xe)
        {
        }

        // pubblica interroga

        public bool Opaco()
        {
            return ModOpaco();
        }

        public BoundingSphere SferaCircoscritta()
        {
            return ModSferaCircoscritta();
        }

        // pubblica risorse

        internal void Inizializza(GraphicsDevice dev, XnaBase.OpzDisegno opzd)
        {
            ModInizializza(dev, opzd);
        }

        internal void CreaRisorse(GraphicsDevice dev, XnaBase.OpzDisegno opzd)
        {
            ModCreaRisorse(dev, opzd);
        }

        internal void DistruggiRisorse()
        {
            ModDistruggiRisorse();
        }

        // pubblica disegna

        public void Disegna2D(SpriteBatch sb, XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd)
        {
            ModDisegna2D(sb, eff, ris, opzd);
        }

        public void Disegna3D(XnaEffetti eff, XnaRisorse ris, float mal, XnaBase.OpzDisegno opzd)
        {
            ModDisegna3D(eff, ris, mal, opzd);
        }

        // pubblica misure

        public bool IntersecaRaggio(Ray r, Matrix m, out Vector3 pi)
        {
            // The ray and matrix go to the subclass as given, and pi receives the intersection
            // point that the subclass computes.
            return ModIntersecaRaggio(r, m, out pi);
        }

        /// <summary>
        /// Any non-null XnaModello, including any subclass instance, compares equal to this one
        /// whatever its content; only null and other types give false.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (ReferenceEquals(obj, null))
                return false;

            if (!(obj is XnaModello))
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
