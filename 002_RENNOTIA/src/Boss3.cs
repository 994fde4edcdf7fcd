/*
 * Runs a boss that stays 700 units further along -Z than the player and eases toward the player's
 * X and Y. It fires aimed lasers from four gun points and aimed rockets from sixteen launch
 * points, each on its own millisecond countdown. Each Update moves the boss, ticks every timer,
 * and calls FireLaserAim or FireRocketAim when a timer expires. Both fire methods share
 * GetAimDirection for a lead direction and differ only in the rotation they build and the pool
 * they add to.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RENNOTIA.Squad;
using Microsoft.Xna.Framework.Input;

namespace RENNOTIA
{
    class Boss3 : Boss
    {

        Vector3 desiredPosition;

        float[] rocketTimers = new float[16];
        float[] laserTimers = new float[4];

        Vector3 offset = Vector3.Zero;

        InterpolationAnimation positionAnimation = new InterpolationAnimation();

        public Boss3(Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            // health increases by 3000 for every 12 bosses, so boss 1 has 3000, boss 2 has 3000, boss 3 has 3000, ... boss 12 has 3000, boss 13 has 6000, boss 25 has 9000, etc...
            int healthFactor = 3000 + (3000 * (int)Math.Floor(ShipGame.Level.Index / 12.0f));
            

            Settings = new EnemySettings(5, "Ship05", 10, 250, 1, 40, 100, healthFactor, 0.05f, true, true);
            Direction = new Vector3(0.3f, 0, 0);
            State = EnemyState.Static;
            Position = new Vector3(0, 0, ShipGame.Player.Position.Z - 700);


            // Timers are staggered so the shots spread out: rocket i first fires after 3000 + 300i
            // ms (3000 to 7500), and laser i after 3000 + 500i ms (3000 to 4500).
            for (int i = 0; i < rocketTimers.Length; i++)
            {
                rocketTimers[i] = 3000 + (i * 300);

                if (i < 4)
                    laserTimers[i] = 3000 + (i * 500);
            }
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            if (ShipGame.GameState != GameState.Playing)
                return;

            desiredPosition = new Vector3(ShipGame.Player.Position.X, ShipGame.Player.Position.Y, ShipGame.Player.Position.Z - 700);

            // Whenever the player's X or Y differs from the boss's, the 0.5 interpolation restarts
            // from the current position, so the boss chases a target that keeps moving.
            if (desiredPosition.X != Position.X || desiredPosition.Y != Position.Y)
            {
                positionAnimation.Play(Position, desiredPosition, 0.5f);
            }

            if ( positionAnimation.Running )
                Position = positionAnimation.GetNext();

            // Z is overwritten after the animation so the 700-unit gap holds exactly, whatever Z
            // the interpolation produced.
            Position = new Vector3(Position.X, Position.Y, ShipGame.Player.Position.Z - 700);

            // The offset moves 0.3 per update, and Direction.X flips sign once the offset passes
            // 200 or -200, so the offset swings back and forth between those bounds.
            offset += Direction;

            if (offset.X > 200)
            {
                Direction = new Vector3(-Direction.X, 0, 0);
            }
            else if (offset.X < -200)
            {
                Direction = new Vector3(-Direction.X, 0, 0);
            }

            for (int i = 0; i < 4; i++)
            {
                laserTimers[i] -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (laserTimers[i] <= 0)
                {
                    Vector3 laserPosition = Position;

                    if (i == 0)
                        laserPosition += new Vector3(-160, -15, 0);
                    else if (i == 1)
                        laserPosition += new Vector3(-30, -15, 0);
                    else if (i == 2)
                        laserPosition += new Vector3(30, -15, 0);
                    else if (i == 3)
                        laserPosition += new Vector3(160, -15, 0);

                    FireLaserAim(laserPosition);

                    // Laser timers are reset to 8000, which drops any overshoot past zero; rocket
                    // timers below add 10000 instead, keeping their cadence (a timer at -16
                    // becomes 9984).
                    laserTimers[i] = 8000;
                }
            }

            for (int i = 0; i < rocketTimers.Length; i++)
            {
                rocketTimers[i] -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (rocketTimers[i] <= 0)
                {
                    rocketTimers[i] += 10000;

                    Vector3 rocketPosition = Position;
                    rocketPosition.Y += 16;
                    rocketPosition.Z -= 20;
                    // Rockets form four groups of four at X offsets -100, -50, 50 and 100, spaced
                    // 0.1 apart within a group; for example, i = 5 gives -50 + 0.1 = -49.9.
                    if ( i < 4 )
                        rocketPosition.X += -100 + i * 0.1f;
                    else if (i < 8)
                        rocketPosition.X += -50 + (i-4) * 0.1f;
                    else if (i < 12)
                        rocketPosition.X += 50 + (i - 8) * 0.1f;
                    else
                        rocketPosition.X += 100 + (i - 12) * 0.1f;
                
                    ShipGame.EnemyRockets.PlaySound();
                    
                    FireRocketAim(rocketPosition);
                }                
            }

            base.Update(gameTime);
            
        }

        /// <summary>
        /// Counts i down from 480 to 10 and predicts the player at its sphere centre plus Direction
        /// times (i - 1). Predictions whose Z is not greater than the shot's are skipped. The test
        /// shot flies straight at the predicted point, so a prediction counts when its distance is
        /// within 20 of 1000 * i / 60. For example, i = 60 needs a distance of 980 to 1020. The
        /// largest qualifying i wins; if none qualifies, +Z is returned.
        /// </summary>
        protected Vector3 GetAimDirection(Vector3 position)
        {
            // get direction and position of the player at various distances from this enemy
            // find best fit for this enemy as it moves towards the player
            for (float i = 480; i >= 10; i-- )
            {
                Vector3 playerPosition = ShipGame.Player.BoundingSphere.Center + (ShipGame.Player.Direction * (i - 1));

                if ( playerPosition.Z > position.Z )
                {
                    Vector3 rocketDirection = playerPosition - position;
                    float d = rocketDirection.Length();
                    rocketDirection /= d;

                    Vector3 rocketPosition = position + (rocketDirection * 1000 * (i/60));

                    float missDistance = (playerPosition - rocketPosition).Length();

                    if (missDistance < 20)
                    {
                        return rocketDirection;
                    }
                }
            }

            return Vector3.Backward;            
        }

        private void FireRocketAim(Vector3 rocketPosition)
        {
            Vector3 aimDirection = GetAimDirection(rocketPosition);

            // Yaw and pitch come from Atan2 of the aim's X and Y against its Z; rockets turn about
            // Right by 180 - pitch, where lasers use -pitch.
            float yaw = MathHelper.ToDegrees((float)Math.Atan2(aimDirection.X, aimDirection.Z));
            float pitch = MathHelper.ToDegrees((float)Math.Atan2(aimDirection.Y, aimDirection.Z));

            Quaternion rocketRotation =
                    Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.ToRadians(yaw)) *
                    Quaternion.CreateFromAxisAngle(Vector3.Right, MathHelper.ToRadians(180 - pitch));

            ShipGame.EnemyRockets.Add(rocketPosition, Color.White, aimDirection, new Vector3(3f), 3000.0f, rocketRotation, 1.0f, false);
        }

        private void FireLaserAim(Vector3 laserPosition)
        {
            Vector3 aimDirection = GetAimDirection(laserPosition);

            float yaw = MathHelper.ToDegrees((float)Math.Atan2(aimDirection.X, aimDirection.Z));
            float pitch = MathHelper.ToDegrees((float)Math.Atan2(aimDirection.Y, aimDirection.Z));

            Quaternion laserRotation =
                    Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.ToRadians(yaw)) *
                    Quaternion.CreateFromAxisAngle(Vector3.Right, MathHelper.ToRadians(-pitch));

            ShipGame.EnemyLasers.Add(laserPosition, Color.White, aimDirection, new Vector3(3f), 3000.0f, laserRotation, 1.0f, false);
        }
    }
}
