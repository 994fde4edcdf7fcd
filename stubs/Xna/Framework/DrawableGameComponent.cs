// Stand-in for the XNA Framework 3.1: a component drawn by the game.
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// A component that is also drawn each frame while visible, and loads its content when initialized.
    /// </summary>
    public class DrawableGameComponent : GameComponent
    {
        bool visible = true;

        /// <summary>Creates the component for a game.</summary>
        public DrawableGameComponent(Game game)
            : base(game)
        {
        }

        /// <summary>The game's graphics device.</summary>
        public GraphicsDevice GraphicsDevice
        {
            get { return Game.GraphicsDevice; }
        }

        /// <summary>Whether Draw is called.</summary>
        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        /// <summary>Components draw in increasing order, read every frame.</summary>
        public int DrawOrder { get; set; }

        /// <summary>Initializes the component and loads its content.</summary>
        public override void Initialize()
        {
            LoadContent();
        }

        /// <summary>Loads the component's content.</summary>
        protected virtual void LoadContent()
        {
        }

        /// <summary>Called each frame while visible.</summary>
        public virtual void Draw(GameTime gameTime)
        {
        }
    }
}
