using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MideVan
{
    /// <summary>
    /// XnaElemento grafico indicizzato vertici con colori.
    /// </summary>
    public sealed class XnaEleGraficoAreaColori : XnaEleIndVerBuffer<XnaBase.VertexPositionNormalColor>
    {
        private G3dPunto m_o;      // punto origine del grafico
        private G3dVettore m_x;    // vettore direzione x
        private G3dVettore m_y;    // vettore direzione y
        private double[] m_gx;     // vettore valori graficati in ascissa
        private double[] m_gy;     // vettore valori graficati in ordinata
        private double m_gymin;    // valore min in ordinata per grafico
        private double m_gymed;    // valore medio in ordinata per grafico
        private double m_gymax;    // valore max in ordinata per grafico
        private Color m_colmin;    // colore valori grafico in ordinata minimi
        private Color m_colmed;    // colore valori grafico in ordinata medi
        private Color m_colmax;    // colore valori grafico in ordinata massimi
        private bool m_sf;         // se disegnare lo sfondo
        private Color m_colsf;     // colore sfondo grafico
        private bool m_eb;         // se disegnare il bordo
        private bool m_ab;         // se il grafico deve essere trasparente
        // rappresentazione wireframe
        private VertexPositionColor[] m_eb_ptg;  // punti bordo grafico
        private VertexPositionColor[] m_eb_ptm;  // punti bordo valore medio
        private VertexPositionColor[] m_eb_pts;  // punti bordo sfondo

        /// <summary>
        /// Costruttore.
        /// </summary>
        public XnaEleGraficoAreaColori()
            : this(G3dPunto.Zero, G3dVettore.VersoreIx, G3dVettore.VersoreJy, new double[0], new double[0],
            0.0, 0.0, 0.0, Color.Black, Color.Black, Color.Black, false, Color.White, false, false)
        { }


        /// <summary>
        /// Costruttore a partire dai dati primitivi.
        /// </summary>
        /// <param name="o">punto origine del sistema di riferimento del grafico</param>
        /// <param name="ax">versore 3d in direzione asse x</param>
        /// <param name="ay">versore 3d in direzione asse y</param>
        /// <param name="gx">vettore ageometrico delle ascisse dei valori</param>
        /// <param name="gy">vettore ageometrico delle ordinate dei valori</param>
        /// <param name="colmin">colore valori minimi</param>
        /// <param name="colmed">colore valori medi</param>
        /// <param name="colmax">colore valori massimi</param>
        /// <param name="sf">se disegnare lo sfondo</param>
        /// <param name="colsf">colore dello sfondo</param>
        /// <param name="eb">se disegnare il bordo</param>
        /// <param name="ab">se il grafico deve essere trasparente</param>
        public XnaEleGraficoAreaColori(G3dPunto o, G3dVettore ax, G3dVettore ay, double[] gx, double[] gy,
            Color colmin, Color colmed, Color colmax, bool sf, Color colsf, bool eb, bool ab)
            : this(o, ax, ay, gx, gy, colmin, colmed, colmax, sf, colsf, eb, ab, String.Empty)
        { }


        /// <summary>
        /// Costruttore a partire dai dati primitivi.
        /// </summary>
        /// <param name="o">punto origine del sistema di riferimento del grafico</param>
        /// <param name="ax">versore 3d in direzione asse x</param>
        /// <param name="ay">versore 3d in direzione asse y</param>
        /// <param name="gx">vettore ageometrico delle ascisse dei valori</param>
        /// <param name="gy">vettore ageometrico delle ordinate dei valori</param>
        /// <param name="colmin">colore valori minimi</param>
        /// <param name="colmed">colore valori medi</param>
        /// <param name="colmax">colore valori massimi</param>
        /// <param name="sf">se disegnare lo sfondo</param>
        /// <param name="colsf">colore dello sfondo</param>
        /// <param name="eb">se disegnare il bordo</param>
        /// <param name="ab">se il grafico deve essere trasparente</param>
        /// <param name="eis">identificativo istanza</param>
        public XnaEleGraficoAreaColori(G3dPunto o, G3dVettore ax, G3dVettore ay, double[] gx, double[] gy,
            Color colmin, Color colmed, Color colmax, bool sf, Color colsf, bool eb, bool ab, String eis)
            : this(o, ax, ay, gx, gy, colmin, colmed, colmax, sf, colsf, eb, ab, eis, XnaBase.EleStato.Nessuno)
        { }


        /// <summary>
        /// Costruttore a partire dai dati primitivi.
        /// </summary>
        /// <param name="o">punto origine del sistema di riferimento del grafico</param>
        /// <param name="ax">versore 3d in direzione asse x</param>
        /// <param name="ay">versore 3d in direzione asse y</param>
        /// <param name="gx">vettore ageometrico delle ascisse dei valori</param>
        /// <param name="gy">vettore ageometrico delle ordinate dei valori</param>
        /// <param name="colmin">colore valori minimi</param>
        /// <param name="colmed">colore valori medi</param>
        /// <param name="colmax">colore valori massimi</param>
        /// <param name="sf">se disegnare lo sfondo</param>
        /// <param name="colsf">colore dello sfondo</param>
        /// <param name="eb">se disegnare il bordo</param>
        /// <param name="ab">se il grafico deve essere trasparente</param>
        /// <param name="eis">identificativo istanza</param>
        /// <param name="st">stato elemento</param>
        public XnaEleGraficoAreaColori(G3dPunto o, G3dVettore ax, G3dVettore ay, double[] gx, double[] gy,
            Color colmin, Color colmed, Color colmax, bool sf, Color colsf, bool eb, bool ab, String eis,
            XnaBase.EleStato st)
            : base(eis, st)
        {
            m_o = o;
            m_x = ax;
            m_y = ay;
            m_gx = gx;
            m_gy = gy;
            // Only the first n pairs are plotted; any extra values in the longer array are ignored
            // here and in every geometry method.
            int n = Math.Min(gx.Length, gy.Length);
            if (n > 0)
            {
                m_gymax = m_gymin = gy[0];
                for (int i = 1; i < n; ++i)
                {
                    m_gymax = Math.Max(m_gymax, gy[i]);
                    m_gymin = Math.Min(m_gymin, gy[i]);
                }
                // A flat series would give a zero range and so a zero scale, which draws nothing.
                // The range is widened to reach zero instead: all values 5 give min 0 and max 5;
                // all values -3 give min -3 and max 0. An all-zero series stays at 0..0 and
                // produces no geometry.
                if (m_gymax == m_gymin && m_gymax != 0.0)
                {
                    if (m_gymax > 0.0)
                    {
                        m_gymin = 0.0;
                    }
                    else
                    {
                        m_gymax = 0.0;
                    }
                }
                // When the range spans zero, the median line is the zero axis. Otherwise it sits
                // on the bound nearer to zero, so an all-positive series fills up from its minimum
                // and an all-negative one fills down from its maximum.
                if ((m_gymax >= 0.0 && m_gymin < 0.0) ||
                    (m_gymax > 0.0 && m_gymin <= 0.0))
                {
                    m_gymed = 0.0;
                }
                else if (m_gymax <= 0.0)
                {
                    // Every value is at or below zero, so the area hangs from the top of the
                    // range.
                    m_gymed = m_gymax;
                }
                else if (m_gymin >= 0.0)
                {
                    // Every value is at or above zero, so the area rises from the bottom of the
                    // range.
                    m_gymed = m_gymin;
                }
                else
                {
                    m_gymed = 0.5 * (m_gymax + m_gymin);
                }
            }
            else
            {
                // cartella vuota
                m_gymax = 0.0;
                m_gymin = 0.0;
                m_gymed = 0.0;
            }
            m_colmax = colmax;
            m_colmed = colmed;
            m_colmin = colmin;
            m_sf = sf;
            m_colsf = colsf;
            m_eb = eb;
            m_ab = ab;
            // rappresentazioni grafiche
            m_eb_ptg = null;
            m_eb_ptm = null;
            m_eb_pts = null;
            // fine
        }


        /// <summary>
        /// Costruttore a partire dai dati primitivi.
        /// </summary>
        /// <param name="o">punto origine del sistema di riferimento del grafico</param>
        /// <param name="ax">versore 3d in direzione asse x</param>
        /// <param name="ay">versore 3d in direzione asse y</param>
        /// <param name="gx">vettore ageometrico delle ascisse dei valori</param>
        /// <param name="gy">vettore ageometrico delle ordinate dei valori</param>
        /// <param name="gymin">valore minimo ordinate</param>
        /// <param name="gymed">valore medio ordinate</param>
        /// <param name="gymax">valore massimo ordinate</param>
        /// <param name="colmin">colore valori minimi</param>
        /// <param name="colmed">colore valori medi</param>
        /// <param name="colmax">colore valori massimi</param>
        /// <param name="sf">se disegnare lo sfondo</param>
        /// <param name="colsf">colore dello sfondo</param>
        /// <param name="eb">se disegnare il bordo</param>
        /// <param name="ab">se il grafico deve essere trasparente</param>
        public XnaEleGraficoAreaColori(G3dPunto o, G3dVettore ax, G3dVettore ay, double[] gx, double[] gy,
            double gymin, double gymed, double gymax, Color colmin, Color colmed, Color colmax,
            bool sf, Color colsf, bool eb, bool ab)
            : this(o, ax, ay, gx, gy, gymin, gymed, gymax, colmin, colmed, colmax, sf, colsf, eb, ab, String.Empty)
        { }


        /// <summary>
        /// Costruttore a partire dai dati primitivi.
        /// </summary>
        /// <param name="o">punto origine del sistema di riferimento del grafico</param>
        /// <param name="ax">versore 3d in direzione asse x</param>
        /// <param name="ay">versore 3d in direzione asse y</param>
        /// <param name="gx">vettore ageometrico delle ascisse dei valori</param>
        /// <param name="gy">vettore ageometrico delle ordinate dei valori</param>
        /// <param name="gymin">valore minimo ordinate</param>
        /// <param name="gymed">valore medio ordinate</param>
        /// <param name="gymax">valore massimo ordinate</param>
        /// <param name="colmin">colore valori minimi</param>
        /// <param name="colmed">colore valori medi</param>
        /// <param name="colmax">colore valori massimi</param>
        /// <param name="sf">se disegnare lo sfondo</param>
        /// <param name="colsf">colore dello sfondo</param>
        /// <param name="eb">se disegnare il bordo</param>
        /// <param name="ab">se il grafico deve essere trasparente</param>
        /// <param name="eis">identificativo istanza</param>
        public XnaEleGraficoAreaColori(G3dPunto o, G3dVettore ax, G3dVettore ay, double[] gx, double[] gy,
            double gymin, double gymed, double gymax, Color colmin, Color colmed, Color colmax,
            bool sf, Color colsf, bool eb, bool ab, String eis)
            : this(o, ax, ay, gx, gy, gymin, gymed, gymax, colmin, colmed, colmax, sf, colsf, eb, ab, eis, XnaBase.EleStato.Nessuno)
        { }


        /// <summary>
        /// Costruttore a partire dai dati primitivi.
        /// </summary>
        /// <param name="o">punto origine del sistema di riferimento del grafico</param>
        /// <param name="ax">versore 3d in direzione asse x</param>
        /// <param name="ay">versore 3d in direzione asse y</param>
        /// <param name="gx">vettore ageometrico delle ascisse dei valori</param>
        /// <param name="gy">vettore ageometrico delle ordinate dei valori</param>
        /// <param name="gymin">valore minimo ordinate</param>
        /// <param name="gymed">valore medio ordinate</param>
        /// <param name="gymax">valore massimo ordinate</param>
        /// <param name="colmin">colore valori minimi</param>
        /// <param name="colmed">colore valori medi</param>
        /// <param name="colmax">colore valori massimi</param>
        /// <param name="sf">se disegnare lo sfondo</param>
        /// <param name="colsf">colore dello sfondo</param>
        /// <param name="eb">se disegnare il bordo</param>
        /// <param name="ab">se il grafico deve essere trasparente</param>
        /// <param name="eis">identificativo istanza</param>
        /// <param name="st">stato elemento</param>
        public XnaEleGraficoAreaColori(G3dPunto o, G3dVettore ax, G3dVettore ay, double[] gx, double[] gy,
            double gymin, double gymed, double gymax, Color colmin, Color colmed, Color colmax,
            bool sf, Color colsf, bool eb, bool ab, String eis, XnaBase.EleStato st)
            : base(eis, st)
        {
            // These bounds are used as given, with no check against the data. The scale needs
            // gymax > gymin, and gymed should lie between them, because the fill and the colours
            // are measured from it.
            m_o = o;
            m_x = ax;
            m_y = ay;
            m_gx = gx;
            m_gy = gy;
            m_gymax = gymax;
            m_gymed = gymed;
            m_gymin = gymin;
            m_colmax = colmax;
            m_colmed = colmed;
            m_colmin = colmin;
            m_sf = sf;
            m_colsf = colsf;
            m_eb = eb;
            m_ab = ab;
            // rappresentazioni grafiche
            m_eb_ptg = null;
            m_eb_ptm = null;
            m_eb_pts = null;
            // fine
        }


        /// <summary>
        /// Costruttore par copia.
        /// </summary>
        /// <param name="xe">grafico da copiare</param>
        public XnaEleGraficoAreaColori(XnaEleGraficoAreaColori xe)
            : base(xe)
        {
            // The axis vectors and the origin are assigned as values. The data arrays and the
            // wireframe arrays below are copied element by element, so the clone shares no array
            // with the source. The constructors above instead keep the arrays passed in by the
            // caller.
            m_o = xe.m_o;
            m_x = xe.m_x;
            m_y = xe.m_y;
            m_gx = new double[xe.m_gx.Length];
            Array.Copy(xe.m_gx, m_gx, m_gx.Length);
            m_gy = new double[xe.m_gy.Length];
            Array.Copy(xe.m_gy, m_gy, m_gy.Length);
            m_gymax = xe.m_gymax;
            m_gymed = xe.m_gymed;
            m_gymin = xe.m_gymin;
            m_colmax = xe.m_colmax;
            m_colmed = xe.m_colmed;
            m_colmin = xe.m_colmin;
            m_sf = xe.m_sf;
            m_colsf = xe.m_colsf;
            m_eb = xe.m_eb;
            m_ab = xe.m_ab;
            // rappresentazioni grafiche
            m_eb_ptg = null;
            if (!Object.ReferenceEquals(xe.m_eb_ptg, null))
            {
                m_eb_ptg = new VertexPositionColor[xe.m_eb_ptg.Length];
                Array.Copy(xe.m_eb_ptg, m_eb_ptg, m_eb_ptg.Length);
            }
            m_eb_ptm = null;
            if (!Object.ReferenceEquals(xe.m_eb_ptm, null))
            {
                m_eb_ptm = new VertexPositionColor[xe.m_eb_ptm.Length];
                Array.Copy(xe.m_eb_ptm, m_eb_ptm, m_eb_ptm.Length);
            }
            m_eb_pts = null;
            if (!Object.ReferenceEquals(xe.m_eb_pts, null))
            {
                m_eb_pts = new VertexPositionColor[xe.m_eb_pts.Length];
                Array.Copy(xe.m_eb_pts, m_eb_pts, m_eb_pts.Length);
            }
            // fine
        }


        /// <summary>
        /// Calcola i coefficienti di scala lineare tra posizioni di disegno e valori da graficare
        /// </summary>
        /// <param name="scx">coefficiente di scala in direzione x</param>
        /// <param name="scy">coefficiente di scala in direzione y</param>
        private void CalcolaScala(out double scx, out double scy)
        {
            // A zero scale is the "nothing to draw" signal. Callers test scx > 0 and scy > 0
            // before building any triangles.
            scx = 0.0; scy = 0.0;
            int n = Math.Min(m_gx.Length, m_gy.Length);
            if (n <= 0)
            {
                return;
            }
            // The x span is taken from the first and the last value, which assumes gx is in
            // ascending order. A span that is zero or negative draws nothing.
            double d = m_gx[n - 1] - m_gx[0];
            if (d <= 0.0)
            {
                return;
            }
            double c = m_gymax - m_gymin;
            if (c <= 0.0)
            {
                return;
            }
            // The scales map the data range onto the unit interval, so m_x and m_y give the full
            // size of the chart. For example, gx from 2 to 10 gives scx = 0.125, and gy from -4 to
            // 4 gives scy = 0.125.
            scx = 1.0 / d;
            scy = 1.0 / c;
        }


        /// <summary>
        /// Calcola il colore associato allo i-esimo punto.
        /// </summary>
        /// <param name="i">indice del punto</param>
        private Color CalcolaColore(int i)
        {
            // Values above the median blend from the middle colour towards the max colour. With
            // med 0, max 10 and y 5, t is 0.5.
            if (m_gy[i] > m_gymed)
            {
                Single t = Convert.ToSingle((m_gy[i] - m_gymed) / (m_gymax - m_gymed));
                return Color.Lerp(m_colmed, m_colmax, t);
            }
            else if (m_gy[i] < m_gymed)
            {
                // t is the fraction of the distance from the median to the minimum. With med 0,
                // min -8 and y -2, t is 0.25.
                Single t = Convert.ToSingle((m_gy[i] - m_gymed) / (m_gymin - m_gymed));
                return Color.Lerp(m_colmed, m_colmin, t);
            }
            else
            {
                // Values that fall in neither branch take the middle colour without blending.
                return m_colmed;
            }
        }


        /// <summary>
        /// Calcola il punto 3d per asse x.
        /// </summary>
        /// <param name="x">valore in direzione x</param>
        /// <param name="scx">fattore di scala in direzione x</param>
        /// <param name="scy">fattore di scala in direzione y</param>
        private G3dPunto CalcolaPuntoAsseX(double x, double scx, double scy)
        {
            // The baseline of the fill is the median line, not the bottom of the range, so areas
            // grow up or down from it.
            return CalcolaPuntoGrafico(x, m_gymed, scx, scy);
        }


        /// <summary>
        /// Calcola il punto 3d per l'indice indicato per asse x.
        /// </summary>
        /// <param name="i">indice per valore x</param>
        /// <param name="scx">fattore di scala in direzione x</param>
        /// <param name="scy">fattore di scala in direzione y</param>
        private G3dPunto CalcolaPuntoAsseX(int i, double scx, double scy)
        {
            return CalcolaPuntoAsseX(m_gx[i], scx, scy);
        }


        /// <summary>
        /// Calcola il punto 3d per i valori grafici indicati.
        /// </summary>
        /// <param name="x">valore in direzione x</param>
        /// <param name="y">valore in direzione y</param>
        /// <param name="scx">fattore di scala in direzione x</param>
        /// <param name="scy">fattore di scala in direzione y</param>
        private G3dPunto CalcolaPuntoGrafico(double x, double y, double scx, double scy)
        {
            // The data point is origin + m_x * normalised x + m_y * normalised y. With gx[0] 2,
            // scx 0.125 and x 6, the point lies halfway along m_x. With gymin -4, scy 0.125 and y
            // 0, it lies halfway along m_y.
            G3dPunto pt = m_o + m_x * (scx * (x - m_gx[0]));
            pt = pt + m_y * (scy * (y - m_gymin));
            return pt;
        }


        /// <summary>
        /// Calcola il punto 3d per i valori grafici al'indice indicato.
        /// </summary>
        /// <param name="i">indice per conettenitore valori</param>
        /// <param name="scx">fattore di scala in direzione x</param>
        /// <param name="scy">fattore di scala in direzione y</param>
        private G3dPunto CalcolaPuntoGrafico(int i, double scx, double scy)
        {
            return CalcolaPuntoGrafico(m_gx[i], m_gy[i], scx, scy);
        }


        /// <summary>
        /// Crea l'inviluppo dell'elemento grafico area.
        /// </summary>
        private Vector3[] CreaVerticiGrafico()
        {
            double scx, scy;
            CalcolaScala(out scx, out scy);
            // When there is no usable scale, an empty set of points is returned for the bounding
            // sphere.
            if (scx <= 0.0 || scy <= 0.0)
            {
                return new Vector3[0];
            }
            int n = Math.Min(m_gx.Length, m_gy.Length);
            Vector3[] res = new Vector3[n];
            for (int i = 0; i < n; ++i)
            {
                // Only the value points on the curve are collected here. The baseline feet are not
                // included.
                res[i] = XnaBase.RHPunto(CalcolaPuntoGrafico(i, scx, scy));
            }
            return res;
        }


        /// <summary>
        /// Crea il buffer dati vertici e indici per il grafico.
        /// </summary>
        /// <param name="dev">dispositivo grafico da usare</param>
        /// <param name="opzd">opzioni di disegno</param>
        /// <param name="usage">opzioni di utilizzo</param>
        private DatiBuffer CreaBufferGrafico(
            GraphicsDevice dev, XnaBase.OpzDisegno opzd, BufferUsage usage)
        {
            // calcolo coefficienti scala
            double scx, scy;
            CalcolaScala(out scx, out scy);
            // creazione punti
            int n = Math.Min(m_gx.Length, m_gy.Length);
            // numero massimo di punti: n intersezioni
            // 2*n intersezioni ed estremi con assi
            List<XnaBase.VertexPositionNormalColor> lver = new List<XnaBase.VertexPositionNormalColor>(2 * n);
            // numero massimo di indici: (n-1)*6
            List<UInt32> lind = new List<UInt32>(Math.Max(0, 6 * (n - 1)));
            // The vertex list is built as a strip of (baseline foot, value) pairs. Each step
            // appends a new pair and triangulates it against the previous one.
            if (n > 0 && scx > 0.0 && scy > 0.0)
            {
                // Pair for point 0. The foot takes the middle colour and the value takes its own
                // gradient colour.
                lver.Add(new XnaBase.VertexPositionNormalColor(XnaBase.RHPunto(CalcolaPuntoAsseX(0, scx, scy)),
                    Vector3.Zero, m_colmed));
                lver.Add(new XnaBase.VertexPositionNormalColor(XnaBase.RHPunto(CalcolaPuntoGrafico(0, scx, scy)),
                    Vector3.Zero, CalcolaColore(0)));
                for (int i = 1; i < n; ++i)
                {
                    // se il segmento interseca l'asse x esplicito i punti di intersezione
                    if ((m_gy[i - 1] - m_gymed) * (m_gy[i] - m_gymed) < 0.0)
                    {
                        // punto intersezione con asse
                        double xint = m_gx[i - 1] + (m_gymed - m_gy[i - 1]) * (m_gx[i] - m_gx[i - 1]) / (m_gy[i] - m_gy[i - 1]);
                        // The crossing abscissa is linearly interpolated. For gx 0 to 2, gy -1 to
                        // 3 and med 0, xint is 0.5. The divisor cannot be zero because the two
                        // ends lie on opposite sides.
                        G3dPunto ptaxint = CalcolaPuntoAsseX(xint, scx, scy);
                        // punti di partenza su asse
                        G3dPunto ptaxi = CalcolaPuntoAsseX(i, scx, scy);
                        // punto finale
                        G3dPunto ptoi = CalcolaPuntoGrafico(i, scx, scy);
                        lver.Add(new XnaBase.VertexPositionNormalColor(XnaBase.RHPunto(ptaxint), Vector3.Zero, m_colmed));
                        lver.Add(new XnaBase.VertexPositionNormalColor(XnaBase.RHPunto(ptaxi), Vector3.Zero, m_colmed));
                        lver.Add(new XnaBase.VertexPositionNormalColor(XnaBase.RHPunto(ptoi), Vector3.Zero, CalcolaColore(i)));
                        // Indices relative to the end of the list: -5 is the previous foot, -4 the
                        // previous value, -3 the crossing, -2 the new foot and -1 the new value.
                        // The first triangle closes the previous side up to the crossing. The
                        // second triangle covers the new side from the crossing on.
                        lind.Add(XnaBase.ConvertToIndex(lver.Count - 5));
                        lind.Add(XnaBase.ConvertToIndex(lver.Count - 3));
                        lind.Add(XnaBase.ConvertToIndex(lver.Count - 4));
                        lind.Add(XnaBase.ConvertToIndex(lver.Count - 3));
                        lind.Add(XnaBase.ConvertToIndex(lver.Count - 1));
                        lind.Add(XnaBase.ConvertToIndex(lver.Count - 2));
                    }
                    else
                    {
                        // punti di partenza su asse
                        G3dPunto ptaxi = CalcolaPuntoAsseX(i, scx, scy);
                        // punto finale
                        G3dPunto ptoi = CalcolaPuntoGrafico(i, scx, scy);
                        // The new foot must come before the new value. The index offsets below
                        // depend on this order.
                        lver.Add(new XnaBase.VertexPositionNormalColor(XnaBase.RHPunto(ptaxi), Vector3.Zero, m_colmed));
                        lver.Add(new XnaBase.VertexPositionNormalColor(XnaBase.RHPunto(ptoi), Vector3.Zero, CalcolaColore(i)));
                        // Here -4 and -3 are the previous foot and value, and -2 and -1 are the
                        // new ones. The quad between the two pairs is split into two triangles.
                        lind.Add(XnaBase.ConvertToIndex(lver.Count - 4));
                        lind.Add(XnaBase.ConvertToIndex(lver.Count - 2));
                        lind.Add(XnaBase.ConvertToIndex(lver.Count - 3));
                        lind.Add(XnaBase.ConvertToIndex(lver.Count - 3));
                        lind.Add(XnaBase.ConvertToIndex(lver.Count - 2));
                        lind.Add(XnaBase.ConvertToIndex(lver.Count - 1));
                    }
                }
            }
            XnaBase.VertexPositionNormalColor[] lver_arr = lver.ToArray();
            UInt32[] lind_arr = lind.ToArray();
            // calcolo delle perpendicolari ai vertici
            XnaBase.CalcolaPerpendicolari(lver_arr, lind_arr);
            // creazione buffers
            VertexBuffer vb = new VertexBuffer(dev, XnaBase.VertexPositionNormalColor.VertexDeclaration, lver_arr.Length, usage);
            vb.SetData<XnaBase.VertexPositionNormalColor>(lver_arr);
            IndexBuffer ib = new IndexBuffer(dev, typeof(UInt32), lind_arr.Length, usage);
            ib.SetData<UInt32>(lind_arr);
            // creazione datibuffer
            DatiBuffer res = new DatiBuffer();
            res.PrimitiveType = PrimitiveType.TriangleList;
            res.BaseVertex = 0;
            res.MinVertexIndex = 0;
            // Every vertex added is referenced by the index list, so the whole list is the vertex
            // range.
            res.NumVertices = lver.Count;
            res.StartIndex = 0;
            // The index list always grows in groups of six, so dividing by three gives whole
            // triangles.
            res.PrimitiveCount = lind.Count / 3;
            res.BufVertexBuffer = vb;
            res.BufIndexBuffer = ib;
            // sfera minima
            Vector3[] vv = CreaVerticiGrafico();
            // The sphere encloses only the value points on the curve.
            res.BoundingSphere = XnaBase.CalcolaSferaCircoscrittaBubble(vv, true);
            res.Id = String.Empty;
            // ritorno
            return res;
        }


        /// <summary>
        /// Crea la rappresentazione a bordo per l'elemento grafico area.
        /// </summary>
        /// <param name="dev">dispositivo grafico da usare</param>
        /// <param name="opzd">opzioni di disegno</param>
        private void CreaBordoGrafico(GraphicsDevice dev, XnaBase.OpzDisegno opzd)
        {
            // With borders disabled the array is cleared, so the drawing pass skips it.
            if (!m_eb)
            {
                m_eb_ptg = null;
                return;
            }
            double scx, scy;
            CalcolaScala(out scx, out scy);
            int n = Math.Min(m_gx.Length, m_gy.Length);
            // Polyline through the value points. When the scale is zero, every point collapses to
            // the origin.
            m_eb_ptg = new VertexPositionColor[n];
            for (int i = 0; i < n; ++i)
            {
                G3dPunto pt = CalcolaPuntoGrafico(i, scx, scy);
                m_eb_ptg[i].Position = XnaBase.RHPunto(pt);
                m_eb_ptg[i].Color = opzd.ColoreBordi;
            }
        }


        /// <summary>
        /// Crea la rappresentazione a bordo per la linea del valore medio.
        /// </summary>
        /// <param name="dev">dispositivo grafico da usare</param>
        /// <param name="opzd">opzioni di disegno</param>
        private void CreaBordoValoreMedio(GraphicsDevice dev, XnaBase.OpzDisegno opzd)
        {
            if (!m_eb)
            {
                m_eb_ptm = null;
                return;
            }
            double scx, scy;
            CalcolaScala(out scx, out scy);
            int n = Math.Min(m_gx.Length, m_gy.Length);
            // A median line needs two distinct ends. With fewer than two points the array is left
            // as it was.
            if (n > 1)
            {
                m_eb_ptm = new VertexPositionColor[2];
                // The line runs along the median from the first abscissa to the last.
                G3dPunto pt = CalcolaPuntoAsseX(0, scx, scy);
                m_eb_ptm[0].Position = XnaBase.RHPunto(pt);
                m_eb_ptm[0].Color = opzd.ColoreBordi;
                pt = CalcolaPuntoAsseX(n - 1, scx, scy);
                m_eb_ptm[1].Position = XnaBase.RHPunto(pt);
                m_eb_ptm[1].Color = opzd.ColoreBordi;
            }
        }


        /// <summary>
        /// Crea il buffer dati vertici e indici per lo sfondo del grafico.
        /// </summary>
        /// <param name="dev">dispositivo grafico da usare</param>
        /// <param name="opzd">opzioni di disegno</param>
        /// <param name="usage">opzioni di utilizzo</param>
        private DatiBuffer CreaBufferSfondo(
            GraphicsDevice dev, XnaBase.OpzDisegno opzd, BufferUsage usage)
        {
            // With transparency, the background is a single quad over the whole unit frame, drawn
            // behind the chart. Its vertices are origin, +y, +x and +x+y, and the triangles are
            // (0,1,2) and (1,2,3).
            if (m_ab)
            {
                XnaBase.VertexPositionNormalColor[] vv = new XnaBase.VertexPositionNormalColor[4];
                UInt32[] ii = new UInt32[6];
                vv[0] = new XnaBase.VertexPositionNormalColor(XnaBase.RHPunto(m_o),
                    Vector3.Zero, m_colsf);
                vv[1] = new XnaBase.VertexPositionNormalColor(XnaBase.RHPunto(m_o + m_y),
                    Vector3.Zero, m_colsf);
                vv[2] = new XnaBase.VertexPositionNormalColor(XnaBase.RHPunto(m_o + m_x),
                    Vector3.Zero, m_colsf);
                vv[3] = new XnaBase.VertexPositionNormalColor(XnaBase.RHPunto(m_o + m_x + m_y),
                    Vector3.Zero, m_colsf);
                ii[0] = XnaBase.ConvertToIndex(0);
                ii[1] = XnaBase.ConvertToIndex(1);
                ii[2] = XnaBase.ConvertToIndex(2);
                ii[3] = XnaBase.ConvertToIndex(1);
                ii[4] = XnaBase.ConvertToIndex(2);
                ii[5] = XnaBase.ConvertToIndex(3);
                // calcolo delle perpendicolari ai vertici
                XnaBase.CalcolaPerpendicolari(vv, ii);
                // creazione buffers
                VertexBuffer vb = new VertexBuffer(dev, XnaBase.VertexPositionNormalColor.VertexDeclaration, 4, usage);
                vb.SetData<XnaBase.VertexPositionNormalColor>(vv);
                IndexBuffer ib = new IndexBuffer(dev, typeof(UInt32), 6, usage);
                ib.SetData<UInt32>(ii);
                // creazione datibuffer
                DatiBuffer res = new DatiBuffer();
                res.PrimitiveType = PrimitiveType.TriangleList;
                res.BaseVertex = 0;
                res.MinVertexIndex = 0;
                res.NumVertices = 4;
                res.StartIndex = 0;
                res.PrimitiveCount = 2;
                res.BufVertexBuffer = vb;
                res.BufIndexBuffer = ib;
                // sfera minima
                Vector3[] vvs = new Vector3[4];
                vvs[0] = XnaBase.RHPunto(m_o);
                vvs[1] = XnaBase.RHPunto(m_o + m_y);
                vvs[2] = XnaBase.RHPunto(m_o + m_x);
                vvs[3] = XnaBase.RHPunto(m_o + m_x + m_y);
                // The sphere here encloses the four corners of the frame.
                res.BoundingSphere = XnaBase.CalcolaSferaCircoscrittaBubble(vvs, true);
                res.Id = String.Empty;
                // ritorno
                return res;
            }
            {
            // calcolo coefficienti scala
            double scx, scy;
            CalcolaScala(out scx, out scy);
            // creazione punti
            int n = Math.Min(m_gx.Length, m_gy.Length);
            // numero massimo di punti: 2 per campi positivi, 1 campi negativi
            // massimo 8 punti per campo
            List<XnaBase.VertexPositionNormalColor> lver = new List<XnaBase.VertexPositionNormalColor>(Math.Max(0, 8 * (n - 1)));
            // numero massimo di indici: 12 per campo
            List<UInt32> lind = new List<UInt32>(Math.Max(0, 12 * (n - 1)));
            // Opaque case: for each segment, the background fills only the part of the frame not
            // covered by the chart area. This keeps the two meshes from overlapping.
            if (n > 0 && scx > 0.0 && scy > 0.0)
            {
                for (int i = 0; i < n - 1; ++i)
                {
                    // se due punti successivi hanno la stessa ascissa salto
                    if (m_gx[i] == m_gx[i + 1])
                    {
                        continue;
                    }
                    // se ho due punti successivi completamente sulla linea media esplicito solo segmetno
                    if (m_gy[i] == m_gymed && m_gy[i + 1] == m_gymed)
                    {
                        G3dPunto npt = CalcolaPuntoGrafico(m_gx[i], m_gymin, scx, scy);
                        G3dPunto npt1 = CalcolaPuntoGrafico(m_gx[i + 1], m_gymin, scx, scy);
                        lver.Add(new XnaBase.VertexPositionNormalColor(XnaBase.RHPunto(npt),
                            Vector3.Zero, m_colsf));
                        lver.Add(new XnaBase.VertexPositionNormalColor(XnaBase.RHPunto(npt1),
                            Vector3.Zero, m_colsf));
                        npt = CalcolaPuntoGrafico(m_gx[i + 1], m_gymax, scx, scy);
                        npt1 = CalcolaPuntoGrafico(m_gx[i], m_gymax, scx, scy);
                        lver.Add(new XnaBase.VertexPositionNormalColor(XnaBase.RHPunto(npt),
                            Vector3.Zero, m_colsf));
                        lver.Add(new XnaBase.VertexPositionNormalColor(XnaBase.RHPunto(npt1),
                            Vector3.Zero, m_colsf));
                        // The four corners are bottom-left, bottom-right, top-right and top-left.
                        // They are split into triangles (0,1,2) and (0,2,3).
                        lind.Add(XnaBase.ConvertToIndex(lver.Count - 4));
                        lind.Add(XnaBase.ConvertToIndex(lver.Count - 3));
                        lind.Add(XnaBase.ConvertToIndex(lver.Count - 2));
                        lind.Add(XnaBase.ConvertToIndex(lver.Count - 4));
                        lind.Add(XnaBase.ConvertToIndex(lver.Count - 2));
                        lind.Add(XnaBase.ConvertToIndex(lver.Count - 1));
                        continue;
                    }
                    // se ho una intersezione con l'asse medio (qui divo<>0)
                    if ((m_gy[i] - m_gymed) * (m_gy[i + 1] - m_gymed) < 0.0)
                    {
                        double divo = m_gy[i + 1] - m_gy[i];
                        double dvom = m_gymed - m_gy[i];
                        double dvox = m_gx[i + 1] - m_gx[i];
                        double xint = m_gx[i] + dvom * dvox / divo;
                        CreaBufferSfondoCampo(dev, opzd, lver, lind,
                            m_gx[i], m_gy[i], xint, m_gymed, scx, scy);
                        CreaBufferSfondoCampo(dev, opzd, lver, lind,
                            xint, m_gymed, m_gx[i + 1], m_gy[i + 1], scx, scy);
                    }
                    else
                    {
                        CreaBufferSfondoCampo(dev, opzd, lver, lind,
                            m_gx[i], m_gy[i], m_gx[i + 1], m_gy[i + 1], scx, scy);
                    }
                }
            }
            XnaBase.VertexPositionNormalColor[] lver_arr = lver.ToArray();
            UInt32[] lind_arr = lind.ToArray();
            // calcolo delle perpendicolari ai vertici
            XnaBase.CalcolaPerpendicolari(lver_arr, lind_arr);
            // creazione buffers
            VertexBuffer vb = new VertexBuffer(dev, XnaBase.VertexPositionNormalColor.VertexDeclaration, lver_arr.Length, usage);
            vb.SetData<XnaBase.VertexPositionNormalColor>(lver_arr);
            IndexBuffer ib = new IndexBuffer(dev, typeof(UInt32), lind_arr.Length, usage);
            ib.SetData<UInt32>(lind_arr);
            // creazione datibuffer
            DatiBuffer res = new DatiBuffer();
            res.PrimitiveType = PrimitiveType.TriangleList;
            res.BaseVertex = 0;
            res.MinVertexIndex = 0;
            res.NumVertices = lver.Count;
            res.StartIndex = 0;
            res.PrimitiveCount = lind.Count / 3;
            res.BufVertexBuffer = vb;
            res.BufIndexBuffer = ib;
            // sfera minima
            Vector3[] vv = CreaVerticiGrafico();
            // The sphere is built from the chart curve, not from the background corners.
            res.BoundingSphere = XnaBase.CalcolaSferaCircoscrittaBubble(vv, true);
            // ritorno
            res.Id = String.Empty;
            return res;
            }
        }


        /// <summary>
        /// Crea il buffer per il campo indicato della cartella per lo sfondo indicato.
        /// </summary>
        /// <param name="dev">dispositivo grafici</param>
        /// <param name="opzd">opzioni di disegno</param>
        /// <param name="lver">lista vertici attualmente presenti</param>
        /// <param name="lind">lista indici attualmente presenti</param>
        /// <param name="x0">valore iniziale in ascisse</param>
        /// <param name="y0">valore iniziale in ordinante</param>
        /// <param name="x1">valore finale in ascisse</param>
        /// <param name="y1">valore finale in ordinate</param>
        /// <param name="scx">coefficiente di scala in direzione x</param>
        /// <param name="scy">coefficiente di scala in direzione y</param>
        private void CreaBufferSfondoCampo(
            GraphicsDevice dev, XnaBase.OpzDisegno opzd, List<XnaBase.VertexPositionNormalColor> lver,
            List<UInt32> lind, double x0, double y0, double x1, double y1,
            double scx, double scy)
        {
            // parallelogramma lato negativo
            G3dPunto npt;
            G3dPunto npt1;
            // Upper quad: it runs from the curve up to max when the field is at or above the
            // median. When the field reaches below the median, it runs from the median up to max
            // instead, because the area there hangs below the median.
            if (y0 >= m_gymed && y1 >= m_gymed)
            {
                npt = CalcolaPuntoGrafico(x0, y0, scx, scy);
                npt1 = CalcolaPuntoGrafico(x1, y1, scx, scy);
            }
            else
            {
                npt = CalcolaPuntoGrafico(x0, m_gymed, scx, scy);
                npt1 = CalcolaPuntoGrafico(x1, m_gymed, scx, scy);
            }
            lver.Add(new XnaBase.VertexPositionNormalColor(XnaBase.RHPunto(npt),
                Vector3.Zero, m_colsf));
            lver.Add(new XnaBase.VertexPositionNormalColor(XnaBase.RHPunto(npt1),
                Vector3.Zero, m_colsf));
            // The top edge is added in reverse x order, so the four vertices go round the quad.
            // The triangles (0,1,2) and (0,2,3) depend on this order.
            npt = CalcolaPuntoGrafico(x1, m_gymax, scx, scy);
            npt1 = CalcolaPuntoGrafico(x0, m_gymax, scx, scy);
            lver.Add(new XnaBase.VertexPositionNormalColor(XnaBase.RHPunto(npt),
                Vector3.Zero, m_colsf));
            lver.Add(new XnaBase.VertexPositionNormalColor(XnaBase.RHPunto(npt1),
                Vector3.Zero, m_colsf));
            lind.Add(XnaBase.ConvertToIndex(lver.Count - 4));
            lind.Add(XnaBase.ConvertToIndex(lver.Count - 3));
            lind.Add(XnaBase.ConvertToIndex(lver.Count - 2));
            lind.Add(XnaBase.ConvertToIndex(lver.Count - 4));
            lind.Add(XnaBase.ConvertToIndex(lver.Count - 2));
            lind.Add(XnaBase.ConvertToIndex(lver.Count - 1));
            // parallelogramma lato positivo
            npt = CalcolaPuntoGrafico(x0, m_gymin, scx, scy);
            npt1 = CalcolaPuntoGrafico(x1, m_gymin, scx, scy);
            lver.Add(new XnaBase.VertexPositionNormalColor(XnaBase.RHPunto(npt),
                Vector3.Zero, m_colsf));
            lver.Add(new XnaBase.VertexPositionNormalColor(XnaBase.RHPunto(npt1),
                Vector3.Zero, m_colsf));
            // Together the two quads leave uncovered exactly the strip between the curve and the
            // median, which is the strip filled by the chart mesh.
            if (y0 <= m_gymed && y1 <= m_gymed)
            {
                npt = CalcolaPuntoGrafico(x1, y1, scx, scy);
                npt1 = CalcolaPuntoGrafico(x0, y0, scx, scy);
            }
            else
            {
                npt = CalcolaPuntoGrafico(x1, m_gymed, scx, scy);
                npt1 = CalcolaPuntoGrafico(x0, m_gymed, scx, scy);
            }
            lver.Add(new XnaBase.VertexPositionNormalColor(XnaBase.RHPunto(npt),
                Vector3.Zero, m_colsf));
            lver.Add(new XnaBase.VertexPositionNormalColor(XnaBase.RHPunto(npt1),
                Vector3.Zero, m_colsf));
            lind.Add(XnaBase.ConvertToIndex(lver.Count - 4));
            lind.Add(XnaBase.ConvertToIndex(lver.Count - 3));
            lind.Add(XnaBase.ConvertToIndex(lver.Count - 2));
            lind.Add(XnaBase.ConvertToIndex(lver.Count - 4));
            lind.Add(XnaBase.ConvertToIndex(lver.Count - 2));
            lind.Add(XnaBase.ConvertToIndex(lver.Count - 1));
        }


        /// <summary>
        /// Crea la rappresentazione a bordo per il campo di sfondo.
        /// </summary>
        /// <param name="dev">dispositivo grafico da usare</param>
        /// <param name="opzd">opzioni di disegno</param>
        private void CreaBordoSfondo(GraphicsDevice dev, XnaBase.OpzDisegno opzd)
        {
            if (!m_eb)
            {
                m_eb_pts = null;
                return;
            }
            // Closed outline of the frame. The fifth point repeats the origin so the polyline
            // returns to its start.
            m_eb_pts = new VertexPositionColor[5];
            m_eb_pts[0].Position = XnaBase.RHPunto(m_o);
            m_eb_pts[0].Color = opzd.ColoreBordi;
            m_eb_pts[1].Position = XnaBase.RHPunto(m_o + m_x);
            m_eb_pts[1].Color = opzd.ColoreBordi;
            m_eb_pts[2].Position = XnaBase.RHPunto(m_o + m_x + m_y);
            m_eb_pts[2].Color = opzd.ColoreBordi;
            m_eb_pts[3].Position = XnaBase.RHPunto(m_o + m_y);
            m_eb_pts[3].Color = opzd.ColoreBordi;
            m_eb_pts[4].Position = XnaBase.RHPunto(m_o);
            m_eb_pts[4].Color = opzd.ColoreBordi;
        }


        /// <summary>
        /// Metodo invocato dopo la creazione del device grafico che deve creare
        /// il vertex buffer, l'index buffer riempirli e definire un oggetto BufferData.
        /// </summary>
        /// <param name="dev">dispositivo grafico</param>
        /// <param name="ris">gestore risorse</param>
        /// <param name="opzd">opzioni di disegno</param>
        /// <param name="usage">opzioni di utilizzo</param>
        /// <returns>lista degli oggetti datibuffer</returns>
        protected override DatiBuffer[] EleIndVerCreaDatiBuffer(GraphicsDevice dev,
            XnaRisorse ris, XnaBase.OpzDisegno opzd, BufferUsage usage)
        {
            DatiBuffer[] res = null;
            double scx, scy;
            CalcolaScala(out scx, out scy);
            // With no usable scale there is nothing to draw, and no empty buffer is created. The
            // background buffer comes before the chart buffer. Reordering is disabled, so this
            // order is the drawing order.
            if (scx <= 0.0 || scy <= 0.0)
            {
                res = new DatiBuffer[0];
            }
            else if (m_sf)
            {
                res = new DatiBuffer[2];
                res[0] = CreaBufferSfondo(dev, opzd, usage);
                res[1] = CreaBufferGrafico(dev, opzd, usage);
            }
            else
            {
                res = new DatiBuffer[1];
                res[0] = CreaBufferGrafico(dev, opzd, usage);
            }
            // The wireframes are rebuilt whenever the buffers are recreated, so they stay
            // consistent with the current data and the border colour.
            CreaBordoGrafico(dev, opzd);
            CreaBordoValoreMedio(dev, opzd);
            CreaBordoSfondo(dev, opzd);
            return res;
        }


        /// <summary>
        /// Ritorna la matrice identità come matrice mondo dell'elemento.
        /// </summary>
        protected override Matrix EleIndVerCreaMatriceMondo()
        {
            return Matrix.Identity;
        }


        /// <summary>
        /// Aggiorna l'elemento.
        /// </summary>
        /// <param name="tt">tempo trascorso dall'inizio</param>
        /// <param name="dt">delta tempo rispetto all'ultimo update</param>
        protected override bool EleIndVerAggiorna(TimeSpan tt, TimeSpan dt)
        {
            return false;    // aggiornamento non richiesto
        }


        /// <summary>
        /// Imposta l'effetto da usare per disegnare l'elemento.
        /// </summary>
        /// <param name="eff">effetti</param>
        /// <param name="ris">risorse</param>
        /// <param name="ind">indice mesh da disegnare</param>
        /// <param name="opzd">opzioni di disegno</param>
        /// <param name="id">stringa di identificazione del datibuffer</param>
        protected override Effect EleIndImpostaEffetto(
            XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd, int ind, String id)
        {
            // Blending follows the transparency flag. Culling is off because the strip triangles
            // do not share one winding, and the chart must be visible from both sides.
            return eff.EffVertexColor(m_ab, true, CullMode.None);
        }


        /// <summary>
        /// Se l'elemento lo richiede, vengono scmabiate le mesh nel vettore
        /// degli oggetti datibuffer per permettere lo sfondo prima e il grafico
        /// a seguire
        /// </summary>
        protected override bool EleIndPermettiRiordino
        {
            // Keeping this false preserves the background-then-chart order set when the buffers
            // are created.
            get { return false; }
        }


        /// <summary>
        /// Ritorna il livello di riordino dell'elemento grafico.
        /// </summary>
        protected override int EleIndLivelloRiordino
        {
            get
            {
                // Transparent charts report level 1 and opaque ones level 0.
                if (!m_ab)
                {
                    return 0;
                }
                return 1;
            }
        }


        /// <summary>
        /// Distrugge le risorse grafiche dell'elemento.
        /// </summary>
        protected override void EleDistruggiRisorse()
        {
            base.EleDistruggiRisorse();
            // The wireframe arrays belong to the element and are rebuilt by
            // EleIndVerCreaDatiBuffer, so they are dropped together with the buffers.
            m_eb_ptg = null;
            m_eb_ptm = null;
            m_eb_pts = null;
        }


        /// <summary>
        /// Disegna l'elemento come elemento 2d.
        /// L'elemento viene disegnato dopo che gli elementi 3d sono stati disegnati.
        /// </summary>
        /// <param name="sb">spritebatch</param>
        /// <param name="eff">effetti</param>
        /// <param name="ris">risorse</param>
        /// <param name="opzd">opzioni di disegno</param>
        protected override void EleDisegna2D(SpriteBatch sb, XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd)
        {
            XnaFontDaBitmap fn = ris.DefaultFont();
            Texture2D tex1x1 = ris.DefaultTexture1x1();
            // No labels are drawn without the default font and the default 1x1 texture.
            if (!Object.ReferenceEquals(fn, null) && !Object.ReferenceEquals(tex1x1, null))
            {
                // disegno righe per segnare unità di misura
                // viene disegnata la scala solo se è visibile
                // volume di vista corrente
                BoundingFrustum bf = eff.VolumeVista;
                // valore minimo in ordinata
                String smin = String.Format("{0:N2}", m_gymin);
                // The text size is scaled by the same factor used for drawing, so the background
                // rectangle matches the drawn text.
                Vector2 dim = fn.MisuraTesto(smin);
                dim *= opzd.ScalaTesti;
                // estremo x
                Vector3 pt3d = XnaBase.RHPunto(m_o);
                // A label is drawn only when its anchor corner lies fully inside the view volume.
                if (bf.Contains(pt3d) == ContainmentType.Contains)
                {
                    Vector2 ppt = XnaBase.ProiettaDaMondoASchermo(sb.GraphicsDevice.Viewport, eff, pt3d);
                    Rectangle rc;
                    Vector2 ppos;
                    // The text is drawn only when the alignment succeeds and yields a position and
                    // a rectangle.
                    if (XnaBase.AllineamentoTesto(ppt, dim, G2d.Allineamento.SottoDestra, out ppos, out rc))
                    {
                        XnaBase.RiempiRettangolo(sb, tex1x1, rc, opzd.ColoreSfondoTesti);
                        fn.DisegnaTesto(sb, smin, ppos, opzd.ColoreTesti, opzd.ScalaTesti, 0.5f);
                    }
                }
                // The minimum label is repeated at the far end of the x axis, the bottom-right
                // corner of the frame.
                pt3d = XnaBase.RHPunto(m_o + m_x);
                if (bf.Contains(pt3d) == ContainmentType.Contains)
                {
                    Vector2 ppt = XnaBase.ProiettaDaMondoASchermo(sb.GraphicsDevice.Viewport, eff, pt3d);
                    Rectangle rc;
                    Vector2 ppos;
                    if (XnaBase.AllineamentoTesto(ppt, dim, G2d.Allineamento.SottoDestra, out ppos, out rc))
                    {
                        XnaBase.RiempiRettangolo(sb, tex1x1, rc, opzd.ColoreSfondoTesti);
                        fn.DisegnaTesto(sb, smin, ppos, opzd.ColoreTesti, opzd.ScalaTesti, 0.5f);
                    }
                }
                // disegno righe per segnare anche valori massimi in ordinata
                // viene disegnata la scala solo se è visibile
                String smax = String.Format("{0:N2}", m_gymax);
                // The size is measured again because the maximum text can differ in length from
                // the minimum text.
                dim = fn.MisuraTesto(smax);
                dim *= opzd.ScalaTesti;
                // estremo x
                pt3d = XnaBase.RHPunto(m_o + m_y);
                if (bf.Contains(pt3d) == ContainmentType.Contains)
                {
                    Vector2 ppt = XnaBase.ProiettaDaMondoASchermo(sb.GraphicsDevice.Viewport, eff, pt3d);
                    Rectangle rc;
                    Vector2 ppos;
                    if (XnaBase.AllineamentoTesto(ppt, dim, G2d.Allineamento.SottoDestra, out ppos, out rc))
                    {
                        XnaBase.RiempiRettangolo(sb, tex1x1, rc, opzd.ColoreSfondoTesti);
                        fn.DisegnaTesto(sb, smax, ppos, opzd.ColoreTesti, opzd.ScalaTesti, 0.5f);
                    }
                }
                pt3d = XnaBase.RHPunto(m_o + m_x + m_y);
                if (bf.Contains(pt3d) == ContainmentType.Contains)
                {
                    Vector2 ppt = XnaBase.ProiettaDaMondoASchermo(sb.GraphicsDevice.Viewport, eff, pt3d);
                    Rectangle rc;
                    Vector2 ppos;
                    if (XnaBase.AllineamentoTesto(ppt, dim, G2d.Allineamento.SottoDestra, out ppos, out rc))
                    {
                        XnaBase.RiempiRettangolo(sb, tex1x1, rc, opzd.ColoreSfondoTesti);
                        fn.DisegnaTesto(sb, smax, ppos, opzd.ColoreTesti, opzd.ScalaTesti, 0.5f);
                    }
                }
            }
        }


        /// <summary>
        /// Disegna l'elemento come elemento 3d.
        /// L'elemento viene disegnato dopo che sono stati disegnati tutti gli elementi opachi 3d.
        /// </summary>
        /// <param name="eff">effetti</param>
        /// <param name="ris">risorse</param>
        /// <param name="opzd">opzioni di disegno</param>
        protected override void EleDisegna3D(XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd)
        {
            base.EleDisegna3D(eff, ris, opzd);
            // Each wireframe needs both the flag and a built array, because
            // EleIndVerCreaDatiBuffer may not have run yet or the resources may have been
            // destroyed.
            if (m_eb && !Object.ReferenceEquals(m_eb_ptg, null))
            {
                XnaBase.DisegnaWireFramePunti(eff, m_eb_ptg);
            }
            if (m_eb && !Object.ReferenceEquals(m_eb_ptm, null))
            {
                XnaBase.DisegnaWireFramePunti(eff, m_eb_ptm);
            }
            if (m_eb && !Object.ReferenceEquals(m_eb_pts, null))
            {
                XnaBase.DisegnaWireFramePunti(eff, m_eb_pts);
            }
        }


        /// <summary>
        /// Ritorna una copia distinta dell'elemento corrente.
        /// </summary>
        public override XnaElemento Clone()
        {
            return new XnaEleGraficoAreaColori(this);
        }


        /// <summary>
        /// Ritorna un valore booleano vero se due istanze di elementi grafici
        /// sono uguali, falso altrimenti.
        /// </summary>
        /// <param name="obj">oggetto da comparare all'istanza corrente</param>
        public override bool Equals(object obj)
        {
            if (Object.ReferenceEquals(obj, null))
            {
                return false;
            }
            if (!(obj is XnaEleGraficoAreaColori))
            {
                return false;
            }
            XnaEleGraficoAreaColori other = obj as XnaEleGraficoAreaColori;
            // The comparison covers geometry, data, bounds, colours and the two flags, and then
            // defers to the base class for the rest.
            if (m_o != other.m_o)
            {
                return false;
            }
            if (m_x != other.m_x)
            {
                return false;
            }
            if (m_y != other.m_y)
            {
                return false;
            }
            // Arrays are compared element by element. Arrays of different lengths are never equal.
            if (m_gx.Length != other.m_gx.Length)
            {
                return false;
            }
            for (int i = 0; i < m_gx.Length; ++i)
            {
                if (m_gx[i] != other.m_gx[i])
                {
                    return false;
                }
            }
            if (m_gy.Length != other.m_gy.Length)
            {
                return false;
            }
            for (int i = 0; i < m_gy.Length; ++i)
            {
                if (m_gy[i] != other.m_gy[i])
                {
                    return false;
                }
            }
            if (m_gymax != other.m_gymax)
            {
                return false;
            }
            if (m_gymed != other.m_gymed)
            {
                return false;
            }
            if (m_gymin != other.m_gymin)
            {
                return false;
            }
            if (m_colmax != other.m_colmax)
            {
                return false;
            }
            if (m_colmed != other.m_colmed)
            {
                return false;
            }
            if (m_colmin != other.m_colmin)
            {
                return false;
            }
            if (m_sf != other.m_sf || m_colsf != other.m_colsf)
            {
                return false;
            }
            if (m_eb != other.m_eb)
            {
                return false;
            }
            if (m_ab != other.m_ab)
            {
                return false;
            }
            return base.Equals(obj);
        }


        /// <summary>
        /// Ritorna il codice di hash associato all'istanza corrente.
        /// </summary>
        public override int GetHashCode()
        {
            // The hash comes only from the base class, so two elements equal by the checks above
            // can still hash differently if their base state differs.
            return base.GetHashCode();
        }
    }
}
