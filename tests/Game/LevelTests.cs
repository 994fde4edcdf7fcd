/*
 * Drives the game frame by frame through a GameDriver and checks the flow of a level. A level runs
 * its waves, then shows a summary of shots, kills and the longest chain, and pressing B starts the
 * next level. Every fourth level is a boss level, and the boss set depends on the level. The last
 * level holds the final boss, whose defeat leads to the game-won screen and back to the main menu.
 * StartAt sets StartLevel on a non-trial driver before StartPlaying. ClearLevel kills every live
 * ship each frame until Level.Complete and keeps all the text drawn along the way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using RENNOTIA;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// Level flow (waves, level complete, summary, B to go on), boss levels and winning the game.
    /// </summary>
    public class LevelTests
    {
        /// <summary>
        /// The prompt drawn once the summary is ready for B; the tests wait for it before pressing
        /// B.
        /// </summary>
        const string Continue = "Press the \"B\" button to continue";

        /// <summary>
        /// Ticks until the level is complete, destroying its live ships every frame through their
        /// own TakeDamage, as a hit does (it does not read the frame time). Gives the strings drawn
        /// on the way.
        /// </summary>
        static HashSet<string> ClearLevel(GameDriver driver)
        {
            // Text is collected across all frames, so a message shown only briefly, such as the
            // "Wave 2" banner, can still be found after the loop.
            HashSet<string> seen = new HashSet<string>();
            // The 3000-frame cap keeps a level that never completes from looping forever; the
            // Assert after the loop then fails and shows the screen.
            for (int i = 0; i < 3000 && !driver.Game.Level.Complete; i++)
            {
                IEnumerable<Enemy> ships = driver.Game.Enemies;
                // On a boss level the level's Bosses are added to the ships to kill, since that
                // level ends when its bosses die.
                if (driver.Game.Level is BossLevel1)
                    ships = ships.Concat(((BossLevel1)driver.Game.Level).Bosses);
                // ToList takes a snapshot of the live ships before any damage is dealt. Damage
                // equal to each ship's HP takes it to zero.
                foreach (Enemy ship in ships.Where(s => !s.Dead).ToList())
                    ship.TakeDamage(null, ship.HP);
                driver.Tick();
                // DrawnText is read after each Tick, so it holds the strings of the frame just
                // drawn.
                seen.UnionWith(driver.Game.GraphicsDevice.DrawnText);
            }
            Assert.True(driver.Game.Level.Complete, "level not complete; screen:\n" + driver.Text);
            return seen;
        }

        /// <summary>Starts play at the given level index (as the command line sets it) with the trial off.</summary>
        static GameDriver StartAt(int level)
        {
            GameDriver driver = new GameDriver(trial: false);
            // StartLevel is a zero-based index: StartAt(3) shows "4" on the HUD.
            driver.Game.StartLevel = level;
            driver.StartPlaying();
            return driver;
        }

        [Fact]
        public void LevelRunsItsWavesThenShowsTheSummaryAndBGoesOn()
        {
            // The default driver runs as the trial.
            using (GameDriver driver = new GameDriver())
            {
                driver.StartPlaying();
                // A is held the whole time, so shots are fired and TotalShotsFired is above zero
                // on the summary.
                driver.Hold(Buttons.A);
                Assert.Contains("[fonts/pinkglow] Wave 2", ClearLevel(driver));
                driver.TickUntil(() => driver.Text.Contains("] Level 1 Complete!"));
                driver.TickUntil(() => driver.Text.Contains(Continue));

                Level level = driver.Game.Level;
                Assert.True(level.TotalShotsFired > 0);
                // Each count is padded on the left with dots to five characters. For example, 42
                // shots is drawn as the label's dots followed by "...42".
                Assert.Contains("] TOTAL SHOTS.........." + level.TotalShotsFired.ToString().PadLeft(5, '.'), driver.Text);
                Assert.Contains("] TOTAL KILLED........." + level.TotalKilled.ToString().PadLeft(5, '.'), driver.Text);
                Assert.Contains("] LONGEST CHAIN......" + level.LongestChain.ToString().PadLeft(5, '.'), driver.Text);

                // A is released first so that only B is down when it is pressed.
                driver.Release();
                driver.Press(Buttons.B);
                // The HUD shows the index plus one, so "2" means Index 1. The summary must be gone
                // by then.
                driver.TickUntil(() => driver.Game.HUD.Level == "2");
                Assert.Equal(1, driver.Game.Level.Index);
                Assert.False(driver.Game.Level.Complete);
                Assert.DoesNotContain("TOTAL SHOTS", driver.Text);
            }
        }

        [Fact]
        public void SquadsCutShortByThePowerBudgetCountWhenAllTheirShipsAreShotDown()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.StartPlaying();
                Level level = driver.Game.Level;
                // from here on a squad stops at its first ship
                level.MaxPower = 1;
                for (int i = 0; i < 3000 && !level.Complete; i++)
                {
                    foreach (Enemy ship in driver.Game.Enemies.Where(s => !s.Dead).ToList())
                        driver.Game.AddDamageSphere(100000, ship.BoundingSphere, 20);
                    driver.Tick();
                }
                driver.TickUntil(() => driver.Text.Contains(Continue));
                // the trial's four waves
                Assert.Contains("] TOTAL WAVES DESTROYED....4", driver.Text);
                // Even though every squad is cut to one ship, at least 8 squads must be counted as
                // killed.
                Assert.True(level.TotalSquadsKilled >= 8);
            }
        }

        [Fact]
        public void EveryFourthLevelIsABossLevelThatEndsWhenItsBossesDie()
        {
            // Index 3 is the fourth level, a boss level with three bosses.
            using (GameDriver driver = StartAt(3))
            {
                BossLevel1 level = Assert.IsType<BossLevel1>(driver.Game.Level);
                Assert.Equal("4", driver.Game.HUD.Level);
                Assert.Equal(3, level.Bosses.Length);

                ClearLevel(driver);
                driver.TickUntil(() => driver.Text.Contains(Continue));
                driver.Press(Buttons.B);
                driver.TickUntil(() => driver.Game.HUD.Level == "5");
                // IsType checks the exact type, so the fifth level is a plain Level and not a
                // BossLevel1.
                Assert.IsType<Level>(driver.Game.Level);
            }
        }

        /// <summary>
        /// Indices 7 and 11 are the eighth and twelfth levels; each has its own boss type and
        /// count.
        /// </summary>
        [Theory]
        [InlineData(7, typeof(MineLayerBoss), 2)]
        [InlineData(11, typeof(Boss3), 1)]
        public void BossLevelsPickTheirBossSetByLevel(int level, Type bossType, int count)
        {
            using (GameDriver driver = StartAt(level))
            {
                Boss[] bosses = ((BossLevel1)driver.Game.Level).Bosses;
                Assert.Equal(count, bosses.Length);
                Assert.All(bosses, boss => Assert.IsType(bossType, boss));
                // Clearing the level shows that these bosses can be killed and that the level then
                // ends.
                ClearLevel(driver);
            }
        }

        [Fact]
        public void FinalBossOnTheLastLevelThenTheGameWonScreen()
        {
            using (GameDriver driver = new GameDriver(trial: false))
            {
                driver.Game.StartLevel = driver.Game.FinalLevel;
                driver.StartPlaying();
                Assert.IsType<FinalBoss>(Assert.Single(((BossLevel1)driver.Game.Level).Bosses));

                ClearLevel(driver);
                driver.TickUntil(() => driver.Text.Contains(Continue));
                driver.Press(Buttons.B);
                // GameWon is already set when B is pressed on the final summary, before the end
                // screen is drawn.
                Assert.True(driver.Game.GameWon);
                // The 2000-frame limit is longer than the default wait, to allow for the run to
                // the end screen.
                driver.TickUntil(() => driver.Text.Contains("] THE END"), 2000);
                driver.TickUntil(() => driver.Text.Contains("] Press \"A\" to continue"));

                driver.Press(Buttons.A);
                Assert.Equal(GameState.MainMenu, driver.Game.GameState);
                Assert.False(driver.Game.GameWon);
                // Winning also writes the score file into the ChaosShift folder under the driver's
                // save root.
                Assert.True(File.Exists(Path.Combine(driver.SaveRoot, "ChaosShift", "score0001.sav")));
            }
        }
    }
}
