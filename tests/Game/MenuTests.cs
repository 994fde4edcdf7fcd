/*
 * Drives the program from its splash screen to the title menu and through each of its items.
 * Starting from START, one push right reaches OPTIONS, then SCORES, HELP, CREDITS, QUIT and
 * PURCHASE. Pushing left wraps from START to the last item. Pick resets to the title menu and
 * counts pushes right. Output swaps Console.Out so a test can read the message boxes and
 * marketplace text the game writes there. The trial flag on Guide decides whether PURCHASE is
 * shown.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using RENNOTIA;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// The start of the program and the title menu: START, OPTIONS, SCORES, HELP, CREDITS, QUIT, PURCHASE.
    /// </summary>
    public class MenuTests
    {
        /// <summary>
        /// Stick vectors: positive Y is up, so Down is (0, -1).
        /// </summary>
        static readonly Vector2 Left = new Vector2(-1, 0), Right = new Vector2(1, 0), Down = new Vector2(0, -1), Up = new Vector2(0, 1);

        /// <summary>
        /// The prefix drawn before the highlighted item, used to check which item is selected.
        /// </summary>
        const string Selected = "[fonts/pinkglowselected] ";

        /// <summary>Runs the action with standard output caught, where the stand-in writes message boxes and the marketplace.</summary>
        internal static string Output(Action action)
        {
            // The console writer is saved so it can be put back after the action.
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                // It is restored in finally, so a failing Assert inside the action does not leave
                // the console redirected for other tests.
                Console.SetOut(console);
            }
            return output.ToString();
        }

        /// <summary>From the title menu, moves right to the item and picks it with A.</summary>
        static void Pick(GameDriver driver, int itemsRight)
        {
            // Going to the title menu first makes the count start from START.
            driver.ToTitleMenu();
            for (int i = 0; i < itemsRight; i++)
            {
                driver.Push(Right);
            }
            driver.Press(Buttons.A);
        }

        [Fact]
        public void SplashShowsUntilItsTimeThenTheTitleMenu()
        {
            using (GameDriver driver = new GameDriver())
            {
                // 470 frames is just under the 480 frames of splash, so only LOADING is drawn.
                driver.Tick(470);
                Assert.All(driver.Text.Split('\n'), line => Assert.Equal("[fonts/blueglow] LOADING...", line));
                Assert.False(driver.TitleMenu.Visible);

                // 8 s of splash at 60 frames a second, then the menu fades in
                driver.TickUntil(() => driver.TitleMenu.Active, 120);
                Assert.DoesNotContain("LOADING", driver.Text);
                Assert.Contains(Selected + "START", driver.Text);
                Assert.Equal(GameState.MainMenu, driver.Game.GameState);
            }
        }

        [Fact]
        public void StartLevelIsTheFirstLevelPlayed()
        {
            using (GameDriver driver = new GameDriver())
            {
                // as Program.Main sets it from its first argument
                driver.Game.StartLevel = 1;
                driver.StartPlaying();

                Assert.Equal(1, driver.Game.Level.Index);
                Assert.Equal("2", driver.Game.HUD.Level);
            }
        }

        [Fact]
        public void TitleMenuMovesBothWaysWrapsAndPicksWithA()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.ToTitleMenu();
                driver.Push(Right);
                Assert.Contains(Selected + "OPTIONS", driver.Text);
                // The title menu runs left and right, so Down leaves the selection on OPTIONS.
                driver.Push(Down);
                Assert.Contains(Selected + "OPTIONS", driver.Text);
                // Two steps left go from OPTIONS to START, then wrap to PURCHASE.
                driver.Push(Left);
                driver.Push(Left);
                Assert.Contains(Selected + "PURCHASE", driver.Text);
                // Two steps right wrap from PURCHASE to START, then move to OPTIONS.
                driver.Push(Right);
                driver.Push(Right);
                Assert.Contains(Selected + "OPTIONS", driver.Text);

                driver.Press(Buttons.A);
                Assert.Contains("DIFFICULTY", driver.Text);
                Assert.False(driver.TitleMenu.Active);
            }
        }

        [Fact]
        public void StartFadesOutPlaysTheIntroShowsTheTrialNoticeAndPlaysLevel1()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.ToTitleMenu();
                string output = Output(() =>
                {
                    driver.Press(Buttons.A);
                    // Right after A the menu is no longer drawn, and the colorize amount lies
                    // strictly between its ends while the fade-out runs.
                    Assert.DoesNotContain("START", driver.Text);
                    Assert.InRange(driver.Game.ColorizeComponent.ColorizeAmount, 0.01f, 0.99f);

                    driver.TickUntil(() => driver.Text.Contains("It is the year 2552"));
                    driver.TickUntil(() => driver.Text.Contains("KILL THEM ALL"));
                    // During the intro the state is still MainMenu; it turns to Playing only after
                    // the intro ends.
                    Assert.Equal(GameState.MainMenu, driver.Game.GameState);
                    driver.TickUntil(() => driver.Game.GameState == GameState.Playing);
                });

                Assert.Contains("[Trial] You are currently playing in trial mode", output);
                Assert.Equal(0, driver.Game.Level.Index);
                Assert.Equal("1", driver.Game.HUD.Level);
                // Without option changes the game starts with three lives.
                Assert.Equal("x3", driver.Game.HUD.Lives);
            }
        }

        [Fact]
        public void OptionsChangeTheGame()
        {
            using (GameDriver driver = new GameDriver())
            {
                Pick(driver, 1);
                // one step right on each of difficulty, lives, vibration, invert Y, autofire and crosshair
                for (int i = 0; i < 6; i++)
                {
                    // Right steps the current option once, then Down moves to the next row; after
                    // the six options, Down lands on CLOSE.
                    driver.Push(Right);
                    driver.Push(Down);
                }
                Assert.Contains(Selected + "CLOSE", driver.Text);
                driver.Press(Buttons.A);
                Assert.DoesNotContain("DIFFICULTY", driver.Text);
                Assert.True(driver.TitleMenu.Active);

                // One step right on each option gives these values: max HP 35, 5 lives, vibration
                // off, Y inverted, autofire off and crosshair 2.
                Assert.Equal(35, driver.Game.PlayerMaxHP);
                Assert.Equal(5, driver.Game.StartLives);
                Assert.False(driver.Game.VibrationEnabled);
                Assert.True(driver.Game.FlipAxis);
                Assert.False(driver.Game.AutoFireEnabled);
                Assert.Equal(2, driver.Game.HUD.CurrentCrossHairs);

                // After the options close, OPTIONS is still selected, and Left moves the selection
                // back to START.
                driver.Push(Left);
                driver.StartPlaying();
                Assert.Equal(35, driver.Game.Player.HP);
                Assert.Equal("x5", driver.Game.HUD.Lives);

                // inverted: the stick pushed up climbs
                float y = driver.Game.Player.Position.Y;
                driver.Hold(0, Up);
                // 20 frames of the stick held is enough movement to see Y change.
                driver.Tick(20);
                Assert.True(driver.Game.Player.Position.Y > y);

                // no autofire: holding A fires once
                driver.Hold(Buttons.A);
                driver.Tick();
                // The count is taken after the first frame of holding A; 60 more frames with A
                // still held must add no shots.
                int shots = driver.Game.Level.TotalShotsFired;
                driver.Tick(60);
                Assert.True(shots > 0);
                Assert.Equal(shots, driver.Game.Level.TotalShotsFired);
            }
        }

        [Fact]
        public void ScoresShowTheTableAndBCloses()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.ToTitleMenu();
                // An entry added in memory after start shows in the table without any save file.
                driver.Game.ScoreData.Add(new Score("ACE", 1234, DateTime.Now));
                Pick(driver, 2);
                Assert.Contains("HIGH SCORES", driver.Text);
                Assert.Contains("] ACE", driver.Text);
                Assert.Contains("] 1234", driver.Text);
                Assert.DoesNotContain("START", driver.Text);

                driver.Press(Buttons.B);
                Assert.DoesNotContain("HIGH SCORES", driver.Text);
                // B returns to the title menu with SCORES still selected.
                Assert.Contains(Selected + "SCORES", driver.Text);
                Assert.True(driver.TitleMenu.Active);
            }
        }

        [Fact]
        public void HelpTurnsPagesBothWaysAndBCloses()
        {
            using (GameDriver driver = new GameDriver())
            {
                Pick(driver, 3);
                Assert.Contains("Page 1/5", driver.Text);
                Assert.Contains("\"CONTROLS\"", driver.Text);
                driver.Push(Right);
                Assert.Contains("Page 2/5", driver.Text);
                Assert.Contains("\"LIFE PICKUPS\"", driver.Text);
                // Left goes from page 2 to page 1, then wraps to page 5.
                driver.Push(Left);
                driver.Push(Left);
                Assert.Contains("Page 5/5", driver.Text);
                Assert.Contains("\"CHAOS SHIFT\"", driver.Text);
                Assert.False(driver.TitleMenu.Active);

                driver.Press(Buttons.B);
                Assert.DoesNotContain("Page", driver.Text);
                Assert.Contains(Selected + "HELP", driver.Text);
                Assert.True(driver.TitleMenu.Active);
            }
        }

        [Fact]
        public void CreditsShowAndBCloses()
        {
            using (GameDriver driver = new GameDriver())
            {
                Pick(driver, 4);
                Assert.Contains(Selected + "CREDITS", driver.Text);
                Assert.Contains("PROGRAMMER:", driver.Text);
                Assert.DoesNotContain("START", driver.Text);

                driver.Press(Buttons.B);
                Assert.DoesNotContain("PROGRAMMER:", driver.Text);
                Assert.True(driver.TitleMenu.Active);
            }
        }

        [Fact]
        public async Task QuitEndsTheProgram()
        {
            using (GameDriver driver = new GameDriver())
            {
                Pick(driver, 5);
                // QUIT is picked before Run, so Run returns on its own. The 5000 ms delay makes
                // the test fail, instead of hang, if it does not.
                Task run = Task.Run(() => driver.Game.Run());
                Assert.Same(run, await Task.WhenAny(run, Task.Delay(5000)));
                // Awaiting the task again surfaces any exception Run threw.
                await run;
            }
        }

        [Fact]
        public void PurchaseOpensTheMarketplaceAndTheGameStaysATrial()
        {
            using (GameDriver driver = new GameDriver())
            {
                // Six steps right is PURCHASE; its marketplace text goes to standard output.
                string output = Output(() => Pick(driver, 6));
                Assert.Contains("Marketplace: not available here", output);
                Assert.True(Guide.IsTrialMode);
                Assert.Contains(Selected + "PURCHASE", driver.Text);
                Assert.True(driver.TitleMenu.Active);
            }
        }

        [Fact]
        public void PurchaseGoesFromTheMenuWhenTheTrialEnds()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.ToTitleMenu();
                driver.Push(Left);
                Assert.Contains(Selected + "PURCHASE", driver.Text);

                // The simulated trial is turned off. After one frame the menu drops PURCHASE and
                // moves the selection to START, and Left then wraps to QUIT as the new last item.
                Guide.SimulateTrialMode = false;
                driver.Tick();
                Assert.DoesNotContain("PURCHASE", driver.Text);
                Assert.Contains(Selected + "START", driver.Text);
                driver.Push(Left);
                Assert.Contains(Selected + "QUIT", driver.Text);
            }
        }
    }
}
