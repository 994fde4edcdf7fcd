// Stand-in for the XNA Framework 3.1: gamepad input, the state of one pad at one moment.
namespace Microsoft.Xna.Framework.Input
{
    /// <summary>
    /// A gamepad's buttons, D-pad, thumbsticks and triggers. The default value is a pad that is not connected.
    /// </summary>
    public struct GamePadState
    {
        // How far a stick or trigger must go before it counts as a button held down.
        private const float Threshold = 0.5f;

        public GamePadState(GamePadThumbSticks thumbSticks, GamePadTriggers triggers, GamePadButtons buttons, GamePadDPad dPad)
        {
            ThumbSticks = thumbSticks;
            Triggers = triggers;
            Buttons = buttons;
            DPad = dPad;
            IsConnected = true;
        }

        public GamePadThumbSticks ThumbSticks { get; }

        public GamePadTriggers Triggers { get; }

        public GamePadButtons Buttons { get; }

        public GamePadDPad DPad { get; }

        public bool IsConnected { get; }

        public bool IsButtonDown(Buttons button)
        {
            return (Down() & button) == button;
        }

        public bool IsButtonUp(Buttons button)
        {
            return (Down() & button) == 0;
        }

        // Every button held down, with the D-pad, stick directions and triggers past the threshold.
        private Buttons Down()
        {
            Buttons down = Buttons.Down;
            down |= Pressed(DPad.Up, Input.Buttons.DPadUp) | Pressed(DPad.Down, Input.Buttons.DPadDown)
                | Pressed(DPad.Left, Input.Buttons.DPadLeft) | Pressed(DPad.Right, Input.Buttons.DPadRight);
            down |= Stick(ThumbSticks.Left, Input.Buttons.LeftThumbstickUp, Input.Buttons.LeftThumbstickDown,
                Input.Buttons.LeftThumbstickLeft, Input.Buttons.LeftThumbstickRight);
            down |= Stick(ThumbSticks.Right, Input.Buttons.RightThumbstickUp, Input.Buttons.RightThumbstickDown,
                Input.Buttons.RightThumbstickLeft, Input.Buttons.RightThumbstickRight);
            if (Triggers.Left > Threshold)
            {
                down |= Input.Buttons.LeftTrigger;
            }
            if (Triggers.Right > Threshold)
            {
                down |= Input.Buttons.RightTrigger;
            }
            return down;
        }

        private static Buttons Pressed(ButtonState state, Buttons button)
        {
            return state == ButtonState.Pressed ? button : 0;
        }

        private static Buttons Stick(Vector2 stick, Buttons up, Buttons down, Buttons left, Buttons right)
        {
            Buttons held = 0;
            if (stick.Y > Threshold)
            {
                held |= up;
            }
            if (stick.Y < -Threshold)
            {
                held |= down;
            }
            if (stick.X < -Threshold)
            {
                held |= left;
            }
            if (stick.X > Threshold)
            {
                held |= right;
            }
            return held;
        }
    }
}
