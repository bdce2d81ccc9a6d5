/*
 * Keeps a camera frame for XNA rendering: a position plus look, up and right axes, a projection
 * type, a field of view and near and far clip distances. Internal methods move and turn that
 * frame. Preset views and explicit vectors set the axes. Translations and rotations move the
 * position or spin the axes, optionally orbiting a pivot. Fitting methods back the camera off
 * along the look axis to frame a sphere, and Aggiorna can replace the position from an animation
 * delegate. MatriceVista re-orthonormalizes the axes before building the view matrix, and
 * MatriceProiezione builds the projection for a viewport.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MideVan {
	public sealed class XnaCamera {
		#region Variabili di esemplare
		private Vector3 m_pos;
		/// <summary>
		/// Optional position animation; when set, Aggiorna calls it with total and elapsed seconds
		/// and overwrites m_pos with the returned point.
		/// </summary>
		private Func<double,double,G3dPunto> m_pos_at;
		/// <summary>
		/// Look direction: MatriceVista aims the view at m_pos + m_aob, and the fitting methods
		/// step back along it.
		/// </summary>
		private Vector3 m_aob;
		/// <summary>
		/// Up direction passed to CreateLookAt; rebuilt from look and right each time MatriceVista
		/// runs.
		/// </summary>
		private Vector3 m_asu;
		/// <summary>
		/// Right direction; the preset views derive it as Cross(up, look), e.g. up (0,-1,0) and
		/// look (0,0,-1) give (1,0,0).
		/// </summary>
		private Vector3 m_adx;
		private XnaBase.TipoProiezione m_tp;
		/// <summary>
		/// Vertical field of view in radians for the perspective projection; only the constructor
		/// sets it in this class.
		/// </summary>
		private float m_fov;
		/// <summary>
		/// Near and far clip distances; ImpostaZ recomputes both from a bounding sphere.
		/// </summary>
		private float m_zvic;
		private float m_zlon;
		#endregion Variabili di esemplare

		#region Costruttori
		/// <summary>
		/// Defaults: ten units along +Z looking down -Z with -Y up, as in the standard views, 45
		/// degree perspective, clip planes from 1 to 10000.
		/// </summary>
		internal XnaCamera() {
			m_pos = Vector3.Zero;
			m_pos.Z += 10;
			m_pos_at = null;
			m_aob = Vector3.Forward;
			m_asu = -Vector3.UnitY;
			m_adx = Vector3.Right;
			m_tp = XnaBase.TipoProiezione.Prospettica;
			m_fov = MathHelper.PiOver4;
			m_zvic = 1.0f;
			m_zlon = 10000.0f;
		}
		#endregion Costruttori

		#region Proprietà
		public Vector3 Posizione {
			get { return m_pos; }
			internal set { m_pos = value; }
		}
		public Func<double,double,G3dPunto> AnimazionePosizione {
			get { return m_pos_at; }
			internal set { m_pos_at = value; }
		}
		public Vector3 AsseSguardo {
			get { return m_aob; }
			internal set { m_aob = value; }
		}
		public Vector3 AsseAlto {
			get { return m_asu; }
			internal set { m_asu = value; }
		}
		public Vector3 AsseDestra {
			get { return m_adx; }
			internal set { m_adx = value; }
		}
		public XnaBase.TipoProiezione TipoProiezione {
			get { return m_tp; }
			internal set { m_tp = value; }
		}
		public float ZVicino {
			get { return m_zvic; }
			internal set { m_zvic = value; }
		}
		public float ZLontano {
			get { return m_zlon; }
			internal set { m_zlon = value; }
		}
		#endregion Proprietà

		#region Metodi Pubblici
		/// <summary>
		/// Returns the requested axis as stored, without normalizing; an unrecognized enum value
		/// yields Vector3.Zero.
		/// </summary>
		public Vector3 Asse(XnaBase.AsseCamera ac) {
			switch (ac) {
			case XnaBase.AsseCamera.Sguardo:
				return m_aob;
			case XnaBase.AsseCamera.Alto:
				return m_asu;
			case XnaBase.AsseCamera.Destra:
				return m_adx;
			default:
				return Vector3.Zero;
			}
		}
		#endregion Metodi Pubblici

		#region Metodi di esemplare non pubblici
		/// <summary>
		/// Sets only the axes for a preset view and leaves the position unchanged; an unrecognized
		/// value leaves the axes as they were. Look vectors with more than one nonzero component
		/// are normalized, and in every case right is Cross(up, look).
		/// </summary>
		internal void VistaStandard(XnaBase.VistaStandard vs) {
			switch (vs) {
			case XnaBase.VistaStandard.DaNord:
				m_aob = new Vector3(0, 0, -1);
				m_asu = new Vector3(0, -1, 0);
				m_adx = Vector3.Cross(m_asu, m_aob);
				break;
			case XnaBase.VistaStandard.DaSud:
				m_aob = new Vector3(0, 0, 1);
				m_asu = new Vector3(0, -1, 0);
				m_adx = Vector3.Cross(m_asu, m_aob);
				break;
			case XnaBase.VistaStandard.DaOvest:
				m_aob = new Vector3(1, 0, 0);
				m_asu = new Vector3(0, -1, 0);
				m_adx = Vector3.Cross(m_asu, m_aob);
				break;
			case XnaBase.VistaStandard.DaEst:
				m_aob = new Vector3(-1, 0, 0);
				m_asu = new Vector3(0, -1, 0);
				m_adx = Vector3.Cross(m_asu, m_aob);
				break;
			case XnaBase.VistaStandard.DaNordOvest:
				m_aob = new Vector3(1, 0, -1);
				m_aob.Normalize();
				m_asu = new Vector3(0, -1, 0);
				m_adx = Vector3.Cross(m_asu, m_aob);
				m_adx.Normalize();
				break;
			case XnaBase.VistaStandard.DaNordEst:
				m_aob = new Vector3(-1, 0, -1);
				m_aob.Normalize();
				m_asu = new Vector3(0, -1, 0);
				m_adx = Vector3.Cross(m_asu, m_aob);
				m_adx.Normalize();
				break;
			case XnaBase.VistaStandard.DaSudOvest:
				m_aob = new Vector3(1, 0, 1);
				m_aob.Normalize();
				m_asu = new Vector3(0, -1, 0);
				m_adx = Vector3.Cross(m_asu, m_aob);
				m_adx.Normalize();
				break;
			case XnaBase.VistaStandard.DaSudEst:
				m_aob = new Vector3(-1, 0, 1);
				m_aob.Normalize();
				m_asu = new Vector3(0, -1, 0);
				m_adx = Vector3.Cross(m_asu, m_aob);
				m_adx.Normalize();
				break;
			// Views from above or below tilt look and up together; in edge views such as this one
			// the two stay perpendicular, e.g. (0,1,-1)·(0,-1,-1) = 0.
			case XnaBase.VistaStandard.DaNordSopra:
				m_aob = new Vector3(0, 1, -1);
				m_aob.Normalize();
				m_asu = new Vector3(0, -1, -1);
				m_asu.Normalize();
				m_adx = Vector3.Cross(m_asu, m_aob);
				m_adx.Normalize();
				break;
			case XnaBase.VistaStandard.DaSudSopra:
				m_aob = new Vector3(0, 1, 1);
				m_aob.Normalize();
				m_asu = new Vector3(0, -1, 1);
				m_asu.Normalize();
				m_adx = Vector3.Cross(m_asu, m_aob);
				m_adx.Normalize();
				break;
			case XnaBase.VistaStandard.DaOvestSopra:
				m_aob = new Vector3(1, 1, 0);
				m_aob.Normalize();
				m_asu = new Vector3(1, -1, 0);
				m_asu.Normalize();
				m_adx = Vector3.Cross(m_asu, m_aob);
				m_adx.Normalize();
				break;
			case XnaBase.VistaStandard.DaEstSopra:
				m_aob = new Vector3(-1, 1, 0);
				m_aob.Normalize();
				m_asu = new Vector3(-1, -1, 0);
				m_asu.Normalize();
				m_adx = Vector3.Cross(m_asu, m_aob);
				m_adx.Normalize();
				break;
			// In the eight corner views, here and in the Sotto cases below, up is not
			// perpendicular to look: (1,1,-1)·(1,-1,-1) = 1. Right is still normalized here, and
			// MatriceVista later rebuilds an orthogonal up.
			case XnaBase.VistaStandard.DaNordOvestSopra:
				m_aob = new Vector3(1, 1, -1);
				m_aob.Normalize();
				m_asu = new Vector3(1, -1, -1);
				m_asu.Normalize();
				m_adx = Vector3.Cross(m_asu, m_aob);
				m_adx.Normalize();
				break;
			case XnaBase.VistaStandard.DaNordEstSopra:
				m_aob = new Vector3(-1, 1, -1);
				m_aob.Normalize();
				m_asu = new Vector3(-1, -1, -1);
				m_asu.Normalize();
				m_adx = Vector3.Cross(m_asu, m_aob);
				m_adx.Normalize();
				break;
			case XnaBase.VistaStandard.DaSudOvestSopra:
				m_aob = new Vector3(1, 1, 1);
				m_aob.Normalize();
				m_asu = new Vector3(1, -1, 1);
				m_asu.Normalize();
				m_adx = Vector3.Cross(m_asu, m_aob);
				m_adx.Normalize();
				break;
			case XnaBase.VistaStandard.DaSudEstSopra:
				m_aob = new Vector3(-1, 1, 1);
				m_aob.Normalize();
				m_asu = new Vector3(-1, -1, 1);
				m_asu.Normalize();
				m_adx = Vector3.Cross(m_asu, m_aob);
				m_adx.Normalize();
				break;
			case XnaBase.VistaStandard.DaNordSotto:
				m_aob = new Vector3(0, -1, -1);
				m_aob.Normalize();
				m_asu = new Vector3(0, -1, 1);
				m_asu.Normalize();
				m_adx = Vector3.Cross(m_asu, m_aob);
				m_adx.Normalize();
				break;
			case XnaBase.VistaStandard.DaSudSotto:
				m_aob = new Vector3(0, -1, 1);
				m_aob.Normalize();
				m_asu = new Vector3(0, -1, -1);
				m_asu.Normalize();
				m_adx = Vector3.Cross(m_asu, m_aob);
				m_adx.Normalize();
				break;
			case XnaBase.VistaStandard.DaOvestSotto:
				m_aob = new Vector3(1, -1, 0);
				m_aob.Normalize();
				m_asu = new Vector3(-1, -1, 0);
				m_asu.Normalize();
				m_adx = Vector3.Cross(m_asu, m_aob);
				m_adx.Normalize();
				break;
			case XnaBase.VistaStandard.DaEstSotto:
				m_aob = new Vector3(-1, -1, 0);
				m_aob.Normalize();
				m_asu = new Vector3(1, -1, 0);
				m_asu.Normalize();
				m_adx = Vector3.Cross(m_asu, m_aob);
				m_adx.Normalize();
				break;
			case XnaBase.VistaStandard.DaNordOvestSotto:
				m_aob = new Vector3(1, -1, -1);
				m_aob.Normalize();
				m_asu = new Vector3(-1, -1, 1);
				m_asu.Normalize();
				m_adx = Vector3.Cross(m_asu, m_aob);
				m_adx.Normalize();
				break;
			case XnaBase.VistaStandard.DaNordEstSotto:
				m_aob = new Vector3(-1, -1, -1);
				m_aob.Normalize();
				m_asu = new Vector3(1, -1, 1);
				m_asu.Normalize();
				m_adx = Vector3.Cross(m_asu, m_aob);
				m_adx.Normalize();
				break;
			case XnaBase.VistaStandard.DaSudOvestSotto:
				m_aob = new Vector3(1, -1, 1);
				m_aob.Normalize();
				m_asu = new Vector3(-1, -1, -1);
				m_asu.Normalize();
				m_adx = Vector3.Cross(m_asu, m_aob);
				m_adx.Normalize();
				break;
			case XnaBase.VistaStandard.DaSudEstSotto:
				m_aob = new Vector3(-1, -1, 1);
				m_aob.Normalize();
				m_asu = new Vector3(1, -1, -1);
				m_asu.Normalize();
				m_adx = Vector3.Cross(m_asu, m_aob);
				m_adx.Normalize();
				break;
			}
		}
		/// <summary>
		/// Converts look and up through XnaBase.RHVettore and normalizes them. Only right is
		/// derived here, so up may stay non-perpendicular to look until MatriceVista straightens
		/// it.
		/// </summary>
		internal void VistaVettore(G3dVettore aob,G3dVettore asu) {
			m_aob = XnaBase.RHVettore(aob);
			m_aob.Normalize();
			m_asu = XnaBase.RHVettore(asu);
			m_asu.Normalize();
			m_adx = Vector3.Cross(m_asu, m_aob);
			m_adx.Normalize();
		}
		/// <summary>
		/// Also sets the position, converted with XnaBase.RHPunto, then leaves the axes to the
		/// two-vector overload.
		/// </summary>
		internal void VistaVettore(G3dPunto pos,G3dVettore aob,G3dVettore asu) {
			m_pos = XnaBase.RHPunto(pos);
			VistaVettore(aob, asu);
		}
		/// <summary>
		/// The three Trasla methods move the position by s along one axis; the step in world units
		/// equals s only while that axis has unit length.
		/// </summary>
		internal void TraslaSguardo(float s) {
			m_pos += m_aob * s;
		}
		internal void TraslaDestra(float s) {
			m_pos += m_adx * s;
		}
		internal void TraslaAlto(float s) {
			m_pos += m_asu * s;
		}
		/// <summary>
		/// Unrecognized axis values leave the position unchanged.
		/// </summary>
		internal void Trasla(XnaBase.AsseCamera ac, float s) {
			switch (ac) {
			case XnaBase.AsseCamera.Sguardo:
				TraslaSguardo(s);
				break;
			case XnaBase.AsseCamera.Alto:
				TraslaAlto(s);
				break;
			case XnaBase.AsseCamera.Destra:
				TraslaDestra(s);
				break;
			}
		}
		/// <summary>
		/// Places the camera so a sphere with center c and radius r fits the perspective cone,
		/// which the sphere touches at distance r / sin(fov/2). With the default fov of π/4 and r =
		/// 10, sin(π/8) ≈ 0.383 gives about 26.1 back along look. The projection type is not
		/// consulted.
		/// </summary>
		internal void TraslaOttimizza(Vector3 c, float r) {
			m_pos = c;
			float delta = r / Convert.ToSingle(Math.Sin(m_fov / 2));
			m_pos -= m_aob * delta;
		}
		/// <summary>
		/// Viewport-aware fit: projects the bottom-left and top-right viewport corners through
		/// XnaBase.PuntoProiezioneDaSchermo with the current projection to get the visible spans,
		/// then backs away from c along look by delta.
		/// </summary>
		internal void TraslaOttimizza(Viewport vp, Vector3 c, float r) {
			float sx,ix,sy,iy;
			Matrix mp = MatriceProiezione(vp);
			XnaBase.PuntoProiezioneDaSchermo(ref mp, vp, vp.X, vp.Y + vp.Height, out ix, out iy);
			XnaBase.PuntoProiezioneDaSchermo(ref mp, vp, vp.X + vp.Width, vp.Y, out sx, out sy);
			float delta = 1;
			switch (m_tp) {
			case XnaBase.TipoProiezione.Ortogonale: {
				// Orthographic size does not depend on distance, so the camera only needs to sit
				// at the larger of r and the near distance.
				delta = MathHelper.Max(r, m_zvic);
				break;
			}
			case XnaBase.TipoProiezione.Prospettica: {
				// The smaller of the two spans limits the fit: spans 2 and 1.5 with r = 3 give
				// delta = 6 / 1.5 = 4. Any other projection type keeps delta = 1.
				float dh = sy - iy;
					float dw = sx - ix;
					delta = 2 * r / MathHelper.Min(dw, dh);
					break;
				}
			}
			m_pos = c - delta * m_aob;
		}
		/// <summary>
		/// Pans for a pointer move of dx, dy pixels. Both screen points go through the projection
		/// helper, and their difference is scaled by k, so the same pointer move pans further when
		/// the camera is farther from c. The horizontal part moves along right and the vertical
		/// part against up.
		/// </summary>
		internal void TraslaViewport(Viewport vp,int dx,int dy,Vector3 c) {
			float x0,x1,y0,y1;
			Matrix mp = MatriceProiezione(vp);
			XnaBase.PuntoProiezioneDaSchermo(ref mp, vp, 0, 0, out x0, out y0);
			XnaBase.PuntoProiezioneDaSchermo(ref mp, vp, dx, dy, out x1, out y1);
			float s = x1 - x0;
			float a = y1 - y0;
			// k is the Euclidean distance between the camera position and c.
			float k = Convert.ToSingle(Math.Sqrt((m_pos.X - c.X) * (m_pos.X - c.X) + (m_pos.Y - c.Y) * (m_pos.Y - c.Y) + (m_pos.Z - c.Z) * (m_pos.Z - c.Z)));
			m_pos += s * k * m_adx;
			m_pos -= a * k * m_asu;
		}
		/// <summary>
		/// Rolls around the look axis, which stays unchanged. RuotaDestra and RuotaAlto below pitch
		/// and yaw in the same way, each keeping its own axis fixed. Angles are radians, as
		/// Matrix.CreateFromAxisAngle expects.
		/// </summary>
		internal void RuotaSguardo(float a) {
			Matrix mat = Matrix.CreateFromAxisAngle(m_aob, a);
			m_adx = Vector3.Transform(m_adx, mat);
			m_asu = Vector3.Transform(m_asu, mat);
		}
		internal void RuotaDestra(float a) {
			Matrix mat = Matrix.CreateFromAxisAngle(m_adx, a);
			m_asu = Vector3.Transform(m_asu, mat);
			m_aob = Vector3.Transform(m_aob, mat);
		}
		internal void RuotaAlto(float a) {
			Matrix mat = Matrix.CreateFromAxisAngle(m_asu, a);
			m_adx = Vector3.Transform(m_adx, mat);
			m_aob = Vector3.Transform(m_aob, mat);
		}
		/// <summary>
		/// Unrecognized axis values leave the axes unchanged.
		/// </summary>
		internal void Ruota(XnaBase.AsseCamera ac, float a) {
			switch (ac) {
			case XnaBase.AsseCamera.Sguardo:
				RuotaSguardo(a);
				break;
			case XnaBase.AsseCamera.Alto:
				RuotaAlto(a);
				break;
			case XnaBase.AsseCamera.Destra:
				RuotaDestra(a);
				break;
			}
		}
		/// <summary>
		/// Orbit variant: the offset from pivot p is rotated with the same matrix as the axes, so
		/// the camera swings around p and keeps the same orientation relative to it.
		/// </summary>
		internal void RuotaDestra(Vector3 p,float a) {
			Vector3 pb = m_pos - p;
			Matrix mat = Matrix.CreateFromAxisAngle(m_adx, a);
			m_asu = Vector3.Transform(m_asu, mat);
			m_aob = Vector3.Transform(m_aob, mat);
			pb = Vector3.Transform(pb, mat);
			m_pos = p + pb;
		}
		internal void RuotaAlto(Vector3 p,float a) {
			Vector3 pb = m_pos - p;
			Matrix mat = Matrix.CreateFromAxisAngle(m_asu, a);
			m_adx = Vector3.Transform(m_adx, mat);
			m_aob = Vector3.Transform(m_aob, mat);
			pb = Vector3.Transform(pb, mat);
			m_pos = p + pb;
		}
		/// <summary>
		/// Tilts around a horizontal axis through p. Right is first flattened by zeroing its Y, the
		/// vertical of the preset views. If right was nearly vertical (squared length under 0.001),
		/// a horizontal axis perpendicular to look is used instead. Up is rebuilt from look and
		/// right before the rotation.
		/// </summary>
		internal void RuotaXY(Vector3 p,float a) {
			Vector3 pb = m_pos - p;
			m_adx.Y = 0;
			if (m_adx.LengthSquared() < 0.001f) {
				m_adx = Vector3.Cross(Vector3.UnitY, m_aob);
			}
			m_adx.Normalize();
			m_asu = Vector3.Cross(m_aob, m_adx);
			Matrix mat = Matrix.CreateFromAxisAngle(m_adx, a);
			m_asu = Vector3.Transform(m_asu, mat);
			m_aob = Vector3.Transform(m_aob, mat);
			pb = Vector3.Transform(pb, mat);
			m_pos = p + pb;
		}
		/// <summary>
		/// Turns around the world vertical -Y through pivot p, then levels right and rebuilds up,
		/// so any roll is removed after each turn.
		/// </summary>
		internal void RuotaZ(Vector3 p,float a) {
			Vector3 pb = m_pos - p;
			Matrix mat = Matrix.CreateFromAxisAngle(-Vector3.UnitY, a);
			m_adx = Vector3.Transform(m_adx, mat);
			m_aob = Vector3.Transform(m_aob, mat);
			m_adx.Y = 0;
			if (m_adx.LengthSquared() < 0.001f) {
				m_adx = Vector3.Cross(Vector3.UnitY, m_aob);
			}
			m_adx.Normalize();
			m_asu = Vector3.Cross(m_aob, m_adx);
			pb = Vector3.Transform(pb, mat);
			m_pos = p + pb;
		}
		/// <summary>
		/// Fits the clip planes to a sphere with center c and radius r; a radius not above
		/// float.Epsilon leaves both planes unchanged. Near is reset to 1. Far reaches the far side
		/// of the sphere, or falls back to ten times near when that side would not lie beyond near.
		/// </summary>
		internal void ImpostaZ(Vector3 c,float r) {
			if (r > float.Epsilon) {
				m_zvic = 1.0f;
				Vector3 vc = c - m_pos;
				// Center ahead: far = distance + r, e.g. 50 + 20 = 70. Center behind: any point of
				// the sphere in front of the camera is nearer to it than to the center, so r
				// bounds the depth.
				if (Vector3.Dot(m_aob, vc) >= 0) {
					float dist = vc.Length();
					if (dist + r > m_zvic) {
						m_zlon = dist + r;
					} else {
						m_zlon = 10.0f * m_zvic;
					}
				} else {
					if (r > m_zvic) {
						m_zlon = r;
					} else {
						m_zlon = 10.0f * m_zvic;
					}
				}
			}
		}
		/// <summary>
		/// Only the animation delegate moves the camera here: its point replaces the position after
		/// conversion by XnaBase.RHPunto. Without a delegate nothing changes.
		/// </summary>
		internal void Aggiorna(TimeSpan tt,TimeSpan dt,XnaBase.OpzDisegno opzd) {
			if (!ReferenceEquals(m_pos_at, null)) {
				G3dPunto p = m_pos_at(tt.TotalSeconds, dt.TotalSeconds);
				m_pos = XnaBase.RHPunto(p);
			}
		}
		/// <summary>
		/// Mutates the camera. Look is normalized, up is rebuilt as Cross(look, right) and right as
		/// Cross(up, look), giving an orthonormal frame that keeps the look direction and the side
		/// right lies on. This removes drift from repeated rotations and the tilted up of the
		/// corner views.
		/// </summary>
		internal Matrix MatriceVista() {
			m_aob.Normalize();
			m_asu = Vector3.Cross(m_aob, m_adx);
			m_asu.Normalize();
			m_adx = Vector3.Cross(m_asu, m_aob);
			m_adx.Normalize();
			return Matrix.CreateLookAt(m_pos, m_pos + m_aob, m_asu);
		}
		/// <summary>
		/// The orthographic volume has the viewport size in world units, so one unit spans one
		/// pixel. Perspective uses the vertical field of view and the viewport aspect ratio. Other
		/// projection values get the identity matrix.
		/// </summary>
		internal Matrix MatriceProiezione(Viewport vp) {
			switch (m_tp) {
			case XnaBase.TipoProiezione.Ortogonale:
				return Matrix.CreateOrthographic(vp.Width, vp.Height, m_zvic, m_zlon);
			case XnaBase.TipoProiezione.Prospettica:
				return Matrix.CreatePerspectiveFieldOfView(m_fov, vp.AspectRatio, m_zvic, m_zlon);
			default:
				return Matrix.Identity;
			}
		}
		#endregion Metodi di esemplare non pubblici
	}
}
