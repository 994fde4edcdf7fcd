// Stand-in for the XNA Framework 3.1: gamepad one and the keyboard as keys typed in the terminal.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.Xna.Framework.Input
{
    /// <summary>
    /// Reads the terminal's keys on a background thread, once input is first asked for and only when standard input
    /// is a terminal. A key counts as held from its press until HoldMilliseconds after its last repeat. The map:
    /// arrows = left stick, D-pad and arrow keys; Space = Space; Enter = Start (and Enter); a b x y = those buttons;
    /// Tab = Back; q e = left / right shoulder; z c = left / right trigger.
    /// </summary>
    internal static class TerminalKeys
    {
        private const long HoldMilliseconds = 150;

        private static readonly (ConsoleKey Key, Buttons Button)[] buttonMap =
        {
            (ConsoleKey.A, Buttons.A),
            (ConsoleKey.B, Buttons.B),
            (ConsoleKey.X, Buttons.X),
            (ConsoleKey.Y, Buttons.Y),
            (ConsoleKey.Enter, Buttons.Start),
            (ConsoleKey.Tab, Buttons.Back),
            (ConsoleKey.Q, Buttons.LeftShoulder),
            (ConsoleKey.E, Buttons.RightShoulder)
        };

        private static readonly (ConsoleKey Key, Keys KeyboardKey)[] keyMap =
        {
            (ConsoleKey.LeftArrow, Keys.Left),
            (ConsoleKey.RightArrow, Keys.Right),
            (ConsoleKey.UpArrow, Keys.Up),
            (ConsoleKey.DownArrow, Keys.Down),
            (ConsoleKey.Spacebar, Keys.Space),
            (ConsoleKey.Enter, Keys.Enter)
        };

        private static readonly object sync = new object();
        private static readonly Dictionary<ConsoleKey, long> lastSeen = new Dictionary<ConsoleKey, long>();
        private static bool started;

        public static GamePadState ReadPadOne()
        {
            bool left = Held(ConsoleKey.LeftArrow);
            bool right = Held(ConsoleKey.RightArrow);
            bool up = Held(ConsoleKey.UpArrow);
            bool down = Held(ConsoleKey.DownArrow);
            Buttons buttons = 0;
            foreach ((ConsoleKey key, Buttons button) in buttonMap)
            {
                if (Held(key))
                {
                    buttons |= button;
                }
            }
            Vector2 stick = new Vector2((right ? 1 : 0) - (left ? 1 : 0), (up ? 1 : 0) - (down ? 1 : 0));
            return new GamePadState(
                new GamePadThumbSticks(stick, Vector2.Zero),
                new GamePadTriggers(Held(ConsoleKey.Z) ? 1 : 0, Held(ConsoleKey.C) ? 1 : 0),
                new GamePadButtons(buttons),
                new GamePadDPad(State(up), State(down), State(left), State(right)));
        }

        public static KeyboardState ReadKeyboard()
        {
            List<Keys> down = new List<Keys>();
            foreach ((ConsoleKey key, Keys keyboardKey) in keyMap)
            {
                if (Held(key))
                {
                    down.Add(keyboardKey);
                }
            }
            return new KeyboardState(down.ToArray());
        }

        private static ButtonState State(bool held)
        {
            return held ? ButtonState.Pressed : ButtonState.Released;
        }

        private static bool Held(ConsoleKey key)
        {
            lock (sync)
            {
                if (!started)
                {
                    started = true;
                    if (!Console.IsInputRedirected)
                    {
                        new Thread(Read) { IsBackground = true, Name = "Terminal keys" }.Start();
                    }
                }
                return lastSeen.TryGetValue(key, out long seen) && Environment.TickCount64 - seen <= HoldMilliseconds;
            }
        }

        private static void Read()
        {
            try
            {
                while (true)
                {
                    ConsoleKey key = Console.ReadKey(true).Key;
                    lock (sync)
                    {
                        lastSeen[key] = Environment.TickCount64;
                    }
                }
            }
            catch (InvalidOperationException)
            {
                // The terminal went away: no more keys.
            }
        }
    }
}
