// Stand-in for the XNA Framework 3.1: ray (origin and direction).
namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// A mutable ray from Position along Direction.
    /// </summary>
    public struct Ray
    {
        public Vector3 Position;
        public Vector3 Direction;

        public Ray(Vector3 position, Vector3 direction)
        {
            Position = position;
            Direction = direction;
        }
    }
}
