/*
 * Runs a drifting, spinning mine with its own explosion emitter. Initialize builds the emitter,
 * loads the model by colour scheme and content name, and calls Respawn to place the mine ahead of
 * the player. Update picks one phase per frame in this priority: explosion countdown, then
 * detonation countdown, then damage flash. It then moves the mine and recycles or kills it once it
 * passes the camera. Detonate starts the detonation countdown and TakeDamage starts the damage
 * flash. Draw reads the same transform and colorize amount that Update computed.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ObtaZo;

namespace RENNOTIA
{
    public class Mine : GameObject
    {
        /// <summary>
        /// Length of the explosion phase in milliseconds; when it ends, the mine dies or respawns.
        /// </summary>
        const float explosionLength = 1000;

        bool autoRespawn = true;
        string contentName = "Asteroid01";

        int HP;
        bool exploded, takingDamage;
        float hueShift, damageTime;
        float detonatedTimer, explosionTimer, colorizeAmt;

        float baseScale = 2.25f;

        Model model;

        ParticleEmitter explosion;
        BoundingSphere modelBoundingSphere;
        private Vector3 position;
        private Vector3 direction = Vector3.Zero;

        float xRotation, yRotation, zRotation;
        float xRotationVelocity, yRotationVelocity, zRotationVelocity;

        Matrix currentTransform;
        Matrix[] transforms;
        List<Triangle> triangles;

        ColorScheme colorScheme;

        public ColorScheme ColorScheme
        {
            get { return colorScheme; }
            set { colorScheme = value; }
        }

        public float HueShift
        {
            set { hueShift = value; }
            get { return hueShift; }
        }

        public bool TakingDamage
        {
            get { return takingDamage; }
        }

        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        public Vector3 Direction
        {
            get { return direction; }
            set { direction = value; }
        }

        public bool Exploding
        {
            // True only while the explosion countdown is running.
            get { return (explosionTimer > 0)?true:false; }
        }

        public bool AutoRespawn
        {
            get { return autoRespawn; }
            set { autoRespawn = value; }
        }

        public bool Exploded
        {
            get { return exploded; }
            set { exploded = value; }
        }

        public BoundingSphere ExplosionSphere
        {
            // Both spheres scale the collision radius; a radius of 50 gives 150 here and 1000 for
            // DetonationSphere.
            get { return new BoundingSphere(boundingSphere.Center, boundingSphere.Radius*3); }
        }

        public BoundingSphere DetonationSphere
        {
            get { return new BoundingSphere(boundingSphere.Center, boundingSphere.Radius * 20); }
        }

        public Matrix Transform
        {
            get { return currentTransform; }
        }

        public string ContentName
        {
            get { return contentName; }
            set { contentName = value; }
        }

        ShipGame ShipGame
        {
            get { return (ShipGame)Game; }
        }

        public float Scale
        {
            get { return scale; }
            set { scale = value; }
        }

        public override bool Dead
        {
            // A disabled component also counts as dead, so Update and Draw skip it.
            get { return (dead || ! base.Enabled); }
        }

        public Mine(Game game)
            : base(game)
        {

        }

        public void UpdateContent()
        {
            if ( model != null )
                model = null;
            // The path is built from the string form of ColorScheme and ContentName, so changing
            // either property requires another call here.
            model = Game.Content.Load<Model>("Models//" + ColorScheme + "//" + ContentName);
        }

        public override void Initialize()
        {
            // The emitter is created before Respawn runs, because Respawn writes
            // explosion.Enabled.
            explosion = new ParticleEmitter(Game);
            explosion.Color = new Color(128, 60,255);
            explosion.ContentName = "SmokeParticle";
            explosion.BaseDirection = new Vector3(0, 0, -1);
            explosion.PositionVariance = new Vector3(0.1f, 0.1f, 0.1f);
            explosion.MaxParticles = 100;
            explosion.DirectionVariance = new Vector3(6, 5, 0);
            explosion.BaseSize = 30;
            explosion.SizeVariance = 20;
            explosion.BaseMaxAge = 1000;
            explosion.MaxAgeVariance = 100;
            explosion.Speed = 3.5f;
            explosion.AutoRespawnEnabled = false;
            explosion.Enabled = false;
            explosion.BlendMode = BlendModes.Additive;
            explosion.DrawOrder = 5;
            Game.Components.Add(explosion);

            UpdateContent();
            transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);

            // Respawn runs before modelBoundingSphere is read, so the sphere is computed again at
            // the end once the mesh bound is known.
            Respawn();

            // Replaces the player-relative Z from Respawn with an absolute -1000 to -2999 for the
            // first placement.
            position.Z = -1000 - ( ShipGame.Random.Next() % 2000 );

            base.Initialize();

            UpdateCurrentTransform();

            modelBoundingSphere = model.Meshes[0].BoundingSphere;

            boundingSphere.Center = Vector3.Transform(modelBoundingSphere.Center, Transform);
            boundingSphere.Radius = modelBoundingSphere.Radius*scale;
        }

        public void Respawn()
        {
            // Every timer and flag is cleared below, so a respawned mine starts with no countdown,
            // flash or explosion in progress.
            scale = 10;
            HP = 50;
            // X and Y fall within roughly a quarter field either side of centre; Z is 2000 to 3999
            // units ahead. With FieldWidth 1600, X ranges about -400 to +399.
            position = new Vector3(-ShipGame.FieldWidth / 4 + (ShipGame.Random.Next() % ShipGame.FieldWidth / 2), -ShipGame.FieldHeight / 4 + (ShipGame.Random.Next() % ShipGame.FieldHeight / 2), -(2000 + (ShipGame.Random.Next() % 2000)));
            position += ShipGame.Player.Position;
            direction = Vector3.Zero;
            giveEnabled = true;

            xRotation = ShipGame.Random.Next() % 360;
            yRotation = ShipGame.Random.Next() % 360;
            zRotation = ShipGame.Random.Next() % 360;
            float maxRotationSpeed = 0.5f;
            xRotationVelocity = (float)ShipGame.Random.NextDouble() * maxRotationSpeed;
            yRotationVelocity = (float)ShipGame.Random.NextDouble() * maxRotationSpeed;
            zRotationVelocity = (float)ShipGame.Random.NextDouble() * maxRotationSpeed;

            takingDamage = false;
            damageTime = 0;
            detonatedTimer = 0;
            explosionTimer = 0;

            dead = false;
            exploded = false;
            explosion.Enabled = false;

            UpdateCurrentTransform();

            boundingSphere.Center = Vector3.Transform(modelBoundingSphere.Center, Transform);
            boundingSphere.Radius = modelBoundingSphere.Radius * scale;

        }

        /// <summary>
        /// A new delay is ignored while a countdown is running, unless it is zero. Adding 1 keeps
        /// the timer positive even for delay 0, so Update sees it. For example, delay 0 sets 1 ms,
        /// and the explosion starts on the next update.
        /// </summary>
        public void Detonate(float delay)
        {
            if (detonatedTimer <= 0 || delay == 0 )
                detonatedTimer = delay + 1;
        }

        /// <summary>
        /// Scale first, then the X, Y and Z turns in degrees, then translation; the same order as
        /// the pickup.
        /// </summary>
        protected void UpdateCurrentTransform()
        {
            currentTransform = 
                Matrix.CreateScale(scale) *
                Matrix.CreateRotationX(MathHelper.ToRadians(xRotation)) *
                Matrix.CreateRotationY(MathHelper.ToRadians(yRotation)) *
                Matrix.CreateRotationZ(MathHelper.ToRadians(zRotation)) *
                Matrix.CreateTranslation(position);
        }

        public override void Update(GameTime gameTime)
        {
            if (ShipGame.GameState != GameState.Playing)
                return;

            if (Dead)
                return;

            // Built before this frame's rotation and movement, so the collision sphere and Draw
            // both use the same, one-step-old transform.
            UpdateCurrentTransform();

            // Mines drift along -Z, the way the player flies, at 60% of the player's speed, recomputed
            // every frame.
            direction.Z = -ShipGame.Player.Speed * 0.6f;

            // rotate the mine
            float timeMult = (float)gameTime.ElapsedGameTime.TotalSeconds * 50;
            xRotation += xRotationVelocity * timeMult;
            yRotation += yRotationVelocity * timeMult;
            zRotation += zRotationVelocity * timeMult;

            boundingSphere.Center = Vector3.Transform(modelBoundingSphere.Center, Transform);
            boundingSphere.Radius = modelBoundingSphere.Radius * scale;

            // Cleared every frame; only the detonation and damage branches below set it.
            colorizeAmt = 0;

            if (explosionTimer > 0)
            {
                explosion.Position = position;
                explosionTimer -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                // Respawn clears dead again, so an auto-respawning mine comes straight back.
                if (explosionTimer <= 0)
                {
                    dead = true;
                    if (autoRespawn)
                        Respawn();
                }
            }
            else if (detonatedTimer > 0)
            {
                detonatedTimer -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (detonatedTimer <= 0)
                {
                    explosionTimer = explosionLength;
                    explosion.Position = new Vector3(position.X, position.Y, position.Z - 500);
                    explosion.Enabled = true;
                    explosion.Respawn();
                }
                else
                {
                    
                    // Measures elapsed time against a 3000 ms countdown; for example, a timer of
                    // 2500 evaluates the flash at 500.
                    colorizeAmt = ShipGame.Effects.RedFlash.Evaluate(3000-detonatedTimer);                    
                }
            }
            else if (takingDamage)
            {
                damageTime += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                colorizeAmt = ShipGame.Effects.RedFlash.Evaluate(damageTime);
                // Each hit resets damageTime, so the flash lasts until just over 100 ms after the
                // latest hit.
                if (damageTime > 100)
                    takingDamage = false;
            }

            position += direction * (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Once the mine is more than 100 units past the camera, it is recycled or killed, but
            // not after the level is complete.
            if (position.Z - 100 > ShipGame.CameraPosition.Z && !ShipGame.Level.Complete)
            {
                if (autoRespawn)
                    Respawn();
                else
                    dead = true;
            }

            // Only mines still ahead of the player, at lower Z, are added to the partitions.
            if ( position.Z < ShipGame.Player.Position.Z )
                ShipGame.AddToPartitions(this);

            base.Update(gameTime);
        }

        /// <summary>
        /// Damage applies even to a dead mine, but the !dead check lets the explosion sound and the
        /// exploded flag happen once. With HP 50, three hits of 20 leave -10 and trigger it.
        /// </summary>
        public override void TakeDamage(GameTime gameTime, int damage)
        {
            takingDamage = true;
            damageTime = 0;
            HP -= damage;

            if (HP <= 0 && !dead)
            {
                dead = true;
                ShipGame.PlayExplosion(Vector3.Transform(modelBoundingSphere.Center, Transform), 0f);
                exploded = true;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            if (ShipGame.GameState == GameState.MainMenu)
                return;

            // Hidden during the explosion phase as well, leaving only the emitter visible.
            if (Dead || explosionTimer > 0)
                return;

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    effect.Parameters["xWorld"].SetValue(Transform);
                    effect.Parameters["xView"].SetValue(ShipGame.ViewMatrix);
                    effect.Parameters["xViewInv"].SetValue(Matrix.Invert(ShipGame.ViewMatrix));
                    effect.Parameters["xProjection"].SetValue(ShipGame.ProjectionMatrix);



                    // Diffuse is orange while a detonation countdown runs and red otherwise.
                    if (detonatedTimer > 0)
                    {
                        effect.Parameters["xDiffuseColor"].SetValue(new Vector4(1, 0.5f, 0, 1));
                    }
                    else
                    {
                        effect.Parameters["xDiffuseColor"].SetValue(new Vector4(1, 0, 0, 1));
                    }

                    effect.Parameters["xColorizeAmt"].SetValue(colorizeAmt);

                    
                    effect.Parameters["xHSVEnabled"].SetValue(true);
                    effect.Parameters["xHueShift"].SetValue(hueShift);
                    
                }

                mesh.Draw();

                
            }

            base.Draw(gameTime);
        }

    }
}
