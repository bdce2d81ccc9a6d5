using System;
using System.IO;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MideVan
{
	/// <summary>
	/// Oggetto modello 3D generico importato da una `Wavefront OBJ'.
	/// </summary>
	[Serializable]
	public sealed class XnaModFileObj: XnaModello
	{
		private string m_nf;
		private Nullable<TextureAddressMode> m_tam;
		private List<TriMesh> m_tm;
		private SortedDictionary<string, Texture2D> m_tx;
		private BoundingSphere m_bs;
		private bool m_opa;

		/// <summary>
		/// Inizializza un oggetto XnaModFileObj vuoto.
		/// </summary>
		public XnaModFileObj(): this(string.Empty)
		{
		}

		/// <summary>
		/// Inizializza un oggetto XnaModFileObj.
		/// </summary>
		/// <param name="nf">Nome del file da caricare.</param>
		public XnaModFileObj(string nf): this(nf, null)
		{
		}

		/// <summary>
		/// Inizializza un oggetto XnaModFileObj.
		/// </summary>
		/// <param name="nf">Nome del file da caricare.</param>
		/// <param name="tam">Comportamento per le coordinate texture fuori range.</param>
		public XnaModFileObj(string nf, Nullable<TextureAddressMode> tam)
		{
			m_nf = nf;
			m_tam = tam;
			m_tm = new List<TriMesh>();
			m_tx = new SortedDictionary<string, Texture2D>();
			m_bs = new BoundingSphere(Vector3.Zero, 0.0f);
			m_opa = true;
		}

		internal XnaModFileObj(XnaModFileObj e): base(e)
		{
			m_nf = e.m_nf;
			m_tam = e.m_tam;
			m_tm = new List<TriMesh>();
			m_tx = new SortedDictionary<string, Texture2D>();
			m_bs = new BoundingSphere(e.m_bs.Center, e.m_bs.Radius);
			m_opa = e.m_opa;
		}

		private void CaricaFile()
		{
			try
			{
				// Every failure while reading or building, including a missing file, is swallowed
				// here, so the model simply ends up with whatever meshes were built before the
				// exception, or none.
				ObjData od = ObjData.FromFile(m_nf);
				// Bounds and opacity are reset before rebuilding, so a reload never keeps a sphere
				// or transparency flag from a previous file.
				m_bs = new BoundingSphere(Vector3.Zero, 0.0f);
				m_opa = true;

				PropMat pm = new PropMat();
				// Faces without a usable material share this one instance named "default", which
				// AccorpaDati then merges into a single mesh.
				pm.Nome = "default";

				if (!ReferenceEquals(od, null))
				{
					// Capacity is only a hint: faces with fewer than three vertices add no mesh,
					// and each kept face adds exactly one.
					m_tm = new List<TriMesh>(od.Faces.Count);
					List<Vector3> vl = new List<Vector3>();

					for (int i = 0; i < od.Faces.Count; ++i)
					{
						if (od.Faces[i].Vertices.Length == 3)
						{
							// Each face becomes its own TriMesh for now; AccorpaDati later merges
							// meshes that share a material name.
							m_tm.Add(new TriMesh(new XnaBase.VertexPositionNormalColorTexture[3], null));

							m_tm[m_tm.Count - 1].Vertici[0] = TrovaVertice(od, od.Faces[i].Vertices[0]);
							m_tm[m_tm.Count - 1].Vertici[1] = TrovaVertice(od, od.Faces[i].Vertices[1]);
							m_tm[m_tm.Count - 1].Vertici[2] = TrovaVertice(od, od.Faces[i].Vertices[2]);
						}
						else if (od.Faces[i].Vertices.Length == 4)
						{
							m_tm.Add(new TriMesh(new XnaBase.VertexPositionNormalColorTexture[6], null));

							m_tm[m_tm.Count - 1].Vertici[0] = TrovaVertice(od, od.Faces[i].Vertices[0]);
							m_tm[m_tm.Count - 1].Vertici[1] = TrovaVertice(od, od.Faces[i].Vertices[1]);
							m_tm[m_tm.Count - 1].Vertici[2] = TrovaVertice(od, od.Faces[i].Vertices[2]);
							// A quad is split along the 0-2 diagonal into triangles (0,1,2) and
							// (0,2,3), giving 6 vertices.
							m_tm[m_tm.Count - 1].Vertici[3] = TrovaVertice(od, od.Faces[i].Vertices[0]);
							m_tm[m_tm.Count - 1].Vertici[4] = TrovaVertice(od, od.Faces[i].Vertices[2]);
							m_tm[m_tm.Count - 1].Vertici[5] = TrovaVertice(od, od.Faces[i].Vertices[3]);
						}
						else if (od.Faces[i].Vertices.Length > 4)
						{
							// Questa divisione poligonale consente di avere un resto
							// quadrilatero con una apparente diagonale, ma in realtà
							// il resto è comunque triangolare.
							// Nel caso quadrilatero l'apparente diagonale è comunque vera.

							int nt = od.Faces[i].Vertices.Length - 2;
							// Fan triangulation around vertex 0: a pentagon (5 vertices) gives nt
							// = 3 triangles and 9 vertices, (0,1,2), (0,2,3), (0,3,4).
							m_tm.Add(new TriMesh(new XnaBase.VertexPositionNormalColorTexture[3 * nt], null));

							for (int j = 0; j < nt; ++j)
							{
								m_tm[m_tm.Count - 1].Vertici[3 * j] = TrovaVertice(od, od.Faces[i].Vertices[0]);
								m_tm[m_tm.Count - 1].Vertici[3 * j + 1] = TrovaVertice(od, od.Faces[i].Vertices[j + 1]);
								m_tm[m_tm.Count - 1].Vertici[3 * j + 2] = TrovaVertice(od, od.Faces[i].Vertices[j + 2]);
							}
						}
						else
						{
							// Degenerate faces with 0 to 2 vertices are skipped before any colour,
							// material or bounds work.
							continue;
						}

						for (int j = 0; j < m_tm[m_tm.Count - 1].NumVert; ++j)
						{
							// OBJ non ha informazioni sulla trasparenza.
							// Utilizziamo il colore del vertice per passare l'informazione.

							m_tm[m_tm.Count - 1].Vertici[j].Color = Color.White;
						}

						m_tm[m_tm.Count - 1].Materiale = pm;

						if (!string.IsNullOrEmpty(od.Faces[i].MaterialName))
						{
							ObjMaterial om = od.FindMaterial(od.Faces[i].MaterialName);

							if (!ReferenceEquals(om, null))
							{
								m_tm[m_tm.Count - 1].Materiale = ConvertiMateriale(om);

								// A single material with D below 1 marks the whole model as not
								// opaque.
								if (om.D < 1.0f)
								{
									m_opa = false;
								}

								for (int j = 0; j < m_tm[m_tm.Count - 1].NumVert; ++j)
								{
									// Se il file contiene il materiale utilizziamo i
									// suoi dati come colore del vertice.

									m_tm[m_tm.Count - 1].Vertici[j].Color = new Color(om.Kd.R * om.D, om.Kd.G * om.D, om.Kd.B * om.D, om.D);
								}
							}
						}

						bool VcdC = false;

						for (int j = 0; j < m_tm[m_tm.Count - 1].NumVert; ++j)
						{
							vl.Add(m_tm[m_tm.Count - 1].Vertici[j].Position);

							// Normals missing from the file are left at zero by TrovaVertice; a
							// squared length above 0.1 counts as a real normal, and one such
							// vertex is enough to keep the file's normals for the whole face.
							if (m_tm[m_tm.Count - 1].Vertici[j].Normal.LengthSquared() > 0.1f)
							{
								VcdC = true;
							}
						}

						if (!VcdC)
						{
							// Utilizziamo un algoritmo standard per calcolare le normali.

							XnaBase.CalcolaPerpendicolari(m_tm[m_tm.Count - 1].Vertici);
						}
					}

					// The bounding sphere is built from the pre-merge positions of all kept faces;
					// with no faces the list is empty.
					m_bs = XnaBase.CalcolaSferaCircoscrittaBubble(vl, true);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Merges all meshes with the same material name into one, so drawing sets up one effect
		/// per material instead of per face. The merged mesh keeps the material object of the first
		/// mesh found with that name.
		/// </summary>
		private void AccorpaDati()
		{
			try
			{
				SortedSet<string> ssm = new SortedSet<string>();

				for (int i = 0; i < m_tm.Count; ++i)
				{
					if (!ssm.Contains(m_tm[i].Materiale.Nome))
					{
						ssm.Add(m_tm[i].Materiale.Nome);
					}
				}

				List<TriMesh> acc = new List<TriMesh>(ssm.Count);

				foreach(string item in ssm)
				{
					List<TriMesh> ret = m_tm.FindAll((TriMesh tm) => { return (tm.Materiale.Nome == item); });

					if (ret.Count > 0)
					{
						List<XnaBase.VertexPositionNormalColorTexture> vl = new List<XnaBase.VertexPositionNormalColorTexture>();

						for (int j = 0; j < ret.Count; ++j)
						{
							vl.AddRange(ret[j].Vertici);
						}

						acc.Add(new TriMesh(vl.ToArray(), ret[0].Materiale));
					}
				}

				// Assigned only after the whole merge succeeds; on an exception the unmerged
				// per-face meshes remain.
				m_tm = acc;
			}
			catch (Exception)
			{
			}
		}

		private void CaricaTexture(GraphicsDevice dev)
		{
			try
			{
				// Texture names are resolved relative to the OBJ file's folder, or used as given
				// when the file name has no folder part.
				string dd = Path.GetDirectoryName(m_nf);

				for(int i = 0; i < m_tm.Count; ++i)
				{
					if (!string.IsNullOrEmpty(m_tm[i].Materiale.Texture))
					{
						string nt;

						if (string.IsNullOrEmpty(dd))
						{
							nt = m_tm[i].Materiale.Texture;
						}
						else
						{
							nt = Path.Combine(dd, m_tm[i].Materiale.Texture);
						}

						// Textures are keyed by the name written in the material, not by the
						// resolved path, so each name is loaded only once.
						if (!m_tx.ContainsKey(m_tm[i].Materiale.Texture))
						{
							// A texture that fails to open is skipped, and its meshes draw
							// untextured; the later textures still load.
							try
							{
								using (FileStream fs = new FileStream(nt, FileMode.Open, FileAccess.Read))
								{
									Texture2D tx = Texture2D.FromStream(dev, fs);

									m_tx.Add(m_tm[i].Materiale.Texture, tx);
								}
							}
							catch (Exception)
							{
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Builds one vertex from OBJ indices; a negative index, or an index that throws, leaves
		/// that attribute at zero rather than failing the face.
		/// </summary>
		private XnaBase.VertexPositionNormalColorTexture TrovaVertice(ObjData odr, OBJVertexTextureNormalRef ov)
		{
			XnaBase.VertexPositionNormalColorTexture vpntc = new XnaBase.VertexPositionNormalColorTexture();

			try
			{
				if (ov.VertexIndex >= 0)
				{
					ObjGeometricVertex ogv = odr.GeometricVertices[ov.VertexIndex];
					// Position and normal pass through the RH conversions; texture coordinates are
					// copied unchanged.
					vpntc.Position = XnaBase.RHPunto(new G3dPunto(ogv.X, ogv.Y, ogv.Z));
				}
				else
				{
					vpntc.Position = Vector3.Zero;
				}

				if (ov.NormalIndex >= 0)
				{
					ObjNormalVertex onv = odr.NormalVertices[ov.NormalIndex];
					vpntc.Normal = XnaBase.RHVettore(new G3dVettore(onv.I, onv.J, onv.K));
				}
				else
				{
					vpntc.Normal = Vector3.Zero;
				}

				if (ov.TextureIndex >= 0)
				{
					ObjTextureVertex otv = odr.TextureVertices[ov.TextureIndex];
					vpntc.TextureCoordinate = new Vector2(otv.U, otv.V);
				}
				else
				{
					vpntc.TextureCoordinate = Vector2.Zero;
				}
			}
			catch (Exception)
			{
			}

			return vpntc;
		}

		private PropMat ConvertiMateriale(ObjMaterial om)
		{
			PropMat pm = new PropMat();

			pm.Nome = om.Name;
			pm.Alpha = om.D;
			pm.Diffuso = new Vector3(om.Kd.R, om.Kd.G, om.Kd.B);
			pm.Speculare = new Vector3(om.Ks.R, om.Ks.G, om.Ks.B);
			pm.PotenzaSpeculare = om.Ns;
			pm.Emissivo = Vector3.Zero;
			pm.Texture = om.MapKd.Filename;

			return pm;
		}

		/// <summary>
		/// Inizializza le risorse grafiche di un modello derivato.
		/// </summary>
		/// <param name="dev">Riferimento al GraphicsDevice di risorse condivise.</param>
		/// <param name="opzd">Apparenza preferita.</param>
		protected override void ModInizializza(GraphicsDevice dev, XnaBase.OpzDisegno opzd)
		{
		}

		/// <summary>
		/// Crea le risorse grafiche di un modello derivato.
		/// </summary>
		/// <param name="dev">Riferimento al GraphicsDevice di risorse condivise.</param>
		/// <param name="opzd">Apparenza preferita.</param>
		protected override void ModCreaRisorse(GraphicsDevice dev, XnaBase.OpzDisegno opzd)
		{
			// Order matters: merging needs the meshes from the file, and texture loading walks the
			// merged meshes' materials.
			CaricaFile();
			AccorpaDati();
			CaricaTexture(dev);
		}

		/// <summary>
		/// Distrugge le risorse grafiche di un modello derivato.
		/// </summary>
		protected override void ModDistruggiRisorse()
		{
			// Textures are disposed here because this class owns them; the meshes are only
			// dropped.
			m_tm.Clear();

			foreach(KeyValuePair<string, Texture2D> item in m_tx)
			{
				item.Value.Dispose();
			}

			m_tx.Clear();
			m_bs = new BoundingSphere(Vector3.Zero, 0.0f);
			m_opa = true;
		}

		/// <summary>
		/// Disegna un modello derivato in 2D.
		/// </summary>
		/// <param name="sb">Riferimento al SpriteBatch già impostato.</param>
		/// <param name="eff">Riferimento agli effetti grafici.</param>
		/// <param name="ris">Riferimento alle risorse grafiche condivise.</param>
		/// <param name="opzd">Apparenza desiderata.</param>
		protected override void ModDisegna2D(SpriteBatch sb, XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd)
		{
		}

		/// <summary>
		/// Disegna un modello derivato in 3D.
		/// </summary>
		/// <param name="eff">Riferimento agli effetti grafici.</param>
		/// <param name="ris">Riferimento alle risorse grafiche condivise.</param>
		/// <param name="mal">Malus di visibilità preferita in [0; 1].</param>
		/// <param name="opzd">Apparenza desiderata.</param>
		protected override void ModDisegna3D(XnaEffetti eff, XnaRisorse ris, float mal, XnaBase.OpzDisegno opzd)
		{
			if (!(m_tm.Count > 0))
			{
				return;
			}

			// The visibility malus is clamped to [0, 1] before use as an alpha factor.
			mal = Math.Max(0.0f, mal);
			mal = Math.Min(1.0f, mal);

			for (int i = 0; i < m_tm.Count; ++i)
			{
				int numtri = m_tm[i].NumTri;

				if (numtri > 0)
				{
					Effect es = null;
					Texture2D tx = null;

					if (!string.IsNullOrEmpty(m_tm[i].Materiale.Texture))
					{
						m_tx.TryGetValue(m_tm[i].Materiale.Texture, out tx);
					}

					if (ReferenceEquals(tx, null))
					{
						// Blending is enabled when either the material or the malus is below 1;
						// for coloured meshes only the malus is passed, since the material alpha
						// is already baked into the vertex colours.
						if (m_tm[i].Materiale.Alpha < 1.0f || mal < 1.0f)
						{
							float alf = mal;
							es = eff.EffVertexColor(true, true, CullMode.None, alf, m_tm[i].Materiale.Diffuso, m_tm[i].Materiale.Speculare, m_tm[i].Materiale.PotenzaSpeculare, Vector3.Zero);
						}
						else
						{
							es = eff.EffVertexColor(false, true, CullMode.None, 1.0f, m_tm[i].Materiale.Diffuso, m_tm[i].Materiale.Speculare, m_tm[i].Materiale.PotenzaSpeculare, Vector3.Zero);
						}
					}
					else
					{
						if (m_tm[i].Materiale.Alpha < 1.0f || mal < 1.0f)
						{
							// Textured meshes carry no baked alpha, so material alpha and malus
							// are multiplied, e.g. 0.5 × 0.8 = 0.4.
							float alf = mal * m_tm[i].Materiale.Alpha;
							// Mirror addressing is the default when no mode was given at
							// construction.
							es = eff.EffVertexTexture(true, false, CullMode.None, tx, alf, m_tam != null ? m_tam.Value : TextureAddressMode.Mirror);
						}
						else
						{
							es = eff.EffVertexTexture(false, false, CullMode.None, tx, 1.0f, m_tam != null ? m_tam.Value : TextureAddressMode.Mirror);
						}
					}

					foreach (EffectPass ep in es.CurrentTechnique.Passes)
					{
						ep.Apply();
						eff.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, m_tm[i].Vertici, 0, numtri, XnaBase.VertexPositionNormalColorTexture.VertexDeclaration);
					}

					// The effect state is reset after each mesh, so the next mesh always starts
					// from a clean setup.
					eff.EffReset();
				}
			}
		}

		/// <summary>
		/// Controlla se un raggio interseca il modello complesso.
		/// </summary>
		/// <param name="r">Raggio da verificare.</param>
		/// <param name="m">Trasformazione mondo da applicare ai triangoli.</param>
		/// <param name="pi">Punto di intersezione nelle coordinate mondo del triangolo, oppure Vector3.Zero.</param>
		/// <returns>True se il raggio interseca il modello, false in caso contrario.</returns>
		protected override bool ModIntersecaRaggio(Ray r, Matrix m, out Vector3 pi)
		{
			bool ok = false;
			float nd = 0.0f;
			pi = Vector3.Zero;

			for (int i = 0; i < m_tm.Count; ++i)
			{
				// Steps three vertices at a time; this relies on every mesh holding a whole number
				// of triangles, which the loader ensures.
				for (int j = 0; j < m_tm[i].NumVert; j += 3)
				{
					Vector3 v0 = Vector3.Transform(m_tm[i].Vertici[j].Position, m);
					Vector3 v1 = Vector3.Transform(m_tm[i].Vertici[j + 1].Position, m);
					Vector3 v2 = Vector3.Transform(m_tm[i].Vertici[j + 2].Position, m);

					float? d = XnaBase.IntersecaRaggioTriangolo(r, v0, v1, v2);

					if (d != null)
					{
						if (ok)
						{
							// Keeps only the nearest hit along the ray; an equal distance does not
							// replace the earlier hit.
							if (!(d < nd))
							{
								continue;
							}
						}

						pi = r.Position + r.Direction * d.Value;
						nd = d.Value;
						ok = true;
					}
				}
			}

			return ok;
		}

		/// <summary>
		/// Controlla se un modello derivato è completamente opaco.
		/// </summary>
		/// <returns>True se opaco.</returns>
		protected override bool ModOpaco()
		{
			return m_opa;
		}

		/// <summary>
		/// Calcola la sfera circoscritta ad un modello derivato.
		/// </summary>
		/// <returns>Sfera circoscritta al modello derivato nelle coordinate mondo.</returns>
		protected override BoundingSphere ModSferaCircoscritta()
		{
			return m_bs;
		}

		/// <summary>
		/// Copia tutti i dati.
		/// </summary>
		/// <returns>Copia delle informazioni di un modello derivato.</returns>
		public override XnaModello Clone()
		{
			// The copy keeps the file name, mode and bounds but no meshes or textures; these are
			// built again when its resources are created.
			return new XnaModFileObj(this);
		}

		/// <summary>
		/// Controlla l'uguaglianza di due modelli derivati.
		/// </summary>
		/// <param name="obj">Oggetto da confrontare.</param>
		/// <returns>True se gli oggetti sono uguali.</returns>
		public override bool Equals(object obj)
		{
			if (ReferenceEquals(obj, null))
			{
				return false;
			}

			if (!(obj is XnaModFileObj))
			{
				return false;
			}

			XnaModFileObj modfo = obj as XnaModFileObj;

			// Equality looks at the file name and addressing mode, not at loaded geometry.
			if (m_nf != modfo.m_nf)
			{
				return false;
			}

			if (m_tam != modfo.m_tam)
			{
				return false;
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

		// Utilizzo interno:

		/// <summary>
		/// Proprietà fisiche di un materiale.
		/// </summary>
		internal sealed class PropMat
		{
			private string m_n;
			private float m_mal;
			private Vector3 m_mdc;
			private Vector3 m_msc;
			private float m_msp;
			private Vector3 m_mec;
			private string m_tex;

			internal PropMat()
			{
				m_n = string.Empty;
				m_mal = 1.0f;
				m_mdc = new Vector3(1.0f, 1.0f, 1.0f);
				m_msc = new Vector3(1.0f, 1.0f, 1.0f);
				// Defaults: opaque, white diffuse and specular, specular power 16, no emission, no
				// texture.
				m_msp = 16.0f;
				m_mec = Vector3.Zero;
				m_tex = string.Empty;
			}

			internal PropMat(PropMat e)
			{
				m_n = e.m_n;
				m_mal = e.m_mal;
				m_mdc = e.m_mdc;
				m_msc = e.m_msc;
				m_msp = e.m_msp;
				m_mec = e.m_mec;
				m_tex = e.m_tex;
			}

			/// <summary>
			/// Nome del materiale.
			/// </summary>
			internal string Nome
			{
				get { return m_n; }
				set { m_n = value; }
			}

			/// <summary>
			/// Fattore di trasparenza usato nel calcolo dell'alpha
			/// delle vertex color o vertex texture.
			/// </summary>
			internal float Alpha
			{
				get { return m_mal; }
				set { m_mal = value; }
			}

			/// <summary>
			/// Fattore di luce diffusa.
			/// </summary>
			internal Vector3 Diffuso
			{
				get { return m_mdc; }
				set { m_mdc = value; }
			}

			/// <summary>
			/// Fattore di luce speculare.
			/// </summary>
			internal Vector3 Speculare
			{
				get { return m_msc; }
				set { m_msc = value; }
			}

			/// <summary>
			/// Potenza del fattore di luce speculare.
			/// </summary>
			internal float PotenzaSpeculare
			{
				get { return m_msp; }
				set { m_msp = value; }
			}

			/// <summary>
			/// Fattore di luce emissiva.
			/// </summary>
			internal Vector3 Emissivo
			{
				get { return m_mec; }
				set { m_mec = value; }
			}

			/// <summary>
			/// Nome della texture associata al materiale.
			/// </summary>
			internal string Texture
			{
				get { return m_tex; }
				set { m_tex = value; }
			}
		}

		/// <summary>
		/// Triangle Mesh associata a vertici VPNCT ed informazioni
		/// come caratteristiche generali del materiale faccia.
		/// </summary>
		internal sealed class TriMesh
		{
			private XnaBase.VertexPositionNormalColorTexture[] m_v;
			private PropMat m_m;

			internal TriMesh(): this(null, null)
			{
			}

			internal TriMesh(XnaBase.VertexPositionNormalColorTexture[] v, PropMat m)
			{
				m_v = v;
				m_m = m;
			}

			internal TriMesh(TriMesh e)
			{
				// Shares the vertex array and material with the source instead of copying them.
				m_v = e.m_v;
				m_m = e.m_m;
			}

			/// <summary>
			/// Riferimento ai vertici efficienti delle facce.
			/// </summary>
			internal XnaBase.VertexPositionNormalColorTexture[] Vertici
			{
				get { return m_v; }
				set { m_v = value; }
			}

			/// <summary>
			/// Numero di vertici associati alla mesh.
			/// </summary>
			internal int NumVert
			{
				get { return m_v.Length; }
			}

			/// <summary>
			/// Numero di triangoli associati alla mesh.
			/// </summary>
			internal int NumTri
			{
				// Integer division drops any leftover vertices that do not form a full triangle.
				get { return m_v.Length / 3; }
			}

			/// <summary>
			/// Proprietà materiale associate alla mesh.
			/// </summary>
			internal PropMat Materiale
			{
				get { return m_m; }
				set { m_m = value; }
			}
		}
	}
}
