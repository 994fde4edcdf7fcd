// Stand-in for the XNA Framework 3.1: plane maths (real).
namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// A mutable plane: the points p with Dot(Normal, p) + D = 0.
    /// </summary>
    public struct Plane
    {
        public Vector3 Normal;
        public float D;

        /// <summary>
        /// The plane through three points; unit normal Cross(point2 - point1, point3 - point1).
        /// </summary>
        public Plane(Vector3 point1, Vector3 point2, Vector3 point3)
        {
            Normal = Vector3.Cross(point2 - point1, point3 - point1);
            Normal.Normalize();
            D = -Vector3.Dot(Normal, point1);
        }

        public float DotNormal(Vector3 value)
        {
            return Vector3.Dot(Normal, value);
        }
    }
}
