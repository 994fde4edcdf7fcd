// Stand-in for the XNA Framework 3.1: a component updated by the game.
namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// A part of the game that is updated each step while enabled.
    /// </summary>
    public class GameComponent
    {
        bool enabled = true;

        /// <summary>Creates the component for a game.</summary>
        public GameComponent(Game game)
        {
            Game = game;
        }

        /// <summary>The game the component belongs to.</summary>
        public Game Game { get; private set; }

        /// <summary>Whether Update is called.</summary>
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        /// <summary>Components update in increasing order.</summary>
        public int UpdateOrder { get; set; }

        /// <summary>Called once, when the game initializes the component.</summary>
        public virtual void Initialize()
        {
        }

        /// <summary>Called each step while enabled.</summary>
        public virtual void Update(GameTime gameTime)
        {
        }
    }
}
