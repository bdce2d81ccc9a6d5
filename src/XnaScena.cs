/*
 * Holds a scene's shared resources, lights and element set, and keeps element lifetime in step
 * with GPU resources. Adding an element initializes it and builds its resources before it joins
 * the set, and each removal path destroys the element's resources before it leaves. Scene-wide
 * calls handle resources before elements when creating, since elements receive m_ris, and elements
 * before resources when destroying. Drawing, ordering, bounds and ray picking are handed to the
 * element set together with m_ris.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MideVan
{
	[Serializable]
	public sealed class XnaScena
	{
		XnaRisorse m_ris;
		XnaLuci m_luc;
		XnaInsElementi m_ele;

		internal XnaScena(IServiceProvider sp)
		{
			AsmControl.AsmStatusCheck(this.GetType(), this, true);
			m_ris = new XnaRisorse(sp);
			m_luc = new XnaLuci();
			m_ele = new XnaInsElementi();
		}

		internal XnaScena(XnaScena e)
		{
			// Each part is rebuilt through its own copy constructor, so the new scene holds new
			// instances rather than the source's.
			m_ris = new XnaRisorse(e.m_ris);
			m_luc = new XnaLuci(e.m_luc);
			m_ele = new XnaInsElementi(e.m_ele);
		}

		// *** Luci

		internal XnaLuci Luci { get { return m_luc; } }

		// *** Elementi

		internal void EleAggiungi(XnaElemento e, GraphicsDevice dev, XnaBase.OpzDisegno opzd)
		{
			// Initialize, then build resources, then add, so the set only ever receives elements
			// ready to draw.
			e.Inizializza(dev, opzd);
			e.CreaRisorse(dev, m_ris, opzd);
			m_ele.Aggiungi(e);
		}

		internal void EleAggiungi(IEnumerable<XnaElemento> e, GraphicsDevice dev, XnaBase.OpzDisegno opzd)
		{
			foreach (XnaElemento i in e) EleAggiungi(i, dev, opzd);
		}

		internal void EleRimuovi()
		{
			// Acts on the last element in the set.
			m_ele[m_ele.Count - 1].DistruggiRisorse();
			m_ele.Rimuovi();
		}

		internal void EleElimina(int ind)
		{
			m_ele[ind].DistruggiRisorse();
			m_ele.Elimina(ind);
		}

		internal void EleElimina(Predicate<XnaElemento> pred)
		{
			// Wraps the caller's predicate so each matched element releases its resources as the
			// set removes it.
			Predicate<XnaElemento> pr = delegate(XnaElemento e)
			{
				if (pred(e)) { e.DistruggiRisorse(); return true; }
				else return false;
			};
			m_ele.Elimina(pr);
		}

		internal void EleSvuota()
		{
			foreach (XnaElemento i in m_ele) i.DistruggiRisorse();
			m_ele.Svuota();
		}

		// *** Modelli

		internal bool ModEsiste(string name)
		{
			return m_ris.Modelli.Esiste(name);
		}

		internal void ModAggiungi(string nome, XnaModello m, GraphicsDevice dev, XnaBase.OpzDisegno opzd)
		{
			m_ris.Modelli.Aggiungi(nome, m, dev, opzd);
		}

		internal void ModRimuovi(string nome)
		{
			m_ris.Modelli.Rimuovi(nome);
		}

		internal void ModSvuota()
		{
			m_ris.Modelli.Svuota();
		}

		// *** Texture2d

		internal bool T2dEsiste(string name)
		{
			return m_ris.Texture2d.Esiste(name);
		}

		internal void T2dAggiungi(string nome, string nf, GraphicsDevice dev, XnaBase.OpzDisegno opzd)
		{
			m_ris.Texture2d.Aggiungi(nome, nf, dev, opzd);
		}

		internal void T2dRimuovi(string nome)
		{
			m_ris.Texture2d.Rimuovi(nome);
		}

		internal void T2dSvuota()
		{
			m_ris.Texture2d.Svuota();
		}


		// *** Funzioni "generali"

		internal void SvuotaTutto()
		{
			// Element resources go first, then the elements, then the shared resources they may
			// use.
			m_ele.DistruggiRisorse();
			m_ele.Svuota();
			m_ris.Svuota();
		}

		internal void Inizializza(GraphicsDevice dev, XnaBase.OpzDisegno opzd)
		{
			m_ris.Inizializza(dev, opzd);
			m_ele.Inizializza(dev, opzd);
		}

		internal void CreaRisorse(GraphicsDevice dev, XnaBase.OpzDisegno opzd)
		{
			m_ris.CreaRisorse(dev, opzd);
			m_ele.CreaRisorse(dev, m_ris, opzd);
		}

		internal void DistruggiRisorse()
		{
			m_ele.DistruggiRisorse();
			m_ris.DistruggiRisorse();
		}


		internal void Aggiorna(TimeSpan tt, TimeSpan dt, XnaBase.OpzDisegno opzd)
		{
			// Lights update before elements.
			m_luc.Aggiorna(tt, dt, opzd);
			m_ele.Aggiorna(tt, dt, opzd);
		}

		internal void Disegna2D(SpriteBatch sb, XnaEffetti eff, XnaBase.OpzDisegno opzd)
		{
			m_ele.Disegna2D(sb, eff, m_ris, opzd);
		}

		internal void Disegna3D(XnaEffetti eff, XnaBase.OpzDisegno opzd)
		{
			m_ele.Disegna3D(eff, m_ris, opzd);
		}


		internal void OrdinaDistanza(Vector3 p, Vector3 v)
		{
			float d; int ili;
			// The distance and level outputs are not used here.
			m_ele.OrdinaDistanza(p, v, m_ris, out d, out ili);
		}

		internal BoundingSphere SferaCircoscritta()
		{
			return m_ele.SferaCircoscritta(m_ris);
		}

		internal bool IntersecaRaggio(Ray r, bool cc, bool vic, float toll, Predicate<XnaElemento> pred, out Vector3 pi, out string ie)
		{
			return m_ele.IntersecaRaggio(r, cc, vic, toll, pred, m_ris, out pi, out ie);
		}
	}
}
