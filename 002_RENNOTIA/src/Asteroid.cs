namespace RENNOTIA
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    using ObtaZo;

    using System.Collections.Generic;

    /// <summary>
    /// Represents an asteroid that the player can fight against.
    /// All asteroids are identical except for position, direction, and initial rotation based on Respawn().
    /// </summary>
    public class Asteroid : GameObject
    {
        #region Control Properties

        /// <summary>
        /// The points required to destroy the asteroid.
        /// </summary>
        private int HP;

        /// <summary>
        /// Gets or sets the index of the asteroid.
        /// </summary>
        /// <value>The index.</value>
        public int Index
        {
            get { return this.index; }
            set { this.index = value; }
        }

        /// <summary>
        /// The index of the asteroid.
        /// </summary>
        private int index;

        /// <summary>
        /// Gets a value indicating whether this instance is taking damage.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is taking damage; otherwise, <c>false</c>.
        /// </value>
        public bool TakingDamage
        {
            get { return this.takingDamage; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Asteroid"/> is far.
        /// </summary>
        /// <value>
        ///     <c>true</c> if far; otherwise, <c>false</c>.
        /// </value>
        public bool Far
        {
            get { return this.far; }
            set { this.far = value; }
        }

        /// <summary>
        /// Whether this asteroid spawns further away.
        /// </summary>
        private bool far;

        #endregion

        #region Movement Properties

        /// <summary>
        /// Gets or sets the position of the asteroid.
        /// </summary>
        /// <value>The position.</value>
        public Vector3 Position
        {
            get { return this.position; }
            set { this.position = value; }
        }

        /// <summary>
        /// Gets or sets the direction the asteroid is traveling in.
        /// </summary>
        /// <value>The direction.</value>
        public Vector3 Direction
        {
            get { return this.direction; }
            set { this.direction = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [auto respawn].
        /// </summary>
        /// <value><c>true</c> if [auto respawn]; otherwise, <c>false</c>.</value>
        public bool AutoRespawn
        {
            get { return this.autoRespawn; }
            set { this.autoRespawn = value; }
        }

        /// <summary>
        /// Whether the asteroid exploded as its death.
        /// </summary>
        private bool exploded;

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Asteroid"/> is exploded.
        /// </summary>
        /// <value><c>true</c> if exploded; otherwise, <c>false</c>.</value>
        public bool Exploded
        {
            get { return this.exploded; }
            set { this.exploded = value; }
        }

        /// <summary>
        /// Gets the transform.
        /// </summary>
        /// <value>The transform.</value>
        public Matrix Transform
        {
            get { return this.currentTransform; }
        }

        #endregion

        #region Content Properties

        /// <summary>
        /// Gets or sets the name of the content file.
        /// </summary>
        /// <value>The name of the content.</value>
        public string ContentName
        {
            get { return this.contentName; }
            set { this.contentName = value; }
        }
        
        #endregion

        #region Construction Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="Asteroid"/> class.
        /// </summary>
        /// <param name="game">The game.</param>
        public Asteroid(Game game)
            : base(game)
        {
        }

        #endregion

        #region Operation Methods

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override void Initialize()
        {
            // Loads by contentName, so ContentName must be set before Initialize runs.
            model = Game.Content.Load<Model>("Models//Asteroids//" + contentName);

            transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);

            // init
            Respawn();

            // set so that the player never starts in an asteroid. mostly just nice for debugging.
            position.Z = -100 - ShipGame.Random.Next() % 2000;

            base.Initialize();

            // Respawn above has already set scale, which the radius below relies on. It also reads
            // ShipGame.Level and ShipGame.Player, so both must exist when this runs. The bounds
            // Respawn computed used a model sphere that was not yet set, so they are replaced
            // here. The center stays in model space until the next Update moves it into world
            // space.
            modelBoundingSphere = model.Meshes[0].BoundingSphere;
            boundingSphere = model.Meshes[0].BoundingSphere;
            boundingSphere.Radius = boundingSphere.Radius * scale;
        }

        /// <summary>
        /// Initializes the position.
        /// </summary>
        protected void InitPosition()
        {
        }

        /// <summary>
        /// Respawns this instance.
        /// </summary>
        public void Respawn()
        {
            // Scale is 2 to the power 0..4, so 1, 2, 4, 8 or 16 before baseScale is added. With
            // baseScale 10 the result is 11 to 26.
            scale = (float)System.Math.Pow(2, ShipGame.Random.Next() % 5);

            // make asteroids grow slightly as game progress
            scale += baseScale;

            // HP grows with size: scale 11 gives 55 HP, and scale 26 gives 130.
            HP = (int)(5 * scale);

            // X falls in [-FieldWidth/2, FieldWidth/2) and Y in [-FieldHeight/2, FieldHeight/2).
            // Random.Next is never negative, so the modulo never drops below zero.
            position = new Vector3((-ShipGame.FieldWidth / 2 + ShipGame.Random.Next() % ShipGame.FieldWidth), (-ShipGame.FieldHeight / 2 + ShipGame.Random.Next() % ShipGame.FieldHeight), 0);

            if (far)
            {
                // This runs before the offset below, so only the random spread is widened
                // fourfold, not the player or boss position.
                position *= 4;
            }

            // On the final level the level is cast to BossLevel1 and its first boss is read, so
            // that level must be a BossLevel1 with at least one boss.
            if (ShipGame.Level.Index == ShipGame.FinalLevel)
            {
                // put the asteroids behind the boss
                Vector3 offsetFromBoss = position;
                // Pushes the spawn point out from the boss center by the boss radius, along the
                // spawn's own direction, so it starts outside the boss sphere.
                offsetFromBoss.Normalize();
                offsetFromBoss *= ((BossLevel1)ShipGame.Level).Bosses[0].BoundingSphere.Radius;

                position += offsetFromBoss;
                position += ((BossLevel1)ShipGame.Level).Bosses[0].BoundingSphere.Center;
            }
            else
            {
                position += ShipGame.Player.Position;
            }

            // Every spawn is pushed a further 2500 to 4499 units along -Z.
            position.Z += -(2500 + ShipGame.Random.Next() % 2000);

            direction = Vector3.Zero;
            // Drift is only along +Z and is below 0.01. Update multiplies it by 100 per second, so
            // the speed is under 1 unit per second.
            direction.Z = (float)ShipGame.Random.NextDouble() * .01f;

            giveEnabled = true;

            // Rotations are in degrees and are converted to radians only when the transform is
            // built.
            xRotation = ShipGame.Random.Next() % 360;
            yRotation = ShipGame.Random.Next() % 360;
            zRotation = ShipGame.Random.Next() % 360;

            // higher = more fizzy spinning and less predictable
            float maxRotationSpeed = .5f;
            // Each axis turns up to 0.5 degrees per 1/50 s, so up to 25 degrees per second.
            xRotationVelocity = (float)ShipGame.Random.NextDouble() * maxRotationSpeed;
            yRotationVelocity = (float)ShipGame.Random.NextDouble() * maxRotationSpeed;
            zRotationVelocity = (float)ShipGame.Random.NextDouble() * maxRotationSpeed;

            // Clears the flash and the dead flags so a reused asteroid starts clean.
            takingDamage = false;
            damageTime = 0;

            dead = false;
            exploded = false;

            // The transform is brought to the new position first, so that the bounding sphere
            // leaves the spot where the asteroid was hit.
            UpdateCurrentTransform();
            boundingSphere.Center = Vector3.Transform(modelBoundingSphere.Center, Transform);
            boundingSphere.Radius = modelBoundingSphere.Radius * scale;
        }

        /// <summary>
        /// Updates the current transform from the scale, rotations and position.
        /// </summary>
        protected void UpdateCurrentTransform()
        {
            // XNA uses row vectors, so this scales first, then rotates about X, Y and Z in that
            // order, then translates.
            currentTransform
                = Matrix.CreateScale(scale)
                * Matrix.CreateRotationX(MathHelper.ToRadians(xRotation))
                * Matrix.CreateRotationY(MathHelper.ToRadians(yRotation))
                * Matrix.CreateRotationZ(MathHelper.ToRadians(zRotation))
                * Matrix.CreateTranslation(position);
        }

        /// <summary>
        /// Updates the specified game time.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public override void Update(GameTime gameTime)
        {
            // Asteroids freeze outside Playing. A dead one neither moves, flashes nor respawns
            // here until Respawn is called.
            if (ShipGame.GameState != GameState.Playing)
            {
                return;
            }

            if (dead)
            {
                return;
            }

            float amt;

            // Rotation speed is tuned per 1/50 s: at 60 frames per second amt is about 0.83.
            amt = (float)gameTime.ElapsedGameTime.TotalSeconds * 50;

            xRotation += xRotationVelocity * amt;
            yRotation += yRotationVelocity * amt;
            zRotation += zRotationVelocity * amt;

            UpdateCurrentTransform();

            boundingSphere.Center = Vector3.Transform(modelBoundingSphere.Center, Transform);
            boundingSphere.Radius = modelBoundingSphere.Radius * scale;

            // Reset every frame so the red tint applies only while takingDamage is set.
            colorizeAmt = 0;

            if (takingDamage)
            {
                // damageTime is in milliseconds to match the RedFlash curve keys from 0 to 100.
                damageTime += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                // 0 to 1
                colorizeAmt = ShipGame.Effects.RedFlash.Evaluate(damageTime);

                // The flash ends on the first frame past 100 ms, which is one full cycle of the
                // curve.
                if (damageTime > 100)
                {
                    // flash time is completed
                    takingDamage = false;
                }
            }

            position += direction * 100 * (float)gameTime.ElapsedGameTime.TotalSeconds;

            // An asteroid counts as passed once it is more than 50 units beyond the camera along
            // +Z.
            if (position.Z - 50 > ShipGame.CameraPosition.Z)
            {
                // this asteroid has passed player. respawn, hide, whatever...
                // (only if we're auto-respawning)
                // unless the player just died or changed levels, don't it in that case
                if (!ShipGame.Level.Complete || ShipGame.GameEnded)
                {
                    // Reached only while the level is incomplete or the game has ended. Otherwise
                    // a passed asteroid is left as it is, neither respawned nor killed.
                    if (autoRespawn)
                    {

                        Respawn();
                    }
                    else
                    {
                        dead = true;
                    }
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Takes damage to this asteroid
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public override void TakeDamage(GameTime gameTime, int damage)
        {
            // Every hit restarts the flash from the start of the curve, even on an asteroid that
            // is already dead.
            takingDamage = true;
            damageTime = 0;

            HP -= damage;

            if (HP <= 0)
            {
                // The dead check makes the explosion play only once, even if more hits land after
                // HP reaches zero.
                if (!dead)
                {
                    dead = true;
                    ShipGame.PlayExplosion(Vector3.Transform(modelBoundingSphere.Center, Transform), 0);
                    exploded = true;
                }
            }
        }

        /// <summary>
        /// Takes damage to this asteroid, without exploding.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public void TakeDamageNoExplode(GameTime gameTime, int damage)
        {
            // Same as TakeDamage except that Exploded stays false. The explosion effect still
            // plays.
            takingDamage = true;
            damageTime = 0;

            HP -= damage;

            if (HP <= 0)
            {
                if (!dead)
                {
                    dead = true;
                    ShipGame.PlayExplosion(Vector3.Transform(modelBoundingSphere.Center, Transform), 0);
                }
            }
        }

        /// <summary>
        /// Draws the specified game time.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public override void Draw(GameTime gameTime)
        {
            if (ShipGame.GameState == GameState.MainMenu)
            {
                return;
            }

            if (!dead)
            {
                // Meshes are drawn here only while flashing. Outside the flash this method draws
                // nothing itself and only calls base.Draw.
                if (takingDamage)
                {
                    // the asteroid is flashing
                    foreach (ModelMesh mesh in model.Meshes)
                    {
                        foreach (Effect currentEffect in mesh.Effects)
                        {
                            currentEffect.Parameters["xWorld"].SetValue(Transform);
                            currentEffect.Parameters["xView"].SetValue(ShipGame.ViewMatrix);
                            currentEffect.Parameters["xViewInv"].SetValue(Matrix.Invert(ShipGame.ViewMatrix));
                            currentEffect.Parameters["xProjection"].SetValue(ShipGame.ProjectionMatrix);

                            // don't use normal colors if colorize is > 0
                            currentEffect.Parameters["xDiffuseColor"].SetValue(new Vector4(1, 0, 0, 1));
                            currentEffect.Parameters["xColorizeAmt"].SetValue(colorizeAmt);
                        }

                        mesh.Draw();
                    }
                }
            }
            
            base.Draw(gameTime);
        }

        #endregion

        #region Fields

        // base scale of asteroids - good to have this so that tougher asteroids always are tougher
        private float baseScale = 10;

        /// <summary>
        /// Whether this asteroid will automatically respawn (during attract mode).
        /// </summary>
        private bool autoRespawn = true;

        // base model g and data
        Model model;

        // content stuff
        private string contentName = "Asteroid01";

        BoundingSphere modelBoundingSphere;

        bool takingDamage;
        float damageTime;

        float colorizeAmt;
        #endregion

        #region Movement

        Vector3 position;

        Vector3 direction;

        float xRotation;
        float yRotation;
        float zRotation;

        float xRotationVelocity;
        float yRotationVelocity;
        float zRotationVelocity;

        Matrix[] transforms;
        Matrix currentTransform;
        #endregion

        #region Helper Properties

        /// <summary>
        /// Reference cast of base.Game to ShipGame.
        /// </summary>
        /// <value>The ship game.</value>
        private ShipGame ShipGame
        {
            get { return (ShipGame)Game; }
        }

        /// <summary>
        /// Triangles of the asteroid... not used atm.
        /// </summary>
        private List<Triangle> triangles;

        #endregion
    }
}
