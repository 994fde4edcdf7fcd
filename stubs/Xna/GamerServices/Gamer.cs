// Stand-in for the XNA Framework 3.1: gamer profiles (sign-in), a player's gamertag.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>A player's profile; SignedInGamers holds the profiles signed in on this machine.</summary>
    public abstract class Gamer
    {
        internal Gamer(string gamertag)
        {
            Gamertag = gamertag;
        }

        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();

        public string Gamertag { get; }
    }
}
