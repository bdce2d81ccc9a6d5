using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace MideVan
{
  /// <summary>
  /// Elemento Xna sotto forma di triangoli normali.
  /// </summary>
  public sealed class XnaEleTriColoreNormale : XnaElemento
  {
    //elenco delle coordinate dei punti
    private XnaBase.VertexPositionNormalColor[] m_v;
    //cull mode delle primitive
    private CullMode m_cm;
    //effettuare il gamma correction
    private bool m_ab;
    //mostra anche i wireframe sopra i triangoli
    private bool m_eb;
    //sfera di collisione
    private BoundingSphere m_bs;


    /// <summary>
    /// Costruttore dummy.
    /// </summary>
    public XnaEleTriColoreNormale()
    {
      //geometria
      m_v = new XnaBase.VertexPositionNormalColor[0];
      m_cm = CullMode.None;
      m_ab = false;
      m_eb = false;
      m_bs = this.CalcolaSferaCircoscritta();
    }

    /// <summary>
    /// Costruttore per solo triangolo.
    /// </summary>
    /// <param name="p0"></param>
    /// <param name="c0"></param>
    /// <param name="p1"></param>
    /// <param name="c1"></param>
    /// <param name="p2"></param>
    /// <param name="c2"></param>
    /// <param name="cm"></param>
    /// <param name="ab"></param>
    /// <param name="eb"></param>
    public XnaEleTriColoreNormale(
      G3dPunto p0, Color c0,
      G3dPunto p1, Color c1,
      G3dPunto p2, Color c2,
      CullMode cm, bool ab, bool eb
      ) :
      this(p0, c0, p1, c1, p2, c2, cm, ab, eb, string.Empty)
    {
    }

    /// <summary>
    /// Costruttore per solo triangolo.
    /// </summary>
    /// <param name="p0"></param>
    /// <param name="c0"></param>
    /// <param name="p1"></param>
    /// <param name="c1"></param>
    /// <param name="p2"></param>
    /// <param name="c2"></param>
    /// <param name="cm"></param>
    /// <param name="ab"></param>
    /// <param name="eb"></param>
    public XnaEleTriColoreNormale(
      G3dPunto p0, Color c0,
      G3dPunto p1, Color c1,
      G3dPunto p2, Color c2,
      CullMode cm, bool ab, bool eb, string eis
      ) :
      this(p0, c0, p1, c1, p2, c2, cm, ab, eb, eis, XnaBase.EleStato.Nessuno)
    {
    }

    /// <summary>
    /// Costruttore per solo triangolo con info stringa e stato.
    /// </summary>
    /// <param name="p0"></param>
    /// <param name="c0"></param>
    /// <param name="p1"></param>
    /// <param name="c1"></param>
    /// <param name="p2"></param>
    /// <param name="c2"></param>
    /// <param name="cm"></param>
    /// <param name="ab"></param>
    /// <param name="eb"></param>
    /// <param name="eis"></param>
    /// <param name="st"></param>
    public XnaEleTriColoreNormale(
      G3dPunto p0, Color c0,
      G3dPunto p1, Color c1,
      G3dPunto p2, Color c2,
      CullMode cm, bool ab, bool eb, string eis, XnaBase.EleStato st
      ) :
      base(st, eis)
    {
      //punti
      Vector3 v0 = XnaBase.RHPunto(p0);
      Vector3 v1 = XnaBase.RHPunto(p1);
      Vector3 v2 = XnaBase.RHPunto(p2);
      //normale comune dei tre punti
      Vector3 va = v0 - v2;
      Vector3 vb = v0 - v1;
      Vector3 vn = Vector3.Cross(va, vb);
      // For degenerate input (three collinear or coincident points) the cross product is zero, and
      // normalizing it gives NaN components.
      vn.Normalize();
      //geometria
      m_v = new XnaBase.VertexPositionNormalColor[3];
      // With alpha blending on, colours are converted with FromNonPremultiplied so RGB is
      // multiplied by alpha. For example, (255, 0, 0, 128) becomes roughly (128, 0, 0, 128). The
      // original values are not kept.
      if (ab)
      {
        c0 = Color.FromNonPremultiplied(c0.ToVector4());
        c1 = Color.FromNonPremultiplied(c1.ToVector4());
        c2 = Color.FromNonPremultiplied(c2.ToVector4());
      }
      m_v[0] = new XnaBase.VertexPositionNormalColor(v0, vn, c0);
      m_v[1] = new XnaBase.VertexPositionNormalColor(v1, vn, c1);
      m_v[2] = new XnaBase.VertexPositionNormalColor(v2, vn, c2);
      m_cm = cm;
      m_ab = ab;
      m_eb = eb;
      m_bs = this.CalcolaSferaCircoscritta();
    }

    /// <summary>
    /// Costruttore per solo triangolo.
    /// </summary>
    /// <param name="p0"></param>
    /// <param name="n0"></param>
    /// <param name="c0"></param>
    /// <param name="p1"></param>
    /// <param name="n1"></param>
    /// <param name="c1"></param>
    /// <param name="p2"></param>
    /// <param name="n2"></param>
    /// <param name="c2"></param>
    /// <param name="cm"></param>
    /// <param name="eb"></param>
    public XnaEleTriColoreNormale(
      G3dPunto p0, G3dVettore n0, Color c0,
      G3dPunto p1, G3dVettore n1, Color c1,
      G3dPunto p2, G3dVettore n2, Color c2,
      CullMode cm, bool ab, bool eb
      ) :
      this(p0, n0, c0, p1, n1, c1, p2, n2, c2, cm, ab, eb, string.Empty)
    {
    }

    /// <summary>
    /// Costruttore per solo triangolo.
    /// </summary>
    /// <param name="p0"></param>
    /// <param name="n0"></param>
    /// <param name="c0"></param>
    /// <param name="p1"></param>
    /// <param name="n1"></param>
    /// <param name="c1"></param>
    /// <param name="p2"></param>
    /// <param name="n2"></param>
    /// <param name="c2"></param>
    /// <param name="cm"></param>
    /// <param name="eb"></param>
    public XnaEleTriColoreNormale(
      G3dPunto p0, G3dVettore n0, Color c0,
      G3dPunto p1, G3dVettore n1, Color c1,
      G3dPunto p2, G3dVettore n2, Color c2,
      CullMode cm, bool ab, bool eb, string eis
      ) :
      this(p0, n0, c0, p1, n1, c1, p2, n2, c2, cm, ab, eb, eis, XnaBase.EleStato.Nessuno)
    {
    }

    /// <summary>
    /// Costruttore per solo triangolo con info stringa e stato.
    /// </summary>
    /// <param name="p0"></param>
    /// <param name="n0"></param>
    /// <param name="c0"></param>
    /// <param name="p1"></param>
    /// <param name="n1"></param>
    /// <param name="c1"></param>
    /// <param name="p2"></param>
    /// <param name="n2"></param>
    /// <param name="c2"></param>
    /// <param name="cm"></param>
    /// <param name="eb"></param>
    /// <param name="eis"></param>
    /// <param name="st"></param>
    public XnaEleTriColoreNormale(
      G3dPunto p0, G3dVettore n0, Color c0,
      G3dPunto p1, G3dVettore n1, Color c1,
      G3dPunto p2, G3dVettore n2, Color c2,
      CullMode cm, bool ab, bool eb, string eis, XnaBase.EleStato st
      ) :
      base(st, eis)
    {
      //punti
      Vector3 v0 = XnaBase.RHPunto(p0);
      Vector3 v1 = XnaBase.RHPunto(p1);
      Vector3 v2 = XnaBase.RHPunto(p2);
      //normali
      Vector3 vn0 = XnaBase.RHVettore(n0);
      // Incoming normals are normalized here, so callers may pass vectors of any non-zero length.
      // A zero vector gives NaN.
      vn0.Normalize();
      Vector3 vn1 = XnaBase.RHVettore(n1);
      vn1.Normalize();
      Vector3 vn2 = XnaBase.RHVettore(n2);
      vn2.Normalize();
      //geometria
      m_v = new XnaBase.VertexPositionNormalColor[3];
      m_v[0] = new XnaBase.VertexPositionNormalColor(v0, vn0, ab ? Color.FromNonPremultiplied(c0.ToVector4()) : c0);
      m_v[1] = new XnaBase.VertexPositionNormalColor(v1, vn1, ab ? Color.FromNonPremultiplied(c1.ToVector4()) : c1);
      m_v[2] = new XnaBase.VertexPositionNormalColor(v2, vn2, ab ? Color.FromNonPremultiplied(c2.ToVector4()) : c2);
      m_cm = cm;
      m_ab = ab;
      m_eb = eb;
      m_bs = this.CalcolaSferaCircoscritta();
    }

    /// <summary>
    /// Costruttore da più triangoli coi colori.
    /// </summary>
    /// <param name="p"></param>
    /// <param name="c"></param>
    /// <param name="cm"></param>
    /// <param name="ab"></param>
    /// <param name="eb"></param>
    public XnaEleTriColoreNormale(IList<G3dPunto> p, IList<Color> c, CullMode cm, bool ab, bool eb) :
      this(p, c, cm, ab, eb, string.Empty)
    {
    }

    /// <summary>
    /// Costruttore da più triangoli coi colori.
    /// </summary>
    /// <param name="p"></param>
    /// <param name="c"></param>
    /// <param name="cm"></param>
    /// <param name="ab"></param>
    /// <param name="eb"></param>
    public XnaEleTriColoreNormale(IList<G3dPunto> p, IList<Color> c, CullMode cm, bool ab, bool eb, string eis) :
      this(p, c, cm, ab, eb, eis, XnaBase.EleStato.Nessuno)
    {
    }

    /// <summary>
    /// Costruttore da più triangoli coi colori.
    /// </summary>
    /// <param name="p"></param>
    /// <param name="c"></param>
    /// <param name="cm"></param>
    /// <param name="ab"></param>
    /// <param name="eb"></param>
    /// <param name="eis"></param>
    /// <param name="st"></param>
    public XnaEleTriColoreNormale(IList<G3dPunto> p, IList<Color> c, CullMode cm, bool ab, bool eb, string eis, XnaBase.EleStato st) :
      base(st, eis)
    {
      // Vertices are read in consecutive groups of three, so cnt is cut to a multiple of 3: if the
      // shorter list has 7 entries, the seventh is left out.
      int cnt = Math.Min(p.Count, c.Count);
      cnt -= cnt % 3;
      m_v = new XnaBase.VertexPositionNormalColor[cnt];
      for (int i = 0; i < cnt; i += 3)
      {
        Vector3 v0 = XnaBase.RHPunto(p[i]);
        Vector3 v1 = XnaBase.RHPunto(p[i + 1]);
        Vector3 v2 = XnaBase.RHPunto(p[i + 2]);
        //normale
        Vector3 v01 = v0 - v2;
        Vector3 v02 = v0 - v1;
        Vector3 vn = Vector3.Cross(v01, v02);
        vn.Normalize();
        //geometria
        m_v[i] = new XnaBase.VertexPositionNormalColor(v0, vn, ab ? Color.FromNonPremultiplied(c[i].ToVector4()) : c[i]);
        m_v[i + 1] = new XnaBase.VertexPositionNormalColor(v1, vn, ab ? Color.FromNonPremultiplied(c[i + 1].ToVector4()) : c[i + 1]);
        m_v[i + 2] = new XnaBase.VertexPositionNormalColor(v2, vn, ab ? Color.FromNonPremultiplied(c[i + 2].ToVector4()) : c[i + 2]);
      }
      m_cm = cm;
      m_ab = ab;
      m_eb = eb;
      m_bs = this.CalcolaSferaCircoscritta();
    }

    /// <summary>
    /// Costruttore da più triangoli coi colori.
    /// </summary>
    /// <param name="p"></param>
    /// <param name="n"></param>
    /// <param name="c"></param>
    /// <param name="cm"></param>
    /// <param name="ab"></param>
    /// <param name="eb"></param>
    public XnaEleTriColoreNormale(IList<G3dPunto> p, IList<G3dVettore> n, IList<Color> c, CullMode cm, bool ab, bool eb) :
      this(p, n, c, cm, ab, eb, string.Empty)
    {
    }

    /// <summary>
    /// Costruttore da più triangoli coi colori.
    /// </summary>
    /// <param name="p"></param>
    /// <param name="n"></param>
    /// <param name="c"></param>
    /// <param name="cm"></param>
    /// <param name="ab"></param>
    /// <param name="eb"></param>
    public XnaEleTriColoreNormale(IList<G3dPunto> p, IList<G3dVettore> n, IList<Color> c, CullMode cm, bool ab, bool eb, string eis) :
      this(p, n, c, cm, ab, eb, eis, XnaBase.EleStato.Nessuno)
    {
    }

    /// <summary>
    /// Costruttore da più triangoli coi colori.
    /// </summary>
    /// <param name="p"></param>
    /// <param name="n"></param>
    /// <param name="c"></param>
    /// <param name="cm"></param>
    /// <param name="ab"></param>
    /// <param name="eb"></param>
    /// <param name="eis"></param>
    /// <param name="st"></param>
    public XnaEleTriColoreNormale(IList<G3dPunto> p, IList<G3dVettore> n, IList<Color> c, CullMode cm, bool ab, bool eb, string eis, XnaBase.EleStato st) :
      base(st, eis)
    {
      // Each vertex takes its own normal, and the count is the smallest of the three lists. Only
      // vertices up to that count are built.
      int cnt = Math.Min(p.Count, n.Count);
      cnt = Math.Min(cnt, c.Count);
      m_v = new XnaBase.VertexPositionNormalColor[cnt];
      // Unlike the other list constructor, this loop runs per vertex. A count that is not a
      // multiple of 3 leaves trailing vertices that NumeroTriangoli ignores when drawing, but the
      // bounding sphere still includes them.
      for (int i = 0; i < cnt; i++)
      {
        Vector3 vn = XnaBase.RHVettore(n[i]);
        vn.Normalize();
        m_v[i] = new XnaBase.VertexPositionNormalColor(XnaBase.RHPunto(p[i]), vn, ab ? Color.FromNonPremultiplied(c[i].ToVector4()) : c[i]);
      }
      m_cm = cm;
      m_ab = ab;
      m_eb = eb;
      m_bs = this.CalcolaSferaCircoscritta();
    }

    /// <summary>
    /// Costruttore da oggetto.
    /// </summary>
    /// <param name="xe"></param>
    public XnaEleTriColoreNormale(XnaEleTriColoreNormale xe) :
      base(xe)
    {
      //clona punti
      m_v = new XnaBase.VertexPositionNormalColor[xe.m_v.Length];
      for (int i = 0; i < xe.m_v.Length; i++)
      {
        // Every vertex is rebuilt into a new array, so the clone never shares m_v with the source.
        // The sphere is copied instead of recomputed.
        m_v[i] = new XnaBase.VertexPositionNormalColor(xe.m_v[i].Position, xe.m_v[i].Normal, xe.m_v[i].Color);
      }
      m_cm = xe.m_cm;
      m_ab = xe.m_ab;
      m_eb = xe.m_eb;
      m_bs = xe.m_bs;
    }

    /// <summary>
    /// Numero di triangoli.
    /// </summary>
    public int NumeroTriangoli
    {
      get
      {
        // Integer division drops any trailing one or two vertices. For example, 8 vertices give 2
        // triangles.
        return m_v.Length / 3;
      }
    }

    /// <summary>
    /// Calcola la sfera circoscritta dei punti.
    /// </summary>
    /// <returns></returns>
    private BoundingSphere CalcolaSferaCircoscritta()
    {
      // An empty element gets a zero-radius sphere at the origin instead of calling the bubble
      // algorithm with no points.
      if (m_v.Length <= 0)
      {
        return new BoundingSphere(Vector3.Zero, 0.0f);
      }
      Vector3[] pn = new Vector3[m_v.Length];
      for (int i = 0; i < m_v.Length; i++)
      {
        pn[i] = m_v[i].Position;
      }
      return XnaBase.CalcolaSferaCircoscrittaBubble(pn, true);
    }

    /// <summary>
    /// Hai dei limiti?
    /// </summary>
    protected override bool EleHaLimiti
    {
      get
      {
        return NumeroTriangoli > 0;
      }
    }

    /// <summary>
    /// Inizializza l'elemento.
    /// </summary>
    protected override void EleInizializza(GraphicsDevice dev, XnaBase.OpzDisegno opzd)
    {
    }

    /// <summary>
    /// Crea le risorse dell'elemento.
    /// </summary>
    /// <param name="dev"></param>
    protected override void EleCreaRisorse(GraphicsDevice dev, XnaRisorse ris, XnaBase.OpzDisegno opzd)
    {
    }

    /// <summary>
    /// Distrugge le risorse dell'elemento.
    /// </summary>
    protected override void EleDistruggiRisorse()
    {
    }

    /// <summary>
    /// Aggiorna l'elemento.
    /// </summary>
    /// <param name="tt"></param>
    /// <param name="dt"></param>
    protected override void EleAggiorna(TimeSpan tt, TimeSpan dt, XnaBase.OpzDisegno opzd)
    {
    }

    /// <summary>
    /// Disegna le parti 2d con il passato spritebatch.
    /// </summary>
    /// <param name="sb"></param>
    protected override void EleDisegna2D(SpriteBatch sb, XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd)
    {
    }

    /// <summary>
    /// Disegna le parti 3d con il passato effetto.
    /// </summary>
    /// <param name="eff"></param>
    protected override void EleDisegna3D(XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd)
    {
      //numero triangoli
      int ntri = this.NumeroTriangoli;
      // With no full triangle there is nothing to draw, and the wireframe is skipped as well.
      if (ntri <= 0)
      {
        //nullla da disegnare
        return;
      }
      //prepara effetto
      eff.MatriceMondo = Matrix.Identity;
      //apply delle passate
      Effect ea = eff.EffVertexColor(this.m_ab, true, this.m_cm);
      foreach (EffectPass pass in ea.CurrentTechnique.Passes)
      {
        pass.Apply();
        eff.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, m_v, 0, ntri, XnaBase.VertexPositionNormalColor.VertexDeclaration);
      }
      //pulisce
      eff.EffReset();
      if (this.m_eb)
      {
        //disegna anche il wireframe
        VertexPositionColor[] ve = new VertexPositionColor[4];
        for (int i = 0; i < this.NumeroTriangoli; i++)
        {
          ve[0].Position = this.m_v[3 * i].Position;
          ve[0].Color = this.m_v[3 * i].Color;
          ve[1].Position = this.m_v[3 * i + 1].Position;
          ve[1].Color = this.m_v[3 * i + 1].Color;
          ve[2].Position = this.m_v[3 * i + 2].Position;
          ve[2].Color = this.m_v[3 * i + 2].Color;
          ve[3].Position = ve[0].Position;
          ve[3].Color = ve[0].Color;
          XnaBase.DisegnaWireFramePunti(eff, ve);
        }
      }
    }

    /// <summary>
    /// Restituisce il bounding sphere dell'elemento.
    /// </summary>
    /// <param name="ris"></param>
    /// <returns></returns>
    protected override BoundingSphere EleSferaCircoscritta(XnaRisorse ris)
    {
      return m_bs;
    }

    /// <summary>
    /// Suggerisce un ordinamento in distanza dalla posizione.
    /// </summary>
    protected override void EleOrdinaDistanza(Vector3 p, Vector3 v, XnaRisorse ris, out float d, out int ili)
    {
      //centro
      Vector3 vCentro = m_bs.Center;
      // d is the distance along v from p to the sphere centre. Centres at or behind p get
      // +infinity, so they sort last.
      float l = Vector3.Dot(v, vCentro - p);
      if (l <= 0)
      {
        d = float.PositiveInfinity;
      }
      else
      {
        d = l;
      }
      // Blended elements report 1 and opaque ones report 0, so the caller can tell them apart when
      // ordering draws.
      ili = this.m_ab ? 1 : 0;
    }

    /// <summary>
    /// Cerca di vedere se il raggio interseca l'elemento.
    /// </summary>
    /// <param name="r"></param>
    /// <returns></returns>
    protected override bool EleIntersecaRaggio(Ray r, bool cc, bool vic, float toll, Predicate<XnaElemento> pred, XnaRisorse ris, out Vector3 pi, out string ie)
    {
      // When cc is set, only the base test is used and the per-triangle search is skipped.
      if (cc)
      {
        //collisione canvia, cerca quella principale
        return base.EleIntersecaRaggio(r, true, vic, toll, pred, ris, out pi, out ie);
      }
      //nuova ricerca, deb testare anche la scatola intorno
      if (!base.EleIntersecaRaggio(r, true, vic, toll, pred, ris, out pi, out ie))
      {
        //niente, esce
        return false;
      }
      //ricerca triangoli
      double? minres = null;
      for (int i = 0; i + 2 < m_v.Length; i += 3)
      {
        //prova direttamente l'ig
        float? rest = XnaBase.IntersecaRaggioTriangolo(r, this.m_v[i].Position, this.m_v[i + 1].Position, this.m_v[i + 2].Position);
        if (!rest.HasValue)
        {
          //no
          continue;
        }
        // When vic is false, the first triangle hit in array order is returned, which is not
        // necessarily the nearest one.
        if (!vic)
        {
          //nuova ricerca, primo triangolo
          pi = r.Position + r.Direction * rest.Value;
          ie = this.InfoStringa;
          return true;
        }
        //nuova ricerca, quello più vicino
        if (minres == null || minres.Value > rest.Value)
        {
          pi = r.Position + r.Direction * rest.Value;
          ie = this.InfoStringa;
          minres = (rest == null ? null : (double?)rest.Value);
        }
      }
      if (minres != null)
      {
        //ricerca del triangolo più vicino
        return true;
      }
      //niente, esce
      pi = Vector3.Zero;
      ie = string.Empty;
      return false;
    }

    /// <summary>
    /// Clona l'oggetto.
    /// </summary>
    /// <returns></returns>
    public override XnaElemento Clone()
    {
      return new XnaEleTriColoreNormale(this);
    }

    /// <summary>
    /// Comparazione profonda.
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public override bool Equals(object obj)
    {
      if (object.ReferenceEquals(obj, null))
      {
        return false;
      }
      XnaEleTriColoreNormale xe = obj as XnaEleTriColoreNormale;
      if (xe == null)
      {
        return false;
      }
      // Vertex arrays are compared element by element after the lengths match, and the base
      // comparison runs last.
      if (this.m_v.Length != xe.m_v.Length)
      {
        return false;
      }
      for (int i = 0; i < this.m_v.Length; i++)
      {
        if (this.m_v[i] != xe.m_v[i])
        {
          return false;
        }
        if (this.m_v[i] != xe.m_v[i])
        {
          return false;
        }
        if (this.m_v[i] != xe.m_v[i])
        {
          return false;
        }
      }
      if (this.m_cm != xe.m_cm)
      {
        return false;
      }
      if (this.m_ab != xe.m_ab)
      {
        return false;
      }
      if (this.m_eb != xe.m_eb)
      {
        return false;
      }
      return base.Equals(obj);
    }

    /// <summary>
    /// Restituisce l'hashcode dell'istanza.
    /// </summary>
    /// <returns></returns>
    public override int GetHashCode()
    {
      // The hash comes only from the base, so elements that are equal here also share a hash code
      // as long as the base's Equals and GetHashCode agree.
      return base.GetHashCode();
    }
  }
}
