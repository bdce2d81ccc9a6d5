/*
 * Holds the lighting and fog settings that are copied into a BasicEffect, plus a bitmap font that
 * draws and measures text. XnaLuci keeps an ambient colour, three directional lights and fog
 * settings. Aggiorna advances each light's changing colours and direction over time. ApplicaLuci
 * and ApplicaNebbia then write the current values into the effect, reading the camera for lights
 * that follow a camera axis and for the fog range. XnaFontDaBitmap loads a texture and glyph
 * metrics from files made by XnaBase.CreaFileFontPredefinito, draws strings glyph by glyph through
 * a SpriteBatch, and deletes those files in DistruggiRisorse. CreaRisorse must have filled the
 * metrics before any drawing or measuring call reads them.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MideVan
{
// XnaLuci
public sealed class XnaLuci
{
	// Variabili
	private bool m_le;
	/// <summary>
	/// When true, ApplicaLuci turns on the effect's default lighting and ignores the ambient colour
	/// and all three lights.
	/// </summary>
	private bool m_udl;
	private Color m_al_c;
	/// <summary>
	/// Three entries in every instance. ApplicaLuci maps indices 0, 1 and 2 to DirectionalLight0, 1
	/// and 2, and the copy constructor clones exactly three.
	/// </summary>
	private LuceDirezionale[] m_dl;
	private bool m_fog;
	/// <summary>
	/// Fraction of the camera's near-to-far depth at which fog begins. The default 0.5 starts fog
	/// halfway.
	/// </summary>
	private float m_fcd;
	
	// Inizializzatori
	//	Costruttori
	internal XnaLuci()
	{
		m_le = true;
		m_udl = true;
		m_al_c = new Color(new Vector3(0.05333332f, 0.09882354f, 0.1819608f));
		m_dl = new LuceDirezionale[3];
		// Colours are written as byte components divided by 255, so each component lies in 0 to 1.
		m_dl[0] = new LuceDirezionale(true, new Color(new Vector3(255f / 255f, 245f / 255f, 206f / 255f)), new G3dVettore(-0.5265399813652039, -0.6275069117546082, 0.5735765099525452), new Color(new Vector3(255f / 255f, 245f / 255f, 206f / 255f)));
		// This light is built with a zero specular colour, so it adds no highlights.
		m_dl[1] = new LuceDirezionale(true, new Color(new Vector3(246f / 255f, 194f / 255f, 104f / 255f)), new G3dVettore(0.7198464274406433, 0.6040226817131042, -0.34202009439468384), new Color(Vector3.Zero));
		m_dl[2] = new LuceDirezionale(true, new Color(new Vector3(0.3231373f, 0.3607844f, 0.3937255f)), new G3dVettore(0.45451951026916504, 0.45451951026916504, 0.7660443782806396), new Color(new Vector3(0.3231373f, 0.3607844f, 0.3937255f)));
		m_fog = true;
		m_fcd = 0.50f;
	}
	/// <summary>
	/// Each light is rebuilt through its own copy constructor, so changing a light on the copy
	/// leaves the source's lights untouched.
	/// </summary>
	internal XnaLuci(XnaLuci e)
	{
		m_le = e.m_le;
		m_udl = e.m_udl;
		m_al_c = e.m_al_c;
		m_dl = new LuceDirezionale[3];
		m_dl[0] = new LuceDirezionale(e.m_dl[0]);
		m_dl[1] = new LuceDirezionale(e.m_dl[1]);
		m_dl[2] = new LuceDirezionale(e.m_dl[2]);
		m_fog = e.m_fog;
		m_fcd = e.m_fcd;
	}
	
	// Proprieta'
	public bool AttivaLuci
	{
		set { m_le = value; }
		get { return m_le; }
	}
	public bool UsaLuciPredefinite
	{
		set { m_udl = value; }
		get { return m_udl; }
	}
	public Color LuceAmbiente
	{
		set { m_al_c = value; }
		get { return m_al_c; }
	}
	public LuceDirezionale LuceDirezionale0
	{
		get { return m_dl[0]; }
	}
	public LuceDirezionale LuceDirezionale1
	{
		get { return m_dl[1]; }
	}
	public LuceDirezionale LuceDirezionale2
	{
		get { return m_dl[2]; }
	}
	public bool AttivaNebbia
	{
		set { m_fog = value; }
		get { return m_fog; }
	}
	public float DistanzaNebbia
	{
		set { m_fcd = value; }
		get { return m_fcd; }
	}
	
	// Metodi
	internal void Aggiorna(TimeSpan tt, TimeSpan dt, XnaBase.OpzDisegno opzd)
	{
		// Call this before ApplicaLuci in a frame so the colours and direction it writes match
		// time tt.
		for (int a = 0; a < m_dl.Length; a++)
		{
			m_dl[a].Aggiorna(tt, dt, opzd);
		}
	}
	internal void ApplicaLuci(XnaCamera cam, BasicEffect eff)
	{
		if (m_le)
		{
			eff.PreferPerPixelLighting = false;
			eff.LightingEnabled = true;
			if (m_udl)
			{
				// In this branch the custom ambient colour and the three lights are not written to
				// the effect at all.
				eff.EnableDefaultLighting();
			}
			else
			{
				eff.AmbientLightColor = m_al_c.ToVector3();
				
				eff.DirectionalLight0.Enabled = m_dl[0].Attiva;
				Vector3 d0 = m_dl[0].DiffusaDirezioneAttuale;
				// A light that follows the camera takes its direction from that camera axis,
				// replacing its changing direction.
				if (m_dl[0].SeguiCamera != XnaBase.AsseCamera.Nessuno)
				{
					d0 = cam.Asse(m_dl[0].SeguiCamera);
				}
				// Normalized before assignment, so the effect receives a unit-length direction.
				d0.Normalize();
				eff.DirectionalLight0.Direction = d0;
				eff.DirectionalLight0.DiffuseColor = m_dl[0].DiffusaAttuale;
				eff.DirectionalLight0.SpecularColor = m_dl[0].SpeculareAttuale;
				
				eff.DirectionalLight1.Enabled = m_dl[1].Attiva;
				Vector3 d1 = m_dl[1].DiffusaDirezioneAttuale;
				if (m_dl[1].SeguiCamera != XnaBase.AsseCamera.Nessuno)
				{
					d1 = cam.Asse(m_dl[1].SeguiCamera);
				}
				d1.Normalize();
				eff.DirectionalLight1.Direction = d1;
				eff.DirectionalLight1.DiffuseColor = m_dl[1].DiffusaAttuale;
				eff.DirectionalLight1.SpecularColor = m_dl[1].SpeculareAttuale;
				
				eff.DirectionalLight2.Enabled = m_dl[2].Attiva;
				Vector3 d2 = m_dl[2].DiffusaDirezioneAttuale;
				if (m_dl[2].SeguiCamera != XnaBase.AsseCamera.Nessuno)
				{
					d2 = cam.Asse(m_dl[2].SeguiCamera);
				}
				d2.Normalize();
				eff.DirectionalLight2.Direction = d2;
				eff.DirectionalLight2.DiffuseColor = m_dl[2].DiffusaAttuale;
				eff.DirectionalLight2.SpecularColor = m_dl[2].SpeculareAttuale;
			}
		}
		else
		{
			eff.LightingEnabled = false;
		}
	}
	internal void ApplicaNebbia(XnaCamera cam, Color bgc, BasicEffect eff)
	{
		// Fog is applied only when the far plane lies beyond the near plane; otherwise the fog
		// range would be empty or reversed.
		if (m_fog && cam.ZLontano > cam.ZVicino)
		{
			eff.FogEnabled = true;
			// Fog blends toward the background colour, so distant geometry fades into the
			// backdrop.
			eff.FogColor = bgc.ToVector3();
			// For example, near 1, far 101 and m_fcd 0.5 give a fog start of 1 + 0.5 × 100 = 51
			// and a fog end of 101.
			eff.FogStart = cam.ZVicino + m_fcd * (cam.ZLontano - cam.ZVicino);
			eff.FogEnd = cam.ZLontano;
		}
		else
		{
			eff.FogEnabled = false;
		}
	}
	
	// LuceDirezionale
	public sealed class LuceDirezionale
	{
		// Variabili
		private bool m_en;
		private XnaBase.ColoreCangiante m_dl_c;
		private XnaBase.VersoreCangiante m_dl_d;
		private XnaBase.ColoreCangiante m_sl_c;
		private XnaBase.AsseCamera m_sac;
		
		// Inizializzatori
		//	Costruttori
		internal LuceDirezionale() : this(false, Color.Transparent, G3dVettore.Zero, Color.Transparent)
		{
		}
		internal LuceDirezionale(bool en, Color dl_c, G3dVettore dl_d, Color sl_c)
		{
			m_en = en;
			m_dl_c = new XnaBase.ColoreCangiante(dl_c);
			m_dl_d = new XnaBase.VersoreCangiante(dl_d);
			m_sl_c = new XnaBase.ColoreCangiante(sl_c);
			// New lights do not follow the camera until SeguiCamera is set.
			m_sac = XnaBase.AsseCamera.Nessuno;
		}
		internal LuceDirezionale(LuceDirezionale e)
		{
			m_en = e.m_en;
			m_dl_c = new XnaBase.ColoreCangiante(e.m_dl_c);
			m_dl_d = new XnaBase.VersoreCangiante(e.m_dl_d);
			m_sl_c = new XnaBase.ColoreCangiante(e.m_sl_c);
			m_sac = e.m_sac;
		}
		
		// Proprieta'
		public bool Attiva
		{
			set { m_en = value; }
			get { return m_en; }
		}
		public XnaBase.ColoreCangiante Diffusa
		{
			set { m_dl_c = value; }
			get { return m_dl_c; }
		}
		public XnaBase.VersoreCangiante DiffusaDirezione
		{
			set { m_dl_d = value; }
			get { return m_dl_d; }
		}
		public XnaBase.ColoreCangiante Speculare
		{
			set { m_sl_c = value; }
			get { return m_sl_c; }
		}
		public XnaBase.AsseCamera SeguiCamera
		{
			set { m_sac = value; }
			get { return m_sac; }
		}
		internal Vector3 DiffusaAttuale
		{
			get { return m_dl_c.ColoreAttuale.ToVector3(); }
		}
		internal Vector3 DiffusaDirezioneAttuale
		{
			// The current direction passes through XnaBase.RHVettore before the effect uses it.
			get { return XnaBase.RHVettore(m_dl_d.VersoreAttuale); }
		}
		internal Vector3 SpeculareAttuale
		{
			get { return m_sl_c.ColoreAttuale.ToVector3(); }
		}
		
		// Metodi
		internal void Aggiorna(TimeSpan tt, TimeSpan dt, XnaBase.OpzDisegno opzd)
		{
			m_dl_c.Aggiorna(tt, dt, opzd);
			m_dl_d.Aggiorna(tt, dt, opzd);
			m_sl_c.Aggiorna(tt, dt, opzd);
		}
	}
}

// XnaFontDaBitmap
public sealed class XnaFontDaBitmap
{
	// Variabili
	private Texture2D m_tex;
	/// <summary>
	/// Provides each character's source rectangle in m_tex and AltezzaMax, which serves as the line
	/// height.
	/// </summary>
	private XnaFontInfoMetrica m_ci;
	/// <summary>
	/// The generated file paths are kept so that DistruggiRisorse can delete the files later.
	/// </summary>
	private String m_nf_tex;
	private String m_nf_met;
	
	// Inizializzatori
	internal XnaFontDaBitmap()
	{
		m_tex = null;
		m_ci = null;
		m_nf_tex = String.Empty;
		m_nf_met = String.Empty;
	}
	
	// Internals
	internal Texture2D Texture
	{
		set { m_tex = value; }
		get { return m_tex; }
	}
	internal XnaFontInfoMetrica InfoMetrica
	{
		set { m_ci = value; }
		get { return m_ci; }
	}
	
	// Risorse
	internal Boolean CreaRisorse(GraphicsDevice dev, String nf)
	{
		// On failure both paths are cleared, so DistruggiRisorse deletes nothing, and the texture
		// and metrics keep their previous values.
		if (!XnaBase.CreaFileFontPredefinito(nf, out m_nf_tex, out m_nf_met))
		{
			m_nf_tex = String.Empty;
			m_nf_met = String.Empty;
			return false;
		}
		using (System.IO.FileStream fin = System.IO.File.OpenRead(m_nf_tex))
		{
			m_tex = Texture2D.FromStream(dev, fin);
		}
		m_ci = new XnaFontInfoMetrica();
		// The result reflects only the metrics read. The texture is already loaded even when this
		// returns false.
		return m_ci.Leggi(m_nf_met);
	}
	internal void DistruggiRisorse()
	{
		// A texture that is already disposed is skipped rather than disposed again.
		if (m_tex != null && !m_tex.IsDisposed)
		{
			m_tex.Dispose();
		}
		m_tex = null;
		if (m_ci != null)
		{
			m_ci.Svuota();
		}
		m_ci = null;
		// Both paths are emptied after deletion, so a second call finds nothing to remove.
		if (!String.IsNullOrEmpty(m_nf_met) && System.IO.File.Exists(m_nf_met))
		{
			System.IO.File.Delete(m_nf_met);
		}
		m_nf_met = String.Empty;
		if (!String.IsNullOrEmpty(m_nf_tex) && System.IO.File.Exists(m_nf_tex))
		{
			System.IO.File.Delete(m_nf_tex);
		}
		m_nf_tex = String.Empty;
	}
	
	// Testo
	public void DisegnaTesto(SpriteBatch sb, String str, Vector2 pos, Color col)
	{
		// The start is rounded to whole pixels, and x0 is kept as the column that each new line
		// returns to.
		float x0 = Convert.ToSingle(Math.Round(pos.X, 0));
		float y0 = Convert.ToSingle(Math.Round(pos.Y, 0));
		pos.X = x0;
		pos.Y = y0;
		String nl = Environment.NewLine;
		int i = 0;
		while (i < str.Length)
		{
			int n;
			// The newline sequence is matched one character at a time. With "\r\n", the string
			// "\rX" consumes the '\r' and then draws 'X', so a lone '\r' is dropped. A newline at
			// the very end stops drawing.
			for (n = 0; n < nl.Length; n++)
			{
				if (str[i] != nl[n])
				{
					break;
				}
				++i;
				if (i >= str.Length)
				{
					return;
				}
			}
			// Only a full newline sequence moves to a new line; x returns to the rounded start, y
			// drops by the tallest glyph height and the next character is read as a new one, so a
			// second newline adds a blank line.
			if (n == nl.Length)
			{
				pos.X = x0;
				pos.Y += m_ci.AltezzaMax;
				continue;
			}
			// Any other control character is skipped and does not move the pen.
			if (Char.IsControl(str[i]))
			{
				++i;
				continue;
			}
			Rectangle cc = m_ci[str[i]];
			// Characters with an empty rectangle are neither drawn nor given any advance.
			if (cc.Width > 0 && cc.Height > 0)
			{
				sb.Draw(m_tex, pos, cc, col);
				pos.X += cc.Width;
			}
			++i;
		}
	}
	public void DisegnaTesto(SpriteBatch sb, String str, Vector2 pos, Color col, float scala, float ld)
	{
		float x0 = Convert.ToSingle(Math.Round(pos.X, 0));
		float y0 = Convert.ToSingle(Math.Round(pos.Y, 0));
		pos.X = x0;
		pos.Y = y0;
		String nl = Environment.NewLine;
		int i = 0;
		while (i < str.Length)
		{
			int n;
			for (n = 0; n < nl.Length; n++)
			{
				if (str[i] != nl[n])
				{
					break;
				}
				++i;
				if (i >= str.Length)
				{
					return;
				}
			}
			if (n == nl.Length)
			{
				pos.X = x0;
				// The scaled line step is rounded to whole pixels. For example, AltezzaMax 13 at
				// scale 1.5 gives 19.5, which rounds to 20.
				pos.Y += Convert.ToSingle(Math.Round(m_ci.AltezzaMax * scala, 0));
				continue;
			}
			if (Char.IsControl(str[i]))
			{
				++i;
				continue;
			}
			Rectangle cc = m_ci[str[i]];
			if (cc.Width > 0 && cc.Height > 0)
			{
				// Drawn scaled from the glyph's top-left corner with no rotation, at layer depth
				// ld.
				sb.Draw(m_tex, pos, cc, col, 0f, Vector2.Zero, scala, SpriteEffects.None, ld);
				pos.X += Convert.ToSingle(Math.Round(cc.Width * scala, 0));
			}
			++i;
		}
	}
	public Vector2 MisuraTesto(String str)
	{
		int cx = 0;
		// The height starts at one line even for an empty string, and the width is that of the
		// widest line.
		Vector2 dim = new Vector2(0.0f, m_ci.AltezzaMax);
		String nl = Environment.NewLine;
		int i = 0;
		while (i < str.Length)
		{
			int n;
			for (n = 0; n < nl.Length; n++)
			{
				if (str[i] != nl[n])
				{
					break;
				}
				++i;
				if (i >= str.Length)
				{
					// A trailing newline adds no height. Only a newline followed by more text adds
					// a line.
					return dim;
				}
			}
			if (n == nl.Length)
			{
				cx = 0;
				dim.Y += m_ci.AltezzaMax;
				continue;
			}
			if (Char.IsControl(str[i]))
			{
				++i;
				continue;
			}
			Rectangle cc = m_ci[str[i]];
			// Glyph widths of 7 and 8 for "ab" give cx = 15 and a width of 15. A later shorter
			// line leaves dim.X unchanged.
			dim.X = Math.Max(dim.X, cx + cc.Width);
			cx += cc.Width;
			++i;
		}
		return dim;
	}
}
}
