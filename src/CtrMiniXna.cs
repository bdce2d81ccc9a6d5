/*
 * Hosts an XNA scene inside a WinForms control and turns keyboard keys, mouse drags, double clicks
 * and the mouse wheel into camera moves. Public methods pass content to the scene object m_sce,
 * camera changes to m_cam and picking to a screen ray built from m_eff. Update advances the
 * camera, then the effects, then the scene, and Draw paints the 3D pass and then a 2D SpriteBatch
 * pass. Input handlers share the bounding sphere m_mv0 and the pivot m_pp0: the sphere is
 * recomputed before a move when automatic sizing is on, and ImpostaZ gets the sphere after most
 * moves.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Point = System.Drawing.Point;

namespace MideVan
  {
  /// <summary>
  /// Most settings are designer properties with matching Reset/ShouldSerialize methods, and most
  /// camera-changing paths return early unless the graphics device status is Normal.
  /// </summary>
  public class CtrMiniXna : XnaGraphicsDeviceControl
    {
    /// <summary>
    /// With Nessuno, OnKeyDown returns right after base handling, so the Space toggle of the mouse
    /// mode is also skipped; GestioneVista enables the full key map.
    /// </summary>
    [Serializable]
    public enum ModoTastiera
      {
      Nessuno,
      GestioneVista,
      }
    /// <summary>
    /// Trasla pans the viewport relative to the pivot, RuotaVista turns the camera about its own
    /// axes, and RuotaModello orbits the pivot; Nessuno also disables the wheel and the
    /// double-click reframe.
    /// </summary>
    [Serializable]
    public enum ModoMouse
      {
      Nessuno,
      Trasla,
      RuotaVista,
      RuotaModello,
      }
    /// <summary>
    /// Decides where m_pp0 lands on mouse down: PuntoMouse uses the scene hit under the cursor and
    /// falls back to the sphere center on a miss; the other values always use the center.
    /// </summary>
    [Serializable]
    public enum ModoPivotEventi
      {
      Nessuno,
      CentroModello,
      PuntoMouse,
      }
    /// <summary>
    /// Chooses, separately for wheel forward and wheel back, between a step from the scene radius
    /// and a step from the camera's distance to the pivot.
    /// </summary>
    [Serializable]
    public enum ModoRotellaMouse
      {
      Nessuno,
      VelocitaCostante,
      VelocitaProporzionale,
      VelocitaCostanteProporzionale,
      VelocitaProporzionaleCostante,
      }
    /// <summary>
    /// Any value other than Nessuno makes ViewportMargins report XnaMarginiPixel.
    /// </summary>
    [Serializable]
    public enum ModoMargini
      {
      Nessuno,
      ColoreSfondo,
      }
    /// <summary>
    /// Raised after key moves, mouse up, every drag move, wheel moves, and on every Update while a
    /// camera animation function is set.
    /// </summary>
    public event EventHandler<EventArgs> XnaCameraChanged;
//
    public CtrMiniXna()
      {
      // Runs only while a designer hosts the control.
      if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
        FlightControl.LaunchStatusCheck(GetType(), this, true);
      //
      m_eff = new XnaEffetti();
      m_sce = new XnaScena(Services);
      m_cam = new XnaCamera();
      // These defaults must agree with the DefaultValue attributes and Reset methods below, or the
      // designer will serialize values that equal the defaults.
      m_opz = new XnaBase.OpzDisegno();
      m_ma = ModoMargini.Nessuno;
      m_marp = 10;
      m_repo = true;
      //
      m_mt = ModoTastiera.GestioneVista;
      m_tvt = 10.0f;
      m_tvr = 1.0f;
      m_mm = ModoMouse.RuotaModello;
      m_mats = false;
      m_mr = ModoRotellaMouse.VelocitaCostante;
      m_pe = ModoPivotEventi.CentroModello;
      m_dr = 10.0f;
      m_raa = 2.0f;
      m_mta = false;
      m_mp0 = Point.Empty;
      m_mp1 = Point.Empty;
      m_mb0 = MouseButtons.None;
      m_mb1 = MouseButtons.None;
      m_mvca = true;
      // The sphere starts with zero radius, so the wheel does nothing until sizes are computed,
      // either automatically or through XnaScenaCalcolaDimensioni.
      m_mv0 = new BoundingSphere();
      m_pp0 = Vector3.Zero;
      }
    [Category("MideVan")]
    [Description("Modalità di gestione dei margini.")]
    public ModoMargini XnaModoMargini
      {
      get
        {
        return m_ma;
        }
      set
        {
        // The repaint is requested only when the value really changes; the same pattern repeats in
        // the other invalidating setters.
        if (m_ma != value)
          {
          m_ma = value;
          Invalidate();
          }
        }
      }
    /// <summary>
    /// The designer finds the Reset and ShouldSerialize pair by name; ShouldSerialize is true only
    /// when the value differs from the default, so a default is never written to designer code.
    /// </summary>
    internal void ResetXnaModoMargini()
      {
      XnaModoMargini = ModoMargini.Nessuno;
      }
    internal bool ShouldSerializeXnaModoMargini()
      {
      return m_ma.Equals(ModoMargini.Nessuno) == false;
      }
    /// <summary>
    /// Negative values are stored as given, but ViewportMargins clamps them to zero.
    /// </summary>
    [Category("MideVan")]
    [Description("Dimensioni dei margini (in pixel).")]
    [DefaultValue(10)]
    public int XnaMarginiPixel
      {
      get
        {
        return m_marp;
        }
      set
        {
        if (m_marp != value)
          {
          m_marp = value;
          Invalidate();
          }
        }
      }
    [Category("MideVan")]
    [Description("Stabilisce se riordinare automaticamente gli elementi in funzione della posizione dell'osservatore.")]
    public bool XnaRiordinaElementiAuto
      {
      get
        {
        return m_repo;
        }
      set
        {
        if (m_repo != value)
          {
          m_repo = value;
          Invalidate();
          }
        }
      }
    internal void ResetXnaRiordinaElementiAuto()
      {
      XnaRiordinaElementiAuto = true;
      }
    internal bool ShouldSerializeXnaRiordinaElementiAuto()
      {
      return m_repo == false;
      }
    /// <summary>
    /// No repaint follows a change. When this is off, m_mv0 keeps whatever sphere was last
    /// computed, and every move, pivot and Z setting relies on that stale sphere.
    /// </summary>
    [Category("MideVan")]
    [Description("Stabilisce se calcolare automaticamente le dimensioni della scena.")]
    public bool XnaCalcolaDimensioniAuto
      {
      get
        {
        return m_mvca;
        }
      set
        {
        if (m_mvca != value)
          m_mvca = value;
        }
      }
    internal void ResetXnaCalcolaDimensioniAuto()
      {
      XnaCalcolaDimensioniAuto = true;
      }
    internal bool ShouldSerializeXnaCalcolaDimensioniAuto()
      {
      return m_mvca == false;
      }
    [Category("MideVan")]
    [Description("Modalità di reazione alla pressione dei tasti della tastiera.")]
    public ModoTastiera XnaModoTastiera
      {
      get
        {
        return m_mt;
        }
      set
        {
        if (m_mt != value)
          {
          m_mt = value;
          Invalidate();
          }
        }
      }
    internal void ResetXnaModoTastiera()
      {
      XnaModoTastiera = ModoTastiera.GestioneVista;
      }
    internal bool ShouldSerializeXnaModoTastiera()
      {
      return m_mt.Equals(ModoTastiera.GestioneVista) == false;
      }
    /// <summary>
    /// Acts as a minimum only: OnKeyDown raises the step to scene radius / (2 *
    /// XnaDenominatoreRotellaMouse) when that is larger.
    /// </summary>
    [Category("MideVan")]
    [Description("Velocità di movimento con la tastiera (traslazione, in unità al secondo).")]
    [DefaultValue(10.0f)]
    public float XnaVtrTastiera
      {
      get
        {
        return m_tvt;
        }
      set
        {
        m_tvt = value;
        }
      }
    [Category("MideVan")]
    [Description("Velocità di movimento con la tastiera (rotazione, in radianti al secondo).")]
    [DefaultValue(1.0f)]
    public float XnaVrotTastiera
      {
      get
        {
        return m_tvr;
        }
      set
        {
        m_tvr = value;
        }
      }
    [Category("MideVan")]
    [Description("Modalità di reazione ai click del mouse.")]
    public ModoMouse XnaModoMouse
      {
      get
        {
        return m_mm;
        }
      // If a drag is in progress, dropping Capture makes OnMouseCaptureChanged end it, so the new
      // mode applies from the next button press.
      set
        {
        m_mm = value;
        if (m_mta)
          {
          Invalidate();
          Capture = false;
          }
        }
      }
    internal void ResetXnaModoMouse()
      {
      XnaModoMouse = ModoMouse.RuotaModello;
      }
    internal bool ShouldSerializeXnaModoMouse()
      {
      return m_mm.Equals(ModoMouse.RuotaModello) == false;
      }
    [Category("MideVan")]
    [Description("Stabilisce se attivare la gestione automatica del mouse il mouse sul tasto sinistro invece che su quello centrale.")]
    [DefaultValue(false)]
    public bool XnaMouseTastoSx // false //.
      {
      get
        {
        return m_mats;
        }
      set
        {
        m_mats = value;
        if (m_mta)
          {
          Invalidate();
          Capture = false;
          }
        }
      }
    [Category("MideVan")]
    [Description("Modalità di reazione all'uso della rotella centrale del mouse.")]
    public ModoRotellaMouse XnaModoRotellaMouse // ModoRotellaMouse.VelocitaCostante //.
      {
      get
        {
        return m_mr;
        }
      set
        {
        m_mr = value;
        }
      }
    internal void ResetXnaModoRotellaMouse()
      {
      XnaModoRotellaMouse = ModoRotellaMouse.VelocitaCostante;
      }
    internal bool ShouldSerializeXnaModoRotellaMouse()
      {
      return m_mr.Equals(ModoRotellaMouse.VelocitaCostante) == false;
      }
    [Category("MideVan")]
    [Description("Modalità di scelta del punto di riferimento per gli eventi della tastiera del mouse e della rotella del mouse.")]
    public ModoPivotEventi XnaModoPivotEventi
      {
      get
        {
        return m_pe;
        }
      // The pivot moves back to the current sphere center without recomputing the sphere.
      set
        {
        m_pe = value;
        //
        m_pp0 = m_mv0.Center;
        }
      }
    internal void ResetXnaModoPivotEventi()
      {
      XnaModoPivotEventi = ModoPivotEventi.CentroModello;
      //
      m_pp0 = m_mv0.Center;
      }
    internal bool ShouldSerializeXnaModoPivotEventi()
      {
      return m_pe.Equals(ModoPivotEventi.CentroModello) == false;
      }
    /// <summary>
    /// Divides the scene radius or the distance to the pivot to get the wheel step, and also scales
    /// the keyboard speeds; at or below Single.Epsilon the wheel is disabled and keys use the fixed
    /// speeds.
    /// </summary>
    [Category("MideVan")]
    [Description("Imposta il denominatore da utilizzare per il calcolo della velocità di movimento con la rotella centrale del mouse.")]
    [DefaultValue(10.0f)]
    public float XnaDenominatoreRotellaMouse // 10.0f //.
      {
      get
        {
        return m_dr;
        }
      set
        {
        m_dr = value;
        }
      }
    /// <summary>
    /// Multiplies only the backward (zoom-out) wheel step: with 2, stepping back moves twice as far
    /// as stepping forward.
    /// </summary>
    [Category("MideVan")]
    [Description("Imposta il coefficeinte per il calcolo della velocità con la rotella del mouse, per allontanamento rispetto avvicinamento.")]
    [DefaultValue(2.0f)]
    public float XnaCoefficienteUscitaRotellaMouse // 2.0f //.
      {
      get
        {
        return m_raa;
        }
      set
        {
        m_raa = value;
        }
      }
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public XnaLuci XnaLuci
      {
      get
        {
        return m_sce.Luci;
        }
      }
    /// <summary>
    /// The setter only swaps the reference; calls already made, such as Initialize or element adds,
    /// were given the previous object.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public XnaBase.OpzDisegno XnaOpzioniDisegno
      {
      get
        {
        return m_opz;
        }
      set
        {
        m_opz = value;
        }
      }
    /// <summary>
    /// Returns a fixed message when no device exists; otherwise it appends an adapter section
    /// followed by a device section.
    /// </summary>
    public string XnaDeviceInfo()
      {
      if (object.ReferenceEquals(GraphicsDevice, null))
        return "Graphics device not initialized";
      //
      StringBuilder ss = new StringBuilder();
      if (object.ReferenceEquals(GraphicsDevice.Adapter, null))
        ss.AppendLine("ERROR: NO GRAPHICS ADAPTER");
      else
        {
        ss.AppendLine("-------------------------ADAPTER-------------------------");
        XnaBase.GraphicsAdapterInfo(GraphicsDevice.Adapter, ss);
        ss.AppendLine("-------------------------DEVICE-------------------------");
        XnaBase.GraphicsDeviceInfo(GraphicsDevice, ss);
        }
      //
      return ss.ToString();
      }
    public void XnaDeviceInfo(out SurfaceFormat bbf, out DepthFormat dsf, out PresentInterval pi, out int msc, out DisplayOrientation dor, out RenderTargetUsage rtu)
      {
      GetDeviceParams(out bbf, out dsf, out pi, out msc, out dor, out rtu);
      }
    public string XnaDeviceInfoAdapter(int i)
      {
      // Bounds are checked before indexing the adapter list, so a bad index returns a message
      // instead of throwing.
      if (i < 0 || i >= GraphicsAdapter.Adapters.Count)
        return "Adapter not found";
      //
      StringBuilder ss = new StringBuilder();
      if (object.ReferenceEquals(GraphicsAdapter.Adapters[i], null))
        ss.AppendLine("ERROR: NO GRAPHICS ADAPTER");
      else
        XnaBase.GraphicsAdapterInfo(GraphicsAdapter.Adapters[i], ss);
      //
      return ss.ToString();
      }
    /// <summary>
    /// Builds one entry per adapter in list order as "name | description", with a suffix on the
    /// default adapter.
    /// </summary>
    public string[] XnaDeviceListaAdapter()
      {
      string[] ll = new string[GraphicsAdapter.Adapters.Count];
      for (int i = 0; i < GraphicsAdapter.Adapters.Count; i++)
        {
        if (GraphicsAdapter.Adapters[i].IsDefaultAdapter)
          ll[i] = String.Format("{0} | {1} | DEFAULT ADAPTER", GraphicsAdapter.Adapters[i].DeviceName, GraphicsAdapter.Adapters[i].Description);
        else
          ll[i] = String.Format("{0} | {1}", GraphicsAdapter.Adapters[i].DeviceName, GraphicsAdapter.Adapters[i].Description);
        }
      return ll;
      }
    public bool XnaDeviceImposta(SurfaceFormat? bbf, DepthFormat? dsf, PresentInterval? pi, int? msc, DisplayOrientation? dor, RenderTargetUsage? rtu)
      {
      return SetDeviceParams(bbf, dsf, pi, msc, dor, rtu);
      }
    public bool XnaDeviceImpostaAdapter(int i)
      {
      return SetDeviceAdapter(i);
      }
    public void XnaVistaLeggi(out G3dPunto pos, out G3dVettore aob, out G3dVettore asu)
      {
      // Converts the camera's position, view axis and up axis through the XnaBase RH helpers into
      // the G3d types used by callers.
      pos = XnaBase.RHPunto(m_cam.Posizione);
      aob = XnaBase.RHVettore(m_cam.AsseSguardo);
      asu = XnaBase.RHVettore(m_cam.AsseAlto);
      }
    /// <summary>
    /// Does nothing when the device is not Normal, and cancels any running camera animation before
    /// placing the camera.
    /// </summary>
    public void XnaVistaImposta(G3dPunto pos, G3dVettore aob, G3dVettore asu)
      {
      if (GraphicsDevice.GraphicsDeviceStatus != GraphicsDeviceStatus.Normal)
        return;
      //
      m_cam.AnimazionePosizione = null;
      if (m_mvca)
        CalcolaDimensioniScena();
      //
      m_cam.Posizione = XnaBase.RHPunto(pos);
      m_cam.VistaVettore(aob, asu);
      // Every path in this class that places the camera by code passes the current sphere to
      // ImpostaZ afterwards.
      m_cam.ImpostaZ(m_mv0.Center, m_mv0.Radius);
      Invalidate();
      }
    /// <summary>
    /// Refits the view to the whole scene: clears the animation, refreshes the sphere if automatic,
    /// resets the pivot to the sphere center, and lets the camera translate to fit the sphere in
    /// the viewport.
    /// </summary>
    public void XnaVistaOttimizza()
      {
      if (GraphicsDevice.GraphicsDeviceStatus != GraphicsDeviceStatus.Normal)
        return;
      //
      m_cam.AnimazionePosizione = null;
      if (m_mvca)
        CalcolaDimensioniScena();
      CalcolaPuntoPivot();
      m_cam.TraslaOttimizza(GraphicsDevice.Viewport, m_mv0.Center, m_mv0.Radius);
      m_cam.ImpostaZ(m_mv0.Center, m_mv0.Radius);
      Invalidate();
      }
    public void XnaVistaOttimizza(XnaBase.VistaStandard vs)
      {
      if (GraphicsDevice.GraphicsDeviceStatus != GraphicsDeviceStatus.Normal)
        return;
      //
      m_cam.AnimazionePosizione = null;
      // Only the orientation is set here; the call below recomputes sizes and moves the camera to
      // fit.
      m_cam.VistaStandard(vs);
      XnaVistaOttimizza();
      }
    public void XnaVistaOttimizza(G3dVettore aob, G3dVettore asu)
      {
      if (GraphicsDevice.GraphicsDeviceStatus != GraphicsDeviceStatus.Normal)
        return;
      //
      m_cam.AnimazionePosizione = null;
      m_cam.VistaVettore(aob, asu);
      XnaVistaOttimizza();
      }
    /// <summary>
    /// While the function is non-null, keyboard moves, Trasla drags and the wheel are ignored; any
    /// XnaVista method that places the camera clears it again.
    /// </summary>
    public void XnaVistaAnimazione(Func<double, double, G3dPunto> pos)
      {
      if (GraphicsDevice.GraphicsDeviceStatus != GraphicsDeviceStatus.Normal)
        return;
      m_cam.AnimazionePosizione = pos;
      Invalidate();
      }
    public void XnaScenaCalcolaDimensioni()
      {
      CalcolaDimensioniScena();
      }
    /// <summary>
    /// Sorts elements by the camera position and view axis; OnMouseUp does the same automatically
    /// when XnaRiordinaElementiAuto is true.
    /// </summary>
    public void XnaScenaOrdinaElementi()
      {
      m_sce.OrdinaDistanza(m_cam.Posizione, m_cam.AsseSguardo);
      }
    /// <summary>
    /// Elements receive the current device and drawing options at the time of the call.
    /// </summary>
    public void XnaScenaAggiungi(XnaElemento e)
      {
      m_sce.EleAggiungi(e, GraphicsDevice, m_opz);
      }
    public void XnaScenaAggiungi(IEnumerable<XnaElemento> e)
      {
      m_sce.EleAggiungi(e, GraphicsDevice, m_opz);
      }
    public void XnaScenaRimuovi()
      {
      m_sce.EleRimuovi();
      }
    public void XnaScenaElimina(int ind)
      {
      m_sce.EleElimina(ind);
      }
    public void XnaScenaElimina(Predicate<XnaElemento> pred)
      {
      m_sce.EleElimina(pred);
      }
    public void XnaScenaSvuota()
      {
      m_sce.EleSvuota();
      }
    public bool XnaModelloEsiste(string nome)
      {
      return m_sce.ModEsiste(nome);
      }
    /// <summary>
    /// Returns false and leaves the scene unchanged when the name already exists, so an existing
    /// model is never replaced.
    /// </summary>
    public bool XnaModelloAggiungi(string nome, XnaModello m)
      {
      if (m_sce.ModEsiste(nome))
        return false;
      //
      m_sce.ModAggiungi(nome, m, GraphicsDevice, m_opz);
      return true;
      }
    public bool XnaModelloRimuovi(string nome)
      {
      if (m_sce.ModEsiste(nome) == false)
        return false;
      //
      m_sce.ModRimuovi(nome);
      return true;
      }
    public void XnaModelliSvuota()
      {
      m_sce.ModSvuota();
      }
    public bool XnaTexture2dEsiste(string nome)
      {
      return m_sce.T2dEsiste(nome);
      }
    /// <summary>
    /// nf is handed to the scene together with the device; duplicate names are rejected as with
    /// models.
    /// </summary>
    public bool XnaTexture2dAggiungi(string nome, string nf)
      {
      if (m_sce.T2dEsiste(nome))
        return false;
      //
      m_sce.T2dAggiungi(nome, nf, GraphicsDevice, m_opz);
      return true;
      }
    public bool XnaTexture2dRimuovi(string nome)
      {
      if (m_sce.T2dEsiste(nome) == false)
        return false;
      //
      m_sce.T2dRimuovi(nome);
      return true;
      }
    public void XnaTexture2dSvuota()
      {
      m_sce.T2dSvuota();
      }
    public void XnaSvuotaTutto()
      {
      m_sce.SvuotaTutto();
      }
    /// <summary>
    /// Draws a fresh frame into an offscreen target that has the viewport size and the back buffer
    /// formats, unbinds it, then writes a JPEG, replacing any existing file.
    /// </summary>
    public void XnaSalvaScreenshotJpg(string fn)
      {
      try
        {
        RenderTarget2D rt = new RenderTarget2D(GraphicsDevice, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height, false, GraphicsDevice.PresentationParameters.BackBufferFormat, GraphicsDevice.PresentationParameters.DepthStencilFormat);
        //
        using (rt)
          {
          GraphicsDevice.SetRenderTarget(rt);
          Draw();
          GraphicsDevice.SetRenderTarget(null);
          //
          using (FileStream es = new FileStream(fn, FileMode.Create))
            rt.SaveAsJpeg(es, rt.Width, rt.Height);
          }
        }
      catch (Exception)
        {
        // On any failure the render target is unbound again, so later frames draw to the back
        // buffer, and the error reaches the caller.
        if (object.ReferenceEquals(GraphicsDevice, null) == false)
          GraphicsDevice.SetRenderTarget(null);
        throw;
        }
      }
    /// <summary>
    /// Exact picking (vic false) with tolerance 0.0001 and no filter; returns the hit info, or an
    /// empty string on a miss or on any exception.
    /// </summary>
    public string XnaRicercaInfo(int x0pix, int y0pix, bool cc)
      {
      try
        {
        G3dPunto pi; string ie;
        CalcolaIntersezioneRaggio(x0pix, y0pix, cc, false, 0.0001f, null, out pi, out ie);
        return ie;
        }
      catch (Exception)
        { }
      return String.Empty;
      }
    public bool XnaRicercaInfo(int x0pix, int y0pix, bool cc, bool vic, float toll, Predicate<XnaElemento> pred, out G3dPunto pi, out string info)
      {
      // The outputs are set before the try, so they hold zero and empty values if the search
      // throws.
      pi = G3dPunto.Zero;
      info = String.Empty;
      try
        {
        return CalcolaIntersezioneRaggio(x0pix, y0pix, cc, vic, toll, pred, out pi, out info);
        }
      catch (Exception)
        { }
      return false;
      }
    /// <summary>
    /// Returns the world ray origin and direction under a pixel; both are zero on an exception or
    /// when the device is not Normal.
    /// </summary>
    public void XnaRicercaInfo(int x0pix, int y0pix, out G3dPunto pr, out G3dVettore vr)
      {
      try
        {
        CalcolaIntersezioneRaggio(x0pix, y0pix, out pr, out vr);
        }
      catch (Exception)
        {
        pr = G3dPunto.Zero;
        vr = G3dVettore.Zero;
        }
      }
    /// <summary>
    /// Requests a repaint each time the application message queue goes idle, which keeps the
    /// control redrawing continuously.
    /// </summary>
    private void HandleApplicationIdle(object sender, EventArgs e)
      {
      Invalidate();
      }
    private void CalcolaDimensioniScena()
      {
      m_mv0 = m_sce.SferaCircoscritta();
      }
    private void CalcolaPuntoPivot()
      {
      m_pp0 = m_mv0.Center;
      }
    /// <summary>
    /// In any mode other than PuntoMouse, the pivot is simply the sphere center.
    /// </summary>
    private void CalcolaPuntoPivot(int x, int y)
      {
      if (m_pe != ModoPivotEventi.PuntoMouse)
        {
        m_pp0 = m_mv0.Center;
        return;
        }
      //
      string ie; Vector3 pi = Vector3.Zero;
      // This search uses vic true with tolerance 0.0001, unlike the exact search in the public
      // single-string overload.
      if (CalcolaIntersezioneRaggio(x, y, false, true, 0.0001f, null, out pi, out ie))
        {
        m_pp0 = pi;
        return;
        }
      //
      m_pp0 = m_mv0.Center;
      }
    /// <summary>
    /// Unprojects the pixel with m_eff's viewport and m_eff to get a world origin and direction,
    /// then asks the scene for the hit point and its info.
    /// </summary>
    private bool CalcolaIntersezioneRaggio(int x0pix, int y0pix, bool cc, bool vic, float toll, Predicate<XnaElemento> pred, out Vector3 pi, out string ie)
      {
      if (GraphicsDevice.GraphicsDeviceStatus != GraphicsDeviceStatus.Normal)
        {
        pi = Vector3.Zero;
        ie = String.Empty;
        return false;
        }
      //
      Vector3 pr = XnaBase.ProiettaDaSchermoAMondo(m_eff.GraphicsDevice.Viewport, m_eff, new Vector2(x0pix, y0pix));
      Vector3 vr = XnaBase.VersoreMondoDaSchermo(m_eff.GraphicsDevice.Viewport, m_eff, new Vector2(x0pix, y0pix));
      Ray r = new Ray(pr, vr);
      return m_sce.IntersecaRaggio(r, cc, vic, toll, pred, out pi, out ie);
      }
    /// <summary>
    /// On a miss the info string is cleared, even if the scene had filled it in.
    /// </summary>
    private bool CalcolaIntersezioneRaggio(int x0pix, int y0pix, bool cc, bool vic, float toll, Predicate<XnaElemento> pred, out G3dPunto pi, out string ie)
      {
      Vector3 pi0 = Vector3.Zero;
      if (CalcolaIntersezioneRaggio(x0pix, y0pix, cc, vic, toll, pred, out pi0, out ie))
        {
        pi = XnaBase.RHPunto(pi0);
        return true;
        }
      //
      pi = G3dPunto.Zero;
      ie = String.Empty;
      return false;
      }
    private bool CalcolaIntersezioneRaggio(int x0pix, int y0pix, out G3dPunto pr, out G3dVettore vr)
      {
      if (GraphicsDevice.GraphicsDeviceStatus != GraphicsDeviceStatus.Normal)
        {
        pr = G3dPunto.Zero;
        vr = G3dVettore.Zero;
        return false;
        }
      //
      XnaBase.RaggioDaSchermo(x0pix, y0pix, m_eff.GraphicsDevice.Viewport, m_eff, out pr, out vr);
      return true;
      }
    /// <summary>
    /// This is documented in XnaGraphicsDeviceControl.
    /// </summary>
    protected override int ViewportMargins
      {
      get
        {
        // Nessuno gives 0; ColoreSfondo with 10 gives 10; ColoreSfondo with -5 gives 0.
        return (m_ma == ModoMargini.Nessuno) ? 0 : Math.Max(m_marp, 0);
        }
      }
    /// <summary>
    /// The scene and the effects are initialized with the device before the idle handler starts the
    /// repaints.
    /// </summary>
    protected override void Initialize()
      {
      m_sce.Inizializza(GraphicsDevice, m_opz);
      m_eff.Inizializza(GraphicsDevice, m_opz);

      Application.Idle += HandleApplicationIdle;
      }
    protected override void LoadContent()
      {
      // The base loads first and unloads last, so scene resources sit inside the base's load and
      // unload span.
      base.LoadContent();
      m_sce.CreaRisorse(GraphicsDevice, m_opz);
      }
    protected override void UnloadContent()
      {
      m_sce.DistruggiRisorse();
      base.UnloadContent();
      }
    /// <summary>
    /// The camera updates first so that m_eff takes the new camera, together with the lights and an
    /// opaque BackColor.
    /// </summary>
    protected override void Update(TimeSpan tt, TimeSpan dt)
      {
      base.Update(tt, dt);
      //
      m_cam.Aggiorna(tt, dt, m_opz);
      // An active animation moves the camera on every frame, so listeners hear about each step.
      if (object.ReferenceEquals(m_cam.AnimazionePosizione, null) == false && XnaCameraChanged != null)
        XnaCameraChanged(this, EventArgs.Empty);
      m_eff.Aggiorna(m_cam, m_sce.Luci, new Microsoft.Xna.Framework.Color(BackColor.R, BackColor.G, BackColor.B, 255));
      m_sce.Aggiorna(tt, dt, m_opz);
      }
    protected override void Draw()
      {
      // Alpha is forced to 255 so a transparent BackColor still clears to an opaque color.
      GraphicsDevice.Clear(new Microsoft.Xna.Framework.Color(BackColor.R, BackColor.G, BackColor.B, 255));
      m_sce.Disegna3D(m_eff, m_opz);
      //
      m_eff.MatriceMondo = Matrix.Identity;
      m_eff.EffReset();
      //
      SpriteBatch sb = SpriteBatch;
      if (object.ReferenceEquals(sb, null) == false)
        {
        sb.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
        m_sce.Disegna2D(sb, m_eff, m_opz);
        //
        sb.End();
        //
        GraphicsDevice.BlendState = BlendState.Opaque;
        GraphicsDevice.DepthStencilState = DepthStencilState.Default;
        GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
        }
      }
    protected override void OnCreateControl()
      {
      base.OnCreateControl();
      }
    /// <summary>
    /// Marking the arrow keys as input keys makes them reach OnKeyDown instead of moving focus to
    /// another control.
    /// </summary>
    protected override bool IsInputKey(Keys keyData)
      {
      switch (keyData)
        {
        case Keys.Up:
        case Keys.Down:
        case Keys.Left:
        case Keys.Right:
          return true;
        default:
          break;
        }
      return base.IsInputKey(keyData);
      }
    protected override void OnKeyDown(KeyEventArgs e)
      {
      // Every key is marked handled and its KeyPress suppressed, even when keyboard mode is
      // Nessuno.
      e.Handled = true;
      e.SuppressKeyPress = true;
      base.OnKeyDown(e);
      //
      if (m_mt == ModoTastiera.Nessuno)
        return;
      //
      if (GraphicsDevice.GraphicsDeviceStatus != GraphicsDeviceStatus.Normal)
        return;
      //
      if (object.ReferenceEquals(m_cam.AnimazionePosizione, null))
        {
        // Speeds scale with the scene: with radius 1000 and denominator 10 the step is max(10,
        // 1000/20) = 50 units; with radius 100 it stays 10. The rotation step is max(1, PI/20),
        // which is 1 radian by default.
        float t0 = m_tvt, r0 = m_tvr;
        if (m_dr > Single.Epsilon)
          {
          if (m_mvca)
            CalcolaDimensioniScena();
          t0 = Math.Max(t0, m_mv0.Radius / (2.0f * m_dr));
          r0 = Math.Max(r0, MathHelper.Pi / (2.0f * m_dr));
          }
        //
        switch (e.KeyCode)
          {
          // Arrows or WASD translate along the view and right axes, Q/E move down or up, R/F, T/G
          // and Y/H turn about the camera's own axes, and U/J and I/K orbit the pivot.
          case Keys.Up:
          case Keys.W:
            m_cam.TraslaSguardo(t0); Invalidate(); break;
          case Keys.Down:
          case Keys.S:
            m_cam.TraslaSguardo(-t0); Invalidate(); break;
          case Keys.Left:
          case Keys.A:
            m_cam.TraslaDestra(-t0); Invalidate(); break;
          case Keys.Right:
          case Keys.D:
            m_cam.TraslaDestra(t0); Invalidate(); break;
          case Keys.Q:
            m_cam.TraslaAlto(-t0); Invalidate(); break;
          case Keys.E:
            m_cam.TraslaAlto(t0); Invalidate(); break;
          case Keys.R:
            m_cam.RuotaAlto(r0); Invalidate(); break;
          case Keys.F:
            m_cam.RuotaAlto(-r0); Invalidate(); break;
          case Keys.T:
            m_cam.RuotaDestra(r0); Invalidate(); break;
          case Keys.G:
            m_cam.RuotaDestra(-r0); Invalidate(); break;
          case Keys.Y:
            m_cam.RuotaSguardo(-r0); Invalidate(); break;
          case Keys.H:
            m_cam.RuotaSguardo(r0); Invalidate(); break;
          // The orbit keys use m_pp0 as set by the last mouse down or pivot property change; the
          // pivot itself is not recomputed here.
          case Keys.U:
            if (m_mvca)
              CalcolaDimensioniScena();
            m_cam.RuotaAlto(m_pp0, -r0); Invalidate(); break;
          case Keys.J:
            if (m_mvca)
              CalcolaDimensioniScena();
            m_cam.RuotaAlto(m_pp0, r0); Invalidate(); break;
          case Keys.I:
            if (m_mvca)
              CalcolaDimensioniScena();
            m_cam.RuotaDestra(m_pp0, -r0); Invalidate(); break;
          case Keys.K:
            if (m_mvca)
              CalcolaDimensioniScena();
            m_cam.RuotaDestra(m_pp0, r0); Invalidate(); break;
          default:
            break;
          }
        //
        m_cam.ImpostaZ(m_mv0.Center, m_mv0.Radius);
        //
        if (XnaCameraChanged != null)
          XnaCameraChanged(this, EventArgs.Empty);
        }
      //
      if (e.KeyCode == Keys.Space)
        {
        // Space swaps Trasla and RuotaModello, leaves RuotaVista and Nessuno unchanged, and runs
        // even during an animation. It writes the field directly, so a drag in progress is not
        // ended as the property setter would end it.
        switch (m_mm)
          {
          case ModoMouse.Trasla:
            m_mm = ModoMouse.RuotaModello;
            break;
          case ModoMouse.RuotaModello:
            m_mm = ModoMouse.Trasla;
            break;
          default:
            break;
          }
        }
      }
    protected override void OnClick(EventArgs e)
      {
      base.OnClick(e);
      // Taking focus on click lets the keyboard handlers receive keys afterwards.
      if (Focused == false)
        Focus();
      }
    protected override void OnMouseDown(MouseEventArgs e)
      {
      base.OnMouseDown(e);
      //
      if (GraphicsDevice.GraphicsDeviceStatus != GraphicsDeviceStatus.Normal)
        return;
      //
      m_mb0 = m_mb1;
      // m_mb0 now holds the previous press and m_mb1 this one, so OnDoubleClick can require both
      // of the last two presses to be the drag button.
      m_mb1 = e.Button;
      if (m_mm != ModoMouse.Nessuno)
        {
        // The drag button is the middle button by default and the left button when XnaMouseTastoSx
        // is true; other buttons only update the button history.
        if ((e.Button == MouseButtons.Middle && m_mats == false) || (e.Button == MouseButtons.Left && m_mats == true))
          {
          m_mp0 = new Point(e.X, e.Y);
          m_mp1 = new Point(e.X, e.Y);
          if (m_mvca)
            CalcolaDimensioniScena();
          CalcolaPuntoPivot(e.X, e.Y);
          // Capture keeps move events coming while the cursor leaves the control, and m_mta marks
          // the drag as active for OnMouseMove.
          Capture = true;
          m_mta = true;
          }
        }
      }
    /// <summary>
    /// Runs on any button release, not only after a drag: it may reorder elements, releases
    /// capture, refreshes Z and raises the event.
    /// </summary>
    protected override void OnMouseUp(MouseEventArgs e)
      {
      base.OnMouseUp(e);
      //
      if (GraphicsDevice.GraphicsDeviceStatus != GraphicsDeviceStatus.Normal)
        return;
      //
      if (m_repo)
        m_sce.OrdinaDistanza(m_cam.Posizione, m_cam.AsseSguardo);
      if (m_mta)
        Capture = false;
      m_cam.ImpostaZ(m_mv0.Center, m_mv0.Radius);
      //
      if (XnaCameraChanged != null)
        XnaCameraChanged(this, EventArgs.Empty);
      }
    /// <summary>
    /// Reframes the whole scene only when the last two presses were both the drag button and a
    /// mouse mode is active.
    /// </summary>
    protected override void OnDoubleClick(EventArgs e)
      {
      base.OnDoubleClick(e);
      //
      if (GraphicsDevice.GraphicsDeviceStatus != GraphicsDeviceStatus.Normal)
        return;
      //
      if ((m_mats == false && (m_mb0 != MouseButtons.Middle || m_mb1 != MouseButtons.Middle)) || (m_mats == true && (m_mb0 != MouseButtons.Left || m_mb1 != MouseButtons.Left)))
        return;
      //
      if (m_mm == ModoMouse.Nessuno)
        return;
      //
      XnaVistaOttimizza();
      }
    /// <summary>
    /// Losing capture in any way ends the drag; a non-default cursor is disposed before the default
    /// one is restored.
    /// </summary>
    protected override void OnMouseCaptureChanged(EventArgs e)
      {
      base.OnMouseCaptureChanged(e);
      //
      if (m_mta)
        {
        if (object.ReferenceEquals(Cursor, Cursors.Default) == false)
          Cursor.Dispose();
        //
        Cursor = Cursors.Default;
        m_mta = false;
        }
      }
    protected override void OnMouseMove(MouseEventArgs e)
      {
      base.OnMouseMove(e);
      //
      if (GraphicsDevice.GraphicsDeviceStatus != GraphicsDeviceStatus.Normal)
        return;
      //
      if (m_mta == false || m_mm == ModoMouse.Nessuno)
        return;
      //
      m_mp1 = new Point(e.X, e.Y);
      switch (m_mm)
        {
        case ModoMouse.Trasla:
          if (object.ReferenceEquals(m_cam.AnimazionePosizione, null))
            m_cam.TraslaViewport(GraphicsDevice.Viewport, (m_mp1.X - m_mp0.X), (m_mp1.Y - m_mp0.Y), m_pp0);
          break;
        case ModoMouse.RuotaVista:
          {
          Size s = ClientSize;
          // A drag across the full client width turns by PI: moving 400 pixels in an
          // 800-pixel-wide control gives PI/2 radians.
          float gx = (m_mp1.X - m_mp0.X) * Convert.ToSingle(Math.PI) / s.Width;
          float gy = (m_mp1.Y - m_mp0.Y) * Convert.ToSingle(Math.PI) / s.Height;
          m_cam.RuotaAlto(-gx);
          m_cam.RuotaDestra(gy);
          }
          break;
        case ModoMouse.RuotaModello:
          {
          Size s = ClientSize;
          float gx = (m_mp1.X - m_mp0.X) * Convert.ToSingle(Math.PI) / s.Width;
          float gy = (m_mp1.Y - m_mp0.Y) * Convert.ToSingle(Math.PI) / s.Height;
          // Horizontal drags orbit the pivot with RuotaZ and vertical drags with RuotaXY; only
          // Trasla is blocked during an animation.
          m_cam.RuotaZ(m_pp0, -gx);
          m_cam.RuotaXY(m_pp0, gy);
          }
          break;
        default:
          break;
        }
      //
      if (XnaCameraChanged != null)
        XnaCameraChanged(this, EventArgs.Empty);
      //
      m_mp0 = m_mp1;
      Invalidate();
      }
    /// <summary>
    /// Example with radius 50, denominator 10, coefficient 2 and the camera 200 units from the
    /// pivot: s = 5 and h = 20, so VelocitaCostante moves 5 forward or 10 back, and
    /// VelocitaProporzionale moves 20 forward or 40 back.
    /// </summary>
    protected override void OnMouseWheel(MouseEventArgs e)
      {
      base.OnMouseWheel(e);
      //
      if (GraphicsDevice.GraphicsDeviceStatus != GraphicsDeviceStatus.Normal)
        return;
      //
      if (m_mm == ModoMouse.Nessuno || m_mr == ModoRotellaMouse.Nessuno || m_dr <= Single.Epsilon || m_raa <= Single.Epsilon)
        return;
      if (object.ReferenceEquals(m_cam.AnimazionePosizione, null) == false)
        return;
      //
      if (m_mvca)
        CalcolaDimensioniScena();
      // A zero-radius sphere would give a zero step, so the wheel stops here.
      if (m_mv0.Radius <= Single.Epsilon)
        return;
      //
      float s = m_mv0.Radius / m_dr;
      Vector3 fp = m_cam.Posizione - m_pp0;
      float h = fp.Length() / m_dr;
      switch (m_mr)
        {
        case ModoRotellaMouse.VelocitaCostante:
          // A Delta of zero falls into the forward branch.
          if (e.Delta < 0)
            m_cam.TraslaSguardo(-s * m_raa);
          else
            m_cam.TraslaSguardo(s);
          break;
        case ModoRotellaMouse.VelocitaProporzionale:
          if (e.Delta < 0)
            m_cam.TraslaSguardo(-h * m_raa);
          else
            m_cam.TraslaSguardo(h);
          break;
        case ModoRotellaMouse.VelocitaCostanteProporzionale:
          if (e.Delta < 0)
            m_cam.TraslaSguardo(-h * m_raa);
          else
            m_cam.TraslaSguardo(s);
          break;
        case ModoRotellaMouse.VelocitaProporzionaleCostante:
          if (e.Delta < 0)
            m_cam.TraslaSguardo(-s * m_raa);
          else
            m_cam.TraslaSguardo(h);
          break;
        default:
          break;
        }
      //
      m_cam.ImpostaZ(m_mv0.Center, m_mv0.Radius);
      //
      if (XnaCameraChanged != null)
        XnaCameraChanged(this, EventArgs.Empty);
      //
      Invalidate();
      }
    //
    #region Campi dati privati
    private XnaEffetti m_eff; // campo dati //.
    private XnaScena m_sce; // campo dati //.
    private XnaCamera m_cam; // campo dati //.
    private XnaBase.OpzDisegno m_opz; // campo dati //.
    /// <summary>
    /// Margin mode, read by ViewportMargins.
    /// </summary>
    private ModoMargini m_ma; // campo dati //.
    private int m_marp; // campo dati //.
    private bool m_repo; // campo dati //.
    //
    private ModoTastiera m_mt; // campo dati //.
    private float m_tvt; // campo dati //.
    private float m_tvr; // campo dati //.
    private ModoMouse m_mm; // campo dati //.
    /// <summary>
    /// When true the left button drives drags and double-click reframes; when false the middle
    /// button does.
    /// </summary>
    private bool m_mats; // campo dati //.
    private ModoRotellaMouse m_mr; // campo dati //.
    private ModoPivotEventi m_pe; // campo dati //.
    private float m_dr; // campo dati //.
    private float m_raa; // campo dati //.
    /// <summary>
    /// True only between a drag-button press and the loss of mouse capture.
    /// </summary>
    private bool m_mta; // campo dati //.
    /// <summary>
    /// Last processed cursor position; OnMouseMove measures deltas from it.
    /// </summary>
    private Point m_mp0; // campo dati //.
    private Point m_mp1; // campo dati //.
    /// <summary>
    /// The second most recent pressed button; m_mb1 is the most recent.
    /// </summary>
    private MouseButtons m_mb0; // campo dati //.
    private MouseButtons m_mb1; // campo dati //.
    private bool m_mvca; // campo dati //.
    /// <summary>
    /// Scene bounding sphere used for step sizes, fitting, pivot fallback and ImpostaZ.
    /// </summary>
    private BoundingSphere m_mv0; // campo dati //.
    /// <summary>
    /// Pivot for orbiting, panning and proportional wheel steps.
    /// </summary>
    private Vector3 m_pp0; // campo dati //.
    #endregion
    }
  }
