using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using RENNOTIA;
using Xunit;

// The game tests share the stand-in's pad, keyboard, trial flag and save folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests.Game
{
    /// <summary>
    /// Drives a ShipGame frame by frame through the stand-in's pad one, with its own save folder.
    /// </summary>
    class GameDriver : IDisposable
    {
        public readonly ShipGame Game = new ShipGame();
        public readonly string SaveRoot = Path.Combine(Path.GetTempPath(), "rennotia-tests-" + Guid.NewGuid().ToString("N"));

        public GameDriver(bool trial = true)
        {
            StorageDevice.Root = SaveRoot;
            Guide.SimulateTrialMode = trial;
            Release();
            Keyboard.SetState(new KeyboardState());
        }

        /// <summary>The strings drawn in the last frame, one a line.</summary>
        public string Text
        {
            get { return string.Join("\n", Game.GraphicsDevice.DrawnText); }
        }

        public RENNOTIA.Menu.Menu TitleMenu
        {
            get { return Game.Components.OfType<RENNOTIA.Menu.Menu>().First(m => m.Items[0].Text == "START"); }
        }

        public void Tick(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                Game.Tick();
            }
        }

        /// <summary>Ticks until the condition holds; fails after maxFrames.</summary>
        public void TickUntil(Func<bool> condition, int maxFrames = 3000)
        {
            for (int i = 0; i < maxFrames && !condition(); i++)
            {
                Game.Tick();
            }
            Assert.True(condition(), "not reached in " + maxFrames + " frames; screen:\n" + Text);
        }

        /// <summary>Holds the buttons and the left stick on pad one.</summary>
        public void Hold(Buttons buttons, Vector2 leftStick = default(Vector2))
        {
            GamePad.SetState(PlayerIndex.One, new GamePadState(new GamePadThumbSticks(leftStick, Vector2.Zero),
                new GamePadTriggers(), new GamePadButtons(buttons), new GamePadDPad()));
        }

        public void Release()
        {
            Hold(0);
        }

        /// <summary>Presses and releases the buttons over two frames each.</summary>
        public void Press(Buttons buttons)
        {
            Hold(buttons);
            Tick(2);
            Release();
            Tick(2);
        }

        /// <summary>Pushes the left stick and lets it go over two frames each.</summary>
        public void Push(Vector2 leftStick)
        {
            Hold(0, leftStick);
            Tick(2);
            Release();
            Tick(2);
        }

        /// <summary>From the start to the title menu taking input.</summary>
        public void ToTitleMenu()
        {
            TickUntil(() => Game.Components.OfType<RENNOTIA.Menu.Menu>().Any(m => m.Items[0].Text == "START" && m.Active));
        }

        /// <summary>From the title menu through START and the intro to play.</summary>
        public void StartPlaying()
        {
            ToTitleMenu();
            Press(Buttons.A);
            TickUntil(() => Game.GameState == GameState.Playing, 5000);
        }

        public void Dispose()
        {
            Release();
            Guide.SimulateTrialMode = true;
            if (Directory.Exists(SaveRoot))
            {
                Directory.Delete(SaveRoot, true);
            }
        }
    }
}
