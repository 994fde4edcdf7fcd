using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using RENNOTIA;
using RENNOTIA.Squad;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// The rules flying and fighting rest on: chain lengths, drop counters, hue shifts, formation
    /// patterns, enemy presets and what hurts the ship.
    /// </summary>
    public class RulesTests
    {
        /// <summary>8, 16 and 32 on the chaos meter give 5, 10 and 15 s of chaos; kills in a chaos shift count half.</summary>
        [Fact]
        public void ChaosShiftLengthFollowsTheChain()
        {
            using (GameDriver d = new GameDriver(trial: false))
            {
                d.Game.StartLevel = 15;
                d.ToTitleMenu();
                d.Game.PlayerMaxHP = 150;
                d.StartPlaying();

                Assert.Equal(0f, EndChain(d, 7));
                Assert.Equal(5000f, EndChain(d, 8));
                // within the shift each kill adds half: 32 kills fill the meter to 16, 64 to 32
                Assert.Equal(10000f, EndChain(d, 32));
                Assert.Equal(15000f, EndChain(d, 64));
                Assert.Equal(64, d.Game.Level.LongestChain);
            }
        }

        /// <summary>The first life drops on the 50th kill, then every 100 to 124; health, weapons and sub-weapons keep their own intervals.</summary>
        [Fact]
        public void DropCountersKeepTheirIntervals()
        {
            using (GameDriver d = new GameDriver())
            {
                d.StartPlaying();

                Assert.Equal(50, Intervals(d.Game.DropLife, 1)[0]);
                AssertDrops(d.Game.DropLife, 100, 124);
                AssertDrops(d.Game.DropHealth, 8, 11);
                AssertDrops(d.Game.DropBaseWeapon, 4, 7);
                AssertDrops(d.Game.DropSubWeapon, 2, 5);
            }
        }

        /// <summary>The hue turns 60 degrees every third level and 15 more every eighteenth.</summary>
        [Fact]
        public void HueShiftFollowsTheLevel()
        {
            using (GameDriver d = new GameDriver())
            {
                int[] levels = { 0, 2, 3, 7, 17, 18, 20, 36 };
                float[] hues = levels.Select(l => d.Game.GetHueShift(l)).ToArray();
                Assert.Equal(new float[] { 0, 0, 60, 120, 300, 375, 375, 750 }, hues);
            }
        }

        /// <summary>Tile starts over, Mirror turns back at both ends, Clamp stays on the last type; alternate members get the opposite hue.</summary>
        [Fact]
        public void FormationPatternsRepeat()
        {
            int[] types = { 3, 4, 6 };
            Assert.Equal(new[] { 3, 4, 6, 3, 4, 6, 3, 4 }, Next(new FormationPattern(PatternRepeatType.Tile, types, false), 8));
            Assert.Equal(new[] { 3, 4, 6, 4, 3, 4, 6, 4 }, Next(new FormationPattern(PatternRepeatType.Mirror, types, false), 8));
            Assert.Equal(new[] { 3, 4, 6, 6, 6 }, Next(new FormationPattern(PatternRepeatType.Clamp, types, false), 5));
            Assert.Equal(new[] { 2, 2, 2 }, Next(new FormationPattern(PatternRepeatType.Mirror, new[] { 2 }, false), 3));

            FormationPattern alternate = new FormationPattern(PatternRepeatType.Tile, new[] { 2 }, true);
            alternate.Reset();
            int[] hues = Enumerable.Range(0, 4).Select(i => { alternate.NextID(); return alternate.HueShift; }).ToArray();
            Assert.Equal(new[] { 180, 0, 180, 0 }, hues);
        }

        /// <summary>A ship spawned from a preset takes its hit points (one more every 8 levels), scale, fire rate and aim.</summary>
        [Fact]
        public void EnemyTakesItsPreset()
        {
            using (GameDriver d = new GameDriver(trial: false))
            {
                d.Game.StartLevel = 8;
                d.StartPlaying();
                Vector3 spot = d.Game.Player.Position + new Vector3(60, 0, -1700);
                Enemy enemy = d.Game.GetEnemy(int.MaxValue, -1);

                enemy.Settings = new EnemySettings(2, "Ship02", 4, 3000, 1, 3, 100, 12, 1, true, true);
                enemy.Spawn(spot, null);
                Assert.Equal(new[] { 13, 13 }, new[] { enemy.HP, enemy.MaxHP });
                Assert.Equal(3f, enemy.Scale);
                Assert.True(enemy.Terminator);

                // aiming straight ahead, it fires its first shot 3 to 3.25 s after taking its place
                enemy.Settings = new EnemySettings(2, "Ship02", 4, 3000, 1, 3, 100, 12, 0, true, true);
                enemy.Spawn(spot, null);
                Assert.False(enemy.Terminator);
                enemy.State = EnemyState.Formation;
                Vector3 muzzle = spot + new Vector3(-2, 0, 20);
                int frames = 0;
                while (!d.Game.EnemyLasers.Lasers.Any(l => l != null && !l.Dead && l.Position == muzzle) && frames < 300)
                {
                    d.Tick();
                    frames++;
                }
                Assert.InRange(frames, 180, 196);
            }
        }

        /// <summary>The mine layer lays mines; ramming an asteroid costs its size once, a satellite 15; a laid mine burns the ship.</summary>
        [Fact]
        public void ThingsInTheWayHurtTheShip()
        {
            using (GameDriver d = new GameDriver())
            {
                d.Game.StartLevel = 2;
                d.StartPlaying();
                Player player = d.Game.Player;

                // the mine layer lays its mines; the ship is hit once the respawn and GET READY are over
                d.TickUntil(() => d.Game.Components.OfType<Mine>().Any(m => !m.AutoRespawn && !m.Dead), 300);
                d.Tick(130);

                // once rammed, an asteroid costs its size and is gone
                Asteroid rock = d.Game.Components.OfType<Asteroid>().First(a => !a.Dead);
                int cost = (int)Math.Ceiling(rock.Scale);
                rock.Position = InPath(d);
                Assert.Equal(cost, FightingTests.Ram(d, () => rock.Dead));
                d.Tick();
                Assert.True((rock.BoundingSphere.Center - player.Position).Length() > 1000);

                // a satellite rammed costs 15
                Satellite satellite = d.Game.Components.OfType<Satellite>().First(s => !s.Dead);
                satellite.Position = InPath(d);
                Assert.Equal(15, FightingTests.Ram(d, () => (satellite.Position - player.Position).Length() > 1000));

                // a mine laid in the way goes off on contact and burns 1 HP a frame inside its blast
                d.Game.LayMine(InPath(d));
                Mine mine = d.Game.Components.OfType<Mine>().Single(m => !m.AutoRespawn && !m.Dead && m.Position == InPath(d));
                d.TickUntil(() => mine.Exploding, 30);
                int hp = player.HP;
                d.Tick(10);
                Assert.True(hp - player.HP >= 10);
            }
        }

        /// <summary>Kills ships one at a time until the chain is that long, lets it run out and gives the chaos shift it set off.</summary>
        static float EndChain(GameDriver d, int length)
        {
            while (d.Game.Chain < length)
            {
                FightingTests.Kill(d);
            }
            Assert.Equal(length, d.Game.Chain);
            d.TickUntil(() => d.Game.Chain == 0, 100);
            return d.Game.Player.ChaosTimer.Running ? d.Game.Player.ChaosTimer.Length : 0;
        }

        /// <summary>Past the next drop, the 400 drops after it take from fewest to most calls each, and both occur.</summary>
        static void AssertDrops(Func<bool> drop, int fewest, int most)
        {
            List<int> intervals = Intervals(drop, 401);
            intervals.RemoveAt(0);
            Assert.Equal(new[] { fewest, most }, new[] { intervals.Min(), intervals.Max() });
        }

        /// <summary>Calls the drop counter until it has dropped that many times; gives the calls each drop took.</summary>
        static List<int> Intervals(Func<bool> drop, int drops)
        {
            List<int> intervals = new List<int>();
            int calls = 0;
            while (intervals.Count < drops)
            {
                calls++;
                if (drop())
                {
                    intervals.Add(calls);
                    calls = 0;
                }
            }
            return intervals;
        }

        /// <summary>A spot 60 units ahead in the ship's path.</summary>
        static Vector3 InPath(GameDriver d)
        {
            return d.Game.Player.Position - new Vector3(0, 0, 60);
        }

        /// <summary>The first types the pattern gives after a reset.</summary>
        static int[] Next(FormationPattern pattern, int count)
        {
            pattern.Reset();
            return Enumerable.Range(0, count).Select(i => pattern.NextID()).ToArray();
        }
    }
}
