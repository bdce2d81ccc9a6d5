using System;
using System.IO;
using System.Text;
using System.Reflection;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MideVan {
   /// <summary>
   /// Classe Xna di base
   /// </summary>
   public static class XnaBase {
      //
      // proprietà
      //
      /// <summary>
      /// Tipo di profilo supportato da Calrara
      /// </summary>
      public static GraphicsProfile ProfiloTipo { get; private set; }
      //
      // costruttori
      //
      static XnaBase() {
         ProfiloTipo = GraphicsProfile.HiDef;
      }
      //
      // metodi
      //
      /// <summary>
      /// Convert from 32 bit integer to XNA type unsigned integer
      /// </summary>
      /// <param name="i">index</param>
      /// <returns>converted index</returns>
      internal static uint ConvertToIndex(int i) {
         return Convert.ToUInt32(i);
      }
      /// <summary>
      /// Recupera il device Xna dell'applicazione bersaglio
      /// </summary>
      /// <param name="isp">IServiceProvider dell'applicazione bersaglio</param>
      /// <returns>GraphicsDevice dell'applicazione bersaglio</returns>
      internal static GraphicsDevice RecuperaDevice(IServiceProvider isp) {
         IGraphicsDeviceService gds = (IGraphicsDeviceService)isp.GetService(typeof(IGraphicsDeviceService));
         if (Object.ReferenceEquals(gds, null)) return null;
         if (gds.GraphicsDevice.GraphicsDeviceStatus != GraphicsDeviceStatus.Normal) return null;
         return gds.GraphicsDevice;
      }
      /// <summary>
      /// Trasforma le informazioni sull'adattatore grafico correntemente in uso in stringa
      /// </summary>
      internal static void GraphicsAdapterInfo(GraphicsAdapter ga, StringBuilder sb) {
         sb.AppendFormat("{0}: {1}", "DeviceName", ga.DeviceName); sb.AppendLine();
         sb.AppendFormat("{0}: {1}", "Description", ga.Description); sb.AppendLine();
         sb.AppendFormat("{0}: {1}", "VendorId", ga.VendorId); sb.AppendLine();
         sb.AppendFormat("{0}: {1}", "DeviceId", ga.DeviceId); sb.AppendLine();
         sb.AppendFormat("{0}: {1}", "Revision", ga.Revision); sb.AppendLine();
         sb.AppendFormat("{0}: {1}", "SubSystemId", ga.SubSystemId); sb.AppendLine();
         sb.AppendFormat("{0}: {1}", "IsDefaultAdapter", ga.IsDefaultAdapter); sb.AppendLine();
         sb.AppendFormat("{0}: {1}", "IsProfileSupported", ga.IsProfileSupported(ProfiloTipo)); sb.AppendLine();
         sb.AppendFormat("{0}: {1}", "CurrentDisplayMode", ga.CurrentDisplayMode); sb.AppendLine();
         sb.AppendFormat("{0}: {1}", "IsWideScreen", ga.IsWideScreen); sb.AppendLine();
         sb.AppendFormat("{0}: {1}", "MonitorHandle", ga.MonitorHandle); sb.AppendLine();
      }
      /// <summary>
      /// Trasforma le informazioni sul device Xna correntemente in uso in stringa
      /// </summary>
      internal static void GraphicsDeviceInfo(GraphicsDevice gd, StringBuilder sb) {
         sb.AppendFormat("{0}: {1}", "DeviceStatus", gd.GraphicsDeviceStatus); sb.AppendLine();
         sb.AppendFormat("{0}: {1}", "DisplayMode", gd.DisplayMode); sb.AppendLine();
         sb.AppendFormat("{0}: {1}", "GraphicsProfile", gd.GraphicsProfile); sb.AppendLine();
         sb.AppendFormat("{0}: {1}", "BackBufferFormat", gd.PresentationParameters.BackBufferFormat); sb.AppendLine();
         sb.AppendFormat("{0}: {1}", "BackBufferWidth", gd.PresentationParameters.BackBufferWidth); sb.AppendLine();
         sb.AppendFormat("{0}: {1}", "BackBufferHeight", gd.PresentationParameters.BackBufferHeight); sb.AppendLine();
         sb.AppendFormat("{0}: {1}", "DepthStencilFormat", gd.PresentationParameters.DepthStencilFormat); sb.AppendLine();
         sb.AppendFormat("{0}: {1}", "MultiSampleCount", gd.PresentationParameters.MultiSampleCount); sb.AppendLine();
         sb.AppendFormat("{0}: {1}", "PresentationInterval", gd.PresentationParameters.PresentationInterval); sb.AppendLine();
         sb.AppendFormat("{0}: {1}", "DeviceWindowHandle", gd.PresentationParameters.DeviceWindowHandle); sb.AppendLine();
         sb.AppendFormat("{0}: {1}", "IsFullScreen", gd.PresentationParameters.IsFullScreen); sb.AppendLine();
         sb.AppendFormat("{0}: {1}", "Bounds", gd.PresentationParameters.Bounds); sb.AppendLine();
         sb.AppendFormat("{0}: {1}", "DisplayOrientation", gd.PresentationParameters.DisplayOrientation); sb.AppendLine();
         sb.AppendFormat("{0}: {1}", "RenderTargetUsage", gd.PresentationParameters.RenderTargetUsage);
      }
      /// <summary>
      /// Trasforma un punto da Calrara a XNA
      /// </summary>
      /// <param name="x">x</param>
      /// <param name="y">y</param>
      /// <param name="z">z</param>
      /// <returns>il punto</returns>
      public static Vector3 RHPunto(double x, double y, double z) {
         // Calrara to XNA axis swap: XNA X = x, XNA Y = -z, XNA Z = y. For example, Calrara (1, 2, 3)
         // becomes XNA (1, -3, 2). Every point and vector conversion in this class must use this
         // same mapping, or geometry and picking stop matching.
         return new Vector3(Convert.ToSingle(x), Convert.ToSingle(-z), Convert.ToSingle(y));
      }
      /// <summary>
      /// Trasforma un punto da Calrara a XNA
      /// </summary>
      /// <param name="p">punto in Calrara</param>
      /// <returns>punto in XNA</returns>
      public static Vector3 RHPunto(G3dPunto p) {
         return new Vector3(Convert.ToSingle(p.x), Convert.ToSingle(-p.z), Convert.ToSingle(p.y));
      }
      /// <summary>
      /// Trasforma un punto da XNA a Calrara
      /// </summary>
      /// <param name="p">punto in XNA</param>
      /// <returns>punto in Calrara</returns>
      public static G3dPunto RHPunto(Vector3 p) {
         // Inverse of the Calrara-to-XNA mapping: Calrara x = X, y = Z, z = -Y. For example, XNA (1,
         // -3, 2) goes back to Calrara (1, 2, 3).
         return new G3dPunto(p.X, p.Z, -p.Y);
      }
      /// <summary>
      /// Trasforma un vettore da Calrara a XNA
      /// </summary>
      /// <param name="v">vettore in Calrara</param>
      /// <returns>vettore in XNA</returns>
      public static Vector3 RHVettore(G3dVettore v) {
         // Vectors use the same axis swap as points, so directions stay consistent with positions
         // after conversion.
         return new Vector3(Convert.ToSingle(v.u), Convert.ToSingle(-v.w), Convert.ToSingle(v.v));
      }
      /// <summary>
      /// Trasforma un vettore da XNA a Calrara
      /// </summary>
      /// <param name="v">vettore in XNA</param>
      /// <returns>vettore in Calrara</returns>
      public static G3dVettore RHVettore(Vector3 v) {
         return new G3dVettore(v.X, v.Z, -v.Y);
      }
      /// <summary>
      /// Matrice da orientazione RH XNA
      /// </summary>
      /// <returns></returns>
      internal static Matrix RHMatrice() {
         // A quarter turn about X, matching the axis swap used by RHPunto and RHVettore.
         return
            Matrix.CreateFromAxisAngle(Vector3.UnitX, MathHelper.PiOver2);
      }
      /// <summary>
      /// Trasforma un punto da Calrara a XNA (textures)
      /// </summary>
      /// <param name="p">punto in Calrara</param>
      /// <returns>punto in XNA</returns>
      internal static Vector2 TexPunto(G2dPunto p) {
         // U is mirrored (1 - x) and V is kept. TexPunto(Vector2) applies the same mirror, so the
         // two are exact inverses.
         return new Vector2(1.0f - Convert.ToSingle(p.x), Convert.ToSingle(p.y));
      }
      /// <summary>
      /// Trasforma un punto da Calrara a XNA (textures)
      /// </summary>
      /// <param name="p">punto in Calrara</param>
      /// <param name="iw">larghezza immagine</param>
      /// <param name="ih">altezza immagine</param>
      /// <returns>punto in XNA</returns>
      internal static Vector2 TexPunto(G2dPunto p, int iw, int ih) {
         // Pixel coordinates are normalised by the image size before mirroring. For example, x =
         // 64 with iw = 256 gives u = 1 - 0.25 = 0.75. A width or height of zero gives a
         // non-finite result.
         return new Vector2(1.0f - Convert.ToSingle(p.x / iw), Convert.ToSingle(p.y / ih));
      }
      /// <summary>
      /// Trasforma un punto da XNA a Calrara (textures)
      /// </summary>
      /// <param name="v">punto in XNA</param>
      /// <returns>punto in Calrara</returns>
      internal static G2dPunto TexPunto(Vector2 v) {
         return new G2dPunto(1.0 - v.X, v.Y);
      }
      /// <summary>
      /// Restituisce la posizione in coordinate del punto al centro dello schermo il quale proiettato
      /// in coordinate schermo corrisponde alla posizione specificata
      /// </summary>
      /// <param name="mp">matrice di proiezione</param>
      /// <param name="vp">viewport</param>
      /// <param name="xs">posizione x in schermo</param>
      /// <param name="ys">posizione y in schermo</param>
      /// <param name="xp">su valore x</param>
      /// <param name="yp">su valore y</param>
      public static void PuntoProiezioneDaSchermo(ref Matrix mp, Viewport vp, int xs, int ys, out float xp, out float yp) {
         // Maps the screen pixel to normalised device coordinates in [-1, 1], with Y pointing up.
         // For example, xs = 300 in a viewport with X = 100 and Width = 400 gives (600 - 200 -
         // 400) / 400 = 0, the centre.
         xp = (2.0f * xs - 2.0f * vp.X - vp.Width) / vp.Width;
         yp = (-2.0f * ys + 2.0f * vp.Y + vp.Height) / vp.Height;
         // Dividing by the projection scale terms gives the view-space direction at depth 1. This
         // is only meaningful while the projection's M11 and M22 are non-zero.
         xp = xp / mp.M11;
         yp = yp / mp.M22;
      }
      /// <summary>
      /// Restituisce la posizione in coordinate del punto al centro dello schermo il quale proiettato
      /// in coordinate schermo corrisponde alla posizione specificata
      /// </summary>
      /// <param name="mp">matrice di proiezione</param>
      /// <param name="vp">viewport</param>
      /// <param name="xs">posizione x in schermo</param>
      /// <param name="ys">posizione y in schermo</param>
      /// <returns>punto</returns>
      public static Vector3 PuntoProiezioneDaSchermo(ref Matrix mp, Viewport vp, int xs, int ys) {
         float xp, yp;
         PuntoProiezioneDaSchermo(ref mp, vp, xs, ys, out xp, out yp);
         // Z is fixed at 1, the depth plane for which xp and yp were scaled.
         return new Vector3(xp, yp, 1.0f);
      }
      /// <summary>
      /// Recupera i colori di un array di coordinate nelle texture
      /// </summary>
      /// <param name="t2d">texture 2d da cui recuperare i dati</param>
      /// <param name="uv">array di coordinate texture</param>
      /// <returns>dati</returns>
      internal static Color[] LeggiColori(Texture2D t2d, Vector2[] uv) {
         //
         Color[] cl = new Color[uv.Length];
         // Reads back the whole texture once, so that sampling each coordinate does not cost a
         // separate GPU read.
         Color[] tx = new Color[t2d.Width * t2d.Height];
         t2d.GetData<Color>(tx);
         //
         for (int i = 0; i < uv.Length; ++i) {
            // Coordinates are clamped to [0, 1], and the Math.Min calls below keep u = 1 or v = 1
            // on the last texel instead of one past the end of the row or column.
            float u = MathHelper.Clamp(uv[i].X, 0.0f, 1.0f);
            float v = MathHelper.Clamp(uv[i].Y, 0.0f, 1.0f);
            int pu = Convert.ToInt32(Math.Floor(u * t2d.Width)); pu = Math.Min(pu, t2d.Width - 1);
            int pv = Convert.ToInt32(Math.Floor(v * t2d.Height)); pv = Math.Min(pv, t2d.Height - 1);
            cl[i] = tx[pu + pv * t2d.Width];
         }
         //
         return cl;
      }
      //
      // dati non esposti - per test rendering
      //
      /// <summary>
      /// Crea un array di punti per polilinea collegata
      /// optimizzata per visualizzazione vertexs
      /// </summary>
      /// <param name="pol0">prima polilinea</param>
      /// <param name="pol1">seconda polilinea</param>
      /// <param name="nl">numero livelli di separazione</param>
      /// <returns>array di punti</returns>
      internal static Vector3[] BCPuntiSupPoli3dCollegate(G3dPolilinea pol0, G3dPolilinea pol1, int nl) {
         //
         int nvtx = Math.Min(pol0.NumVertici, pol1.NumVertici);
         //
         int nvp = (nvtx) * (nl + 1);
         // Levels run from 0 to nl inclusive, so the array holds nl + 1 rows of nvtx points. With
         // nl = 0 the step 1.0 / nl is infinite.
         Vector3[] ptp = new Vector3[nvp];
         //
         int n = 0;
         //
         for (int l = 0; l <= nl; ++l) {
            //
            double pl = (1.0 / nl) * l;
            //
            for (int j = 0; j < nvtx; ++j) {
               //
               ptp[n++] = XnaBase.RHPunto(G3d.PuntoMedio(pol0[j], pol1[j], pl));
            }
         }
         //
         return ptp;
      }
      /// <summary>
      /// Crea le strutture per disegnare un quadrilatero
      /// </summary>
      /// <param name="p0">punto 0</param>
      /// <param name="p1">punto 1</param>
      /// <param name="p2">punto 2</param>
      /// <param name="p3">punto 3</param>
      /// <param name="col">colore</param>
      /// <param name="pt">array punti</param>
      /// <param name="ct">array colori</param>
      /// <param name="tc">array coordinate texture</param>
      /// <param name="it">array indici vertici</param>
      internal static void BCPuntiQuadrilatero(
         G3dPunto p0,
         G3dPunto p1,
         G3dPunto p2,
         G3dPunto p3,
         Color col,
         out G3dPunto[] pt,
         out Color[] ct,
         out G2dPunto[] tc,
         out uint[] it
         ) {
         //
         int nvquad = 4;
         int nidquad = 6;
         //
         it = new uint[nidquad];
         // Two triangles 0-1-2 and 0-2-3 share the diagonal from vertex 0 to vertex 2, so the four
         // points must be given in order around the quad.
         it[0] = 0; it[1] = 1; it[2] = 2;
         it[3] = 0; it[4] = 2; it[5] = 3;
         //
         pt = new G3dPunto[nvquad];
         pt[0] = p0; pt[1] = p1; pt[2] = p2; pt[3] = p3;
         //
         ct = new Color[nvquad];
         ct[0] = col; ct[1] = col; ct[2] = col; ct[3] = col;
         //
         tc = new G2dPunto[nvquad];
         // Texture corners follow the vertex order, with V = 1 at p0 and p1 and V = 0 at p2 and
         // p3.
         tc[0] = new G2dPunto(0.0, 1.0); tc[1] = new G2dPunto(1.0, 1.0);
         tc[2] = new G2dPunto(1.0, 0.0); tc[3] = new G2dPunto(0.0, 0.0);
         //
      }
      /// <summary>
      /// Crea le strutture per disegnare un quadrilatero
      /// </summary>
      /// <param name="p0">punto 0</param>
      /// <param name="p1">punto 1</param>
      /// <param name="p2">punto 2</param>
      /// <param name="p3">punto 3</param>
      /// <param name="n1">numero linee 1</param>
      /// <param name="n2">numero linee 2</param>
      /// <param name="aftx">apply font texture</param>
      /// <param name="col">colore</param>
      /// <param name="pt">array punti</param>
      /// <param name="ct">array colori</param>
      /// <param name="tc">array coordinate texture</param>
      /// <param name="it">array indici vertici</param>
      internal static void BCPuntiQuadrilatero(
         G3dPunto p0,
         G3dPunto p1,
         G3dPunto p2,
         G3dPunto p3,
         int n1,
         int n2,
         bool aftx,
         Color col,
         out G3dPunto[] pt,
         out Color[] ct,
         out G2dPunto[] tc,
         out uint[] it
         ) {
         //
         n1 = Math.Max(n1, 1);
         // At least one cell in each direction keeps the divisions by n1 and n2 below finite.
         n2 = Math.Max(n2, 1);
         //
         int nvquad = (n1 + 1) * (n2 + 1);
         // Each grid cell gives two triangles of three indices. For example, n1 = 2 and n2 = 3
         // give 12 vertices, 12 triangles and 36 indices.
         int ntquad = 2 * n1 * n2;
         int nidquad = 3 * ntquad;
         //
         it = new uint[nidquad];
         //
         int nid = 0;
         //
         for (int j = 0; j < n2; j++) {
            //
            for (int i = 0; i < n1; i++) {
               //
               it[nid++] = XnaBase.ConvertToIndex(j * (n1 + 1) + i);
               // Vertices are stored row by row, so a row has n1 + 1 entries. Both triangles of a
               // cell share the diagonal from (i, j) to (i + 1, j + 1).
               it[nid++] = XnaBase.ConvertToIndex(j * (n1 + 1) + i + 1);
               it[nid++] = XnaBase.ConvertToIndex((j + 1) * (n1 + 1) + i + 1);
               //
               it[nid++] = XnaBase.ConvertToIndex(j * (n1 + 1) + i);
               it[nid++] = XnaBase.ConvertToIndex((j + 1) * (n1 + 1) + i + 1);
               it[nid++] = XnaBase.ConvertToIndex((j + 1) * (n1 + 1) + i);
            }
         }
         //
         pt = new G3dPunto[nvquad];
         ct = new Color[nvquad];
         tc = new G2dPunto[nvquad];
         //         
         int nv = 0;
         //
         for (int j = 0; j < n2 + 1; j++) {
            //
            double pj = (1.0d * j) / n2;
            //
            G3dPunto r0 = G3d.PuntoMedio(p0, p3, pj);
            // Each row blends the p0–p3 edge with the p1–p2 edge, so p0, p1, p2, p3 must go round
            // the quad in order.
            G3dPunto r1 = G3d.PuntoMedio(p1, p2, pj);
            //
            for (int i = 0; i < n1 + 1; i++) {
               //
               double pi = (1.0d * i) / n1;
               pt[nv] = G3d.PuntoMedio(r0, r1, pi);
               ct[nv] = col;
               //
               if (aftx) {
                  // Integer coordinates make the texture repeat once per cell; this assumes a wrap
                  // sampler.
                  tc[nv++] = new G2dPunto(i, n2 - j);
               } else {
                  // A single stretch of the texture over the whole quad, with V flipped so that
                  // row 0 gets V = 1.
                  tc[nv++] = new G2dPunto(pi, 1.0d - pj);
               }
            }
         }
      }
      /// <summary>
      /// Crea le strutture per disegnare una superficie di tipo punto/polilinea 3d
      /// </summary>
      /// <param name="pt0">punto</param>
      /// <param name="pol">polilinea</param>
      /// <param name="colpt">colore punto</param>
      /// <param name="colpol">colore polilinea</param>
      /// <param name="invtri">inverti direzione triangoli</param>
      /// <param name="pt">array punti</param>
      /// <param name="ct">array colori</param>
      /// <param name="tc">array coordinate texture</param>
      /// <param name="it">array indici (e dimensioni terna di punti per primitiva in gioco)</param>
      internal static void BCPuntiSupPoli3dPunto(G3dPunto pt0, G3dPolilinea pol, Color colpt, Color colpol, bool invtri, out G3dPunto[] pt, out Color[] ct, out G2dPunto[] tc, out uint[] it) {
         //
         int nv = pol.NumVertici;
         // The polyline vertices come first and the apex point takes the last slot, index nv.
         int nvt = nv + 1;
         //
         int nt = nv - 1;
         // A fan of nv - 1 triangles, each joining one polyline edge to the apex. A polyline with
         // fewer than 2 vertices gives no triangles.
         int nit = 3 * nt;
         //
         it = new uint[nit];
         //
         for (int i = 0; i < nt; ++i) {
            //
            if (invtri) {
               //
               it[3 * i] = XnaBase.ConvertToIndex(i);
               // invtri swaps the first two indices, which reverses the winding and so the face
               // the renderer culls.
               it[3 * i + 1] = XnaBase.ConvertToIndex(i + 1);
              
            } else {
               //
               it[3 * i] = XnaBase.ConvertToIndex(i + 1);
               it[3 * i + 1] = XnaBase.ConvertToIndex(i);
            }
            //
            it[3 * i + 2] = XnaBase.ConvertToIndex(nvt - 1);
         }
         //
         pt = new G3dPunto[nvt];
         tc = new G2dPunto[nvt];
         ct = new Color[nvt];
         //
         for (int i = 0; i < nv; ++i) {
            //
            double v = i * (1.0 / (nv - 1));
            pt[i] = pol[i];
            tc[i] = new G2dPunto(v, 0);
            ct[i] = colpol;
         }
         //
         pt[nv] = pt0;
         // The apex sits at the middle of the texture's top edge.
         tc[nv] = new G2dPunto(0.5, 1);
         ct[nv] = colpt;
      }
      /// <summary>
      /// Crea le strutture per disegnare una superficie di tipo polilinea 3d collegata ad un'altra
      /// </summary>
      /// <param name="pol0">prima polilinea</param>
      /// <param name="pol1">seconda polilinea</param>
      /// <param name="col0">colore prima</param>
      /// <param name="col1">colore seconda</param>
      /// <param name="nl">numero livelli di separazione</param>
      /// <param name="pt">array punti</param>
      /// <param name="ct">array colori</param>
      /// <param name="tc">array coordinate texture</param>
      /// <param name="it">array indici (e dimensioni terna di punti per primitiva in gioco)</param>
      internal static void BCPuntiPoli3dCollegate(G3dPolilinea pol0, G3dPolilinea pol1, Color col0, Color col1, int nl, out G3dPunto[] pt, out Color[] ct, out G2dPunto[] tc, out uint[] it) {
         //
         int nvtx = Math.Min(pol0.NumVertici, pol1.NumVertici);
         //
         int nvp = (nvtx) * (nl + 1);
         // nl bands of nvtx - 1 cells, two triangles each. For example, nvtx = 5 and nl = 2 give
         // 15 vertices and 48 indices.
         int nip = (6 * nl) * (nvtx - 1);
         //
         it = new uint[nip];
         //
         int n = 0;
         //
         for (int l = 0; l < nl; ++l) {
            //
            for (int j = 0; j < nvtx - 1; ++j) {
               //
               int i1 = l * nvtx + j;
               // i1 is on level l and i2 is the same vertex on level l + 1, so the two triangles
               // span the cell between them.
               int i2 = (l + 1) * nvtx + j;
               //
               it[n++] = XnaBase.ConvertToIndex(i1); it[n++] = XnaBase.ConvertToIndex(i1 + 1); it[n++] = XnaBase.ConvertToIndex(i2);
               it[n++] = XnaBase.ConvertToIndex(i2); it[n++] = XnaBase.ConvertToIndex(i1 + 1); it[n++] = XnaBase.ConvertToIndex(i2 + 1);
            }
         }
         //
         pt = new G3dPunto[nvp];
         tc = new G2dPunto[nvp];
         ct = new Color[nvp];
         //
         int np = 0;
         //
         for (int l = 0; l <= nl; ++l) {
            //
            double pl = (1.0 / nl) * l;
            //
            for (int j = 0; j < nvtx; ++j) {
               //
               double pj = j * (1.0 / (nvtx - 1));
               //
               pt[np] = G3d.PuntoMedio(pol0[j], pol1[j], pl);
               tc[np] = new G2dPunto(pj, 1.0 - pl);
               // Colour moves from col0 to col1 across the levels, using the same fraction as the
               // position.
               ct[np++] = Color.Lerp(col0, col1, Convert.ToSingle(pl));
            }
         }
      }
      /// <summary>
      /// Crea le strutture per disegnare una superficie di tipo parallelepipedo collegato ad un'altro
      /// </summary>
      /// <param name="pol0">prima polilinea (parallelepipedo)</param>
      /// <param name="pol1">seconda polilinea (parallelepiped)</param>
      /// <param name="col0">colore prima estremita</param>
      /// <param name="col1">colore seconda estremita</param>
      /// <param name="pt">array punti</param>
      /// <param name="ct">array colori</param>
      /// <param name="tc">array coordinate texture</param>
      /// <param name="it">array indici vertici</param>
      internal static void BCPuntiSupParallelepipedo(G3dPolilinea pol0, G3dPolilinea pol1, Color col0, Color col1, out G3dPunto[] pt, out Color[] ct, out G2dPunto[] tc, out uint[] it) {
         //
         int nt = 8;
         // 36 indices make 12 triangles, two for each of the 6 faces of the box.
         int nv = 36;
         //
         it = new uint[nv];
         //
         it[0] = XnaBase.ConvertToIndex(0); it[1] = XnaBase.ConvertToIndex(1); it[2] = XnaBase.ConvertToIndex(4); 
         it[3] = XnaBase.ConvertToIndex(4); it[4] = XnaBase.ConvertToIndex(1); it[5] = XnaBase.ConvertToIndex(5); 
         it[6] = XnaBase.ConvertToIndex(1); it[7] = XnaBase.ConvertToIndex(2); it[8] = XnaBase.ConvertToIndex(5); 
         it[9] = XnaBase.ConvertToIndex(2); it[10] = XnaBase.ConvertToIndex(6); it[11] = XnaBase.ConvertToIndex(5); 
         it[12] = XnaBase.ConvertToIndex(2); it[13] = XnaBase.ConvertToIndex(3); it[14] = XnaBase.ConvertToIndex(6); 
         it[15] = XnaBase.ConvertToIndex(6); it[16] = XnaBase.ConvertToIndex(3); it[17] = XnaBase.ConvertToIndex(7); 
         it[18] = XnaBase.ConvertToIndex(3); it[19] = XnaBase.ConvertToIndex(0); it[20] = XnaBase.ConvertToIndex(7); 
         it[21] = XnaBase.ConvertToIndex(7); it[22] = XnaBase.ConvertToIndex(0); it[23] = XnaBase.ConvertToIndex(4); 
         it[24] = XnaBase.ConvertToIndex(0); it[25] = XnaBase.ConvertToIndex(3); it[26] = XnaBase.ConvertToIndex(1); 
         it[27] = XnaBase.ConvertToIndex(1); it[28] = XnaBase.ConvertToIndex(3); it[29] = XnaBase.ConvertToIndex(2); 
         it[30] = XnaBase.ConvertToIndex(4); it[31] = XnaBase.ConvertToIndex(5); it[32] = XnaBase.ConvertToIndex(7); 
         it[33] = XnaBase.ConvertToIndex(7); it[34] = XnaBase.ConvertToIndex(5); it[35] = XnaBase.ConvertToIndex(6); 
         //
         pt = new G3dPunto[nt];
         tc = new G2dPunto[nt];
         ct = new Color[nt];
         //
         for (int i = 0; i < 4; ++i) {
            //
            pt[i] = pol0[i];
            // U is spread evenly over the four corners of each face (0, 1/3, 2/3, 1). V is 0 on
            // the pol0 face and 1 on the pol1 face.
            tc[i] = new G2dPunto(i / 3.0, 0);
            ct[i] = col0;
         }
         //
         for (int i = 4; i < 8; ++i) {
            //
            pt[i] = pol1[i - 4];
            tc[i] = new G2dPunto((i - 4) / 3.0, 1);
            ct[i] = col1;
         }
         //
      }
      //
      // dati su buffer
      //
      /// <summary>
      /// Crea le strutture per disegnare una superficie di tipo punto/polilinea 3d
      /// </summary>
      /// <param name="dev">device</param>
      /// <param name="pt">punto</param>
      /// <param name="pol">polilinea</param>
      /// <param name="colpt">colore punto</param>
      /// <param name="colpol">colore polilinea</param>
      /// <param name="invtri">inverti direzione triangoli</param>
      /// <param name="usage">opzioni</param>
      /// <param name="vb">vertex buffer restituito</param>
      /// <param name="ib">index buffer restituito</param>
      internal static void BCCreaSupPoli3dPunto(GraphicsDevice dev, G3dPunto pt, G3dPolilinea pol, Color colpt, Color colpol, bool invtri, BufferUsage usage, out VertexBuffer vb, out IndexBuffer ib, out int nv, out int nt) {
         //
         int nvpol = pol.NumVertici;
         // Same layout as BCPuntiSupPoli3dPunto: polyline vertices first, apex last.
         nv = nvpol + 1;
         nt = nvpol - 1;
         //
         int nip = 3 * nt;
         //
         uint[] it = new uint[nip];
         //
         for (int i = 0; i < nt; ++i) {
            //
            if (invtri) {
               //
               it[3 * i] = XnaBase.ConvertToIndex(i);
               it[3 * i + 1] = XnaBase.ConvertToIndex(i + 1);
               
            } else {
               //
               it[3 * i] = XnaBase.ConvertToIndex(i + 1);
               it[3 * i + 1] = XnaBase.ConvertToIndex(i);
            }
            //
            it[3 * i + 2] = XnaBase.ConvertToIndex(nv - 1);
         }
         //
         ib = new IndexBuffer(dev, typeof(uint), nip, usage);
         ib.SetData<uint>(it);
         //
         VertexPositionNormalColor[] vt = new VertexPositionNormalColor[nv];
         //
         for (int i = 0; i < nvpol; ++i) {
            //
            vt[i].Position = XnaBase.RHPunto(pol[i]);
            vt[i].Color = colpol;
         }
         //
         vt[nvpol].Position = XnaBase.RHPunto(pt);
         vt[nvpol].Color = colpt;
         //
         XnaBase.CalcolaPerpendicolari(vt, it);
         //
         vb = new VertexBuffer(dev, XnaBase.VertexPositionNormalColor.VertexDeclaration, nv, usage);
         vb.SetData<XnaBase.VertexPositionNormalColor>(vt);
      }
      /// <summary>
      /// Crea le strutture per disegnare una superficie di tipo polilinea 3d collegata ad un'altra
      /// </summary>
      /// <param name="dev">device</param>
      /// <param name="pol0">prima polilinea</param>
      /// <param name="pol1">seconda polilinea</param>
      /// <param name="col0">colore prima</param>
      /// <param name="col1">colore seconda</param>
      /// <param name="nl">numero livelli di separazione</param>
      /// <param name="usage">opzioni</param>
      /// <param name="vb">vertex buffer restituito</param>
      /// <param name="ib">index buffer restituito</param>
      internal static void BCCreaSupPoli3dCollegate(GraphicsDevice dev, G3dPolilinea pol0, G3dPolilinea pol1, Color col0, Color col1, int nl, BufferUsage usage, out VertexBuffer vb, out IndexBuffer ib, out int nv, out int nt) {
         //
         int nvtx = Math.Min(pol0.NumVertici, pol1.NumVertici);
         //
         nv = (nvtx) * (nl + 1);
         // nt is the triangle count passed on to drawing; it matches nip / 3.
         nt = 2 * (nvtx - 1) * nl;
         int nip = (6 * nl) * (nvtx - 1);
         //
         uint[] it = new uint[nip];
         //
         int n = 0;
         //
         for (int l = 0; l < nl; ++l) {
            //
            for (int j = 0; j < nvtx - 1; ++j) {
               //
               int i1 = l * nvtx + j;
               int i2 = (l + 1) * nvtx + j;
               //
               it[n++] = XnaBase.ConvertToIndex(i1); it[n++] = XnaBase.ConvertToIndex(i1 + 1); it[n++] = XnaBase.ConvertToIndex(i2);
               it[n++] = XnaBase.ConvertToIndex(i2); it[n++] = XnaBase.ConvertToIndex(i1 + 1); it[n++] = XnaBase.ConvertToIndex(i2 + 1);
            }
         }
         //
         ib = new IndexBuffer(dev, typeof(uint), nip, usage);
         ib.SetData<uint>(it);
         //
         VertexPositionNormalColor[] vpt = new VertexPositionNormalColor[nv];
         //
         int np = 0;
         //
         for (int l = 0; l <= nl; ++l) {
            //
            double pl = (1.0 / nl) * l;
            //
            for (int j = 0; j < nvtx; ++j) {
               //
               vpt[np].Position = XnaBase.RHPunto(G3d.PuntoMedio(pol0[j], pol1[j], pl));
               // This interpolates the colour the same way as the textured version, but writes it
               // into the vertex buffer.
               vpt[np++].Color = Color.Lerp(col0, col1, Convert.ToSingle(pl));
            }
         }
         //
         XnaBase.CalcolaPerpendicolari(vpt, it);
         //
         vb = new VertexBuffer(dev, XnaBase.VertexPositionNormalColor.VertexDeclaration, nv, usage);
         vb.SetData<XnaBase.VertexPositionNormalColor>(vpt);
      }
      /// <summary>
      /// Crea una superficie da poligono
      /// </summary>
      /// <param name="dev">dispositivo</param>
      /// <param name="pol">polilinea tridimensionale collegata</param>
      /// <param name="ivt">indici vertici</param>
      /// <param name="col">colore</param>
      /// <param name="usage">opzione uso</param>
      /// <param name="vb">vertex buffer restituito</param>
      /// <param name="ib">index buffer restituito</param>
      /// <param name="nv">num vertici</param>
      /// <param name="nt">num triangoli</param>
      internal static void BCCreaSupPoligono3d(GraphicsDevice dev, G3dPolilinea pol, int[] ivt, Color col, BufferUsage usage, out VertexBuffer vb, out IndexBuffer ib, out int nv, out int nt) {
         //
         nv = pol.NumVertici;
         // ivt must list whole triangles, and every entry must be a valid vertex index of pol; any
         // leftover indices past a multiple of 3 are uploaded but not counted in nt.
         nt = ivt.Length / 3;
         //
         int niv = ivt.Length;
         //
         uint[] vit = new uint[niv];
         //
         for (int i = 0; i < niv; ++i) {
            vit[i] = XnaBase.ConvertToIndex(ivt[i]);
         }
         //
         ib = new IndexBuffer(dev, typeof(uint), niv, usage);
         ib.SetData<uint>(vit);
         //
         XnaBase.VertexPositionNormalColor[] vpt = new VertexPositionNormalColor[nv];
         //
         for (int i = 0; i < nv; ++i) {
            //
            vpt[i].Position = XnaBase.RHPunto(pol[i]);
            vpt[i].Color = col; 
         }
         //
         XnaBase.CalcolaPerpendicolari(vpt, vit);
         //
         vb = new VertexBuffer(dev, XnaBase.VertexPositionNormalColor.VertexDeclaration, nv, usage);
         vb.SetData<XnaBase.VertexPositionNormalColor>(vpt);
      }
      /// <summary>
      /// Crea una superficie sferica
      /// </summary>
      /// <param name="dev">dispositivo</param>
      /// <param name="sc">centro</param>
      /// <param name="sr">raggio</param>
      /// <param name="col0">colore prima estremita</param>
      /// <param name="col1">colore seconda estremita</param>
      /// <param name="nip">num intenali ang polari</param>
      /// <param name="nim">num intervali ang meridiani</param>
      /// <param name="usage">opzione uso</param>
      /// <param name="vb">vertex buffer restituito</param>
      /// <param name="ib">index buffer restituito</param>
      /// <param name="nv">num vertici</param>
      /// <param name="nt">num triangoli</param>
      internal static void BCCreaSupSfera(GraphicsDevice dev, Vector3 sc, float sr, Color col0, Color col1, int nip, int nim, BufferUsage usage, out VertexBuffer vb, out IndexBuffer ib, out int nv, out int nt) {
         //
         nv = nim * (nip + 1);
         // Each meridian stores nip + 1 points, from pole to pole. No seam column is duplicated:
         // the last meridian wraps back to the first through the modulo below. For example, nim =
         // 8 and nip = 4 give 40 vertices and 64 triangles.
         nt = 2 * nim * nip;
         //
         int nid = nim * nip * 6;
         //
         float dm = MathHelper.TwoPi / nim;
         float dp = MathHelper.Pi / nip;
         //
         uint[] vit = new uint[nid];
         //
         int n = 0;
         //
         for (int m = 0; m < nim; ++m) {
            //
            for (int p = 0; p < nip; ++p) {
               //
               uint i0 = XnaBase.ConvertToIndex((nip + 1) * m + p);
               uint i1 = XnaBase.ConvertToIndex((nip + 1) * m + p + 1);
               // (m + 1) % nim joins the last meridian to meridian 0, closing the sphere without a
               // repeated column.
               uint i2 = XnaBase.ConvertToIndex((nip + 1) * ((m + 1) % nim) + p);
               uint i3 = XnaBase.ConvertToIndex((nip + 1) * ((m + 1) % nim) + p + 1);
               //
               vit[n++] = i1;
               // The order i1, i0, i2 sets the winding of the sphere faces. CalcolaPerpendicolari
               // takes the normal's direction from this order.
               vit[n++] = i0;
               vit[n++] = i2;
               //
               vit[n++] = i1;
               vit[n++] = i2;
               vit[n++] = i3;
            }
         }
         //
         ib = new IndexBuffer(dev, typeof(uint), nid, usage);
         ib.SetData<uint>(vit);
         //
         XnaBase.VertexPositionNormalColor[] vpt = new VertexPositionNormalColor[nv];
         //
         int np = 0;
         //
         for (int im = 0; im < nim; ++im) {
            //
            float fm = im * dm;
            //
            for (int ip = 0; ip <= nip; ++ip) {
               //
               float fp = ip * dp;
               //
               Vector3 vp; 
               // The position uses renderer axes directly, with Y as the polar axis, so sc is
               // already an XNA point and is not passed through RHPunto.
               vp.X = sc.X + Convert.ToSingle(sr * Math.Cos(fm) * Math.Sin(fp));
               vp.Z = sc.Z + Convert.ToSingle(sr * Math.Sin(fm) * Math.Sin(fp));
               vp.Y = sc.Y + Convert.ToSingle(sr * Math.Cos(fp));
               vpt[np].Position = vp;
               //
               float aa = Convert.ToSingle(ip) / Convert.ToSingle(nip);
               vpt[np].Color = Color.Lerp(col0, col1, aa);
               //
               np++;
            }
         }
         //
         XnaBase.CalcolaPerpendicolari(vpt, vit);
         //
         vb = new VertexBuffer(dev, XnaBase.VertexPositionNormalColor.VertexDeclaration, nv, usage);
         vb.SetData<XnaBase.VertexPositionNormalColor>(vpt);
      }
      /// <summary>
      /// Crea le strutture per disegnare una superficie di tipo parallelepipedo collegato ad un'altro
      /// </summary>
      /// <param name="dev">device</param>
      /// <param name="pol0">prima polilinea (parallelepipedo)</param>
      /// <param name="pol1">seconda polilinea (parallelepipedo)</param>
      /// <param name="col0">colore prima estremita</param>
      /// <param name="col1">colore seconda estremita</param>
      /// <param name="usage">opzioni</param>
      /// <param name="vb">vertex buffer restituito</param>
      /// <param name="ib">index buffer restituito</param>
      internal static void BCCreaSupParallelepipedo(GraphicsDevice dev, G3dPolilinea pol0, G3dPolilinea pol1, Color col0, Color col1, BufferUsage usage, out VertexBuffer vb, out IndexBuffer ib, out int nv, out int nt) {
         //
         nv = 8;
         nt = 12;
         //
         int nip = 36;
         //
         uint[] it = new uint[nip];
         //
         it[0] = XnaBase.ConvertToIndex(0); it[1] = XnaBase.ConvertToIndex(1); it[2] = XnaBase.ConvertToIndex(4);
         it[3] = XnaBase.ConvertToIndex(4); it[4] = XnaBase.ConvertToIndex(1); it[5] = XnaBase.ConvertToIndex(5);
         it[6] = XnaBase.ConvertToIndex(1); it[7] = XnaBase.ConvertToIndex(2); it[8] = XnaBase.ConvertToIndex(5);
         it[9] = XnaBase.ConvertToIndex(2); it[10] = XnaBase.ConvertToIndex(6); it[11] = XnaBase.ConvertToIndex(5);
         it[12] = XnaBase.ConvertToIndex(2); it[13] = XnaBase.ConvertToIndex(3); it[14] = XnaBase.ConvertToIndex(6);
         it[15] = XnaBase.ConvertToIndex(6); it[16] = XnaBase.ConvertToIndex(3); it[17] = XnaBase.ConvertToIndex(7);
         it[18] = XnaBase.ConvertToIndex(3); it[19] = XnaBase.ConvertToIndex(0); it[20] = XnaBase.ConvertToIndex(7);
         it[21] = XnaBase.ConvertToIndex(7); it[22] = XnaBase.ConvertToIndex(0); it[23] = XnaBase.ConvertToIndex(4);
         it[24] = XnaBase.ConvertToIndex(0); it[25] = XnaBase.ConvertToIndex(3); it[26] = XnaBase.ConvertToIndex(1);
         it[27] = XnaBase.ConvertToIndex(1); it[28] = XnaBase.ConvertToIndex(3); it[29] = XnaBase.ConvertToIndex(2);
         it[30] = XnaBase.ConvertToIndex(4); it[31] = XnaBase.ConvertToIndex(5); it[32] = XnaBase.ConvertToIndex(7);
         it[33] = XnaBase.ConvertToIndex(7); it[34] = XnaBase.ConvertToIndex(5); it[35] = XnaBase.ConvertToIndex(6);
         //
         ib = new IndexBuffer(dev, typeof(uint), nip, usage);
         ib.SetData<uint>(it);
         //
         VertexPositionNormalColor[] vt = new VertexPositionNormalColor[nv];
         //
         for (int i = 0; i < 4; ++i) {
            //
            vt[i].Position = XnaBase.RHPunto(pol0[i]);
            vt[i].Color = col0;
         }
         //
         for (int i = 4; i < 8; ++i) {
            //
            vt[i].Position = XnaBase.RHPunto(pol1[i - 4]);
            vt[i].Color = col1;
         }
         //
         XnaBase.CalcolaPerpendicolari(vt, it);
         //
         vb = new VertexBuffer(dev, XnaBase.VertexPositionNormalColor.VertexDeclaration, nv, usage);
         vb.SetData<XnaBase.VertexPositionNormalColor>(vt);
      }
      /// <summary>
      /// Crea le strutture per linee tra due polilinee 3d collegate tra loro
      /// </summary>
      /// <param name="dev">device</param>
      /// <param name="pol0">prima polilinea</param>
      /// <param name="pol1">seconda polilinea</param>
      /// <param name="col0">colore prima polilinea</param>
      /// <param name="col1">colore seconda polilinea</param>
      /// <param name="ch">chiusura</param>
      /// <param name="usage">opzioni</param>
      /// <param name="vb">vertex buffer restituito</param>
      /// <param name="ib">index buffer restituito</param>
      /// <param name="nv">numero vertici</param>
      /// <param name="nl">numero linee</param>
      internal static void BCCreaLineePoli3dCollegate(GraphicsDevice dev, G3dPolilinea pol0, G3dPolilinea pol1, Color col0, Color col1, bool ch, BufferUsage usage, out VertexBuffer vb, out IndexBuffer ib, out int nv, out int nl) {
         //
         int nvtx = Math.Min(pol0.NumVertici, pol1.NumVertici);
         //
         nv = 2 * nvtx;
         //
         if (ch) nl = (2 * nvtx) + nvtx;
         else nl = 2 * (nvtx - 1) + nvtx;
         //
         int nip = 2 * nl;
         //
         VertexPositionColor[] vpt = new VertexPositionColor[nv];
         //
         int np = 0;
         //
         for (int i = 0; i < nvtx; ++i) {
            vpt[np].Position = XnaBase.RHPunto(pol0[i]);
            vpt[np++].Color = col0;
         }
         //
         for (int i = 0; i < nvtx; ++i) {
            vpt[np].Position = XnaBase.RHPunto(pol1[i]);
            vpt[np++].Color = col1;
         }
         //
         vb = new VertexBuffer(dev, typeof(VertexPositionColor), nv, usage);
         vb.SetData<VertexPositionColor>(vpt);
         //
         uint[] it = new uint[nip];
         //
         int n = 0;
         //
         for (int i = 0; i < nvtx - 1; ++i) {
            it[n++] = XnaBase.ConvertToIndex(i); it[n++] = XnaBase.ConvertToIndex(i + 1);
         }
         //
         if (ch) {
            it[n++] = XnaBase.ConvertToIndex(nvtx - 1); it[n++] = XnaBase.ConvertToIndex(0);
         }
         //
         for (int i = 0; i < nvtx - 1; ++i) {
            // The second polyline's vertices start at offset nvtx in the vertex buffer.
            it[n++] = XnaBase.ConvertToIndex(nvtx + i); it[n++] = XnaBase.ConvertToIndex(nvtx + i + 1);
         }
         //
         if (ch) {
            it[n++] = XnaBase.ConvertToIndex((2 * nvtx) - 1); it[n++] = XnaBase.ConvertToIndex(nvtx);
         }
         //
         for (int i = 0; i < nvtx; ++i) {
            // The rungs join vertex i of the first polyline to vertex i of the second.
            it[n++] = XnaBase.ConvertToIndex(i); it[n++] = XnaBase.ConvertToIndex(nvtx + i);
         }
         //
         ib = new IndexBuffer(dev, typeof(uint), nip, usage);
         ib.SetData<uint>(it);
      }
      /// <summary>
      /// Crea le strutture per disegnare l'intelaiatura di una superficie sferica
      /// </summary>
      /// <param name="dev">device</param>
      /// <param name="sc">centro</param>
      /// <param name="sr">raggio</param>
      /// <param name="c0">colore prima estremita</param>
      /// <param name="c1">colore seconda estremita</param>
      /// <param name="nip">num intervalli ang polari</param>
      /// <param name="nim">num intervalli ang meridiani</param>
      /// <param name="usage">opzioni</param>
      /// <param name="vb">vertex buffer restituito</param>
      /// <param name="ib">index buffer restituito</param>
      /// <param name="nv">numero vertici</param>
      /// <param name="nl">numero linee</param>
      internal static void BCCreaLineeSfera(GraphicsDevice dev, Vector3 sc, float sr, Color c0, Color c1, int nip, int nim, BufferUsage usage, out VertexBuffer vb, out IndexBuffer ib, out int nv, out int nl) {
         //
         nv = nim * (nip + 1);
         // Only the meridian arcs are built, nip segments per meridian; there are no parallel
         // circles.
         nl = nim * nip;
         //
         VertexPositionColor[] vpt = new VertexPositionColor[nv];
         //
         float dm = MathHelper.TwoPi / nim;
         float dp = MathHelper.Pi / nip;
         //
         int n = 0;
         //
         for (int m = 0; m < nim; ++m) {
            //
            float fm = m * dm;
            //
            for (int p = 0; p <= nip; ++p) {
               //
               float fp = p * dp;
               //
               Vector3 vp; 
               vp.X = sc.X + Convert.ToSingle(sr * Math.Cos(fm) * Math.Sin(fp));
               vp.Z = sc.Z + Convert.ToSingle(sr * Math.Sin(fm) * Math.Sin(fp));
               vp.Y = sc.Y + Convert.ToSingle(sr * Math.Cos(fp));
               //
               vpt[n].Position = vp;
               vpt[n].Color = Color.Lerp(c0, c1, (p * 1.0f) / nip);
               //
               n++;
            }
         }
         //
         vb = new VertexBuffer(dev, typeof(VertexPositionColor), nv, usage);
         vb.SetData<VertexPositionColor>(vpt);
         //
         uint[] it = new uint[2 * nl];
         //
         int ni = 0;
         //
         for (int m = 0; m < nim; ++m) {
            //
            for (int p = 0; p < nip; ++p) {
               //
               uint i0 = XnaBase.ConvertToIndex((nip + 1) * m + p);
               //
               it[ni++] = i0;
               //
               uint i1 = XnaBase.ConvertToIndex((nip + 1) * m + p + 1);
               //
               it[ni++] = i1;
            }
         }
         //
         ib = new IndexBuffer(dev, typeof(uint), it.Length, usage);
         ib.SetData<uint>(it);
      }
      /// <summary>
      /// Estrae i dati da due buffer
      /// </summary>
      /// <param name="vb">vertex buffer</param>
      /// <param name="ib">index buffer</param>
      /// <param name="positions">vertici</param>
      /// <param name="indices">indici</param>
      /// <returns>true se va bene</returns>
      internal static bool BCEstraiDati(VertexBuffer vb, IndexBuffer ib, out Vector3[] positions, out uint[] indices) {
         //
         positions = null;
         indices = null;
         //
         VertexDeclaration vd = vb.VertexDeclaration;
         VertexElement[] ve = vd.GetVertexElements();
         // The placeholder is not a Position/Vector3 element, so if no match is found the check
         // below fails.
         VertexElement ep = new VertexElement(0, VertexElementFormat.Byte4, VertexElementUsage.Color, 0);
         foreach (VertexElement ei in ve) {
            if (ei.VertexElementUsage == VertexElementUsage.Position && ei.VertexElementFormat == VertexElementFormat.Vector3) {
               ep = ei;
               break;
            }
         }
         if (ep.VertexElementUsage != VertexElementUsage.Position || ep.VertexElementFormat != VertexElementFormat.Vector3) {
            return false;
         }
         //
         positions = new Vector3[vb.VertexCount];
         //
         {
            try {
               // Reads only the position field out of each interleaved vertex, using the
               // declaration's stride and the element's offset.
               vb.GetData<Vector3>(
                  ep.Offset,
                  positions,
                  0,
                  vb.VertexCount,
                  vd.VertexStride);
            }
            catch (Exception e) {
               System.Diagnostics.Trace.WriteLine(e.Message);
               return false;
            }
            indices = new uint[ib.IndexCount];
            try {
               // Assumes the index buffer holds 32-bit indices, as every builder in this class
               // creates.
               ib.GetData<uint>(indices);
            }
            catch (Exception e) {
               System.Diagnostics.Trace.WriteLine(e.Message);
               return false;
            }
            return true;
         }
      }
      //
      // disegna wireframe
      //
      /// <summary>
      /// Disegna una sfera in formato intelaiatura
      /// </summary>
      /// <param name="eff">effetti xna</param>
      /// <param name="sc">centro</param>
      /// <param name="sr">raggio</param>
      /// <param name="nip">ang polari</param>
      /// <param name="nim">ang meridiani</param>
      /// <param name="c0">colore prima estremita</param>
      /// <param name="c1">colore seconda estremita</param>
      internal static void DisegnaWireFrameSfera(XnaEffetti eff, Vector3 sc, float sr, int nip, int nim, Color c0, Color c1) {
         //
         eff.MatriceMondo = Matrix.Identity;
         Effect ew = eff.EffWireframe();
         //
         VertexBuffer vb; IndexBuffer ib; int nv, nt;
         // The out count nt receives the line count here, which is what DrawIndexedPrimitives
         // expects for a LineList.
         BCCreaLineeSfera(eff.GraphicsDevice, sc, sr, c0, c1, nip, nim, BufferUsage.WriteOnly, out vb, out ib, out nv, out nt);
         //
         eff.GraphicsDevice.SetVertexBuffer(vb, 0);
         eff.GraphicsDevice.Indices = ib;
         //
         if (nv > 0 && nt > 0) {
            //
            foreach (EffectPass pass in ew.CurrentTechnique.Passes) {
               //
               pass.Apply();
               //
               eff.GraphicsDevice.DrawIndexedPrimitives(
                  PrimitiveType.LineList, 0, 0, nv, 0, nt);
            }
         }
         //
         eff.EffReset();
         // The buffers are created and released on each call, so every draw rebuilds the geometry.
         vb.Dispose();
         ib.Dispose();
      }
      /// <summary>
      /// Disegna una superficie formata da polilineee 3d in formato intelaiatura
      /// </summary>
      /// <param name="eff">effetti xna</param>
      /// <param name="pol0">prima polilinea</param>
      /// <param name="pol1">seconda polilinea</param>
      /// <param name="c0">colore prima estremita</param>
      /// <param name="c1">colore seconda estremita</param>
      /// <param name="ch">flag chiusura</param>
      internal static void DisegnaWireFramePoli3dCollegate(XnaEffetti eff, G3dPolilinea pol0, G3dPolilinea pol1, Color c0, Color c1, bool ch) {
         //
         eff.MatriceMondo = Matrix.Identity;
         Effect ew = eff.EffWireframe();
         //
         VertexBuffer vb; IndexBuffer ib; int nv, nt;
         BCCreaLineePoli3dCollegate(eff.GraphicsDevice, pol0, pol1, c0, c1, ch, BufferUsage.WriteOnly, out vb, out ib, out nv, out nt);
         //
         eff.GraphicsDevice.SetVertexBuffer(vb, 0);
         eff.GraphicsDevice.Indices = ib;
         //
         if (nv > 0 && nt > 0) {
            //
            foreach (EffectPass pass in ew.CurrentTechnique.Passes) {
               //
               pass.Apply();
               //
               eff.GraphicsDevice.DrawIndexedPrimitives(
                  PrimitiveType.LineList, 0, 0, nv, 0, nt);
            }
         }
         //
         eff.EffReset();
         vb.Dispose();
         ib.Dispose();
      }
      /// <summary>
      /// Disegna un array di punti
      /// </summary>
      /// <param name="eff">effetti xna</param>
      /// <param name="pt">array punti</param>
      internal static void DisegnaWireFramePunti(XnaEffetti eff, VertexPositionColor[] pt) {
         //
         int npl = pt.Length - 1;
         // A LineStrip of n points holds n - 1 segments, so fewer than two points draws nothing.
         if (npl <= 0) return;
         //
         eff.MatriceMondo = Matrix.Identity;
         Effect ew = eff.EffWireframe();
         //
         foreach (EffectPass pass in ew.CurrentTechnique.Passes) {
            //
            pass.Apply();
            //
            eff.GraphicsDevice.DrawUserPrimitives<VertexPositionColor>(
               PrimitiveType.LineStrip, pt, 0, npl);
         }
         //
         eff.EffReset();
      }
      //
      // disegna altro
      //
      /// <summary>
      /// Riempie un rettangolo nello spazio schermo
      /// </summary>
      /// <param name="sb">sprite batch</param>
      /// <param name="tex">texture</param>
      /// <param name="r">rettangolo</param>
      /// <param name="c">colore</param>
      internal static void RiempiRettangolo(SpriteBatch sb, Texture2D tex, Rectangle r, Color c) {
         //
         sb.Draw(tex, r, c);
      }
      //
      // funzioni di appoggio
      //
      /// <summary>
      /// Aggiorna la posizione del punto e la dimensione rettangolo dato il suo allineamento
      /// - Allineamento - 
      /// </summary>
      /// <param name="p">punto prima dell'aggiornamento</param>
      /// <param name="d">dimensioni prima dell'aggiornamento</param>
      /// <param name="all">allineamento</param>
      /// <param name="osc">punto aggiornato</param>
      /// <param name="rst">aggiornato discretizzato</param>
      /// <returns>flag di aggiornamento effettuato</returns>
      internal static bool AllineamentoTesto(Vector2 p, Vector2 d, G2d.Allineamento all, out Vector2 osc, out Rectangle rst) {
         //
         osc = p;
         //
         switch (all.AllinOr) {
            // Centre alignment moves left by half the width; right alignment moves left by the
            // full width.
            case G2d.AllinOriz.Centrale: { osc.X -= d.X / 2.0f; } break;
            case G2d.AllinOriz.Destra: { osc.X -= d.X; } break;
         }
         //
         switch (all.AllinVe) {
            case G2d.AllinVert.Centrale: { osc.Y -= d.Y / 2.0f; } break;
            // Superiore moves up by the full height; any other vertical value leaves Y unchanged.
            case G2d.AllinVert.Superiore: { osc.Y -= d.Y; } break;
         }
         //
         try {
            //
            rst = new Rectangle(
               Convert.ToInt32(osc.X), Convert.ToInt32(osc.Y),
               Convert.ToInt32(d.X), Convert.ToInt32(d.Y));
            //
            osc.X = rst.X; osc.Y = rst.Y;
            //
            return true;
         }
         catch (Exception) {
            //
            osc = Vector2.Zero;
            rst = Rectangle.Empty;
         }
         //
         return false;
      }
      /// <summary>
      /// Proietta un punto nello spazio schermo
      /// </summary>
      /// <param name="eff">oggetto basic effetto</param>
      /// <param name="p">punto</param>
      /// <returns>punto</returns>
      internal static Vector2 ProiettaDaMondoASchermo(BasicEffect eff, Vector3 p) {
         //
         return ProiettaDaMondoASchermo(eff.GraphicsDevice.Viewport, eff, p);
      }
      /// <summary>
      /// Proietta un punto nello spazio schermo
      /// </summary>
      /// <param name="vp">viewport</param>
      /// <param name="iem">oggetto matrice di effetto</param>
      /// <param name="p">punto</param>
      /// <returns>punto</returns>
      internal static Vector2 ProiettaDaMondoASchermo(Viewport vp, IEffectMatrices iem, Vector3 p) {
         //
         Vector3 pp = vp.Project(p, iem.Projection, iem.View, iem.World);
         //
         return new Vector2(pp.X, pp.Y);
      }
      /// <summary>
      /// Proietta un punto dallo spazio schermo
      /// </summary>
      /// <param name="eff">oggetto basic effetto</param>
      /// <param name="p">punto</param>
      /// <returns>punto</returns>
      internal static Vector3 ProiettaDaSchermoAMondo(BasicEffect eff, Vector2 p) {
         //
         return ProiettaDaSchermoAMondo(eff.GraphicsDevice.Viewport, eff, p);
      }
      /// <summary>
      /// Proietta un punto dallo spazio schermo
      /// </summary>
      /// <param name="vp">viewport</param>
      /// <param name="iem">oggetto matrice di effetto</param>
      /// <param name="p">punto</param>
      /// <returns>punto</returns>
      internal static Vector3 ProiettaDaSchermoAMondo(Viewport vp, IEffectMatrices iem, Vector2 p) {
         //
         Vector3 pp = new Vector3(p.X, p.Y, 0);
         //
         pp = vp.Unproject(pp, iem.Projection, iem.View, Matrix.Identity);
         //
         return pp;
      }
      /// <summary>
      /// Determina il versore corrispondente al punto proiettato in mondo
      /// </summary>
      /// <param name="eff">oggetto basic effetto</param>
      /// <param name="p">punto</param>
      /// <returns>vettore</returns>
      internal static Vector3 VersoreMondoDaSchermo(BasicEffect eff, Vector2 p) {
         return VersoreMondoDaSchermo(eff.GraphicsDevice.Viewport, eff, p);
      }
      /// <summary>
      /// Determina il versore corrispondente al punto proiettato in mondo
      /// </summary>
      /// <param name="vp">viewport</param>
      /// <param name="iem">oggetto matrice di effetto</param>
      /// <param name="p">punto</param>
      /// <returns>vettore</returns>
      internal static Vector3 VersoreMondoDaSchermo(Viewport vp, IEffectMatrices iem, Vector2 p) {
         //
         Vector3 a = vp.Unproject(new Vector3(p.X, p.Y, 0), iem.Projection, iem.View, Matrix.Identity);
         // Near-plane and far-plane points on the same pixel give the view ray direction.
         // Normalize leaves it unit length.
         Vector3 b = vp.Unproject(new Vector3(p.X, p.Y, 1), iem.Projection, iem.View, Matrix.Identity);
         //
         Vector3 v = b - a; v.Normalize();
         //
         return v;
      }
      /// <summary>
      /// Calcola i dati di un raggio - XNA - 
      /// </summary>
      /// <param name="x0pix">coordinata x in pixel schermo</param>
      /// <param name="y0pix">coordinata y in pixel schermo</param>
      /// <param name="vp">viewport</param>
      /// <param name="iem">oggetto matrice di effetto</param>
      /// <param name="pr">punto raggio</param>
      /// <param name="vr">versore raggio</param>
      internal static void RaggioDaSchermo(int x0pix, int y0pix, Viewport vp, IEffectMatrices iem, out G3dPunto pr, out G3dVettore vr) {      
         //
         // calcola raggio - plot intersezione dei piani di coordinate x ed y -
         //
         Vector3 p3d = ProiettaDaSchermoAMondo(vp, iem, new Vector2(x0pix, y0pix));
         //
         Vector3 v3d = VersoreMondoDaSchermo(vp, iem, new Vector2(x0pix, y0pix));
         //
         // trasforma su calrara
         //
         pr = XnaBase.RHPunto(p3d);
         // The ray is computed in renderer space and returned in Calrara axes.
         vr = XnaBase.RHVettore(v3d);
         //
      }
      /// <summary>
      /// Determina se l'intersezione tra un raggio ed un triangolo ed in caso affermativo, 
      /// l'eventuale distanza restituita.
      /// </summary>
      /// <param name="ray">raggio da trattare</param> 
      /// <param name="vertex1">vertice 1 del triangolo</param> 
      /// <param name="vertex2">vertice 2 del triangolo</param>
      /// <param name="vertex3">vertice 3 del triangolo</param>
      /// <returns>distanza lungo il raggio, null se non c'e' intersezione</returns>
      public static float? IntersecaRaggioTriangolo(Ray ray, Vector3 vertex1, Vector3 vertex2, Vector3 vertex3) {
         //
         Vector3 edge1, edge2;
         Vector3.Subtract(ref vertex2, ref vertex1, out edge1);
         Vector3.Subtract(ref vertex3, ref vertex1, out edge2);
         //
         Vector3 directionCrossEdge2;
         Vector3.Cross(ref ray.Direction, ref edge2, out directionCrossEdge2);
         //
         float determinant;
         Vector3.Dot(ref edge1, ref directionCrossEdge2, out determinant);
         //
         if (determinant > -float.Epsilon && determinant < float.Epsilon) {
            //
            return null;
         }
         //
         float inverseDeterminant = 1.0f / determinant;
         //
         Vector3 distanceVector;
         Vector3.Subtract(ref ray.Position, ref vertex1, out distanceVector);
         float triangleU;
         Vector3.Dot(ref distanceVector, ref directionCrossEdge2, out triangleU);
         triangleU *= inverseDeterminant;
         // u and v are barycentric coordinates; the hit lies inside the triangle only if u ≥ 0, v
         // ≥ 0 and u + v ≤ 1.
         if (triangleU < 0 || triangleU > 1) 
            return null;
         //
         Vector3 distanceCrossEdge1;
         Vector3.Cross(ref distanceVector, ref edge1, out distanceCrossEdge1);
         float triangleV;
         Vector3.Dot(ref ray.Direction, ref distanceCrossEdge1, out triangleV);
         triangleV *= inverseDeterminant;
         if (triangleV < 0 || triangleU + triangleV > 1) 
            return null;
         //
         float rayDistance;
         Vector3.Dot(ref edge2, ref distanceCrossEdge1, out rayDistance);
         rayDistance *= inverseDeterminant;
         // Hits behind the ray origin are discarded. The distance is in units of the direction's
         // length.
         if (rayDistance < 0) 
            return null;
         //
         return rayDistance;
      }
      /// <summary>
      /// Intersezione di due rette
      /// </summary>
      /// <param name="p0">punto 0 prima retta</param> 
      /// <param name="u">versore direzionale della prima retta</param>
      /// <param name="p1">punto 0 della seconda retta</param>
      /// <param name="v">versore direzionale della seconda retta</param>
      /// <param name="pv0">punto restituito nella prima retta</param>
      /// <param name="pv1">punto restituito nella seconda retta</param>
      public static void IntersecaRette(Vector3 p0, Vector3 u, Vector3 p1, Vector3 v, out Vector3 pv0, out Vector3 pv1) {
         //
         Vector3 w0 = p0 - p1;
         //
         float a = Vector3.Dot(u, u);
         float b = Vector3.Dot(u, v);
         float c = Vector3.Dot(v, v);
         float d = Vector3.Dot(u, w0);
         float e = Vector3.Dot(v, w0);
         //
         float det = a * c - b * b;
         //
         float sc, tc;
         //
         if (det < 1e-8) {
            //
            sc = 0;
            tc = (b > c ? d / b : e / c);
            //
         } else {
            //
            sc = (b * e - c * d) / det;
            tc = (a * e - b * d) / det;
         }
         //
         pv0 = p0 + (sc * u);
         pv1 = p1 + (tc * v);
      }
      /// <summary>
      /// Calcola le normali dei vertici di una lista di triangoli
      /// </summary>
      /// <param name="vertices">vertici</param>
      internal static void CalcolaPerpendicolari(VertexPositionNormalColor[] vertices) {
         //
         for (int i = 0; i < vertices.Length; ++i) {
            // Normals are cleared first, because they are accumulated across triangles.
            vertices[i].Normal = new Vector3(0, 0, 0);
         }
         //
         for (int t = 0; t < vertices.Length / 3; ++t) {
            //
            int i0 = t * 3;
            int i1 = t * 3 + 1;
            int i2 = t * 3 + 2;
            //
            Vector3 s0 = vertices[i0].Position - vertices[i2].Position;
            Vector3 s1 = vertices[i0].Position - vertices[i1].Position;
            // The face normal is not normalised, so larger triangles weigh more in the vertex
            // average. Its direction follows the winding order.
            Vector3 n = Vector3.Cross(s0, s1);
            //
            vertices[i0].Normal += n;
            vertices[i1].Normal += n;
            vertices[i2].Normal += n;
         }
         //
         for (int i = 0; i < vertices.Length; ++i) {
            // A vertex not used by any non-degenerate triangle keeps a zero vector; normalising it
            // gives a non-finite result.
            vertices[i].Normal.Normalize();
         }
      }
      /// <summary>
      /// Calcola le normali dei vertici di una lista di triangoli
      /// </summary>
      /// <param name="vertices">vertici</param>
      internal static void CalcolaPerpendicolari(VertexPositionNormalColorTexture[] vertices) {
         //
         for (int i = 0; i < vertices.Length; ++i) {
            vertices[i].Normal = new Vector3(0, 0, 0);
         }
         //
         for (int t = 0; t < vertices.Length / 3; ++t) {
            //
            int i0 = t * 3;
            int i1 = t * 3 + 1;
            int i2 = t * 3 + 2;
            //
            Vector3 s0 = vertices[i0].Position - vertices[i2].Position;
            Vector3 s1 = vertices[i0].Position - vertices[i1].Position;
            Vector3 n = Vector3.Cross(s0, s1);
            //
            vertices[i0].Normal += n;
            vertices[i1].Normal += n;
            vertices[i2].Normal += n;
         }
         //
         for (int i = 0; i < vertices.Length; ++i) {
            vertices[i].Normal.Normalize();
         }
      }
      /// <summary>
      /// Calcola le normali dei vertici di triangoli indicizzati
      /// </summary>
      /// <param name="vertices">vertici</param>
      /// <param name="indices">indici</param>
      internal static void CalcolaPerpendicolari(VertexPositionNormalColor[] vertices, uint[] indices) {
         //
         for (int i = 0; i < vertices.Length; ++i) {
            vertices[i].Normal = new Vector3(0, 0, 0);
         }
         //
         for (int t = 0; t < indices.Length / 3; ++t) {
            //
            uint i0 = indices[t * 3];
            uint i1 = indices[t * 3 + 1];
            // Indices must be below vertices.Length, or the access throws.
            uint i2 = indices[t * 3 + 2];
            //
            Vector3 s0 = vertices[i0].Position - vertices[i2].Position;
            Vector3 s1 = vertices[i0].Position - vertices[i1].Position;
            Vector3 n = Vector3.Cross(s0, s1);
            //
            vertices[i0].Normal += n;
            vertices[i1].Normal += n;
            vertices[i2].Normal += n;
         }
         //
         for (int i = 0; i < vertices.Length; ++i) {
            vertices[i].Normal.Normalize();
         }
      }
      /// <summary>
      /// Calcola le normali dei vertici di triangoli indicizzati
      /// </summary>
      /// <param name="vertices">vertici</param>
      /// <param name="indices">indici</param>
      internal static void CalcolaPerpendicolari(VertexPositionNormalColorTexture[] vertices, uint[] indices) {
         //
         for (int i = 0; i < vertices.Length; ++i) {
            vertices[i].Normal = new Vector3(0, 0, 0);
         }
         //
         for (int t = 0; t < indices.Length / 3; ++t) {
            //
            uint i0 = indices[t * 3];
            uint i1 = indices[t * 3 + 1];
            uint i2 = indices[t * 3 + 2];
            //
            Vector3 s0 = vertices[i0].Position - vertices[i2].Position;
            Vector3 s1 = vertices[i0].Position - vertices[i1].Position;
            Vector3 n = Vector3.Cross(s0, s1);
            //
            vertices[i0].Normal += n;
            vertices[i1].Normal += n;
            vertices[i2].Normal += n;
         }
         //
         for (int i = 0; i < vertices.Length; ++i) {
            vertices[i].Normal.Normalize();
         }
      }
      //
      // struct e utilità
      //
      [Serializable]
      public struct VertexPositionNormalColor : IVertexType {
         public Vector3 Position;
         public Vector3 Normal;
         public Color Color;
         //
         public static readonly VertexDeclaration VertexDeclaration;
         VertexDeclaration IVertexType.VertexDeclaration {
            get {
               return VertexDeclaration;
            }
         }
         //
         static VertexPositionNormalColor() {
            // The offsets follow the field order: Position at 0, Normal at 12 and Color at 24, for
            // a 28-byte stride. Reordering the fields requires changing these offsets.
            VertexDeclaration = new VertexDeclaration(
               new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
               new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
               new VertexElement(24, VertexElementFormat.Color, VertexElementUsage.Color, 0));
         }
         public VertexPositionNormalColor(Vector3 pos, Vector3 n, Color c) {
            Position = pos; Normal = n; Color = c;
         }
         public override bool Equals(object obj) {
            if (Object.ReferenceEquals(obj, null)) return false;
            if (!(obj is VertexPositionNormalColor)) return false;
            return Equals((VertexPositionNormalColor)obj);
         }
         public bool Equals(VertexPositionNormalColor obj) {
            return 
               Position == obj.Position && 
               Normal == obj.Normal && 
               Color == obj.Color;
         }
         public override int GetHashCode() {
            return base.GetHashCode();
         }
         public static bool operator ==(VertexPositionNormalColor x, VertexPositionNormalColor y) {
            return x.Equals(y);
         }
         public static bool operator !=(VertexPositionNormalColor x, VertexPositionNormalColor y) {
            return !x.Equals(y);
         }
      }
      [Serializable]
      public struct VertexPositionNormalColorTexture : IVertexType {
         public Vector3 Position;
         public Vector3 Normal;
         public Color Color;
         public Vector2 TextureCoordinate;
         //
         public static readonly VertexDeclaration VertexDeclaration;
         VertexDeclaration IVertexType.VertexDeclaration {
            get {
               return VertexDeclaration;
            }
         }
         //
         static VertexPositionNormalColorTexture() {
            // Same layout as VertexPositionNormalColor, with TextureCoordinate added at 28, for a
            // 36-byte stride.
            VertexDeclaration = new VertexDeclaration(
               new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
               new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
               new VertexElement(24, VertexElementFormat.Color, VertexElementUsage.Color, 0),
               new VertexElement(28, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0));
         }
         public VertexPositionNormalColorTexture(Vector3 p) {
            Position = p; Normal = Vector3.Zero; Color = Color.White; TextureCoordinate = Vector2.Zero;
         }
         public VertexPositionNormalColorTexture(Vector3 p, Color c) {
            Position = p; Normal = Vector3.Zero; Color = c; TextureCoordinate = Vector2.Zero;
         }
         public VertexPositionNormalColorTexture(Vector3 p, Vector2 t) {
            Position = p; Normal = Vector3.Zero; Color = Color.White; TextureCoordinate = t;
         }
         public VertexPositionNormalColorTexture(Vector3 p, Color c, Vector2 t) {
            Position = p; Normal = Vector3.Zero; Color = c; TextureCoordinate = t;
         }
         public VertexPositionNormalColorTexture(Vector3 p, Vector3 n, Color c) {
            Position = p; Normal = n; Color = c; TextureCoordinate = Vector2.Zero;
         }
         public VertexPositionNormalColorTexture(Vector3 p, Vector3 n, Vector2 t) {
            Position = p; Normal = n; Color = Color.White; TextureCoordinate = t;
         }
         public VertexPositionNormalColorTexture(Vector3 pos, Vector3 n, Color c, Vector2 t) {
            Position = pos; Normal = n; Color = c; TextureCoordinate = t;
         }
         public override bool Equals(object obj) {
            if (Object.ReferenceEquals(obj, null)) return false;
            if (!(obj is VertexPositionNormalColorTexture)) return false;
            return Equals((VertexPositionNormalColorTexture)obj);
         }
         public bool Equals(VertexPositionNormalColorTexture obj) {
            return 
               Position == obj.Position && 
               Normal == obj.Normal && 
               Color == obj.Color &&
               TextureCoordinate == obj.TextureCoordinate;
         }
         public override int GetHashCode() {
            return base.GetHashCode();
         }
         public static bool operator ==(VertexPositionNormalColorTexture x, VertexPositionNormalColorTexture y) {
            return x.Equals(y);
         }
         public static bool operator !=(VertexPositionNormalColorTexture x, VertexPositionNormalColorTexture y) {
            return !x.Equals(y);
         }
      }
      [Serializable]
      internal sealed class AnimazioneFloat {
         //
         #region dati
         //
         private float m_v0;
         private float m_v1;
         private float m_ps;
         private bool m_inv;
         private float m_v;
         //
         #endregion
         //
         #region Costruttore
         //
         internal AnimazioneFloat() : this(0.0f, 0.0f, 0.0f, false) { }
         /// <summary>
         /// The value runs from 0 to 1, which ColoreCangiante and VersoreCangiante use directly as
         /// an interpolation factor.
         /// </summary>
         internal AnimazioneFloat(float ps, bool inv) : this(0.0f, 1.0f, ps, inv) { }
         internal AnimazioneFloat(float v0, float v1, float ps, bool inv) {
            m_v0 = v0; m_v1 = v1; m_ps = ps; m_inv = inv; m_v = v0;
         }
         internal AnimazioneFloat(AnimazioneFloat e) {
            m_v0 = e.m_v0; m_v1 = e.m_v1; m_ps = e.m_ps; m_inv = e.m_inv; m_v = e.m_v;
         }
         //
         #endregion
         //
         #region Proprietà
         //
         internal float V0 { get { return m_v0; } set { m_v0 = value; } }
         internal float V1 { get { return m_v1; } set { m_v1 = value; } }
         internal float Periodo { get { return m_ps; } set { m_ps = value; } }
         internal bool Inverte { get { return m_inv; } set { m_inv = value; } }
         internal float V { get { return m_v; } }
         //
         #endregion
         //
         #region Metodi
         //
         internal float Aggiorna(TimeSpan tt, TimeSpan dt, OpzDisegno opzd) {
            //
            float f = AnimazioneLineare(tt, m_ps, m_inv);
            //
            m_v = m_v0 + f * (m_v1 - m_v0);
            //
            return m_v;
         }
         //
         #endregion
         //
         #region Overrides
         public override bool Equals(object obj) {
            if (Object.ReferenceEquals(obj, null)) return false;
            if (!(obj is AnimazioneFloat)) return false;
            AnimazioneFloat af = obj as AnimazioneFloat;
            if (m_v0 != af.m_v0) return false;
            if (m_v1 != af.m_v1) return false;
            if (m_ps != af.m_ps) return false;
            if (m_inv != af.m_inv) return false;
            if (m_v != af.m_v) return false;
            return true;
         }
         public override int GetHashCode() {
            return base.GetHashCode();
         }
         #endregion
      }
      /// <summary>
      /// Colore cangiante (ogni tanto trema...)
      /// </summary>
      [Serializable]
      public sealed class ColoreCangiante {
         //
         #region Dati
         private Color m_c0;
         private Color m_c1;
         private AnimazioneFloat m_af;
         #endregion
         //
         #region Costruttore
         /// <summary>
         /// Inizializza
         /// </summary>
         public ColoreCangiante() : this(Color.White) { }
         /// <summary>
         /// Inizializza
         /// </summary>
         /// <param name="cf">colore</param>
         public ColoreCangiante(Color cf) : this(cf, cf, 0.0f) { }
         /// <summary>
         /// Inizializza
         /// </summary>
         /// <param name="c0">colore 0</param>
         /// <param name="c1">colore 1</param>
         /// <param name="ps">periodo</param>
         public ColoreCangiante(Color c0, Color c1, float ps) {
            // inv = true makes the colour go back and forth between the two ends instead of
            // jumping from c1 back to c0.
            m_c0 = c0; m_c1 = c1; m_af = new AnimazioneFloat(ps, true);
         }
         /// <summary>
         /// Inizializza
         /// </summary>
         /// <param name="e">oggetto</param>
         public ColoreCangiante(ColoreCangiante e) {
            m_c0 = e.m_c0; m_c1 = e.m_c1; m_af = new AnimazioneFloat(e.m_af);
         }
         #endregion
         //
         #region Proprietà
         /// <summary>
         /// Prima estremità
         /// </summary>
         public Color Colore0 { get { return m_c0; } set { m_c0 = value; } }
         /// <summary>
         /// Seconda estremità
         /// </summary>
         public Color Colore1 { get { return m_c1; } set { m_c1 = value; } }
         /// <summary>
         /// Periodo
         /// </summary>
         public float Periodo { get { return m_af.Periodo; } set { m_af.Periodo = value; } }
         /// <summary>
         /// Colore attuale
         /// </summary>
         internal Color ColoreAttuale {
            get {
               // Returns the value from the last Aggiorna call; it is not recomputed here.
               float t = m_af.V;
               return Color.Lerp(m_c0, m_c1, t);
            }
         }
         #endregion
         //
         #region Metodi
         /// <summary>
         /// Aggiorna
         /// </summary>
         /// <param name="tt">tempo trascorso totale</param>
         /// <param name="dt">delta tempo da chiamata precedente</param>
         /// <param name="opzd">opzioni display</param>
         internal void Aggiorna(TimeSpan tt, TimeSpan dt, OpzDisegno opzd) {
            //
            m_af.Aggiorna(tt, dt, opzd);
         }
         #endregion
         //
         #region Overrides
         public override bool Equals(object obj) {
            if (Object.ReferenceEquals(obj, null)) return false;
            if (!(obj is ColoreCangiante)) return false;
            ColoreCangiante cc = obj as ColoreCangiante;
            if (m_c0 != cc.m_c0) return false;
            if (m_c1 != cc.m_c1) return false;
            if (!Object.Equals(m_af, cc.m_af)) return false;
            return true;
         }
         public override int GetHashCode() {
            return base.GetHashCode();
         }
         #endregion
      }
      /// <summary>
      /// Versore cangiante (ogni tanto trema...)
      /// </summary>
      [Serializable]
      public sealed class VersoreCangiante {
         //
         #region Dati
         private G3dVettore m_v;
         private G3dVettore m_n;
         private AnimazioneFloat m_af;
         #endregion
         //
         #region Costruttore
         /// <summary>
         /// Inizializza
         /// </summary>
         public VersoreCangiante() : this(G3dVettore.Zero) { }
         /// <summary>
         /// Inizializza
         /// </summary>
         /// <param name="vf">versore</param>
         public VersoreCangiante(G3dVettore vf) : this(vf, G3dVettore.Zero, 0.0f) { }
         /// <summary>
         /// Inizializza
         /// </summary>
         /// <param name="v">versore</param>
         /// <param name="n">asse di rotazione</param>
         /// <param name="ps">periodo</param>
         public VersoreCangiante(G3dVettore v, G3dVettore n, float ps) {
            //
            m_v = v; m_v.Versore();
            m_n = n; m_n.Versore();
            // inv = false gives a sawtooth, so the rotation always goes the same way round.
            m_af = new AnimazioneFloat(ps, false);
         }
         /// <summary>
         /// Inizializza
         /// </summary>
         /// <param name="e">oggetto</param>
         public VersoreCangiante(VersoreCangiante e) {
            m_v = e.m_v; m_n = e.m_n; m_af = new AnimazioneFloat(e.m_af);
         }
         #endregion
         //
         #region Proprietà
         /// <summary>
         /// Versore
         /// </summary>
         public G3dVettore Versore { get { return m_v; } set { m_v = value; m_v.Versore(); } }
         /// <summary>
         /// Asse
         /// </summary>
         public G3dVettore Asse { get { return m_n; } set { m_n = value; m_n.Versore(); } }
         /// <summary>
         /// Periodo
         /// </summary>
         public float Periodo { get { return m_af.Periodo; } set { m_af.Periodo = value; } }
         /// <summary>
         /// Versore Attuale
         /// </summary>
         internal G3dVettore VersoreAttuale {
            get {
               //
               float t = m_af.V;
               //
               if (
                  Double.IsNaN(m_n.u) || Double.IsNaN(m_n.v) || Double.IsNaN(m_n.w) ||
                  m_n.Nullo(1e-7f) || t <= 0.0f)
               {
                  return m_v;
               }
               //
               G3dTrasf r = new G3dTrasf(2 * Math.PI * t, m_n.u, m_n.v, m_n.w, 0, 0, 0);
               //
               return r.Trasforma(m_v);
            }
         }
         #endregion
         //
         #region Metodi
         /// <summary>
         /// Aggiorna
         /// </summary>
         /// <param name="tt">tempo trascorso totale</param>
         /// <param name="dt">delta tempo da chiamata precedente</param>
         /// <param name="opzd">opzioni display</param>
         internal void Aggiorna(TimeSpan tt, TimeSpan dt, OpzDisegno opzd) {
            //
            m_af.Aggiorna(tt, dt, opzd);
         }
         #endregion
         //
         #region Overrides
         public override bool Equals(object obj) {
            if (Object.ReferenceEquals(obj, null)) return false;
            if (!(obj is VersoreCangiante)) return false;
            VersoreCangiante vc = obj as VersoreCangiante;
            if (m_v != vc.m_v) return false;
            if (m_n != vc.m_n) return false;
            if (!Object.Equals(m_af, vc.m_af)) return false;
            return true;
         }
         public override int GetHashCode() {
            return base.GetHashCode();
         }
         #endregion
      }
      /// <summary>
      /// Dati texture
      /// </summary>
      [Serializable]
      internal sealed class DatiTexture {
         //
         #region Dati
         private string m_nf;
         private Texture2D m_t2d;
         #endregion
         //
         #region Costruttore
         //
         internal DatiTexture() : this(string.Empty) { }
         internal DatiTexture(string nf) {
            m_nf = nf; m_t2d = null;
         }
         internal DatiTexture(DatiTexture e) {
            m_nf = e.m_nf; m_t2d = null;
            if (!Object.ReferenceEquals(e.m_t2d, null)) {
               // The copy makes its own texture from the source pixels, so both objects can
               // dispose of their texture independently.
               m_t2d = new Texture2D(e.m_t2d.GraphicsDevice, e.m_t2d.Width, e.m_t2d.Height);
               Color[] cd = new Color[e.m_t2d.Width * e.m_t2d.Height];
               e.m_t2d.GetData<Color>(cd);
               m_t2d.SetData<Color>(cd);
            }
         }
         #endregion
         //
         #region Proprietà
         //
         internal string NomeFile { get { return m_nf; } set { m_nf = value; } }
         internal Texture2D Texture { get { return m_t2d; } }
         //
         #endregion
         //
         #region Metodi
         //
         internal void Inizializza(GraphicsDevice dev, OpzDisegno opzd) {
            // nulla...
         }
         internal void CreaRisorse(GraphicsDevice dev, OpzDisegno opzd) {
            //
            if (Object.ReferenceEquals(m_t2d, null)) {
               //
               try {
                  // A missing or unreadable file leaves the texture null, with no exception, and a
                  // later call tries again.
                  using (FileStream fs = new FileStream(m_nf, FileMode.Open, FileAccess.Read)) {
                     //
                     m_t2d = Texture2D.FromStream(dev, fs);
                  }
               }
               catch (Exception) {
                  m_t2d = null;
               }
            }
         }
         internal void DistruggiRisorse() {
            //
            if (!Object.ReferenceEquals(m_t2d, null)) {
               m_t2d.Dispose();
               m_t2d = null;
            }
         }
         //
         #endregion
         //
         #region Overrides
         public override bool Equals(object obj) {
            if (Object.ReferenceEquals(obj, null)) return false;
            if (!(obj is DatiTexture)) return false;
            DatiTexture dt = obj as DatiTexture;
            if (m_nf != dt.m_nf) return false;
            if (!Object.Equals(m_t2d, dt.m_t2d)) return false;
            return true;
         }
         public override int GetHashCode() {
            return base.GetHashCode();
         }
         #endregion
      }
      //
      // Opzioni disegno
      //
      /// <summary>
      /// Opzioni disegno
      /// </summary>
      [Serializable]
      public sealed class OpzDisegno {
         //
         private bool m_lmd;
         private Color m_lmc;
         private float m_st;
         private Color m_cdpt;
         private Color m_cdst;
         private Color m_cbr;
         private float m_fbr;
         //
         internal OpzDisegno() {
            m_lmd = false;
            m_lmc = Color.Black;
            m_st = 0.5f;
            m_cdpt = Color.Black;
            m_cdst = Color.WhiteSmoke;
            m_cbr = Color.Black;
            m_fbr = 0.5f;
         }
         /// <summary>
         /// Flag mostra limiti
         /// </summary>
         public bool LimitiDisegna { get { return m_lmd; } set { m_lmd = value; } }
         /// <summary>
         /// Colore limiti
         /// </summary>
         public Color LimitiColore { get { return m_lmc; } set { m_lmc = value; } }
         /// <summary>
         /// Scala testi
         /// </summary>
         public float ScalaTesti { get { return m_st; } set { m_st = value; } }
         /// <summary>
         /// Colore primo piano testi
         /// </summary>
         public Color ColoreTesti { get { return m_cdpt; } set { m_cdpt = value; } }
         /// <summary>
         /// Colore sfondo testi
         /// </summary>
         public Color ColoreSfondoTesti { get { return m_cdst; } set { m_cdst = value; } }
         /// <summary>
         /// Colore bordi
         /// </summary>
         public Color ColoreBordi { get { return m_cbr; } set { m_cbr = value; } }
         /// <summary>
         /// Coefficiente
         /// </summary>
         public float CoeffBordi { get { return m_fbr; } set { m_fbr = value; } }
         //
         /// <summary>
         /// Colore bordo - funzione di appoggio
         /// </summary>
         /// <param name="c">colore</param>
         /// <returns>colore aggiornato</returns>
         internal Color ColoreBordo(Color c) {
            // CoeffBordi is the blend weight: 0 keeps c and 1 gives ColoreBordi.
            return Color.Lerp(c, m_cbr, m_fbr);
         }
      }
      //
      // enum di appoggio
      //
      /// <summary>
      /// Asse 3d
      /// </summary>
      [Serializable]
      public enum Asse3d {
         /// <summary>
         /// Nessuno
         /// </summary>
         Nessuno,
         /// <summary>
         /// Asse x
         /// </summary>
         AsseX,
         /// <summary>
         /// Asse y
         /// </summary>
         AsseY,
         /// <summary>
         /// Asse z
         /// </summary>
         AsseZ
      }
      /// <summary>
      /// Tipo di telecamera
      /// </summary>
      [Serializable]
      public enum AsseCamera {
         /// <summary>
         /// Generica
         /// </summary>
         Nessuno,
         /// <summary>
         /// Vista sguardo
         /// </summary>
         Sguardo,
         /// <summary>
         /// Vista Alto
         /// </summary>
         Alto,
         /// <summary>
         /// Vista destra
         /// </summary>
         Destra
      }
      /// <summary>
      /// Stato elementi
      /// </summary>
      [Serializable, Flags]
      public enum EleStato : byte {
         /// <summary>
         /// Nessuno
         /// </summary>
         Nessuno = 0,
         /// <summary>
         /// Nascosto
         /// </summary>
         Nascosto = 1 << 0,
         /// <summary>
         /// Ignora limiti
         /// </summary>
         IgnoraLimiti = 1 << 1,
         /// <summary>
         /// Intangibile
         /// </summary>
         Intangibile = 1 << 2,
      }
      /// <summary>
      /// Tipo proiezione
      /// </summary>
      [Serializable]
      public enum TipoProiezione {
         /// <summary>
         /// Nessuna
         /// </summary>
         Nessuno,
         /// <summary>
         /// Ortogonale
         /// </summary>
         Ortogonale,
         /// <summary>
         /// Prospettica
         /// </summary>
         Prospettica
      }
      /// <summary>
      /// Vista standard
      /// </summary>
      [Serializable]
      public enum VistaStandard {
         /// <summary>
         /// Da nord
         /// </summary>
         DaNord,
         /// <summary>
         /// Da sud
         /// </summary>
         DaSud,
         /// <summary>
         /// Da ovest
         /// </summary>
         DaOvest,
         /// <summary>
         /// Da est
         /// </summary>
         DaEst,
         /// <summary>
         /// Da nord ovest
         /// </summary>
         DaNordOvest,
         /// <summary>
         /// Da nord est
         /// </summary>
         DaNordEst,
         /// <summary>
         /// Da sud ovest
         /// </summary>
         DaSudOvest,
         /// <summary>
         /// Da sud est
         /// </summary>
         DaSudEst,
         /// <summary>
         /// Da nord sopra
         /// </summary>
         DaNordSopra,
         /// <summary>
         /// Da sud sopra
         /// </summary>
         DaSudSopra,
         /// <summary>
         /// Da ovest sopra
         /// </summary>
         DaOvestSopra,
         /// <summary>
         /// Da est sopra
         /// </summary>
         DaEstSopra,
         /// <summary>
         /// Da nord ovest sopra
         /// </summary>
         DaNordOvestSopra,
         /// <summary>
         /// Da nord est sopra
         /// </summary>
         DaNordEstSopra,
         /// <summary>
         /// Da sud ovest sopra
         /// </summary>
         DaSudOvestSopra,
         /// <summary>
         /// Da sud est sopra
         /// </summary>
         DaSudEstSopra,
         /// <summary>
         /// Da nord sotto
         /// </summary>
         DaNordSotto,
         /// <summary>
         /// Da sud sotto
         /// </summary>
         DaSudSotto,
         /// <summary>
         /// Da ovest sotto
         /// </summary>
         DaOvestSotto,
         /// <summary>
         /// Da est sotto
         /// </summary>
         DaEstSotto,
         /// <summary>
         /// Da nord ovest sotto
         /// </summary>
         DaNordOvestSotto,
         /// <summary>
         /// Da nord est sotto
         /// </summary>
         DaNordEstSotto,
         /// <summary>
         /// Da sud ovest sotto
         /// </summary>
         DaSudOvestSotto,
         /// <summary>
         /// Da sud est sotto
         /// </summary>
         DaSudEstSotto,
      }
      //
      // file di appoggio
      //
      /// <summary>
      /// File di appoggio per la sostituzione del font non disponibile
      /// </summary>
      /// <param name="nf">nome font</param>
      /// <param name="nf_tex">nome file texture</param>
      /// <param name="nf_met">nome file metriche</param>
      /// <returns>true se riuscito</returns>
      internal static bool CreaFileFontPredefinito(string nf, out string nf_tex, out string nf_met) {
         //
         nf_tex = string.Empty;
         nf_met = string.Empty;
         //
         try {
            //
            // recupero l'assembly corrente
            //
            Assembly ai = Assembly.GetExecutingAssembly();
            //
            // copio la texture font standard di appoggio
            //
            string rnm = "MideVan." + nf + "_30_texture.png";
            //
            using (Stream re = ai.GetManifestResourceStream(rnm)) {
               //
               // file temporaneo
               string nf_fft = Path.GetTempFileName();
               // GetTempFileName creates a .tmp file. It is deleted, and its last three characters
               // are replaced by the new extension, so the file written is a new path beside it.
               File.Delete(nf_fft);
               nf_fft = nf_fft.Substring(0, nf_fft.Length - 3);
               nf_fft += "png";
               //
               using (FileStream fs = File.OpenWrite(nf_fft)) {
                  //
                  // copio
                  re.CopyTo(fs);
               }
               //
               // registro file
               nf_tex = nf_fft;
            }
            //
            // file metriche
            //
            rnm = "MideVan." + nf + "_30_metrics.xml";
            //
            using (Stream re = ai.GetManifestResourceStream(rnm)) {
               //
               // file temporaneo
               string nf_ffm = Path.GetTempFileName();
               File.Delete(nf_ffm);
               nf_ffm = nf_ffm.Substring(0, nf_ffm.Length - 3);
               nf_ffm += "xml";
               //
               using (FileStream fs = File.OpenWrite(nf_ffm)) {
                  //
                  // copio
                  re.CopyTo(fs);
               }
               //
               // registro file
               nf_met = nf_ffm;
            }
            //
            // restituisco esito positivo
            //
            return true;
         }
         catch (Exception e) {
            System.Diagnostics.Trace.WriteLine(e.Message);
         }
         //
         // errore
         //
         return false;
      }
      /// <summary>
      /// Funzione di animazione lineare
      /// </summary>
      /// <param name="tt">Tempo corrente</param>
      /// <param name="ps">Periodo durata 0-1</param>
      /// <param name="inv">Inverti</param>
      /// <returns>funzione</returns>
      internal static float AnimazioneLineare(TimeSpan tt, float ps, bool inv) {
         //
         if (Double.IsNaN(ps) || ps <= 0) return 0;
         //
         float ret = 0.0f;
         //
         if (inv) {
            //
            double dtt = tt.TotalSeconds;
            if (dtt < 0.0) return 0.0f;
            //
            double num = dtt / ps;
            // The distance to the nearest whole period, doubled, gives a triangle wave. For
            // example, with ps = 2 and t = 0.5: num = 0.25, which rounds to 0, so ret = 0.5 / 2 ×
            // 2 = 0.5. At t = 1 the value reaches 1, then falls again.
            double prs = Math.Round(num);
            double rto = prs * ps;
            if (rto > dtt) ret = Convert.ToSingle((rto - dtt) / ps) * 2.0f;
            else ret = Convert.ToSingle((dtt - rto) / ps) * 2.0f;
            //
         } else {
            //
            double rst = tt.TotalSeconds % ps;
            ret = Convert.ToSingle(rst / ps);
         }
         //
         return ret;
      }
      //
      #region ritaglio sfera
      /// <summary>
      /// Calcola la sfera circoscritta ad un insieme di punti
      /// </summary>
      /// <param name="points">insieme di punti</param>
      /// <param name="rac">true se raffinato</param>
      /// <returns>sfera circoscritta</returns>
      internal static BoundingSphere CalcolaSferaCircoscrittaBubble(IEnumerable<Vector3> points, bool rac) {
         //
         // centro
         //
         Vector3 center = Vector3.Zero;
         //
         // raggio
         //
         float radius = 0.0001f;
         //
         // calcolo il punto medio
         //
         int npt = 0;
         //
         foreach (Vector3 p in points) {
            //
            center += p;
            //
            npt++;
            //
            if (!rac) break;
         }
         //
         if (npt > 0) center = center / npt;
         //
         Vector3 cp, dr;
         float dr0, dr1, dr2;
         //
         for (int iterations = 0; iterations < 2; iterations++) {
            //
            // asintotico iterativo
            //
            foreach (Vector3 p in points) {
               //
               cp = p;
               dr = cp - center;
               dr0 = dr.Length();
               //
               if (dr0 > radius) {
                  //
                  dr1 = dr0 / radius;
                  dr2 = dr1 * dr1;
                  // This grows the radius to the average of r and d, scaled as written on the line
                  // itself. For example, r = 1 and d = 3 give 0.5 × (3 + 1/3) × 1 ≈ 1.67.
                  radius = 0.5f * (dr1 + 1 / dr1) * radius; // r' = 0.5((r/d) + (d/r))r
                  center = 0.5f * ((1.0f + 1 / dr2) * center + (1.0f - 1.0f / dr2) * cp);
               }
            }
         }
         //
         // sistema raggio
         //
         foreach (Vector3 p in points) {
            //
            cp = p;
            dr = cp - center;
            dr0 = dr.Length();
            //
            if (dr0 > radius) {
               //
               radius = (radius + dr0) / 2.0f;
               // The centre moves along dr by the growth needed, so the far point falls exactly on
               // the new surface.
               center = center + (dr0 - radius) / dr0 * dr;
            }
         }
         //
         // BoundingSphere
         //
         return new BoundingSphere(center, radius);
      }
      //
      #endregion
   }
}
