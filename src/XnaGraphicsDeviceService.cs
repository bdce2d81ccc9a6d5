/*
 * Shares one XNA GraphicsDevice among any number of clients through a reference count. The first
 * AddRef builds the device from its window handle and size, later calls return the same instance,
 * and the Release that brings the count to zero drops the device. ResetDevice only ever grows the
 * back buffer, applies any optional settings it is given, and raises DeviceResetting before and
 * DeviceReset after. The polygon element triangulates its 3D outline once, when it is built, by
 * projecting it onto the coordinate plane the outline most faces; it then builds one indexed
 * triangle-list buffer and can draw a closed wireframe border. The text element stores a scale and
 * two colors that its base class reads when it draws.
 */
using System;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MideVan
{
    /// <summary>
    /// Helper class responsible for creating and managing the GraphicsDevice.
    /// All XnaGraphicsDeviceControl instances share the same XnaGraphicsDeviceService,
    /// so even though there can be many controls, there will only ever be a single
    /// underlying GraphicsDevice. This implements the standard IGraphicsDeviceService
    /// interface, which provides notification events for when the device is reset
    /// or disposed.
    /// </summary>
    public sealed class XnaGraphicsDeviceService : IGraphicsDeviceService
    {
        #region Variabili d'istanza

        // Since we only ever have one GraphicsDevice, we just cache its service.
        static XnaGraphicsDeviceService s_singletonInstance;
        // We count how many times AddRef was called.
        static int s_referenceCount;

        /// <summary>
        /// Release sets this to null once the count reaches zero, even when disposing is false, so
        /// the GraphicsDevice property can return null after the last release.
        /// </summary>
        GraphicsDevice m_graphicsDevice = null;
        /// <summary>
        /// Kept for the life of the instance, so each ResetDevice starts from the previous size and
        /// settings; this is why the back buffer grows but never shrinks.
        /// </summary>
        PresentationParameters m_parameters;

        #endregion

        #region Eventi

        public event EventHandler<EventArgs> DeviceCreated;
        /// <summary>
        /// DeviceDisposing is raised only by the final Release with disposing true, just before the
        /// device is disposed.
        /// </summary>
        public event EventHandler<EventArgs> DeviceDisposing;
        public event EventHandler<EventArgs> DeviceReset;
        public event EventHandler<EventArgs> DeviceResetting;

        #endregion

        #region Metodi

        /// <summary>
        /// Constructor is private, because this is a singleton class:
        /// client controls should use the public AddRef method instead.
        /// </summary>
        XnaGraphicsDeviceService(IntPtr windowHandle, int width, int height)
        {
            m_parameters = new PresentationParameters();
            // A zero or negative client size is clamped to 1, so a 0x300 control still gets a
            // 1x300 back buffer.
            m_parameters.BackBufferWidth = Math.Max(width, 1);
            m_parameters.BackBufferHeight = Math.Max(height, 1);
            m_parameters.BackBufferFormat = SurfaceFormat.Color;
            m_parameters.DepthStencilFormat = DepthFormat.Depth24;
            m_parameters.DeviceWindowHandle = windowHandle;
            m_parameters.PresentationInterval = PresentInterval.Default;
            m_parameters.IsFullScreen = false;
            m_parameters.MultiSampleCount = 2;

            // Crea il dispositivo grafico
            m_graphicsDevice = null;

            // The default adapter is used if it supports XnaBase.ProfiloTipo; otherwise the first
            // adapter in GraphicsAdapter.Adapters that supports it is used.
            if (GraphicsAdapter.DefaultAdapter.IsProfileSupported(XnaBase.ProfiloTipo))
                m_graphicsDevice = new GraphicsDevice(GraphicsAdapter.DefaultAdapter, XnaBase.ProfiloTipo, m_parameters);
            else
            {
                foreach (GraphicsAdapter a in GraphicsAdapter.Adapters)
                {
                    if (a.IsProfileSupported(XnaBase.ProfiloTipo))
                    {
                        m_graphicsDevice = new GraphicsDevice(a, XnaBase.ProfiloTipo, m_parameters);
                        break;
                    }
                }
            }

            // If no adapter reports the profile, a device is still attempted on the default
            // adapter, so the field is not left null by the search.
            if (object.ReferenceEquals(m_graphicsDevice, null))
                m_graphicsDevice = new GraphicsDevice(GraphicsAdapter.DefaultAdapter, XnaBase.ProfiloTipo, m_parameters);
        }

        /// <summary>
        /// Gets a reference to the singleton instance.
        /// </summary>
        public static XnaGraphicsDeviceService AddRef(IntPtr windowHandle, int width, int height)
        {
            // Interlocked.Increment returns the new count, so only the call that takes it from 0
            // to 1 builds a device. Later callers get the same instance, and their handle and size
            // are ignored; the device only grows through ResetDevice. If the count falls to zero
            // and then rises again, a new instance and device are built.
            if (Interlocked.Increment(ref s_referenceCount) == 1)
                s_singletonInstance = new XnaGraphicsDeviceService(windowHandle, width, height);

            return s_singletonInstance;
        }

        /// <summary>
        /// Releases a reference to the singleton instance.
        /// </summary>
        public void Release(bool disposing)
        {
            // When the last client releases their reference,
            // we can dispose of the GraphicsDevice.
            if (Interlocked.Decrement(ref s_referenceCount) == 0)
            {
                // With disposing false, the device is neither disposed nor announced; only the
                // reference is dropped.
                if (disposing)
                {
                    if (!object.ReferenceEquals(DeviceDisposing, null))
                        DeviceDisposing(this, EventArgs.Empty);

                    m_graphicsDevice.Dispose();
                }

                m_graphicsDevice = null;
            }
        }

        /// <summary>
        /// Resets the graphics device to whichever is bigger out of the specified
        /// resolution or its current size. This behavior means the device will
        /// demand-grow to the largest of all its XnaGraphicsDeviceControl clients.
        /// </summary>
        public void ResetDevice(int width, int height)
        {
            // Nulls leave every optional setting and the adapter as they are, so only the size can
            // change.
            ResetDevice(width, height, null, null, null, null, null, null, null);
        }

        public void ResetDevice(int width, int height, GraphicsAdapter ga)
        {
            ResetDevice(width, height, null, null, null, null, null, null, ga);
        }

        /// <summary>
        /// Example: with a current back buffer of 800x600, ResetDevice(640, 720) resets to 800x720,
        /// because each side keeps the larger of its old and requested values.
        /// </summary>
        public void ResetDevice(int width, int height, SurfaceFormat? bbf, DepthFormat? dsf, PresentInterval? pi, int? msc, DisplayOrientation? dor, RenderTargetUsage? rtu, GraphicsAdapter ga)
        {
            // DeviceResetting is raised before any parameter is touched. If Reset then throws,
            // DeviceReset is never raised to match it.
            if (!object.ReferenceEquals(DeviceResetting, null))
                DeviceResetting(this, EventArgs.Empty);

            // Resetting the device with higher resolution if needed
            m_parameters.BackBufferWidth = Math.Max(m_parameters.BackBufferWidth, width);
            m_parameters.BackBufferHeight = Math.Max(m_parameters.BackBufferHeight, height);

            // An optional argument left null keeps its earlier value in m_parameters, and so does
            // any later reset that passes null for it.
            if (bbf.HasValue)
                m_parameters.BackBufferFormat = bbf.Value;

            if (dsf.HasValue)
                m_parameters.DepthStencilFormat = dsf.Value;

            if (pi.HasValue)
                m_parameters.PresentationInterval = pi.Value;

            if (msc.HasValue)
                m_parameters.MultiSampleCount = msc.Value;

            if (dor.HasValue)
                m_parameters.DisplayOrientation = dor.Value;

            if (rtu.HasValue)
                m_parameters.RenderTargetUsage = rtu.Value;

            // With no adapter given, Reset keeps the device's current adapter; otherwise the
            // device is reset onto ga.
            if (object.ReferenceEquals(ga, null))
                m_graphicsDevice.Reset(m_parameters);
            else
                m_graphicsDevice.Reset(m_parameters, ga);

            if (!object.ReferenceEquals(DeviceReset, null))
                DeviceReset(this, EventArgs.Empty);
        }

        #endregion

        #region Proprietà

        /// <summary>
        /// Gets the current graphics device.
        /// </summary>
        public GraphicsDevice GraphicsDevice
        {
            get { return m_graphicsDevice; }
        }

        #endregion
    }

    /// <summary>
    /// Elemento poligono 3d colorato, indicizzato e con vertici.
    /// </summary>
    public sealed class XnaEleIVBPoligono3dColori : XnaEleIndVerBuffer<XnaBase.VertexPositionNormalColor>
    {
        #region variabili d'istanza

        /// <summary>
        /// m_ind holds triangle indices derived from m_pol when the element is constructed; nothing
        /// here recomputes them. m_ab switches three things together: the color goes through
        /// Color.FromNonPremultiplied, the flag passed first to EffVertexColor, and the reorder
        /// level, which becomes 1.
        /// </summary>
        private G3dPolilinea m_pol;
        private int[] m_ind;
        private Color m_col;
        private bool m_eb;
        private bool m_ab;
        private bool m_al;

        #endregion

        #region Metodi statici

        /// <summary>
        /// Crea i triangoli per disegnare il poligono approssimato come la forma più piatta.
        /// </summary>
        private static int[] CalcolaIndici(G3dPolilinea pol)
        {
            // Any exception in the projection or vector math yields null instead of propagating.
            try
            {
                if (object.ReferenceEquals(pol, null))
                    return null;

                // A closed outline is counted without its repeated last point. For example, a
                // square given as 5 points, with the last equal to the first, counts as 4.
                int NumVer = pol.NumVertici;

                // Se la polilinea è chiusa, non considerare l'ultimo vertice ripetuto.
                if (pol[0] == pol[NumVer - 1])
                    NumVer--;

                // Poligono con meno di 3 vertici, non disegnare niente.
                if (NumVer < 3)
                    return null;

                int Ind;

                // Calcola la normale al poligono.
                G3dVettore A = new G3dVettore(pol[0], pol[NumVer / 3]);
                G3dVettore B = new G3dVettore(pol[0], pol[(2 * NumVer) / 3]);
                G3dVettore C = A.ProdVett(B);
                C.Versore();
                double U = Math.Abs(C.u);
                double V = Math.Abs(C.v);
                double W = Math.Abs(C.w);

                // The component with the largest absolute value is the one dropped. If v is
                // largest, the (x, z) plane is used; if u is largest, the (y, z) plane; anything
                // else, including ties, uses the (x, y) plane. For example, a normal of (0, 0, 1)
                // gives the (x, y) plane. Normalizing does not change which component is largest.
                if (V > U && V > W)
                    Ind = 2;
                else if (U > V && U > W)
                    Ind = 1;
                else
                    Ind = 3;

                // A questo punto si trovano i vertici, ma in 2d e senza alcuna distinzione dall'alto in basso.
                G2dPoligono p = new G2dPoligono(NumVer);
                // p[i] is built from pol[i], so the indices returned by the 2D triangulation point
                // straight at the same vertices of the 3D outline.
                for (int i = 0; i < NumVer; ++i)
                {
                    switch (Ind)
                    {
                        case 1:
                            p[i] = new G2dPunto(pol[i].y, pol[i].z);
                            break;
                        case 2:
                            p[i] = new G2dPunto(pol[i].x, pol[i].z);
                            break;
                        case 3:
                        default:
                            p[i] = new G2dPunto(pol[i].x, pol[i].y);
                            break;
                    }
                }

                G2dTriPolIndici ind = new G2dTriPolIndici();

                // If triangulation fails, the message is traced and the element gets null indices
                // instead of an exception.
                try
                {
                    ind.Suddividi(p);
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine(e.Message);
                    return null;
                }

                return ind.Indici();
            }
            catch
            {
                return null;
            }
        }

        #endregion

        #region Metodi

        /// <summary>
        /// The defaults are: no outline, CornflowerBlue, no border, m_ab false, m_al true (set by
        /// the chain at 284), an empty id and EleStato.Nessuno.
        /// </summary>
        public XnaEleIVBPoligono3dColori()
            : this(null, Color.CornflowerBlue, false, false)
        { }

        public XnaEleIVBPoligono3dColori(G3dPolilinea pol, Color col, bool eb, bool ab)
            : this(pol, col, eb, ab, string.Empty)
        { }

        public XnaEleIVBPoligono3dColori(G3dPolilinea pol, Color col, bool eb, bool ab, string eis)
            : this(pol, col, eb, ab, true, eis)
        { }

        public XnaEleIVBPoligono3dColori(G3dPolilinea pol, Color col, bool eb, bool ab, bool al, string eis)
            : this(pol, col, eb, ab, al, eis, XnaBase.EleStato.Nessuno)
        { }

        public XnaEleIVBPoligono3dColori(G3dPolilinea pol, Color col, bool eb, bool ab, bool al, string eis, XnaBase.EleStato st)
            : base(eis, st)
        {
            m_pol = pol;
            // Triangulation happens here, once. A later copy reuses these indices instead of
            // recomputing them.
            m_ind = CalcolaIndici(pol);
            m_col = col;
            m_eb = eb;
            m_ab = ab;
            m_al = al;
        }

        /// <summary>
        /// The outline is cloned through its Clone method, and the index array is copied into a new
        /// array, so the copy's index array is its own.
        /// </summary>
        public XnaEleIVBPoligono3dColori(XnaEleIVBPoligono3dColori xe)
            : base(xe)
        {
            m_pol = object.ReferenceEquals(xe.m_pol, null) ? null : xe.m_pol.Clone();

            if (!object.ReferenceEquals(xe.m_ind, null))
            {
                m_ind = new int[xe.m_ind.Length];
                Array.Copy(xe.m_ind, m_ind, m_ind.Length);
            }

            m_col = xe.m_col;
            m_eb = xe.m_eb;
            m_ab = xe.m_ab;
            m_al = xe.m_al;
        }

        protected override DatiBuffer[] EleIndVerCreaDatiBuffer(GraphicsDevice dev, XnaRisorse ris, XnaBase.OpzDisegno opzd, BufferUsage usage)
        {
            // Without an outline there is no buffer to build.
            if (object.ReferenceEquals(m_pol, null))
                return new DatiBuffer[0];

            Color c = m_ab ? Color.FromNonPremultiplied(m_col.ToVector4()) : m_col;
            VertexBuffer v;
            IndexBuffer i;
            int NumVer;
            int NumTri;

            // The helper fills the vertex buffer, the index buffer and the two counts from the
            // outline and the precomputed indices. Those counts set NumVertices and PrimitiveCount
            // below.
            XnaBase.BCCreaSupPoligono3d(dev, m_pol, m_ind, c, usage, out v, out i, out NumVer, out NumTri);

            DatiBuffer[] db = new DatiBuffer[1];
            db[0] = new DatiBuffer();
            db[0].PrimitiveType = PrimitiveType.TriangleList;
            db[0].BaseVertex = 0;
            db[0].MinVertexIndex = 0;
            db[0].NumVertices = NumVer;
            db[0].StartIndex = 0;
            db[0].PrimitiveCount = NumTri;
            db[0].BufVertexBuffer = v;
            db[0].BufIndexBuffer = i;
            
            // The bounding sphere is built from every outline point, including a repeated closing
            // point. Each point goes through RHPunto, the same conversion used for the border
            // vertices.
            Vector3[] aggVer = new Vector3[m_pol.NumVertici];
            for (int j = 0; j < m_pol.NumVertici; ++j)
                aggVer[j] = XnaBase.RHPunto(m_pol[j]);
            db[0].BoundingSphere = XnaBase.CalcolaSferaCircoscrittaBubble(aggVer, true);
            db[0].Id = string.Empty;

            return db;
        }

        /// <summary>
        /// An identity matrix means the buffer positions are drawn as they are.
        /// </summary>
        protected override Matrix EleIndVerCreaMatriceMondo()
        {
            return Matrix.Identity;
        }

        protected override bool EleIndVerAggiorna(TimeSpan tt, TimeSpan dt)
        {
            return false;
        }

        /// <summary>
        /// CullMode.None draws both faces of the triangles, whichever way the outline's winding
        /// faces the camera.
        /// </summary>
        protected override Effect EleIndImpostaEffetto(XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd, int ind, string id)
        {
            return eff.EffVertexColor(m_ab, m_al, CullMode.None);
        }

        protected override int EleIndLivelloRiordino
        {
            get
            {
                return m_ab ? 1 : 0;
            }
        }

        /// <summary>
        /// The base call draws the filled buffer first, and the border is drawn over it.
        /// </summary>
        protected override void EleDisegna3D(XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd)
        {
            base.EleDisegna3D(eff, ris, opzd);

            // Disegna il bordo
            if (m_eb && m_pol.NumVertici > 2)
            {
                // The array has one slot more than the outline has points, and that last slot
                // repeats the first point so the wireframe closes. For example, 4 points give 5
                // entries, where entry 4 equals entry 0. The border color comes from
                // opzd.ColoreBordo, applied to the fill color.
                VertexPositionColor[] aggVer = new VertexPositionColor[m_pol.NumVertici + 1];

                for (int i = 0; i < m_pol.NumVertici; ++i)
                    aggVer[i] = new VertexPositionColor(XnaBase.RHPunto(m_pol[i]), opzd.ColoreBordo(m_col));

                aggVer[aggVer.Length - 1] = aggVer[0];

                XnaBase.DisegnaWireFramePunti(eff, aggVer);
            }
        }

        public override XnaElemento Clone()
        {
            return new XnaEleIVBPoligono3dColori(this);
        }

        /// <summary>
        /// m_ind is not compared, because it is derived from m_pol; the outline itself is compared
        /// with object.Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(obj, null))
                return false;

            if (!(obj is XnaEleIVBPoligono3dColori))
                return false;

            XnaEleIVBPoligono3dColori e = obj as XnaEleIVBPoligono3dColori;

            if (!object.Equals(m_pol, e.m_pol))
                return false;
            if (m_col != e.m_col)
                return false;
            if (m_eb != e.m_eb)
                return false;
            if (m_ab != e.m_ab)
                return false;
            if (m_al != e.m_al)
                return false;

            return base.Equals(obj);
        }

        /// <summary>
        /// Only the base hash is used. Equal elements must already be equal in the base, so they
        /// still hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion
    }

    /// <summary>
    /// Elemento testo 2D con colori impostabili
    /// </summary>
    public sealed class XnaEleTesto2D : XnaEleTesto2DBase
    {
        #region variabili d'istanza

        /// <summary>
        /// m_cat is the text scale, m_ct the text color and m_cs the background color. The drawing
        /// hooks below return them unchanged.
        /// </summary>
        private float m_cat;
        private Color m_ct;
        private Color m_cs;

        #endregion

        #region Metodi

        /// <summary>
        /// The defaults are: origin, empty text, scale 1, centered, black text on WhiteSmoke.
        /// </summary>
        public XnaEleTesto2D()
            : this(G3dPunto.Zero, string.Empty, 1f)
        { }

        public XnaEleTesto2D(G3dPunto p, string t, float cat)
            : this(p, t, G2d.Allineamento.Centrato, cat, Color.Black, Color.WhiteSmoke)
        { }

        public XnaEleTesto2D(G3dPunto p, string t, float cat, string eis)
            : this(p, t, G2d.Allineamento.Centrato, cat, Color.Black, Color.WhiteSmoke, eis)
        { }

        public XnaEleTesto2D(G3dPunto p, string t, G2d.Allineamento a, float cat, Color ct, Color cs)
            : this(p, t, a, cat, ct, cs, string.Empty)
        { }

        public XnaEleTesto2D(G3dPunto p, string t, G2d.Allineamento a, float cat, Color ct, Color cs, string eis)
            : base(p, t, a, eis)
        {
            m_cat = cat;
            m_ct = ct;
            m_cs = cs;
        }

        public XnaEleTesto2D(XnaEleTesto2D xe)
            : base(xe)
        {
            m_cat = xe.m_cat;
            m_ct = xe.m_ct;
            m_cs = xe.m_cs;
        }

        #endregion

        #region Proprietà

        public float ScalaTesto
        {
            get { return m_cat; }
            set { m_cat = value; }
        }

        public Color ColoreTesto
        {
            get { return m_ct; }
            set { m_ct = value; }
        }

        public Color ColoreSfondoTesto
        {
            get { return m_cs; }
            set { m_cs = value; }
        }

        #endregion

        #region implementazioni

        /// <summary>
        /// opzd is ignored here, so the scale and colors stay as they were set for each element,
        /// whatever the drawing options.
        /// </summary>
        protected override float DisegnoScalaTesto(XnaBase.OpzDisegno opzd)
        {
            return m_cat;
        }

        protected override Color DisegnoColoreTesto(XnaBase.OpzDisegno opzd)
        {
            return m_ct;
        }

        protected override Color DisegnoColoreSfondoTesto(XnaBase.OpzDisegno opzd)
        {
            return m_cs;
        }

        #endregion

        #region Metodi ereditati

        /// <summary>
        /// The scale is compared exactly as a float, so any tiny difference makes two elements
        /// unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(obj, null))
                return false;

            if (!(obj is XnaEleTesto2D))
                return false;

            XnaEleTesto2D e = obj as XnaEleTesto2D;
            if (m_cat != e.m_cat)
                return false;
            if (m_ct != e.m_ct)
                return false;
            if (m_cs != e.m_cs)
                return false;

            return base.Equals(obj);
        }

        /// <summary>
        /// Equals also requires base equality, so hashing on the base alone keeps equal elements
        /// hashing alike.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion
    }
}
