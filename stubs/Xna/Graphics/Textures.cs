// Stand-in for the XNA Framework 3.1: blank textures (sizes only, no pixels).
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// A texture.
    /// </summary>
    public abstract class Texture
    {
    }

    /// <summary>
    /// A blank 2D texture of a given size.
    /// </summary>
    public class Texture2D : Texture
    {
        internal Texture2D(int width, int height)
        {
            Width = width;
            Height = height;
        }

        /// <summary>Width in pixels.</summary>
        public int Width { get; private set; }

        /// <summary>Height in pixels.</summary>
        public int Height { get; private set; }
    }

    /// <summary>
    /// A texture that receives a copy of the back buffer (stays blank).
    /// </summary>
    public class ResolveTexture2D : Texture2D
    {
        /// <summary>Makes a blank texture of the given size.</summary>
        public ResolveTexture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : base(width, height)
        {
        }
    }

    /// <summary>
    /// A blank cube texture.
    /// </summary>
    public class TextureCube : Texture
    {
        internal TextureCube()
        {
        }
    }
}
