// Stand-in for the XNA Framework 3.1: integer rectangle (screen areas).
namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// A mutable integer rectangle: X, Y of the top-left corner, Width, Height.
    /// </summary>
    public struct Rectangle
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;

        public Rectangle(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public int Left
        {
            get { return X; }
        }

        public int Top
        {
            get { return Y; }
        }

        public int Bottom
        {
            get { return Y + Height; }
        }
    }
}
