// Stand-in for the XNA Framework 3.1: the binary reader that content type readers read from.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Content
{
    /// <summary>
    /// Reads content data from a stream (little-endian, as BinaryReader).
    /// </summary>
    public sealed class ContentReader : BinaryReader
    {
        /// <summary>
        /// Makes a reader over the given stream.
        /// </summary>
        public ContentReader(Stream input)
            : base(input)
        {
        }

        /// <summary>
        /// Reads an object of type T; a Vector3 is three floats X, Y, Z.
        /// </summary>
        public T ReadObject<T>()
        {
            if (typeof(T) == typeof(Vector3))
            {
                object v = new Vector3(ReadSingle(), ReadSingle(), ReadSingle());
                return (T)v;
            }
            throw new NotSupportedException("ContentReader.ReadObject: no reader for " + typeof(T).Name);
        }
    }
}
