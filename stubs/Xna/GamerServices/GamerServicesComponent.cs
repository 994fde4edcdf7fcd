// Stand-in for the XNA Framework 3.1: the gamer services component, here a plain component with nothing to pump.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>The gamer services component: a plain game component.</summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }
}
