/*
 * Builds and draws a colored sphere surface as one indexed triangle-list buffer, produced by
 * XnaBase.BCCreaSupSfera from the centre, radius, two colors and the counts nip and nim, with a
 * wireframe overlay when m_eb is set. The base class XnaEleIndVerBuffer calls
 * EleIndVerCreaDatiBuffer to build the buffer, asks for the effect per buffer and uses
 * EleIndLivelloRiordino when ordering elements by distance. Every geometry field is set only in
 * constructors and EleIndVerAggiorna returns false, so once built the buffer is never rebuilt by
 * updates.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace MideVan
{
	/// <summary>
	/// Superficie di una sfera dato il centro colore interno e esterno.
	/// </summary>
	public sealed class XnaEleIVBSferaColori : XnaEleIndVerBuffer<XnaBase.VertexPositionNormalColor>
	{
		/// <summary>
		/// Centre and radius are also world values because the world matrix is the identity; the
		/// centre goes through XnaBase.RHPunto before any use.
		/// </summary>
		private G3dPunto m_cs;
		private double m_rs;
		private Color m_col0;
		private Color m_col1;
		/// <summary>
		/// Passed unchanged to both BCCreaSupSfera and DisegnaWireFrameSfera, so the surface and
		/// its wireframe use the same two counts.
		/// </summary>
		private int m_nip, m_nim;
		private bool m_eb, m_ab, m_al;

		/// <summary>
		/// Radius 0 gives a bounding sphere of radius 0, which the base reports through EleHaLimiti
		/// as having no bounds.
		/// </summary>
		public XnaEleIVBSferaColori() : this(G3dPunto.Zero, 0, Color.CornflowerBlue, Color.CornflowerBlue, 2, 3, false, false) { }
		
		public XnaEleIVBSferaColori(G3dPunto cs, double rs, Color col0, Color col1, int nip, int nim, bool eb, bool ab) : this(cs, rs, col0, col1, nip, nim, eb, ab, string.Empty) { }

		/// <summary>
		/// Chains with m_al set to true, and the shorter constructors inherit that value.
		/// </summary>
		public XnaEleIVBSferaColori(G3dPunto cs, double rs, Color col0, Color col1, int nip, int nim, bool eb, bool ab, string eis) : this(cs, rs, col0, col1, nip, nim, eb, ab, true, eis) { }

		public XnaEleIVBSferaColori(G3dPunto cs, double rs, Color col0, Color col1, int nip, int nim, bool eb, bool ab, bool al, string eis) : this(cs, rs, col0, col1, nip, nim, eb, ab, al, eis, XnaBase.EleStato.Nessuno) { }
		
		public XnaEleIVBSferaColori(G3dPunto cs, double rs, Color col0, Color col1, int nip, int nim, bool eb, bool ab, bool al, string eis, XnaBase.EleStato st) : base(eis, st)
		{
			this.m_cs = cs;
			this.m_rs = rs;
			this.m_col0 = col0;
			this.m_col1 = col1;
			this.m_nip = nip;
			this.m_nim = nim;
			this.m_eb = eb;
			this.m_ab = ab;
			this.m_al = al;
		}

		/// <summary>
		/// The base copy constructor starts with no buffers, so a clone builds its own on first
		/// draw and shares no GPU buffers with the source.
		/// </summary>
		public XnaEleIVBSferaColori(XnaEleIVBSferaColori xe) : base(xe)
		{
			this.m_cs = xe.m_cs;
			this.m_rs = xe.m_rs;
			this.m_col0 = xe.m_col0;
			this.m_col1 = xe.m_col1;
			this.m_nip = xe.m_nip;
			this.m_nim = xe.m_nim;
			this.m_eb = xe.m_eb;
			this.m_ab = xe.m_ab;
			this.m_al = xe.m_al;
		}


		protected override DatiBuffer[] EleIndVerCreaDatiBuffer(GraphicsDevice dev, XnaRisorse ris, XnaBase.OpzDisegno opzd, BufferUsage usage)
		{
			VertexBuffer vb;
			IndexBuffer ib;
			int nv, pc;

			DatiBuffer[] db = new DatiBuffer[1];
			// When m_ab is set, each color goes through Color.FromNonPremultiplied, which scales
			// RGB by alpha: (255,0,0,128) becomes about (128,0,0,128).
			Color cola = m_ab ? Color.FromNonPremultiplied(m_col0.ToVector4()) : m_col0;
			Color colb = m_ab ? Color.FromNonPremultiplied(m_col1.ToVector4()) : m_col1;
			XnaBase.BCCreaSupSfera(dev, XnaBase.RHPunto(m_cs), System.Convert.ToSingle(m_rs), cola, colb, m_nip, m_nim, usage, out vb, out ib, out nv, out pc);
			// This is a single buffer with IndiceLivello left at 0, and the base sorts buffers
			// only when there are more than one, so it is never reordered internally.
			db[0] = new DatiBuffer();
			db[0].PrimitiveType = PrimitiveType.TriangleList;
			db[0].BaseVertex = 0;
			db[0].MinVertexIndex = 0;
			db[0].NumVertices = nv;
			db[0].StartIndex = 0;
			db[0].PrimitiveCount = pc;
			db[0].BufVertexBuffer = vb;
			db[0].BufIndexBuffer = ib;
			db[0].BoundingSphere = new BoundingSphere(XnaBase.RHPunto(m_cs), Convert.ToSingle(m_rs));
			db[0].Id = string.Empty;

			return db;
		}


		/// <summary>
		/// Returns the same sphere as the buffer's without reading m_db, so the value does not
		/// depend on the buffers having been built.
		/// </summary>
		protected override BoundingSphere EleIndVerCalcolaSferaCircoscritta()
		{
			return new BoundingSphere(XnaBase.RHPunto(m_cs), Convert.ToSingle(m_rs));
		}

		protected override Matrix EleIndVerCreaMatriceMondo()
		{
			return Matrix.Identity;
		}

		protected override bool EleIndVerAggiorna(TimeSpan tt, TimeSpan dt)
		{
			return false;
		}

		/// <summary>
		/// With m_ab set, culling is off so both faces of the sphere show; otherwise clockwise
		/// faces are culled.
		/// </summary>
		protected override Effect EleIndImpostaEffetto(XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd, int ind, string id)
		{
			return m_ab ? eff.EffVertexColor(true, m_al, CullMode.None) : eff.EffVertexColor(false, m_al, CullMode.CullClockwiseFace);
		}

		protected override int EleIndLivelloRiordino
		{
			get { return m_ab ? 1 : 0; }
		}

		protected override void EleDisegna3D(XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd)
		{
			base.EleDisegna3D(eff, ris, opzd);
			// The wireframe takes the unconverted colors through opzd.ColoreBordo and is drawn
			// even when the base returned early because buffers could not be built.
			if (m_eb) XnaBase.DisegnaWireFrameSfera(eff, XnaBase.RHPunto(m_cs), System.Convert.ToSingle(m_rs), m_nip, m_nim, opzd.ColoreBordo(m_col0), opzd.ColoreBordo(m_col1));
		}


		public override XnaElemento Clone()
		{
			return new XnaEleIVBSferaColori(this);
		}

		public override bool Equals(object obj)
		{
			if (object.ReferenceEquals(obj, null)) return false;
			if (!(obj is XnaEleIVBSferaColori)) return false;
			XnaEleIVBSferaColori o = obj as XnaEleIVBSferaColori;
			// Every geometry and style field must match before the base compares its own state.
			if (this.m_cs != o.m_cs) return false;
			if (this.m_rs != o.m_rs) return false;
			if (this.m_col0 != o.m_col0) return false;
			if (this.m_col1 != o.m_col1) return false;
			if (this.m_nip != o.m_nip) return false;
			if (this.m_nim != o.m_nim) return false;
			if (this.m_eb != o.m_eb) return false;
			if (this.m_ab != o.m_ab) return false;
			if (this.m_al != o.m_al) return false;
			return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
