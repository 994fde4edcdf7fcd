/*
 * Checks how the player dies and respawns, how lives run out into game over, and how the
 * high-score table is ordered, saved and loaded. Die hits the player until the death sequence
 * starts, then waits for it to finish. DieUntilGameOver calls Die at most as many times as the HUD
 * shows lives. The score tests use ScoreData.Add directly, or write the XML save file before the
 * title menu loads it.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using RENNOTIA;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// Death, lives and game over; the high-score table, its order and its save file.
    /// </summary>
    public class LivesAndScoresTests
    {
        /// <summary>
        /// The save file the game loads at start and writes on game over and on winning.
        /// </summary>
        static string SaveFile(GameDriver driver)
        {
            return Path.Combine(driver.SaveRoot, "ChaosShift", "score0001.sav");
        }

        static int Lives(GameDriver driver)
        {
            // The HUD draws lives as "x3"; trimming the 'x' leaves the number to parse.
            return int.Parse(driver.Game.HUD.Lives.TrimStart('x'));
        }

        /// <summary>
        /// Hits the player with its full health through its own TakeDamage (what a collision calls;
        /// it does not read the frame time) until the death sequence runs, then ticks through it.
        /// </summary>
        static void Die(GameDriver driver)
        {
            Player player = driver.Game.Player;
            // The hit is repeated every frame until Dying turns on, with a 600-frame cap so a
            // player who never dies fails the Assert below instead of hanging.
            for (int i = 0; i < 600 && !player.Dying; i++)
            {
                player.TakeDamage(null, player.MaxHP);
                driver.Tick();
            }
            Assert.True(player.Dying, "no death; screen:\n" + driver.Text);
            // Waiting out the death sequence means the next Die or check sees the respawned or
            // game-over state.
            driver.TickUntil(() => !player.Dying);
        }

        /// <summary>Dies until the game is over; fails if more deaths than lives are needed.</summary>
        static void DieUntilGameOver(GameDriver driver)
        {
            // The number of tries is bounded by the lives read at the start, so needing more
            // deaths than that fails the Assert.
            for (int lives = Lives(driver); lives > 0 && !driver.Game.GameEnded; lives--)
                Die(driver);
            Assert.True(driver.Game.GameEnded);
        }

        [Fact]
        public void DeathRespawnsWhileLivesRemainThenGameOverSavesTheScore()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.StartPlaying();
                Player player = driver.Game.Player;
                // An enemy to shoot is placed so that the score is above zero before dying.
                Enemy target = FightingTests.PlaceEnemy(driver, 3, 400);
                driver.Hold(Buttons.A);
                driver.TickUntil(() => target.Dead, 60);
                driver.Release();
                Assert.True(player.Score > 0);

                int lives = Lives(driver);
                Die(driver);
                Assert.Equal(lives - 1, Lives(driver));
                // Respawn is complete once the player is alive again at full health.
                driver.TickUntil(() => !player.Dead && player.HP == player.MaxHP);

                DieUntilGameOver(driver);
                Assert.Contains("[fonts/pinkglow] Game Over", driver.Text);
                // scores[0] is the top entry, named after the current user name.
                Score entry = driver.Game.ScoreData.scores[0];
                Assert.Equal(Environment.UserName, entry.name);
                Assert.Equal(player.Score, entry.score);
                // The save file is read back with XmlSerializer to prove it was written.
                using (FileStream file = File.OpenRead(SaveFile(driver)))
                    Assert.Equal(entry.name, ((ScoreData)new XmlSerializer(typeof(ScoreData)).Deserialize(file)).scores[0].name);

                // Start on the game-over screen goes to the main menu; the title menu becomes
                // active only a few frames later.
                driver.Press(Buttons.Start);
                Assert.Equal(GameState.MainMenu, driver.Game.GameState);
                driver.TickUntil(() => driver.TitleMenu.Active);
            }
        }

        [Fact]
        public void GameOverReturnsToTheMenuAfterSixtySeconds()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.StartPlaying();
                DieUntilGameOver(driver);
                // 59 × 60 frames is 59 s at 60 frames a second, so the game must still be on game
                // over. It must then return to the menu within two more seconds.
                driver.Tick(59 * 60);
                Assert.NotEqual(GameState.MainMenu, driver.Game.GameState);
                driver.TickUntil(() => driver.Game.GameState == GameState.MainMenu, 2 * 60);
            }
        }

        [Fact]
        public void SavedScoresAreLoadedAtStartAndShownInTheTable()
        {
            using (GameDriver driver = new GameDriver())
            {
                ScoreData saved = new ScoreData();
                saved.Add(new Score("Ada", 4200, DateTime.Now));
                // The folder is created first, because File.Create does not create missing
                // folders.
                Directory.CreateDirectory(Path.GetDirectoryName(SaveFile(driver)));
                using (FileStream file = File.Create(SaveFile(driver)))
                    new XmlSerializer(typeof(ScoreData)).Serialize(file, saved);

                driver.ToTitleMenu();
                // Two steps right from START reach SCORES.
                driver.Push(new Vector2(1, 0));
                driver.Push(new Vector2(1, 0));
                driver.Press(Buttons.A);
                Assert.Contains("[fonts/blueglow] Ada", driver.Text);
                Assert.Contains("[fonts/blueglow] 4200", driver.Text);
            }
        }

        [Fact]
        public void CorruptSaveIsDeletedAndTheTableStaysEmpty()
        {
            using (GameDriver driver = new GameDriver())
            {
                Directory.CreateDirectory(Path.GetDirectoryName(SaveFile(driver)));
                // This truncated XML cannot be deserialized.
                File.WriteAllText(SaveFile(driver), "<ScoreData><scores>");

                driver.ToTitleMenu();
                Assert.False(File.Exists(SaveFile(driver)));
                // An empty table still has its slots, each with a null name.
                Assert.All(driver.Game.ScoreData.scores, score => Assert.Null(score.name));
            }
        }

        [Fact]
        public void ScoreTableKeepsScoresInDescendingOrder()
        {
            ScoreData data = new ScoreData();
            data.Add(new Score("zero", 0, DateTime.Now));
            // A zero score is not entered, so the first slot stays empty.
            Assert.Null(data.scores[0].name);

            data.Add(new Score("b", 500, DateTime.Now));
            data.Add(new Score("a", 900, DateTime.Now));
            data.Add(new Score("c", 500, DateTime.Now));
            data.Add(new Score("d", 100, DateTime.Now));
            // Of the two scores of 500, the one added first stays ahead.
            Assert.Equal(new[] { "a", "b", "c", "d" }, data.scores.Take(4).Select(s => s.name));

            // The 16 entries fill the table to 20 slots with d last. Adding e at 200 places it
            // above d and pushes out one 50, leaving 15.
            for (int i = 0; i < 16; i++)
                data.Add(new Score("low", 50, DateTime.Now));
            data.Add(new Score("e", 200, DateTime.Now));
            Assert.Equal(new[] { "a", "b", "c", "e", "d" }, data.scores.Take(5).Select(s => s.name));
            Assert.Equal(15, data.scores.Count(s => s.name == "low"));
        }
    }
}
