/*
 * Holds an in-memory mesh model: line and face elements that reference vertices by index, the
 * group and render state stamped onto each element, material colours and texture maps, and
 * ObjData, which keeps the vertex, element and material lists. Each class except ObjHelper has a
 * copy constructor that builds new nested objects and arrays, so a copy shares no mutable child
 * object with its source. ObjData.FromFile opens a file and passes it to ObjDataReader along with
 * the file's directory and ObjHelper's reader factory. ObjHelper turns slash-separated index
 * tokens into reference objects.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace MideVan
	{
	[Serializable]
	public sealed class ObjLine : ObjPolyElement
		{
		/// <summary>
		/// One reference per polyline vertex, each built from a position index and an optional
		/// texture index; null after the default constructor.
		/// </summary>
		public OBJVertexTextureRef[] Vertices { get; set; }

		public ObjLine()
			{
			Vertices = null;
			}

		public ObjLine(ObjLine e)
			: base(e)
			{
			// Each reference is rebuilt with its own copy constructor, so editing the copy's array
			// or its entries leaves the source untouched; a null array stays null.
			if (!ReferenceEquals(e.Vertices, null))
				{
				Vertices = new OBJVertexTextureRef[e.Vertices.Length];
				for (int i = 0; i < e.Vertices.Length; ++i)
					Vertices[i] = new OBJVertexTextureRef(e.Vertices[i]);
				}
			else
				Vertices = null;
			}

		/// <summary>
		/// Lets code that only holds an ObjPolyElement tell lines from faces without a type test.
		/// </summary>
		internal sealed override OBJPolyElementType ElementType
			{
			get
				{
				return OBJPolyElementType.Line;
				}
			}
		}

	[Serializable]
	public sealed class ObjFace : ObjPolyElement
		{
		/// <summary>
		/// Like ObjLine.Vertices, but each reference can also carry a normal index.
		/// </summary>
		public OBJVertexTextureNormalRef[] Vertices { get; set; }

		public ObjFace()
			{
			Vertices = null;
			}

		public ObjFace(ObjFace e)
			: base(e)
			{
			if (!ReferenceEquals(e.Vertices, null))
				{
				Vertices = new OBJVertexTextureNormalRef[e.Vertices.Length];
				for (int i = 0; i < e.Vertices.Length; ++i)
					Vertices[i] = new OBJVertexTextureNormalRef(e.Vertices[i]);
				}
			else
				Vertices = null;
			}

		internal sealed override OBJPolyElementType ElementType
			{
			get
				{
				return OBJPolyElementType.Face;
				}
			}
		}

	[Serializable]
	internal sealed class ObjGroupState
		{
		internal string[] GroupNames { get; set; }

		internal ushort SmoothingGroupNumber { get; set; }

		internal string ObjectName { get; set; }

		internal ObjGroupState()
			{
			// A fresh state starts in a single group named "default", smoothing group 0 and an
			// empty object name.
			GroupNames = new string[] { "default" };
			SmoothingGroupNumber = 0;
			ObjectName = String.Empty;
			}

		/// <summary>
		/// The array is copied into a new one, so changing entries of the copy does not alter the
		/// source; a null array stays null.
		/// </summary>
		internal ObjGroupState(ObjGroupState e)
			{
			if (!ReferenceEquals(e.GroupNames, null))
				{
				GroupNames = new string[e.GroupNames.Length];
				for (int i = 0; i < e.GroupNames.Length; ++i)
					GroupNames[i] = e.GroupNames[i];
				}
			else
				GroupNames = null;
			SmoothingGroupNumber = e.SmoothingGroupNumber;
			ObjectName = e.ObjectName;
			}

		/// <summary>
		/// The GroupNames array is assigned by reference, so every element stamped from the same
		/// state shares one array until the state's array is replaced.
		/// </summary>
		internal void ApplyTo(ObjElement e)
			{
			e.GroupNames = GroupNames;
			e.SmoothingGroupNumber = SmoothingGroupNumber;
			e.ObjectName = ObjectName;
			}

		/// <summary>
		/// Poly elements get exactly the same group fields as plain elements; this overload only
		/// forwards.
		/// </summary>
		internal void ApplyTo(ObjPolyElement e)
			{
			ApplyTo((ObjElement)e);
			}
		}

	[Serializable]
	internal sealed class ObjDisplayRenderState
		{
		public ushort LodLevel { get; set; }

		public String TextureMapName { get; set; }

		public String MaterialName { get; set; }

		public Boolean BevelInterpolation { get; set; }

		public Boolean ColorInterpolation { get; set; }

		public Boolean DissolveInterpolation { get; set; }

		internal ObjDisplayRenderState()
			{
			LodLevel = 0;
			TextureMapName = String.Empty;
			MaterialName = String.Empty;
			BevelInterpolation = false;
			ColorInterpolation = false;
			DissolveInterpolation = false;
			}

		internal ObjDisplayRenderState(ObjDisplayRenderState e)
			{
			LodLevel = e.LodLevel;
			TextureMapName = e.TextureMapName;
			MaterialName = e.MaterialName;
			BevelInterpolation = e.BevelInterpolation;
			ColorInterpolation = e.ColorInterpolation;
			DissolveInterpolation = e.DissolveInterpolation;
			}

		/// <summary>
		/// Plain elements receive only the LOD level, texture map name and material name; the three
		/// interpolation flags are applied by the ObjPolyElement overload below.
		/// </summary>
		internal void ApplyTo(ObjElement e)
			{
			e.LodLevel = LodLevel;
			e.TextureMapName = TextureMapName;
			e.MaterialName = MaterialName;
			}

		/// <summary>
		/// Writes the shared fields first through the base overload, then adds the three
		/// interpolation flags.
		/// </summary>
		internal void ApplyTo(ObjPolyElement e)
			{
			ApplyTo((ObjElement)e);
			e.BevelInterpolation = BevelInterpolation;
			e.ColorInterpolation = ColorInterpolation;
			e.DissolveInterpolation = DissolveInterpolation;
			}
		}

	[Serializable]
	public sealed class ObjMaterialColor
		{
		public Single R { get; set; }
		public Single G { get; set; }
		public Single B { get; set; }

		public ObjMaterialColor()
			: this(0f, 0f, 0f)
			{
			}

		public ObjMaterialColor(Single r, Single g, Single b)
			{
			R = r;
			G = g;
			B = b;
			}

		public ObjMaterialColor(ObjMaterialColor e)
			{
			R = e.R;
			G = e.G;
			B = e.B;
			}
		}

	[Serializable]
	public sealed class ObjMaterialUVW
		{
		public Single U { get; set; }
		public Single V { get; set; }
		public Single W { get; set; }

		public ObjMaterialUVW()
			: this(0f, 0f, 0f)
			{
			}

		public ObjMaterialUVW(Single u, Single v, Single w)
			{
			U = u;
			V = v;
			W = w;
			}

		public ObjMaterialUVW(ObjMaterialUVW e)
			{
			U = e.U;
			V = e.V;
			W = e.W;
			}
		}

	[Serializable]
	public sealed class ObjMaterialTexture
		{
		public String Filename { get; set; }
		public Boolean BlendU { get; set; }
		public Boolean BlendV { get; set; }
		public Boolean Clamp { get; set; }
		public ObjMaterialUVW Offset { get; set; }
		public ObjMaterialUVW Scale { get; set; }
		public ObjMaterialUVW Turbulence { get; set; }

		/// <summary>
		/// Defaults: blending on in both directions, clamping off, zero offset and turbulence, and
		/// a scale of 1 on every axis.
		/// </summary>
		public ObjMaterialTexture()
			{
			Filename = String.Empty;
			BlendU = true;
			BlendV = true;
			Clamp = false;
			Offset = new ObjMaterialUVW(0f, 0f, 0f);
			Scale = new ObjMaterialUVW(1f, 1f, 1f);
			Turbulence = new ObjMaterialUVW(0f, 0f, 0f);
			}

		public ObjMaterialTexture(ObjMaterialTexture e)
			{
			Filename = e.Filename;
			BlendU = e.BlendU;
			BlendV = e.BlendV;
			Clamp = e.Clamp;
			// The source's Offset, Scale and Turbulence must not be null, because each is read
			// through the ObjMaterialUVW copy constructor.
			Offset = new ObjMaterialUVW(e.Offset);
			Scale = new ObjMaterialUVW(e.Scale);
			Turbulence = new ObjMaterialUVW(e.Turbulence);
			}
		}

	[Serializable]
	public sealed class ObjMaterial
		{
		public String Name { get; set; }
		public ObjMaterialColor Ka { get; set; }
		public ObjMaterialColor Kd { get; set; }
		public ObjMaterialColor Ks { get; set; }
		public UInt16 Illumination { get; set; }
		public Single D { get; set; }
		public Single Ns { get; set; }
		public Single Ni { get; set; }
		public ObjMaterialTexture MapKa { get; set; }
		public ObjMaterialTexture MapKd { get; set; }
		public ObjMaterialTexture MapKs { get; set; }
		public ObjMaterialTexture MapNs { get; set; }
		public ObjMaterialTexture MapD { get; set; }

		/// <summary>
		/// Colours start at 0,0,0, Illumination at 0, D and Ni at 1 and Ns at 16; every texture
		/// slot gets its own default ObjMaterialTexture rather than null.
		/// </summary>
		public ObjMaterial()
			{
			Name = String.Empty;
			Ka = new ObjMaterialColor();
			Kd = new ObjMaterialColor();
			Ks = new ObjMaterialColor();
			Illumination = 0;
			D = 1f;
			Ns = 16f;
			Ni = 1f;
			MapKa = new ObjMaterialTexture();
			MapKd = new ObjMaterialTexture();
			MapKs = new ObjMaterialTexture();
			MapNs = new ObjMaterialTexture();
			MapD = new ObjMaterialTexture();
			}

		/// <summary>
		/// Each colour and texture is rebuilt, so the copy's nested objects are independent of the
		/// source; as with the texture copy, none of them may be null in the source.
		/// </summary>
		public ObjMaterial(ObjMaterial e)
			{
			Name = e.Name;
			Ka = new ObjMaterialColor(e.Ka);
			Kd = new ObjMaterialColor(e.Kd);
			Ks = new ObjMaterialColor(e.Ks);
			Illumination = e.Illumination;
			D = e.D;
			Ns = e.Ns;
			Ni = e.Ni;
			MapKa = new ObjMaterialTexture(e.MapKa);
			MapKd = new ObjMaterialTexture(e.MapKd);
			MapKs = new ObjMaterialTexture(e.MapKs);
			MapNs = new ObjMaterialTexture(e.MapNs);
			MapD = new ObjMaterialTexture(e.MapD);
			}
		}

	[Serializable]
	public sealed class ObjData
		{
		private List<ObjGeometricVertex> m_v_v; // Vert: List of Geometric Vertices, with (x,y,z[,w]) coordinates, w is optional and defaults to 1.0.
		private List<ObjPointVertex> m_v_vp; // PVert: Parameter Space Vertices, with (u, [v, [w]]) coordinates. Points: List of points
		private List<ObjNormalVertex> m_v_vn; // Norm: List of Vertex Normals in (x,y,z) form; normals might not be unit vectors.
		private List<ObjTextureVertex> m_v_vt; // UVWs: List of Texture Coordinates, in (u, [,v ,[w]]) coordinates, these will vary between 0 and 1, v, w being optional and default to 0.
		private List<ObjPoint> m_e_p; // Point: Points:
		private List<ObjLine> m_e_l; // Line: Lines:
		private List<ObjFace> m_e_f; // Face: Polygonal face element: Polygons:
		private List<ObjMaterial> m_mt; // Mtl: List of materials

		/// <summary>
		/// Every exception is swallowed. If opening the file fails, reader stays null and the
		/// method returns null. If Read throws after the reader was built, the method still returns
		/// reader.Data, which holds whatever was read before the failure.
		/// </summary>
		public static ObjData FromFile(string filename)
			{
			string dirname = Path.GetDirectoryName(filename);
			StreamReader sr = null;
			ObjDataReader reader = null;
			try
				{
				sr = new StreamReader(filename);
				reader = new ObjDataReader(sr, dirname, ObjHelper.StreamReaderFactory);
				reader.Read();
				// Closed here on success; the catch block closes it on failure.
				sr.Close();
				}
			catch (Exception)
				{
				// do nothing, unless there's an instance of stream reader
				if (!ReferenceEquals(sr, null))
					sr.Close();
				}
			if (!ReferenceEquals(reader, null))
				return reader.Data;
			return null;
			}

		public ObjData()
			{
			m_v_v = new List<ObjGeometricVertex>(); // Vert: List of Geometric Vertices, with (x,y,z[,w]) coordinates, w is optional and defaults to 1.0.
			m_v_vp = new List<ObjPointVertex>(); // PVert: Parameter Space Vertices, with (u, [v, [w]]) coordinates. Points: List of points
			m_v_vn = new List<ObjNormalVertex>(); // Norm: List of Vertex Normals in (x,y,z) form; normals might not be unit vectors.
			m_v_vt = new List<ObjTextureVertex>(); // UVWs: List of Texture Coordinates, in (u, [,v ,[w]]) coordinates, these will vary between 0 and 1, v, w being optional and default to 0.
			m_e_p = new List<ObjPoint>(); // Point: Points:
			m_e_l = new List<ObjLine>(); // Line: Lines:
			m_e_f = new List<ObjFace>(); // Face: Polygonal face element: Polygons:
			m_mt = new List<ObjMaterial>(); // Mtl: List of materials
			}

		/// <summary>
		/// Each list is presized to the source count and filled with element-wise copies, so the
		/// new ObjData shares no vertex, element or material object with the source.
		/// </summary>
		public ObjData(ObjData e)
			{
			// ObjGeometricVertex class
			m_v_v = new List<ObjGeometricVertex>(e.m_v_v.Count);
			for (int i = 0; i < e.m_v_v.Count; ++i)
				m_v_v.Add(new ObjGeometricVertex(e.m_v_v[i]));
			// ObjPointVertex class
			m_v_vp = new List<ObjPointVertex>(e.m_v_vp.Count);
			for (int i = 0; i < e.m_v_vp.Count; ++i)
				m_v_vp.Add(new ObjPointVertex(e.m_v_vp[i]));
			// ObjNormalVertex class
			m_v_vn = new List<ObjNormalVertex>(e.m_v_vn.Count);
			for (int i = 0; i < e.m_v_vn.Count; ++i)
				m_v_vn.Add(new ObjNormalVertex(e.m_v_vn[i]));
			// ObjTextureVertex class
			m_v_vt = new List<ObjTextureVertex>(e.m_v_vt.Count);
			for (int i = 0; i < e.m_v_vt.Count; ++i)
				m_v_vt.Add(new ObjTextureVertex(e.m_v_vt[i]));
			// ObjPoint class
			m_e_p = new List<ObjPoint>(e.m_e_p.Count);
			for (int i = 0; i < e.m_e_p.Count; ++i)
				m_e_p.Add(new ObjPoint(e.m_e_p[i]));
			// ObjLine class
			m_e_l = new List<ObjLine>(e.m_e_l.Count);
			for (int i = 0; i < e.m_e_l.Count; ++i)
				m_e_l.Add(new ObjLine(e.m_e_l[i]));
			// ObjFace class
			m_e_f = new List<ObjFace>(e.m_e_f.Count);
			for (int i = 0; i < e.m_e_f.Count; ++i)
				m_e_f.Add(new ObjFace(e.m_e_f[i]));
			// ObjMaterial class
			m_mt = new List<ObjMaterial>(e.m_mt.Count);
			for (int i = 0; i < e.m_mt.Count; ++i)
				m_mt.Add(new ObjMaterial(e.m_mt[i]));
			}

		/// <summary>
		/// This and the properties below return the live lists, not copies; callers add to them
		/// directly, and after Clear an earlier reference still points at the old list.
		/// </summary>
		public IList<ObjGeometricVertex> GeometricVertices
			{
			get
				{
				return m_v_v;
				}
			}

		public IList<ObjPointVertex> PointVertices
			{
			get
				{
				return m_v_vp;
				}
			}

		public IList<ObjNormalVertex> NormalVertices
			{
			get
				{
				return m_v_vn;
				}
			}

		public IList<ObjTextureVertex> TextureVertices
			{
			get
				{
				return m_v_vt;
				}
			}

		public IList<ObjPoint> Points
			{
			get
				{
				return m_e_p;
				}
			}

		public IList<ObjLine> Lines
			{
			get
				{
				return m_e_l;
				}
			}

		public IList<ObjFace> Faces
			{
			get
				{
				return m_e_f;
				}
			}

		public IList<ObjMaterial> Materials
			{
			get
				{
				return m_mt;
				}
			}

		public ObjMaterial FindMaterial(string name)
			{
			// Returns the first material whose name matches exactly, with case-sensitive ordinal
			// comparison, or null when none does.
			return m_mt.Find(m => m.Name == name);
			}

		/// <summary>
		/// New lists are assigned rather than the old ones being cleared, so IList references
		/// obtained earlier keep their previous contents.
		/// </summary>
		public void Clear()
			{
			m_v_v = new List<ObjGeometricVertex>();
			m_v_vp = new List<ObjPointVertex>();
			m_v_vn = new List<ObjNormalVertex>();
			m_v_vt = new List<ObjTextureVertex>();
			m_e_p = new List<ObjPoint>();
			m_e_l = new List<ObjLine>();
			m_e_f = new List<ObjFace>();
			m_mt = new List<ObjMaterial>();
			}
		}

	public static class ObjHelper
		{
		/// <summary>
		/// Returns null instead of throwing when the file cannot be opened, so every caller must
		/// check for null.
		/// </summary>
		internal static readonly Func<string, StreamReader> StreamReaderFactory =
			(filename) =>
			{
			StreamReader reader = null;
			try
				{
				reader = new StreamReader(filename);
				}
			catch (Exception)
				{
				// do nothing
				if (!ReferenceEquals(reader, null))
					reader.Close();
				reader = null;
				}
			return reader;
			};

		/// <summary>
		/// Accepts "p" or "p/t". Without a slash the texture index is 0. nv and nvt are passed
		/// unchanged to the reference constructor. A non-numeric field makes Int32.Parse throw
		/// FormatException.
		/// </summary>
		internal static OBJVertexTextureRef ParseOBJVertexTextureRef(string s, uint nv, uint nvt)
			{
			OBJVertexTextureRef e = null;
			if (s.Contains("/"))
				{
				// RemoveEmptyEntries drops empty fields, so "3/" leaves one field and the method
				// returns null, while "3/5" gives position 3 and texture 5.
				string[] fields = s.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
				// Any count other than two, such as "3/5/7", yields null rather than a partial
				// reference.
				if (ReferenceEquals(fields, null) || fields.Length != 2)
					return null;
				int np = Int32.Parse(fields[0]);
				int nt = Int32.Parse(fields[1]);
				e = new OBJVertexTextureRef(np, nt, nv, nvt);
				}
			else
				{
				int np = Int32.Parse(s);
				e = new OBJVertexTextureRef(np, 0, nv, nvt);
				}
			return e;
			}

		/// <summary>
		/// Accepts "p", "p/t", "p/t/n" and "p//n"; missing texture and normal indices become 0. A
		/// token with another field count, such as "1/2/3/4", leaves e null and returns null.
		/// </summary>
		internal static OBJVertexTextureNormalRef ParseOBJVertexTextureNormalRef(string s, uint nv, uint nvt, uint nvn)
			{
			OBJVertexTextureNormalRef e = null;
			if (s.Contains("/"))
				{
				// None keeps empty fields, so "4//2" splits into "4", "" and "2" and still gives
				// three fields.
				string[] fields = s.Split(new char[] { '/' }, StringSplitOptions.None);
				if (ReferenceEquals(fields, null))
					return null;
				if (fields.Length == 2)
					{
					int np = Int32.Parse(fields[0]);
					int nt = Int32.Parse(fields[1]);
					e = new OBJVertexTextureNormalRef(np, nt, 0, nv, nvt, nvn);
					}
				else if (fields.Length == 3)
					{
					int np = Int32.Parse(fields[0]);
					int nt = 0;
					// An empty middle field, as in "4//2", leaves the texture index at 0 and gives
					// normal 2. An empty first or last field reaches Int32.Parse and throws.
					if (!String.IsNullOrWhiteSpace(fields[1]))
						nt = Int32.Parse(fields[1]);
					int nn = Int32.Parse(fields[2]);
					e = new OBJVertexTextureNormalRef(np, nt, nn, nv, nvt, nvn);
					}
				}
			else
				{
				int np = Int32.Parse(s);
				e = new OBJVertexTextureNormalRef(np, 0, 0, nv, nvt, nvn);
				}
			return e;
			}
		}
	}
