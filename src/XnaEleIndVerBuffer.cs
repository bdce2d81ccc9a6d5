/*
 * Base class for elements drawn from one or more indexed vertex buffers. Subclasses supply the
 * buffers, world matrix, per-buffer effect and an update flag; this class owns buffer lifetime,
 * drawing, bounds, depth ordering and ray picking. Buffers live in m_db, which is null until
 * built: EleCreaRisorse builds them eagerly and EleDisegna3D retries on demand, while an update
 * returning true or EleDistruggiRisorse disposes them and returns to null. The enclosing sphere
 * m_bs is computed right after the buffers and reset with them.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MideVan
{
	// *** XnaEleIndVerBuffer<T>

	public abstract class XnaEleIndVerBuffer<T> : XnaElemento
	{
		/// <summary>
		/// Null means not built; an empty array counts as built but draws nothing.
		/// </summary>
		private DatiBuffer[] m_db;
		private BoundingSphere m_bs;

		protected XnaEleIndVerBuffer() : base()
		{
			m_db = null;
			m_bs = new BoundingSphere();
		}
		
		protected XnaEleIndVerBuffer(string eis, XnaBase.EleStato st) : base(st, eis)
		{
			m_db = null;
			m_bs = new BoundingSphere();
		}

		/// <summary>
		/// Buffers are never copied: the copy starts unbuilt, so disposing one element's buffers
		/// cannot affect the other.
		/// </summary>
		protected XnaEleIndVerBuffer(XnaEleIndVerBuffer<T> xe) : base(xe)
		{
			m_db = null;
			m_bs = new BoundingSphere();
		}

		private bool Inizializzato { get { return !object.ReferenceEquals(m_db, null); } }


		private bool CreaBuffers(GraphicsDevice dev, XnaRisorse ris, XnaBase.OpzDisegno opzd)
		{
			try
			{
				// Buffers are built readable, so ray hits below can test their triangles.
				m_db = EleIndVerCreaDatiBuffer(dev, ris, opzd, BufferUsage.None);
				// Runs after the factory because the default implementation merges the spheres of
				// the buffers just stored in m_db.
				m_bs = EleIndVerCalcolaSferaCircoscritta();
			}
			catch (Exception e)
			{
				// Any build failure is traced and reported as false, so a draw skips this element
				// and tries again next frame.
				System.Diagnostics.Trace.WriteLine(e.Message);
				return false;
			}
			return !object.ReferenceEquals(m_db, null);
		}


		private void DistruggiBuffers()
		{
			// Setting m_db back to null makes the next EleDisegna3D rebuild the buffers.
			DistruggiBuffers(m_db);
			m_db = null;
			m_bs = new BoundingSphere();
		}

		private static void DistruggiBuffers(DatiBuffer[] db)
		{
			if (!object.ReferenceEquals(db, null))
			{
				for (int i = 0; i < db.Length; ++i)
				{
					if (!object.ReferenceEquals(db[i].BufVertexBuffer, null))
					{
						db[i].BufVertexBuffer.Dispose();
						// References are cleared after Dispose so a second pass over the same
						// array does not dispose them again.
						db[i].BufVertexBuffer = null;
					}
					if (!object.ReferenceEquals(db[i].BufIndexBuffer, null))
					{
						db[i].BufIndexBuffer.Dispose();
						db[i].BufIndexBuffer = null;
					}
				}
			}
		}


		protected virtual BoundingSphere EleIndVerCalcolaSferaCircoscritta()
		{
			// Without buffers the result is a default sphere of radius 0, which EleHaLimiti treats
			// as no bounds; otherwise the buffer spheres are merged one by one.
			if (object.ReferenceEquals(m_db, null) || m_db.Length <= 0) return new BoundingSphere();

			BoundingSphere bst = m_db[0].BoundingSphere;
			for (int i = 1; i < m_db.Length; ++i)
				bst = BoundingSphere.CreateMerged(bst, m_db[i].BoundingSphere);

			return bst;
		}

		/// <summary>
		/// Only read in EleOrdinaDistanza, after m_db has been checked to be non-null.
		/// </summary>
		protected virtual bool EleIndPermettiRiordino { get { return m_db.Length > 1; } }

		protected virtual int EleIndLivelloRiordino { get { return 0; } }


		// *** Funzioni "virtuali" da definire

		protected abstract DatiBuffer[] EleIndVerCreaDatiBuffer(GraphicsDevice dev, XnaRisorse ris, XnaBase.OpzDisegno opzd, BufferUsage usage);

		protected abstract Matrix EleIndVerCreaMatriceMondo();

		protected abstract bool EleIndVerAggiorna(TimeSpan tt, TimeSpan dt);

		protected abstract Effect EleIndImpostaEffetto(XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd, int ind, string id);


		// *** Implementazioni delle funzioni di XnaElemento ***

		// "Limiti indefiniti": cioè senza un BoundingSphere/BoundingBox

		protected override bool EleHaLimiti
		{
			get {
				if (!this.Inizializzato) return false;
				if (m_bs.Radius <= 0) return false;
				return true;
			}
		}


		protected override void EleInizializza(GraphicsDevice dev, XnaBase.OpzDisegno opzd) { }
		
		protected override void EleCreaRisorse(GraphicsDevice dev, XnaRisorse ris, XnaBase.OpzDisegno opzd)
		{
			// The result is ignored; on failure m_db stays null and EleDisegna3D tries again.
			CreaBuffers(dev, ris, opzd);
		}

		protected override void EleDistruggiRisorse()
		{
			DistruggiBuffers();
		}


		protected override void EleAggiorna(TimeSpan tt, TimeSpan dt, XnaBase.OpzDisegno opzd)
		{
			// A true result from the subclass drops the buffers here, and they are rebuilt at the
			// next draw.
			if (EleIndVerAggiorna(tt, dt)) DistruggiBuffers();
		}

		// "Posizione" indefinita
		protected override void EleDisegna2D(SpriteBatch sb, XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd) { }

		protected override void EleDisegna3D(XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd)
		{
			// Builds on demand when not built, and stops silently if building fails.
			if (!this.Inizializzato && !CreaBuffers(eff.GraphicsDevice, ris, opzd)) return;
			if (m_db.Length <= 0) return;

			eff.MatriceMondo = EleIndVerCreaMatriceMondo();
			for (int i = 0; i < m_db.Length; ++i)
			{
				// The effect is chosen per buffer by index and Id before binding; EffReset runs
				// after each buffer, even one skipped for having no vertices or primitives.
				Effect ee = EleIndImpostaEffetto(eff, ris, opzd, i, m_db[i].Id);
				eff.GraphicsDevice.SetVertexBuffer(m_db[i].BufVertexBuffer);
				eff.GraphicsDevice.Indices = m_db[i].BufIndexBuffer;
				if (m_db[i].NumVertices > 0 && m_db[i].PrimitiveCount > 0)
					foreach (EffectPass ep in ee.CurrentTechnique.Passes)
					{
						ep.Apply();
						eff.GraphicsDevice.DrawIndexedPrimitives(m_db[i].PrimitiveType, m_db[i].BaseVertex, m_db[i].MinVertexIndex, m_db[i].NumVertices, m_db[i].StartIndex, m_db[i].PrimitiveCount);
					}
				eff.EffReset();
			}
		}


		protected override BoundingSphere EleSferaCircoscritta(XnaRisorse ris)
		{
			Matrix mm = EleIndVerCreaMatriceMondo();
			// m_bs is kept in local coordinates, so the world matrix is applied here.
			return m_bs.Transform(mm);
		}


		protected override void EleOrdinaDistanza(Vector3 p, Vector3 v, XnaRisorse ris, out float d, out int ili)
		{
			// Sorts the buffers in place into drawing order; with one buffer or none nothing
			// moves.
			if (this.Inizializzato && m_db.Length > 1 && EleIndPermettiRiordino)
				Array.Sort(m_db, new DatiBuffer.ConfrontaPerLivelloCrescenteDistanzaDecrescente(p, v));

			Vector3 cs = m_bs.Center;
			// d is the distance of the centre of m_bs, as stored, along v from p: with p=(0,0,0)
			// and v=(0,0,1), a centre at (0,0,5) gives 5, while one at (0,0,-2) gives -2 and
			// becomes +Infinity because it lies at or behind p.
			d = Vector3.Dot(v, cs - p);
			if (d <= 0) d = float.PositiveInfinity;
			ili = EleIndLivelloRiordino;
		}


		protected override bool EleIntersecaRaggio(Ray r, bool cc, bool vic, float toll, Predicate<XnaElemento> pred, XnaRisorse ris, out Vector3 pi, out string ie)
		{
			if (!this.Inizializzato)
			{
				pi = Vector3.Zero;
				ie = string.Empty;
				return false;
			}
			// With cc set, only the base test decides; otherwise that test must pass first as a
			// coarse check before any triangle is examined.
			if (cc) return base.EleIntersecaRaggio(r, true, vic, toll, pred, ris, out pi, out ie);
			if (!base.EleIntersecaRaggio(r, true, vic, toll, pred, ris, out pi, out ie)) return false;

			Matrix mm = EleIndVerCreaMatriceMondo();
			double? d = null;
			for (int i = 0; i < m_db.Length; ++i)
			{
				// Write-only buffers cannot be read back, so their triangles are skipped.
				if (m_db[i].BufVertexBuffer.BufferUsage == BufferUsage.WriteOnly || m_db[i].BufIndexBuffer.BufferUsage == BufferUsage.WriteOnly) continue;
				Vector3[] pt; uint[] id;
				if (!XnaBase.BCEstraiDati(m_db[i].BufVertexBuffer, m_db[i].BufIndexBuffer, out pt, out id)) continue;

				// Indices are read three at a time as a triangle list, whatever PrimitiveType the
				// buffer holds; leftover indices past the last whole triangle are not read.
				for (int ii = 0; ii + 2 < id.Length; ii += 3)
				{
					Vector3 v0 = Vector3.Transform(pt[id[ii]], mm);
					Vector3 v1 = Vector3.Transform(pt[id[ii + 1]], mm);
					Vector3 v2 = Vector3.Transform(pt[id[ii + 2]], mm);
					float? rd = XnaBase.IntersecaRaggioTriangolo(r, v0, v1, v2);
					if (rd.HasValue)
					{
						// Without vic the first hit found is returned; with vic the nearest hit
						// along the ray is kept and the search goes on.
						if (!vic)
						{
							pi = r.Position + r.Direction * rd.Value;
							ie = this.InfoStringa;
							return true;
						}
						else if (!d.HasValue || d.Value > rd.Value)
						{
							pi = r.Position + r.Direction * rd.Value;
							ie = this.InfoStringa;
							d = rd; // Caching della distanza minima per evitare un ulteriore calcolo
						}
					}
				}
			}
			// A coarse hit with no triangle hit still ends as false, with the outputs cleared.
			if (d.HasValue)
				return true;
			else
			{
				pi = Vector3.Zero;
				ie = string.Empty;
				return false;
			}
		}

		/// <summary>
		/// Holds the arguments for one DrawIndexedPrimitives call together with its buffers,
		/// sphere, level and Id; no constructor sets IndiceLivello, so it stays 0 unless assigned.
		/// </summary>
		protected internal sealed class DatiBuffer
		{
			public PrimitiveType PrimitiveType { get; set; }
			public int BaseVertex { get; set; }
			public int MinVertexIndex { get; set; }
			public int NumVertices { get; set; }
			public int StartIndex { get; set; }
			public int PrimitiveCount { get; set; }

			public VertexBuffer BufVertexBuffer { get; set; }
			public IndexBuffer BufIndexBuffer { get; set; }

			public BoundingSphere BoundingSphere { get; set; }
			public int IndiceLivello { get; set; }
			public string Id { get; set; }

			internal DatiBuffer() : this(0, 0, 0, null, null, new BoundingSphere(), string.Empty) { }

			internal DatiBuffer(PrimitiveType primitiveType, int numVertices, int primitiveCount, VertexBuffer vertexBuffer, IndexBuffer indexBuffer, BoundingSphere bs, string id)
				: this(primitiveType, 0, 0, numVertices, 0, primitiveCount, vertexBuffer, indexBuffer, bs, id) { }

			internal DatiBuffer(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount, VertexBuffer vertexBuffer, IndexBuffer indexBuffer, BoundingSphere bs, string id)
			{
				this.PrimitiveType = primitiveType;
				this.BaseVertex = baseVertex;
				this.MinVertexIndex = minVertexIndex;
				this.NumVertices = numVertices;
				this.StartIndex = startIndex;
				this.PrimitiveCount = primitiveCount;
				this.BufVertexBuffer = vertexBuffer;
				this.BufIndexBuffer = indexBuffer;
				this.BoundingSphere = bs;
				this.Id = id;
			}


			// *** Si occupano di riordinare i DatiBuffer in base alla INDICE LIVELLO (crescente) e alla distanza (decrescente) dal CENTRO della BOUNDING SPHERE


			internal sealed class ConfrontaPerLivelloCrescenteDistanzaDecrescente : IComparer<DatiBuffer>
			{
				Vector3 m_p;
				Vector3 m_v;

				internal ConfrontaPerLivelloCrescenteDistanzaDecrescente(Vector3 p, Vector3 v)
				{
					m_p = p;
					m_v = v;
				}

				/// <summary>
				/// Lower IndiceLivello sorts first; within a level, a larger distance along m_v
				/// sorts first, so far buffers draw before near ones: da=10 and db=3 give -1,
				/// putting a before b.
				/// </summary>
				public int Compare(DatiBuffer a, DatiBuffer b)
				{
					if (a.IndiceLivello == b.IndiceLivello)
					{
						float da = Vector3.Dot(m_v, a.BoundingSphere.Center - m_p);
						float db = Vector3.Dot(m_v, b.BoundingSphere.Center - m_p);
						if (db < da) return -1;
						if (da < db) return 1;
						return 0;
					}
					else
					{
						if (a.IndiceLivello >= b.IndiceLivello) return 1;
						return -1;
					}
				}
			}
		}
	}
}
