// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Graphics), which is a renderer: buffers and textures keep
// their data, Texture2D reads and writes image files, Clear fills the bound render target; draw calls,
// effects and sprite batches draw nothing. One adapter, the default.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum BufferUsage { None, WriteOnly }
    public enum CullMode { None, CullClockwiseFace, CullCounterClockwiseFace }
    public enum DepthFormat { None, Depth16, Depth24, Depth24Stencil8 }
    public enum GraphicsDeviceStatus { Normal, Lost, NotReset }
    public enum GraphicsProfile { Reach, HiDef }
    public enum PresentInterval { Default, One, Two, Immediate }
    public enum PrimitiveType { TriangleList, TriangleStrip, LineList, LineStrip }
    public enum RenderTargetUsage { DiscardContents, PreserveContents, PlatformContents }
    public enum SpriteEffects { None, FlipHorizontally, FlipVertically }
    public enum SpriteSortMode { Deferred, Immediate, Texture, BackToFront, FrontToBack }
    public enum SurfaceFormat { Color }
    public enum TextureAddressMode { Wrap, Clamp, Mirror }
    public enum TextureFilter { Linear, Point }
    public enum VertexElementFormat { Single, Vector2, Vector3, Vector4, Color, Byte4 }
    public enum VertexElementUsage { Position, Color, TextureCoordinate, Normal }

    public interface IGraphicsDeviceService
    {
        GraphicsDevice GraphicsDevice { get; }
    }

    public interface IVertexType
    {
        VertexDeclaration VertexDeclaration { get; }
    }

    public interface IEffectMatrices
    {
        Matrix Projection { get; set; }
        Matrix View { get; set; }
        Matrix World { get; set; }
    }

    static class Dati
    {
        // Copies elements to and from raw bytes, so buffers hand back what was set with any stride.
        internal static byte[] InByte<T>(T[] data) where T : struct
        {
            byte[] b = new byte[data.Length * Marshal.SizeOf(typeof(T))];
            GCHandle h = GCHandle.Alloc(data, GCHandleType.Pinned);
            try { Marshal.Copy(h.AddrOfPinnedObject(), b, 0, b.Length); }
            finally { h.Free(); }
            return b;
        }

        internal static void DaByte<T>(byte[] b, int offset, T[] data, int startIndex, int elementCount, int stride) where T : struct
        {
            int size = Marshal.SizeOf(typeof(T));
            if (stride == 0)
                stride = size;
            if (elementCount < 0 || startIndex + elementCount > data.Length || offset + (elementCount - 1) * stride + size > b.Length)
                throw new ArgumentOutOfRangeException("elementCount");
            GCHandle h = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                for (int i = 0; i < elementCount; i++)
                    Marshal.Copy(b, offset + i * stride, h.AddrOfPinnedObject() + (startIndex + i) * size, size);
            }
            finally { h.Free(); }
        }
    }

    public sealed class DisplayMode
    {
        /// <summary>
        /// Width and Height are fixed at 1024 by 768 here, while XNA reports the mode the adapter's
        /// display is actually in.
        /// </summary>
        public int Width { get { return 1024; } }
        public int Height { get { return 768; } }
        public SurfaceFormat Format { get { return SurfaceFormat.Color; } }
        public override string ToString() { return string.Format("{{Width:{0} Height:{1} Format:{2}}}", Width, Height, Format); }
    }

    public sealed class GraphicsAdapter
    {
        /// <summary>
        /// Exactly one adapter exists in this stub, and its identifiers below are fixed values that
        /// are not read from hardware as XNA's are.
        /// </summary>
        static readonly ReadOnlyCollection<GraphicsAdapter> s_adapters = new ReadOnlyCollection<GraphicsAdapter>(new GraphicsAdapter[] { new GraphicsAdapter() });
        GraphicsAdapter() { }
        public static ReadOnlyCollection<GraphicsAdapter> Adapters { get { return s_adapters; } }
        public static GraphicsAdapter DefaultAdapter { get { return s_adapters[0]; } }
        public string Description { get { return "XNA 4.0 stand-in adapter (draws nothing)"; } }
        public string DeviceName { get { return "StandIn"; } }
        public int VendorId { get { return 0; } }
        public int DeviceId { get { return 0; } }
        public int Revision { get { return 0; } }
        public int SubSystemId { get { return 0; } }
        public bool IsDefaultAdapter { get { return this == s_adapters[0]; } }
        public IntPtr MonitorHandle { get { return IntPtr.Zero; } }
        public bool IsWideScreen { get { return false; } }
        public DisplayMode CurrentDisplayMode { get { return new DisplayMode(); } }
        /// <summary>
        /// Every profile is reported as supported here, while XNA answers false for HiDef on
        /// hardware that cannot run it.
        /// </summary>
        public bool IsProfileSupported(GraphicsProfile graphicsProfile) { return true; }
    }

    public sealed class PresentationParameters
    {
        public int BackBufferWidth { get; set; }
        public int BackBufferHeight { get; set; }
        public SurfaceFormat BackBufferFormat { get; set; }
        public DepthFormat DepthStencilFormat { get; set; }
        public IntPtr DeviceWindowHandle { get; set; }
        public PresentInterval PresentationInterval { get; set; }
        public bool IsFullScreen { get; set; }
        public int MultiSampleCount { get; set; }
        public DisplayOrientation DisplayOrientation { get; set; }
        public RenderTargetUsage RenderTargetUsage { get; set; }
        public Rectangle Bounds { get { return new Rectangle(0, 0, BackBufferWidth, BackBufferHeight); } }
        internal PresentationParameters Clone() { return (PresentationParameters)MemberwiseClone(); }
    }

    [Serializable]
    public struct Viewport
    {
        public int X, Y, Width, Height;
        public float MinDepth, MaxDepth;
        public Viewport(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; MinDepth = 0; MaxDepth = 1; }
        public float AspectRatio { get { return Height == 0 ? 0 : (float)Width / Height; } }
        public Rectangle Bounds { get { return new Rectangle(X, Y, Width, Height); } }

        public Vector3 Project(Vector3 source, Matrix projection, Matrix view, Matrix world)
        {
            Vector4 c = Matrix.Transform(new Vector4(source.X, source.Y, source.Z, 1), world * view * projection);
            return new Vector3((c.X / c.W + 1) * 0.5f * Width + X, (1 - c.Y / c.W) * 0.5f * Height + Y, c.Z / c.W * (MaxDepth - MinDepth) + MinDepth);
        }

        public Vector3 Unproject(Vector3 source, Matrix projection, Matrix view, Matrix world)
        {
            Vector4 s = new Vector4((source.X - X) / Width * 2 - 1, 1 - (source.Y - Y) / Height * 2, (source.Z - MinDepth) / (MaxDepth - MinDepth), 1);
            Vector4 c = Matrix.Transform(s, Matrix.Invert(world * view * projection));
            return new Vector3(c.X / c.W, c.Y / c.W, c.Z / c.W);
        }
    }

    public abstract class GraphicsResource : IDisposable
    {
        public GraphicsDevice GraphicsDevice { get; internal set; }
        public bool IsDisposed { get; private set; }
        /// <summary>
        /// Only marks the resource as disposed, while XNA also releases the underlying device
        /// object and raises the Disposing event.
        /// </summary>
        public void Dispose() { IsDisposed = true; }
    }

    public sealed class BlendState
    {
        /// <summary>
        /// These preset states carry no blend, depth or rasterizer settings in this stub, so
        /// setting them on the device changes nothing, unlike XNA's, which define how pixels are
        /// combined, tested and culled.
        /// </summary>
        public static readonly BlendState Opaque = new BlendState(), AlphaBlend = new BlendState(), NonPremultiplied = new BlendState();
    }

    public sealed class DepthStencilState
    {
        public static readonly DepthStencilState Default = new DepthStencilState(), DepthRead = new DepthStencilState();
    }

    public sealed class RasterizerState
    {
        public static readonly RasterizerState CullNone = new RasterizerState(), CullClockwise = new RasterizerState(), CullCounterClockwise = new RasterizerState();
    }

    public sealed class SamplerState
    {
        /// <summary>
        /// Both presets are plain new instances whose address modes default to Wrap, so LinearClamp
        /// does not clamp here as it does in XNA.
        /// </summary>
        public static readonly SamplerState LinearWrap = new SamplerState(), LinearClamp = new SamplerState();
        public TextureAddressMode AddressU { get; set; }
        public TextureAddressMode AddressV { get; set; }
        public TextureAddressMode AddressW { get; set; }
        public TextureFilter Filter { get; set; }
    }

    public sealed class SamplerStateCollection
    {
        readonly SamplerState[] m_s = new SamplerState[16];
        public SamplerState this[int index] { get { return m_s[index]; } set { m_s[index] = value; } }
    }

    public sealed class GraphicsDevice : IDisposable
    {
        PresentationParameters m_pp;
        RenderTarget2D m_rt;

        public GraphicsDevice(GraphicsAdapter adapter, GraphicsProfile graphicsProfile, PresentationParameters presentationParameters)
        {
            Adapter = adapter;
            GraphicsProfile = graphicsProfile;
            SamplerStates = new SamplerStateCollection();
            Reset(presentationParameters);
        }

        public GraphicsAdapter Adapter { get; private set; }
        public GraphicsProfile GraphicsProfile { get; private set; }
        /// <summary>
        /// Always Normal here, while XNA reports Lost or NotReset after a device loss.
        /// </summary>
        public GraphicsDeviceStatus GraphicsDeviceStatus { get { return GraphicsDeviceStatus.Normal; } }
        public DisplayMode DisplayMode { get { return Adapter.CurrentDisplayMode; } }
        public PresentationParameters PresentationParameters { get { return m_pp; } }
        public Viewport Viewport { get; set; }
        public BlendState BlendState { get; set; }
        public DepthStencilState DepthStencilState { get; set; }
        public RasterizerState RasterizerState { get; set; }
        public SamplerStateCollection SamplerStates { get; private set; }
        public IndexBuffer Indices { get; set; }
        public void Reset() { Reset(m_pp); }

        public void Reset(PresentationParameters presentationParameters) { Reset(presentationParameters, Adapter); }

        public void Reset(PresentationParameters presentationParameters, GraphicsAdapter graphicsAdapter)
        {
            if (presentationParameters.BackBufferWidth <= 0 || presentationParameters.BackBufferHeight <= 0 || presentationParameters.MultiSampleCount < 0)
                throw new ArgumentException("presentationParameters");
            m_pp = presentationParameters.Clone();
            Adapter = graphicsAdapter;
            Viewport = new Viewport(0, 0, m_pp.BackBufferWidth, m_pp.BackBufferHeight);
        }

        public void SetRenderTarget(RenderTarget2D renderTarget)
        {
            m_rt = renderTarget;
            Viewport = renderTarget == null ? new Viewport(0, 0, m_pp.BackBufferWidth, m_pp.BackBufferHeight) : new Viewport(0, 0, renderTarget.Width, renderTarget.Height);
        }

        /// <summary>
        /// Only a bound render target is filled, by overwriting its whole pixel array. With no
        /// target set nothing happens, and depth and stencil are never cleared, while XNA's
        /// Clear(Color) clears the back buffer or target together with its depth and stencil.
        /// </summary>
        public void Clear(Color color)
        {
            if (m_rt != null)
            {
                Color[] c = new Color[m_rt.Width * m_rt.Height];
                for (int i = 0; i < c.Length; i++) c[i] = color;
                m_rt.SetData(c);
            }
        }

        /// <summary>
        /// Binding a vertex buffer, the draw calls and Present do nothing here, while XNA renders
        /// to the current target and shows the back buffer.
        /// </summary>
        public void SetVertexBuffer(VertexBuffer vertexBuffer) { }
        public void SetVertexBuffer(VertexBuffer vertexBuffer, int vertexOffset) { }
        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount) { }
        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount) where T : struct { }
        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount, VertexDeclaration vertexDeclaration) where T : struct { }
        public void Present() { }
        public void Dispose() { }
    }

    [Serializable]
    public struct VertexElement
    {
        public int Offset { get; set; }
        public VertexElementFormat VertexElementFormat { get; set; }
        public VertexElementUsage VertexElementUsage { get; set; }
        public int UsageIndex { get; set; }

        public VertexElement(int offset, VertexElementFormat elementFormat, VertexElementUsage elementUsage, int usageIndex)
            : this()
        {
            Offset = offset; VertexElementFormat = elementFormat; VertexElementUsage = elementUsage; UsageIndex = usageIndex;
        }

        internal int Dimensione
        {
            get
            {
                switch (VertexElementFormat)
                {
                    case VertexElementFormat.Vector2: return 8;
                    case VertexElementFormat.Vector3: return 12;
                    case VertexElementFormat.Vector4: return 16;
                    default: return 4;
                }
            }
        }
    }

    public sealed class VertexDeclaration
    {
        readonly VertexElement[] m_e;
        public VertexDeclaration(params VertexElement[] elements)
        {
            m_e = (VertexElement[])elements.Clone();
            foreach (VertexElement e in m_e) VertexStride = Math.Max(VertexStride, e.Offset + e.Dimensione);
        }
        public int VertexStride { get; private set; }
        public VertexElement[] GetVertexElements() { return (VertexElement[])m_e.Clone(); }
    }

    [Serializable]
    public struct VertexPositionColor : IVertexType
    {
        public Vector3 Position;
        public Color Color;
        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Color, VertexElementUsage.Color, 0));
        public VertexPositionColor(Vector3 position, Color color) { Position = position; Color = color; }
        VertexDeclaration IVertexType.VertexDeclaration { get { return VertexDeclaration; } }
        public static bool operator ==(VertexPositionColor left, VertexPositionColor right) { return left.Position == right.Position && left.Color == right.Color; }
        public static bool operator !=(VertexPositionColor left, VertexPositionColor right) { return !(left == right); }
        public override bool Equals(object obj) { return obj is VertexPositionColor && this == (VertexPositionColor)obj; }
        public override int GetHashCode() { return Position.GetHashCode() ^ Color.GetHashCode(); }
    }

    [Serializable]
    public struct VertexPosition
    {
    }

    public class VertexBuffer : GraphicsResource
    {
        byte[] m_d = new byte[0];

        public VertexBuffer(GraphicsDevice graphicsDevice, VertexDeclaration vertexDeclaration, int vertexCount, BufferUsage bufferUsage)
        {
            GraphicsDevice = graphicsDevice; VertexDeclaration = vertexDeclaration; VertexCount = vertexCount; BufferUsage = bufferUsage;
        }

        public VertexBuffer(GraphicsDevice graphicsDevice, Type type, int vertexCount, BufferUsage bufferUsage)
            : this(graphicsDevice, ((IVertexType)Activator.CreateInstance(type)).VertexDeclaration, vertexCount, bufferUsage) { }

        public VertexDeclaration VertexDeclaration { get; private set; }
        public int VertexCount { get; private set; }
        public BufferUsage BufferUsage { get; private set; }

        /// <summary>
        /// SetData swaps in a byte copy of exactly the array given, of any length and without
        /// checking VertexCount, while XNA writes into a buffer sized at construction and throws
        /// when the data does not fit.
        /// </summary>
        public void SetData<T>(T[] data) where T : struct { m_d = Dati.InByte(data); }

        public void GetData<T>(int offsetInBytes, T[] data, int startIndex, int elementCount, int vertexStride = 0) where T : struct
        {
            Dati.DaByte(m_d, offsetInBytes, data, startIndex, elementCount, vertexStride);
        }
    }

    public class IndexBuffer : GraphicsResource
    {
        byte[] m_d = new byte[0];

        /// <summary>
        /// indexType is ignored here, while XNA uses it to choose 16-bit or 32-bit indices.
        /// </summary>
        public IndexBuffer(GraphicsDevice graphicsDevice, Type indexType, int indexCount, BufferUsage usage)
        {
            GraphicsDevice = graphicsDevice; IndexCount = indexCount; BufferUsage = usage;
        }

        public int IndexCount { get; private set; }
        public BufferUsage BufferUsage { get; private set; }
        public void SetData<T>(T[] data) where T : struct { m_d = Dati.InByte(data); }
        public void GetData<T>(T[] data) where T : struct { Dati.DaByte(m_d, 0, data, 0, data.Length, 0); }
    }

    public class Texture2D : GraphicsResource
    {
        byte[] m_d;

        public Texture2D(GraphicsDevice graphicsDevice, int width, int height)
            : this(graphicsDevice, width, height, false, SurfaceFormat.Color) { }

        /// <summary>
        /// mipmap and format are ignored: every texture holds one level of four bytes per pixel,
        /// while XNA builds a mip chain when mipmap is true.
        /// </summary>
        public Texture2D(GraphicsDevice graphicsDevice, int width, int height, bool mipmap, SurfaceFormat format)
        {
            if (width <= 0 || height <= 0)
                throw new ArgumentOutOfRangeException("width");
            GraphicsDevice = graphicsDevice; Width = width; Height = height;
            m_d = new byte[width * height * 4];
        }

        public int Width { get; private set; }
        public int Height { get; private set; }

        public void SetData<T>(T[] data) where T : struct
        {
            byte[] b = Dati.InByte(data);
            if (b.Length != m_d.Length)
                throw new ArgumentException("data");
            m_d = b;
        }

        public void GetData<T>(T[] data) where T : struct { Dati.DaByte(m_d, 0, data, 0, data.Length, 0); }

        public static Texture2D FromStream(GraphicsDevice graphicsDevice, Stream stream)
        {
            using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(stream))
            {
                Texture2D t = new Texture2D(graphicsDevice, bmp.Width, bmp.Height);
                Color[] c = new Color[bmp.Width * bmp.Height];
                for (int y = 0; y < bmp.Height; y++)
                    for (int x = 0; x < bmp.Width; x++)
                    {
                        System.Drawing.Color p = bmp.GetPixel(x, y);
                        c[y * bmp.Width + x] = new Color(p.R, p.G, p.B, p.A);
                    }
                t.SetData(c);
                return t;
            }
        }

        public void SaveAsJpeg(Stream stream, int width, int height)
        {
            Color[] c = new Color[Width * Height];
            GetData(c);
            using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(Width, Height))
            {
                for (int y = 0; y < Height; y++)
                    for (int x = 0; x < Width; x++)
                    {
                        Color p = c[y * Width + x];
                        bmp.SetPixel(x, y, System.Drawing.Color.FromArgb(255, p.R, p.G, p.B));
                    }
                using (System.Drawing.Bitmap s = new System.Drawing.Bitmap(bmp, width, height))
                    s.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
            }
        }
    }

    public class RenderTarget2D : Texture2D
    {
        /// <summary>
        /// The depth format is dropped, so a render target here has no depth buffer, while XNA
        /// creates one for any format other than None.
        /// </summary>
        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, bool mipMap, SurfaceFormat preferredFormat, DepthFormat preferredDepthFormat)
            : base(graphicsDevice, width, height, mipMap, preferredFormat) { }
    }

    public class Model { }

    public class SpriteFont { }

    public sealed class DirectionalLight
    {
        public bool Enabled { get; set; }
        public Vector3 DiffuseColor { get; set; }
        public Vector3 Direction { get; set; }
        public Vector3 SpecularColor { get; set; }
    }

    public sealed class EffectPass
    {
        /// <summary>
        /// Apply does nothing here, and each technique has exactly one pass, while XNA sets the
        /// device's shaders and a technique can have several passes.
        /// </summary>
        public void Apply() { }
    }

    public sealed class EffectPassCollection : IEnumerable<EffectPass>
    {
        readonly EffectPass[] m_p = { new EffectPass() };
        public IEnumerator<EffectPass> GetEnumerator() { return ((IEnumerable<EffectPass>)m_p).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public sealed class EffectTechnique
    {
        readonly EffectPassCollection m_p = new EffectPassCollection();
        public EffectPassCollection Passes { get { return m_p; } }
    }

    public class Effect : GraphicsResource
    {
        public EffectTechnique CurrentTechnique { get; set; }
    }

    public class BasicEffect : Effect, IEffectMatrices
    {
        public BasicEffect(GraphicsDevice device)
        {
            GraphicsDevice = device;
            CurrentTechnique = new EffectTechnique();
            DirectionalLight0 = new DirectionalLight(); DirectionalLight1 = new DirectionalLight(); DirectionalLight2 = new DirectionalLight();
            // XNA's BasicEffect starts with a white SpecularColor and a SpecularPower of 16, while
            // here both stay zero.
            World = View = Projection = Matrix.Identity;
            DiffuseColor = new Vector3(1, 1, 1);
            Alpha = 1;
        }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public bool FogEnabled { get; set; }
        public bool LightingEnabled { get; set; }
        public bool PreferPerPixelLighting { get; set; }
        public bool TextureEnabled { get; set; }
        public bool VertexColorEnabled { get; set; }
        public DirectionalLight DirectionalLight0 { get; private set; }
        public DirectionalLight DirectionalLight1 { get; private set; }
        public DirectionalLight DirectionalLight2 { get; private set; }
        public float Alpha { get; set; }
        public float FogStart { get; set; }
        public float FogEnd { get; set; }
        public float SpecularPower { get; set; }
        public Texture2D Texture { get; set; }
        public Vector3 AmbientLightColor { get; set; }
        public Vector3 DiffuseColor { get; set; }
        public Vector3 EmissiveColor { get; set; }
        public Vector3 FogColor { get; set; }
        public Vector3 SpecularColor { get; set; }
        /// <summary>
        /// Only switches lighting and the three lights on, while XNA's EnableDefaultLighting also
        /// sets each light's direction and colors and the ambient color, which stay zero here.
        /// </summary>
        public void EnableDefaultLighting() { LightingEnabled = true; DirectionalLight0.Enabled = DirectionalLight1.Enabled = DirectionalLight2.Enabled = true; }
    }

    public class SpriteBatch : GraphicsResource
    {
        public SpriteBatch(GraphicsDevice graphicsDevice) { GraphicsDevice = graphicsDevice; }
        /// <summary>
        /// Begin, Draw and End record and draw nothing here, while XNA batches sprites between
        /// Begin and End and throws when Draw is called outside that pair.
        /// </summary>
        public void Begin(SpriteSortMode sortMode = SpriteSortMode.Deferred, BlendState blendState = null, SamplerState samplerState = null, DepthStencilState depthStencilState = null, RasterizerState rasterizerState = null, Effect effect = null, Matrix? transformMatrix = null) { }
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color) { }
        public void Draw(Texture2D texture, Vector2 position, Color color) { }
        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color) { }
        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth) { }
        public void End() { }
    }
}
