// Stand-in for the XNA Framework 3.1: the graphics device, a plain renderer stand-in (keeps state, draws nothing).
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// The graphics device: keeps the render states, viewport, vertex streams and buffers set on it
    /// and accepts every draw call without drawing.
    /// </summary>
    public class GraphicsDevice
    {
        readonly VertexStream[] vertices = { new VertexStream(), new VertexStream() };
        readonly SamplerState[] samplerStates = new SamplerState[16];

        /// <summary>The strings drawn with SpriteBatch.DrawString this frame, each with its font's asset name.</summary>
        public readonly List<string> DrawnText = new List<string>();

        internal GraphicsDevice()
        {
            RenderState = new RenderState();
            PresentationParameters = new PresentationParameters();
            for (int i = 0; i < samplerStates.Length; i++)
                samplerStates[i] = new SamplerState();
        }

        /// <summary>The render states.</summary>
        public RenderState RenderState { get; private set; }

        /// <summary>The back buffer's description.</summary>
        public PresentationParameters PresentationParameters { get; private set; }

        /// <summary>The texture sampler states, by sampler.</summary>
        public SamplerState[] SamplerStates
        {
            get { return samplerStates; }
        }

        /// <summary>The vertex streams, by stream.</summary>
        public VertexStream[] Vertices
        {
            get { return vertices; }
        }

        /// <summary>The vertex declaration in use.</summary>
        public VertexDeclaration VertexDeclaration { get; set; }

        /// <summary>The index buffer in use.</summary>
        public IndexBuffer Indices { get; set; }

        /// <summary>The viewport (the whole back buffer).</summary>
        public Viewport Viewport { get; set; }

        /// <summary>Clears the back buffer (nothing to clear here).</summary>
        public void Clear(Color color)
        {
        }

        /// <summary>Draws from the vertex streams (accepted, nothing drawn).</summary>
        public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount)
        {
        }

        /// <summary>Draws indexed from the vertex streams (accepted, nothing drawn).</summary>
        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount)
        {
        }

        /// <summary>Draws from an array of vertices (accepted, nothing drawn).</summary>
        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount) where T : struct
        {
        }

        /// <summary>Copies the back buffer into a texture (it stays blank).</summary>
        public void ResolveBackBuffer(ResolveTexture2D resolveTarget)
        {
        }
    }

    /// <summary>
    /// The device's render states, with the usual defaults.
    /// </summary>
    public class RenderState
    {
        internal RenderState()
        {
            CullMode = CullMode.CullCounterClockwiseFace;
            DepthBufferEnable = true;
            DepthBufferWriteEnable = true;
            SourceBlend = Blend.One;
            DestinationBlend = Blend.Zero;
        }

        /// <summary>Whether blending is on.</summary>
        public bool AlphaBlendEnable { get; set; }

        /// <summary>How source and destination combine.</summary>
        public BlendFunction BlendFunction { get; set; }

        /// <summary>Source blend factor.</summary>
        public Blend SourceBlend { get; set; }

        /// <summary>Destination blend factor.</summary>
        public Blend DestinationBlend { get; set; }

        /// <summary>Which faces are culled.</summary>
        public CullMode CullMode { get; set; }

        /// <summary>Whether the depth test is on.</summary>
        public bool DepthBufferEnable { get; set; }

        /// <summary>Whether depth is written.</summary>
        public bool DepthBufferWriteEnable { get; set; }

        /// <summary>Whether points are drawn as sprites.</summary>
        public bool PointSpriteEnable { get; set; }
    }

    /// <summary>
    /// A texture sampler's addressing.
    /// </summary>
    public class SamplerState
    {
        internal SamplerState()
        {
        }

        /// <summary>Addressing across.</summary>
        public TextureAddressMode AddressU { get; set; }

        /// <summary>Addressing down.</summary>
        public TextureAddressMode AddressV { get; set; }
    }

    /// <summary>
    /// A vertex stream: the buffer it reads and where.
    /// </summary>
    public class VertexStream
    {
        internal VertexStream()
        {
        }

        /// <summary>The buffer read.</summary>
        public VertexBuffer VertexBuffer { get; private set; }

        /// <summary>Where reading starts.</summary>
        public int OffsetInBytes { get; private set; }

        /// <summary>Bytes from one vertex to the next.</summary>
        public int VertexStride { get; private set; }

        /// <summary>Sets the buffer the stream reads.</summary>
        public void SetSource(VertexBuffer vertexBuffer, int offsetInBytes, int vertexStride)
        {
            VertexBuffer = vertexBuffer;
            OffsetInBytes = offsetInBytes;
            VertexStride = vertexStride;
        }
    }

    /// <summary>
    /// The back buffer's size and format.
    /// </summary>
    public class PresentationParameters
    {
        internal PresentationParameters()
        {
        }

        /// <summary>Back buffer width.</summary>
        public int BackBufferWidth { get; internal set; }

        /// <summary>Back buffer height.</summary>
        public int BackBufferHeight { get; internal set; }

        /// <summary>Back buffer format.</summary>
        public SurfaceFormat BackBufferFormat { get; internal set; }
    }

    /// <summary>
    /// The area drawn to; on a PC the title-safe area is all of it.
    /// </summary>
    public struct Viewport
    {
        /// <summary>Width in pixels.</summary>
        public int Width { get; set; }

        /// <summary>Height in pixels.</summary>
        public int Height { get; set; }

        /// <summary>Width over height.</summary>
        public float AspectRatio
        {
            get { return (float)Width / Height; }
        }

        /// <summary>The area sure to be seen: the whole viewport.</summary>
        public Rectangle TitleSafeArea
        {
            get { return new Rectangle(0, 0, Width, Height); }
        }
    }
}
