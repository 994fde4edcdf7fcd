// Stand-in for the XNA Framework 3.1: which player's controller.
namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// The four controller slots.
    /// </summary>
    public enum PlayerIndex
    {
        One,
        Two,
        Three,
        Four
    }
}
