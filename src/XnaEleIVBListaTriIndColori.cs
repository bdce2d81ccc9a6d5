/*
 * Draws a list of triangles whose corners each carry their own colour, using one XNA vertex buffer
 * and one index buffer. The static factories get points, colours and indices from XnaBase helpers
 * and pass them down a chain of constructors into a DatiTriangoli holder. When the base class asks
 * for buffers, EleIndVerCreaDatiBuffer converts the points with RHPunto, computes normals, uploads
 * both buffers and reports a single TriangleList entry with its bounding sphere. Drawing can add
 * an outline on each triangle. Ray picking tests the bounding sphere first and then each triangle.
 * The alpha-blending flag controls colour premultiplication, the choice of effect and the reorder
 * level.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MideVan
{
// ************************************************************************************
// ************************************************************************************
// ************************************************************************************

// le coordinate 3D
// Foglie di tipo XNA Geometric Primitives

    public sealed class XnaEleIVBListaTriIndColori : XnaEleIndVerBuffer<XnaBase.VertexPositionNormalColor>
    {

        /// <summary>
        /// Holds three arrays. Each entry of the index array selects a position in both the point
        /// array and the colour array, and each run of three indices forms one triangle, so every
        /// index must be less than the length of both arrays.
        /// </summary>
        internal sealed class DatiTriangoli
        {
            private G3dPunto[] m_pt;
            private Color[] m_ct;
            private uint[] m_it;

// ************************************************

            internal DatiTriangoli() : this(new G3dPunto[0], new Color[0], new uint[0])
            {
            }

            /// <summary>
            /// Stores the given arrays as they are, without copying, so the caller and this holder
            /// share them.
            /// </summary>
            internal DatiTriangoli(G3dPunto[] pt, Color[] ct, uint[] it)
            {
                m_pt = pt;
                m_ct = ct;
                m_it = it;
            }

            /// <summary>
            /// Allocates fresh arrays and copies every element, so changing the copy's arrays later
            /// does not change xe.
            /// </summary>
            internal DatiTriangoli(DatiTriangoli xe)
            {
                m_pt = new G3dPunto[xe.m_pt.Length];
                for (int i = 0; i < xe.m_pt.Length; ++i)
                {
                    m_pt[i] = xe.m_pt[i];
                }

                m_ct = new Color[xe.m_ct.Length];
                for (int i = 0; i < xe.m_ct.Length; ++i)
                {
                    m_ct[i] = xe.m_ct[i];
                }

                m_it= new uint[xe.m_it.Length];
                for (int i = 0; i < xe.m_it.Length; ++i)
                {
                    m_it[i]= xe.m_it[i];
                }
            }

// ************************************************

            internal G3dPunto[] Vertici
            {
                get { return m_pt; }
                // Replaces the array with no check, so the caller must keep points, colours and
                // indices consistent with each other.
                set { m_pt= value; }
            }

            internal Color[] Colori
            {
                get { return m_ct; }
                set { m_ct= value; }
            }

            internal uint[] Indici
            {
                get { return m_it; }
                set { m_it= value; }
            }

// **********************************************************************

            public override bool Equals(object obj)
            {
                if (object.ReferenceEquals(obj, null))
                    return false;

                if (!(obj is DatiTriangoli))
                    return false;

                DatiTriangoli o = obj as DatiTriangoli;

                // Compares lengths first, then elements in order; the first mismatch in points,
                // colours or indices returns false.
                if (m_pt.Length != o.m_pt.Length)
                    return false;
                for (int i = 0; i < m_pt.Length; ++i)
                {
                    if (m_pt[i] != o.m_pt[i])
                        return false;
                }

                if (m_ct.Length != o.m_ct.Length)
                    return false;
                for (int i = 0; i < m_ct.Length; ++i)
                {
                    if (m_ct[i] != o.m_ct[i])
                        return false;
                }

                if (m_it.Length != o.m_it.Length)
                    return false;
                for (int i = 0; i < m_it.Length; ++i)
                {
                    if (m_it[i] != o.m_it[i])
                        return false;
                }

                return true;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }
        /// <summary>
        /// Geometry that is turned into buffers, edge outlines and picking triangles.
        /// </summary>
        private DatiTriangoli m_vi;
        /// <summary>
        /// Cull mode handed to the effect in EleIndImpostaEffetto.
        /// </summary>
        private CullMode m_cm;
        /// <summary>
        /// When set, colours are premultiplied before upload, the effect switches to blending, and
        /// EleIndLivelloRiordino returns 1 instead of 0.
        /// </summary>
        private bool m_ab;                                                      // alfa-blending
        /// <summary>
        /// When set, EleDisegna3D draws an outline around every triangle after the filled surface.
        /// </summary>
        private bool m_eb;                                                      // edge-blending
        /// <summary>
        /// Passed unchanged to EffVertexColor together with m_ab and m_cm.
        /// </summary>
        private bool m_al;                                                      // alfa nel colore

// ************************************************

        public static XnaEleIVBListaTriIndColori CreaDaQuadrilatero(G3dPunto p0, G3dPunto p1, G3dPunto p2, G3dPunto p3, Color col, CullMode cm, bool ab, bool eb, string eis)
        {
            G3dPunto[] pt= null;
            Color[] ct= null;
            G2dPunto[] tx= null;
            uint[] it= null;
            // The helper fills the four out arrays; the texture coordinates in tx are dropped
            // because this element carries colours only.
            XnaBase.BCPuntiQuadrilatero(p0, p1, p2, p3, col, out pt, out ct, out tx, out it);
            return new XnaEleIVBListaTriIndColori(pt, ct, it, cm, ab, eb, eis);
        }

        public static XnaEleIVBListaTriIndColori CreaDaQuadrilatero(G3dPunto p0, G3dPunto p1, G3dPunto p2, G3dPunto p3, int n1, int n2, bool aftx, Color col, CullMode cm, bool ab, bool eb, string eis)
        {
            G3dPunto[] pt= null;
            Color[] ct= null;
            G2dPunto[] tx= null;
            uint[] it= null;
            // Same as the other quadrilateral overload, but n1, n2 and aftx are passed through to
            // the helper unchanged.
            XnaBase.BCPuntiQuadrilatero(p0, p1, p2, p3, n1, n2, aftx, col, out pt, out ct, out tx, out it);
            return new XnaEleIVBListaTriIndColori(pt, ct, it, cm, ab, eb, eis);
        }

        public static XnaEleIVBListaTriIndColori CreaDaSupPoli3dPunto(G3dPunto pt0, G3dPolilinea pol, Color colpt, Color colpol, bool invtri, CullMode cm, bool ab, bool eb, string eis)
        {
            G3dPunto[] pt= null;
            Color[] ct= null;
            G2dPunto[] tx= null;
            uint[] it= null;
            // Like the quadrilateral factories, this keeps points, colours and indices and drops
            // the texture coordinates.
            XnaBase.BCPuntiSupPoli3dPunto(pt0, pol, colpt, colpol, invtri, out pt, out ct, out tx, out it);
            return new XnaEleIVBListaTriIndColori(pt, ct, it, cm, ab, eb, eis);
        }

        public static XnaEleIVBListaTriIndColori CreaDaPoli3dCollegate(G3dPolilinea pol0, G3dPolilinea pol1, Color col0, Color col1, int nl, CullMode cm, bool ab, bool eb, string eis)
        {
            G3dPunto[] pt= null;
            Color[] ct= null;
            G2dPunto[] tx= null;
            uint[] it= null;
            // Builds the geometry from the two polylines and nl, then keeps only the arrays this
            // element draws.
            XnaBase.BCPuntiPoli3dCollegate(pol0, pol1, col0, col1, nl, out pt, out ct, out tx, out it);
            return new XnaEleIVBListaTriIndColori(pt, ct, it, cm, ab, eb, eis);
        }

        public static XnaEleIVBListaTriIndColori CreaDaSupParallelepipedo(G3dPolilinea pol0, G3dPolilinea pol1, Color col0, Color col1, CullMode cm, bool ab, bool eb, string eis)
        {
            G3dPunto[] pt= null;
            Color[] ct= null;
            G2dPunto[] tx= null;
            uint[] it= null;
            // Builds the geometry from the two polylines and their two colours, then discards tx.
            XnaBase.BCPuntiSupParallelepipedo(pol0, pol1, col0, col1, out pt, out ct, out tx, out it);
            return new XnaEleIVBListaTriIndColori(pt, ct, it, cm, ab, eb, eis);
        }

// ************************************************

        public XnaEleIVBListaTriIndColori() : this(new G3dPunto[0], new Color[0], new uint[0], CullMode.None, false, false)
        {
        }

        /// <summary>
        /// Uses an empty string for eis.
        /// </summary>
        public XnaEleIVBListaTriIndColori(G3dPunto[] pt, Color[] ct, uint[] it, CullMode cm, bool ab, bool eb) : this(pt, ct, it, cm, ab, eb, string.Empty)
        {
        }

        /// <summary>
        /// Defaults the alpha-in-colour flag to true.
        /// </summary>
        public XnaEleIVBListaTriIndColori(G3dPunto[] pt, Color[] ct, uint[] it, CullMode cm, bool ab, bool eb, string eis) : this(pt, ct, it, cm, ab, eb, true, eis)
        {
        }

        /// <summary>
        /// Defaults the element state to EleStato.Nessuno.
        /// </summary>
        public XnaEleIVBListaTriIndColori(G3dPunto[] pt, Color[] ct, uint[] it, CullMode cm, bool ab, bool eb, bool al, string eis) : this(pt, ct, it, cm, ab, eb, al, eis, XnaBase.EleStato.Nessuno)
        {
        }

        public XnaEleIVBListaTriIndColori(G3dPunto[] pt, Color[] ct, uint[] it, CullMode cm, bool ab, bool eb, bool al, string eis, XnaBase.EleStato st) : base(eis, st)
        {
            // The arrays are wrapped without copying, so later changes to pt, ct or it by the
            // caller are visible here until the buffers are rebuilt.
            m_vi= new DatiTriangoli(pt, ct, it);
            m_cm= cm;
            m_ab= ab;
            m_eb= eb;
            m_al= al;
        }

        /// <summary>
        /// The geometry is copied deeply through the DatiTriangoli copy constructor, so the new
        /// element's arrays are independent of xe's.
        /// </summary>
        public XnaEleIVBListaTriIndColori(XnaEleIVBListaTriIndColori xe) : base(xe)
        {
// duplicare gli array 
            m_vi = new DatiTriangoli(xe.m_vi);
            m_cm= xe.m_cm;
            m_ab= xe.m_ab;
            m_eb= xe.m_eb;
            m_al= xe.m_al;
        }

// **********************************************************************

        protected override DatiBuffer[] EleIndVerCreaDatiBuffer(GraphicsDevice dev, XnaRisorse ris, XnaBase.OpzDisegno opzd, BufferUsage usage)
        {
// Position = sistema di riferimento grafico 3D (x a destra, y in alto, z verso osservatore)
// Perpendicolari = derivate dalla geometria e dalla orientazione dei triangoli

            XnaBase.VertexPositionNormalColor[] vv = new XnaBase.VertexPositionNormalColor[m_vi.Vertici.Length];
            // Builds one vertex per point and reads the colour at the same index, so Colori must
            // be at least as long as Vertici.
            for (int i = 0; i < vv.Length; ++i)
            {
                vv[i].Position = XnaBase.RHPunto(m_vi.Vertici[i]);
                // With blending, the colour is premultiplied: for example, red 255 at alpha 128
                // becomes red of about 128, because each channel is multiplied by 128/255.
                vv[i].Color = m_ab ? (Color.FromNonPremultiplied(m_vi.Colori[i].ToVector4())) : (m_vi.Colori[i]); 
            }

  // calcola VectorNormal necessari per l'illuminazione lambert e per l'ombra
            XnaBase.CalcolaPerpendicolari(vv, m_vi.Indici);

  // vertex buffer
                VertexBuffer buf = new VertexBuffer(dev, XnaBase.VertexPositionNormalColor.VertexDeclaration, vv.Length, usage);
                // Uploads the normals computed just above, so they must be calculated before this
                // call.
                buf.SetData<XnaBase.VertexPositionNormalColor>(vv);

// index buffer
                IndexBuffer ibuf = new IndexBuffer(dev, typeof(uint), m_vi.Indici.Length, usage);
                // Indices are uploaded as 32-bit values, matching the uint array.
                ibuf.SetData<uint>(m_vi.Indici);

// Create array of buffer-data structures
            DatiBuffer[] vdb= new DatiBuffer[1];

// create triangle buffer data structure
            vdb[0] = new DatiBuffer();
            vdb[0].PrimitiveType = PrimitiveType.TriangleList;
            vdb[0].BaseVertex = 0;
            vdb[0].MinVertexIndex = 0;
            vdb[0].NumVertices = vv.Length;
            vdb[0].StartIndex = 0;
            // Integer division gives the triangle count: 12 indices give 4 triangles, and 13 would
            // also give 4.
            vdb[0].PrimitiveCount = m_vi.Indici.Length / 3;
            vdb[0].BufVertexBuffer= buf;
            vdb[0].BufIndexBuffer= ibuf;
            // Positions are not transformed because the world matrix is the identity, so the
            // sphere computed from the raw points is already in world space.
            vdb[0].BoundingSphere = EleIndVerCalcolaSferaCircoscritta();
            vdb[0].Id = string.Empty;

            return vdb;
        }

// ************************************************

        protected override BoundingSphere EleIndVerCalcolaSferaCircoscritta()
        {
            // Converts points with RHPunto in the same way as the vertex buffer, so the sphere
            // matches the drawn geometry.
            Vector3[] v = new Vector3[m_vi.Vertici.Length];
            for (int i = 0; i < m_vi.Vertici.Length; ++i)
            {
                v[i] = XnaBase.RHPunto(m_vi.Vertici[i]);
            }
            return XnaBase.CalcolaSferaCircoscrittaBubble(v, true);
        }

// ************************************************

// pone l'oggetto al posto giusto

        protected override Matrix EleIndVerCreaMatriceMondo()
        {
            // Points are already stored in their final position, so no translation or rotation is
            // applied.
            return Matrix.Identity;
        }

// **********************************************************************

        protected override bool EleIndVerAggiorna(TimeSpan tt, TimeSpan dt)
        {
            // Returns false on every call; nothing here changes with time.
            return false;
        }

// **********************************************************************

        protected override Effect EleIndImpostaEffetto(XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd, int ind, string id)
        {
            // The effect depends only on the blending flag, the alpha flag and the cull mode.
            return eff.EffVertexColor(m_ab, m_al, m_cm);
        }

// **********************************************************************

        protected override int EleIndLivelloRiordino { get { return m_ab ? (1) : (0); } }

// ************************************************

        protected override void EleDisegna3D(XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd) 
        {                                                                       // super
            // The filled triangles are drawn by the base class first, so the outlines below are
            // drawn over them.
            base.EleDisegna3D(eff, ris, opzd);
// ****

            if (m_eb)
            {                                                                   // per ogni triangolo
                int i= 0;
                // One four-vertex array is reused for every triangle.
                VertexPositionColor[] vc= new VertexPositionColor[4];
                // Processes only complete triples: with 7 indices it handles i=0 and i=3, then
                // stops at i=6 because 8 is not less than 7.
                while (i + 2 < m_vi.Indici.Length)
                {
                    vc[0].Position = XnaBase.RHPunto(m_vi.Vertici[m_vi.Indici[i]]);
                    // Edge colours come from the drawing options, starting from the colour of each
                    // corner.
                    vc[0].Color	= opzd.ColoreBordo(m_vi.Colori[m_vi.Indici[i]]);

                    vc[1].Position = XnaBase.RHPunto(m_vi.Vertici[m_vi.Indici[i + 1]]);
                    vc[1].Color	= opzd.ColoreBordo(m_vi.Colori[m_vi.Indici[i + 1]]);

                    vc[2].Position = XnaBase.RHPunto(m_vi.Vertici[m_vi.Indici[i + 2]]);
                    vc[2].Color	= opzd.ColoreBordo(m_vi.Colori[m_vi.Indici[i + 2]]);

                    // Repeating the first corner closes the outline back to where it started.
                    vc[3].Position = vc[0].Position;
                    vc[3].Color = vc[0].Color;

                    XnaBase.DisegnaWireFramePunti(eff, vc);
                    i+= 3;
                }
            }
        }

// **********************************************************************

// calcola intersezione linea-elemento

        protected override bool EleIntersecaRaggio(Ray r, bool cc, bool vic, float toll, Predicate<XnaElemento> pred, XnaRisorse ris, out Vector3 pi, out string ie)
        {
// numero minimo di triangoli: 0

            if (m_vi.Indici.Length <=0)
            {
                // With no indices nothing can be hit, so the out values are reset before returning
                // false.
                pi= Vector3.Zero;
                ie= string.Empty;
                return false;
            }

// solo intersezione coi bounding-box
            if (cc)
            {                                               
                // When cc is set, only the base bounding test decides the result.
                return base.EleIntersecaRaggio(r, true, vic, toll, pred, ris, out pi, out ie);
            }

// intersezione bounding-sphere
// e verifico solo se sfera ha possibilità di intersecare
            if (! base.EleIntersecaRaggio(r, true, vic, toll, pred, ris, out pi, out ie))
            {
                // A miss on the bounding sphere skips the per-triangle tests.
                return false;
            }

            // Corners are transformed with the same world matrix used for drawing, currently the
            // identity, so picking stays consistent with what is drawn.
            Matrix m = EleIndVerCreaMatriceMondo();

// intersezione col triangolo piu' vicino
            double? d= null;
// intersezione tra ogni triangolo e il raggio (se c'è intersezione allora d!=null)
// ed eventualmente calcola quella piu' vicina
            for (int i = 0; i < m_vi.Indici.Length; i+=3)
            {
                // Reads three indices per step up to i+2, so the index count is expected to be a
                // multiple of 3.
                Vector3 p0= Vector3.Transform(XnaBase.RHPunto(m_vi.Vertici[m_vi.Indici[i]]), m);
                Vector3 p1= Vector3.Transform(XnaBase.RHPunto(m_vi.Vertici[m_vi.Indici[i+1]]), m);
                Vector3 p2= Vector3.Transform(XnaBase.RHPunto(m_vi.Vertici[m_vi.Indici[i+2]]), m);
                // The result is the distance along the ray when the triangle is hit, or null when
                // it is not.
                float? tt= XnaBase.IntersecaRaggioTriangolo(r, p0, p1, p2); 
                if (tt.HasValue)
                {
                    // When the nearest hit is not required, the first triangle hit ends the
                    // search.
                    if (!vic)
                    {
                        pi = r.Position + r.Direction * tt.Value;
                        ie= InfoStringa;
                        return true;
                    }
                    else
                    {
                        // Keeps the smallest distance: with hits at 5.0 and then 2.5, pi ends at
                        // the point 2.5 units along the ray.
                        if (!d.HasValue || d.Value > tt.Value)
                        {
                            pi = r.Position + r.Direction * tt.Value;
                            ie = InfoStringa;
                            d = tt;
                        }
                    }
                }
            }                                                                   // esito di notintersezione
            // d is set only if at least one triangle was hit, and pi and ie already hold that
            // nearest hit.
            if (d.HasValue)
            {
                return true;
            }
            else
            {
                pi = Vector3.Zero;
                ie= string.Empty;
                return false;
            }
        }

// ************************************************

        public override XnaElemento Clone()
        {
            // Cloning goes through the copy constructor, so the clone gets its own copies of the
            // arrays.
            return new XnaEleIVBListaTriIndColori(this);
        }

        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(obj, null))
                return false;

            if (!(obj is XnaEleIVBListaTriIndColori))
                return false;

            XnaEleIVBListaTriIndColori o= (obj as XnaEleIVBListaTriIndColori);

            // object.Equals handles a null holder on either side, then compares the arrays element
            // by element.
            if (! object.Equals(m_vi, o.m_vi))
                return false;

            if (m_cm != o.m_cm)
                return false;

            if (m_ab != o.m_ab)
                return false;

            if (m_eb != o.m_eb)
                return false;
                
            if (m_al != o.m_al)
                return false;

            // After its own fields match, the base class compares the state it holds.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

// ************************************************************************************
// ************************************************************************************
// ************************************************************************************
}
