using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace MideVan
    {
    //
    // Gestione di un icone per XNA.
    //
    // Descrive un solido a forma di parallelepipedo retto ad assi paralleli
    // (lati paralleli agli assi coordinati X, Y e Z rispettivamente di lunghezza lx, ly e lz) 
    // centrato in un punto con il colore specificato.
    // Sono presenti due polilinee calcolate con le stesse istruzioni calcolant i vertici dei triangoli
    // che vengono usati in fase di disegno per aggiungere i contorni.
    // Si può scegliere se visualizzare o meno i contorni.
    // Gestisce anche la semi trasparenza se il colore è semi trasparente (canale alfa diverso da 255).
    // L'icona è formata da un Indexed Vertex Buffer 
    //
    // Note:
    // . i vertici e gli indici che formano il solido sono precalcolati in un buffer (VertexBuffer)
    //   che viene popolato quando si crea l'effetto.
    // . il right handeness perche e' quella che abbiamo scelto con la View Matrix (XnaCamera.cs)
    //
    public sealed class XnaEleIVBParallelepipedoColori : XnaEleIndVerBuffer<XnaBase.VertexPositionNormalColor>
        {
        /// <summary>
        /// The solid and its edge outlines share this colour; outlines derive theirs through
        /// opzd.ColoreBordo.
        /// </summary>
        Color m_col; // Colore del parallelepipedo.
        Boolean m_eb; // Indicatore disegno bordo.
        /// <summary>
        /// When true the colour is premultiplied, culling is disabled and the element is drawn in
        /// reorder level 1.
        /// </summary>
        Boolean m_ab; // Indicatore se colore a trasparenza corretta.
        bool m_al; // Indicatore se abilitato alla luce
        /// <summary>
        /// The bottom face ring at local z = -lz/2, already moved into world coordinates.
        /// </summary>
        G3dPolilinea m_pol0; // La prima polilinea che compone il bordo del parallelepipedo centrato sultimo piu vicino al suo centro
        /// <summary>
        /// The top face ring at local z = +lz/2; vertex i lies directly above vertex i of m_pol0.
        /// </summary>
        G3dPolilinea m_pol1; // La seconda polilinea che compone il bordo del parallelepipedo centrato sul piano piu lontano

        /// <summary>
        /// A zero-sized box at the origin with no outline and opaque colour, lit by default through
        /// the chained constructors.
        /// </summary>
        public XnaEleIVBParallelepipedoColori() : this(G3dPunto.Zero, 0, 0, 0, Color.CornflowerBlue, false, false) { }

        public XnaEleIVBParallelepipedoColori(G3dPunto cen, double lx, double ly, double lz, Color col, Boolean eb, Boolean ab)
            : this(new G3dRotPos(cen), lx, ly, lz, col, eb, ab)
            {
            }

        public XnaEleIVBParallelepipedoColori(
            G3dRotPos pos,
            double lx,
            double ly,
            double lz, 
            Color col,
            Boolean eb,
            Boolean ab)
            : this(pos, lx, ly, lz, col, eb, ab, String.Empty)
            {
            }

        public XnaEleIVBParallelepipedoColori(
            G3dRotPos pos,
            double lx,
            double ly,
            double lz,
            Color col,
            Boolean eb,
            Boolean ab,
            string eis)
            : this(pos, lx, ly, lz, col, eb, ab, true, eis)
            {
            }

        public XnaEleIVBParallelepipedoColori(
            G3dRotPos pos,
            double lx,
            double ly,
            double lz,
            Color col,
            Boolean eb,
            Boolean ab,
            Boolean al,
            string eis)
            : this(pos, lx, ly, lz, col, eb, ab, al, eis, XnaBase.EleStato.Nessuno)
            {
            }

        public XnaEleIVBParallelepipedoColori(
            G3dRotPos pos,
            double lx,
            double ly,
            double lz,
            Color col,
            Boolean eb,
            Boolean ab,
            Boolean al,
            string eis,
            XnaBase.EleStato st)
            : base(eis, st)
            {
            // Colour and flags must be stored before the buffers are built, since the buffer
            // creation reads them.
            m_col = col;
            m_eb = eb;
            m_ab = ab;
            m_al = al;
            // The polylines carry the final world geometry, which is why the world matrix is left
            // as identity.
            CreaPolilinee(pos, lx, ly, lz);
            }

        /// <summary>
        /// Costruttore di copia.
        /// </summary>
        /// <param name="xe">Oggetto da copiare.</param>
        public XnaEleIVBParallelepipedoColori(XnaEleIVBParallelepipedoColori xe)
            : base(xe) // La parte relativa al base la fa il costruttore chiamato.
            { // La parte derivata la faccio qui.
            m_col = xe.m_col;
            m_eb = xe.m_eb;
            m_ab = xe.m_ab;
            m_al = xe.m_al;
            // The polylines are cloned so that a transformed copy cannot change the original's
            // geometry.
            m_pol0 = xe.m_pol0.Clone();
            m_pol1 = xe.m_pol1.Clone();
            }

        /// <summary>
        /// Creiamo ock 2 oggetti grafici polilinea che descrivono il bordo del oggetto volumetrico da disegnare.
        /// </summary>
        /// <param name="lx">La larghezza della base lungo l'asse X.</param>
        /// <param name="ly">La larghezza della base lungo l'asse Y.</param>
        /// <param name="lz">La larghezza lungo la verticale asse Z.</param>
        private void CreaPolilinee(
            G3dRotPos pos,
            double lx,
            double ly,
            double lz)
            { // Trasformazioni sui vertici del parallelepipedo.
            // Rotation first, then translation composed before it, so the box turns about its own
            // centre and is then placed at pos.
            G3dTrasf t = new G3dTrasf();
            t.ImpRuotaIJK(pos.RotX, pos.RotY, pos.RotZ);
            t.ComponiPrima(new G3dTrasf(pos.X, pos.Y, pos.Z));
            // Creiamo le polilinee che descrivono il parallelepipedo originariamente senza preoccuparci di dare orientamento
            // e posizione.
            m_pol0 = new G3dPolilinea(4);
            // Half-extents: for lx = 2, ly = 4, lz = 6 the corners span x in [-1, 1], y in [-2,
            // 2], z in [-3, 3].
            double zl = 0.5 * lx;
            double zw = 0.5 * ly;
            double zh = 0.5 * lz;
            // Both rings list corners in the same counter-clockwise order seen from +Z, so side
            // faces and edges pair index for index.
            m_pol0.set_Vertice(0, new G3dPunto(-zl, -zw, -zh));
            m_pol0.set_Vertice(1, new G3dPunto(zl, -zw, -zh));
            m_pol0.set_Vertice(2, new G3dPunto(zl, zw, -zh));
            m_pol0.set_Vertice(3, new G3dPunto(-zl, zw, -zh));
            m_pol1 = new G3dPolilinea(4);
            m_pol1.set_Vertice(0, new G3dPunto(-zl, -zw, zh));
            m_pol1.set_Vertice(1, new G3dPunto(zl, -zw, zh));
            m_pol1.set_Vertice(2, new G3dPunto(zl, zw, zh));
            m_pol1.set_Vertice(3, new G3dPunto(-zl, zw, zh));
            // Trasformiamo in base alla posizione e rotazione definita in pos.
            m_pol0.Trasforma(t);
            m_pol1.Trasforma(t);
            }

        // Crea il buffer di vertici e indici.
        protected override DatiBuffer[] EleIndVerCreaDatiBuffer(GraphicsDevice dev, XnaRisorse ris, XnaBase.OpzDisegno opzd, BufferUsage usage)
            {
            VertexBuffer buf_ver_dround;
            IndexBuffer buf_ind_dround;
            int num_ver_dround;
            int num_tri_dround;
            DatiBuffer[] vstDatiBuffer = new DatiBuffer[1];
            // Mette insieme la trasparenza con il colore.
            Color zcx1 = m_ab ? Color.FromNonPremultiplied(m_col.ToVector4()) : m_col;
            // One vertex colour is used for both rings, so the box is uniformly coloured.
            XnaBase.BCCreaSupParallelepipedo(dev, m_pol0, m_pol1, zcx1, zcx1, usage, out buf_ver_dround, out buf_ind_dround, out num_ver_dround, out num_tri_dround);
            vstDatiBuffer[0] = new DatiBuffer();
            vstDatiBuffer[0].PrimitiveType = PrimitiveType.TriangleList;
            vstDatiBuffer[0].BaseVertex = 0;
            vstDatiBuffer[0].MinVertexIndex = 0;
            vstDatiBuffer[0].NumVertices = num_ver_dround;
            vstDatiBuffer[0].StartIndex = 0;
            vstDatiBuffer[0].PrimitiveCount = num_tri_dround;
            vstDatiBuffer[0].BufVertexBuffer = buf_ver_dround;
            vstDatiBuffer[0].BufIndexBuffer = buf_ind_dround;
            // The sphere is taken from the polyline corners, which are already in world space,
            // matching the identity world matrix.
            Microsoft.Xna.Framework.Vector3[] zvP = XnaBase.BCPuntiSupPoli3dCollegate(m_pol0, m_pol1, 1);
            vstDatiBuffer[0].BoundingSphere = XnaBase.CalcolaSferaCircoscrittaBubble(zvP, true);
            vstDatiBuffer[0].Id = String.Empty;
            return vstDatiBuffer;
            }

        // Calcolo delle sfera circoscritta.
        protected override BoundingSphere EleIndVerCalcolaSferaCircoscritta()
            {
            Microsoft.Xna.Framework.Vector3[] zvP = XnaBase.BCPuntiSupPoli3dCollegate(m_pol0, m_pol1, 1);
            return XnaBase.CalcolaSferaCircoscrittaBubble(zvP, true);
            }

        // Matrice mondo per avere posizione, orientamento, scala nelle coordinate giuste da mondo a camera.
        protected override Matrix EleIndVerCreaMatriceMondo()
            {
            // Identity because the vertices are baked into world coordinates in CreaPolilinee.
            return Matrix.Identity;
            }

        // Aggiorna la matrice mondo per avere animazioni.
        protected override bool EleIndVerAggiorna(TimeSpan tt, TimeSpan dt)
            {
            // The box is static, so there is never an animation update.
            return false;
            }

        // Imposta il corretto effetto in base al tipo e alle condizioni.
        protected override Effect EleIndImpostaEffetto(XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd, int ind, string id)
            {
            // Correzione per la trasparenza.
            if (m_ab)
                {
                // Back faces stay visible through a semi-transparent box, so no face is culled.
                return eff.EffVertexColor(true, m_al, CullMode.None);
                }
            else
                {
                // Opaque boxes cull clockwise faces, which follows from the right-handed view and
                // the winding of the rings.
                return eff.EffVertexColor(false, m_al, CullMode.CullClockwiseFace);
                }
            }

        // Indica il livello di riordino
        protected override int EleIndLivelloRiordino
            {
            get
                {
                // Transparent boxes get a higher reorder level so they can be drawn after opaque
                // elements.
                return (m_ab ? 1 : 0);
                }
            }

        // Disegna il singolo parallelepipedo con le vertici gia impostate.
        protected override void EleDisegna3D(XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd)
            {
            // Faces are drawn first and edges over them, so the outline is not hidden by the fill.
            base.EleDisegna3D(eff, ris, opzd);
            if (m_eb)
                {
                XnaBase.DisegnaWireFramePoli3dCollegate(eff, m_pol0, m_pol1, opzd.ColoreBordo(m_col), opzd.ColoreBordo(m_col), true);
                }
            }

        // Crea clone.
        public override XnaElemento Clone()
            {
            return new XnaEleIVBParallelepipedoColori(this);
            }

        /// <summary>
        /// Equality compares the flags, colour and geometry and then the base state.
        /// </summary>
        public override bool Equals(object obj)
            {
            if (object.ReferenceEquals(obj, null))
                return false;
            if (!(obj is XnaEleIVBParallelepipedoColori))
                return false;
            var zxc = obj as XnaEleIVBParallelepipedoColori;
            if (m_eb != zxc.m_eb)
                return false;
            if (m_ab != zxc.m_ab)
                return false;
            if (m_al != zxc.m_al)
                return false;
            if (m_col != zxc.m_col)
                return false;
            if (!Object.Equals(m_pol0, zxc.m_pol0))
                return false;
            if (!Object.Equals(m_pol1, zxc.m_pol1))
                return false;
            return base.Equals(obj);
            }

        public override int GetHashCode()
            {
            // Only the base hash is used, which stays consistent because Equals also requires base
            // equality.
            return base.GetHashCode();
            }
        }
    }
