using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;


namespace RENNOTIA
{
  /// <summary>
  /// Defines a primitive with position and nothing else.
  /// </summary>
  public struct VertexPosition
  {
    /// <summary>
    /// The position of this vertex.
    /// </summary>
    public Vector3 Position;

    /// <summary>
    /// Initializes a new instance of the <see cref="VertexPosition"/> struct.
    /// </summary>
    /// <param name="position">The position of the vertex.</param>
    public VertexPosition(Vector3 position)
    {
      this.Position = position;
    }

    /// <summary>
    /// The description of the vertex to the video card.
    /// </summary>
    public static readonly VertexElement[] VertexElements = new VertexElement[]
    {
      new VertexElement
      (
        0,  // Stream
        0,  // Offset
        VertexElementFormat.Vector3,  // Type
        VertexElementMethod.Default,  // Method
        VertexElementUsage.Position,  // Usage
        0   // Usage Index
      )
    };

    /// <summary>
    /// The size in bytes of this vertex type. Can be used for spwacing elements,
    /// which will be passed to DX.
    /// </summary>
    public static readonly int SizeInBytes = sizeof(float) * 3;
  }
}
