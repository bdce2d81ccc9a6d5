/*
 * Draws a 3D model, looked up by name in the shared resources, placed by an optional
 * transformation and faded by an alpha value. Each per-frame and per-query override finds the
 * model through ris.Modelli.Leggi and quietly does nothing, or returns an empty result, when the
 * name is not found. Drawing, the bounding sphere and ray picking all build the same world matrix:
 * XnaBase.RHMatrice() multiplied by the transformation's M when one is set. EleAggiorna advances
 * that transformation so M follows time before it is used.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MideVan
{
    // Elemento di tipo modello
    public sealed class XnaEleModello : XnaElemento
    {
        // Campi
        private string m_mn;
        /// <summary>
        /// May be null, in which case only RHMatrice() forms the world matrix.
        /// </summary>
        private XnaTrasformazione m_tr;
        /// <summary>
        /// Starts at 1; any value below 1 makes EleOrdinaDistanza treat the element as transparent.
        /// </summary>
        private float m_alpha;

        // Costruttore
        public XnaEleModello()
            :
            this(string.Empty, null)
        {
        }

        // Costruttore
        public XnaEleModello(string mn)
            :
            this(mn, null)
        {
        }

        // Costruttore
        public XnaEleModello(string mn, XnaTrasformazione tr)
            :
            this(mn, tr, string.Empty)
        {
        }

        // Costruttore
        public XnaEleModello(string mn, XnaTrasformazione tr, string eis)
            :
            this(mn, tr, eis, XnaBase.EleStato.Nessuno)
        {
        }

        // Costruttore
        public XnaEleModello(string mn, XnaTrasformazione tr, string eis, XnaBase.EleStato st)
            :
            base(st, eis)
        {
            m_mn = mn;
            m_tr = tr;
            m_alpha = 1.0f;
        }

        // Costruttore di copia
        public XnaEleModello(XnaEleModello xe)
            :
            base(xe)
        {
            m_mn = xe.m_mn;
            // The transformation is cloned so the copy does not share and mutate the source's
            // transformation; null stays null.
            if (Object.ReferenceEquals(xe.m_tr, null)) {
                m_tr = null;
            } else {
                m_tr = xe.m_tr.Clone();
            }
            m_alpha = xe.m_alpha;
        }

        #region Proprieta

        // Nome
        public string Nome
        {
            get
            {
                return m_mn;
            }
            set
            {
                m_mn = value;
            }
        }

        // Trasformazione
        public XnaTrasformazione Trasformazione
        {
            get
            {
                return m_tr;
            }
            set
            {
                m_tr = value;
            }
        }

        // Alpha
        public float Alpha
        {
            get
            {
                return m_alpha;
            }
            set
            {
                m_alpha = value;
            }
        }

        // Termina proprieta
        #endregion

        #region Funzioni virtuali

        // Richiede se l'elemento ha limiti piu' precisi dei proprio spaziali
        protected override bool EleHaLimiti
        {
            get
            {
                // Always true, so bounds come from the model via EleSferaCircoscritta rather than
                // only the base element's own.
                return true;
            }
        }

        // Inizializza l'elemento
        protected override void EleInizializza(GraphicsDevice dev, XnaBase.OpzDisegno opzd)
        {
        }

        // Crea le risorse
        protected override void EleCreaRisorse(GraphicsDevice dev, XnaRisorse ris, XnaBase.OpzDisegno opzd)
        {
        }

        // Distrugge le risorse
        protected override void EleDistruggiRisorse()
        {
        }

        // Aggiorna l'elemento
        protected override void EleAggiorna(TimeSpan tt, TimeSpan dt, XnaBase.OpzDisegno opzd)
        {
            // Updating here lets the transformation's matrix M reflect elapsed time before
            // EleDisegna3D or picking read it.
            if (!Object.ReferenceEquals(m_tr, null)) {
                m_tr.Aggiorna(tt, dt, opzd);
            }
        }

        // Disegna l'elemento in 2D
        protected override void EleDisegna2D(SpriteBatch sb, XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd)
        {
        }

        // Disegna l'elemento in 3D
        protected override void EleDisegna3D(XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd)
        {
            XnaModello m;
            // An unknown or empty model name draws nothing and raises no error.
            if (!ris.Modelli.Leggi(m_mn, out m)) {
                return;
            }
            // With XNA row vectors, RHMatrice() is applied to the vertices first and the
            // transformation second.
            Matrix mm = XnaBase.RHMatrice();
            if (!Object.ReferenceEquals(m_tr, null)) {
                mm *= m_tr.M;
            }
            eff.MatriceMondo = mm;
            m.Disegna3D(eff, ris, m_alpha, opzd);
        }

        // Calcola la sfera circoscritta all'elemento
        protected override BoundingSphere EleSferaCircoscritta(XnaRisorse ris)
        {
            XnaModello m;
            if (!ris.Modelli.Leggi(m_mn, out m)) {
                // Missing model gives a default sphere: centre at the origin, radius zero.
                return new BoundingSphere();
            }
            Matrix mm = XnaBase.RHMatrice();
            if (!Object.ReferenceEquals(m_tr, null)) {
                mm *= m_tr.M;
            }
            // Same world matrix as drawing, so the sphere matches where the model appears.
            return m.SferaCircoscritta().Transform(mm);
        }

        // Richiede l'ordinamento di un elemento
        protected override void EleOrdinaDistanza(Vector3 p, Vector3 v, XnaRisorse ris, out float d, out int ili)
        {
            // Base supplies distance and index; ili is only raised to 1 here. For example, an
            // opaque model with alpha 0.5 gets ili = 1. A missing model keeps the base values.
            base.EleOrdinaDistanza(p, v, ris, out d, out ili);
            XnaModello m;
            if (ris.Modelli.Leggi(m_mn, out m)) {
                if (!m.Opaco() || (m_alpha < 1.0f)) {
                    ili = 1;
                }
            }
        }

        // Calcola l'intersezione tra un elemento ed un raggio
        protected override bool EleIntersecaRaggio(Ray r, bool cc, bool vic, float toll, Predicate<XnaElemento> pred, XnaRisorse ris, out Vector3 pi, out string ie)
        {
            XnaModello m;
            if (!ris.Modelli.Leggi(m_mn, out m)) {
                pi = Vector3.Zero;
                ie = string.Empty;
                return false;
            }

            // Aggiusto il test se richiesto
            if (cc) {
                return base.EleIntersecaRaggio(r, true, vic, toll, pred, ris, out pi, out ie);
            }

            // Effettuo un test base
            if (!base.EleIntersecaRaggio(r, true, vic, toll, pred, ris, out pi, out ie)) {
                return false;
            }

            // Trasformo il raggio per la verifica
            Matrix mm = XnaBase.RHMatrice();
            if (!Object.ReferenceEquals(m_tr, null)) {
                mm *= m_tr.M;
            }
            // The model receives the untransformed ray together with the world matrix and computes
            // the hit point itself.
            if (m.IntersecaRaggio(r, mm, out pi)) {
                ie = InfoStringa;
                return true;
            }
            // The base call may have filled pi and ie, so they are reset on a miss.
            pi = Vector3.Zero;
            ie = string.Empty;
            return false;
        }

        // Termina funzioni virtuali
        #endregion

        // Clona l'oggetto
        public override XnaElemento Clone()
        {
            return new XnaEleModello(this);
        }

        // Uguaglianza
        public override bool Equals(object obj)
        {
            if (Object.ReferenceEquals(obj, null)) {
                return false;
            }
            if (!(obj is XnaEleModello)) {
                return false;
            }
            XnaEleModello o = obj as XnaEleModello;
            if (m_mn != o.m_mn) {
                return false;
            }
            // Object.Equals treats two null transformations as equal and otherwise defers to the
            // transformation's Equals.
            if (!Object.Equals(m_tr, o.m_tr)) {
                return false;
            }
            // Exact float comparison: alphas differing by any amount make the elements unequal.
            if (m_alpha != o.m_alpha) {
                return false;
            }
            return base.Equals(obj);
        }

        // Hash code
        public override int GetHashCode()
        {
            // Equal elements must also pass base.Equals, so using only the base hash keeps hashing
            // consistent with Equals.
            return base.GetHashCode();
        }
    }
}
