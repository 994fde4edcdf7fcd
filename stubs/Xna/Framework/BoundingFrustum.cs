// Stand-in for the XNA Framework 3.1: view frustum from a view * projection matrix (real).
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// The volume a view * projection matrix sees: its 6 planes and 8 corners.
    /// </summary>
    public class BoundingFrustum
    {
        // Corner indices of each face, in order around the face. Corner i sits at clip-space
        // x = (i & 1) != 0 ? 1 : -1, y = (i & 2) != 0 ? 1 : -1, z = (i & 4) != 0 ? 1 (far) : 0 (near).
        private static readonly int[][] Faces =
        {
            new[] { 0, 1, 3, 2 }, new[] { 4, 5, 7, 6 }, new[] { 0, 2, 6, 4 },
            new[] { 1, 3, 7, 5 }, new[] { 0, 1, 5, 4 }, new[] { 2, 3, 7, 6 }
        };

        private Matrix matrix;
        private readonly Plane[] planes = new Plane[6];
        private readonly Vector3[] corners = new Vector3[8];

        public BoundingFrustum(Matrix value)
        {
            Matrix = value;
        }

        /// <summary>
        /// The view * projection matrix; setting it rebuilds the planes and corners.
        /// </summary>
        public Matrix Matrix
        {
            get
            {
                return matrix;
            }
            set
            {
                matrix = value;
                Matrix m = value;
                // A point p is inside when its clip coordinates c = (p, 1) · M satisfy
                // -c.w <= c.x <= c.w, -c.w <= c.y <= c.w and 0 <= c.z <= c.w: one plane each,
                // made from the matrix columns; normals point inwards.
                planes[0] = MakePlane(m.M14 + m.M11, m.M24 + m.M21, m.M34 + m.M31, m.M44 + m.M41); // left
                planes[1] = MakePlane(m.M14 - m.M11, m.M24 - m.M21, m.M34 - m.M31, m.M44 - m.M41); // right
                planes[2] = MakePlane(m.M14 + m.M12, m.M24 + m.M22, m.M34 + m.M32, m.M44 + m.M42); // bottom
                planes[3] = MakePlane(m.M14 - m.M12, m.M24 - m.M22, m.M34 - m.M32, m.M44 - m.M42); // top
                planes[4] = MakePlane(m.M13, m.M23, m.M33, m.M43); // near
                planes[5] = MakePlane(m.M14 - m.M13, m.M24 - m.M23, m.M34 - m.M33, m.M44 - m.M43); // far
                Matrix inv = Matrix.Invert(value);
                for (int i = 0; i < 8; i++)
                {
                    float x = (i & 1) != 0 ? 1f : -1f;
                    float y = (i & 2) != 0 ? 1f : -1f;
                    float z = (i & 4) != 0 ? 1f : 0f;
                    float w = x * inv.M14 + y * inv.M24 + z * inv.M34 + inv.M44;
                    corners[i] = Vector3.Transform(new Vector3(x, y, z), inv) / w;
                }
            }
        }

        /// <summary>
        /// The distance from a point to the frustum: 0 inside, else to the nearest face.
        /// </summary>
        internal float Distance(Vector3 point)
        {
            bool inside = true;
            foreach (Plane plane in planes)
            {
                inside &= plane.DotNormal(point) + plane.D >= 0f;
            }
            if (inside)
            {
                return 0f;
            }
            float best = float.MaxValue;
            foreach (int[] face in Faces)
            {
                best = Math.Min(best, DistanceToFace(point, face));
            }
            return best;
        }

        private float DistanceToFace(Vector3 point, int[] face)
        {
            Vector3 a = corners[face[0]];
            Vector3 normal = Vector3.Cross(corners[face[1]] - a, corners[face[2]] - a);
            normal.Normalize();
            float height = Vector3.Dot(normal, point - a);
            Vector3 projected = point - normal * height;
            int positive = 0;
            float best = float.MaxValue;
            for (int i = 0; i < 4; i++)
            {
                Vector3 p = corners[face[i]];
                Vector3 q = corners[face[(i + 1) % 4]];
                if (Vector3.Dot(Vector3.Cross(q - p, projected - p), normal) >= 0f)
                {
                    positive++;
                }
                Vector3 edge = q - p;
                float t = Math.Clamp(Vector3.Dot(point - p, edge) / Vector3.Dot(edge, edge), 0f, 1f);
                best = Math.Min(best, Vector3.Distance(point, p + edge * t));
            }
            // The projection lies inside the (convex) face when it is on the same side of all edges.
            return positive == 0 || positive == 4 ? Math.Abs(height) : best;
        }

        private static Plane MakePlane(float a, float b, float c, float d)
        {
            Plane plane;
            plane.Normal = new Vector3(a, b, c);
            float length = plane.Normal.Length();
            plane.Normal /= length;
            plane.D = d / length;
            return plane;
        }
    }
}
