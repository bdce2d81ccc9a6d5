/*
 * Serves as a base Windows Forms control that draws through a graphics device obtained from
 * XnaGraphicsDeviceService. When the handle is created outside design mode, it takes a reference
 * to the device, registers it as IGraphicsDeviceService, runs Initialize and then LoadContent, and
 * starts a stopwatch. Each paint grows the shared back buffer if needed and sets a viewport inside
 * the margins. It then calls Update with the total time and the time since the last paint, then
 * Draw, then Present. Dispose unloads content before releasing the device reference.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Graphics;

namespace MideVan
{
    /// <summary>
    /// Controllo di base che disegna con il GraphicsDevice condiviso da XnaGraphicsDeviceService.
    /// </summary>
    public abstract class XnaGraphicsDeviceControl : Control
    {
        #region Variabili d'istanza

        /// <summary>
        /// Null until the handle is created outside design mode, and null again after Dispose; the
        /// GraphicsDevice property returns null in those states.
        /// </summary>
        XnaGraphicsDeviceService m_gds;
        XnaServiceContainer m_ser = new XnaServiceContainer();
        SpriteBatch m_sb;
        /// <summary>
        /// Runs from device creation. m_tul keeps the total time at the previous paint, so the
        /// elapsed time can be worked out.
        /// </summary>
        Stopwatch m_cro = new Stopwatch();
        TimeSpan m_tul = TimeSpan.Zero;

        #endregion

        #region Proprietà

        public GraphicsDevice GraphicsDevice
        {
            get { return object.ReferenceEquals(m_gds, null) ? null : m_gds.GraphicsDevice; }
        }

        public XnaServiceContainer Services
        {
            get { return m_ser; }
        }

        public SpriteBatch SpriteBatch
        {
            get { return m_sb; }
        }

        /// <summary>
        /// Pixel lasciati fuori dal viewport su ogni lato.
        /// </summary>
        protected virtual int ViewportMargins
        {
            get { return 0; }
        }

        #endregion

        #region Metodi

        protected override void OnHandleCreated(EventArgs e)
        {
            // The null check stops a second handle creation from taking another device reference;
            // in design mode no device is created at all.
            if (!DesignMode && object.ReferenceEquals(m_gds, null))
            {
                m_gds = XnaGraphicsDeviceService.AddRef(Handle, ClientSize.Width, ClientSize.Height);
                m_ser.AddService<IGraphicsDeviceService>(m_gds);
                // Initialize runs before LoadContent. The base LoadContent creates the
                // SpriteBatch, so an override that skips the base call leaves SpriteBatch null.
                Initialize();
                LoadContent();
                m_cro.Start();
            }
            base.OnHandleCreated(e);
        }

        protected override void Dispose(bool disposing)
        {
            // UnloadContent runs while the device is still held, before Release.
            if (!object.ReferenceEquals(m_gds, null))
            {
                UnloadContent();
                m_gds.Release(disposing);
                m_gds = null;
            }
            base.Dispose(disposing);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            GraphicsDevice gd = GraphicsDevice;
            if (object.ReferenceEquals(gd, null))
            {
                base.OnPaint(e);
                return;
            }

            // The shared back buffer only grows, to fit the largest control.
            Size cs = ClientSize;
            // The reset happens only when the control is larger than the buffer; a smaller control
            // draws into part of it through the viewport.
            if (cs.Width > gd.PresentationParameters.BackBufferWidth || cs.Height > gd.PresentationParameters.BackBufferHeight)
                m_gds.ResetDevice(cs.Width, cs.Height);

            int m = ViewportMargins;
            // The viewport is at least 1x1 even when the margins exceed the size. For example, a
            // width of 100 with margins of 10 gives 80.
            gd.Viewport = new Viewport(m, m, Math.Max(cs.Width - 2 * m, 1), Math.Max(cs.Height - 2 * m, 1));

            // On the first paint, m_tul is zero, so the elapsed time equals the time since the
            // stopwatch started.
            TimeSpan tt = m_cro.Elapsed;
            Update(tt, tt - m_tul);
            m_tul = tt;
            Draw();
            gd.Present();
        }

        /// <summary>
        /// Lo sfondo lo disegna Draw; senza device (in progettazione) si disegna quello di Windows Forms.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            if (object.ReferenceEquals(GraphicsDevice, null))
                base.OnPaintBackground(pevent);
        }

        protected virtual void Initialize()
        {
        }

        protected virtual void LoadContent()
        {
            // This relies on the device already existing, which OnHandleCreated guarantees by
            // calling it after AddRef.
            m_sb = new SpriteBatch(GraphicsDevice);
        }

        protected virtual void UnloadContent()
        {
            if (!object.ReferenceEquals(m_sb, null))
                m_sb.Dispose();
            // Setting the field to null makes a second call do nothing.
            m_sb = null;
        }

        protected virtual void Update(TimeSpan total, TimeSpan elapsed)
        {
        }

        protected virtual void Draw()
        {
        }

        protected void GetDeviceParams(out SurfaceFormat bbf, out DepthFormat dsf, out PresentInterval pi, out int msc, out Microsoft.Xna.Framework.DisplayOrientation dor, out RenderTargetUsage rtu)
        {
            // This needs the device to exist; before the handle is created, or after Dispose,
            // GraphicsDevice is null.
            PresentationParameters pp = GraphicsDevice.PresentationParameters;
            bbf = pp.BackBufferFormat;
            dsf = pp.DepthStencilFormat;
            pi = pp.PresentationInterval;
            msc = pp.MultiSampleCount;
            dor = pp.DisplayOrientation;
            rtu = pp.RenderTargetUsage;
        }

        /// <summary>
        /// Un valore null lascia quello attuale; false se il reset non riesce.
        /// </summary>
        protected bool SetDeviceParams(SurfaceFormat? bbf, DepthFormat? dsf, PresentInterval? pi, int? msc, Microsoft.Xna.Framework.DisplayOrientation? dor, RenderTargetUsage? rtu)
        {
            try
            {
                // Any exception from the reset is written to Trace, and the method returns false
                // instead of passing it on.
                m_gds.ResetDevice(ClientSize.Width, ClientSize.Height, bbf, dsf, pi, msc, dor, rtu, null);
                Invalidate();
                return true;
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
                return false;
            }
        }

        protected bool SetDeviceAdapter(int i)
        {
            // An index outside GraphicsAdapter.Adapters returns false without touching the device.
            if (i < 0 || i >= GraphicsAdapter.Adapters.Count)
                return false;
            try
            {
                m_gds.ResetDevice(ClientSize.Width, ClientSize.Height, GraphicsAdapter.Adapters[i]);
                Invalidate();
                return true;
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
                return false;
            }
        }

        #endregion
    }
}
