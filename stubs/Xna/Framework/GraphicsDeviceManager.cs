// Stand-in for the XNA Framework 3.1: makes the game's graphics device (a plain renderer stand-in).
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Owns the game's graphics device and its back buffer size.
    /// </summary>
    public class GraphicsDeviceManager
    {
        GraphicsDevice device;

        /// <summary>Creates the manager and gives the game its device.</summary>
        public GraphicsDeviceManager(Game game)
        {
            PreferredBackBufferWidth = 800;
            PreferredBackBufferHeight = 600;
            device = new GraphicsDevice();
            ApplyChanges();
            game.GraphicsDeviceManager = this;
        }

        /// <summary>The device.</summary>
        internal GraphicsDevice GraphicsDevice
        {
            get { return device; }
        }

        /// <summary>Back buffer width that ApplyChanges sets.</summary>
        public int PreferredBackBufferWidth { get; set; }

        /// <summary>Back buffer height that ApplyChanges sets.</summary>
        public int PreferredBackBufferHeight { get; set; }

        /// <summary>Sizes the back buffer and the viewport to the preferred size.</summary>
        public void ApplyChanges()
        {
            device.PresentationParameters.BackBufferWidth = PreferredBackBufferWidth;
            device.PresentationParameters.BackBufferHeight = PreferredBackBufferHeight;
            Viewport viewport = new Viewport();
            viewport.Width = PreferredBackBufferWidth;
            viewport.Height = PreferredBackBufferHeight;
            device.Viewport = viewport;
        }
    }
}
