// Stand-in for the XNA Framework 3.1: rotation quaternions (real, through System.Numerics).
using Num = System.Numerics;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// A mutable rotation quaternion (X, Y, Z vector part, W scalar part).
    /// </summary>
    public struct Quaternion
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        private Quaternion(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        public static Quaternion Identity
        {
            get { return new Quaternion(0f, 0f, 0f, 1f); }
        }

        public static Quaternion CreateFromAxisAngle(Vector3 axis, float angle)
        {
            return From(Num.Quaternion.CreateFromAxisAngle(new Num.Vector3(axis.X, axis.Y, axis.Z), angle));
        }

        /// <summary>
        /// The product q1 · q2: as a rotation, q2 applied first, then q1.
        /// </summary>
        public static Quaternion operator *(Quaternion q1, Quaternion q2)
        {
            return From(q1.ToNumerics() * q2.ToNumerics());
        }

        internal Num.Quaternion ToNumerics()
        {
            return new Num.Quaternion(X, Y, Z, W);
        }

        private static Quaternion From(Num.Quaternion q)
        {
            return new Quaternion(q.X, q.Y, q.Z, q.W);
        }
    }
}
