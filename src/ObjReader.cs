/*
 * Parses Wavefront OBJ text line by line and reports what it finds through abstract callbacks,
 * leaving storage to a subclass. Read resets per-read state, then ReadData trims each line, sends
 * '#' lines to OnCommentLine and splits the rest on spaces for ProcessCurrentLine.
 * ProcessCurrentLine dispatches on the first token to a Read* method, a state update or material
 * import. Vertex counters give each vertex a 1-based reference number and feed the reference
 * parsers for lines and faces. Group and display state persist across lines and are applied to
 * each element as it is built, so a state line affects only the elements below it.
 */
using System;
using System.Globalization;
using System.IO;

namespace MideVan
{
  internal abstract class ObjReader
  {
    protected ObjReader()
      : this(null)
    {
    }

    /// <summary>
    /// Uses no base directory, so mtllib names are used as written, and opens material files
    /// through ObjHelper.StreamReaderFactory.
    /// </summary>
    protected ObjReader(StreamReader sr)
      : this(sr, String.Empty, ObjHelper.StreamReaderFactory)
    {
    }

    /// <summary>
    /// srd is the directory that mtllib file names are combined with; when it is null or empty the
    /// names are used as given. srf opens a material file from its path.
    /// </summary>
    protected ObjReader(StreamReader sr, String srd, Func<String, StreamReader> srf)
    {
      this.m_sr = sr;
      this.m_srd = srd;
      this.m_srf = srf;
      this.m_cl = String.Empty;
      this.m_ci = 0;
      this.m_cd = null;
      this.m_vn_v = 0;
      this.m_vn_vp = 0;
      this.m_vn_vn = 0;
      this.m_vn_vt = 0;
      this.m_gs = new ObjGroupState();
      this.m_ds = new ObjDisplayRenderState();
    }

    protected ObjGroupState CurrentGroupState
    {
      get { return this.m_gs; }
    }

    protected ObjDisplayRenderState CurrentDisplayRenderState
    {
      get { return this.m_ds; }
    }

    /// <summary>
    /// Resets line counters, vertex numbering and both state objects, so reference numbers restart
    /// at 1 and no group or material carries over from an earlier Read. The stream itself is read
    /// from its current position. OnBeginRead runs before any other callback and OnEndRead after
    /// the last line, unless a parse exception leaves the method first.
    /// </summary>
    internal void Read()
    {
      this.m_cl = String.Empty;
      this.m_ci = 0;
      this.m_cd = null;
      this.m_vn_v = 0;
      this.m_vn_vp = 0;
      this.m_vn_vn = 0;
      this.m_vn_vt = 0;
      this.m_gs = new ObjGroupState();
      this.m_ds = new ObjDisplayRenderState();
      this.OnBeginRead();
      this.ReadData();
      this.OnEndRead();
    }

    private void ReadData()
    {
      this.m_cl = String.Empty;
      this.m_ci = 0;
      // m_ci is incremented for every line, blank ones included, so the first line is 1 and the
      // index matches the line's position in the text.
      while (!m_sr.EndOfStream)
      {
        this.m_cl = this.m_sr.ReadLine();
        this.m_ci += 1;
        //Check if this line isn't blank.
        if (!String.IsNullOrWhiteSpace(this.m_cl))
        {
          // Trimming before the '#' test lets indented comments be recognized and leaves the
          // tokenizer no leading or trailing whitespace.
          this.m_cl = this.m_cl.Trim();
          //Check if this line is a comment
          if (this.m_cl.StartsWith("#"))
          {
            this.OnCommentLine(this.m_cl, this.m_ci);
          }
          else
          {
            // Short-circuit: a line with fewer than two tokens never reaches ProcessCurrentLine.
            // Either failure reports the trimmed line with its index.
            if (!this.DecodeCurrentLine() || !this.ProcessCurrentLine())
            {
              this.OnUnrecognizedLine(this.m_cl, this.m_ci);
            }
          }
        }
      }
    }

    private bool DecodeCurrentLine()
    {
      // Only the space character separates tokens, and runs of spaces collapse because empty
      // entries are removed. Example: 'v  1 2  3' gives {"v","1","2","3"}.
      this.m_cd = this.m_cl.Split(new Char[] { ' ' },
        StringSplitOptions.RemoveEmptyEntries);
      if (ReferenceEquals(this.m_cd, null))
      {
        return false;
      }
      // A keyword alone, such as 'g' with no name, is reported as unrecognized.
      if (this.m_cd.Length < 2)
      {
        //There is no data we can interpret
        return false;
      }
      return true;
    }

    /// <summary>
    /// Returns false when the keyword is unknown or a Read* method rejects the token count;
    /// ReadData then reports the line as unrecognized.
    /// </summary>
    private bool ProcessCurrentLine()
    {
      switch (this.m_cd[0])
      {
        #region Vertex data
        case "v":
          ObjGeometricVertex ov;

          ov = this.ReadGeometricVertex();
          if (ReferenceEquals(ov, null))
          {
            return false;
          }
          OnEndGeometricVertex(ov);
          break;
        case "vp":
          ObjPointVertex ovp;
          ovp = this.ReadPointVertex();
          if (ReferenceEquals(ovp, null))
          {
            return false;
          }
          OnEndPointVertex(ovp);
          break;
        case "vn":
          ObjNormalVertex onv;
          onv = this.ReadNormalVertex();
          if (ReferenceEquals(onv, null))
          {
            return false;
          }
          OnEndNormalVertex(onv);
          break;
        case "vt":
          ObjTextureVertex otv;
          otv = this.ReadTextureVertex();
          if (ReferenceEquals(otv, null))
          {
            return false;
          }
          OnEndTextureVertex(otv);
          break;
        #endregion
        #region Element data
        case "p":
          ObjPoint[] op;
          op = this.ReadPoint();
          if (ReferenceEquals(op, null))
          {
            return false;
          }
          // Points are reported one at a time in line order; 'p 1 2 3' yields three OnEndPoint
          // calls.
          for (Int32 i = 0; i < op.Length; i++)
          {
            if (ReferenceEquals(op[i], null))
            {
              return false;
            }
            OnEndPoint(op[i]);
          }
          break;
        case "l":
          ObjLine ol;
          ol = this.ReadLine();
          if (ReferenceEquals(ol, null))
          {
            return false;
          }
          OnEndLine(ol);
          break;
        case "f":
          ObjFace of;
          of = this.ReadFace();
          if (ReferenceEquals(of, null))
          {
            return false;
          }
          OnEndFace(of);
          break;
        #endregion
        #region Group state
        // These lines count as recognized whatever UpdateGroupState returns. A rejected argument
        // count leaves the state unchanged, and 'mg' matches no branch there, so it changes
        // nothing.
        case "g"://Group name
        case "s"://Smoothing group number/off
        case "mg"://Merge group number/off
        case "o"://Object name
          this.UpdateGroupState();
          break;
        #endregion
        #region Display/render state
        // As with group state, these lines count as recognized whatever UpdateDisplayRenderState
        // returns.
        case "lod":
        case "usemap":
        case "usemtl":
        case "bevel":
        case "c_interp":
        case "d_interp":
          this.UpdateDisplayRenderState();
          break;
        #endregion
        #region Materials information
        case "mtllib":
          ObjMaterial[] om = this.ImportMaterials();
          // No loadable file, or a file that yields no materials, makes the mtllib line
          // unrecognized.
          if (ReferenceEquals(om, null) || om.Length <= 0)
          {
            return false;
          }
          this.OnEndMaterials(om);
          break;
        #endregion
        default:
          return false;
      }
      return true;
    }

    /// <summary>
    /// The first accepted 'v' gets reference number 1, the next 2, and so on; a line rejected for
    /// too few tokens consumes no number. Example: 'v 1 2 3' gives X=1, Y=2, Z=3 and W=1.
    /// </summary>
    private ObjGeometricVertex ReadGeometricVertex()
    {
      if ((this.m_cd[0] != "v") || (this.m_cd.Length < 4))
      {
        return null;
      }
      ObjGeometricVertex ov = new ObjGeometricVertex();
      ov.LineIndex = this.m_ci;
      ov.ReferenceNumber = ++this.m_vn_v;
      // Single.Parse reads the dot as decimal separator and throws on bad text. The exception is not caught,
      // so it leaves Read.
      ov.X = Single.Parse(this.m_cd[1], CultureInfo.InvariantCulture);
      ov.Y = Single.Parse(this.m_cd[2], CultureInfo.InvariantCulture);
      ov.Z = Single.Parse(this.m_cd[3], CultureInfo.InvariantCulture);
      if (this.m_cd.Length > 4)
      {
        ov.W = Single.Parse(this.m_cd[4], CultureInfo.InvariantCulture);
      }
      else
      {
        ov.W = 1;
      }
      return ov;
    }

    /// <summary>
    /// 'vp' needs U and V; W defaults to 1 when absent, so 'vp 0.5 0.25' gives W=1.
    /// </summary>
    private ObjPointVertex ReadPointVertex()
    {
      if ((this.m_cd[0] != "vp") || (this.m_cd.Length < 3))
      {
        return null;
      }
      ObjPointVertex ovp = new ObjPointVertex();
      ovp.LineIndex = this.m_ci;
      ovp.ReferenceNumber = ++this.m_vn_vp;
      ovp.U = Single.Parse(this.m_cd[1], CultureInfo.InvariantCulture);
      ovp.V = Single.Parse(this.m_cd[2], CultureInfo.InvariantCulture);
      if (this.m_cd.Length > 3)
      {
        ovp.W = Single.Parse(this.m_cd[3], CultureInfo.InvariantCulture);
      }
      else
      {
        ovp.W = 1;
      }
      return ovp;
    }

    /// <summary>
    /// Exactly three components are read; any tokens after the third are ignored.
    /// </summary>
    private ObjNormalVertex ReadNormalVertex()
    {
      if ((this.m_cd[0] != "vn") || (this.m_cd.Length < 4))
      {
        return null;
      }
      ObjNormalVertex onv = new ObjNormalVertex();
      onv.LineIndex = this.m_ci;
      onv.ReferenceNumber = ++this.m_vn_vn;
      onv.I = Single.Parse(this.m_cd[1], CultureInfo.InvariantCulture);
      onv.J = Single.Parse(this.m_cd[2], CultureInfo.InvariantCulture);
      onv.K = Single.Parse(this.m_cd[3], CultureInfo.InvariantCulture);
      return onv;
    }

    /// <summary>
    /// Only U is required. V and W default to 0, so 'vt 0.5' gives (0.5, 0, 0).
    /// </summary>
    private ObjTextureVertex ReadTextureVertex()
    {
      if ((this.m_cd[0] != "vt") || (this.m_cd.Length < 2))
      {
        return null;
      }
      ObjTextureVertex otv = new ObjTextureVertex();
      otv.LineIndex = this.m_ci;
      otv.ReferenceNumber = ++this.m_vn_vt;
      otv.U = Single.Parse(this.m_cd[1], CultureInfo.InvariantCulture);
      if (this.m_cd.Length > 2)
      {
        otv.V = Single.Parse(this.m_cd[2], CultureInfo.InvariantCulture);
      }
      else
      {
        otv.V = 0;
      }
      if (this.m_cd.Length > 3)
      {
        otv.W = Single.Parse(this.m_cd[3], CultureInfo.InvariantCulture);
      }
      else
      {
        otv.W = 0;
      }
      return otv;
    }

    /// <summary>
    /// Each token after 'p' becomes a separate ObjPoint carrying the same line index and the group
    /// and display state current at this line. Int32.Parse uses the current culture and throws on a
    /// non-integer token, which leaves Read.
    /// </summary>
    private ObjPoint[] ReadPoint()
    {
      if ((this.m_cd[0] != "p") || (this.m_cd.Length < 2))
      {
        return null;
      }
      ObjPoint[] op = new ObjPoint[this.m_cd.Length - 1];
      for (Int32 i = 1; i < this.m_cd.Length; i++)
      {
        op[i - 1] = new ObjPoint();
        op[i - 1].LineIndex = this.m_ci;
        this.m_gs.ApplyTo(op[i - 1]);
        this.m_ds.ApplyTo(op[i - 1]);
        op[i - 1].Vertex = Int32.Parse(this.m_cd[i]);
      }
      return op;
    }

    /// <summary>
    /// A line needs at least two vertex references. Each token is parsed with the vertex and
    /// texture counts read so far, and one token the parser rejects (null) discards the whole line.
    /// </summary>
    private ObjLine ReadLine()
    {
      if ((this.m_cd[0] != "l") || (this.m_cd.Length < 3))
      {
        return null;
      }
      ObjLine ol = new ObjLine();
      ol.LineIndex = this.m_ci;
      this.m_gs.ApplyTo(ol);
      this.m_ds.ApplyTo(ol);

      OBJVertexTextureRef[] otvr = new OBJVertexTextureRef[this.m_cd.Length - 1];
      for (Int32 i = 1; i < this.m_cd.Length; i++)
      {
        otvr[i - 1] = ObjHelper.ParseOBJVertexTextureRef(this.m_cd[i], this.m_vn_v, this.m_vn_vt);
        if (ReferenceEquals(otvr[i - 1], null))
        {
          return null;
        }
      }
      ol.Vertices = otvr;
      return ol;
    }

    /// <summary>
    /// A face needs at least three references. Tokens are parsed with the vertex, texture and
    /// normal counts read so far, and a single rejected token discards the face.
    /// </summary>
    private ObjFace ReadFace()
    {
      if ((this.m_cd[0] != "f") || (this.m_cd.Length < 4))
      {
        return null;
      }
      ObjFace of = new ObjFace();
      of.LineIndex = this.m_ci;
      this.m_gs.ApplyTo(of);
      this.m_ds.ApplyTo(of);

      OBJVertexTextureNormalRef[] otvn = new OBJVertexTextureNormalRef[this.m_cd.Length - 1];
      for (Int32 i = 1; i < this.m_cd.Length; i++)
      {
        otvn[i - 1] = ObjHelper.ParseOBJVertexTextureNormalRef(this.m_cd[i], this.m_vn_v, this.m_vn_vt, this.m_vn_vn);
        if (ReferenceEquals(otvn[i - 1], null))
        {
          return null;
        }
      }
      of.Vertices = otvn;
      return of;
    }

    /// <summary>
    /// 'g' replaces the whole list of group names rather than adding to it. 's off' sets smoothing
    /// group 0, so 's 0' and 's off' give the same state. 's 3' gives 3, and a non-numeric value or
    /// one outside 0..65535 throws out of Read.
    /// </summary>
    private Boolean UpdateGroupState()
    {
      switch (this.m_cd[0])
      {
        case "g"://Group names
          if (this.m_cd.Length <= 1)//There must be at least one name
          {
            return false;
          }
          this.m_gs.GroupNames = new String[m_cd.Length - 1];
          for (Int32 i = 1; i < this.m_cd.Length; i++)
          {
            this.m_gs.GroupNames[i - 1] = this.m_cd[i];
          }
          break;
        case "s"://Smoothing group number or off, only if we have 2 parameters
          if (this.m_cd.Length != 2)
          {
            return false;
          }
          if (String.Compare(this.m_cd[1], "off", true) == 0)
          {
            this.m_gs.SmoothingGroupNumber = 0;
          }
          else
          {
            this.m_gs.SmoothingGroupNumber = UInt16.Parse(this.m_cd[1]);
          }
          break;
        case "o"://Object name, only if we have 2 parameters
          if (this.m_cd.Length != 2)
          {
            return false;
          }
          this.m_gs.ObjectName = this.m_cd[1];
          break;
      }
      return true;
    }

    /// <summary>
    /// 'usemap off' sets the map name to empty; any other single word becomes the name. bevel,
    /// c_interp and d_interp accept only on or off, compared case-insensitively. Any other word
    /// returns false and leaves the flag unchanged. A bad lod value throws out of Read.
    /// </summary>
    private Boolean UpdateDisplayRenderState()
    {
      switch (this.m_cd[0])
      {
        case "lod"://Level of detail, only if we have 2 parameters
          if (this.m_cd.Length != 2)
          {
            return false;
          }
          this.m_ds.LodLevel = UInt16.Parse(this.m_cd[1]);
          break;
        case "usemap":
          if (this.m_cd.Length != 2)
          {
            return false;
          }
          if (String.Compare(this.m_cd[1], "off", true) == 0)
          {
            this.m_ds.TextureMapName = String.Empty;
          }
          else
          {
            this.m_ds.TextureMapName = this.m_cd[1];
          }
          break;
        case "usemtl"://Material name, only if we have 2 parameters
          if (this.m_cd.Length != 2)
          {
            return false;
          }
          this.m_ds.MaterialName = this.m_cd[1];
          break;
        case "bevel":
          if (this.m_cd.Length != 2)
          {
            return false;
          }
          if (String.Compare(this.m_cd[1], "on", true) == 0)
          {
            this.m_ds.BevelInterpolation = true;
            break;
          }
          if (String.Compare(this.m_cd[1], "off", true) == 0)
          {
            this.m_ds.BevelInterpolation = false;
            break;
          }
          return false;
        case "c_interp":
          if (this.m_cd.Length != 2)
          {
            return false;
          }
          if (String.Compare(this.m_cd[1], "on", true) == 0)
          {
            this.m_ds.ColorInterpolation = true;
            break;
          }
          if (String.Compare(this.m_cd[1], "off", true) == 0)
          {
            this.m_ds.ColorInterpolation = false;
            break;
          }
          return false;
        case "d_interp":
          if (this.m_cd.Length != 2)
          {
            return false;
          }
          if (String.Compare(this.m_cd[1], "on", true) == 0)
          {
            this.m_ds.DissolveInterpolation = true;
            break;
          }
          if (String.Compare(this.m_cd[1], "off", true) == 0)
          {
            this.m_ds.DissolveInterpolation = false;
            break;
          }
          return false;
      }
      return true;
    }

    /// <summary>
    /// Tries the file names after mtllib in order and returns the materials of the first one that
    /// exists and reads without an exception. A failing file is closed in finally before the next
    /// one is tried. Existence is checked on the combined path, but the file is opened through
    /// m_srf. Returns null when no name succeeds.
    /// </summary>
    private ObjMaterial[] ImportMaterials()
    {
      for (Int32 i = 1; i < this.m_cd.Length; i++)
      {
        String mtlpath;
        if (String.IsNullOrEmpty(this.m_srd))
        {
          mtlpath = this.m_cd[i];
        }
        else
        {
          mtlpath = Path.Combine(this.m_srd, this.m_cd[i]);
        }
        if (File.Exists(mtlpath))
        {
          StreamReader sr = null;
          try
          {
            sr = this.m_srf(mtlpath);
            ObjMtlReader omr = new ObjMtlReader(sr);
            return omr.Read();
          }
          catch (Exception)
          {
            continue;//Let's try to open another source material file
          }
          finally
          {
            if (!ReferenceEquals(sr, null))
            {
              sr.Close();
            }
          }
        }
      }
      return null;
    }

    #region Abstract members

    protected abstract void OnBeginRead();

    protected abstract void OnEndRead();

    /// <summary>
    /// Both line callbacks receive the trimmed line and its 1-based index.
    /// </summary>
    protected abstract void OnCommentLine(String cl, UInt32 ci);

    protected abstract void OnUnrecognizedLine(String cl, UInt32 ci);

    protected abstract void OnEndGeometricVertex(ObjGeometricVertex e);

    protected abstract void OnEndPointVertex(ObjPointVertex e);

    protected abstract void OnEndNormalVertex(ObjNormalVertex e);

    protected abstract void OnEndTextureVertex(ObjTextureVertex e);

    protected abstract void OnEndPoint(ObjPoint e);

    protected abstract void OnEndLine(ObjLine e);

    protected abstract void OnEndFace(ObjFace e);

    protected abstract void OnEndMaterials(ObjMaterial[] m);

    #endregion

    private StreamReader m_sr;
    private String m_srd;
    private Func<String, StreamReader> m_srf;
    /// <summary>
    /// m_cl, m_ci and m_cd hold the current trimmed line, its index and its tokens. The Read* and
    /// Update* methods read these fields instead of taking parameters, so they are meaningful only
    /// while ReadData handles that line.
    /// </summary>
    private String m_cl;
    private UInt32 m_ci;
    private String[] m_cd;
    /// <summary>
    /// Counts of v, vp, vn and vt lines accepted so far. Each count is also the reference number of
    /// the last vertex of its kind.
    /// </summary>
    private UInt32 m_vn_v, m_vn_vp, m_vn_vn, m_vn_vt;
    private ObjGroupState m_gs;
    private ObjDisplayRenderState m_ds;
  }
}
