// Stand-in for the XNA Framework 3.1: gamer profiles (sign-in), the profiles signed in per pad.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>The signed-in profiles: one local profile on pad one, named by the user's login; none on the other pads.</summary>
    public sealed class SignedInGamerCollection
    {
        private readonly SignedInGamer padOne = new SignedInGamer(Environment.UserName);

        internal SignedInGamerCollection()
        {
        }

        public SignedInGamer this[PlayerIndex playerIndex]
        {
            get { return playerIndex == PlayerIndex.One ? padOne : null; }
        }
    }
}
