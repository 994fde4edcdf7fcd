/*
 * An enemy that trails the player at a Z distance of zOffset and sweeps side to side, dropping a
 * mine whenever its shared laserTimer runs out. Taking damage while alive switches it for 5000 ms
 * into an attack mode where it holds the player's X and Y, plus its current xOffset, and fires
 * rocket pairs. After that it cannot be provoked again for a 10000 ms cooldown. Update runs this
 * state machine each frame, moves the ship through InterpolationAnimation, rebuilds its bounds and
 * calls Spawn on death; TakeDamage is the only entry into attack mode.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace RENNOTIA
{
    public class MineLayer : Enemy
    {
        /// <summary>
        /// Eases X and Y toward desiredPosition; Z is overwritten every frame after it runs.
        /// </summary>
        private InterpolationAnimation positionAnimation = new InterpolationAnimation();
        /// <summary>
        /// Sideways offset from the player's X, changed by Direction.X each non-attacking frame and
        /// reversed at ±1.05 × FieldWidth.
        /// </summary>
        private float xOffset;
        private float zOffset;
        /// <summary>
        /// Milliseconds left in the current attack; set to 5000 by TakeDamage.
        /// </summary>
        private float attackPlayerTimer;
        /// <summary>
        /// Milliseconds that must pass after an attack ends before damage can start another one.
        /// </summary>
        private float attackPlayerBufferTimer;
        private bool attackingPlayer;
        private Vector3 desiredPosition;

        public MineLayer(Game game)
            : base(game) { }

        public override void Update(GameTime gameTime)
        {
            if (this.ShipGame.GameState != GameState.Playing) { return; }

            // Once the level is complete the ship keeps drifting 4 units per frame in +X; the
            // reversal checks below are skipped, so it does not turn back.
            if (this.ShipGame.Level.Complete)
            {
                Direction = new Vector3(4, 0, 0);
            }
            // laserTimer gates both LayMine and FireRockets, so mines and rockets share one
            // cooldown.
            laserTimer -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            attackPlayerBufferTimer -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            colorizeAmt = 0;
            if (takingDamage)
            {
                flashTime += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                colorizeAmt = this.ShipGame.Effects.RedFlash.Evaluate(flashTime);
                // The red damage flash lasts 500 ms of accumulated frame time.
                if (flashTime > 500)
                {
                    takingDamage = false;
                }
            }
            if (this.ShipGame.Level.Complete)
            {
                attackingPlayer = false;
                attackPlayerTimer = 0;
            }

            if (attackingPlayer)
            {
                FireRockets();
                Vector3 desiredRotation = Vector3.Zero;
                // In attack mode the ship turns back to zero rotation while it fires.
                if (desiredRotation != rotation)
                {
                    rotationAnimation.Play(rotation, desiredRotation, 1.0f);
                }
                attackPlayerTimer -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (attackPlayerTimer < 0)
                {
                    attackingPlayer = false;
                    // Blocks TakeDamage from starting a new attack for the next 10 seconds.
                    attackPlayerBufferTimer = 10000;
                }
                // Z is zeroed here only for the animation target; it is replaced with the player's
                // Z minus zOffset after the animation step.
                desiredPosition.Z = 0;
                desiredPosition.Y = this.ShipGame.Player.Position.Y;
                desiredPosition.X = this.ShipGame.Player.Position.X + xOffset;
            }
            else
            {
                // Advances per frame rather than per millisecond, so sweep speed depends on frame
                // rate.
                xOffset += Direction.X;
                desiredPosition = new Vector3(
                    this.ShipGame.Player.Position.X + xOffset,
                    this.ShipGame.Player.Position.Y,
                    this.ShipGame.Player.Position.Z - zOffset);
                LayMine();
                if (xOffset < -this.ShipGame.FieldWidth * 1.05)
                {
                    if (!this.ShipGame.Level.Complete)
                    {
                        Direction = new Vector3(2, 0, 0.1f);
                        // Each reversal brings the ship 250 units closer in Z but never nearer
                        // than 1000, e.g. 1500 becomes 1250 and 1000 stays 1000.
                        zOffset = Math.Max(1000, zOffset - 250);
                    }
                }
                else if (xOffset > this.ShipGame.FieldWidth * 1.05)
                {
                    if (!this.ShipGame.Level.Complete)
                    {
                        Direction = new Vector3(-2, 0, 0.1f);
                        zOffset = Math.Max(1000, zOffset - 250);
                    }
                }
                Vector3 newRotation = Vector3.Zero;
                // Yaw and pitch come from the travel direction; for Direction (-2, 0, 0.1) the yaw
                // is atan2(-2, 0.1) ≈ -87.1° and the pitch is 0.
                newRotation.Y = MathHelper.ToDegrees((float)Math.Atan2(Direction.X, Direction.Z));
                newRotation.X = MathHelper.ToDegrees((float)Math.Atan2(Direction.Y, Direction.Z));
                if (newRotation != rotation)
                {
                    rotationAnimation.Play(rotation, newRotation, 1.0f);
                }
            }
            // Only X and Y are compared, because Z is set directly below rather than animated.
            if ((desiredPosition.X != Position.X) || desiredPosition.Y != Position.Y)
            {
                positionAnimation.Play(new Vector3(position.X, position.Y, 0), desiredPosition, 0.5f);
            }

            if (positionAnimation.Running) Position = positionAnimation.GetNext();
            // Forces the Z distance behind the player after any animated X/Y step.
            Position = new Vector3(Position.X, Position.Y, this.ShipGame.Player.Position.Z - zOffset);
            if (rotationAnimation.Running) rotation = rotationAnimation.GetNext();
                UpdateCurrentTransform();
            // The sphere center is moved by currentTransform, so UpdateCurrentTransform has to run
            // first.
            boundingSphere.Center = Vector3.Transform(modelSpaceBoundingSphere.Center, currentTransform);
            boundingSphere.Radius = modelSpaceBoundingSphere.Radius * scale;
            boundingBox = scaledBoundingBox;
            boundingBox.Max += position;
            boundingBox.Min += position;
            // Registered for collision only when it is inside the view frustum and has a smaller Z
            // than the player.
            if (boundingSphere.Intersects(this.ShipGame.BoundingFrustum) && Position.Z < this.ShipGame.Player.Position.Z)
            {
                this.ShipGame.AddToPartitions(this);
            }
            // A dead ship respawns in the same frame, so it is never left inactive.
            if (Dead)
            {
                Spawn();
            }
        }
        protected void DropMine()
        {
        }
        protected void LayMine()
        {
            if (laserTimer <= 0)
            {
                laserTimer = fireRate;
                Vector3 pos = position;
                // Places the mine 40 units behind the ship's sideways travel and 50 units up; with
                // Direction.X = 2 the mine lands 80 units to the left.
                pos.X += -this.Direction.X * 40;
                pos.Y += 50;
                this.ShipGame.LayMine(pos);
            }
        }
        protected void FireRockets()
        {
            // laserTimer is only reset when a firing solution is found, so without one the search
            // repeats every frame.
            if (laserTimer <= 0)
            {
                Vector3 leftMuzzle = new Vector3(-10, 10, 20) + position;
                Vector3 rightMuzzle = new Vector3(10, 10, 20) + position;
                // Searches flight times, from 480 frames down to 2, for the first point where a rocket
                // at 1000 units per second (flightFrames/60 seconds) would land within 100 units of
                // the player's predicted position.
                for (float flightFrames = 480; flightFrames >= 2; flightFrames -= 1)
                {
                    // The aim is solved for the left muzzle only; both rockets share that
                    // direction and rotation.
                    Vector3 predict = this.ShipGame.Player.Position + this.ShipGame.Player.Direction * (flightFrames - 1);
                    if (predict.Z > leftMuzzle.Z)
                    {
                        Vector3 dir = predict - leftMuzzle;
                        float dist = dir.Length();
                        dir /= dist;
                        float rocketSpeed = 1000;
                        Vector3 newPos = leftMuzzle + dir * rocketSpeed * (flightFrames / 60);
                        float predictDist = (predict - newPos).Length();
                        if (predictDist < 100)
                        {
                            // A volley costs eight times the normal fire rate before the next shot
                            // or mine.
                            laserTimer = fireRate * 8;
                            float yRot = MathHelper.ToDegrees((float)Math.Atan2(dir.X, dir.Z));
                            float xRot = MathHelper.ToDegrees((float)Math.Atan2(dir.Y, dir.Z));
                            // Yaw is turned half a revolution about Up and pitch is mirrored about
                            // Right when building the rocket's orientation.
                            Quaternion rocketRotation = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.ToRadians(180 + yRot)) *
                                Quaternion.CreateFromAxisAngle(Vector3.Right, MathHelper.ToRadians(180 - xRot));
                            this.ShipGame.EnemyRockets.Add(leftMuzzle, Color.White, dir, new Vector3(15), 3000, rocketRotation, Settings.DamageMultiplier, false);
                            this.ShipGame.EnemyRockets.Add(rightMuzzle, Color.White, dir, new Vector3(15), 3000, rocketRotation, Settings.DamageMultiplier, false);
                            this.ShipGame.EnemyRockets.PlaySound();
                            break;
                        }
                    }
                }
            }
        }
        public override void TakeDamage(GameTime gameTime, int damage)
        {
            base.TakeDamage(gameTime, damage);
            if (!this.Dead)
            {
                // Starts an attack only when none is running and the post-attack cooldown has
                // expired.
                if (!attackingPlayer && attackPlayerBufferTimer <= 0)
                {
                    attackingPlayer = true;
                    attackPlayerTimer = 5000;
                    // Delays the first volley by two fire-rate periods.
                    laserTimer = fireRate*2;
                }
            }
            else
            {
                // Two orange explosions 30 units to each side of the sphere center, with second
                // arguments of 250 and 500.
                this.ShipGame.PlayExplosion(new Vector3(boundingSphere.Center.X - 30, boundingSphere.Center.Y, boundingSphere.Center.Z), 250, new Color(255, 153, 51), 1.5f);
                this.ShipGame.PlayExplosion(new Vector3(boundingSphere.Center.X + 30, boundingSphere.Center.Y, boundingSphere.Center.Z), 500, new Color(255, 153, 51), 1.5f);
            }
        }
        public override void Initialize()
        {
            base.Initialize();
            // Keeps the bounding sphere at the spawn position until Update computes it from the
            // transform.
            boundingSphere.Center = position;
        }

        public void Spawn()
        {
            this.LoadSettings();
            position = this.ShipGame.Player.Position;
            // Starts far off in X; positionAnimation then carries it toward the player-relative
            // target.
            position.X = 60000;
            zOffset = 1000;
            // One unit past the right-hand bound checked in Update, so the sweep begins from that
            // edge.
            xOffset = this.ShipGame.FieldWidth * 1.05f + 1;
            this.State = RENNOTIA.Squad.EnemyState.Formation;
            boundingSphere.Center = position;
            // Adds between 0 and 250 ms of random spread, so each spawn gets a slightly different
            // rate.
            fireRate = Settings.FireRate + (float)(this.ShipGame.Random.NextDouble() * 250);
        }
    }
}
