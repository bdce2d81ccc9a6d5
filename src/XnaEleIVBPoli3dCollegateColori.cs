/*
 * Draws the surface joining two 3D polylines as one indexed triangle list with per-vertex colours,
 * optionally outlined by a wireframe border. When the base class asks for buffers,
 * BCCreaSupPoli3dCollegate builds them from the two polylines, the two colours and m_nl.
 * BCPuntiSupPoli3dCollegate gives the points for the bounding sphere. Drawing uses the
 * vertex-colour effect with no culling, so both faces show. The world matrix is identity and
 * per-frame update reports no change.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using static MideVan.XnaBase;

namespace MideVan
{
    /// <summary>
    /// Disegna la superficie fra due polilinee collegate con vertici colorati di tipo VertexPositionNormalColor.
    /// </summary>
    public sealed class XnaEleIVBPoli3dCollegateColori : XnaEleIndVerBuffer<VertexPositionNormalColor>
    {
        /// <summary>
        /// Both polylines and m_nl feed both the buffer builder and the point generator, so the
        /// surface and its bounding sphere come from the same inputs.
        /// </summary>
        G3dPolilinea m_pol0, m_pol1;
        Color m_col0, m_col1;
        Int32 m_nl;
        /// <summary>
        /// m_eb turns on the border pass in EleDisegna3D, m_ab turns on blending (and colour
        /// premultiplying), and m_al picks the lit effect in EffVertexColor.
        /// </summary>
        Boolean m_eb, m_ab, m_al;

        //--------------------------------------------------------------
        public XnaEleIVBPoli3dCollegateColori()
            : this(null, null, Color.CornflowerBlue, Color.CornflowerBlue, 1, false, false)
        {
        }

        /// <summary>
        /// Shorter overloads fill in an empty name, lighting on, and EleStato.Nessuno; the
        /// parameterless one also leaves both polylines null.
        /// </summary>
        public XnaEleIVBPoli3dCollegateColori(G3dPolilinea pol0, G3dPolilinea pol1, Color col0, Color col1, Int32 nl, Boolean eb, Boolean ab)
            : this(pol0, pol1, col0, col1, nl, eb, ab, String.Empty)
        {
        }

        public XnaEleIVBPoli3dCollegateColori(G3dPolilinea pol0, G3dPolilinea pol1, Color col0, Color col1, Int32 nl, Boolean eb, Boolean ab, String eis)
            : this(pol0, pol1, col0, col1, nl, eb, ab, true, eis)
        {
        }

        public XnaEleIVBPoli3dCollegateColori(G3dPolilinea pol0, G3dPolilinea pol1, Color col0, Color col1, Int32 nl, Boolean eb, Boolean ab, Boolean al, String eis)
            : this(pol0, pol1, col0, col1, nl, eb, ab, al, eis, EleStato.Nessuno)
        {
        }

        public XnaEleIVBPoli3dCollegateColori(G3dPolilinea pol0, G3dPolilinea pol1, Color col0, Color col1, Int32 nl, Boolean eb, Boolean ab, Boolean al, String eis, EleStato st)
            : base(eis, st)
        {
            m_pol0 = pol0;
            m_pol1 = pol1;
            m_col0 = col0;
            m_col1 = col1;
            m_nl = nl;
            m_eb = eb;
            m_ab = ab;
            m_al = al;
        }

        public XnaEleIVBPoli3dCollegateColori(XnaEleIVBPoli3dCollegateColori xe)
            : base(xe)
        {
            // The polylines are cloned rather than shared, so changing the copy's geometry leaves
            // the source alone; this requires both source polylines to be non-null.
            m_pol0 = xe.m_pol0.Clone();
            m_pol1 = xe.m_pol1.Clone();
            m_col0 = xe.m_col0;
            m_col1 = xe.m_col1;
            m_nl = xe.m_nl;
            m_eb = xe.m_eb;
            m_ab = xe.m_ab;
            m_al = xe.m_al;
        }
        //--------------------------------------------------------------
        protected override DatiBuffer[] EleIndVerCreaDatiBuffer(GraphicsDevice dev, XnaRisorse ris, OpzDisegno opzd, BufferUsage usage)
        {
            // When blending, colours are premultiplied to match BlendState.AlphaBlend in
            // EffVertexColor. For example, (255, 0, 0, 128) becomes about (128, 0, 0, 128), since
            // each channel is scaled by 128/255. Opaque colours are used as given.
            Color col0 = m_ab ? Color.FromNonPremultiplied(m_col0.ToVector4()) : m_col0;
            Color col1 = m_ab ? Color.FromNonPremultiplied(m_col1.ToVector4()) : m_col1;

            VertexBuffer vertexBuffer;
            IndexBuffer indexBuffer;
            Int32 nVertici, nPoligoniTriangoli;

            BCCreaSupPoli3dCollegate(dev, m_pol0, m_pol1, col0, col1, m_nl, usage, out vertexBuffer, out indexBuffer, out nVertici, out nPoligoniTriangoli);

            // A single entry spans the whole vertex and index buffers, starting at index 0, with
            // the counts reported by the builder.
            DatiBuffer[] datiBuffer = new DatiBuffer[1];

            datiBuffer[0] = new DatiBuffer();

            datiBuffer[0].PrimitiveType = PrimitiveType.TriangleList;
            datiBuffer[0].BaseVertex = 0;
            datiBuffer[0].MinVertexIndex = 0;
            datiBuffer[0].NumVertices = nVertici;
            datiBuffer[0].StartIndex = 0;
            datiBuffer[0].PrimitiveCount = nPoligoniTriangoli;
            datiBuffer[0].BufVertexBuffer = vertexBuffer;
            datiBuffer[0].BufIndexBuffer = indexBuffer;

            Vector3[] punti = BCPuntiSupPoli3dCollegate(m_pol0, m_pol1, m_nl);

            // The sphere is fitted to generated surface points rather than read back from the
            // vertex buffer.
            datiBuffer[0].BoundingSphere = CalcolaSferaCircoscrittaBubble(punti, true);

            datiBuffer[0].Id = String.Empty;

            return datiBuffer;
        }

        protected override Microsoft.Xna.Framework.Matrix EleIndVerCreaMatriceMondo()
        {
            return Matrix.Identity;
        }

        protected override Boolean EleIndVerAggiorna(TimeSpan tt, TimeSpan dt)
        {
            return false;
        }

        protected override Effect EleIndImpostaEffetto(XnaEffetti eff, XnaRisorse ris, OpzDisegno opzd, Int32 ind, String id)
        {
            return eff.EffVertexColor(m_ab, m_al, CullMode.None);
        }

        protected override Int32 EleIndLivelloRiordino
        {
            get
            {
                // Blended elements report level 1 and opaque ones level 0, so ordering by this
                // value can draw transparent surfaces after opaque ones, which DepthRead in
                // EffVertexColor relies on.
                return m_ab ? 1 : 0;
            }
        }

        protected override void EleDisegna3D(XnaEffetti eff, XnaRisorse ris, OpzDisegno opzd)
        {
            // The surface is drawn first; the border goes on top with edge colours that
            // opzd.ColoreBordo derives from the original, unpremultiplied colours.
            base.EleDisegna3D(eff, ris, opzd);

            if (m_eb)
            {
                DisegnaWireFramePoli3dCollegate(eff, m_pol0, m_pol1, opzd.ColoreBordo(m_col0), opzd.ColoreBordo(m_col1), false);
            }
        }
        //--------------------------------------------------------------
        public override XnaElemento Clone()
        {
            return new XnaEleIVBPoli3dCollegateColori(this);
        }

        public override Boolean Equals(Object obj)
        {
            // A null value cannot be equal to any non-null value.
            if (Object.ReferenceEquals(obj, null))
            {
                return false;
            }

            // Verifica la compatibilità del tipo fra instanza e parametro.
            if (!(obj is XnaEleIVBPoli3dCollegateColori))
            {
                return false;
            }

            XnaEleIVBPoli3dCollegateColori e = obj as XnaEleIVBPoli3dCollegateColori;

            // Verifica le istanze

            if (!Object.Equals(m_pol0, e.m_pol0))
            {
                return false;
            }

            if (!Object.Equals(m_pol1, e.m_pol1))
            {
                return false;
            }

            if (m_col0 != e.m_col0)
            {
                return false;
            }

            if (m_col1 != e.m_col1)
            {
                return false;
            }

            if (m_nl != e.m_nl)
            {
                return false;
            }

            if (m_eb != e.m_eb)
            {
                return false;
            }

            if (m_ab != e.m_ab)
            {
                return false;
            }

            if (m_al != e.m_al)
            {
                return false;
            }

            return base.Equals(obj);
        }



        public override Int32 GetHashCode()
        {
            return base.GetHashCode();
        }
        //----------------------------------------------------------------



    }
}
