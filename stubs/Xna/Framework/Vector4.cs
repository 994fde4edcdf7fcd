// Stand-in for the XNA Framework 3.1: 4D vector (colours and shader values).
namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// A mutable 4D vector.
    /// </summary>
    public struct Vector4
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Vector4(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        public Vector4(Vector3 xyz, float w)
            : this(xyz.X, xyz.Y, xyz.Z, w)
        {
        }

        public Vector4(float value)
            : this(value, value, value, value)
        {
        }
    }
}
