// Stand-in for the XNA Framework 3.1: gamer profiles (sign-in), a profile signed in on this machine.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>A local profile signed in on a pad.</summary>
    public sealed class SignedInGamer : Gamer
    {
        internal SignedInGamer(string gamertag)
            : base(gamertag)
        {
        }

        public GamerPrivileges Privileges { get; } = new GamerPrivileges();
    }
}
