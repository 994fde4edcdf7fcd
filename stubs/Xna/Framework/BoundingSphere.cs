// Stand-in for the XNA Framework 3.1: bounding sphere with its tests (real).
namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// A mutable sphere: Center and Radius.
    /// </summary>
    public struct BoundingSphere
    {
        public Vector3 Center;
        public float Radius;

        public BoundingSphere(Vector3 center, float radius)
        {
            Center = center;
            Radius = radius;
        }

        /// <summary>
        /// True when the spheres touch or overlap.
        /// </summary>
        public bool Intersects(BoundingSphere sphere)
        {
            Vector3 d = sphere.Center - Center;
            float r = Radius + sphere.Radius;
            return Vector3.Dot(d, d) <= r * r;
        }

        public bool Intersects(BoundingBox box)
        {
            return box.Intersects(this);
        }

        public bool Intersects(BoundingFrustum frustum)
        {
            return frustum.Distance(Center) <= Radius;
        }

        /// <summary>
        /// Contains when the other sphere lies wholly inside this one, Disjoint when they don't meet.
        /// </summary>
        public ContainmentType Contains(BoundingSphere sphere)
        {
            float distance = Vector3.Distance(Center, sphere.Center);
            if (distance > Radius + sphere.Radius)
            {
                return ContainmentType.Disjoint;
            }
            return distance + sphere.Radius <= Radius ? ContainmentType.Contains : ContainmentType.Intersects;
        }
    }
}
