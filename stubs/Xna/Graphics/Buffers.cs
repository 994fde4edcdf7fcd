// Stand-in for the XNA Framework 3.1: vertex and index buffers that really keep their data, and vertex declarations.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// A resource of the graphics device; disposing it keeps its data (nothing to free here).
    /// </summary>
    public abstract class GraphicsResource : IDisposable
    {
        /// <summary>Releases the resource.</summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Copies elements to and from a buffer's bytes.
    /// </summary>
    static class BufferData
    {
        /// <summary>Writes elementCount elements from startIndex, one every stride bytes from offsetInBytes.</summary>
        internal static void Write<T>(byte[] bytes, int offsetInBytes, T[] data, int startIndex, int elementCount, int stride) where T : struct
        {
            int size = Unsafe.SizeOf<T>();
            if (stride == 0)
                stride = size;
            ReadOnlySpan<byte> source = MemoryMarshal.AsBytes(data.AsSpan(startIndex, elementCount));
            for (int i = 0; i < elementCount; i++)
                source.Slice(i * size, size).CopyTo(bytes.AsSpan(offsetInBytes + i * stride));
        }

        /// <summary>Fills data from the start of the buffer.</summary>
        internal static void Read<T>(byte[] bytes, T[] data) where T : struct
        {
            Span<byte> target = MemoryMarshal.AsBytes(data.AsSpan());
            int count = Math.Min(target.Length, bytes.Length);
            bytes.AsSpan(0, count).CopyTo(target);
        }
    }

    /// <summary>
    /// A buffer of vertices, kept as bytes.
    /// </summary>
    public class VertexBuffer : GraphicsResource
    {
        internal readonly byte[] Bytes;

        /// <summary>Makes a buffer of sizeInBytes zero bytes.</summary>
        public VertexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage)
        {
            Bytes = new byte[sizeInBytes];
        }

        /// <summary>Size of the buffer.</summary>
        public int SizeInBytes
        {
            get { return Bytes.Length; }
        }

        /// <summary>Copies the vertices to the start of the buffer.</summary>
        public void SetData<T>(T[] data) where T : struct
        {
            BufferData.Write(Bytes, 0, data, 0, data.Length, 0);
        }

        /// <summary>Copies vertices from the start of the buffer.</summary>
        public void GetData<T>(T[] data) where T : struct
        {
            BufferData.Read(Bytes, data);
        }
    }

    /// <summary>
    /// A vertex buffer rewritten every frame.
    /// </summary>
    public class DynamicVertexBuffer : VertexBuffer
    {
        /// <summary>Makes a buffer of sizeInBytes zero bytes.</summary>
        public DynamicVertexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage)
            : base(graphicsDevice, sizeInBytes, usage)
        {
        }

        /// <summary>Whether the device lost the data (it never does here).</summary>
        public bool IsContentLost
        {
            get { return false; }
        }

        /// <summary>Copies elementCount vertices from startIndex, one every vertexStride bytes from offsetInBytes.</summary>
        public void SetData<T>(int offsetInBytes, T[] data, int startIndex, int elementCount, int vertexStride, SetDataOptions options) where T : struct
        {
            BufferData.Write(Bytes, offsetInBytes, data, startIndex, elementCount, vertexStride);
        }
    }

    /// <summary>
    /// A buffer of 16-bit indices, kept as bytes.
    /// </summary>
    public class IndexBuffer : GraphicsResource
    {
        readonly byte[] bytes;

        /// <summary>Makes a buffer of sizeInBytes zero bytes.</summary>
        public IndexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage, IndexElementSize elementSize)
        {
            bytes = new byte[sizeInBytes];
        }

        /// <summary>Makes a buffer for elementCount indices of the given type.</summary>
        public IndexBuffer(GraphicsDevice graphicsDevice, Type indexType, int elementCount, BufferUsage usage)
        {
            bytes = new byte[Marshal.SizeOf(indexType) * elementCount];
        }

        /// <summary>Size of the buffer.</summary>
        public int SizeInBytes
        {
            get { return bytes.Length; }
        }

        /// <summary>Copies the indices to the start of the buffer.</summary>
        public void SetData<T>(T[] data) where T : struct
        {
            BufferData.Write(bytes, 0, data, 0, data.Length, 0);
        }

        /// <summary>Copies indices from the start of the buffer.</summary>
        public void GetData<T>(T[] data) where T : struct
        {
            BufferData.Read(bytes, data);
        }
    }

    /// <summary>
    /// One element of a vertex: where it is and what it means.
    /// </summary>
    public struct VertexElement
    {
        /// <summary>Describes an element.</summary>
        public VertexElement(short stream, short offset, VertexElementFormat elementFormat, VertexElementMethod elementMethod, VertexElementUsage elementUsage, byte usageIndex)
        {
            Stream = stream;
            Offset = offset;
            VertexElementFormat = elementFormat;
            VertexElementMethod = elementMethod;
            VertexElementUsage = elementUsage;
            UsageIndex = usageIndex;
        }

        /// <summary>Vertex stream read.</summary>
        public short Stream { get; private set; }

        /// <summary>Offset in the vertex.</summary>
        public short Offset { get; private set; }

        /// <summary>Data type.</summary>
        public VertexElementFormat VertexElementFormat { get; private set; }

        /// <summary>Tessellation method.</summary>
        public VertexElementMethod VertexElementMethod { get; private set; }

        /// <summary>Meaning.</summary>
        public VertexElementUsage VertexElementUsage { get; private set; }

        /// <summary>Index among elements of the same meaning.</summary>
        public byte UsageIndex { get; private set; }
    }

    /// <summary>
    /// The layout of a vertex: its elements.
    /// </summary>
    public class VertexDeclaration : GraphicsResource
    {
        readonly VertexElement[] elements;

        /// <summary>Makes a declaration of the elements.</summary>
        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements)
        {
            this.elements = (VertexElement[])elements.Clone();
        }

        /// <summary>A copy of the elements.</summary>
        public VertexElement[] GetVertexElements()
        {
            return (VertexElement[])elements.Clone();
        }
    }
}
