using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ObtaZo
{
  /// <summary>
  /// Triangle that computes its plane and unit edges lazily, on first use of Normal, Edges or
  /// CheckCollision. The points are fixed at construction, so the cached plane never goes stale.
  /// </summary>
  public class Triangle : IDisposable
  {
    private bool initialized;
    private Vector3[] points;
    private Vector3[] edges;
    private bool disposed;
    private float rayPointToPlaneDist;
    private Plane trianglePlane;
    private int index = -1;
    private object tag;

    public object Tag
    {
      get
      {
        return tag;
      }
      set
      {
        tag = value;
      }
    }
    public int Index
    {
      get
      {
        return index;
      }

      set
      {
        index = value;
      }
    }
    public Vector3[] Points
    {
      get
      {
        return points;
      }
    }
    public Vector3 P0
    {
      get
      {
        return points[0];
      }
    }
    public Vector3 P1
    {
      get
      {
        return points[1];
      }
    }
    public Vector3 P2
    {
      get
      {
        return points[2];
      }
    }
    public Vector3 Normal
    {
      get
      {
        if (!initialized)
        {
          // Deferred so that triangles which are only stored or loaded never pay for the plane and
          // edge setup.
          Init();
        }
        return trianglePlane.Normal;
      }
    }
    public Vector3[] Edges
    {
      get
      {
        if (!initialized)
        {
          Init();
        }
        return edges;
      }
    }
    public Triangle(Vector3 p0, Vector3 p1, Vector3 p2)
    {
      points = new Vector3[3];
      points[0] = p0;
      points[1] = p1;
      points[2] = p2;
    }
    /// <summary>
    /// Builds the plane and the unit edges. The edge order matches TriangleStruct: edge0 = p2-p1,
    /// edge1 = p2-p0, edge2 = p1-p0.
    /// </summary>
    private void Init()
    {
      trianglePlane = new Plane(points[0], points[1], points[2]);
      // Plane is a struct, so this normalizes the cached plane's own Normal field in place.
      trianglePlane.Normal.Normalize();
      
      edges = new Vector3[3];
      edges[0] = points[2] - points[1];
      edges[1] = points[2] - points[0];
      edges[2] = points[1] - points[0];
      edges[0].Normalize();
      edges[1].Normalize();
      edges[2].Normalize();

      initialized = true;
    }
    /// <summary>
    /// Returns the triangle's projection onto axis as (min, max) in X and Y. Example: axis (1,0,0)
    /// with x values 3, -1, 2 gives (-1, 3).
    /// </summary>
    public Vector2 ComputeSpan(Vector3 axis)
    {
      float dp = Vector3.Dot(axis, points[0]);
      Vector2 ret = new Vector2(dp);

      dp = Vector3.Dot(axis, points[1]);
      if (dp < ret.X)
      {
        ret.X = dp;
      }
      if (dp > ret.Y)
      {
        ret.Y = dp;
      }

      dp = Vector3.Dot(axis, points[2]);
      if (dp < ret.X)
      {
        ret.X = dp;
      }
      if (dp > ret.Y)
      {
        ret.Y = dp;
      }
      return ret;
    }
    /// <summary>
    /// Returns null on a miss. A hit needs a positive ray parameter, a point strictly inside the
    /// triangle, and a distance within [minDistance, maxDistance], bounds included.
    /// </summary>
    public TriangleCollision CheckCollision(Ray ray, float minDistance, float maxDistance)
    {
      if (!initialized)
      {
        Init();
      }
      // Reset so the field never holds the value from an earlier ray.
      rayPointToPlaneDist = float.MaxValue;
      float ints = RayPlaneIntersection(ray, trianglePlane);

      Vector3 intPoint = ray.Position + ints * ray.Direction;
      // Measured in world units. It equals ints only when ray.Direction has unit length.
      float dist = Vector3.Distance(ray.Position, intPoint);

      // ints > 0 rejects planes behind the ray origin and a hit exactly at the origin.
      if (ints > 0 && PointInsideTriangle(P0, P1, P2, intPoint) && dist >= minDistance
          && dist <= maxDistance)
      {
        return new TriangleCollision(dist, intPoint);
      }
      return null;
    }
    /// <summary>
    /// Returns the ray parameter t at which the ray meets the plane. A ray parallel to the plane
    /// divides by zero, giving an infinite or NaN t.
    /// </summary>
    private float RayPlaneIntersection(Ray ray, Plane plane)
    {
      float cop = -plane.DotNormal(ray.Position);
      rayPointToPlaneDist = cop - plane.D;
      float cos = Vector3.Dot(plane.Normal, ray.Direction);
      return rayPointToPlaneDist / cos;
    }
    private bool PointInsideTriangle(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 point)
    {
      // Catches the NaN point produced by a parallel ray whose origin lies in the plane.
      if (float.IsNaN(point.X))
      {
        return false;
      }
      Vector3 a = (point - p0);
      Vector3 b = (p1 - p0);
      Vector3 c = Vector3.Cross(a, b);
      Vector3 d = (point - p1);
      Vector3 e = (p2 - p1);
      Vector3 f = Vector3.Cross(d, e);
      Vector3 g = (point - p2);
      Vector3 h = (p0 - p2);
      Vector3 i = Vector3.Cross(g, h);

      // The point is inside when all three edge cross products face the same way. A point exactly
      // on an edge gives a zero cross product and a dot product of 0, so it counts as outside.
      if (CompareSigns(c, f) && CompareSigns(c, i))
      {
        return true;
      }
      return false;
    }
    private bool CompareSigns(Vector3 first, Vector3 second)
    {
      if (Vector3.Dot(first, second) > 0)
      {
        return true;
      }
      return false;
    }
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    private void Dispose(bool disposing)
    {
      if (!disposed)
      {
        if (disposing)
        {
          if (points != null)
          {
            points = null;
          }
          if (edges != null)
          {
            edges = null;
          }
        }

        disposed = true;
      }
    }
  }
}
