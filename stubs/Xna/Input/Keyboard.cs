// Stand-in for the XNA Framework 3.1: the keyboard, read from the terminal's keys (see TerminalKeys).
namespace Microsoft.Xna.Framework.Input
{
    /// <summary>The keyboard: the keys typed in the terminal, or a state a test has set.</summary>
    public static class Keyboard
    {
        private static KeyboardState? set;

        public static KeyboardState GetState()
        {
            KeyboardState? state = set;
            return state ?? TerminalKeys.ReadKeyboard();
        }

        /// <summary>For tests: the keyboard reads <paramref name="state"/> until it is set again; null goes back to the terminal.</summary>
        public static void SetState(KeyboardState? state)
        {
            set = state;
        }
    }
}
