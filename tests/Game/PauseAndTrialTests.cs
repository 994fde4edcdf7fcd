/*
 * Checks the pause menu opened with Start while playing, and the trial's run through the third
 * level to its end. The pause menu is vertical: one Down from RESUME reaches HELP, and one more
 * below HELP returns to the main menu. Three Downs reach EXIT TO DASHBOARD, which ends Run. The
 * trial test uses MenuTests.Output to capture the trial notices. It also reads the highest "Wave
 * N" banner drawn while it kills every live enemy each frame.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using RENNOTIA;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// The pause menu while playing, and the trial: its notices, its doubled waves and its end after the third level.
    /// </summary>
    public class PauseAndTrialTests
    {
        /// <summary>
        /// The pause menu runs up and down, and stick Y is positive upward.
        /// </summary>
        static readonly Vector2 Down = new Vector2(0, -1);

        const string Selected = "[fonts/pinkglowselected] ";

        [Fact]
        public async Task PauseMenuResumesHelpsReturnsToMainAndExits()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.StartPlaying();
                driver.Press(Buttons.Start);
                Assert.Equal(GameState.Paused, driver.Game.GameState);
                Assert.Contains(Selected + "RESUME", driver.Text);
                // The player's Z must stay the same for 30 frames while paused; after resuming it
                // changes, which shows play goes on.
                float z = driver.Game.Player.Position.Z;
                driver.Tick(30);
                Assert.Equal(z, driver.Game.Player.Position.Z);

                driver.Press(Buttons.A);
                Assert.Equal(GameState.Playing, driver.Game.GameState);
                Assert.DoesNotContain("RESUME", driver.Text);
                Assert.NotEqual(z, driver.Game.Player.Position.Z);

                driver.Press(Buttons.Start);
                // One step down from RESUME is HELP.
                driver.Push(Down);
                driver.Press(Buttons.A);
                Assert.Contains("Page 1/5", driver.Text);
                Assert.DoesNotContain("RESUME", driver.Text);
                driver.Press(Buttons.B);
                Assert.DoesNotContain("Page 1/5", driver.Text);
                Assert.Contains(Selected + "HELP", driver.Text);
                Assert.Equal(GameState.Paused, driver.Game.GameState);

                // The item below HELP returns to the main menu.
                driver.Push(Down);
                driver.Press(Buttons.A);
                Assert.Equal(GameState.MainMenu, driver.Game.GameState);
                driver.ToTitleMenu();

                // Start on the title menu starts a game as well
                driver.Press(Buttons.Start);
                // The 5000-frame limit leaves room for the fade and the intro before play.
                driver.TickUntil(() => driver.Game.GameState == GameState.Playing, 5000);
                driver.Press(Buttons.Start);
                // Three steps down from RESUME reach EXIT TO DASHBOARD.
                for (int i = 0; i < 3; i++)
                {
                    driver.Push(Down);
                }
                Assert.Contains(Selected + "EXIT TO DASHBOARD", driver.Text);
                driver.Press(Buttons.A);
                // The exit was chosen before Run, so Run should return by itself within the 5000
                // ms delay.
                Task run = Task.Run(() => driver.Game.Run());
                Assert.Same(run, await Task.WhenAny(run, Task.Delay(5000)));
                await run;
            }
        }

        [Fact]
        public void TrialDoublesTheWavesAndEndsAfterTheThirdLevel()
        {
            using (GameDriver driver = new GameDriver())
            {
                // the third level first, as Program sets it from its argument
                driver.Game.StartLevel = 2;
                // Holds the highest wave number drawn in a banner so far.
                int lastWave = 1;
                string output = MenuTests.Output(() =>
                {
                    driver.StartPlaying();
                    Assert.Equal("3", driver.Game.HUD.Level);
                    // The 5000-frame cap stops the loop if the level never completes.
                    for (int frame = 0; frame < 5000 && !driver.Game.Level.Complete; frame++)
                    {
                        // the live enemies are destroyed through their own TakeDamage, as a hit does
                        foreach (Enemy enemy in driver.Game.Enemies.Where(e => !e.Dead).ToList())
                        {
                            enemy.TakeDamage(null, enemy.HP);
                        }
                        driver.Tick();
                        // The first drawn line that starts with the banner prefix is taken. The
                        // number after the prefix is parsed, so "[fonts/pinkglow] Wave 8" gives 8.
                        string wave = driver.Text.Split('\n').FirstOrDefault(line => line.StartsWith("[fonts/pinkglow] Wave "));
                        if (wave != null)
                        {
                            lastWave = Math.Max(lastWave, int.Parse(wave.Substring("[fonts/pinkglow] Wave ".Length)));
                        }
                    }
                    driver.TickUntil(() => driver.Text.Contains("Press the \"B\" button to continue"));
                    driver.Press(Buttons.B);
                    // B on the third level's summary ends the trial, and the game must be back on
                    // the main menu within 200 frames.
                    driver.TickUntil(() => driver.Game.GameState == GameState.MainMenu, 200);
                });

                Assert.Contains("[Trial] You are currently playing in trial mode", output);
                // the third level has 2 + 2 waves, doubled in the trial
                Assert.Equal(8, lastWave);
                Assert.Contains("[Trial] Thank you for evaulating", output);
                driver.ToTitleMenu();
                Assert.Contains(Selected + "START", driver.Text);
            }
        }
    }
}
