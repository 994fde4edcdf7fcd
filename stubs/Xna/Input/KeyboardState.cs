// Stand-in for the XNA Framework 3.1: keyboard input, the keys down at one moment.
using System;

namespace Microsoft.Xna.Framework.Input
{
    /// <summary>The keys held down on the keyboard. The default value has none down.</summary>
    public struct KeyboardState
    {
        private readonly Keys[] down;

        public KeyboardState(params Keys[] keys)
        {
            down = keys;
        }

        public bool IsKeyDown(Keys key)
        {
            return down != null && Array.IndexOf(down, key) >= 0;
        }

        public bool IsKeyUp(Keys key)
        {
            return !IsKeyDown(key);
        }
    }
}
