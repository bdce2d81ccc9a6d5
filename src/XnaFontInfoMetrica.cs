/*
 * Loads per-character bounding rectangles from an XML font metrics file into a table sorted by
 * character, and tracks the largest glyph width and height seen. Leggi scans for the fontMetrics
 * element. For each character element after it, Leggi reads the key attribute as a character code,
 * followed by the next x, y, width and height elements. The indexer returns Rectangle.Empty for
 * characters that were not loaded.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;

namespace MideVan
{
  internal sealed class XnaFontInfoMetrica
  {
    internal XnaFontInfoMetrica()
    {
      this.m_lc = new SortedList<Char, Rectangle>();
      this.m_lmax = 0;
      this.m_hmax = 0;
    }

    internal Rectangle this[Char key]
    {
      get
      {
        Rectangle rc = Rectangle.Empty;
        if (this.m_lc.TryGetValue(key, out rc))
        {
          return rc;
        }
        return Rectangle.Empty;
      }
    }

    internal Int32 AltezzaMax
    {
      get { return this.m_hmax; }
    }

    internal Int32 LarghezzaMax
    {
      get { return this.m_lmax; }
    }

    /// <summary>
    /// Returns false if a character element lacks a leading key attribute, if the document ends
    /// before one of its four values, or on any exception, whose message goes to Trace. Entries
    /// already in the table are kept, so loading a key twice makes Add throw and the method return
    /// false; call Svuota first to reload. Without a fontMetrics element, the first loop consumes
    /// the document and the result is true with nothing added.
    /// </summary>
    internal Boolean Leggi(String fn)
    {
      try
      {
        this.m_hmax = 0;
        this.m_lmax = 0;
        using (XmlTextReader xtr = new XmlTextReader(fn))
        {
          // A null resolver stops the reader from fetching external resources that the document
          // refers to.
          xtr.XmlResolver = null;
          xtr.Normalization = true;
          xtr.WhitespaceHandling = WhitespaceHandling.Significant;
          //Move to the right node...
          while (xtr.Read())
          {
            if ((xtr.NodeType == XmlNodeType.Element) && (xtr.LocalName == "fontMetrics"))
              break;
          }
          //Read the characters nodes...
          while (xtr.Read())
          {
            if ((xtr.NodeType == XmlNodeType.Element) && (xtr.LocalName == "character"))
            {
              //First attribute is key so...
              Char ch = Char.MinValue;
              if (xtr.MoveToFirstAttribute() && xtr.LocalName == "key")
              {
                ch = (Char)XmlConvert.ToInt32(xtr.Value);
              }
              else
              {
                return false;
              }
              xtr.MoveToElement();
              Rectangle bb = Rectangle.Empty;
              while (!((xtr.NodeType == XmlNodeType.Element) && (xtr.LocalName == "x")))
              {
                if (!xtr.Read())
                  return false;
              }
              bb.X = XmlConvert.ToInt32(xtr.ReadElementContentAsString());
              while (!((xtr.NodeType == XmlNodeType.Element) && (xtr.LocalName == "y")))
              {
                if (!xtr.Read())
                  return false;
              }
              bb.Y = XmlConvert.ToInt32(xtr.ReadElementContentAsString());
              while (!((xtr.NodeType == XmlNodeType.Element) && (xtr.LocalName == "width")))
              {
                if (!xtr.Read())
                  return false;
              }
              bb.Width = XmlConvert.ToInt32(xtr.ReadElementContentAsString());
              while (!((xtr.NodeType == XmlNodeType.Element) && (xtr.LocalName == "height")))
              {
                if (!xtr.Read())
                  return false;
              }
              bb.Height = XmlConvert.ToInt32(xtr.ReadElementContentAsString());
              //we just add this character
              this.m_lc.Add(ch, bb);
              this.m_hmax = Math.Max(this.m_hmax, bb.Height);
              this.m_lmax = Math.Max(this.m_lmax, bb.Width);
            }
          }
        }
        return true;
      }
      catch (Exception e)
      {
        Trace.WriteLine(e.Message);
      }
      return false;
    }

    /// <summary>
    /// Clears the characters but not AltezzaMax or LarghezzaMax, which are reset only by the next
    /// Leggi.
    /// </summary>
    internal void Svuota()
    {
      this.m_lc.Clear();
    }

    private SortedList<Char, Rectangle> m_lc;
    private Int32 m_lmax, m_hmax;
  }
}
