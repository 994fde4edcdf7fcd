// Stand-in for the XNA Framework 3.1: 2D vector maths (real).
namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// A mutable 2D vector (screen positions and sizes).
    /// </summary>
    public struct Vector2
    {
        public float X;
        public float Y;

        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }

        public Vector2(float value)
            : this(value, value)
        {
        }

        public static Vector2 Zero
        {
            get { return new Vector2(0f); }
        }

        public static Vector2 operator *(Vector2 v, float s)
        {
            return new Vector2(v.X * s, v.Y * s);
        }

        public static Vector2 operator *(float s, Vector2 v)
        {
            return v * s;
        }
    }
}
