// Stand-in for the XNA Framework 3.1: gamer profiles (sign-in), what a profile may do.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>What a signed-in profile may do: the local profile may purchase.</summary>
    public sealed class GamerPrivileges
    {
        internal GamerPrivileges()
        {
        }

        public bool AllowPurchaseContent
        {
            get { return true; }
        }
    }
}
