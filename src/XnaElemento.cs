/*
 * Defines the base element of a scene tree and a container of elements. Each public operation on
 * XnaElemento is a thin wrapper: drawing, distance sorting and hit testing first check the
 * Nascosto flag, then call a protected Ele* method that each element type implements.
 * XnaInsElementi implements those methods by forwarding to its children in list order, so one call
 * on the root initializes, updates, draws, bounds, sorts or hit-tests the whole tree. An element's
 * state is a flag set read and changed bitwise, and it also takes part in equality.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MideVan
{
	#region INTERFACCIA ELEMENTO G3D

	[Serializable]
	public abstract class XnaElemento : ICloneable
	{
		XnaBase.EleStato m_st;
		string m_is;

		public XnaElemento() : this(XnaBase.EleStato.Nessuno, string.Empty) { }
		public XnaElemento(XnaBase.EleStato st) : this(st, string.Empty) { }
		public XnaElemento(XnaBase.EleStato st, string eis)
		{
			m_st = st;
			m_is = eis;
		}
		public XnaElemento(XnaElemento xe) : this(xe.m_st, xe.m_is) { }

		public XnaBase.EleStato Stato { get { return m_st; } internal set { m_st = value; } }
		/// <summary>
		/// IgnoraLimiti or Nascosto suppress bounds whatever the element type reports. This value
		/// decides whether Disegna3D draws the sphere and whether a container merges the element
		/// into its own bounds.
		/// </summary>
		public bool HaLimiti { get { if (StatoVerifica(XnaBase.EleStato.IgnoraLimiti) || StatoVerifica(XnaBase.EleStato.Nascosto)) return false; else return EleHaLimiti; } }
		public bool Nascosto { get { return StatoVerifica(XnaBase.EleStato.Nascosto); } }
		public string InfoStringa { get { return m_is; } }
		protected abstract bool EleHaLimiti { get; }
		/// <summary>
		/// Inizializza, CreaRisorse, DistruggiRisorse and Aggiorna also run for elements flagged
		/// Nascosto; only drawing, sorting and hit testing skip them.
		/// </summary>
		public void Inizializza(GraphicsDevice dev, XnaBase.OpzDisegno opzd)
		{
			EleInizializza(dev, opzd);
		}
		protected abstract void EleInizializza(GraphicsDevice dev, XnaBase.OpzDisegno opzd);
		public void CreaRisorse(GraphicsDevice dev, XnaRisorse ris, XnaBase.OpzDisegno opzd)
		{
			EleCreaRisorse(dev, ris, opzd);
		}
		protected abstract void EleCreaRisorse(GraphicsDevice dev, XnaRisorse ris, XnaBase.OpzDisegno opzd);
		public void DistruggiRisorse()
		{
			EleDistruggiRisorse();
		}
		protected abstract void EleDistruggiRisorse();
		public void Aggiorna(TimeSpan tt, TimeSpan dt, XnaBase.OpzDisegno opzd)
		{
			EleAggiorna(tt, dt, opzd);
		}
		protected abstract void EleAggiorna(TimeSpan tt, TimeSpan dt, XnaBase.OpzDisegno opzd);
		public void Disegna2D(SpriteBatch sb, XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd)
		{
			if (StatoVerifica(XnaBase.EleStato.Nascosto)) return;
			EleDisegna2D(sb, eff, ris, opzd);
		}
		protected abstract void EleDisegna2D(SpriteBatch sb, XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd);
		public void Disegna3D(XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd)
		{
			if (StatoVerifica(XnaBase.EleStato.Nascosto)) return;
			EleDisegna3D(eff, ris, opzd);
			// After the element's own 3D drawing, its bounding sphere is drawn as a wireframe in
			// the border color when the options request bounds and HaLimiti is true.
			if (opzd.LimitiDisegna && HaLimiti)
			{
				BoundingSphere sfe = EleSferaCircoscritta(ris);
				XnaBase.DisegnaWireFrameSfera(eff, sfe.Center, sfe.Radius, 4, 8, opzd.ColoreBordi, opzd.ColoreBordi);
			}
		}
		protected abstract void EleDisegna3D(XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd);
		public BoundingSphere SferaCircoscritta(XnaRisorse ris)
		{
			return EleSferaCircoscritta(ris);
		}
		protected abstract BoundingSphere EleSferaCircoscritta(XnaRisorse ris);
		public void OrdinaDistanza(Vector3 p, Vector3 v, XnaRisorse ris, out float d, out int ili)
		{
			// A hidden element reports infinite distance in group 0.
			if (StatoVerifica(XnaBase.EleStato.Nascosto)) { d = float.PositiveInfinity; ili = 0; return; }
			EleOrdinaDistanza(p, v, ris, out d, out ili);
		}
		public bool IntersecaRaggio(Ray r, bool cc, bool vic, float toll, Predicate<XnaElemento> pred, XnaRisorse ris, out Vector3 pi, out string ie)
		{
			if (StatoVerifica(XnaBase.EleStato.Nascosto)) { pi = Vector3.Zero; ie = string.Empty; return false; }
			return EleIntersecaRaggio(r, cc, vic, toll, pred, ris, out pi, out ie);
		}
		/// <summary>
		/// True only when every bit of s is set, so a combination of flags tests for all of them,
		/// not for any one.
		/// </summary>
		public bool StatoVerifica(XnaBase.EleStato s) { return ((m_st & s) == s); }
		public void StatoAggiungi(XnaBase.EleStato s) { m_st |= s; }
		public void StatoElimina(XnaBase.EleStato s) { m_st &= ~s; }
		/// <summary>
		/// The distance is the dot product of v with the sphere center's offset from p, so it is
		/// the distance along v only if v has unit length. For example, p at the origin and v =
		/// (0,0,-1) give 5 for a center at (0,0,-5), while a center at (0,0,3) gives -3, which
		/// becomes infinity. The group is 0 in every case.
		/// </summary>
		protected virtual void EleOrdinaDistanza(Vector3 p, Vector3 v, XnaRisorse ris, out float d, out int ili)
		{
			BoundingSphere sfe = EleSferaCircoscritta(ris);
			d = Vector3.Dot(v, sfe.Center - p);
			if (d <= 0) d = float.PositiveInfinity; ili = 0;
		}
		/// <summary>
		/// The default hit test uses only the bounding sphere. A failed predicate or a false cc
		/// means no hit. Otherwise the hit point lies at the distance Ray.Intersects returns along
		/// the ray direction, and the info string identifies the element.
		/// </summary>
		protected virtual bool EleIntersecaRaggio(Ray r, bool cc, bool vic, float toll, Predicate<XnaElemento> pred, XnaRisorse ris, out Vector3 pi, out string ie)
		{
			if (!ReferenceEquals(pred, null) && !pred(this)) { pi = Vector3.Zero; ie = string.Empty; return false; }
			if (!cc) { pi = Vector3.Zero; ie = string.Empty; return false; }
			BoundingSphere sfe = EleSferaCircoscritta(ris);
			if (!r.Intersects(sfe).HasValue) { pi = Vector3.Zero; ie = string.Empty; return false; }
			pi = r.Position + (r.Intersects(sfe).Value * r.Direction);
			ie = m_is;
			return true;
		}

		public abstract XnaElemento Clone();
		object ICloneable.Clone() { return Clone(); }

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(obj, null)) return false;
			if (!(obj is XnaElemento)) return false;
			XnaElemento oe = obj as XnaElemento;
			if (m_st != oe.m_st) return false;
			if (m_is != oe.m_is) return false;
			return true;
		}
		/// <summary>
		/// Hashes the same two fields Equals compares, treating a null info string as empty.
		/// </summary>
		public override int GetHashCode() { return m_st.GetHashCode() ^ (m_is ?? String.Empty).GetHashCode(); }
	}

	#endregion

	#region IMPLEMENTAZIONE CONTENITORE 3D

	[Serializable]
	public sealed class XnaInsElementi : XnaElemento, IList<XnaElemento>
	{
		/// <summary>
		/// Children in draw and sort order; EleOrdinaDistanza reorders them in place.
		/// </summary>
		List<XnaElemento> m_e;

		internal XnaInsElementi() : base() { m_e = new List<XnaElemento>(); }
		/// <summary>
		/// Each child is copied through its own Clone instead of having its reference shared.
		/// </summary>
		internal XnaInsElementi(XnaInsElementi e) : base(e)
		{
			m_e = new List<XnaElemento>(e.m_e.Count);
			for (int i = 0; i < e.m_e.Count; i++) m_e.Add(e.m_e[i].Clone());
		}

		public int Count { get { return m_e.Count; } }
		public XnaElemento this[int index] { get { return m_e[index]; } set { m_e[index] = value; } }

		public void Aggiungi(XnaElemento e) { m_e.Add(e); }
		/// <summary>
		/// Removes the last child; on an empty list List.RemoveAt throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public void Rimuovi() { m_e.RemoveAt(m_e.Count - 1); }
		public void Elimina(int ind) { m_e.RemoveAt(ind); }
		public int Elimina(Predicate<XnaElemento> pred) { return m_e.RemoveAll(pred); }
		public void Svuota() { m_e.Clear(); }

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return m_e.GetEnumerator(); }
		IEnumerator<XnaElemento> IEnumerable<XnaElemento>.GetEnumerator() { return m_e.GetEnumerator(); }

		void ICollection<XnaElemento>.Add(XnaElemento item) { m_e.Add(item); }
		void ICollection<XnaElemento>.Clear() { m_e.Clear(); }
		bool ICollection<XnaElemento>.Contains(XnaElemento item) { return m_e.Contains(item); }
		void ICollection<XnaElemento>.CopyTo(XnaElemento[] array, int arrayIndex) { m_e.CopyTo(array, arrayIndex); }
		int ICollection<XnaElemento>.Count { get { return m_e.Count; } }
		bool ICollection<XnaElemento>.IsReadOnly { get { return false; } }
		bool ICollection<XnaElemento>.Remove(XnaElemento item) { return m_e.Remove(item); }
		int IList<XnaElemento>.IndexOf(XnaElemento item) { return m_e.IndexOf(item); }
		void IList<XnaElemento>.Insert(int index, XnaElemento item) { m_e.Insert(index, item); }
		void IList<XnaElemento>.RemoveAt(int index) { m_e.RemoveAt(index); }
		XnaElemento IList<XnaElemento>.this[int index] { get { return m_e[index]; } set { m_e[index] = value; } }

		/// <summary>
		/// True if any child has bounds; an empty container has none.
		/// </summary>
		protected override bool EleHaLimiti
		{
			get
			{
				foreach (XnaElemento e in m_e)
				{
					if (e.HaLimiti) return true;
				}
				return false;
			}
		}
		protected override void EleInizializza(GraphicsDevice dev, XnaBase.OpzDisegno opzd)
		{
			foreach (XnaElemento e in m_e) e.Inizializza(dev, opzd);
		}
		protected override void EleCreaRisorse(GraphicsDevice dev, XnaRisorse ris, XnaBase.OpzDisegno opzd)
		{
			foreach (XnaElemento e in m_e) e.CreaRisorse(dev, ris, opzd);
		}
		protected override void EleDistruggiRisorse()
		{
			foreach (XnaElemento e in m_e) e.DistruggiRisorse();
		}
		protected override void EleAggiorna(TimeSpan tt, TimeSpan dt, XnaBase.OpzDisegno opzd)
		{
			foreach (XnaElemento e in m_e) e.Aggiorna(tt, dt, opzd);
		}
		protected override void EleDisegna2D(SpriteBatch sb, XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd)
		{
			// Each child applies its own Nascosto check, and a hidden container has already
			// stopped its whole branch in Disegna2D.
			foreach (XnaElemento e in m_e) e.Disegna2D(sb, eff, ris, opzd);
		}
		protected override void EleDisegna3D(XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd)
		{
			foreach (XnaElemento e in m_e) e.Disegna3D(eff, ris, opzd);
		}
		protected override BoundingSphere EleSferaCircoscritta(XnaRisorse ris)
		{
			// Merges the spheres of children that have bounds, skipping any with a non-finite
			// center coordinate or radius. If no child is usable, the result is the default sphere
			// at the origin with radius 0.
			BoundingSphere sfa = new BoundingSphere();
			bool imp = false;
			for (int i = 0; i < m_e.Count; i++)
			{
				if (m_e[i].HaLimiti)
				{
					BoundingSphere sfb = m_e[i].SferaCircoscritta(ris);
					if (float.IsInfinity(sfb.Center.X) || float.IsNaN(sfb.Center.X)) continue;
					if (float.IsInfinity(sfb.Center.Y) || float.IsNaN(sfb.Center.Y)) continue;
					if (float.IsInfinity(sfb.Center.Z) || float.IsNaN(sfb.Center.Z)) continue;
					if (float.IsInfinity(sfb.Radius) || float.IsNaN(sfb.Radius)) continue;
					if (imp) sfa = BoundingSphere.CreateMerged(sfa, sfb);
					else { sfa = sfb; imp = true; }
				}
			}
			return sfa;
		}
		protected override void EleOrdinaDistanza(Vector3 p, Vector3 v, XnaRisorse ris, out float d, out int ili)
		{
			// A lower group sorts first, and within a group a greater distance sorts first, far to
			// near. For example, A (group 0, distance 5), B (group 0, distance 12) and C (group 2,
			// infinity) sort as B, A, C. Each comparison calls OrdinaDistanza on both children, so
			// nested containers also sort their own children.
			Comparison<XnaElemento> ec = (a, b) =>
				{
					float da = 0; int ilia = 0;
					a.OrdinaDistanza(p, v, ris, out da, out ilia);
					float db = 0; int ilib = 0;
					b.OrdinaDistanza(p, v, ris, out db, out ilib);
					if (ilia == ilib) { if (da == db) return 0; else if (!(da > db)) return 1; else return -1; }
					else if (ilia >= ilib) return 1; else return -1;
				};
			// An exception from the sort is only written to the trace output and is not rethrown.
			try { m_e.Sort(ec); }
			catch (Exception e) { System.Diagnostics.Trace.WriteLine(e.Message); }
			// The container's own distance comes from its merged sphere, in group 0.
			base.EleOrdinaDistanza(p, v, ris, out d, out ili);
		}
		protected override bool EleIntersecaRaggio(Ray r, bool cc, bool vic, float toll, Predicate<XnaElemento> pred, XnaRisorse ris, out Vector3 pi, out string ie)
		{
			pi = Vector3.Zero; ie = string.Empty;
			// Keeps the hit nearest the ray origin, and on equal distances the earlier child wins.
			// With no hit, pi stays zero and ie empty.
			bool impostato = false; float m2 = 0;
			foreach (XnaElemento e in m_e)
			{
				Vector3 p; string s;
				// Arguments pass through unchanged, so pred and cc filter each child, while the
				// container itself is never tested against pred.
				if (e.IntersecaRaggio(r, cc, vic, toll, pred, ris, out p, out s))
				{
					float m2t = Vector3.Distance(r.Position, p);
					if (!impostato || m2t < m2) { pi = p; ie = s; m2 = m2t; impostato = true; }
				}
			}
			return impostato;
		}

		public override XnaElemento Clone() { return new XnaInsElementi(this); }
		public override bool Equals(object obj)
		{
			if (ReferenceEquals(obj, null)) return false;
			if (!(obj is XnaInsElementi)) return false;
			XnaInsElementi oit = obj as XnaInsElementi;
			if (m_e.Count != oit.m_e.Count) return false;
			// Children must be equal pairwise and in the same order.
			for (int i = 0; i < m_e.Count; i++) if (!Equals(m_e[i], oit.m_e[i])) return false;
			return base.Equals(obj);
		}
		public override int GetHashCode() { return base.GetHashCode(); }
	}

	#endregion
}
