// Stand-in for the XNA Framework 3.1: gamepad input, the pad's buttons in one state.
namespace Microsoft.Xna.Framework.Input
{
    /// <summary>The buttons held down on a gamepad.</summary>
    public struct GamePadButtons
    {
        internal readonly Buttons Down;

        public GamePadButtons(Buttons buttons)
        {
            Down = buttons;
        }

        public ButtonState A
        {
            get { return Get(Buttons.A); }
        }

        public ButtonState B
        {
            get { return Get(Buttons.B); }
        }

        public ButtonState Start
        {
            get { return Get(Buttons.Start); }
        }

        public ButtonState LeftShoulder
        {
            get { return Get(Buttons.LeftShoulder); }
        }

        public ButtonState RightShoulder
        {
            get { return Get(Buttons.RightShoulder); }
        }

        private ButtonState Get(Buttons button)
        {
            return (Down & button) != 0 ? ButtonState.Pressed : ButtonState.Released;
        }
    }
}
