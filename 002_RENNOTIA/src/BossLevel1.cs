/*
 * Runs a boss encounter in place of the wave sequence of the base level. Load picks one of four
 * boss setups from the level index; each setup fills the bosses array, builds a squad that carries
 * the bosses, and adds both to the game's component list. Load then fetches a set of static side
 * enemies whose kamikaze countdowns are staggered. Update marks the level complete once the squad
 * is dead and keeps respawning side enemies while the squad lives, and End kills everything. Load
 * must run before Update or End, since both dereference bossSquad, bosses and enemies.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using RENNOTIA.Squad;

namespace RENNOTIA
{
    class BossLevel1 : Level
    {
        /// <summary>
        /// Filled by whichever Create method Load calls, so its length is 1, 2 or 3 depending on
        /// the setup.
        /// </summary>
        Boss[] bosses;
        /// <summary>
        /// Side enemies fetched from ShipGame.GetEnemy rather than constructed here; the count is
        /// chosen in Load.
        /// </summary>
        Enemy[] enemies;
        /// <summary>
        /// Carries every boss; its Dead flag is the only thing Update checks to decide that the
        /// level is complete.
        /// </summary>
        Squad.Squad bossSquad;

        public Boss[] Bosses
        {
            get
            {
                return bosses;
            }
        }

        public BossLevel1(int index, ShipGame shipGame)
            : base(index, shipGame)
        {
        }

        /// <summary>
        /// Does not call base.Load, so Level's wave array is never created here and its shot and
        /// kill totals are not reset.
        /// </summary>
        public override void Load()
        {
            // Ten side enemies by default; the final boss lowers this to 3 and the second boss
            // setup to 4.
            int enemyCount = 10;
            complete = false;

            // The final-level test comes first, so it wins over the cycle. Otherwise i is 1 to 11
            // or 0: Index 11 gives 0 and Boss3, Index 7 or 19 gives 8 and Boss2, and Index 3 gives
            // 4 and Boss1. Because 0 is caught first, i % 8 == 0 only matches 8.
            int i = (Index + 1) % 12;
            if (Index == ShipGame.FinalLevel)
            {
                enemyCount = 3;
                CreateFinalBoss();
            }
            else if (i == 0)
            {
                CreateBoss3();
            }
            else if (i % 8 == 0)
            {
                CreateBoss2();
                enemyCount = 4;
            }
            else
                CreateBoss1();

            enemies = new Enemy[enemyCount];

            for (int j = 0; j < enemies.Length; ++j)
            {
                enemies[j] = ShipGame.GetEnemy(int.MaxValue, -1);
                enemies[j].Respawn();
                enemies[j].State = EnemyState.Static;
                // Each countdown gets a random value in [3000, 4000), so the side enemies do not
                // all break off at once.
                enemies[j].StartKamikazeTimer(3000.0f + ((float)ShipGame.Random.NextDouble() * 1000.0f));
            }
        }

        /// <summary>
        /// Three bosses form a triangle 2000 units ahead of the player in Z, at the top (0, 700),
        /// left (-700, 0) and right (700, 0). They are driven clockwise by one squad.
        /// </summary>
        public void CreateBoss1()
        {
            bossSquad = new Squad.Squad(ShipGame);
            bossSquad.MovementType = MovementType.Clockwise;
            bossSquad.SpawnEmpty(2000.0f, this);
            ShipGame.Components.Add(bossSquad);

            int hp = 500;
            // HP steps up once per twelve levels of ShipGame.Level.Index. For example, index 3
            // gives 500 and index 26 gives 500 + 200 * 2 = 900.
            hp += 200 * (int)Math.Floor(ShipGame.Level.Index / 12.0f);

            bosses = new Boss[3];
            bosses[0] = new Boss(ShipGame);
            bosses[0].Terminator = true;
            bosses[0].Accuracy =0.3f;

            bosses[0].Settings = new EnemySettings(1, "Ship01", 10, 1000.0f, 1.0f, 20.0f, 100.0f, hp, 0.05f, true, true);
            bosses[0].ColorScheme = ShipGame.GetColorScheme();
            bosses[0].HueShift = ShipGame.GetHueShift(Index);
            bosses[0].KamikazeTimer = float.MaxValue;

            Vector3 spawnPosition = new Vector3(0, 700, ShipGame.Player.Position.Z - 2000.0f);
            Vector3 movement = new Vector3(0.0f, 50.0f, 0.0f);
            // The squad must already exist and have had SpawnEmpty called before bosses are added
            // to it.
            bossSquad.AddEnemy(bosses[0], movement, spawnPosition);
            ShipGame.Components.Add(bosses[0]);

            bosses[1] = new Boss(ShipGame);
            bosses[1].Terminator = true;
            bosses[1].Accuracy = 0.3f;
            bosses[1].Settings = bosses[0].Settings;
            bosses[1].ColorScheme = ShipGame.GetColorScheme();
            // Hue offsets of 0, -90 and +120 from the level hue tell the three identical bosses
            // apart.
            bosses[1].HueShift = ShipGame.GetHueShift(Index) - 90;
            bosses[1].KamikazeTimer = float.MaxValue;
            spawnPosition = new Vector3(-700, 0, ShipGame.Player.Position.Z - 2000.0f);
            movement = new Vector3(-100, -50, 0);
            bossSquad.AddEnemy(bosses[1], movement, spawnPosition);
            ShipGame.Components.Add(bosses[1]);

            bosses[2] = new Boss(ShipGame);
            bosses[2].Terminator = true;
            bosses[2].Accuracy = 0.3f;
            bosses[2].Settings = bosses[0].Settings;
            bosses[2].ColorScheme = ShipGame.GetColorScheme();
            bosses[2].HueShift = ShipGame.GetHueShift(Index) + 120;
            bosses[2].KamikazeTimer = float.MaxValue;
            spawnPosition = new Vector3(700, 0, ShipGame.Player.Position.Z - 2000.0f);
            movement = new Vector3(100, -50, 0);
            bossSquad.AddEnemy(bosses[2], movement, spawnPosition);
            ShipGame.Components.Add(bosses[2]);
        }

        /// <summary>
        /// Two mine-laying bosses ride a vertical-wave squad at double speed, starting top and left
        /// with opposite horizontal movement.
        /// </summary>
        public void CreateBoss2()
        {
            bossSquad = new Squad.Squad(ShipGame);
            bossSquad.MovementType = MovementType.VerticalWave;
            bossSquad.SpawnEmpty(2000.0f, this);
            bossSquad.SpeedModifier = 2.0f;
            ShipGame.Components.Add(bossSquad);

            int hp = 1000;
            // For example, index 19 gives 1000 + 500 * 1 = 1500 HP.
            hp += 500 * (int)Math.Floor(ShipGame.Level.Index / 12.0f);

            bosses = new Boss[2];
            bosses[0] = new MineLayerBoss(ShipGame);

            bosses[0].Terminator = true;
            bosses[0].Accuracy = 0.3f;

            bosses[0].Settings = new EnemySettings(1, "Ship07", 10, 1000.0f, 1.0f, 20.0f, 100.0f, hp, 0.05f, true, true);
            bosses[0].ColorScheme = ShipGame.GetColorScheme();
            bosses[0].HueShift = ShipGame.GetHueShift(Index);
            bosses[0].KamikazeTimer = float.MaxValue;
            Vector3 spawnPosition = new Vector3(0, 700, ShipGame.Player.Position.Z - 2000.0f);
            Vector3 movement = new Vector3(100.0f, 0.0f, 0.0f);
            bossSquad.AddEnemy(bosses[0], movement, spawnPosition);
            ShipGame.Components.Add(bosses[0]);


            bosses[1] = new MineLayerBoss(ShipGame);
            bosses[1].Terminator = true;
            bosses[1].Accuracy = 0.3f;
            bosses[1].Settings = bosses[0].Settings;
            bosses[1].ColorScheme = ShipGame.GetColorScheme();
            bosses[1].HueShift = ShipGame.GetHueShift(Index) - 90;
            bosses[1].KamikazeTimer = float.MaxValue;
            spawnPosition = new Vector3(-700, 0, ShipGame.Player.Position.Z - 2000.0f);
            movement = new Vector3(-100, 0, 0);
            bossSquad.AddEnemy(bosses[1], movement, spawnPosition);
            ShipGame.Components.Add(bosses[1]);
        }

        /// <summary>
        /// A single boss is held still 700 units ahead of the player at the origin. Its squad does
        /// not steer it: movement is zero and UpdateEnemyDirection is false.
        /// </summary>
        public void CreateBoss3()
        {
            bosses = new Boss[1];
            Boss3 boss = new Boss3(ShipGame);
            boss.ColorScheme = ShipGame.GetColorScheme();
            boss.HueShift = ShipGame.GetHueShift(Index);
            bosses[0] = boss;
            ShipGame.Components.Add(boss);

            bossSquad = new Squad.Squad(ShipGame);
            bossSquad.SpawnEmpty(2000.0f, this);
            bossSquad.UpdateEnemyDirection = false;

            Vector3 spawnPosition = new Vector3(0, 0, ShipGame.Player.Position.Z - 700);

            bossSquad.AddEnemy(boss, Vector3.Zero, spawnPosition);
            boss.State = EnemyState.Static;
            ShipGame.Components.Add(bossSquad);
        }

        /// <summary>
        /// Same placement as CreateBoss3 but with a FinalBoss, which End later ends explicitly.
        /// </summary>
        public void CreateFinalBoss()
        {
            bosses = new Boss[1];
            Boss boss = new FinalBoss(ShipGame);
            boss.ColorScheme = ShipGame.GetColorScheme();
            boss.HueShift = ShipGame.GetHueShift(Index);
            bosses[0] = boss;
            ShipGame.Components.Add(boss);

            bossSquad = new Squad.Squad(ShipGame);
            bossSquad.SpawnEmpty(2000.0f, this);
            bossSquad.UpdateEnemyDirection = false;

            Vector3 spawnPosition = new Vector3(0, 0, ShipGame.Player.Position.Z - 700);

            bossSquad.AddEnemy(boss, Vector3.Zero, spawnPosition);
            boss.State = EnemyState.Static;
            ShipGame.Components.Add(bossSquad);
        }

        /// <summary>
        /// Replaces Level.Update entirely, so no waves are advanced during a boss level.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (ShipGame.GameState != GameState.Playing)
                return;

            if (bossSquad.Dead)
            {
                complete = true;
                for (int i = 0; i < bosses.Length; ++i)
                    ShipGame.Components.Remove(bosses[i]);

                ShipGame.Components.Remove(bossSquad);
            }

            for (int i = 0; i < enemies.Length; ++i)
            {
                // Side enemies are only brought back while the squad lives. On respawn they get HP
                // and MaxHP set to 5 explicitly, which Load does not do.
                if (enemies[i].Dead && !bossSquad.Dead)
                {
                    enemies[i].Respawn();
                    enemies[i].State = EnemyState.Static;
                    enemies[i].HP = 5;
                    enemies[i].MaxHP = 5;
                    enemies[i].StartKamikazeTimer(3000.0f + ((float)ShipGame.Random.NextDouble() * 1000.0f));
                }
            }
        }

        /// <summary>
        /// Ends the squad, then forces every side enemy and boss into the Dead state and drops the
        /// bosses from the component list.
        /// </summary>
        public override void End()
        {
            bossSquad.End();
            for (int i = 0; i < enemies.Length; ++i)
                enemies[i].State = EnemyState.Dead;

            for (int i = 0; i < bosses.Length; ++i)
            {
                bosses[i].State = EnemyState.Dead;
                ShipGame.Components.Remove(bosses[i]);
                // FinalBoss has its own End, which is reached only through this type check.
                if (bosses[i] is FinalBoss)
                    ((FinalBoss)bosses[i]).End();
            }
        }
    }
}
