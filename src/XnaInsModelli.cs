/*
 * Keeps named XnaModello instances in a SortedList and ties their graphics resources to
 * membership. Aggiungi initializes a model and creates its resources before storing it; Rimuovi
 * and Svuota destroy resources before removing. Inizializza, CreaRisorse and DistruggiRisorse make
 * the same call on every stored model without changing the set. The explicit IDictionary members
 * forward straight to the list and make none of these resource calls.
 */
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace MideVan
{
  [Serializable()]
  internal sealed class XnaInsModelli : IDictionary<String, XnaModello>
  {
    internal XnaInsModelli()
    {
      this.m_xmd = new SortedList<string, XnaModello>();
    }

    /// <summary>
    /// Each value is stored as its Clone result under the same key, and the list is presized to the
    /// source count.
    /// </summary>
    internal XnaInsModelli(XnaInsModelli e)
    {
      this.m_xmd = new SortedList<String, XnaModello>(e.m_xmd.Count);
      foreach (KeyValuePair<string, XnaModello> item in e.m_xmd)
      {
        m_xmd.Add(item.Key, item.Value.Clone());
      }
    }

    /// <summary>
    /// The index follows the list's key order, not insertion order; an index out of range throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    internal XnaModello Leggi(int ind)
    {
      return m_xmd.Values[ind];
    }

    /// <summary>
    /// Throws KeyNotFoundException for an unknown name; the out overload returns false instead.
    /// </summary>
    internal XnaModello Leggi(String nome)
    {
      return m_xmd[nome];
    }

    internal bool Leggi(String nome, out XnaModello m)
    {
      return m_xmd.TryGetValue(nome, out m);
    }

    internal bool Esiste(String name)
    {
      return m_xmd.ContainsKey(name);
    }

    /// <summary>
    /// Initialization and resource creation run before the insert, so a name already present makes
    /// Add throw only after both have run on m.
    /// </summary>
    internal void Aggiungi(String nome, XnaModello m, GraphicsDevice dev, XnaBase.OpzDisegno opzd)
    {
      m.Inizializza(dev, opzd);
      m.CreaRisorse(dev, opzd);
      m_xmd.Add(nome, m);
    }

    /// <summary>
    /// The indexer throws for an unknown name before anything is removed.
    /// </summary>
    internal void Rimuovi(String nome)
    {
      m_xmd[nome].DistruggiRisorse();
      m_xmd.Remove(nome);
    }

    internal void Svuota()
    {
      foreach (KeyValuePair<string, XnaModello> item in m_xmd)
      {
        item.Value.DistruggiRisorse();
      }
      m_xmd.Clear();
    }

    internal void Inizializza(GraphicsDevice dev, XnaBase.OpzDisegno opzd)
    {
      foreach (KeyValuePair<string, XnaModello> item in m_xmd)
      {
        item.Value.Inizializza(dev, opzd);
      }
    }

    internal void CreaRisorse(GraphicsDevice dev, XnaBase.OpzDisegno opzd)
    {
      foreach (KeyValuePair<string, XnaModello> item in m_xmd)
      {
        item.Value.CreaRisorse(dev, opzd);
      }
    }

    internal void DistruggiRisorse()
    {
      foreach (KeyValuePair<string, XnaModello> item in m_xmd)
      {
        item.Value.DistruggiRisorse();
      }
    }

    #region IDictionary<string,XnaModello> Members

    IEnumerator<KeyValuePair<string, XnaModello>> IEnumerable<KeyValuePair<string, XnaModello>>.GetEnumerator()
    {
      return m_xmd.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return m_xmd.GetEnumerator();
    }

    /// <summary>
    /// Stores the model as given: unlike Aggiungi, this calls neither Inizializza nor CreaRisorse.
    /// </summary>
    void ICollection<KeyValuePair<string, XnaModello>>.Add(KeyValuePair<string, XnaModello> item)
    {
      m_xmd.Add(item.Key, item.Value);
    }

    /// <summary>
    /// Clears without calling DistruggiRisorse on the models, unlike Svuota.
    /// </summary>
    void ICollection<KeyValuePair<string, XnaModello>>.Clear()
    {
      m_xmd.Clear();
    }

    bool ICollection<KeyValuePair<string, XnaModello>>.Contains(KeyValuePair<string, XnaModello> item)
    {
      return ((ICollection<KeyValuePair<string, XnaModello>>)m_xmd).Contains(item);
    }

    void ICollection<KeyValuePair<string, XnaModello>>.CopyTo(KeyValuePair<string, XnaModello>[] array, int arrayIndex)
    {
      ((ICollection<KeyValuePair<string, XnaModello>>)m_xmd).CopyTo(array, arrayIndex);
    }

    // Returns the number of elements contained in the SortedList<(Of <(TKey, TValue>)>.
    int ICollection<KeyValuePair<string, XnaModello>>.Count
    {
      get { return m_xmd.Count; }
    }

    // Gets a value indicating whether the collection is read-only.
    bool ICollection<KeyValuePair<string, XnaModello>>.IsReadOnly
    {
      get { return ((ICollection<KeyValuePair<string, XnaModello>>)m_xmd).IsReadOnly; }
    }

    bool ICollection<KeyValuePair<string, XnaModello>>.Remove(KeyValuePair<string, XnaModello> item)
    {
      return ((ICollection<KeyValuePair<string, XnaModello>>)m_xmd).Remove(item);
    }

    void IDictionary<string, XnaModello>.Add(string key, XnaModello value)
    {
      m_xmd.Add(key, value);
    }

    bool IDictionary<string, XnaModello>.ContainsKey(string key)
    {
      return m_xmd.ContainsKey(key);
    }

    ICollection<string> IDictionary<string, XnaModello>.Keys
    {
      get { return m_xmd.Keys; }
    }

    /// <summary>
    /// Removes without calling DistruggiRisorse, unlike Rimuovi.
    /// </summary>
    bool IDictionary<string, XnaModello>.Remove(string key)
    {
      return m_xmd.Remove(key);
    }

    bool IDictionary<string, XnaModello>.TryGetValue(string key, out XnaModello value)
    {
      return m_xmd.TryGetValue(key, out value);
    }

    ICollection<XnaModello> IDictionary<string, XnaModello>.Values
    {
      get { return m_xmd.Values; }
    }

    // Gets or sets the value associated with the specified key.
    XnaModello IDictionary<string, XnaModello>.this[string key]
    {
      get
      {
        return (XnaModello)m_xmd[key];
      }
      set
      {
        m_xmd[key] = value;
      }
    }

    #endregion
    private SortedList<String, XnaModello> m_xmd;
    #region Object

    /// <summary>
    /// Compares counts, then values pairwise in key order with Object.Equals. Keys are not
    /// compared, so two sets holding equal models under different names are equal.
    /// </summary>
    public override bool Equals(object obj)
    {
      if (ReferenceEquals(obj, null))
        return false;
      if (!(obj is XnaInsModelli))
        return false;
      XnaInsModelli t = obj as XnaInsModelli;
      if (this.m_xmd.Count != t.m_xmd.Count)
        return false;
      for (int i = 0; i < this.m_xmd.Count; i++)
      {
        if (!Object.Equals(this.m_xmd.Values[i], t.m_xmd.Values[i]))
          return false;
      }
      return true;
    }

    /// <summary>
    /// Any two instances that Equals accepts have the same count, so this hash stays consistent
    /// with Equals.
    /// </summary>
    public override int GetHashCode()
    {
      return m_xmd.Count;
    }

    #endregion
  }
}
