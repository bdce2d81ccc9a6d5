/*
 * Data classes for the records of a Wavefront OBJ model: vertex references inside faces, several
 * kinds of vertex, and elements with their grouping and rendering attributes. The reference
 * classes turn OBJ indices, which are 1-based or negative counts back from the end of a list, into
 * 0-based list positions. Each parameterless constructor sets the defaults. Each copy constructor
 * chains through its base classes, so a copy also carries the inherited fields such as LineIndex.
 * All of these classes are marked Serializable.
 */
using System;

namespace MideVan {
	/// <summary>
	/// Pairs a vertex number and a texture number as written, plus their resolved 0-based
	/// positions.
	/// </summary>
	[Serializable]
	public sealed class OBJVertexTextureRef {
		#region Proprietà automatiche
		public int Vertex { get; private set; }
		public int Texture { get; private set; }
		public int VertexIndex { get; private set; }
		public int TextureIndex { get; private set; }
		#endregion Proprietà automatiche
		#region Costruttori
		public OBJVertexTextureRef():this(0,0,0,0) { }
		/// <summary>
		/// nv and nvt are the counts of vertices and texture vertices to resolve against. A
		/// positive index n maps to n - 1, so 1 becomes 0, and zero, as in the parameterless
		/// constructor, yields -1. A negative index counts from the end: -1 with nv = 10 becomes 9,
		/// but -5 with nv = 2 gives -3. A sum outside Int32 range throws in Convert.ToInt32; the
		/// catch swallows it, so that index and any still uncomputed stay 0.
		/// </summary>
		public OBJVertexTextureRef(int v,int vt,uint nv,uint nvt) {
			try {
				Vertex = v;
				Texture = vt;
				if (v < 0) {
					VertexIndex = Convert.ToInt32(nv + v);
				} else {
					VertexIndex = v - 1;
				}
				if (vt < 0) {
					TextureIndex = Convert.ToInt32(nvt + vt);
				} else {
					TextureIndex = vt - 1;
				}
			} catch (Exception) {}
		}
		/// <summary>
		/// Copies all four values; e is dereferenced, so it must not be null.
		/// </summary>
		public OBJVertexTextureRef(OBJVertexTextureRef e) {
			Vertex = e.Vertex;
			Texture = e.Texture;
			VertexIndex = e.VertexIndex;
			TextureIndex = e.TextureIndex;
		}
		#endregion Costruttori
	}
	/// <summary>
	/// Same scheme as OBJVertexTextureRef with a normal reference added, resolved against nvn by
	/// the same rules.
	/// </summary>
	[Serializable]
	public sealed class OBJVertexTextureNormalRef {
		#region Proprietà automatiche
		public int Vertex { get; private set; }
		public int Texture { get; private set; }
		public int Normal { get; private set; }
		public int VertexIndex { get; private set; }
		public int TextureIndex { get; private set; }
		public int NormalIndex { get; private set; }
		#endregion Proprietà automatiche

		#region Costruttori
		public OBJVertexTextureNormalRef():this(0,0,0,0,0,0) { }
		public OBJVertexTextureNormalRef(int v,int vt,int vn,uint nv,uint nvt,uint nvn) {
			Vertex = v;
			Texture = vt;
			Normal = vn;
			// The raw numbers are stored before the try, so they survive even when a conversion
			// throws and the remaining indices stay 0.
			try {
				if (v < 0) {
					VertexIndex = Convert.ToInt32(nv + v);
				} else {
					VertexIndex = v - 1;
				}
				if (vt < 0) {
					TextureIndex = Convert.ToInt32(nvt + vt);
				} else {
					TextureIndex = vt - 1;
				}
				if (vn < 0) {
					NormalIndex = Convert.ToInt32(nvn + vn);
				} else {
					NormalIndex = vn - 1;
				}
			} catch (Exception) { }
		}
		public OBJVertexTextureNormalRef(OBJVertexTextureNormalRef e) {
			Vertex = e.Vertex;
			Texture = e.Texture;
			Normal = e.Normal;
			VertexIndex = e.VertexIndex;
			TextureIndex = e.TextureIndex;
			NormalIndex = e.NormalIndex;
		}
		#endregion Costruttori
	}
	#region Oggetto base
	/// <summary>
	/// Base for vertices and elements; LineIndex is 0 until set and is copied by every derived copy
	/// constructor.
	/// </summary>
	[Serializable]
	public class ObjDatabaseObject {
		#region Proprietà automatiche
		internal UInt32 LineIndex { get; set; }
		#endregion Proprietà automatiche
		#region Costruttori
		protected ObjDatabaseObject() {
			LineIndex = 0;
		}
		protected ObjDatabaseObject(ObjDatabaseObject e) {
			LineIndex = e.LineIndex;
		}
		#endregion Costruttori
	}
	#endregion Oggetto base
	#region Vertici
	#region Vertice base
	/// <summary>
	/// Each vertex kind reports itself through VertexType, so code holding an ObjVertex can tell
	/// the subclass without type tests; ReferenceNumber starts at 0.
	/// </summary>
	[Serializable]
	public abstract class ObjVertex:ObjDatabaseObject {
		#region Proprietà di esemplare
		internal abstract OBJVertexType VertexType { get; }
		#endregion Proprietà di esemplare
		#region Proprietà automatiche
		internal UInt32 ReferenceNumber { get; set; }
		#endregion Proprietà automatiche
		#region Costruttori
		protected ObjVertex():base() {
			ReferenceNumber = 0;
		}
		protected ObjVertex(ObjVertex e):base(e) {
			ReferenceNumber = e.ReferenceNumber;
		}
		#endregion Costruttori
	}
	#endregion Vertice base
	#region Vertice geometrico
	[Serializable]
	public sealed class ObjGeometricVertex:ObjVertex {
		#region Proprietà automatiche
		public float X { get; set; }
		public float Y { get; set; }
		public float Z { get; set; }
		public float W { get; set; }
		#endregion Proprietà automatiche
		#region Costruttori
		/// <summary>
		/// W defaults to 1, so a vertex given only X, Y and Z keeps unit weight.
		/// </summary>
		public ObjGeometricVertex():base() {
			X = 0.0f;
			Y = 0.0f;
			Z = 0.0f;
			W = 1.0f;
		}
		public ObjGeometricVertex(ObjGeometricVertex e):base(e) {
			X = e.X;
			Y = e.Y;
			Z = e.Z;
			W = e.W;
		}
		#endregion Costruttori
		#region Proprietà di esemplare
		internal override OBJVertexType VertexType { get { return OBJVertexType.GeometricVertex; } }
		#endregion Proprietà di esemplare
	}
	#endregion Vertice geometrico
	#region Punto nello spazio dei parametri
	[Serializable]
	public sealed class ObjPointVertex:ObjVertex {
		#region Proprietà automatiche
		public float U { get; set; }
		public float V { get; set; }
		public float W { get; set; }
		#endregion Proprietà automatiche
		#region Costruttori
		/// <summary>
		/// W defaults to 1, as for geometric vertices.
		/// </summary>
		public ObjPointVertex():base() {
			U = 0.0f;
			V = 0.0f;
			W = 1.0f;
		}
		public ObjPointVertex(ObjPointVertex e):base(e) {
			U = e.U;
			V = e.V;
			W = e.W;
		}
		#endregion Costruttori
		#region Proprietà di esemplare
		internal override OBJVertexType VertexType { get { return OBJVertexType.Point; } }
		#endregion Proprietà di esemplare
	}
	#endregion Punto nello spazio dei parametri
	#region Vettore normale
	[Serializable]
	public sealed class ObjNormalVertex:ObjVertex {
		#region Proprietà automatiche
		public float I { get; set; }
		public float J { get; set; }
		public float K { get; set; }
		#endregion Proprietà automatiche
		#region Costruttori
		/// <summary>
		/// All components start at 0, so a default normal has zero length.
		/// </summary>
		public ObjNormalVertex():base() {
			I = 0.0f;
			J = 0.0f;
			K = 0.0f;
		}
		public ObjNormalVertex(ObjNormalVertex e):base(e) {
			I = e.I;
			J = e.J;
			K = e.K;
		}
		#endregion Costruttori
		#region Proprietà di esemplare
		internal override OBJVertexType VertexType { get { return OBJVertexType.NormalVector; } }
		#endregion Proprietà di esemplare
	}
	#endregion Vettore normale
	#region Vertice di texture
	[Serializable]
	public sealed class ObjTextureVertex:ObjVertex {
		#region Proprietà automatiche
		public float U { get; set; }
		public float V { get; set; }
		public float W { get; set; }
		#endregion Proprietà automatiche
		#region Costruttori
		/// <summary>
		/// Unlike the other vertex kinds, W defaults to 0 here.
		/// </summary>
		public ObjTextureVertex():base() {
			U = 0.0f;
			V = 0.0f;
			W = 0.0f;
		}
		public ObjTextureVertex(ObjTextureVertex e):base(e) {
			U = e.U;
			V = e.V;
			W = e.W;
		}
		#endregion Costruttori
		#region Proprietà di esemplare
		internal override OBJVertexType VertexType { get { return OBJVertexType.TextureVertex; } }
		#endregion Proprietà di esemplare
	}
	#endregion Vertice di texture
	#endregion Vertici
	#region Elementi
	#region Elemento base
	/// <summary>
	/// Attributes shared by every element; the strings default to empty and GroupNames to null.
	/// </summary>
	[Serializable]
	public abstract class ObjElement:ObjDatabaseObject {
		#region Proprietà Automatiche
		public string[] GroupNames { get; set; }
		public UInt16 SmoothingGroupNumber { get; set; }
		public string ObjectName { get; set; }
		public UInt16 LodLevel { get; set; }
		public string TextureMapName { get; set; }
		public string MaterialName { get; set; }
		#endregion Proprietà Automatiche
		#region Costruttori
		protected ObjElement()
			: base() {
			GroupNames = null;
			SmoothingGroupNumber = 0;
			ObjectName = string.Empty;
			LodLevel = 0;
			TextureMapName = string.Empty;
			MaterialName = string.Empty;
		}
		protected ObjElement(ObjElement e)
			: base(e) {
			// GroupNames gets a new array holding the same strings, so replacing entries in the
			// copy leaves the original array untouched; a null array stays null.
			if (!ReferenceEquals(e.GroupNames, null)) {
				GroupNames = new string[e.GroupNames.Length];
				for (int i = 0; i < e.GroupNames.Length; ++i) {
					GroupNames[i] = e.GroupNames[i];
				}
			}else {
				GroupNames = null;
			}
			SmoothingGroupNumber = e.SmoothingGroupNumber;
			ObjectName = e.ObjectName;
			LodLevel = e.LodLevel;
			TextureMapName = e.TextureMapName;
			MaterialName = e.MaterialName;
		}
		#endregion Costruttori
	}
	#endregion Elemento base
	#region Elemento poligonale
	/// <summary>
	/// Polygonal elements report their kind through ElementType; all three interpolation flags
	/// default to false.
	/// </summary>
	[Serializable]
	public abstract class ObjPolyElement:ObjElement {
		#region Proprietà di esemplare
		internal abstract OBJPolyElementType ElementType { get; }
		#endregion Proprietà di esemplare
		#region Proprietà Automatiche
		public bool BevelInterpolation { get; set; }
		public bool ColorInterpolation { get; set; }
		public bool DissolveInterpolation { get; set; }
		#endregion Proprietà Automatiche
		#region Costruttori
		protected ObjPolyElement():base() {
			BevelInterpolation = false;
			ColorInterpolation = false;
			DissolveInterpolation = false;
		}
		protected ObjPolyElement(ObjPolyElement e):base(e) {
			BevelInterpolation = e.BevelInterpolation;
			ColorInterpolation = e.ColorInterpolation;
			DissolveInterpolation = e.DissolveInterpolation;
		}
		#endregion Costruttori
	}
	#endregion Elemento poligonale
	#region Punto
	/// <summary>
	/// A point element that refers to one vertex number, 0 by default; the number is stored as
	/// given and not resolved to a position.
	/// </summary>
	[Serializable]
	public sealed class ObjPoint:ObjPolyElement {
		#region Proprietà automatiche
		public Int32 Vertex { get; set; }
		#endregion Proprietà automatiche
		#region Costruttori
		public ObjPoint()
			: base() {
			Vertex = 0;
		}
		public ObjPoint(ObjPoint e)
			: base(e) {
			this.Vertex = e.Vertex;
		}
		#endregion Costruttori
		#region Proprietà di esemplare
		internal override OBJPolyElementType ElementType { get { return OBJPolyElementType.Point; } }
		#endregion Proprietà di esemplare
	}
	#endregion Punto
		#endregion Elementi
}
