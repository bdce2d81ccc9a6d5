using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MideVan
{
    //// Trasformazioni


    /// <summary>
    /// Classe astratta che rappresenta una trasformazione generica che può subire un oggetto XnaBase.
    /// </summary>
    [Serializable]
    public abstract class XnaTrasformazione : ICloneable
    {
        /// <summary>
        /// Classe che rappresenta i dati per una trasformazione di tipo scala-rotazione-traslazione (srt).
        /// </summary>
        public sealed class DatiSrt
        {
            Vector3 m_s; // scala
            Quaternion m_r; // rotazione
            Vector3 m_t; // traslazione
            /// <summary>
            /// Costruisce un oggetto di dati srt neutrale.
            /// </summary>
            public DatiSrt()
            {
                // The neutral state is unit scale, the identity quaternion (w = 1) and zero
                // translation, so CreaMatrice returns the identity for any pivot.
                m_s = new Vector3(1, 1, 1);
                m_r = new Quaternion(0, 0, 0, 1);
                m_t = new Vector3(0, 0, 0);
            }
            /// <summary>
            /// Costruisce un oggetto di dati srt come copia di un altro.
            /// </summary>
            /// <param name="d">Oggetto da copiare.</param>
            public DatiSrt(DatiSrt d)
            {
                // Vector3 and Quaternion are structs, so these assignments copy the values and the
                // copy shares no state with d.
                m_s = d.m_s;
                m_r = d.m_r;
                m_t = d.m_t;
            }
            /// <summary>
            /// Imposta la scala dell'oggetto srt.
            /// </summary>
            /// <param name="sx">Scala x.</param>
            /// <param name="sy">Scala y.</param>
            /// <param name="sz">Scala z.</param>
            public void ImpostaScala(double sx, double sy, double sz)
            {
                // Converts from right-handed input to the XNA frame: input z maps to XNA y and
                // input y maps to XNA z. Scale has no sign, so no axis is negated, unlike
                // translation.
                m_s = new Vector3(Convert.ToSingle(sx), Convert.ToSingle(sz), Convert.ToSingle(sy));
            }
            /// <summary>
            /// Imposta la rotazione sull'asse dell'oggetto srt.
            /// </summary>
            /// <param name="n">Asse di rotazione.</param>
            /// <param name="t">Angolo di rotazione.</param>
            public void ImpostaRotazione(G3dVettore n, double t)
            {
                // The axis goes through the same right-handed conversion as points, so a rotation
                // given about an input axis turns about the matching XNA axis.
                Vector3 nn = MideVan.XnaBase.RHVettore(n);
                // CreateFromAxisAngle expects a unit axis, so the axis is normalized first. A
                // zero-length axis gives no valid direction.
                nn.Normalize();
                // The angle is taken as radians, as XNA expects.
                m_r = Quaternion.CreateFromAxisAngle(nn, Convert.ToSingle(t));
            }
            /// <summary>
            /// Imposta la rotazione specificando yaw-pitch-roll dell'oggetto srt.
            /// </summary>
            /// <param name="rx">Yaw.</param>
            /// <param name="ry">Pitch.</param>
            /// <param name="rz">Roll.</param>
            public void ImpostaRotazione(double rx, double ry, double rz)
            {
                // XNA takes yaw, pitch, roll in that order. Here yaw gets -rz, pitch gets rx and
                // roll gets ry, which matches the axis swap and the negation used for translation,
                // so the documented parameter names do not line up with the XNA parameters.
                m_r = Quaternion.CreateFromYawPitchRoll(Convert.ToSingle(-rz), Convert.ToSingle(rx), Convert.ToSingle(ry));
            }
            /// <summary>
            /// Imposta la traslazione dell'oggetto srt.
            /// </summary>
            /// <param name="tx">Traslazione x.</param>
            /// <param name="ty">Traslazione y.</param>
            /// <param name="tz">Traslazione z.</param>
            public void ImpostaTraslazione(double tx, double ty, double tz)
            {
                // Same axis swap as the scale, but input z is negated into XNA y to keep
                // handedness. For example (1, 2, 3) becomes (1, -3, 2).
                m_t = new Vector3(Convert.ToSingle(tx), Convert.ToSingle(-tz), Convert.ToSingle(ty));
            }
            /// <summary>
            /// Crea la matrice che l'oggetto srt rappresenta supponendo che avvenga in un certo pivot.
            /// </summary>
            /// <param name="pp">Pivot.</param>
            /// <returns>Matrice creata.</returns>
            internal Matrix CreaMatrice(Vector3 pp)
            {
                Matrix ms = Matrix.CreateScale(m_s);
                Matrix mr = Matrix.CreateFromQuaternion(m_r);
                Matrix mt = Matrix.CreateTranslation(m_t);
                // se c'è un pivot non nullo allora lo usa
                if (pp.LengthSquared() > 0.001f)
                {
                    Matrix mo = Matrix.CreateTranslation(-pp);
                    Matrix mo1 = Matrix.CreateTranslation(pp);
                    // Scale and rotation are conjugated with the pivot: move the pivot to the
                    // origin, apply, move back. Translation is not conjugated, since shifting by a
                    // fixed offset gives the same result wherever the pivot is.
                    ms = (mo * ms) * mo1;
                    mr = (mo * mr) * mo1;
                }
                // XNA uses row vectors, so the left matrix acts first: scale, then rotation, then
                // translation. Swapping the order would rotate or scale the translation offset as
                // well.
                return (ms * mr) * mt;
            }
            /// <summary>
            /// Confronta scala, rotazione e traslazione con un altro oggetto srt.
            /// </summary>
            /// <param name="obj">Altro oggetto.</param>
            public override bool Equals(object obj)
            {
                DatiSrt d = obj as DatiSrt;
                return d != null && m_s.Equals(d.m_s) && m_r.Equals(d.m_r) && m_t.Equals(d.m_t);
            }
            public override int GetHashCode()
            {
                return m_s.GetHashCode() ^ m_r.GetHashCode() ^ m_t.GetHashCode();
            }
        }
        /// <summary>
        /// Stored already in XNA coordinates. Centro converts this value both ways, and Pivot hands
        /// it out unconverted for CreaMatrice.
        /// </summary>
        Vector3 m_c; // posizione del centro dei pivot di base relativo all'origine della scena
        /// <summary>
        /// Matrice che rappresenta la trasformazione.
        /// </summary>
        internal abstract Matrix M { get; }
        /// <summary>
        /// Impone alla trasformazione di aggiornare il proprio stato.
        /// </summary>
        /// <param name="tt">Tempo trascorso.</param>
        /// <param name="dt">Tempo da ultimo aggiornamento.</param>
        /// <param name="opzd">Opzioni di disegno.</param>
        internal abstract void Aggiorna(TimeSpan tt, TimeSpan dt, XnaBase.OpzDisegno opzd);
        /// <summary>
        /// Funzione di clonazione derivata dall'implementazione ICloneable che le classi derivate sono tenute a implementare.
        /// </summary>
        public abstract XnaTrasformazione Clone();
        /// <summary>
        /// Centro dei pivot di base della trasformazione, che viene inserita in un nodo di una scena.
        /// </summary>
        public G3dPunto Centro
        {
            get
            {
                return XnaBase.RHPunto(m_c);
            }
            protected set
            {
                // The setter converts the right-handed point into XNA coordinates. Subclasses must
                // set the centre through here so the stored value stays in XNA coordinates.
                m_c = XnaBase.RHPunto(value);
            }
        }
        /// <summary>
        /// Restituisce il centro dei pivot di base, da passare alla classe DatiSrt per usi interni.
        /// </summary>
        protected Vector3 Pivot
        {
            get
            {
                return m_c;
            }
        }
        /// <summary>
        /// Costruisce una trasformazione neutrale con centro dei pivot nell'origine della scena.
        /// </summary>
        protected XnaTrasformazione()
        {
            m_c = Vector3.Zero;
        }
        /// <summary>
        /// Costruisce una trasformazione neutrale con pivot centrato nel punto dato.
        /// </summary>
        /// <param name="c">Punto centro dei pivot.</param>
        protected XnaTrasformazione(G3dPunto c)
        {
            m_c = XnaBase.RHPunto(c);
        }
        /// <summary>
        /// Costruisce una trasformazione come copia dei dati di un'altra
        /// </summary>
        /// <param name="e">Oggetto da copiare.</param>
        protected XnaTrasformazione(XnaTrasformazione e)
        {
            m_c = e.m_c;
        }
        /// <summary>
        /// Confronta se un'altro oggetto è uguale a quello attuale.
        /// Il controllo avviene confrontando il centro dei pivot.
        /// </summary>
        /// <param name="obj">Altro oggetto.</param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(obj, null)) // x != null
            {
                return false;
            }
            if (!(obj is XnaTrasformazione)) // x is XnaTrasformazione
            {
                return false;
            }
            XnaTrasformazione t = obj as XnaTrasformazione;
            // Vector3 compares components exactly, so centres that differ only by float rounding
            // count as different.
            if (m_c != t.m_c)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Restituisce l'HashCode della trasformazione
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The hash is based on the reference while Equals compares values. Two equal
            // transformations can therefore give different hash codes, which affects hashed
            // collections.
            return base.GetHashCode();
        }
        /// <summary>
        /// Implementazione esplicita di ICloneable che richiama Clone.
        /// </summary>
        /// <returns></returns>
        object ICloneable.Clone()
        {
            return this.Clone(); // Come Clone
        }
    }
    /// <summary>
    /// Classe di definizione delle trasformazioni fisse.
    /// </summary>
    public sealed class XnaTrFissa : XnaTrasformazione
    {
        DatiSrt m_srt;
        /// <summary>
        /// Costruisce una trasformazione neutrale fissa.
        /// </summary>
        public XnaTrFissa()
        {
            m_srt = new DatiSrt();
        }
        /// <summary>
        /// Costruisce una trasformazione fissa come copia di un'altra.
        /// </summary>
        /// <param name="tr">Oggetto da copiare.</param>
        public XnaTrFissa(XnaTrFissa tr) : base(tr)
        {
            // The srt data is copied so that later changes to the clone do not affect the source.
            m_srt = new DatiSrt(tr.m_srt);
        }
        /// <summary>
        /// Imposta la scala della trasformazione.
        /// </summary>
        /// <param name="sx">Scala x.</param>
        /// <param name="sy">Scala y.</param>
        /// <param name="sz">Scala z.</param>
        public void ImpostaScala(double sx, double sy, double sz)
        {
            m_srt.ImpostaScala(sx, sy, sz);
        }
        /// <summary>
        /// Imposta la rotazione sull'asse della trasformazione.
        /// </summary>
        /// <param name="n">Asse di rotazione.</param>
        /// <param name="t">Angolo di rotazione.</param>
        public void ImpostaRotazione(G3dVettore n, double t)
        {
            m_srt.ImpostaRotazione(n, t);
        }
        /// <summary>
        /// Imposta la rotazione specificando yaw-pitch-roll della trasformazione.
        /// </summary>
        /// <param name="rx">Yaw.</param>
        /// <param name="ry">Pitch.</param>
        /// <param name="rz">Roll.</param>
        public void ImpostaRotazione(double rx, double ry, double rz)
        {
            m_srt.ImpostaRotazione(rx, ry, rz);
        }
        /// <summary>
        /// Imposta la traslazione della trasformazione.
        /// </summary>
        /// <param name="tx">Traslazione x.</param>
        /// <param name="ty">Traslazione y.</param>
        /// <param name="tz">Traslazione z.</param>
        public void ImpostaTraslazione(double tx, double ty, double tz)
        {
            m_srt.ImpostaTraslazione(tx, ty, tz);
        }
        /// <summary>
        /// Trasformazione corrispondente in matrice.
        /// </summary>
        internal override Matrix M
        {
            get
            {
                return m_srt.CreaMatrice(this.Pivot);
            }
        }
        /// <summary>
        /// Aggiorna la trasformazione.
        /// </summary>
        /// <param name="tt">Tempo trascorso.</param>
        /// <param name="dt">Tempo da ultimo aggiornamento.</param>
        /// <param name="opzd">Opzioni di disegno.</param>
        internal override void Aggiorna(TimeSpan tt, TimeSpan dt, XnaBase.OpzDisegno opzd)
        {
            // fissa, non fa nulla
        }
        /// <summary>
        /// Funzione di clonazione dell'oggetto.
        /// </summary>
        public override XnaTrasformazione Clone()
        {
            return new XnaTrFissa(this); // Copia
        }
        /// <summary>
        /// Confronta se un'altro oggetto è uguale a quello attuale.
        /// Il controllo avviene confrontando l'oggetto srt e la base.
        /// </summary>
        /// <param name="obj">Altro oggetto.</param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(obj, null)) // x != null
            {
                return false;
            }
            if (!(obj is XnaTrFissa)) // x is XnaTrFissa
            {
                return false;
            }
            XnaTrFissa t = obj as XnaTrFissa;
            // DatiSrt compares its scale, rotation and translation, so a clone equals its source.
            if (!object.Equals(m_srt, t.m_srt))
            {
                return false;
            }
            return base.Equals(obj);
        }
        /// <summary>
        /// Restituisce l'HashCode della trasformazione fissa.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
    /// <summary>
    /// Classe di definizione di trasformazioni animate.
    /// </summary>
    public sealed class XnaTrAnimata : XnaTrasformazione
    {
        DatiSrt m_srt;
        /// <summary>
        /// The callback receives total seconds, the seconds since the last update, and the srt data
        /// it mutates in place. When it is null the transformation stays at its last state.
        /// </summary>
        Action<double, double, DatiSrt> m_at;
        /// <summary>
        /// Costruisce una trasformazione neutrale animata.
        /// </summary>
        public XnaTrAnimata()
        {
            m_srt = new DatiSrt();
            m_at = null;
        }
        /// <summary>
        /// Costruisce una trasformazione animata come copia di un'altra.
        /// </summary>
        /// <param name="tr"></param>
        public XnaTrAnimata(XnaTrAnimata tr) : base(tr)
        {
            m_srt = new DatiSrt(tr.m_srt);
            // The delegate is shared, not copied, so the clone and the source run the same
            // animation on their own srt data. This keeps ReferenceEquals on m_at true between
            // them.
            m_at = tr.m_at;
        }
        /// <summary>
        /// Oggetto che descrive l'animazione di una trasformazione..
        /// </summary>
        public Action<double, double, DatiSrt> Animazione
        {
            get
            {
                return m_at;
            }
            set
            {
                m_at = value;
            }
        }
        /// <summary>
        /// Trasformazione corrispondente in matrice.
        /// </summary>
        internal override Matrix M
        {
            get
            {
                // The matrix is rebuilt on every read and not cached, so changes made by the
                // animation are picked up immediately.
                return m_srt.CreaMatrice(this.Pivot);
            }
        }
        /// <summary>
        /// Aggiorna la trasformazione.
        /// </summary>
        /// <param name="tt">Tempo trascorso.</param>
        /// <param name="dt">Tempo da ultimo aggiornamento.</param>
        /// <param name="opzd">Opzioni di disegno.</param>
        internal override void Aggiorna(TimeSpan tt, TimeSpan dt, XnaBase.OpzDisegno opzd)
        {
            if (object.ReferenceEquals(m_at, null))
            {
                return;
            }
            // The callback mutates m_srt in place, so M reflects the new state only after Aggiorna
            // has run for the frame.
            m_at.Invoke(tt.TotalSeconds, dt.TotalSeconds, m_srt);
        }
        /// <summary>
        /// Funzione di clonazione dell'oggetto.
        /// </summary>
        public override XnaTrasformazione Clone()
        {
            return new XnaTrAnimata(this); // Copia
        }
        /// <summary>
        /// Confronta se un'altro oggetto è uguale a quello attuale.
        /// Il controllo avviene confrontando l'oggetto srt, il puntatore alla funzione di animazione e la base.
        /// </summary>
        /// <param name="obj">Altro oggetto.</param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(obj, null)) // x != null
            {
                return false;
            }
            if (!(obj is XnaTrAnimata)) // x is XnaTrAnimata
            {
                return false;
            }
            XnaTrAnimata t = obj as XnaTrAnimata;
            if (!object.Equals(m_srt, t.m_srt))
            {
                return false;
            }
            // Two delegates with the same target and method but different instances count as
            // different here.
            if (!object.ReferenceEquals(m_at, t.m_at))
            {
                return false;
            }
            return base.Equals(obj);
        }
        /// <summary>
        /// Restituisce l'HashCode della trasformazione animata.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    //// Elementi personalizzati

    /// <summary>
    /// Elemento per testo 2D cangiante.
    /// </summary>
    public sealed class XnaEleTesto2DCangiante : XnaEleTesto2DBase
    {
        float m_cat; // scala del testo
        XnaBase.ColoreCangiante m_ct; // colore con cui viene disegnato il testo
        Color m_cs; // colore di sfondo del testo
        /// <summary>
        /// Costruisce un elemento di testo 2D cangiante vuoto.
        /// </summary>
        public XnaEleTesto2DCangiante() : this(G3dPunto.Zero, String.Empty, 1)
        {
        }
        /// <summary>
        /// Costruisce un elemento di testo 2D cangiante.
        /// </summary>
        /// <param name="p">Posizione.</param>
        /// <param name="t">Testo.</param>
        /// <param name="cat">Scala testo.</param>
        public XnaEleTesto2DCangiante(G3dPunto p, string t, float cat) : this(p, t, G2d.Allineamento.Centrato, cat, Color.Black, Color.Black, Color.WhiteSmoke, 2)
        {
        }
        /// <summary>
        /// Costruisce un elemento di testo 2D cangiante con effetto immagine a schermo.
        /// </summary>
        /// <param name="p">Posizione.</param>
        /// <param name="t">Testo.</param>
        /// <param name="cat">Scala testo.</param>
        /// <param name="eis">Effetto immagine a schermo.</param>
        public XnaEleTesto2DCangiante(G3dPunto p, string t, float cat, string eis) : this(p, t, G2d.Allineamento.Centrato, cat, Color.Black, Color.Black, Color.WhiteSmoke, 2, eis)
        {
        }
        /// <summary>
        /// Costruisce un elemento di testo 2D cangiante.
        /// </summary>
        /// <param name="p">Posizione.</param>
        /// <param name="t">Testo.</param>
        /// <param name="a">Allineamento.</param>
        /// <param name="cat">Scala testo.</param>
        /// <param name="ct0">Colore1 testo a cui tende.</param>
        /// <param name="ct1">Colore2 testo a cui tende.</param>
        /// <param name="cs">Colore sfondo testo.</param>
        /// <param name="ps">Periodo cambio colore testo.</param>
        public XnaEleTesto2DCangiante(G3dPunto p, string t, G2d.Allineamento a, float cat, Color ct0, Color ct1, Color cs, float ps) : this(p, t, a, cat, ct0, ct1, cs, ps, String.Empty)
        {
        }
        /// <summary>
        /// Costruisce un elemento di testo 2D cangiante con effetto immagine a schermo.
        /// </summary>
        /// <param name="p">Posizione.</param>
        /// <param name="t">Testo.</param>
        /// <param name="a">Allineamento.</param>
        /// <param name="cat">Scala testo.</param>
        /// <param name="ct0">Colore1 testo a cui tende.</param>
        /// <param name="ct1">Colore2 testo a cui tende.</param>
        /// <param name="cs">Colore sfondo testo.</param>
        /// <param name="ps">Periodo cambio colore testo.</param>
        /// <param name="eis">Effetto immagine a schermo.</param>
        public XnaEleTesto2DCangiante(G3dPunto p, string t, G2d.Allineamento a, float cat, Color ct0, Color ct1, Color cs, float ps, string eis) : base(p, t, a, eis)
        {
            m_cat = cat;
            // The colour cycle between ct0 and ct1 with period ps is kept by ColoreCangiante. The
            // colour properties of this class read and write through it.
            m_ct = new XnaBase.ColoreCangiante(ct0, ct1, ps);
            m_cs = cs;
        }
        /// <summary>
        /// Costruisce un elemento di testo 2D cangiante come copia di un altro.
        /// </summary>
        /// <param name="xe">Elemento da copiare.</param>
        public XnaEleTesto2DCangiante(XnaEleTesto2DCangiante xe) : base(xe)
        {
            m_cat = xe.m_cat;
            // A new ColoreCangiante is built from the source, so a copied label keeps its own
            // colour state instead of sharing one with the source.
            m_ct = new XnaBase.ColoreCangiante(xe.m_ct);
            m_cs = xe.m_cs;
        }
        /// <summary>
        /// Scala di visualizzazione del testo 2D.
        /// </summary>
        public float ScalaTesto
        {
            get
            {
                return m_cat;
            }
            set
            {
                m_cat = value;
            }
        }
        /// <summary>
        /// Primo colore della tendenza cangiante del testo.
        /// </summary>
        public Color ColoreTesto0
        {
            get
            {
                return m_ct.Colore0;
            }
            set
            {
                m_ct.Colore0 = value;
            }
        }
        /// <summary>
        /// Secondo colore della tendenza cangiante del testo.
        /// </summary>
        public Color ColoreTesto1
        {
            get
            {
                return m_ct.Colore1;
            }
            set
            {
                m_ct.Colore1 = value;
            }
        }
        /// <summary>
        /// Colore di sfondo del testo.
        /// </summary>
        public Color ColoreSfondoTesto
        {
            get
            {
                return m_cs;
            }
            set
            {
                m_cs = value;
            }
        }
        /// <summary>
        /// Periodo di cambio colore tra le due possibili tendenze.
        /// </summary>
        public float Periodo
        {
            get
            {
                return m_ct.Periodo;
            }
            set
            {
                m_ct.Periodo = value;
            }
        }
        /// <summary>
        /// Aggiorna lo stato di animazione dell'elemento.
        /// </summary>
        /// <param name="tt">Tempo trascorso dall'avvio del disegno.</param>
        /// <param name="dt">Tempo trascorso dall'ultimo aggiornamento.</param>
        /// <param name="opzd">Opzioni di disegno.</param>
        protected override void EleAggiorna(TimeSpan tt, TimeSpan dt, XnaBase.OpzDisegno opzd)
        {
            base.EleAggiorna(tt, dt, opzd);
            // The base updates first, then the colour. The colour used in drawing comes from the
            // state left by the latest update.
            m_ct.Aggiorna(tt, dt, opzd);
        }
        /// <summary>
        /// Scala con cui disegnare il testo.
        /// </summary>
        /// <param name="opzd">Opzioni di disegno.</param>
        /// <returns>Scala testo.</returns>
        protected override float DisegnoScalaTesto(XnaBase.OpzDisegno opzd)
        {
            return m_cat;
        }
        /// <summary>
        /// Colore con cui disegnare il testo, in base allo stato attuale del colore cangiante.
        /// </summary>
        /// <param name="opzd">Opzioni di disegno.</param>
        /// <returns>Colore testo.</returns>
        protected override Color DisegnoColoreTesto(XnaBase.OpzDisegno opzd)
        {
            // Returns the colour as of the last EleAggiorna. Before any update it is whatever
            // state ColoreCangiante starts in.
            return m_ct.ColoreAttuale;
        }
        /// <summary>
        /// Colore di sfondo con cui disegnare il testo.
        /// </summary>
        /// <param name="opzd">Opzioni di disegno.</param>
        /// <returns>Colore sfondo testo.</returns>
        protected override Color DisegnoColoreSfondoTesto(XnaBase.OpzDisegno opzd)
        {
            return m_cs;
        }
        /// <summary>
        /// Confronta l'oggetto con un'altro.
        /// Il controllo avviene confrontando tutti gli attributi specifici e la base.
        /// </summary>
        /// <param name="obj">Altro oggetto.</param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(obj, null)) // x != null
            {
                return false;
            }
            if (!(obj is XnaEleTesto2DCangiante)) // x is XnaEleTesto2DCangiante
            {
                return false;
            }
            XnaEleTesto2DCangiante e = obj as XnaEleTesto2DCangiante;
            // Exact float comparison, so scales that differ only by rounding make the labels
            // unequal.
            if (m_cat != e.m_cat)
            {
                return false;
            }
            // ColoreCangiante compares its two colours and its animation state.
            if (!object.Equals(m_ct, e.m_ct))
            {
                return false;
            }
            if (m_cs != e.m_cs)
            {
                return false;
            }
            return base.Equals(obj);
        }
        /// <summary>
        /// Restituisce l'HashCode dell'elemento.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The hash comes from the base only, so it does not change when scale or colours
            // change.
            return base.GetHashCode();
        }
    }
}
