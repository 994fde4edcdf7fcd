// Stand-in for the XNA Framework 3.1: gamepad input, the state of one button.
namespace Microsoft.Xna.Framework.Input
{
    /// <summary>Whether a gamepad button is up or down.</summary>
    public enum ButtonState
    {
        Released,
        Pressed
    }
}
