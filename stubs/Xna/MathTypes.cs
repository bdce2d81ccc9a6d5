// Stand-in for XNA 4.0 (Microsoft.Xna.Framework): the math types that the library calls, computed for real.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework
{
    public enum ContainmentType { Disjoint, Contains, Intersects }
    public enum PlaneIntersectionType { Front, Back, Intersecting }
    public enum DisplayOrientation { Default, LandscapeLeft, LandscapeRight, Portrait }

    public static class MathHelper
    {
        public const float Pi = (float)Math.PI;
        public const float PiOver2 = (float)(Math.PI / 2.0);
        public const float PiOver4 = (float)(Math.PI / 4.0);
        public const float TwoPi = (float)(Math.PI * 2.0);
        public static float Clamp(float value, float min, float max) { return value < min ? min : (value > max ? max : value); }
        public static float Max(float value1, float value2) { return Math.Max(value1, value2); }
        public static float Min(float value1, float value2) { return Math.Min(value1, value2); }
    }

    [Serializable]
    public struct Point
    {
        public int X, Y;
        public Point(int x, int y) { X = x; Y = y; }
    }

    [Serializable]
    public struct Rectangle
    {
        public int X, Y, Width, Height;
        public Rectangle(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }
        public static Rectangle Empty { get { return new Rectangle(); } }
        public int Left { get { return X; } }
        public int Right { get { return X + Width; } }
        public int Top { get { return Y; } }
        public int Bottom { get { return Y + Height; } }
        public override string ToString() { return string.Format("{{X:{0} Y:{1} Width:{2} Height:{3}}}", X, Y, Width, Height); }
    }

    [Serializable]
    public struct Vector2
    {
        public float X, Y;
        public Vector2(float x, float y) { X = x; Y = y; }
        public static Vector2 Zero { get { return new Vector2(); } }
        public static Vector2 operator *(Vector2 value, float scaleFactor) { return new Vector2(value.X * scaleFactor, value.Y * scaleFactor); }
        public static bool operator ==(Vector2 value1, Vector2 value2) { return value1.X == value2.X && value1.Y == value2.Y; }
        public static bool operator !=(Vector2 value1, Vector2 value2) { return !(value1 == value2); }
        public override bool Equals(object obj) { return obj is Vector2 && this == (Vector2)obj; }
        public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode(); }
    }

    [Serializable]
    public struct Vector3
    {
        public float X, Y, Z;
        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }
        public static Vector3 Zero { get { return new Vector3(); } }
        public static Vector3 UnitX { get { return new Vector3(1, 0, 0); } }
        public static Vector3 UnitY { get { return new Vector3(0, 1, 0); } }
        public static Vector3 Up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 Right { get { return new Vector3(1, 0, 0); } }
        public static Vector3 Forward { get { return new Vector3(0, 0, -1); } }
        public float Length() { return (float)Math.Sqrt(LengthSquared()); }
        public float LengthSquared() { return X * X + Y * Y + Z * Z; }
        /// <summary>
        /// A zero-length vector is left unchanged here, while XNA's Normalize divides by the length
        /// and gives NaN components.
        /// </summary>
        public void Normalize() { float l = Length(); if (l > 0) { X /= l; Y /= l; Z /= l; } }
        public static float Distance(Vector3 value1, Vector3 value2) { return (value1 - value2).Length(); }
        public static float Dot(Vector3 value1, Vector3 value2) { return value1.X * value2.X + value1.Y * value2.Y + value1.Z * value2.Z; }
        public static void Dot(ref Vector3 value1, ref Vector3 value2, out float result) { result = Dot(value1, value2); }
        public static Vector3 Cross(Vector3 vector1, Vector3 vector2)
        {
            return new Vector3(vector1.Y * vector2.Z - vector1.Z * vector2.Y, vector1.Z * vector2.X - vector1.X * vector2.Z, vector1.X * vector2.Y - vector1.Y * vector2.X);
        }
        public static void Cross(ref Vector3 vector1, ref Vector3 vector2, out Vector3 result) { result = Cross(vector1, vector2); }
        public static void Subtract(ref Vector3 value1, ref Vector3 value2, out Vector3 result) { result = value1 - value2; }
        public static Vector3 Transform(Vector3 position, Matrix matrix)
        {
            return new Vector3(
                position.X * matrix.M11 + position.Y * matrix.M21 + position.Z * matrix.M31 + matrix.M41,
                position.X * matrix.M12 + position.Y * matrix.M22 + position.Z * matrix.M32 + matrix.M42,
                position.X * matrix.M13 + position.Y * matrix.M23 + position.Z * matrix.M33 + matrix.M43);
        }
        public static Vector3 operator +(Vector3 value1, Vector3 value2) { return new Vector3(value1.X + value2.X, value1.Y + value2.Y, value1.Z + value2.Z); }
        public static Vector3 operator -(Vector3 value1, Vector3 value2) { return new Vector3(value1.X - value2.X, value1.Y - value2.Y, value1.Z - value2.Z); }
        public static Vector3 operator -(Vector3 value) { return new Vector3(-value.X, -value.Y, -value.Z); }
        public static Vector3 operator *(Vector3 value, float scaleFactor) { return new Vector3(value.X * scaleFactor, value.Y * scaleFactor, value.Z * scaleFactor); }
        public static Vector3 operator *(float scaleFactor, Vector3 value) { return value * scaleFactor; }
        public static Vector3 operator /(Vector3 value1, float divider) { return new Vector3(value1.X / divider, value1.Y / divider, value1.Z / divider); }
        public static bool operator ==(Vector3 value1, Vector3 value2) { return value1.X == value2.X && value1.Y == value2.Y && value1.Z == value2.Z; }
        public static bool operator !=(Vector3 value1, Vector3 value2) { return !(value1 == value2); }
        public override bool Equals(object obj) { return obj is Vector3 && this == (Vector3)obj; }
        public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode(); }
        public override string ToString() { return string.Format("{{X:{0} Y:{1} Z:{2}}}", X, Y, Z); }
    }

    [Serializable]
    public struct Vector4
    {
        public float X, Y, Z, W;
        public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
    }

    [Serializable]
    public struct Quaternion
    {
        public float X, Y, Z, W;
        public Quaternion(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
        public static Quaternion CreateFromAxisAngle(Vector3 axis, float angle)
        {
            float s = (float)Math.Sin(angle * 0.5), c = (float)Math.Cos(angle * 0.5);
            return new Quaternion(axis.X * s, axis.Y * s, axis.Z * s, c);
        }
        public static Quaternion CreateFromYawPitchRoll(float yaw, float pitch, float roll)
        {
            double sr = Math.Sin(roll * 0.5), cr = Math.Cos(roll * 0.5);
            double sp = Math.Sin(pitch * 0.5), cp = Math.Cos(pitch * 0.5);
            double sy = Math.Sin(yaw * 0.5), cy = Math.Cos(yaw * 0.5);
            return new Quaternion((float)(cy * sp * cr + sy * cp * sr), (float)(sy * cp * cr - cy * sp * sr),
                (float)(cy * cp * sr - sy * sp * cr), (float)(cy * cp * cr + sy * sp * sr));
        }
    }

    [Serializable]
    public struct Matrix
    {
        public float M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;

        public static Matrix Identity { get { Matrix m = new Matrix(); m.M11 = m.M22 = m.M33 = m.M44 = 1; return m; } }

        public static Matrix operator *(Matrix a, Matrix b)
        {
            float[] x = a.Valori(), y = b.Valori(), r = new float[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++)
                        r[i * 4 + j] += x[i * 4 + k] * y[k * 4 + j];
            return DaValori(r);
        }

        public static Matrix CreateTranslation(Vector3 position)
        {
            Matrix m = Identity; m.M41 = position.X; m.M42 = position.Y; m.M43 = position.Z; return m;
        }

        public static Matrix CreateScale(Vector3 scales)
        {
            Matrix m = Identity; m.M11 = scales.X; m.M22 = scales.Y; m.M33 = scales.Z; return m;
        }

        public static Matrix CreateFromAxisAngle(Vector3 axis, float angle)
        {
            float x = axis.X, y = axis.Y, z = axis.Z, s = (float)Math.Sin(angle), c = (float)Math.Cos(angle);
            Matrix m = Identity;
            m.M11 = x * x + c * (1 - x * x); m.M12 = x * y - c * x * y + s * z; m.M13 = x * z - c * x * z - s * y;
            m.M21 = x * y - c * x * y - s * z; m.M22 = y * y + c * (1 - y * y); m.M23 = y * z - c * y * z + s * x;
            m.M31 = x * z - c * x * z + s * y; m.M32 = y * z - c * y * z - s * x; m.M33 = z * z + c * (1 - z * z);
            return m;
        }

        public static Matrix CreateFromQuaternion(Quaternion q)
        {
            float xx = q.X * q.X, yy = q.Y * q.Y, zz = q.Z * q.Z, xy = q.X * q.Y, zw = q.Z * q.W, zx = q.Z * q.X, yw = q.Y * q.W, yz = q.Y * q.Z, xw = q.X * q.W;
            Matrix m = Identity;
            m.M11 = 1 - 2 * (yy + zz); m.M12 = 2 * (xy + zw); m.M13 = 2 * (zx - yw);
            m.M21 = 2 * (xy - zw); m.M22 = 1 - 2 * (zz + xx); m.M23 = 2 * (yz + xw);
            m.M31 = 2 * (zx + yw); m.M32 = 2 * (yz - xw); m.M33 = 1 - 2 * (yy + xx);
            return m;
        }

        public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
        {
            Vector3 z = cameraPosition - cameraTarget; z.Normalize();
            Vector3 x = Vector3.Cross(cameraUpVector, z); x.Normalize();
            Vector3 y = Vector3.Cross(z, x);
            Matrix m = Identity;
            m.M11 = x.X; m.M12 = y.X; m.M13 = z.X;
            m.M21 = x.Y; m.M22 = y.Y; m.M23 = z.Y;
            m.M31 = x.Z; m.M32 = y.Z; m.M33 = z.Z;
            m.M41 = -Vector3.Dot(x, cameraPosition); m.M42 = -Vector3.Dot(y, cameraPosition); m.M43 = -Vector3.Dot(z, cameraPosition);
            return m;
        }

        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float nearPlaneDistance, float farPlaneDistance)
        {
            if (fieldOfView <= 0 || fieldOfView >= Math.PI || nearPlaneDistance <= 0 || farPlaneDistance <= 0 || nearPlaneDistance >= farPlaneDistance)
                throw new ArgumentOutOfRangeException("fieldOfView");
            float ys = 1.0f / (float)Math.Tan(fieldOfView * 0.5);
            Matrix m = new Matrix();
            m.M11 = ys / aspectRatio; m.M22 = ys;
            m.M33 = farPlaneDistance / (nearPlaneDistance - farPlaneDistance); m.M34 = -1;
            m.M43 = nearPlaneDistance * farPlaneDistance / (nearPlaneDistance - farPlaneDistance);
            return m;
        }

        public static Matrix CreateOrthographic(float width, float height, float zNearPlane, float zFarPlane)
        {
            Matrix m = Identity;
            m.M11 = 2.0f / width; m.M22 = 2.0f / height;
            m.M33 = 1.0f / (zNearPlane - zFarPlane); m.M43 = zNearPlane / (zNearPlane - zFarPlane);
            return m;
        }

        /// <summary>
        /// Internal here, while XNA exposes Matrix.Invert publicly.
        /// </summary>
        internal static Matrix Invert(Matrix matrix)
        {
            // Gauss-Jordan elimination with partial pivoting.
            float[] a = matrix.Valori(), r = Identity.Valori();
            for (int c = 0; c < 4; c++)
            {
                int p = c;
                for (int i = c + 1; i < 4; i++) if (Math.Abs(a[i * 4 + c]) > Math.Abs(a[p * 4 + c])) p = i;
                for (int j = 0; j < 4; j++)
                {
                    float t = a[c * 4 + j]; a[c * 4 + j] = a[p * 4 + j]; a[p * 4 + j] = t;
                    t = r[c * 4 + j]; r[c * 4 + j] = r[p * 4 + j]; r[p * 4 + j] = t;
                }
                float d = a[c * 4 + c];
                for (int j = 0; j < 4; j++) { a[c * 4 + j] /= d; r[c * 4 + j] /= d; }
                for (int i = 0; i < 4; i++)
                {
                    if (i == c) continue;
                    float f = a[i * 4 + c];
                    for (int j = 0; j < 4; j++) { a[i * 4 + j] -= f * a[c * 4 + j]; r[i * 4 + j] -= f * r[c * 4 + j]; }
                }
            }
            return DaValori(r);
        }

        /// <summary>
        /// Also internal here, while XNA offers this operation publicly as Vector4.Transform.
        /// </summary>
        internal static Vector4 Transform(Vector4 v, Matrix m)
        {
            return new Vector4(v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31 + v.W * m.M41, v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32 + v.W * m.M42,
                v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33 + v.W * m.M43, v.X * m.M14 + v.Y * m.M24 + v.Z * m.M34 + v.W * m.M44);
        }

        float[] Valori() { return new float[] { M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44 }; }

        static Matrix DaValori(float[] v)
        {
            Matrix m;
            m.M11 = v[0]; m.M12 = v[1]; m.M13 = v[2]; m.M14 = v[3]; m.M21 = v[4]; m.M22 = v[5]; m.M23 = v[6]; m.M24 = v[7];
            m.M31 = v[8]; m.M32 = v[9]; m.M33 = v[10]; m.M34 = v[11]; m.M41 = v[12]; m.M42 = v[13]; m.M43 = v[14]; m.M44 = v[15];
            return m;
        }
    }

    [Serializable]
    public struct Color
    {
        public byte R, G, B, A;
        public Color(int r, int g, int b, int a) { R = Byte(r); G = Byte(g); B = Byte(b); A = Byte(a); }
        public Color(float r, float g, float b, float alpha) : this(Scala(r), Scala(g), Scala(b), Scala(alpha)) { }
        public Color(Vector3 color) : this(color.X, color.Y, color.Z, 1.0f) { }
        static byte Byte(int v) { return (byte)Math.Max(0, Math.Min(255, v)); }
        static int Scala(float v) { return (int)Math.Round(v * 255.0f); }
        public Vector3 ToVector3() { return new Vector3(R / 255.0f, G / 255.0f, B / 255.0f); }
        public Vector4 ToVector4() { return new Vector4(R / 255.0f, G / 255.0f, B / 255.0f, A / 255.0f); }
        public static Color FromNonPremultiplied(Vector4 vector) { return new Color(vector.X * vector.W, vector.Y * vector.W, vector.Z * vector.W, vector.W); }
        public static Color Lerp(Color value1, Color value2, float amount)
        {
            return new Color((int)(value1.R + (value2.R - value1.R) * amount), (int)(value1.G + (value2.G - value1.G) * amount),
                (int)(value1.B + (value2.B - value1.B) * amount), (int)(value1.A + (value2.A - value1.A) * amount));
        }
        public static Color Multiply(Color value, float scale) { return new Color((int)(value.R * scale), (int)(value.G * scale), (int)(value.B * scale), (int)(value.A * scale)); }
        public static bool operator ==(Color a, Color b) { return a.R == b.R && a.G == b.G && a.B == b.B && a.A == b.A; }
        public static bool operator !=(Color a, Color b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is Color && this == (Color)obj; }
        public override int GetHashCode() { return (R << 24) | (G << 16) | (B << 8) | A; }
        public override string ToString() { return string.Format("{{R:{0} G:{1} B:{2} A:{3}}}", R, G, B, A); }
        public static Color Transparent { get { return new Color(0, 0, 0, 0); } }
        public static Color Black { get { return new Color(0, 0, 0, 255); } }
        public static Color White { get { return new Color(255, 255, 255, 255); } }
        public static Color Red { get { return new Color(255, 0, 0, 255); } }
        public static Color Green { get { return new Color(0, 128, 0, 255); } }
        public static Color Blue { get { return new Color(0, 0, 255, 255); } }
        public static Color Brown { get { return new Color(165, 42, 42, 255); } }
        public static Color CornflowerBlue { get { return new Color(100, 149, 237, 255); } }
        public static Color LemonChiffon { get { return new Color(255, 250, 205, 255); } }
        public static Color Orange { get { return new Color(255, 165, 0, 255); } }
        public static Color Purple { get { return new Color(128, 0, 128, 255); } }
        public static Color WhiteSmoke { get { return new Color(245, 245, 245, 255); } }
    }

    [Serializable]
    public struct BoundingSphere
    {
        public Vector3 Center;
        public float Radius;
        public BoundingSphere(Vector3 center, float radius) { Center = center; Radius = radius; }

        public static BoundingSphere CreateFromPoints(IEnumerable<Vector3> points)
        {
            // Ritter's sphere: the two farthest points along one sweep, then grown to hold every point.
            List<Vector3> pp = new List<Vector3>(points);
            if (pp.Count == 0)
                throw new ArgumentException("points");
            Vector3 a = pp[0], b = a;
            foreach (Vector3 p in pp) if (Vector3.Distance(p, pp[0]) > Vector3.Distance(a, pp[0])) a = p;
            foreach (Vector3 p in pp) if (Vector3.Distance(p, a) > Vector3.Distance(b, a)) b = p;
            BoundingSphere s = new BoundingSphere((a + b) * 0.5f, Vector3.Distance(a, b) * 0.5f);
            foreach (Vector3 p in pp)
            {
                float d = Vector3.Distance(p, s.Center);
                if (d > s.Radius)
                {
                    float r = (s.Radius + d) * 0.5f;
                    s.Center = s.Center + (p - s.Center) * ((r - s.Radius) / d);
                    s.Radius = r;
                }
            }
            return s;
        }

        public static BoundingSphere CreateMerged(BoundingSphere original, BoundingSphere additional)
        {
            Vector3 d = additional.Center - original.Center;
            float l = d.Length();
            if (l + additional.Radius <= original.Radius)
                return original;
            if (l + original.Radius <= additional.Radius)
                return additional;
            float r = (l + original.Radius + additional.Radius) * 0.5f;
            return new BoundingSphere(original.Center + d * ((r - original.Radius) / l), r);
        }

        public BoundingSphere Transform(Matrix matrix)
        {
            float s = Math.Max(matrix.M11 * matrix.M11 + matrix.M12 * matrix.M12 + matrix.M13 * matrix.M13,
                Math.Max(matrix.M21 * matrix.M21 + matrix.M22 * matrix.M22 + matrix.M23 * matrix.M23, matrix.M31 * matrix.M31 + matrix.M32 * matrix.M32 + matrix.M33 * matrix.M33));
            return new BoundingSphere(Vector3.Transform(Center, matrix), Radius * (float)Math.Sqrt(s));
        }

        public override string ToString() { return string.Format("{{Center:{0} Radius:{1}}}", Center, Radius); }
    }

    [Serializable]
    public struct Ray
    {
        public Vector3 Position, Direction;
        public Ray(Vector3 position, Vector3 direction) { Position = position; Direction = direction; }

        public float? Intersects(BoundingSphere sphere)
        {
            Vector3 m = sphere.Center - Position;
            float r2 = sphere.Radius * sphere.Radius, l2 = m.LengthSquared();
            if (l2 <= r2)
                return 0.0f;
            float dd = Direction.LengthSquared(), b = Vector3.Dot(m, Direction) / dd;
            if (b < 0)
                return null;
            float q = l2 - b * b * dd;
            if (q > r2)
                return null;
            return b - (float)Math.Sqrt((r2 - q) / dd);
        }
    }

    /// <summary>
    /// Empty here, while XNA's Plane holds a Normal and a distance D.
    /// </summary>
    [Serializable]
    public struct Plane
    {
    }

    /// <summary>
    /// Keeps only the matrix, with none of the planes or corners that XNA's BoundingFrustum has.
    /// Contains accepts only a point and answers Contains or Disjoint, never Intersects.
    /// </summary>
    public class BoundingFrustum
    {
        Matrix m_m;
        public BoundingFrustum(Matrix value) { m_m = value; }

        public ContainmentType Contains(Vector3 point)
        {
            // Inside when the point falls within the clip volume: -w <= x, y <= w and 0 <= z <= w.
            Vector4 c = Matrix.Transform(new Vector4(point.X, point.Y, point.Z, 1), m_m);
            bool dentro = Math.Abs(c.X) <= c.W && Math.Abs(c.Y) <= c.W && c.Z >= 0 && c.Z <= c.W;
            return dentro ? ContainmentType.Contains : ContainmentType.Disjoint;
        }
    }
}
