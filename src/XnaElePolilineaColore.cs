using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MideVan
{
	/// <summary>
	/// Polilinea con un colore associato a tutti i vertici.
	/// </summary>
	public sealed class XnaElePolilineaColore: XnaElemento
    {
		private VertexPositionColor[] m_v;

		/// <summary>
		/// Inizializza una XnaElePolilineaColore vuota.
		/// </summary>
		public XnaElePolilineaColore()
		{
			m_v = new VertexPositionColor[0];
		}

		/// <summary>
		/// Inizializza una XnaElePolilineaColore a partire da una G3dPolilinea.
		/// </summary>
		/// <param name="pol">Polilinea contenente i vertici.</param>
		/// <param name="col">Colore dei vertici.</param>
		public XnaElePolilineaColore(G3dPolilinea pol, Color col): this(pol, col, string.Empty)
		{
		}

		/// <summary>
		/// Inizializza una XnaElePolilineaColore a partire da una G3dPolilinea.
		/// </summary>
		/// <param name="pol">Polilinea contenente i vertici.</param>
		/// <param name="col">Colore dei vertici.</param>
		/// <param name="eis">Informazioni riassuntive.</param>
		public XnaElePolilineaColore(G3dPolilinea pol, Color col, string eis): this(pol, col, eis, XnaBase.EleStato.Nessuno)
		{
		}

		/// <summary>
		/// Inizializza una XnaElePolilineaColore a partire da una G3dPolilinea.
		/// </summary>
		/// <param name="pol">Polilinea contenente i vertici.</param>
		/// <param name="col">Colore dei vertici.</param>
		/// <param name="eis">Informazioni riassuntive.</param>
		/// <param name="st">Stato dell'elemento.</param>
		public XnaElePolilineaColore(G3dPolilinea pol, Color col, string eis, XnaBase.EleStato st): base(st, eis)
		{
			// Points are converted with RHPunto; the indexer converts back, so callers always see
			// polyline coordinates.
			m_v = new VertexPositionColor[pol.NumVertici];

			for (int i = 0; i < pol.NumVertici; ++i)
			{
				m_v[i] = new VertexPositionColor(XnaBase.RHPunto(pol[i]), col);
			}
		}

		/// <summary>
		/// Inizializza una XnaElePolilineaColore a partire da un'altra XnaElePolilineaColore.
		/// </summary>
		/// <param name="xe">Elemento sorgente.</param>
		public XnaElePolilineaColore(XnaElePolilineaColore xe): base(xe)
		{
			m_v = new VertexPositionColor[xe.m_v.Length];

			for (int i = 0; i < m_v.Length; ++i)
			{
				m_v[i] = xe.m_v[i];
			}
		}

		/// <summary>
		/// Posizione di un vertice in coordinate assolute.
		/// </summary>
		/// <param name="index">Indice del vertice.</param>
		/// <returns>Punto in coordinate mondo.</returns>
		public G3dPunto this[int index]
		{
			get { return XnaBase.RHPunto(m_v[index].Position); }
			set { m_v[index].Position = XnaBase.RHPunto(value); }
		}

		/// <summary>
		/// Colore associato a ciascun singolo vertice.
		/// </summary>
		public Color Colore
		{
			// Reads the first vertex, so this throws on an empty polyline.
			get { return m_v[0].Color; }
			set
			{
				for (int i = 0; i < m_v.Length; ++i)
				{
					m_v[i].Color = value;
				}
			}
		}

		/// <summary>
		/// Questo elemento ha limiti.
		/// </summary>
		protected override bool EleHaLimiti
		{
			get { return true; }
		}

		/// <summary>
		/// Inizializza le risorse grafiche di un elemento derivato.
		/// </summary>
		/// <param name="dev">Riferimento al GraphicsDevice di risorse condivise.</param>
		/// <param name="opzd">Apparenza preferita.</param>
		protected override void EleInizializza(GraphicsDevice dev, XnaBase.OpzDisegno opzd)
		{
		}

		/// <summary>
		/// Crea le risorse grafiche di un elemento derivato.
		/// </summary>
		/// <param name="dev">Riferimento al GraphicsDevice di risorse condivise.</param>
		/// <param name="ris">Riferimento alle risorse grafiche condivise.</param>
		/// <param name="opzd">Apparenza preferita.</param>
		protected override void EleCreaRisorse(GraphicsDevice dev, XnaRisorse ris, XnaBase.OpzDisegno opzd)
		{
		}

		/// <summary>
		/// Distrugge le risorse grafiche di un elemento derivato.
		/// </summary>
		protected override void EleDistruggiRisorse()
		{
		}

		/// <summary>
		/// Aggiorna le informazioni su un elemento derivato.
		/// </summary>
		/// <param name="tt">Tempo di gioco.</param>
		/// <param name="dt">Differenza tra ciascun frame.</param>
		/// <param name="opzd">Apparenza preferita.</param>
		protected override void EleAggiorna(TimeSpan tt, TimeSpan dt, XnaBase.OpzDisegno opzd)
		{
		}

		/// <summary>
		/// Disegna un elemento derivato in 2D.
		/// </summary>
		/// <param name="sb">Riferimento al SpriteBatch già impostato.</param>
		/// <param name="eff">Riferimento agli effetti grafici.</param>
		/// <param name="ris">Riferimento alle risorse grafiche condivise.</param>
		/// <param name="opzd">Apparenza desiderata.</param>
		protected override void EleDisegna2D(SpriteBatch sb, XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd)
		{
		}

		/// <summary>
		/// Disegna un elemento derivato in 3D.
		/// </summary>
		/// <param name="eff">Riferimento agli effetti grafici.</param>
		/// <param name="ris">Riferimento alle risorse grafiche condivise.</param>
		/// <param name="opzd">Apparenza desiderata.</param>
		protected override void EleDisegna3D(XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd)
		{
			// A line strip of n vertices has n - 1 segments; fewer than two vertices draws
			// nothing.
			int numdl = m_v.Length - 1;

			if (numdl <= 0)
			{
				return;
			}

			// Vertices are already in world coordinates, so the world matrix is forced to
			// identity.
			eff.MatriceMondo = Matrix.Identity;

			Effect es = eff.EffWireframe();

			foreach(EffectPass ep in es.CurrentTechnique.Passes)
			{
				ep.Apply();
				eff.GraphicsDevice.DrawUserPrimitives(PrimitiveType.LineStrip, m_v, 0, numdl);
			}

			eff.EffReset();
		}

		/// <summary>
		/// Calcola la sfera circoscritta ad un elemento derivato.
		/// </summary>
		/// <param name="ris">Riferimento alle risorse grafiche condivise.</param>
		/// <returns>Sfera circoscritta all'elemento derivato nelle coordinate mondo.</returns>
		protected override BoundingSphere EleSferaCircoscritta(XnaRisorse ris)
		{
			Vector3[] v = new Vector3[m_v.Length];

			for (int i = 0; i < m_v.Length; ++i)
			{
				v[i] += m_v[i].Position;
			}

			return XnaBase.CalcolaSferaCircoscrittaBubble(v, true);
		}

		/// <summary>
		/// Ordina l'elemento secondo la sua distanza per sorting alpha.
		/// </summary>
		/// <param name="p">Punto della camera.</param>
		/// <param name="v">Vettore di vista della camera.</param>
		/// <param name="ris">Riferimento alle risorse grafiche condivise.</param>
		/// <param name="d">Distanza lungo il vettore di vista; espresso come +Inf se l'elemento non è di interesse.</param>
		/// <param name="ili">Indice della linea meglio inquadrata in un paragrafo.</param>
		protected override void EleOrdinaDistanza(Vector3 p, Vector3 v, XnaRisorse ris, out float d, out int ili)
		{
			if (m_v.Length <= 0)
			{
				d = float.PositiveInfinity;
				ili = 0;
				return;
			}

			Vector3 c = m_v[0].Position;

			for (int i = 1; i < m_v.Length; ++i)
			{
				c += m_v[i].Position;
			}

			// The centroid of the vertices is the point used for sorting, e.g. (0,0,0) and (2,0,0)
			// give (1,0,0).
			c *= (1.0f / m_v.Length);

			d = Vector3.Dot(v, c - p);

			// Centroids at or behind the camera plane are sent to +Inf so they count as of no
			// interest.
			if (d <= 0.0)
			{
				d = float.PositiveInfinity;
			}

			ili = 0;
		}

		/// <summary>
		/// Controlla se un raggio interseca la polilinea.
		/// </summary>
		/// <param name="r">Raggio da verificare.</param>
		/// <param name="cc">True indica intersezione con il bounding sphere dell'elemento (senza VIC).</param>
		/// <param name="vic">True indica di rispettare il VIC dell'elemento.</param>
		/// <param name="toll">Tolleranza su distanza minima tra il punto di intersezione e la polilinea.</param>
		/// <param name="pred">Predicato personalizzato (può essere null).</param>
		/// <param name="ris">Riferimento alle risorse grafiche condivise.</param>
		/// <param name="pi">Punto della polilinea più vicino al raggio, oppure Vector3.Zero.</param>
		/// <param name="ie">Informazioni sull'elemento intersecato.</param>
		/// <returns>True se il raggio interseca l'elemento, false in caso contrario.</returns>
		protected override bool EleIntersecaRaggio(Ray r, bool cc, bool vic, float toll, Predicate<XnaElemento> pred, XnaRisorse ris, out Vector3 pi, out string ie)
		{
			if (cc)
			{
				// When only the bounding-sphere test is asked for, the base answer is final.
				return base.EleIntersecaRaggio(r, true, vic, toll, pred, ris, out pi, out ie);
			}

			// The sphere test acts as a quick filter before the per-segment work.
			if (!base.EleIntersecaRaggio(r, true, vic, toll, pred, ris, out pi, out ie))
			{
				return false;
			}

			pi = Vector3.Zero;

			Vector3 psr, pss;
			float mind = float.PositiveInfinity;

			for (int i = 0; i < m_v.Length - 1; ++i)
			{
				Vector3 dist = (m_v[i + 1].Position - m_v[i].Position);
				dist.Normalize();

				XnaBase.IntersecaRette(r.Position, r.Direction, m_v[i].Position, dist, out psr, out pss);

				// The closest point on the ray is clamped to the ray origin, so hits behind the
				// camera are measured from the origin.
				if (Vector3.Dot(psr - r.Position, r.Direction) < 0.0f)
				{
					psr = r.Position;
				}

				// The closest point on the segment's line is clamped to the segment ends, so the
				// measure is to the segment, not to its infinite line.
				if (Vector3.Dot(pss - m_v[i].Position, dist) < 0.0f)
				{
					pss = m_v[i].Position;
				}

				if (Vector3.Dot(pss - m_v[i + 1].Position, dist) > 0.0f)
				{
					pss = m_v[i + 1].Position;
				}

				float sd = Vector3.Distance(psr, pss);

				if (sd < mind)
				{
					pi = pss;
					mind = sd;
				}
			}

			// The hit is accepted only when the closest segment is within the tolerance; pi is
			// then the nearest point on the polyline.
			if (mind <= toll)
			{
				ie = InfoStringa;
				return true;
			}

			pi = Vector3.Zero;
			ie = string.Empty;
			return false;
		}

		/// <summary>
		/// Copia tutti i dati dell'elemento.
		/// </summary>
		/// <returns>Nuovo elemento grafico identico all'originale.</returns>
		public override XnaElemento Clone()
		{
			return new XnaElePolilineaColore(this);
		}

		/// <summary>
		/// Controlla l'uguaglianza di due oggetti.
		/// </summary>
		/// <param name="obj">Oggetto da confrontare.</param>
		/// <returns>True se i due oggetti coincidono.</returns>
		public override bool Equals(object obj)
		{
			if (ReferenceEquals(obj, null))
			{
				return false;
			}

			if (!(obj is XnaElePolilineaColore))
			{
				return false;
			}

			XnaElePolilineaColore epc = obj as XnaElePolilineaColore;

			if (m_v.Length != epc.m_v.Length)
			{
				return false;
			}

			for (int i = 0; i < m_v.Length; ++i)
			{
				if (m_v[i] != epc.m_v[i])
				{
					return false;
				}
			}

			return base.Equals(obj);
		}

		/// <summary>
		/// Per coerenza.
		/// </summary>
		/// <returns>Codice hash dell'oggetto.</returns>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
