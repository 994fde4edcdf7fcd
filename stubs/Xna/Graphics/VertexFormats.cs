// Stand-in for the XNA Framework 3.1: the vertex structures the game and the model placeholder use.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// A vertex with a position and a texture coordinate.
    /// </summary>
    public struct VertexPositionTexture
    {
        /// <summary>Size of a vertex.</summary>
        public const int SizeInBytes = 20;

        /// <summary>The layout: position, then texture coordinate.</summary>
        public static readonly VertexElement[] VertexElements =
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement(0, 12, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0),
        };

        /// <summary>Position.</summary>
        public Vector3 Position;

        /// <summary>Texture coordinate.</summary>
        public Vector2 TextureCoordinate;

        /// <summary>Makes a vertex.</summary>
        public VertexPositionTexture(Vector3 position, Vector2 textureCoordinate)
        {
            Position = position;
            TextureCoordinate = textureCoordinate;
        }
    }

    /// <summary>
    /// A vertex with a position, a color and a texture coordinate.
    /// </summary>
    public struct VertexPositionColorTexture
    {
        /// <summary>Position.</summary>
        public Vector3 Position;

        /// <summary>Color.</summary>
        public Color Color;

        /// <summary>Texture coordinate.</summary>
        public Vector2 TextureCoordinate;

        /// <summary>Makes a vertex.</summary>
        public VertexPositionColorTexture(Vector3 position, Color color, Vector2 textureCoordinate)
        {
            Position = position;
            Color = color;
            TextureCoordinate = textureCoordinate;
        }
    }

    /// <summary>
    /// A vertex with a position, a normal and a texture coordinate (the layout of model vertices).
    /// </summary>
    public struct VertexPositionNormalTexture
    {
        /// <summary>Size of a vertex.</summary>
        public const int SizeInBytes = 32;

        internal static readonly VertexElement[] VertexElements =
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement(0, 12, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Normal, 0),
            new VertexElement(0, 24, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0),
        };

        /// <summary>Position.</summary>
        public Vector3 Position;

        /// <summary>Normal.</summary>
        public Vector3 Normal;

        /// <summary>Texture coordinate.</summary>
        public Vector2 TextureCoordinate;

        /// <summary>Makes a vertex.</summary>
        public VertexPositionNormalTexture(Vector3 position, Vector3 normal, Vector2 textureCoordinate)
        {
            Position = position;
            Normal = normal;
            TextureCoordinate = textureCoordinate;
        }
    }
}
