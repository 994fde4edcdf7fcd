using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace ObtaZo
{
  /// <summary>
  /// Reads three Vector3 values in order p0, p1, p2. The writer must emit them in that same order.
  /// </summary>
  public class TriangleTypeReader : ContentTypeReader<Triangle>
  {
    protected override Triangle Read(ContentReader input, Triangle existingInstance)
    {
      Vector3 point0 = input.ReadObject<Vector3>();
      Vector3 point1 = input.ReadObject<Vector3>();
      Vector3 point2 = input.ReadObject<Vector3>();
      return new Triangle(point0, point1, point2);
    }
  }
}
