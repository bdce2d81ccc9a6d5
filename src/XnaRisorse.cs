/*
 * Keeps the graphics assets used for drawing. A ContentManager loads Model and SpriteFont assets
 * by name into sorted, name-keyed lists, a default bitmap font and a white 1x1 texture are created
 * on demand, and two further collections are held in m_xmd and m_t2d. Inizializza, CreaRisorse and
 * DistruggiRisorse pass the device lifecycle on to both collections, and CreaRisorse also builds
 * the defaults when they are absent. DistruggiRisorse drops the defaults so that a later
 * CreaRisorse or accessor call rebuilds them, and Svuota releases everything loaded through the
 * content manager.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace MideVan
{
    [Serializable]
    public sealed class XnaRisorse
    {
        internal XnaRisorse(IServiceProvider sp) :
            this(sp, string.Empty)
        {
        }

        internal XnaRisorse(IServiceProvider sp, string dr)
        {
            // A null, empty or nonexistent directory falls back to a ContentManager with its
            // default root, so a bad path does not fail construction.
            if (string.IsNullOrEmpty(dr) || !Directory.Exists(dr))
                m_cm = new ContentManager(sp);
            else
                m_cm = new ContentManager(sp, dr);
            m_mod = new SortedList<string, Model>();
            m_fon = new SortedList<string, SpriteFont>();
            m_dfon = null;
            m_pix1x1 = null;
            m_xmd = new XnaInsModelli();
            m_t2d = new XnaInsTexture2d();
        }

        internal XnaRisorse(XnaRisorse e)
        {
            // The copy gets a new ContentManager on the same services and root, but its model and
            // font lists start empty and its default font is rebuilt on demand. Only the 1x1
            // texture is copied, by reading its single pixel onto the same device.
            if (string.IsNullOrEmpty(e.m_cm.RootDirectory) || !Directory.Exists(e.m_cm.RootDirectory))
                m_cm = new ContentManager(e.m_cm.ServiceProvider);
            else
                m_cm = new ContentManager(e.m_cm.ServiceProvider, e.m_cm.RootDirectory);
            m_mod = new SortedList<string, Model>();
            m_fon = new SortedList<string, SpriteFont>();
            m_dfon = null;
            m_pix1x1 = null;
            if (!ReferenceEquals(e.m_pix1x1, null))
            {
                m_pix1x1 = new Texture2D(e.m_pix1x1.GraphicsDevice, 1, 1, false, SurfaceFormat.Color);
                Color[] t = new Color[1];
                e.m_pix1x1.GetData(t);
                m_pix1x1.SetData(t);
            }
            m_xmd = new XnaInsModelli(e.m_xmd);
            m_t2d = new XnaInsTexture2d(e.m_t2d);
        }

        /// <summary>
        /// Indexes follow the sorted key order, not the insertion order; an out-of-range index
        /// throws, as does an unknown name in the string overload.
        /// </summary>
        public Model ModelLeggi(int ind)
        {
            return m_mod.Values[ind];
        }

        public Model ModelLeggi(string name)
        {
            return m_mod[name];
        }

        public SpriteFont FontLeggi(int ind)
        {
            return m_fon.Values[ind];
        }

        public SpriteFont FontLeggi(string name)
        {
            return m_fon[name];
        }

        public XnaFontDaBitmap DefaultFont()
        {
            // If no device is available or no font can be built, m_dfon stays null and the next
            // call tries again.
            if (Equals(m_dfon, null))
                m_dfon = CreaDefaultFont(null);
            return m_dfon;
        }

        public Texture2D DefaultTexture1x1()
        {
            if (ReferenceEquals(m_pix1x1, null))
                m_pix1x1 = CreaDefaultTexture1x1(null);
            return m_pix1x1;
        }

        public bool ModelEsiste(string name)
        {
            return m_mod.ContainsKey(name);
        }

        public bool FontEsiste(string name)
        {
            return m_fon.ContainsKey(name);
        }

        public bool ModelAggiungi(string name)
        {
            // A null result means the load failed and was traced; a name already in the list makes
            // SortedList.Add throw.
            Model mo = Aggiungi<Model>(name);
            if (ReferenceEquals(mo, null))
                return false;
            m_mod.Add(name, mo);
            return true;
        }

        public bool FontAggiungi(string name)
        {
            SpriteFont sf = Aggiungi<SpriteFont>(name);
            if (ReferenceEquals(sf, null))
                return false;
            m_fon.Add(name, sf);
            return true;
        }

        internal XnaInsModelli Modelli { get { return m_xmd; } }

        /// <summary>
        /// The lists are cleared together with Unload because Unload releases the assets they
        /// reference. The default font and texture are not loaded through m_cm, so they are kept.
        /// </summary>
        internal void Svuota()
        {
            m_mod.Clear();
            m_fon.Clear();
            m_cm.Unload();
            m_xmd.Svuota();
            m_t2d.Svuota();
        }

        internal XnaInsTexture2d Texture2d { get { return m_t2d; } }

        internal void Inizializza(GraphicsDevice dev, XnaBase.OpzDisegno opzd)
        {
            m_xmd.Inizializza(dev, opzd);
            m_t2d.Inizializza(dev, opzd);
        }

        internal void CreaRisorse(GraphicsDevice dev, XnaBase.OpzDisegno opzd)
        {
            if (Equals(m_dfon, null))
                m_dfon = CreaDefaultFont(dev);
            if (ReferenceEquals(m_pix1x1, null))
                m_pix1x1 = CreaDefaultTexture1x1(dev);
            m_xmd.CreaRisorse(dev, opzd);
            m_t2d.CreaRisorse(dev, opzd);
        }

        internal void DistruggiRisorse()
        {
            if (!ReferenceEquals(m_dfon, null))
            {
                m_dfon.DistruggiRisorse();
                m_dfon = null;
            }
            if (!ReferenceEquals(m_pix1x1, null))
            {
                m_pix1x1.Dispose();
                m_pix1x1 = null;
            }
            m_xmd.DistruggiRisorse();
            m_t2d.DistruggiRisorse();
        }

        private T Aggiungi<T>(string name)
        {
            T o = default(T);
            try
            {
                // Any load failure is written to Trace and swallowed, leaving default(T), which is
                // null for the Model and SpriteFont callers.
                o = m_cm.Load<T>(name);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }
            return o;
        }

        private XnaFontDaBitmap CreaDefaultFont(GraphicsDevice dev)
        {
            // A null device is looked up from the content manager's services; without one, no font
            // is made.
            if (ReferenceEquals(dev, null))
                dev = XnaBase.RecuperaDevice(m_cm.ServiceProvider);
            if (ReferenceEquals(dev, null))
                return null;

            XnaFontDaBitmap fon = new XnaFontDaBitmap();
            // The candidate font names are tried in order on the same object, and the first one
            // that CreaRisorse accepts is returned; the result is null if all three fail.
            if (fon.CreaRisorse(dev, "miramonte"))
                return fon;
            if (fon.CreaRisorse(dev, "arial"))
                return fon;
            if (fon.CreaRisorse(dev, "timesnewroman"))
                return fon;
            return null;
        }

        private Texture2D CreaDefaultTexture1x1(GraphicsDevice dev)
        {
            if (ReferenceEquals(dev, null))
                dev = XnaBase.RecuperaDevice(m_cm.ServiceProvider);
            if (ReferenceEquals(dev, null))
                return null;

            Texture2D tx = new Texture2D(dev, 1, 1, false, SurfaceFormat.Color);
            tx.SetData(new Color[] { Color.White });
            return tx;
        }

        private ContentManager m_cm;
        private SortedList<string, Model> m_mod;
        private SortedList<string, SpriteFont> m_fon;
        private XnaFontDaBitmap m_dfon;
        private Texture2D m_pix1x1;
        private XnaInsModelli m_xmd;
        private XnaInsTexture2d m_t2d;
    }
}
