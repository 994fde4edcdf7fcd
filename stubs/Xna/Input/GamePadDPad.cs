// Stand-in for the XNA Framework 3.1: gamepad input, the pad's D-pad in one state.
namespace Microsoft.Xna.Framework.Input
{
    /// <summary>The four directions of a gamepad's D-pad.</summary>
    public struct GamePadDPad
    {
        public GamePadDPad(ButtonState up, ButtonState down, ButtonState left, ButtonState right)
        {
            Up = up;
            Down = down;
            Left = left;
            Right = right;
        }

        public ButtonState Up { get; }

        public ButtonState Down { get; }

        public ButtonState Left { get; }

        public ButtonState Right { get; }
    }
}
