/*
 * Writes an OBJ file and its MTL library to a fresh folder and parses them with ObjData.FromFile
 * under the Italian culture. It then checks vertices, each face index form, relative indices, a
 * line element and the material fields. Cartella also serves other test classes as their scratch
 * folder.
 */
using System.Globalization;
using System.IO;
using System.Threading;
using MideVan;
using Xunit;

public class ObjTest
{
    internal static string Cartella()
    {
        // A random name under the temp path gives each call its own empty folder.
        string d = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(d);
        return d;
    }

    [Fact]
    public void FromFileLeggeVerticiFacceEMateriale()
    {
        string d = Cartella();
        File.WriteAllText(Path.Combine(d, "m.mtl"), "newmtl rosso\nKd 1 0 0\nKs 0.5 0.5 0.5\nNs 20\nd 0.5\nmap_Kd -clamp on -s 0.5 1 1 tex.png\n");
        // The faces use the forms v, v/vt, v//vn and v/vt/vn, then negative indices, and the file
        // ends with a line element.
        File.WriteAllText(Path.Combine(d, "m.obj"),
            "mtllib m.mtl\nv 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\nv 0.5 2 0\nvt 0 0\nvt 1 0\nvt 1 1\nvn 0 0 1\nusemtl rosso\n" +
            "f 1 2 3\nf 1/1 2/2 3/3 4/1\nf 1//1 2//1 3//1 5//1 4//1\nf 1/1/1 2/2/1 3/3/1\nf -3 -2 -1\nl -2 -1\n");
        // Numbers keep the dot as decimal separator where the culture's is a comma.
        CultureInfo ci = Thread.CurrentThread.CurrentCulture;
        // it-IT writes decimals with a comma, so parsing that depended on the current culture
        // would misread "0.5". The finally block restores the culture even if parsing throws.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("it-IT");
        ObjData o;
        try { o = ObjData.FromFile(Path.Combine(d, "m.obj")); }
        finally { Thread.CurrentThread.CurrentCulture = ci; }
        Assert.Equal(0.5f, o.GeometricVertices[4].X);
        Assert.Equal(5, o.GeometricVertices.Count);
        Assert.Equal(3, o.TextureVertices.Count);
        Assert.Single(o.NormalVertices);
        Assert.Equal(new[] { 3, 4, 5, 3 }, new[] { o.Faces[0].Vertices.Length, o.Faces[1].Vertices.Length, o.Faces[2].Vertices.Length, o.Faces[3].Vertices.Length });
        Assert.Equal(2, o.Faces[3].Vertices[1].Texture);
        Assert.Equal(1, o.Faces[2].Vertices[3].Normal);
        // Relative references count back from the vertices read so far, not the normals.
        Assert.Equal(new[] { 2, 3, 4 }, System.Array.ConvertAll(o.Faces[4].Vertices, v => v.VertexIndex));
        Assert.Equal(new[] { 3, 4 }, System.Array.ConvertAll(o.Lines[0].Vertices, v => v.VertexIndex));
        Assert.Equal("rosso", o.Faces[0].MaterialName);
        ObjMaterial m = o.FindMaterial("rosso");
        Assert.Equal(1f, m.Kd.R);
        Assert.Equal(0.5f, m.Ks.G);
        Assert.Equal(20f, m.Ns);
        Assert.Equal(0.5f, m.D);
        // The map_Kd options -clamp on and -s 0.5 1 1 are read before the file name. Only the name
        // part is compared, since the stored path may include the folder.
        Assert.Equal("tex.png", Path.GetFileName(m.MapKd.Filename));
        Assert.True(m.MapKd.Clamp);
        Assert.Equal(0.5f, m.MapKd.Scale.U);
        Assert.Null(o.FindMaterial("verde"));
    }
}
