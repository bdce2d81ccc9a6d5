/*
 * Holds an indexed triangle list with per-vertex colours and texture coordinates as a drawable
 * element. The static factories get point, colour, texture-coordinate and index arrays from
 * XnaBase helpers and pass them down the constructor chain. The constructors store those arrays in
 * a nested DatiTriangoli holder, together with cull mode, address mode and three flags. When the
 * base class asks for buffers, missing colours are filled from the texture or from the drawing
 * options and written back into the holder, so later edge drawing reads them too. Vertices get
 * normals and go into one vertex/index buffer pair drawn as a triangle list, while effect choice,
 * edge overlay and ray picking read the same holder.
 */
using System;
using Microsoft.Xna.Framework;

using Microsoft.Xna.Framework.Graphics;

namespace MideVan
{
  /// <summary>
  /// Liste Triangoli indicizzate, con colori e con texture
  /// </summary>
  public sealed class XnaEleIVBListaTriIndColoriTexture : XnaEleIndVerBuffer<XnaBase.VertexPositionNormalColorTexture>
  {
    /// <summary>
    /// Crea dati per un quadrilatero (p0,p1,p2,p3 orientazione di p0 rispetto a p1 e p2 deve essere positiva, p3 è libero)
    /// </summary>
    public static XnaEleIVBListaTriIndColoriTexture CreaDaQuadrilatero(G3dPunto p0, G3dPunto p1, G3dPunto p2, G3dPunto p3, Color col, string t2d, CullMode cm, TextureAddressMode? tam, bool ab, bool eb, string eis)
    {
      // The XnaBase helper fills the four output arrays, and the factory passes them to the
      // constructor that takes eis, so the flag al ends up true and the state is EleStato.Nessuno.
      G3dPunto[] vp; Color[] vc; G2dPunto[] vt; uint[] vi;
      XnaBase.BCPuntiQuadrilatero(p0, p1, p2, p3, col, out vp, out vc, out vt, out vi);
      return new XnaEleIVBListaTriIndColoriTexture(vp, vc, vt, vi, t2d, cm, tam, ab, eb, eis);
    }
    /// <summary>
    /// Crea dati per un quadrilatero (specificando le quantità su lunghezza e larghezza del rettangolo)
    /// </summary>
    public static XnaEleIVBListaTriIndColoriTexture CreaDaQuadrilatero(G3dPunto p0, G3dPunto p1, G3dPunto p2, G3dPunto p3, int n1, int n2, bool aftx, Color col, string t2d, CullMode cm, TextureAddressMode? tam, bool ab, bool eb, string eis)
    {
      G3dPunto[] vp; Color[] vc; G2dPunto[] vt; uint[] vi;
      // n1, n2 and aftx are only forwarded to the XnaBase helper, which decides how the
      // quadrilateral is split into vertices and indices.
      XnaBase.BCPuntiQuadrilatero(p0, p1, p2, p3, n1, n2, aftx, col, out vp, out vc, out vt, out vi);
      return new XnaEleIVBListaTriIndColoriTexture(vp, vc, vt, vi, t2d, cm, tam, ab, eb, eis);
    }
    /// <summary>
    /// Crea dati per un satellite generico, una piramide (se polilinea degenere ad un solo punto), o un cono
    /// </summary>
    public static XnaEleIVBListaTriIndColoriTexture CreaDaSupPoli3dPunto(G3dPunto pt0, G3dPolilinea pol, Color colpt, Color colpol, bool invtri, string t2d, CullMode cm, TextureAddressMode? tam, bool ab, bool eb, string eis)
    {
      G3dPunto[] vp; Color[] vc; G2dPunto[] vt; uint[] vi;
      // Same pattern as the quadrilateral factories; the two colours and invtri go to the XnaBase
      // helper, and the rest goes to the constructor.
      XnaBase.BCPuntiSupPoli3dPunto(pt0, pol, colpt, colpol, invtri, out vp, out vc, out vt, out vi);
      return new XnaEleIVBListaTriIndColoriTexture(vp, vc, vt, vi, t2d, cm, tam, ab, eb, eis);
    }
    /// <summary>
    /// Crea dati per la superficie laterale di un cilindro o di un cono
    /// </summary>
    public static XnaEleIVBListaTriIndColoriTexture CreaDaPoli3dCollegate(G3dPolilinea pol0, G3dPolilinea pol1, Color col0, Color col1, int nl, string t2d, CullMode cm, TextureAddressMode? tam, bool ab, bool eb, string eis)
    {
      G3dPunto[] vp; Color[] vc; G2dPunto[] vt; uint[] vi;
      // nl is passed only to the helper; the element keeps just the arrays the helper returns.
      XnaBase.BCPuntiPoli3dCollegate(pol0, pol1, col0, col1, nl, out vp, out vc, out vt, out vi);
      return new XnaEleIVBListaTriIndColoriTexture(vp, vc, vt, vi, t2d, cm, tam, ab, eb, eis);
    }
    /// <summary>
    /// Crea dati per la superficie laterale di un parallelepipedo
    /// </summary>
    public static XnaEleIVBListaTriIndColoriTexture CreaDaSupParallelepipedo(G3dPolilinea pol0, G3dPolilinea pol1, Color col0, Color col1, string t2d, CullMode cm, TextureAddressMode? tam, bool ab, bool eb, string eis)
    {
      G3dPunto[] vp; Color[] vc; G2dPunto[] vt; uint[] vi;
      // Unlike CreaDaPoli3dCollegate, no count is forwarded, so the helper alone decides the
      // layout from the two polylines.
      XnaBase.BCPuntiSupParallelepipedo(pol0, pol1, col0, col1, out vp, out vc, out vt, out vi);
      return new XnaEleIVBListaTriIndColoriTexture(vp, vc, vt, vi, t2d, cm, tam, ab, eb, eis);
    }
    //
    internal sealed class DatiTriangoli
    {
      /// <summary>
      /// Vertex positions, referenced by the entries of m_it; buffer creation builds one GPU vertex
      /// per entry.
      /// </summary>
      private G3dPunto[] m_pt;
      /// <summary>
      /// When this is null, EleIndVerCreaDatiBuffer replaces it with a filled array, so after the
      /// first buffer creation it is no longer null.
      /// </summary>
      private Color[] m_ct; // può anche essere null, in tal caso si usano la texture o il colore delle opzioni di disegno
      /// <summary>
      /// Read with the same index as m_pt during buffer creation, so it must have at least as many
      /// entries as m_pt.
      /// </summary>
      private G2dPunto[] m_tc;
      /// <summary>
      /// Each value indexes m_pt; one or two leftover entries are skipped by the i + 2 &lt; Length
      /// loops and dropped by the Length / 3 primitive count.
      /// </summary>
      private uint[] m_it; // a gruppi di tre
      /// <summary>
      /// Resource name looked up in ris.Texture2d; when it is empty, no lookup is made and
      /// vertex-colour drawing is used.
      /// </summary>
      private string m_t2d;
      //
      internal DatiTriangoli()
        : this(new G3dPunto[0], new Color[0], new G2dPunto[0], new uint[0], String.Empty)
      { }
      /// <summary>
      /// Stores the caller's arrays by reference, with no copy, so later changes to those arrays
      /// show up here.
      /// </summary>
      internal DatiTriangoli(G3dPunto[] pt, Color[] ct, G2dPunto[] tc, uint[] it, string t2d)
      {
        m_pt = pt; m_ct = ct; m_tc = tc; m_it = it; m_t2d = t2d;
      }
      /// <summary>
      /// Allocates new arrays, so the clone and the source can be given different arrays
      /// independently; a null colour array stays null.
      /// </summary>
      internal DatiTriangoli(DatiTriangoli xe)
      { // clonazione
        m_pt = new G3dPunto[xe.m_pt.Length];
        for (int i = 0; i < xe.m_pt.Length; ++i) m_pt[i] = xe.m_pt[i];
        if (!Object.ReferenceEquals(xe.m_ct, null))
        {
          m_ct = new Color[xe.m_ct.Length];
          for (int i = 0; i < xe.m_ct.Length; ++i) m_ct[i] = xe.m_ct[i];
        }
        else m_ct = null;
        m_tc = new G2dPunto[xe.m_tc.Length];
        for (int i = 0; i < xe.m_tc.Length; ++i) m_tc[i] = xe.m_tc[i];
        m_it = new uint[xe.m_it.Length];
        for (int i = 0; i < xe.m_it.Length; ++i) m_it[i] = xe.m_it[i];
        m_t2d = xe.m_t2d;
      }
      //
      internal G3dPunto[] Vertici { get { return m_pt; } set { m_pt = value; } }
      internal Color[] Colori { get { return m_ct; } set { m_ct = value; } }
      internal G2dPunto[] Coordinate { get { return m_tc; } set { m_tc = value; } }
      internal uint[] Indici { get { return m_it; } set { m_it = value; } }
      internal string Texture { get { return m_t2d; } set { m_t2d = value; } }
      //
      public override bool Equals(Object obj) {
        // Two holders are equal only if every array matches element by element, in order, and the
        // texture names match.
        if (Object.ReferenceEquals(obj, null)) return false;
        if (!(obj is DatiTriangoli)) return false;
        DatiTriangoli chk = obj as DatiTriangoli;
        //
        if (m_pt.Length != chk.m_pt.Length) return false;
        for (int i = 0; i < m_pt.Length; ++i)
        {
          if (m_pt[i] != chk.m_pt[i]) return false;
        }
        //
        if (!Object.ReferenceEquals(m_ct, null) != !Object.ReferenceEquals(chk.m_ct, null)) return false;
        if (!Object.ReferenceEquals(m_ct, null))
        {
          if (m_ct.Length != chk.m_ct.Length) return false;
          for (int i = 0; i < m_ct.Length; ++i)
          {
            if (m_ct[i] != chk.m_ct[i]) return false;
          }
        }
        //
        if (m_tc.Length != chk.m_tc.Length) return false;
        for (int i = 0; i < m_tc.Length; ++i)
        {
          if (m_tc[i] != chk.m_tc[i]) return false;
        }
        //
        if (m_it.Length != chk.m_it.Length) return false;
        for (int i = 0; i < m_it.Length; ++i)
        {
          if (m_it[i] != chk.m_it[i]) return false;
        }
        //
        if (m_t2d != chk.m_t2d) return false;
        //
        return true;
      }
      //
      public override int GetHashCode() {
        return base.GetHashCode();
      }
    }
    //
    private DatiTriangoli m_vi;
    private CullMode m_cm;
    /// <summary>
    /// Null means Mirror is used when the texture effect is built.
    /// </summary>
    private TextureAddressMode? m_tam;
    /// <summary>
    /// When set, colours are converted from non-premultiplied form, the reorder level becomes 1,
    /// and the value is passed to both effects.
    /// </summary>
    private bool m_ab;
    /// <summary>
    /// When set, EleDisegna3D draws each triangle's outline after the solid pass.
    /// </summary>
    private bool m_eb;
    /// <summary>
    /// Only passed through to the effect factories.
    /// </summary>
    private bool m_al;
    //
    public XnaEleIVBListaTriIndColoriTexture()
      : this(new G3dPunto[0], new Color[0], new G2dPunto[0], new uint[0], string.Empty, CullMode.None, null, false, false)
    { }
    public XnaEleIVBListaTriIndColoriTexture(G3dPunto[] pt, Color[] ct, G2dPunto[] tc, uint[] it, string t2d, CullMode cm, TextureAddressMode? tam, bool ab, bool eb)
      : this(pt, ct, tc, it, t2d, cm, tam, ab, eb, String.Empty)
    { }
    public XnaEleIVBListaTriIndColoriTexture(G3dPunto[] pt, Color[] ct, G2dPunto[] tc, uint[] it, string t2d, CullMode cm, TextureAddressMode? tam, bool ab, bool eb, string eis)
      : this(pt, ct, tc, it, t2d, cm, tam, ab, eb, true, eis)
    { }
    public XnaEleIVBListaTriIndColoriTexture(G3dPunto[] pt, Color[] ct, G2dPunto[] tc, uint[] it, string t2d, CullMode cm, TextureAddressMode? tam, bool ab, bool eb, bool al, string eis)
      : this(pt, ct, tc, it, t2d, cm, tam, ab, eb, al, eis, XnaBase.EleStato.Nessuno)
    { }
    /// <summary>
    /// Every constructor chain ends here; the arrays are wrapped, not copied.
    /// </summary>
    public XnaEleIVBListaTriIndColoriTexture(G3dPunto[] pt, Color[] ct, G2dPunto[] tc, uint[] it, string t2d, CullMode cm, TextureAddressMode? tam, bool ab, bool eb, bool al, string eis, XnaBase.EleStato st)
      : base(eis, st)
    {
      m_vi = new DatiTriangoli(pt, ct, tc, it, t2d);
      m_cm = cm;
      m_tam = tam;
      m_ab = ab;
      m_eb = eb;
      m_al = al;
    }
    /// <summary>
    /// The holder is cloned through its copying constructor, so the copy gets its own arrays.
    /// </summary>
    public XnaEleIVBListaTriIndColoriTexture(XnaEleIVBListaTriIndColoriTexture xe)
      : base(xe)
    {
      m_vi = new DatiTriangoli(xe.m_vi);
      m_cm = xe.m_cm;
      m_tam = xe.m_tam;
      m_ab = xe.m_ab;
      m_eb = xe.m_eb;
      m_al = xe.m_al;
    }
    //
    protected override DatiBuffer[] EleIndVerCreaDatiBuffer(GraphicsDevice dev, XnaRisorse ris, XnaBase.OpzDisegno opzd, BufferUsage usage)
    {
      // Colours are derived only when none were supplied; the result is stored back so this runs
      // once.
      if (Object.ReferenceEquals(m_vi.Colori, null))
      {
        Texture2D t2d = null;
        // With an empty name, t2d stays null and the drawing-option colour branch is taken.
        if (!String.IsNullOrEmpty(m_vi.Texture)) ris.Texture2d.Leggi(m_vi.Texture, out t2d);
        if (Object.ReferenceEquals(t2d, null))
        { // uso il passato in opzd
          // Every vertex gets the same opzd.ColoreBordi colour.
          m_vi.Colori = new Color[m_vi.Vertici.Length];
          for (int i = 0; i < m_vi.Vertici.Length; ++i) m_vi.Colori[i] = opzd.ColoreBordi;
        }
        else
        { // leggo dalla texture
          // Each texture coordinate is converted by XnaBase.TexPunto, and XnaBase.LeggiColori
          // returns the sampled colours as the new colour array.
          Microsoft.Xna.Framework.Vector2[] tpos = new Vector2[m_vi.Coordinate.Length];
          for (int i = 0; i < m_vi.Coordinate.Length; ++i) tpos[i] = XnaBase.TexPunto(m_vi.Coordinate[i]);
          m_vi.Colori = XnaBase.LeggiColori(t2d, tpos);
        }
      }
      //
      XnaBase.VertexPositionNormalColorTexture[] vt = new XnaBase.VertexPositionNormalColorTexture[m_vi.Vertici.Length];
      for (int i = 0; i < vt.Length; ++i)
      {
        vt[i].Position = XnaBase.RHPunto(m_vi.Vertici[i]);
        // With m_ab, a colour such as (255,0,0,128) is taken as non-premultiplied and scaled by
        // its alpha, giving about (128,0,0,128).
        vt[i].Color = m_ab ? Color.FromNonPremultiplied(m_vi.Colori[i].ToVector4()) : m_vi.Colori[i];
        vt[i].TextureCoordinate = new Vector2(Convert.ToSingle(m_vi.Coordinate[i].x), Convert.ToSingle(m_vi.Coordinate[i].y));
      }
      // Runs after positions are set, because the normals are computed from those positions
      // through the index triangles.
      XnaBase.CalcolaPerpendicolari(vt, m_vi.Indici);
      VertexBuffer vb = new VertexBuffer(dev, XnaBase.VertexPositionNormalColorTexture.VertexDeclaration, vt.Length, usage);
      vb.SetData(vt);
      // Indices are 32-bit (uint), matching the element type of m_vi.Indici.
      IndexBuffer ib = new IndexBuffer(dev, typeof(uint), m_vi.Indici.Length, usage);
      ib.SetData(m_vi.Indici);
      DatiBuffer[] lbf = new DatiBuffer[1];
      lbf[0] = new DatiBuffer();
      lbf[0].PrimitiveType = PrimitiveType.TriangleList;
      lbf[0].BaseVertex = 0;
      lbf[0].MinVertexIndex = 0;
      lbf[0].NumVertices = vt.Length;
      lbf[0].StartIndex = 0;
      // Integer division: 9 indices give 3 triangles, and 10 indices also give 3.
      lbf[0].PrimitiveCount = m_vi.Indici.Length / 3;
      lbf[0].BufVertexBuffer = vb;
      lbf[0].BufIndexBuffer = ib;
      lbf[0].BoundingSphere = EleIndVerCalcolaSferaCircoscritta();
      lbf[0].Id = String.Empty;
      return lbf;
    }
    //
    protected override BoundingSphere EleIndVerCalcolaSferaCircoscritta()
    {
      // Uses the same RHPunto conversion as the vertex buffer, so the sphere encloses the drawn
      // positions.
      Vector3[] tbv = new Vector3[m_vi.Vertici.Length];
      for (int i = 0; i < m_vi.Vertici.Length; ++i) tbv[i] = XnaBase.RHPunto(m_vi.Vertici[i]);
      return XnaBase.CalcolaSferaCircoscrittaBubble(tbv, true);
    }
    //
    protected override Matrix EleIndVerCreaMatriceMondo() { return Matrix.Identity; }
    //
    protected override bool EleIndVerAggiorna(TimeSpan tt, TimeSpan dt) { return false; }
    //
    protected override Effect EleIndImpostaEffetto(XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd, int ind, string id)
    {
      Effect dft = null;
      Texture2D t2d = null;
      // Same texture lookup as buffer creation; when a texture is found, the texture effect is
      // used with scale 1 and m_tam, or Mirror if m_tam is null.
      if (!String.IsNullOrEmpty(m_vi.Texture)) ris.Texture2d.Leggi(m_vi.Texture, out t2d);
      if (Object.ReferenceEquals(t2d, null)) dft = eff.EffVertexColor(m_ab, m_al, m_cm);
      else dft = eff.EffVertexTexture(m_ab, m_al, m_cm, t2d, 1f, m_tam ?? TextureAddressMode.Mirror);
      return dft;
    }
    //
    protected override int EleIndLivelloRiordino { get { return m_ab ? 1 : 0; } }
    //
    protected override void EleDisegna3D(XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd)
    { // sostituzione per evitare che compaiano i bordi dei poligoni interni
      // The solid pass comes first, then the outlines are drawn over it.
      base.EleDisegna3D(eff, ris, opzd);
      if (m_eb)
      { // Wireframe = true...
        int i = 0;
        // Four points close the outline: v0, v1, v2 and v0 again.
        VertexPositionColor[] vpc = new VertexPositionColor[4];
        while (i + 2 < m_vi.Indici.Length)
        {
          vpc[0].Position = XnaBase.RHPunto(m_vi.Vertici[m_vi.Indici[i]]);
          // Requires m_vi.Colori to be non-null; it reads the colour filled in by buffer creation
          // or the one supplied at construction.
          vpc[0].Color = opzd.ColoreBordo(m_vi.Colori[m_vi.Indici[i]]);
          vpc[1].Position = XnaBase.RHPunto(m_vi.Vertici[m_vi.Indici[i + 1]]);
          vpc[1].Color = opzd.ColoreBordo(m_vi.Colori[m_vi.Indici[i + 1]]);
          vpc[2].Position = XnaBase.RHPunto(m_vi.Vertici[m_vi.Indici[i + 2]]);
          vpc[2].Color = opzd.ColoreBordo(m_vi.Colori[m_vi.Indici[i + 2]]);
          vpc[3].Position = vpc[0].Position;
          vpc[3].Color = vpc[0].Color;
          XnaBase.DisegnaWireFramePunti(eff, vpc);
          i += 3;
        }
      }
    }
    //
    protected override bool EleIntersecaRaggio(Ray r, bool cc, bool vic, float toll, Predicate<XnaElemento> pred, XnaRisorse ris, out Vector3 pi, out string ie)
    { // si riprende e si adatta la funzione XnaBase IntersecaRaggioTriangolo
      // An element with no indices never reports a hit.
      if (m_vi.Indici.Length <= 0)
      {
        pi = Vector3.Zero; ie = string.Empty; return false;
      }
      // With cc set, the base result is returned as it is, without testing the triangles.
      if (cc) return base.EleIntersecaRaggio(r, true, vic, toll, pred, ris, out pi, out ie);
      // Otherwise the base test (called with cc true) works as a prefilter; when it misses, the
      // triangles are never tested.
      if (!base.EleIntersecaRaggio(r, true, vic, toll, pred, ris, out pi, out ie)) return false;
      // qui devo trasformare i vertici...
      Matrix m = EleIndVerCreaMatriceMondo();
      // Holds the smallest hit distance found so far, and stays null while no triangle has been
      // hit.
      double? t = null; // valore minimo completo (per la gestione dei due sensi del rettangolo...)
      for (int i = 0; i + 2 < m_vi.Indici.Length; i += 3)
      {
        Vector3 v0 = Vector3.Transform(XnaBase.RHPunto(m_vi.Vertici[m_vi.Indici[i]]), m);
        Vector3 v1 = Vector3.Transform(XnaBase.RHPunto(m_vi.Vertici[m_vi.Indici[i+1]]), m);
        Vector3 v2 = Vector3.Transform(XnaBase.RHPunto(m_vi.Vertici[m_vi.Indici[i+2]]), m);
        float? dt = XnaBase.IntersecaRaggioTriangolo(r, v0, v1, v2);
        if (dt != null)
        {
          // Without vic, the first triangle hit in index order is returned, even if a later one is
          // nearer.
          if (!vic)
          {
            pi = r.Position + r.Direction * dt.Value;
            ie = InfoStringa;
            return true;
          }
          // With vic, only a nearer hit replaces the stored one: for hits at 5 and then 3, pi ends
          // at distance 3.
          if (t == null || t.Value > dt.Value)
          {
            pi = r.Position + r.Direction * dt.Value;
            ie = InfoStringa;
            t = dt;
          }
        }
      }
      if (t != null) return true;
      pi = Vector3.Zero; ie = string.Empty;
      return false;
    }
    //
    public override XnaElemento Clone() { return new XnaEleIVBListaTriIndColoriTexture(this); }
    //
    public override bool Equals(Object obj)
    {
      if (Object.ReferenceEquals(obj, null)) return false;
      if (!(obj is XnaEleIVBListaTriIndColoriTexture)) return false;
      XnaEleIVBListaTriIndColoriTexture chk = obj as XnaEleIVBListaTriIndColoriTexture;
      //
      if (!object.Equals(m_vi, chk.m_vi)) return false;
      if (m_cm != chk.m_cm) return false;
      if (m_tam != chk.m_tam) return false;
      if (m_ab != chk.m_ab) return false;
      if (m_eb != chk.m_eb) return false;
      if (m_al != chk.m_al) return false;
      //
      return base.Equals(obj);
    }
    //
    public override int GetHashCode() { return base.GetHashCode(); }
    //
  }
}
