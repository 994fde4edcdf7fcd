// Stand-in for the XNA Framework 3.1: the game's list of components.
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// The components of a game; one added after the game has initialized is initialized at once.
    /// </summary>
    public class GameComponentCollection : Collection<GameComponent>
    {
        internal bool InitializeOnAdd;

        /// <summary>Adds the component, initializing it when the game already has.</summary>
        protected override void InsertItem(int index, GameComponent item)
        {
            base.InsertItem(index, item);
            if (InitializeOnAdd)
                item.Initialize();
        }
    }
}
