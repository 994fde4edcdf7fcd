using Microsoft.Xna.Framework;

namespace ObtaZo
{
  /// <summary>
  /// Result of a ray hit: the distance from the ray origin and the world-space point where the ray
  /// met the triangle.
  /// </summary>
  public class TriangleCollision
  {
    private float distance;
    private Vector3 intersectionPoint;
    
    public float Distance
    {
      get
      {
        return distance;
      }
    }
    public Vector3 IntersectionPoint
    {
      get
      {
        return intersectionPoint;
      }
    }
    public TriangleCollision(float distance, Vector3 intersectionPoint)
    {
      this.distance = distance;
      this.intersectionPoint = intersectionPoint;
    }
  }
}
