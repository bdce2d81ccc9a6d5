/*
 * Collects everything ObjReader reports during Read into one ObjData. Each OnEnd callback appends
 * its vertex, element or material to the matching list, and comment and unrecognized lines are
 * dropped. Data is null until Read has called OnBeginRead.
 */
using System;
using System.IO;

namespace MideVan
{
  internal sealed class ObjDataReader : ObjReader
  {
    private ObjDataReader()
    {
      this.m_d = null;
    }

    internal ObjDataReader(StreamReader sr)
      : base(sr)
    {
      this.m_d = null;
    }

    internal ObjDataReader(StreamReader sr, String srd, Func<String, StreamReader> srf)
      : base(sr, srd, srf)
    {
      this.m_d = null;
    }

    internal ObjData Data
    {
      get { return this.m_d; }
    }

    /// <summary>
    /// Runs at the start of every Read, so each Read replaces Data with empty lists instead of
    /// appending to the previous result.
    /// </summary>
    protected override void OnBeginRead()
    {
      this.m_d = new ObjData();
    }

    protected override void OnEndRead()
    {
    }

    protected override void OnCommentLine(String cl, UInt32 ci)
    {
    }

    protected override void OnUnrecognizedLine(String cl, UInt32 ci)
    {
    }

    protected override void OnEndGeometricVertex(ObjGeometricVertex e)
    {
      this.m_d.GeometricVertices.Add(e);
    }

    protected override void OnEndPointVertex(ObjPointVertex e)
    {
      this.m_d.PointVertices.Add(e);
    }

    protected override void OnEndNormalVertex(ObjNormalVertex e)
    {
      this.m_d.NormalVertices.Add(e);
    }

    protected override void OnEndTextureVertex(ObjTextureVertex e)
    {
      this.m_d.TextureVertices.Add(e);
    }

    protected override void OnEndPoint(ObjPoint e)
    {
      this.m_d.Points.Add(e);
    }

    protected override void OnEndLine(ObjLine e)
    {
      this.m_d.Lines.Add(e);
    }

    protected override void OnEndFace(ObjFace e)
    {
      this.m_d.Faces.Add(e);
    }

    /// <summary>
    /// One mtllib line can yield several materials; they are appended in array order.
    /// </summary>
    protected override void OnEndMaterials(ObjMaterial[] m)
    {
      for (Int32 i = 0; i < m.Length; i++)
      {
        this.m_d.Materials.Add(m[i]);
      }
    }

    private ObjData m_d;
  }
}
