/*
 * Defines boss enemies on top of Enemy. The base boss halves incoming damage while the player's
 * chaos timer runs. The mine-laying boss drops mines on a randomized timer while it holds
 * formation. Both pass the rest of their update and damage handling to Enemy, so flashing, death,
 * explosions and pickup drops happen there.
 */
using System;
using Microsoft.Xna.Framework;
using RENNOTIA.Squad;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace RENNOTIA {
    public class Boss : Enemy {
        public Boss(Game game) : base(game) {
            
        }

        /// <summary>
        /// The int cast truncates the halved value, so 5 becomes 2 and 1 becomes 0.
        /// Enemy.TakeDamage still starts the red flash even for zero damage.
        /// </summary>
        public override void TakeDamage(GameTime gameTime, int damage) {
            if (ShipGame.Player.ChaosTimer.Running) {
                damage = (int)(damage * 0.5f);
            }

            base.TakeDamage(gameTime, damage);
        }
    }

    public class MineLayerBoss : Boss {

        InterpolationAnimation positionAnimation = new InterpolationAnimation();
        Vector3 desiredPosition;
        float xOffset, zOffset;

        // attacks
        GameTimer mineTimer = new GameTimer();
        float attackPlayerTimer;
        float attackPlayerBufferTimer;
        bool attackingPlayer;

        public MineLayerBoss(Game game) : base(game) {

        }

        public override void Update(GameTime gameTime) {

            if (ShipGame.GameState != GameState.Playing) {
                return;
            }

            // Mines are laid only in Formation. Each time the timer runs out, one mine is laid and
            // the next interval is drawn from 1000 to 2000.
            if (State == EnemyState.Formation) {
                mineTimer.Update(gameTime);
                if (!mineTimer.Running) {
                    LayMine();
                    mineTimer.Start(1000 + (float)ShipGame.Random.NextDouble() * 1000f);
                }
            }
            
            base.Update(gameTime);
        }

        protected void DropMine() {

        }

        public override void Initialize() {
            // The first interval is 2000 to 4000, longer than later ones. It is started before
            // Enemy.Initialize runs.
            mineTimer.Start(2000 + (float)ShipGame.Random.NextDouble() * 2000f);
            base.Initialize();
        }

        protected void LayMine() {
            // The mine appears 25 above and 50 further along negative Z from the boss's position.
            Vector3 minePosition = position;
            minePosition.Y += 25;
            minePosition.Z -= 50;
            ShipGame.LayMine(minePosition);
        }

        protected void FireRockets() {
            Vector3 fireLeft = new Vector3(-10,10,20) + position;
            Vector3 fireRight = new Vector3(10, 10, 20) + position;

            // Steps i from 480 down to 2. Each step predicts the player at Position +
            // Direction*(i-1) and a rocket that has moved 1000*(i/60) along the aim, so i=480
            // means 8000 units. The first i whose predicted miss is under 100 fires both rockets
            // and sets an 8x cooldown.
            for (float i = 480; i >= 2; i-= 1f) {
                Vector3 destination = ShipGame.Player.Position + ShipGame.Player.Direction * (i - 1);
                if (destination.Z > fireLeft.Z) {
                    Vector3 intercept = destination - fireLeft;
                    float intLength = intercept.Length();
                    intercept /= intLength;

                    // The Z component is halved after normalizing, so the rocket direction is no
                    // longer unit length. The test below uses the same shortened vector.
                    intercept.Z = intercept.Z / 2f;

                    Vector3 pos = fireLeft + intercept * 1000 * (i/60f);

                    float dist = (destination - pos).Length();
                    if (dist < 100) {
                        laserTimer = fireRate*8.0f;
                        float xRot = MathHelper.ToDegrees((float)Math.Atan2(intercept.X, intercept.Z));
                        float yRot = MathHelper.ToDegrees((float)Math.Atan2(intercept.Y, intercept.Z));

                        // Yaw gets an extra 180 degrees, unlike the enemy lasers in FireWeapon.
                        Quaternion rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.ToRadians(180 + xRot)) *
                            Quaternion.CreateFromAxisAngle(Vector3.Right, MathHelper.ToRadians(-yRot));
                        ShipGame.EnemyRockets.Add(fireLeft, Color.White, intercept, new Vector3(15), 3000, rotation, this.Settings.DamageMultiplier, false);
                        ShipGame.EnemyRockets.Add(fireRight, Color.White, intercept, new Vector3(15), 3000, rotation, this.Settings.DamageMultiplier, false);
                        ShipGame.EnemyRockets.PlaySound();
                        return;
                    }
                }
            }
            
        }
    }
    
}
