using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace ObtaZo
{
  /// <summary>
  /// Value-type triangle with its edges and normal computed once, up front, for box tests.
  /// </summary>
  public struct TriangleStruct
  {
    private int index;

    private Vector3 point0;
    private Vector3 point1;
    private Vector3 point2;

    private Vector3 edge0;
    private Vector3 edge1;
    private Vector3 edge2;

    private Vector3 normal;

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
    public Vector3 P0
    {
      get
      {
        return point0;
      }
    }
    public Vector3 P1
    {
      get
      {
        return point1;
      }
    }
    public Vector3 P2
    {
      get
      {
        return point2;
      }
    }
    public TriangleStruct(Vector3 p0, Vector3 p1, Vector3 p2)
    {
      index = -1;
      point0 = p0;
      point1 = p1;
      point2 = p2;
      edge0 = point2 - point1;
      edge1 = point2 - point0;
      edge2 = point1 - point0;
      edge0.Normalize();
      edge1.Normalize();
      edge2.Normalize();
      // This normal is not unit length. Separating-axis tests only compare spans on the same axis,
      // and scaling the axis scales both spans equally, so the length does not matter.
      normal = Vector3.Cross(edge0, edge1);
    }
    /// <summary>
    /// Separating-axis test with 13 axes: the 3 box axes, the triangle normal, and the 9 products
    /// of box axis with edge. The cheap box axes come first, and the first gap found returns false.
    /// </summary>
    public bool Intersects(BoundingBox box)
    {
      bool ret;

      ret = AxisOverlap(Vector3.Right, box, this);
      if (ret == false)
      {
        return false;
      }
      ret = AxisOverlap(Vector3.Up, box, this);
      if (ret == false)
      {
        return false;
      }
      ret = AxisOverlap(Vector3.Backward, box, this);
      if (ret == false)
      {
        return false;
      }
      ret = AxisOverlap(normal, box, this);
      if (ret == false)
      {
        return false;
      }
      // When an edge is parallel to the box axis, this cross product is zero. Both spans then
      // become (0,0) and overlap, so that axis never rejects.
      ret = AxisOverlap(Vector3.Cross(Vector3.Right, edge1), box, this);
      if (ret == false)
      {
        return false;
      }
      ret = AxisOverlap(Vector3.Cross(Vector3.Right, edge0), box, this);
      if (ret == false)
      {
        return false;
      }
      ret = AxisOverlap(Vector3.Cross(Vector3.Right, edge2), box, this);
      if (ret == false)
      {
        return false;
      }
      ret = AxisOverlap(Vector3.Cross(Vector3.Up, edge1), box, this);
      if (ret == false)
      {
        return false;
      }
      ret = AxisOverlap(Vector3.Cross(Vector3.Up, edge0), box, this);
      if (ret == false)
      {
        return false;
      }
      ret = AxisOverlap(Vector3.Cross(Vector3.Up, edge2), box, this);
      if (ret == false)
      {
        return false;
      }
      ret = AxisOverlap(Vector3.Cross(Vector3.Backward, edge1), box, this);
      if (ret == false)
      {
        return false;
      }
      ret = AxisOverlap(Vector3.Cross(Vector3.Backward, edge0), box, this);
      if (ret == false)
      {
        return false;
      }
      ret = AxisOverlap(Vector3.Cross(Vector3.Backward, edge2), box, this);
      if (ret == false)
      {
        return false;
      }
      return true;
    }
    private bool AxisOverlap(Vector3 axis, BoundingBox box, TriangleStruct triangle)
    {
      float min0;
      float max0;

      float min1;
      float max1;
      Vector2 span0 = ComputeSpan(axis, box);
      min0 = span0.X;
      max0 = span0.Y;
      span0 = triangle.ComputeSpan(axis);
      min1 = span0.X;
      max1 = span0.Y;

      return SpanOverlap(min0, max0, min1, max1);

    }
    private bool SpanOverlap(float min0, float max0, float min1,
    float max1)
    {
      // Spans that only touch count as overlapping, so a triangle lying exactly on a box face
      // intersects it.
      if (min0 > max1 || min1 > max0)
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Projects the box as center ± radius, where the radius is the sum of |axis component| times
    /// the half extent. Example: min (0,0,0), max (2,4,6) on axis Right gives center 1, radius 1,
    /// span (0, 2).
    /// </summary>
    private Vector2 ComputeSpan(Vector3 axis, BoundingBox bb)
    {
      Vector2 result = new Vector2(0, 0);
      Vector3 diff = (bb.Max - bb.Min) / 2;
      float cp = Vector3.Dot(bb.Min + diff, axis);

      float boxCenterToFaceDist =
      Math.Abs(Vector3.Dot(axis, Vector3.Right)) * diff.X +
      Math.Abs(Vector3.Dot(axis, Vector3.Up)) * diff.Y +
      Math.Abs(Vector3.Dot(axis, Vector3.Backward)) * diff.Z;

      result.X = (cp - boxCenterToFaceDist);
      result.Y = (cp + boxCenterToFaceDist);

      return result;
    }
    public Vector2 ComputeSpan(Vector3 axis)
    {
      float dp = Vector3.Dot(axis, point0);
      Vector2 ret = new Vector2(dp);

      dp = Vector3.Dot(axis, point1);
      if (dp < ret.X)
      {
        ret.X = dp;
      }
      if (dp > ret.Y)
      {
        ret.Y = dp;
      }

      dp = Vector3.Dot(axis, point2);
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
  }
}
