/*
 * Holds named textures in a SortedList keyed by string and manages their device resources as a
 * group. Aggiungi builds a DatiTexture from a file name, initializes it, creates its resources at
 * once, then stores it. Rimuovi and Svuota destroy resources before dropping entries. Inizializza,
 * CreaRisorse and DistruggiRisorse forward a device lifecycle step to every entry. The explicit
 * IDictionary members only forward to the list and make no lifecycle calls.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using static MideVan.XnaBase;

namespace MideVan
{
    [Serializable()]
    internal sealed class XnaInsTexture2d : IDictionary<String, DatiTexture>
    {
        /// <summary>
        /// Kept sorted by key, so positions used by Leggi(int) and by Equals follow key order, not
        /// insertion order.
        /// </summary>
        SortedList<String, DatiTexture> m_t2d;

        //----------------------------------------------------------------------------------------
        internal XnaInsTexture2d()
        {
            m_t2d = new SortedList<string, DatiTexture>();
        }

        internal XnaInsTexture2d(XnaInsTexture2d e)
        {
            // Deep copy: capacity is preset to the source count, and each DatiTexture is copied
            // through its own copy constructor, so the two collections share no entry objects.
            m_t2d = new SortedList<String, DatiTexture>(e.m_t2d.Count);

            foreach (KeyValuePair<String, DatiTexture> x in e.m_t2d)
            {
                m_t2d.Add(x.Key, new DatiTexture(x.Value));
            }
        }
        //----------------------------------------------------------------------------------------
        internal Texture2D Leggi(int ind)
        {
            // The index is the position in key order; an index outside 0..Count-1 throws
            // ArgumentOutOfRangeException.
            return m_t2d.Values[ind].Texture;
        }

        internal Texture2D Leggi(string nome)
        {
            // A missing name throws KeyNotFoundException; use the out overload or Esiste to probe.
            return m_t2d[nome].Texture;
        }

        internal bool Leggi(string nome,out Texture2D t2d)
        {
            DatiTexture dt2d = null;

            // Unlike the indexer overload, an absent name yields false with t2d set to null.
            if (m_t2d.TryGetValue(nome, out dt2d))
            {
                t2d = dt2d.Texture;
                return true;
            }
            else
            {
                t2d = null;
                return false;
            }
        }

        internal bool Esiste(String name)
        {
            return m_t2d.ContainsKey(name);
        }

        internal void Aggiungi(String nome, String nf, GraphicsDevice dev, OpzDisegno opzd)
        {
            // The texture is initialized and its resources created before insertion; a name
            // already present, or a null name, makes SortedList.Add throw after that work is done.
            DatiTexture dati = new DatiTexture(nf);

            dati.Inizializza(dev, opzd);
            dati.CreaRisorse(dev, opzd);

            m_t2d.Add(nome, dati);
        }

        internal void Rimuovi(String nome)
        {
            // The indexer throws KeyNotFoundException for an unknown name before anything is
            // removed; otherwise resources are released before the entry leaves the list.
            m_t2d[nome].DistruggiRisorse();
            m_t2d.Remove(nome);
        }

        internal void Svuota()
        {
            // Every entry releases its resources before the list is cleared, unlike the interface
            // Clear, which only empties the list.
            foreach (KeyValuePair<String, DatiTexture> p in m_t2d)
            {
                p.Value.DistruggiRisorse();
            }

            m_t2d.Clear();
        }
        //----------------------------------------------------------------------------------------
        internal void Inizializza(GraphicsDevice dev, OpzDisegno opzd)
        {
            foreach (KeyValuePair<String, DatiTexture> p in m_t2d)
            {
                p.Value.Inizializza(dev, opzd);
            }
        }

        /// <summary>
        /// Expected after Inizializza, as in Aggiungi; DistruggiRisorse is the reverse step and
        /// leaves entries in place so resources can be created again.
        /// </summary>
        internal void CreaRisorse(GraphicsDevice dev, OpzDisegno opzd)
        {
            foreach (KeyValuePair<String, DatiTexture> p in m_t2d)
            {
                p.Value.CreaRisorse(dev, opzd);
            }
        }

        internal void DistruggiRisorse()
        {
            foreach (KeyValuePair<String, DatiTexture> p in m_t2d)
            {
                p.Value.DistruggiRisorse();
            }
        }
        //------------------------------------------------------------------------
        // IEnumerable<KeyValuePair<string, DatiTexture>>

        IEnumerator<KeyValuePair<string, DatiTexture>> IEnumerable<KeyValuePair<string, DatiTexture>>.GetEnumerator()
        {
            return m_t2d.GetEnumerator();
        }

        // IEnumerable

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_t2d.GetEnumerator();
        }

        // ICollection<KeyValuePair<string, DatiTexture>>

        void ICollection<KeyValuePair<string, DatiTexture>>.Add(KeyValuePair<string, DatiTexture> item)
        {
            // Interface add and remove paths store or drop DatiTexture objects as given, with no
            // Inizializza, CreaRisorse or DistruggiRisorse calls.
            m_t2d.Add(item.Key, item.Value);
        }

        void ICollection<KeyValuePair<string, DatiTexture>>.Clear()
        {
            m_t2d.Clear();
        }

        Boolean ICollection<KeyValuePair<string, DatiTexture>>.Contains(KeyValuePair<string, DatiTexture> item)
        {
            return ((ICollection<KeyValuePair<string, DatiTexture>>)m_t2d).Contains(item);
        }

        void ICollection<KeyValuePair<string, DatiTexture>>.CopyTo(KeyValuePair<string, DatiTexture>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<string, DatiTexture>>)m_t2d).CopyTo(array, arrayIndex);
        }

        int ICollection<KeyValuePair<string, DatiTexture>>.Count
        {
            get { return m_t2d.Count; }
        }

        Boolean ICollection<KeyValuePair<string, DatiTexture>>.IsReadOnly
        {
            get { return ((ICollection<KeyValuePair<string, DatiTexture>>)m_t2d).IsReadOnly; }
        }

        Boolean ICollection<KeyValuePair<string, DatiTexture>>.Remove(KeyValuePair<string, DatiTexture> item)
        {
            return ((ICollection<KeyValuePair<string, DatiTexture>>)m_t2d).Remove(item);
        }

        // IDictionary<String, DatiTexture>

        void IDictionary<String, DatiTexture>.Add(String key, DatiTexture value)
        {
            m_t2d.Add(key, value);
        }

        Boolean IDictionary<String, DatiTexture>.ContainsKey(String key)
        {
            return m_t2d.ContainsKey(key);
        }

        ICollection<String> IDictionary<String, DatiTexture>.Keys
        {
            get { return m_t2d.Keys; }
        }

        Boolean IDictionary<String, DatiTexture>.Remove(String key)
        {
            return m_t2d.Remove(key);
        }

        Boolean IDictionary<String, DatiTexture>.TryGetValue(String key, out DatiTexture value)
        {
            return m_t2d.TryGetValue(key, out value);
        }

        ICollection<DatiTexture> IDictionary<String, DatiTexture>.Values
        {
            get { return m_t2d.Values; }
        }

        DatiTexture IDictionary<String, DatiTexture>.this[String key]
        {
            get
            {
                return m_t2d[key];
            }
            set
            {
                // Assigning an existing key replaces the entry without destroying the old one's
                // resources; a new key is inserted.
                m_t2d[key] = value;
            }
        }
        //------------------------------------------------------------------------
        public override Boolean Equals(Object obj)
        {
            // A null value cannot be equal to any non-null value.
            if (Object.ReferenceEquals(obj, null))
            {
                return false;
            }

            // Verifica la compatibilità del tipo fra instanza e parametro.
            if (!(obj is XnaInsTexture2d))
            {
                return false;
            }

            XnaInsTexture2d e = obj as XnaInsTexture2d;

            // Verifica le istanze

            if (m_t2d.Count != e.m_t2d.Count)
            {
                return false;
            }

            for (Int32 i = 0; i < m_t2d.Count; ++i)
            {
                if (!Object.Equals(m_t2d.Values[i], e.m_t2d.Values[i]))
                {
                    return false;
                }
            }

            // Sono uguali.
            return true;
        }



        public override Int32 GetHashCode()
        {
            return base.GetHashCode();
        }



    }
}
