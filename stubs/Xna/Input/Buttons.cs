// Stand-in for the XNA Framework 3.1: gamepad input, the buttons of a pad.
using System;

namespace Microsoft.Xna.Framework.Input
{
    /// <summary>The buttons of a gamepad, with stick directions and triggers counted as buttons.</summary>
    [Flags]
    public enum Buttons
    {
        A = 1 << 0,
        B = 1 << 1,
        X = 1 << 2,
        Y = 1 << 3,
        Back = 1 << 4,
        Start = 1 << 5,
        BigButton = 1 << 6,
        LeftShoulder = 1 << 7,
        RightShoulder = 1 << 8,
        LeftStick = 1 << 9,
        RightStick = 1 << 10,
        DPadUp = 1 << 11,
        DPadDown = 1 << 12,
        DPadLeft = 1 << 13,
        DPadRight = 1 << 14,
        LeftThumbstickUp = 1 << 15,
        LeftThumbstickDown = 1 << 16,
        LeftThumbstickLeft = 1 << 17,
        LeftThumbstickRight = 1 << 18,
        RightThumbstickUp = 1 << 19,
        RightThumbstickDown = 1 << 20,
        RightThumbstickLeft = 1 << 21,
        RightThumbstickRight = 1 << 22,
        LeftTrigger = 1 << 23,
        RightTrigger = 1 << 24
    }
}
