// Stand-in for the XNA Framework 3.1: keyboard input, the keys the game and the terminal map use.
namespace Microsoft.Xna.Framework.Input
{
    /// <summary>Keyboard keys, numbered as the PC's virtual key codes.</summary>
    public enum Keys
    {
        Enter = 13,
        Space = 32,
        Left = 37,
        Up = 38,
        Right = 39,
        Down = 40
    }
}
