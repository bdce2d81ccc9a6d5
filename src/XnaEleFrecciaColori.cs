/*
 * Draws a 3D arrow from tail m_c to tip m_p, with an optional text label. The shaft is two crossed
 * quads and the head is two crossed triangles, with an optional outline in lines. PuntiFreccia
 * builds the filled triangles and PuntiContorno builds the outline line pairs. Both work out the
 * same axis frame and head base from the current fields on every call, so property setters take
 * effect on the next draw with no cached state. EleDisegna3D draws those arrays, and EleDisegna2D
 * projects a point on the axis to the screen and writes the text there on a filled rectangle.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MideVan {
  public sealed class XnaEleFrecciaColori : XnaElemento {
    
    /// <summary>
    /// Head half-width as a fraction of the head length, so head corners lie 0.5·cf off the axis.
    /// The default constructor also passes it as the text position.
    /// </summary>
    private const double m_rlf = 0.5;
    /// <summary>
    /// Shaft half-width as a fraction of the head length, so a thicker head gives a thicker shaft.
    /// </summary>
    private const double m_rll = 0.1;

    private G3dPunto m_p, m_c;
    private double m_lf;
    private Color m_cf, m_cl;
    private string m_txt;
    private double m_cpt;
    /// <summary>
    /// m_eb turns on the outline pass in EleDisegna3D. m_ab picks the blend mode of the
    /// vertex-colour effect and converts both colours with Color.FromNonPremultiplied.
    /// </summary>
    private bool m_eb, m_ab;
    
    public XnaEleFrecciaColori()
      : this(G3dPunto.Zero, G3dPunto.Zero, 0.0, Color.CornflowerBlue, Color.CornflowerBlue, string.Empty, m_rlf, false, false) { }
    
    public XnaEleFrecciaColori(G3dPunto p, G3dPunto c, double lf, Color cf, Color cl, string txt, double cpt, bool eb, bool ab)
      : this(p, c, lf, cf, cl, txt, cpt, eb, ab, string.Empty) { }
    
    public XnaEleFrecciaColori(G3dPunto p, G3dPunto c, double lf, Color cf, Color cl, string txt, double cpt, bool eb, bool ab, string eis)
      : this(p, c, lf, cf, cl, txt, cpt, eb, ab, eis, XnaBase.EleStato.Nessuno) { }
    
    public XnaEleFrecciaColori(G3dPunto p, G3dPunto c, double lf, Color cf, Color cl, string txt, double cpt, bool eb, bool ab, string eis, XnaBase.EleStato st)
      : base(st, eis) {
      m_p = p;
      m_c = c;
      m_lf = lf;
      m_cf = cf;
      m_cl = cl;
      m_txt = txt;
      m_cpt = cpt;
      m_eb = eb;
      m_ab = ab;
    }
    
    public XnaEleFrecciaColori(XnaEleFrecciaColori xe)
      : base(xe) {
      m_p = xe.m_p;
      m_c = xe.m_c;
      m_lf = xe.m_lf;
      m_cf = xe.m_cf;
      m_cl = xe.m_cl;
      m_txt = xe.m_txt;
      m_cpt = xe.m_cpt;
      m_eb = xe.m_eb;
      m_ab = xe.m_ab;
    }

    public G3dPunto Punta {
      get { return m_p; }
      set { m_p = value; }
    }
    
    public G3dPunto Coda {
      get { return m_c; }
      set { m_c = value; }
    }
    
    public Double LunghezzaFreccia {
      get { return m_lf; }
      set { m_lf = value; }
    }
    
    public Color ColoreFreccia {
      get { return m_cf; }
      set { m_cf = value; }
    }
    
    public Color ColoreLinea {
      get { return m_cl; }
      set { m_cl = value; }
    }
    
    public string Testo {
      get { return m_txt; }
      set { m_txt = value; }
    }
    
    public double PosizioneTesto {
      get { return m_cpt; }
      set { m_cpt = value; }
    }
    
    /// <summary>
    /// Returns false, leaving both arrays null, when the clamped head length cf is not positive.
    /// This happens when tip equals tail or when m_lf is zero or negative. Otherwise pf gets 6
    /// vertices (2 triangles) and pl gets 12 vertices (4 triangles) or none.
    /// </summary>
    private bool PuntiFreccia(out VertexPositionColor[] pf, out VertexPositionColor[] pl) {
      pf = null;
      pl = null;
      double l = G3d.DistanzaPuntoPunto(m_p, m_c);
      // The head never exceeds the arrow, so cf = min(m_lf, l). Example: l = 10 and m_lf = 2 give
      // cf = 2, a head base 8 from the tail, a shaft half-width of 0.2 and head corners 1 off the
      // axis.
      double cf = Math.Min(m_lf, l);
      if (cf <= 0) return false;
      var u = new G3dVettore(m_c, m_p);
      u.Versore();
      var v = new G3dVettore(0.0, -1.0, 0.0);
      // When u has no component on the first two axes, the axis runs along VersoreKz and crossing
      // with it cannot give a side direction. The fixed (0,-1,0) is kept as v in that case.
      if (Math.Abs(u.u) != 0 || Math.Abs(u.v) != 0) {
        v = u.ProdVett(G3dVettore.VersoreKz);
        v.Versore();
      }
      // w completes the frame with u and v, so the two quads and the two triangles lie in the
      // (u,w) and (u,v) planes.
      var w = v.ProdVett(u);
      G3dPunto pb = m_c;
      
      // If the head is at least as long as the arrow, no shaft is built and pb stays at the tail,
      // so the head spans tail to tip.
      if (l <= m_lf)
        pl = new VertexPositionColor[0];
      else {
        var cr = cf * m_rll;
        pb = m_p - u * cf;
        pl = new VertexPositionColor[12];
        // The colour handed to FromNonPremultiplied is only used when m_ab is set, and it matches
        // the blend mode chosen for the effect.
        var c1 = m_ab ? Color.FromNonPremultiplied(m_cl.ToVector4()) : m_cl;
        pl[0] = new VertexPositionColor(XnaBase.RHPunto(m_c + cr * w), c1);
        pl[1] = new VertexPositionColor(XnaBase.RHPunto(m_c - cr * w), c1);
        pl[2] = new VertexPositionColor(XnaBase.RHPunto(pb - cr * w), c1);
        pl[3] = new VertexPositionColor(XnaBase.RHPunto(m_c + cr * w), c1);
        pl[4] = new VertexPositionColor(XnaBase.RHPunto(pb + cr * w), c1);
        pl[5] = new VertexPositionColor(XnaBase.RHPunto(pb - cr * w), c1);
        pl[6] = new VertexPositionColor(XnaBase.RHPunto(m_c + cr * v), c1);
        pl[7] = new VertexPositionColor(XnaBase.RHPunto(m_c - cr * v), c1);
        pl[8] = new VertexPositionColor(XnaBase.RHPunto(pb - cr * v), c1);
        pl[9] = new VertexPositionColor(XnaBase.RHPunto(m_c + cr * v), c1);
        pl[10] = new VertexPositionColor(XnaBase.RHPunto(pb + cr * v), c1);
        pl[11] = new VertexPositionColor(XnaBase.RHPunto(pb - cr * v), c1);
      }
      
      var cr2 = cf * m_rlf;
      pf = new VertexPositionColor[6];
      var c2 = m_ab ? Color.FromNonPremultiplied(m_cf.ToVector4()) : m_cf;
      pf[0] = new VertexPositionColor(XnaBase.RHPunto(pb + cr2 * w), c2);
      pf[1] = new VertexPositionColor(XnaBase.RHPunto(m_p), c2);
      pf[2] = new VertexPositionColor(XnaBase.RHPunto(pb - cr2 * w), c2);
      pf[3] = new VertexPositionColor(XnaBase.RHPunto(pb + cr2 * v), c2);
      pf[4] = new VertexPositionColor(XnaBase.RHPunto(m_p), c2);
      pf[5] = new VertexPositionColor(XnaBase.RHPunto(pb - cr2 * v), c2);
      return true;
    }
    
    /// <summary>
    /// Builds the same arrow as PuntiFreccia, but as LineList pairs in colours from
    /// opzd.ColoreBordo. The shaft gets 18 vertices: four edges of each quad plus the axis segment
    /// from pb to the tail. The head gets 14 vertices: three edges of each triangle plus the axis
    /// from pb to the tip.
    /// </summary>
    private bool PuntiContorno(XnaBase.OpzDisegno opzd, out VertexPositionColor[] pf, out VertexPositionColor[] pl) {
      pf = null;
      pl = null;
      double l = G3d.DistanzaPuntoPunto(m_p, m_c);
      double cf = Math.Min(m_lf, l);
      
      if (cf <= 0) return false;
      var u = new G3dVettore(m_c, m_p);
      u.Versore();
      var v = new G3dVettore(0.0, -1.0, 0.0);
      
      if (Math.Abs(u.u) != 0 || Math.Abs(u.v) != 0) {
        v = u.ProdVett(G3dVettore.VersoreKz);
        v.Versore();
      }
      
      var w = v.ProdVett(u);
      G3dPunto pb = m_c;
      
      if (l <= m_lf)
        pl = new VertexPositionColor[0];
      else {
        var c1 = opzd.ColoreBordo(m_cl);
        var cr = cf * m_rll;
        pb = m_p - u * cf;
        pl = new VertexPositionColor[18];
        pl[0] = new VertexPositionColor(XnaBase.RHPunto(m_c + cr * w), c1);
        pl[1] = new VertexPositionColor(XnaBase.RHPunto(m_c - cr * w), c1);
        pl[2] = new VertexPositionColor(XnaBase.RHPunto(m_c - cr * w), c1);
        pl[3] = new VertexPositionColor(XnaBase.RHPunto(pb - cr * w), c1);
        pl[4] = new VertexPositionColor(XnaBase.RHPunto(pb - cr * w), c1);
        pl[5] = new VertexPositionColor(XnaBase.RHPunto(pb + cr * w), c1);
        pl[6] = new VertexPositionColor(XnaBase.RHPunto(pb + cr * w), c1);
        pl[7] = new VertexPositionColor(XnaBase.RHPunto(m_c + cr * w), c1);
        pl[8] = new VertexPositionColor(XnaBase.RHPunto(m_c + cr * v), c1);
        pl[9] = new VertexPositionColor(XnaBase.RHPunto(m_c - cr * v), c1);
        pl[10] = new VertexPositionColor(XnaBase.RHPunto(m_c - cr * v), c1);
        pl[11] = new VertexPositionColor(XnaBase.RHPunto(pb - cr * v), c1);
        pl[12] = new VertexPositionColor(XnaBase.RHPunto(pb - cr * v), c1);
        pl[13] = new VertexPositionColor(XnaBase.RHPunto(pb + cr * v), c1);
        pl[14] = new VertexPositionColor(XnaBase.RHPunto(pb + cr * v), c1);
        pl[15] = new VertexPositionColor(XnaBase.RHPunto(m_c + cr * v), c1);
        pl[16] = new VertexPositionColor(XnaBase.RHPunto(pb), c1);
        pl[17] = new VertexPositionColor(XnaBase.RHPunto(m_c), c1);
      }
      var c2 = opzd.ColoreBordo(m_cf);
      var cr2 = cf * m_rlf;
      pf = new VertexPositionColor[14];
      pf[0] = new VertexPositionColor(XnaBase.RHPunto(pb + cr2 * w), c2);
      pf[1] = new VertexPositionColor(XnaBase.RHPunto(m_p), c2);
      pf[2] = new VertexPositionColor(XnaBase.RHPunto(m_p), c2);
      pf[3] = new VertexPositionColor(XnaBase.RHPunto(pb - cr2 * w), c2);
      pf[4] = new VertexPositionColor(XnaBase.RHPunto(pb - cr2 * w), c2);
      pf[5] = new VertexPositionColor(XnaBase.RHPunto(pb + cr2 * w), c2);
      pf[6] = new VertexPositionColor(XnaBase.RHPunto(pb + cr2 * v), c2);
      pf[7] = new VertexPositionColor(XnaBase.RHPunto(m_p), c2);
      pf[8] = new VertexPositionColor(XnaBase.RHPunto(m_p), c2);
      pf[9] = new VertexPositionColor(XnaBase.RHPunto(pb - cr2 * v), c2);
      pf[10] = new VertexPositionColor(XnaBase.RHPunto(pb - cr2 * v), c2);
      pf[11] = new VertexPositionColor(XnaBase.RHPunto(pb + cr2 * v), c2);
      pf[12] = new VertexPositionColor(XnaBase.RHPunto(pb), c2);
      pf[13] = new VertexPositionColor(XnaBase.RHPunto(m_p), c2);
      return true;
    }

    #region XnaElemento_overrides

    protected override bool EleHaLimiti {
      get { return true; }
    }
    
    /// <summary>
    /// This hook and the three after it are empty, because the arrow holds no device resources and
    /// rebuilds its vertices on every 3D draw.
    /// </summary>
    protected override void EleInizializza(GraphicsDevice dev, XnaBase.OpzDisegno opzd) { }
    
    protected override void EleCreaRisorse(GraphicsDevice dev, XnaRisorse ris, XnaBase.OpzDisegno opzd) { }
    
    protected override void EleDistruggiRisorse() { }
    
    protected override void EleAggiorna(TimeSpan tt, TimeSpan dt, XnaBase.OpzDisegno opzd) { }
    
    /// <summary>
    /// Returns without drawing when the text is empty, when the default font or 1x1 texture is
    /// missing, or when the anchor point is not fully inside the view frustum.
    /// </summary>
    protected override void EleDisegna2D(SpriteBatch sb, XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd) {
      if (string.IsNullOrEmpty(m_txt)) return;
      var fc = opzd.ScalaTesti;
      var ct = opzd.ColoreTesti;
      var cts = opzd.ColoreSfondoTesti;
      var ft = ris.DefaultFont();
      var t1x1 = ris.DefaultTexture1x1();
      if (object.ReferenceEquals(ft, null) || object.ReferenceEquals(t1x1, null)) return;
      // The anchor is the point G3d.PuntoMedio gives for tail, tip and m_cpt. With the default 0.5
      // that is the middle of the axis.
      var mondo = XnaBase.RHPunto(G3d.PuntoMedio(m_c, m_p, m_cpt));
      var frust = eff.VolumeVista;
      if (frust.Contains(mondo) != ContainmentType.Contains) return;
      var sp = XnaBase.ProiettaDaMondoASchermo(sb.GraphicsDevice.Viewport, eff, mondo);
      var wh = ft.MisuraTesto(m_txt);
      wh *= fc;
      Rectangle r;
      // The text size is scaled before alignment, so the background rectangle r matches the scaled
      // text centred on the projected point.
      if (!XnaBase.AllineamentoTesto(sp, wh, G2d.Allineamento.Centrato, out sp, out r)) return;
      // The background is filled first so that the text drawn next lies over it.
      XnaBase.RiempiRettangolo(sb, t1x1, r, cts);
      const float lz = 0.5f;
      ft.DisegnaTesto(sb, m_txt, sp, ct, fc, lz);
    }
    
    protected override void EleDisegna3D(XnaEffetti eff, XnaRisorse ris, XnaBase.OpzDisegno opzd) {
      VertexPositionColor[] pf, pl;
      if (!PuntiFreccia(out pf, out pl)) return;
      // An identity world matrix is used because the vertices already hold world positions from
      // RHPunto.
      eff.MatriceMondo = Matrix.Identity;
      // Culling is off so both faces of the crossed quads and triangles show from any side.
      var e1 = eff.EffVertexColor(m_ab, false, CullMode.None);
      foreach (var p in e1.CurrentTechnique.Passes) {
        p.Apply();
        // The length checks skip the empty shaft array when the head covers the whole arrow. The
        // primitive counts follow the array sizes: 6/3 = 2 and 12/3 = 4.
        if (pf.Length == 6)
          eff.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, pf, 0, 2);
        if (pl.Length == 12)
          eff.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, pl, 0, 4);
      }
      eff.EffReset();
      // The outline is drawn after the fill and after an EffReset. The same pf and pl variables
      // are reused for the line arrays, with 14/2 = 7 and 18/2 = 9 segments.
      if (m_eb) {
        if (!PuntiContorno(opzd, out pf, out pl)) return;
        var e2 = eff.EffWireframe();
        foreach (var p in e2.CurrentTechnique.Passes) {
          p.Apply();
          if (pf.Length == 14)
            eff.GraphicsDevice.DrawUserPrimitives(PrimitiveType.LineList, pf, 0, 7);
          if (pl.Length == 18)
            eff.GraphicsDevice.DrawUserPrimitives(PrimitiveType.LineList, pl, 0, 9);
        }
        eff.EffReset();
      }
    }
    
    protected override BoundingSphere EleSferaCircoscritta(XnaRisorse ris) {
      // The sphere encloses tip and tail, and grows to reach the head's corners, half the head
      // length off the axis at the head's base.
      BoundingSphere bs = BoundingSphere.CreateFromPoints(new Vector3[] { XnaBase.RHPunto(m_p), XnaBase.RHPunto(m_c) });
      // The head base sits 0.5·l − cf from the sphere centre along the axis, and its corners lie
      // m_rlf·cf off the axis. Example: l = 10 and cf = 2 give √(9+1) ≈ 3.16 < 5, so the radius
      // stays 5. With l = 2 and cf = 2 the value is √2 ≈ 1.41 > 1, so the radius grows.
      double l = G3d.DistanzaPuntoPunto(m_p, m_c), cf = Math.Min(m_lf, l);
      bs.Radius = Math.Max(bs.Radius, Convert.ToSingle(Math.Sqrt((0.5 * l - cf) * (0.5 * l - cf) + m_rlf * m_rlf * cf * cf)));
      return bs;
    }
    
    /// <summary>
    /// The sort key is the depth of the axis midpoint along view direction v, measured from p. A
    /// midpoint at or behind p gets +∞ so it sorts as farthest. ili is always 0.
    /// </summary>
    protected override void EleOrdinaDistanza(Vector3 p, Vector3 v, XnaRisorse ris, out float d, out int ili) {
      var p1 = XnaBase.RHPunto(m_p);
      var p2 = XnaBase.RHPunto(m_c);
      var mp = 0.5f * (p1 + p2);
      d = Vector3.Dot(v, mp - p);
      if (d <= 0) d = float.PositiveInfinity;
      ili = 0;
    }
    
    /// <summary>
    /// The copy constructor copies every field and passes the rest to the base.
    /// </summary>
    public override XnaElemento Clone() {
      return new XnaEleFrecciaColori(this);
    }
    
    /// <summary>
    /// Every arrow field must match before the base comparison is made.
    /// </summary>
    public override bool Equals(object obj) {
      if (object.ReferenceEquals(obj, null)) return false;
      if (!(obj is XnaEleFrecciaColori)) return false;
      var clo = obj as XnaEleFrecciaColori;
      
      if (m_p != clo.m_p) return false;
      if (m_c != clo.m_c) return false;
      if (m_lf != clo.m_lf) return false;
      if (m_cf != clo.m_cf) return false;
      if (m_cl != clo.m_cl) return false;
      if (m_txt != clo.m_txt) return false;
      if (m_cpt != clo.m_cpt) return false;
      if (m_eb != clo.m_eb) return false;
      if (m_ab != clo.m_ab) return false;
      
      return base.Equals(obj);
    }
    
    /// <summary>
    /// The hash comes from the base alone, so arrows that differ only in their own fields share a
    /// hash, while equal arrows, which must also pass base.Equals, hash the same as far as the base
    /// keeps them consistent.
    /// </summary>
    public override int GetHashCode() {
      return base.GetHashCode();
    }

    #endregion

  }

}
