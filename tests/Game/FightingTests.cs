using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using RENNOTIA;
using RENNOTIA.Squad;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// Flying and fighting, chains and the chaos shift, pickups.
    /// </summary>
    public class FightingTests
    {
        /// <summary>Steer, turbo, roll, fire, bank, shoot down and ram; the squads fire and charge.</summary>
        [Fact]
        public void FlyingAndFighting()
        {
            using (GameDriver d = new GameDriver())
            {
                d.StartPlaying();
                Player player = d.Game.Player;
                Level level = d.Game.Level;

                // the stick steers; the ship flies on by itself, twice as fast with B
                float x = player.Position.X;
                d.Hold(0, new Vector2(1, 0));
                d.Tick(30);
                Assert.InRange(player.Position.X - x, 55, 65);
                float step = Step(d, 0);
                Assert.Equal(2 * step, Step(d, Buttons.B), 2);
                Assert.True(player.Turbo);

                // the right shoulder rolls the ship sideways
                x = player.Position.X;
                d.Press(Buttons.RightShoulder);
                d.Tick(30);
                Assert.InRange(player.Position.X - x, 150, 200);
                d.Tick(60);

                // A fires once, held it keeps firing, Space fires; X has nothing to fire yet
                int shots = level.TotalShotsFired;
                d.Press(Buttons.A);
                Assert.Equal(shots + 1, level.TotalShotsFired);
                Quaternion straight = player.CurrentBaseWeapon.Lasers.Single(l => l != null && !l.Dead).Rotation;
                d.Hold(Buttons.A);
                d.Tick(60);
                Assert.InRange(level.TotalShotsFired, shots + 5, shots + 7);
                d.Release();
                d.Tick();
                shots = level.TotalShotsFired;
                Keyboard.SetState(new KeyboardState(Keys.Space));
                d.Tick();
                Keyboard.SetState(new KeyboardState());
                d.Press(Buttons.X);
                Assert.Equal(shots + 1, level.TotalShotsFired);
                Assert.Equal("x00", player.SubWeaponInventory);

                // the right trigger banks the ship, and its shots leave banked
                Pad(d, 0, 1);
                d.Tick(20);
                Pad(d, Buttons.A, 1);
                d.Tick();
                Assert.Contains(player.CurrentBaseWeapon.Lasers, l => l != null && !l.Dead && Math.Abs(Dot(l.Rotation, straight)) < 0.9f);
                d.Release();
                d.Tick(100);

                // a shot turned an eighth of a turn about the vertical is hit as deep as it is wide
                Quaternion turned = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.PiOver4);
                player.CurrentBaseWeapon.Add(player.Position, Color.White, Vector3.Forward, Vector3.One, 1000, turned, 1, false);
                d.Tick();
                BoundingBox box = player.CurrentBaseWeapon.Lasers.Single(l => l != null && !l.Dead && l.Rotation.Equals(turned)).BoundingBox;
                Assert.Equal(box.Max.X - box.Min.X, box.Max.Z - box.Min.Z, 3);

                // a ship straight ahead is shot down and scores; one in the way is rammed and costs 15
                int killed = level.TotalKilled, score = player.Score;
                Enemy target = PlaceEnemy(d, 3, 400);
                d.Hold(Buttons.A);
                d.TickUntil(() => target.Dead, 60);
                d.Release();
                Assert.Equal(killed + 1, level.TotalKilled);
                Assert.Equal(score + 5 * target.Settings.PowerRanking, player.Score);
                Enemy rammed = PlaceEnemy(d, 3, 60);
                Assert.Equal(15, Ram(d, () => rammed.Dead));

                // the level's squads fly in and fire, and their members charge when their time comes
                d.TickUntil(() => d.Game.EnemyLasers.Lasers.Any(l => l != null && !l.Dead), 600);
                Enemy member = d.Game.Enemies.First(e => e.Squad != null && e.State == EnemyState.Formation);
                float countdown = member.KamikazeTimer;
                d.Tick();
                Assert.True(member.KamikazeTimer < countdown);
                member.StartKamikazeTimer(100);
                d.Tick(10);
                Assert.Equal(EnemyState.Kamikaze, member.State);
            }
        }

        /// <summary>Kills close together chain and multiply their score; a chain of eight starts the chaos shift.</summary>
        [Fact]
        public void ChainsAndChaosShift()
        {
            using (GameDriver d = new GameDriver(trial: false))
            {
                d.Game.StartLevel = 15;
                d.StartPlaying();
                Player player = d.Game.Player;

                for (int chain = 1; chain <= 8; chain++)
                {
                    int score = player.Score;
                    Enemy killed = Kill(d);
                    Assert.Equal(chain, d.Game.Chain);
                    Assert.Equal(score + 5 * killed.Settings.PowerRanking * chain, player.Score);
                }

                // the chain ends 1.5 s after its last kill and, eight long, sets off the chaos shift
                Assert.False(player.ChaosTimer.Running);
                d.Tick(85);
                Assert.Equal(8, d.Game.Chain);
                d.TickUntil(() => d.Game.Chain == 0, 10);
                Assert.True(player.ChaosTimer.Running);
                Assert.Contains("8 Chain!\nCHAOS SHIFT!!!", d.Text);
                Assert.Equal(8, d.Game.Level.LongestChain);
            }
        }

        /// <summary>Health, a life and the base weapon are picked up; sub-weapons come only in the full game.</summary>
        [Fact]
        public void Pickups()
        {
            using (GameDriver d = new GameDriver())
            {
                d.StartPlaying();
                d.Tick(130);
                Player player = d.Game.Player;

                // health heals what a ram took, up to the ship's hit points
                Enemy rammed = PlaceEnemy(d, 3, 60);
                d.TickUntil(() => rammed.Dead, 30);
                int hp = player.HP;
                d.Game.SpawnHealthPickup(Ahead(d), 10, 10);
                d.TickUntil(() => !d.Game.Components.OfType<HealthPickup>().Any(h => h.Active), 10);
                Assert.Equal(Math.Min(hp + 10, player.MaxHP), player.HP);

                // a life adds one
                Assert.Equal("x3", d.Game.HUD.Lives);
                d.Game.SpawnLifePickup(Ahead(d));
                d.Tick(3);
                Assert.Equal("x4", d.Game.HUD.Lives);

                // the base weapon levels up to L.3 in the trial, and stays the standard cannon
                string[] levels = new string[4];
                for (int i = 0; i < levels.Length; i++)
                {
                    d.Game.SpawnBaseWeaponPickup(Ahead(d), -1);
                    d.Tick(3);
                    levels[i] = player.BaseWeaponInventory;
                }
                Assert.Equal(new[] { "L.2", "L.3", "L.3", "L.3" }, levels);
                Assert.Equal(PlayerWeaponType.Standard, player.BaseWeaponType);

                // no sub-weapon in the trial
                d.Game.SpawnSubWeaponPickup(Ahead(d));
                d.Tick(3);
                Assert.Equal("x00", player.SubWeaponInventory);

                // bought, the base weapon goes on to L.4 and a sub-weapon is picked up, which X fires
                Guide.SimulateTrialMode = false;
                d.Game.SpawnBaseWeaponPickup(Ahead(d), (int)player.BaseWeaponType);
                d.Tick(3);
                Assert.Equal("L.4", player.BaseWeaponInventory);
                d.Game.SpawnSubWeaponPickup(Ahead(d));
                d.Tick(3);
                int stock = int.Parse(player.SubWeaponInventory.Substring(1));
                Assert.True(stock > 0);
                int shots = d.Game.Level.TotalShotsFired;
                d.Press(Buttons.X);
                Assert.Equal(shots + 1, d.Game.Level.TotalShotsFired);
                Assert.Equal("x" + (stock - 1).ToString("00"), player.SubWeaponInventory);
            }
        }

        /// <summary>
        /// Kills the nearest ship ahead that has nothing else near it with a blast, as a grenade
        /// does, and gives it; the blast takes no second kill into the chain.
        /// </summary>
        internal static Enemy Kill(GameDriver d)
        {
            for (int frame = 0; frame < 300; frame++)
            {
                float z = d.Game.Player.Position.Z;
                int killed = d.Game.Level.TotalKilled;
                Enemy target = d.Game.Enemies.Where(e => !e.Dead && e.Position.Z < z - 30 && e.Position.Z > z - 1000
                        && !d.Game.Components.OfType<GameObject>().Any(o => o != e && !o.Dead
                            && o.BoundingSphere.Intersects(new BoundingSphere(e.Position, 3 * e.BoundingSphere.Radius))))
                    .OrderByDescending(e => e.Position.Z).FirstOrDefault();
                if (target != null)
                {
                    d.Game.AddDamageSphere(100000, target.BoundingSphere, 20);
                }
                d.Tick();
                if (d.Game.Level.TotalKilled > killed)
                {
                    return target;
                }
            }
            throw new InvalidOperationException("no ship to kill ahead");
        }

        /// <summary>Flies on until something is rammed; gives the hit points lost in that frame.</summary>
        internal static int Ram(GameDriver d, Func<bool> rammed)
        {
            for (int frame = 0; frame < 30; frame++)
            {
                int hp = d.Game.Player.HP;
                d.Tick();
                if (rammed())
                {
                    return hp - d.Game.Player.HP;
                }
            }
            throw new InvalidOperationException("nothing rammed");
        }

        /// <summary>A spot just ahead of the ship, where a pickup spawned is taken at once.</summary>
        static Vector3 Ahead(GameDriver d)
        {
            return d.Game.Player.Position - new Vector3(0, 0, 10);
        }

        /// <summary>Places a pooled enemy of the preset with the given id straight ahead of the ship, holding still.</summary>
        internal static Enemy PlaceEnemy(GameDriver d, int id, float ahead)
        {
            Enemy enemy = d.Game.GetEnemy(int.MaxValue, id);
            enemy.Spawn(d.Game.Player.Position - new Vector3(0, 0, ahead), null);
            enemy.State = EnemyState.Static;
            return enemy;
        }

        /// <summary>Holds the buttons for one frame and gives how far the ship flew forward.</summary>
        static float Step(GameDriver d, Buttons buttons)
        {
            float z = d.Game.Player.Position.Z;
            d.Hold(buttons);
            d.Tick();
            return z - d.Game.Player.Position.Z;
        }

        /// <summary>Near 1 (or -1) for like rotations.</summary>
        static float Dot(Quaternion a, Quaternion b)
        {
            return a.X * b.X + a.Y * b.Y + a.Z * b.Z + a.W * b.W;
        }

        /// <summary>Holds the buttons and the right trigger on pad one.</summary>
        static void Pad(GameDriver d, Buttons buttons, float rightTrigger)
        {
            GamePad.SetState(PlayerIndex.One, new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(0, rightTrigger),
                new GamePadButtons(buttons), new GamePadDPad()));
        }
    }
}
