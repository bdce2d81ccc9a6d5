/*
 * Draws a text label anchored at a 3D point. Each update copies the anchor, an optional second
 * point and the text from their XnaPosizione and XnaStringa sources into cached fields, and the
 * draw, bounds and equality code read only those cached fields. The 2D pass projects the anchor to
 * the screen, fills a background rectangle and writes the scaled text over it. The 3D pass draws a
 * black leader line from the second point to the anchor. The text comes from XnaStrFissa, which
 * ImpostaStringa alone changes, or from XnaStrAnimata, which a delegate of total and elapsed
 * seconds recomputes on each update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MideVan
{
	#region ELEMENTI2D

	#region ELEMENTI TESTO 2D

	#region ELEMENTI TESTO 2D BASE

	/// <summary>
	/// Rappresenta elemento Testo 2D
	/// </summary>
	public class XnaEleTesto2DBase : XnaElemento
	{
		#region DATI DI ISTANZA

		/// <summary>
		/// Each source object is paired with a cached value. m_p and m_v hold the anchor and second
		/// point after XnaBase.RHPunto, and m_t keeps the last text read, which stays unchanged
		/// while m_txt is null.
		/// </summary>
		XnaPosizione m_pos; Vector3 m_p;
		XnaPosizione m_vsg; Vector3 m_v;
		XnaStringa m_txt; string m_t;
		G2d.Allineamento m_a;

		#endregion

		#region COSTRUTTORI

		public XnaEleTesto2DBase()
			: this(G3dPunto.Zero, string.Empty, G2d.Allineamento.Centrato) { }
		public XnaEleTesto2DBase(G3dPunto p, string t)
			: this(p, t, G2d.Allineamento.Centrato) { }
		public XnaEleTesto2DBase(G3dPunto p, string t, G2d.Allineamento a)
			: this(p, t, a, string.Empty) { }
		public XnaEleTesto2DBase(G3dPunto p, string t, G2d.Allineamento a, string eis)
			: this(p, t, a, eis, XnaBase.EleStato.Nessuno) { }
		/// <summary>
		/// There is no second point and m_v equals m_p, so no leader line is drawn until Vertice is
		/// set and an update runs.
		/// </summary>
		public XnaEleTesto2DBase(G3dPunto p, string t, G2d.Allineamento a, string eis, XnaBase.EleStato st)
			: base(st, eis)
		{
			m_p = XnaBase.RHPunto(p);
			m_pos = new XnaPosFissa(p);
			m_v = m_p;
			m_vsg = null;
			m_t = t;
			m_txt = new XnaStrFissa(t);
			m_a = a;
		}
		/// <summary>
		/// Cached values are copied directly, while the three sources are cloned through their own
		/// Clone; a null source stays null.
		/// </summary>
		public XnaEleTesto2DBase(XnaEleTesto2DBase xe)
			: base(xe)
		{
			if (ReferenceEquals(xe.m_pos, null)) m_pos = null;
			else m_pos = xe.m_pos.Clone();
			m_p = xe.m_p;
			if (ReferenceEquals(xe.m_vsg, null)) m_vsg = null;
			else m_vsg = xe.m_vsg.Clone();
			m_v = xe.m_v;
			if (ReferenceEquals(xe.m_txt, null)) m_txt = null;
			else m_txt = xe.m_txt.Clone();
			m_t = xe.m_t;
			m_a = xe.m_a;
		}

		#endregion

		#region PROPRIETA'

		public XnaPosizione Punto { get { return m_pos; } set { m_pos = value; } }
		public XnaPosizione Vertice { get { return m_vsg; } set { m_vsg = value; } }
		public XnaStringa Testo { get { return m_txt; } set { m_txt = value; } }
		public G2d.Allineamento Allineamento { get { return m_a; } set { m_a = value; } }

		#endregion

		#region METODI PROTECTED (BASE DEI VIRTUALI)

		/// <summary>
		/// Overridable hooks for text scale, text color and background color, read from the drawing
		/// options by default.
		/// </summary>
		protected virtual float DisegnoScalaTesto(XnaBase.OpzDisegno opzd) { return opzd.ScalaTesti; }
		protected virtual Color DisegnoColoreTesto(XnaBase.OpzDisegno opzd) { return opzd.ColoreTesti; }
		protected virtual Color DisegnoColoreSfondoTesto(XnaBase.OpzDisegno opzd) { return opzd.ColoreSfondoTesti; }

		#endregion

		#region IMPLEMENTAZIONE METODI ASTRATTI PROTECTED XF_ELEMENTO

		protected override bool EleHaLimiti { get { return true; } }
		protected override void EleInizializza(GraphicsDevice dev, XnaBase.OpzDisegno opzd) { }
		protected override void EleCreaRisorse(GraphicsDevice dev, XnaRisorse ris, XnaBase.OpzDisegno opzd) { }
		protected override void EleDistruggiRisorse() { }

		/// <summary>
		/// The anchor is refreshed first because a missing second point falls back to the new m_p.
		/// A null Punto puts the anchor at the origin.
		/// </summary>
		protected override void EleAggiorna(TimeSpan tt, TimeSpan dt, XnaBase.OpzDisegno opzd)
		{
			if (!ReferenceEquals(m_pos, null))
			{
				m_pos.Aggiorna(tt, dt, opzd);
				m_p = XnaBase.RHPunto(m_pos.P);
			}
			else m_p = Vector3.Zero;
			if (!ReferenceEquals(m_vsg, null))
			{
				m_vsg.Aggiorna(tt, dt, opzd);
				m_v = XnaBase.RHPunto(m_vsg.P);
			}
			else m_v = m_p;
			if (!ReferenceEquals(m_txt, null))
			{
				m_txt.Aggiorna(tt, dt, opzd);
				m_t = m_txt.Txt;
			}
		}

		protected override void EleDisegna2D(SpriteBatch sb, XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd)
		{
			// Null or empty text draws nothing, not even the background.
			if (string.IsNullOrEmpty(m_t)) return;
			float scl = DisegnoScalaTesto(opzd);
			Color col = DisegnoColoreTesto(opzd);
			Color scol = DisegnoColoreSfondoTesto(opzd);
			BoundingFrustum vol = eff.VolumeVista;
			// Only an anchor that the frustum reports as fully contained is projected; otherwise
			// the whole label is skipped rather than clipped.
			if (vol.Contains(m_p) == ContainmentType.Contains)
			{
				XnaFontDaBitmap fnt = ris.DefaultFont();
				Texture2D pxb = ris.DefaultTexture1x1();
				// The 1x1 texture paints the background, so without it or the font nothing is
				// drawn.
				if (!ReferenceEquals(fnt, null) && !ReferenceEquals(pxb, null))
				{
					Vector2 sc = XnaBase.ProiettaDaMondoASchermo(sb.GraphicsDevice.Viewport, eff, m_p);
					// The measured size is scaled like the glyphs: text measuring 40x10 at scale
					// 1.5 takes 60x15.
					Vector2 tds = fnt.MisuraTesto(m_t);
					tds *= scl;
					Rectangle srr;
					// AllineamentoTesto replaces sc with the drawing origin for the chosen
					// alignment and outputs the background rectangle; a false result skips the
					// label.
					if (XnaBase.AllineamentoTesto(sc, tds, m_a, out sc, out srr))
					{
						// The rectangle is filled first so the text is painted over it.
						XnaBase.RiempiRettangolo(sb, pxb, srr, scol);
						fnt.DisegnaTesto(sb, m_t, sc, col, scl, 0.5f);
					}
				}
			}
		}
		protected override void EleDisegna3D(XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd)
		{
			if (string.IsNullOrEmpty(m_t)) return;
			// A leader line exists only when a second point is set and, after the last update,
			// differs from the anchor.
			if (ReferenceEquals(m_vsg, null) || (m_v == m_p)) return;
			// Both endpoints are already in world coordinates, so the world matrix is reset to
			// identity before the wireframe passes.
			eff.MatriceMondo = Matrix.Identity;
			Effect ewf = eff.EffWireframe();
			VertexPositionColor[] vpos = new VertexPositionColor[2];
			vpos[0] = new VertexPositionColor(m_v, Color.Black);
			vpos[1] = new VertexPositionColor(m_p, Color.Black);
			foreach (EffectPass ep in ewf.CurrentTechnique.Passes)
			{
				ep.Apply();
				// Two vertices as a line strip with a primitive count of one form a single
				// segment.
				eff.GraphicsDevice.DrawUserPrimitives(PrimitiveType.LineStrip, vpos, 0, 1);
			}
			eff.EffReset();
		}
		/// <summary>
		/// Without a leader the bounds are a 0.1-radius sphere on the anchor; with one, a sphere
		/// enclosing both endpoints.
		/// </summary>
		protected override BoundingSphere EleSferaCircoscritta(XnaRisorse ris)
		{
			if (ReferenceEquals(m_vsg, null) || (m_v == m_p))
			{
				return new BoundingSphere(m_p, 0.1f);
			}
			else return BoundingSphere.CreateFromPoints(new Vector3[] { m_v, m_p });
		}
		/// <summary>
		/// Group 2 at infinite distance: the container sorts by ascending group first, so labels
		/// come after elements in groups 0 and 1.
		/// </summary>
		protected override void EleOrdinaDistanza(Vector3 p, Vector3 v, XnaRisorse ris, out float d, out int ili)
		{
			d = float.PositiveInfinity; ili = 2;
		}

		#endregion

		#region IMPLEMENTAZIONE METODI ASTRATTI PUBLIC XF_ELEMENTO

		public override XnaElemento Clone() { return new XnaEleTesto2DBase(this); }

		#endregion

		#region IMPLEMENTAZIONE METODI OVERRIDE A XnaElemento

		/// <summary>
		/// Sources are compared with Equals and caches directly, so labels with equal sources still
		/// differ if their last updates left different cached values.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (ReferenceEquals(obj, null)) return false;
			if (!(obj is XnaEleTesto2DBase)) return false;
			XnaEleTesto2DBase tt = obj as XnaEleTesto2DBase;
			if (!Equals(m_pos, tt.m_pos)) return false;
			if (m_p != tt.m_p) return false;
			if (!Equals(m_vsg, tt.m_vsg)) return false;
			if (m_v != tt.m_v) return false;
			if (!Equals(m_txt, tt.m_txt)) return false;
			if (m_t != tt.m_t) return false;
			if (m_a != tt.m_a) return false;
			return base.Equals(obj);
		}

		/// <summary>
		/// Only base state and info string are hashed; Equals also requires them to match, so equal
		/// labels hash alike.
		/// </summary>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		#endregion
	}
	
	#endregion

	#endregion

	#endregion

	#region STRINGHE

	#region STRINGHE ASTRATTE

	/// <summary>
	/// Classi stringhe base
	/// </summary>
	[Serializable]
	public abstract class XnaStringa : ICloneable
	{
		protected XnaStringa() { }
		protected XnaStringa(XnaStringa e) { }

		/// <summary>
		/// The element update calls Aggiorna before reading Txt.
		/// </summary>
		internal abstract string Txt { get; }
		internal abstract void Aggiorna(TimeSpan tt, TimeSpan dt, XnaBase.OpzDisegno opzd);
		public abstract XnaStringa Clone();
		object ICloneable.Clone() { return Clone(); }

		/// <summary>
		/// Only checks that obj is some XnaStringa; subclasses compare their own fields and then
		/// call this.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (ReferenceEquals(obj, null)) return false;
			if (!(obj is XnaStringa)) return false;
			return true;
		}
		public override int GetHashCode() { return base.GetHashCode(); }
	}

	#endregion

	#region STRINGHE CONCRETE

	#region XnaStrFissa

	/// <summary>
	/// Classi stringa fissa per XnaStringa
	/// </summary>
	public sealed class XnaStrFissa : XnaStringa
	{
		string m_txt;

		public XnaStrFissa() : base() { m_txt = string.Empty; }
		public XnaStrFissa(string s) : base() { m_txt = s; }
		public XnaStrFissa(XnaStrFissa po) : base(po) { m_txt = po.m_txt; }

		public void ImpostaStringa(string s) { m_txt = s; }

		internal override string Txt { get { return m_txt; } }
		internal override void Aggiorna(TimeSpan tt, TimeSpan dt, XnaBase.OpzDisegno opzd) { }

		public override XnaStringa Clone() { return new XnaStrFissa(this); }

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(obj, null)) return false;
			if (!(obj is XnaStrFissa)) return false;
			XnaStrFissa osf = obj as XnaStrFissa;
			if (m_txt != osf.m_txt) return false;
			return base.Equals(obj);
		}
		public override int GetHashCode() { return base.GetHashCode(); }
	}

	#endregion

	#region XnaStrAnimata

	/// <summary>
	/// Classi stringa animata per XnaStringa
	/// </summary>
	public sealed class XnaStrAnimata : XnaStringa
	{
		string m_txt;
		/// <summary>
		/// Called with total and elapsed seconds; its result replaces the text on each update.
		/// </summary>
		Func<double, double, string> m_at;

		public XnaStrAnimata() : base() { m_txt = string.Empty; m_at = null; }
		public XnaStrAnimata(string s, Func<double, double, string> at) : base() { m_txt = s; m_at = at; }
		/// <summary>
		/// The copy shares the same delegate instance, and so any state it captures.
		/// </summary>
		public XnaStrAnimata(XnaStrAnimata sa) : base(sa) { m_txt = sa.m_txt; m_at = sa.m_at; }

		public Func<double, double, string> Animazione { get { return m_at; } set { m_at = value; } }

		internal override string Txt { get { return m_txt; } }
		internal override void Aggiorna(TimeSpan tt, TimeSpan dt, XnaBase.OpzDisegno opzd)
		{
			// Without a delegate the text keeps its value, initially the constructor's string.
			if (ReferenceEquals(m_at, null)) return;
			m_txt = m_at(tt.TotalSeconds, dt.TotalSeconds);
		}

		public override XnaStringa Clone() { return new XnaStrAnimata(this); }

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(obj, null)) return false;
			if (!(obj is XnaStrAnimata)) return false;
			XnaStrAnimata osa = obj as XnaStrAnimata;
			if (m_txt != osa.m_txt) return false;
			// Delegates are compared by reference, so two separately created delegates with the
			// same code make the strings unequal.
			if (!ReferenceEquals(m_at, osa.m_at)) return false;
			return base.Equals(obj);
		}
		public override int GetHashCode() { return base.GetHashCode(); }
	}

	#endregion

	#endregion

	#endregion
}
