/*
 * Describes a point that can change over time. XnaPosizione defines a point P refreshed by
 * Aggiorna, XnaPosFissa keeps a point set by the caller, and XnaPosAnimata recomputes it from a
 * delegate on each update. Cloning goes through copy constructors. Each subclass builds equality
 * by comparing its own fields and then calling the base, which only checks that the other object
 * is an XnaPosizione.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MideVan
{
	// *** XnaPosizione

	[Serializable]
	public abstract class XnaPosizione : ICloneable
	{
		/// <summary>
		/// Aggiorna la posizione
		/// </summary>
		/// <param name="tt">Tempo totale trascorso (in secondi)</param>
		/// <param name="dt">Tempo trascorso (in secondi) dall'ultimo disegno</param>
		/// <param name="opzd">Opzioni di disegno</param>
		internal abstract void Aggiorna(TimeSpan tt, TimeSpan dt, XnaBase.OpzDisegno opzd);

		/// <summary>
		/// Punto della posizione
		/// </summary>
		internal abstract G3dPunto P { get; }


		// *** Cloniamoci ***

		public abstract XnaPosizione Clone();
		protected XnaPosizione() { }
		protected XnaPosizione(XnaPosizione e) { }

		// Gli oggetti di sottoclassi NON devono ridefinire == né !=
		public override bool Equals(object obj)
		{
			if (object.ReferenceEquals(obj, null)) return false;
			if (!(obj is XnaPosizione)) return false;
			// Any non-null XnaPosizione counts as equal here; the subclasses add their field
			// comparisons before reaching this.
			return true;
		}

		public override int GetHashCode()
		{
			// Falls back to the reference-based hash of object.
			return base.GetHashCode();
		}

		object ICloneable.Clone()
		{
			return this.Clone();
		}
	}


	// *** XnaPosFissa ***

	public sealed class XnaPosFissa : XnaPosizione
	{
		private G3dPunto m_p;


		// *** Cloniamoci ***

		public XnaPosFissa() : base()
		{
			m_p = G3dPunto.Zero;
		}

		public XnaPosFissa(G3dPunto p) : base()
		{
			m_p = p;
		}

		public XnaPosFissa(XnaPosFissa po) : base(po)
		{
			m_p = po.m_p;
		}


		public void ImpostaPunto(double cx, double cy, double cz)
		{
			m_p = new G3dPunto(cx, cy, cz);
		}

		public void ImpostaPunto(G3dPunto p)
		{
			m_p = p;
		}


		internal override G3dPunto P
		{
			get
			{
				return m_p;
			}
		}


		/// <summary>
		/// A fixed point needs no update, so P returns whatever a constructor or ImpostaPunto last
		/// set.
		/// </summary>
		internal override void Aggiorna(TimeSpan tt, TimeSpan dt, XnaBase.OpzDisegno opzd)
		{
		}


		public override XnaPosizione Clone()
		{
			return new XnaPosFissa(this);
		}

		public override bool Equals(object obj)
		{
			if (object.ReferenceEquals(obj, null)) return false;
			if (!(obj is XnaPosFissa)) return false;
			XnaPosFissa o = obj as XnaPosFissa;
			if (m_p != o.m_p) return false;
			return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			// Hashes only the point, matching Equals, which compares only the point.
			return m_p.GetHashCode();
		}
	}


	// *** XnaPosAnimata ***

	public sealed class XnaPosAnimata : XnaPosizione
	{
		private G3dPunto m_p;
		private Func<double, double, G3dPunto> m_at;

		public XnaPosAnimata() : base()
		{
			m_p = G3dPunto.Zero;
			m_at = null;
		}

		public XnaPosAnimata(G3dPunto p, Func<double, double, G3dPunto> at) : base()
		{
			m_p = p;
			m_at = at;
		}

		public XnaPosAnimata(XnaPosAnimata po) : base(po)
		{
			m_p = po.m_p;
			// The copy shares the same delegate instance, so it also passes the delegate test in
			// Equals.
			m_at = po.m_at;
		}

		public Func<double, double, G3dPunto> Animazione
		{
			get
			{
				return m_at;
			}
			set
			{
				m_at = value;
			}
		}


		internal override G3dPunto P
		{
			get
			{
				return m_p;
			}
		}


		internal override void Aggiorna(TimeSpan tt, TimeSpan dt, XnaBase.OpzDisegno opzd)
		{
			// With no delegate, P keeps its last value; otherwise each update replaces it with the
			// result for total and elapsed seconds, for example m_at(2.5, 0.016).
			if (object.ReferenceEquals(m_at, null)) return;
			m_p = m_at(tt.TotalSeconds, dt.TotalSeconds);
		}


		public override XnaPosizione Clone()
		{
			return new XnaPosAnimata(this);
		}

		public override bool Equals(object obj)
		{
			if (object.ReferenceEquals(obj, null)) return false;
			if (!(obj is XnaPosAnimata)) return false;
			XnaPosAnimata o = obj as XnaPosAnimata;
			if (m_p != o.m_p) return false;
			// Delegates are compared by reference, so two identical lambdas created separately do
			// not match.
			if (!object.ReferenceEquals(m_at, o.m_at)) return false;
			return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
