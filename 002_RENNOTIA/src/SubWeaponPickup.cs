/*
 * Represents one collectible sub-weapon that drifts along the playfield while spinning, with a
 * particle emitter following it. Initialize must run before Spawn, since it creates the emitter
 * that Spawn colours and restarts. Spawn picks a random weapon type, loads that model and scale,
 * places the pickup and computes its bounding sphere; Update spins and moves it each frame while
 * playing, keeps the emitter on top of it, and deactivates it once it has passed the player.
 * MoveTowardPlayer adds a pull toward the player that stays in effect until called again or the
 * next Spawn.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RENNOTIA
{
    public class SubWeaponPickup : DrawableGameComponent
    {
        #region Fields
        Model model;


        BoundingSphere boundingSphere;
        BoundingSphere modelBoundingSphere;

        SubWeaponType subWeaponType;

        Matrix[] transforms;

        int hueShift;

        float xRotation, yRotation, zRotation;
        float xRotationVelocity, yRotationVelocity, zRotationVelocity;
        /// <summary>
        /// Scale used both in Transform and to size the bounding sphere; Spawn sets it per model,
        /// 30 for the rockets and 5 for the grenade.
        /// </summary>
        float scale = 30;

        Vector3 position;
        Vector3 direction;
        bool active;

        ParticleEmitter emitter;

        /// <summary>
        /// Extra velocity toward the player, zero after Spawn until MoveTowardPlayer sets it.
        /// </summary>
        Vector3 playerDirection;

        public SubWeaponType SubWeaponType
        {
            get { return subWeaponType; }
            set { subWeaponType = value; }
        }

        #endregion
        #region Properties

        public bool Active
        {
            get { return active; }
            set 
            { 
                active = value;
                // Keeps the emitter in step with the pickup when activity is set from outside;
                // Spawn and Update write the field directly and toggle the emitter themselves.
                if (emitter != null) emitter.Enabled = value;
            }
        }

        public BoundingSphere BoundingSphere
        {
            get { return boundingSphere; }
        }

        /// <summary>
        /// A sphere 20 times the pickup's radius around the same centre.
        /// </summary>
        public BoundingSphere AttractionSphere
        {
            get { return new BoundingSphere(boundingSphere.Center, boundingSphere.Radius * 20); }
        }

        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        private ShipGame ShipGame
        {
            get { return (ShipGame)Game; }
        }
        #endregion

        /// <summary>
        /// Applied left to right: root bone, uniform scale, rotations about X, Y then Z in degrees,
        /// then translation to position.
        /// </summary>
        public Matrix Transform
        {
            get
            {
                return transforms[0] *
                    Matrix.CreateScale(new Vector3(scale)) *
                    Matrix.CreateRotationX(MathHelper.ToRadians(xRotation)) *
                    Matrix.CreateRotationY(MathHelper.ToRadians(yRotation)) *
                    Matrix.CreateRotationZ(MathHelper.ToRadians(zRotation)) *
                    Matrix.CreateTranslation(position);
            }
        }

        #region Constructor and spawning

        public SubWeaponPickup(Game game)
            : base(game)
        {
        }

        public void Spawn(Vector3 position)
        {
            // Random.Next() is non-negative, so the modulo gives 0, 1 or 2 before the cast.
            subWeaponType = (SubWeaponType)(ShipGame.Random.Next() % 3);
            playerDirection = Vector3.Zero;

            if (subWeaponType == SubWeaponType.Rocket)
            {
                emitter.Color = Color.OrangeRed;
                emitter.Respawn();
                LoadContent("PlayerMissile01");
                scale = 30f;
            }
            else if (subWeaponType == SubWeaponType.HomingRocket)
            {
                emitter.Color = Color.SkyBlue;
                emitter.Respawn();
                LoadContent("PlayerMissile02");
                scale = 30f;
            }
            else if (subWeaponType == SubWeaponType.Grenade)
            {
                LoadContent("Grenade01");
                scale = 5f;
                emitter.Color = Color.Orange;
                emitter.Respawn();
            }

            this.position = position;
            // Every spawn starts tilted 90 degrees about X and spinning about Y; the X and Z
            // velocities are never given a value, so only the Y angle changes.
            xRotation = 90;
            yRotationVelocity = 2f;
            emitter.DrawOrder = 10;
            emitter.Enabled = true;
            active = true;
            // Computed here so the sphere is valid before the first Update.
            boundingSphere.Center = Vector3.Transform(modelBoundingSphere.Center, Transform);
            boundingSphere.Radius = modelBoundingSphere.Radius * scale;
        }
        #endregion

        /// <summary>
        /// Loads the named pickup model, copies its absolute bone transforms, and scales the first
        /// mesh's sphere radius by the root bone, taking the X component of the vector (r, r, r)
        /// transformed by it.
        /// </summary>
        private void LoadContent(string contentName)
        {
            model = Game.Content.Load<Model>("Models//Player//Pickup//" + contentName);
            modelBoundingSphere = model.Meshes[0].BoundingSphere;
            transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);
            float radius = Vector3.Transform(new Vector3(modelBoundingSphere.Radius), transforms[0]).X;
            modelBoundingSphere.Radius = radius;
        }

        public void MoveTowardPlayer()
        {
            playerDirection = ((ShipGame.Player.BoundingSphere.Center) - (BoundingSphere.Center));
            // Sets the pull to five times the current gap per second, so each frame moves the
            // pickup by that gap times five times the elapsed seconds; the vector is not re-aimed
            // while the player moves.
            playerDirection *= 5;
        }

        public override void Initialize()
        {
            base.Initialize();
            LoadContent("PlayerMissile01");

            // Created disabled, so no particles show until Spawn enables it.
            emitter = new ParticleEmitter(Game);
            emitter.Color = Color.Red;
            emitter.BaseDirection = new Vector3(0, 1, 0);
            emitter.MaxParticles = 20;
            emitter.DirectionVariance = new Vector3(2, 2, 2);
            emitter.BaseSize = 3f;
            emitter.SizeVariance = 5;
            emitter.BaseMaxAge = 0;
            emitter.MaxAgeVariance = 3000;
            emitter.ContentName = "wisptparticle";
            emitter.Speed = 3;
            emitter.BlendMode = BlendModes.Additive;
            emitter.Enabled = false;

            // The emitter is added as a game component, which updates and draws it while enabled.
            Game.Components.Add(emitter);
        }

        public override void Draw(GameTime gameTime)
        {
            // Pickups are hidden on the main menu and while inactive.
            if (ShipGame.GameState == GameState.MainMenu) return;
            if (!active) return;

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    effect.Parameters["xWorld"].SetValue(Transform);
                    effect.Parameters["xView"].SetValue(ShipGame.ViewMatrix);
                    // Each effect of the model must expose these parameters, or the lookup fails.
                    effect.Parameters["xViewInv"].SetValue(Matrix.Invert(ShipGame.ViewMatrix));
                    effect.Parameters["xCameraPos"].SetValue(new Vector4(ShipGame.CameraPosition, 1));
                    effect.Parameters["xProjection"].SetValue(ShipGame.ProjectionMatrix);
                }
                mesh.Draw();
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (ShipGame.GameState != GameState.Playing)
                return;
            if (!active) return;

            // Drifts along negative Z at 60 percent of the player's current speed.
            direction = new Vector3(0, 0, -ShipGame.Player.Speed * .6f);

            // Scales rotation to a 50-frames-per-second baseline: at 1/50 second per frame the
            // factor is 1, so a Y velocity of 2 turns 100 degrees per second.
            float frameRateIndependantFactor = (float)gameTime.ElapsedGameTime.TotalSeconds * 50f;

            xRotation += xRotationVelocity * frameRateIndependantFactor;
            yRotation += yRotationVelocity * frameRateIndependantFactor;
            zRotation += zRotationVelocity * frameRateIndependantFactor;

            // The sphere follows the transform from before this frame's move below.
            boundingSphere.Center = Vector3.Transform(modelBoundingSphere.Center, Transform);
            boundingSphere.Radius = modelBoundingSphere.Radius * scale;

            position += (direction + playerDirection) * (float)gameTime.ElapsedGameTime.TotalSeconds;
            // The emitter sits half a radius above the sphere's centre.
            emitter.Position = new Vector3(boundingSphere.Center.X, boundingSphere.Center.Y + boundingSphere.Radius / 2, boundingSphere.Center.Z);;
            // Once the pickup is more than 50 units past the player along positive Z, it and its
            // emitter are switched off.
            if (position.Z - 50 > ShipGame.Player.Position.Z)
            {
                active = false;
                emitter.Enabled = false;
            }
            base.Update(gameTime);
        }
    }
}
