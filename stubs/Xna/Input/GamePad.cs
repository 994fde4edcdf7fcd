// Stand-in for the XNA Framework 3.1: the gamepads. Pad one is driven by the terminal's keys (see TerminalKeys);
// the others are not connected. Vibration does nothing.
namespace Microsoft.Xna.Framework.Input
{
    /// <summary>The four gamepads: pad one from the terminal's keys, the others unplugged, unless a test set a state.</summary>
    public static class GamePad
    {
        private static readonly GamePadState?[] set = new GamePadState?[4];

        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            GamePadState? state = set[(int)playerIndex];
            if (state.HasValue)
            {
                return state.Value;
            }
            return playerIndex == PlayerIndex.One ? TerminalKeys.ReadPadOne() : default(GamePadState);
        }

        public static void SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
        }

        /// <summary>For tests: the pad reads <paramref name="state"/> until it is set again; null goes back to the default.</summary>
        public static void SetState(PlayerIndex playerIndex, GamePadState? state)
        {
            set[(int)playerIndex] = state;
        }
    }
}
