/*
 * Shootable satellite: it loads a model chosen by colour scheme and content name and spawns at a
 * random spot ahead of the player. It then drifts toward +Z while spinning about Y, fires timed
 * bullet patterns, flashes red when hit and explodes when its HP runs out. Each Update rebuilds
 * the world transform from scale, rotations and position, re-centres the bounding sphere from that
 * transform and, while the satellite is ahead of the camera, hands it to ShipGame's partitions.
 * ColorScheme and ContentName must be set before Initialize loads the model, and ShipGame.Player
 * must already exist because Respawn reads its position.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ObtaZo;

namespace RENNOTIA
{
    public class Satellite : GameObject
    {
        #region Fields

        
        private int HP;
        private bool exploded = false;
        private bool autoRespawn = true;
        /// <summary>
        /// None disables firing; Update counts fireTimer down only in Spread or Sphere mode.
        /// </summary>
        private SatelliteFireMode fireMode = SatelliteFireMode.None;
        private float hueShift;

        /// <summary>
        /// The first mesh's sphere in model space; each frame it is pushed through the transform to
        /// give the world sphere held in boundingSphere.
        /// </summary>
        private BoundingSphere modelBoundingSphere;

        public enum SatelliteFireMode
        {
            None,
            Spread,
            Sphere
        }

        /// <summary>
        /// Milliseconds between volleys; fireTimer counts down from this value in Update.
        /// </summary>
        private float fireRate = 3000f;
        private float fireTimer = 3000;

        private bool takingDamage = false;
        private float damageTime;

        private float colorizeAmt = 0f;

        private string contentName = "";
        /// <summary>
        /// The satellite's own scale, separate from the inherited field; UpdateCurrentTransform and
        /// the sphere radius read this one.
        /// </summary>
        private float scale = 1f;

        private Model model;

        private Vector3 position;
        private Vector3 direction;

        private float xRotation, yRotation, zRotation;
        
        private float xRotationVelocity;
        private float yRotationVelocity;
        private float zRotationVelocity;

        private Matrix currentTransform;
        private Matrix[] transforms;

        private List<Triangle> triangles;

        private ColorScheme colorScheme;

        #endregion //Fields

        #region Properties

        public SatelliteFireMode FireMode
        {
            get
            {
                return fireMode;
            }
            set
            {
                this.fireMode = value;
            }
        }

        public ColorScheme ColorScheme
        {
            get
            {
                return this.colorScheme;
            }
            set
            {
                this.colorScheme = value;
            }
        }

        public float FireRate
        {
            get
            {
                return this.fireRate;
            }
            set
            {
                this.fireRate = value;
            }
        }

        public bool TakingDamage
        {
            get
            {
                return this.takingDamage;
            }
        }

        public float HueShift
        {
            get
            {
                return this.hueShift;
            }
            set
            {
                this.hueShift = value;
            }
        }

        public Vector3 Position
        {
            get
            {
                return position;
            }
            set
            {
                this.position = value;
            }
        }

        public Vector3 Direction
        {
            get
            {
                return direction;
            }
            set
            {
                this.direction = value;
            }
        }

        public bool AutoRespawn
        {
            get
            {
                return autoRespawn;
            }
            set
            {
                autoRespawn = value;
            }
        }

        /// <summary>
        /// Update and Draw both return early when this is true.
        /// </summary>
        public new bool Dead
        {
            get
            {
                return dead || !this.Enabled;
            }
        }

        public bool Exploded
        {
            get
            {
                return exploded;
            }
            set
            {
                exploded = value;
            }
        }

        public Matrix Transform
        {
            get
            {
                return currentTransform;
            }
        }

        public string ContentName
        {
            get
            {
                return contentName;
            }
            set
            {
                this.contentName = value;
            }
        }

        /// <summary>
        /// Casts Game on every read, so the Game passed to the constructor must be a ShipGame or
        /// the cast throws.
        /// </summary>
        private ShipGame ShipGame
        {
            get
            {
                return (ShipGame)Game;
            }
        }

        public float Scale
        {
            get
            {
                return this.scale;
            }
            set
            {
                scale = value;
            }
        }


        #endregion //Properties


        #region Constructor

        public Satellite(Game game) : base(game)
        {
        }

        #endregion //Constructor

        /// <summary>
        /// The asset path is Models, then the string form of ColorScheme, then ContentName;
        /// changing either property takes effect only when this method runs again.
        /// </summary>
        public void UpdateContent()
        {
            if (model != null)
            {
                model = null;
            }


            this.model = Game.Content.Load<Model>("Models//" + this.ColorScheme + "//" + this.ContentName);
            
        }

        public override void Initialize()
        {
            // Loading must come first, because the bone array below is sized from the model.
            UpdateContent();

            transforms = new Matrix[this.model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);



            // Respawn runs before modelBoundingSphere is set at the end of this method, so its
            // sphere update uses a zero-size default. The lines below then set the real sphere,
            // whose centre stays in model space until the first Update.
            this.Respawn();
            // Replaces the depth that Respawn chose with an absolute Z from -1000 to -2999, which
            // drops the player's Z offset.
            this.position.Z = -1000 - (ShipGame.Random.Next() % 2000);
            base.Initialize();


            InitCollisionDetection();

            this.modelBoundingSphere = this.model.Meshes[0].BoundingSphere;
            this.boundingSphere = this.model.Meshes[0].BoundingSphere;
            this.boundingSphere.Radius *= scale;

        }

        public void Respawn()
        {
            // The first volley comes after fireRate plus 0 to 999 ms, so satellites spawned
            // together don't fire in step; Fire later resets the timer to fireRate alone.
            fireTimer = fireRate + ShipGame.Random.Next() % 1000;

            HP = 100;

            // % and / bind left to right, so X = -W/4 + (rand % W)/2. With W = 1600 that gives -400
            // to 399. Z ranges from -2000 to -3999 before the player offset is added.
            this.position = new Vector3((-ShipGame.FieldWidth / 4) + ShipGame.Random.Next() % ShipGame.FieldWidth / 2, (-ShipGame.FieldHeight / 4) + ShipGame.Random.Next() % ShipGame.FieldHeight / 2, -(2000 + ShipGame.Random.Next() % 2000));
            this.position += ShipGame.Player.Position;

            this.direction = Vector3.Zero;
            // The speed along +Z is below 0.01; Update scales it by 100 per second, so the
            // satellite moves at most 1 unit per second.
            this.direction.Z = ((float)ShipGame.Random.NextDouble() * 0.01f);
            this.giveEnabled = true;

            
            // Angles are in degrees and are converted in UpdateCurrentTransform; X and Z start
            // between 0 and 9.
            this.xRotation = ShipGame.Random.Next() % 10;
            this.yRotation = 1;
            this.zRotation = ShipGame.Random.Next() % 10;


            float maxRotationSpeed = 0.5f;

            this.xRotationVelocity = ((float)ShipGame.Random.NextDouble()) * maxRotationSpeed;
            this.yRotationVelocity = 0.5f ;
            this.zRotationVelocity = ((float)ShipGame.Random.NextDouble()) * maxRotationSpeed;

            takingDamage = false;
            damageTime = 0f;

            // Clearing dead and exploded here is what brings a killed satellite back when
            // AutoRespawn is set.
            dead = false;
            exploded = false;
            // The transform must be rebuilt before the sphere lines below, which read it.
            UpdateCurrentTransform();

            boundingSphere.Center = Vector3.Transform(modelBoundingSphere.Center, this.Transform);
            boundingSphere.Radius = modelBoundingSphere.Radius * scale;

        }

        protected void UpdateCurrentTransform()
        {
            // XNA multiplies row vectors left to right, so a vertex is scaled, then rotated about
            // X, Y and Z in turn, then moved to position.
            this.currentTransform = Matrix.CreateScale(scale) * Matrix.CreateRotationX(MathHelper.ToRadians(xRotation)) * Matrix.CreateRotationY(MathHelper.ToRadians(yRotation)) * Matrix.CreateRotationZ(MathHelper.ToRadians(zRotation)) * Matrix.CreateTranslation(position);

        }

        public override void Update(GameTime gameTime)
        {
            if (ShipGame.GameState != GameState.Playing)
                return;

            if (Dead)
                return;

            // Scales per-frame rotation to 50 steps a second. With yRotationVelocity at 0.5,
            // yRotation grows 25 degrees per second, about 0.42 degrees per frame at 60 fps.
            float timeMult = (float)gameTime.ElapsedGameTime.TotalSeconds * 50;

            // The transform is built before yRotation and position advance, so drawing and the
            // sphere use the pose from the start of this frame.
            UpdateCurrentTransform();
            yRotation += yRotationVelocity * timeMult;

            boundingSphere.Center = Vector3.Transform(modelBoundingSphere.Center, this.Transform);
            boundingSphere.Radius = modelBoundingSphere.Radius * scale;

            // Reset every frame so the red tint shows only during the 100 ms after a hit.
            colorizeAmt = 0;
            if (takingDamage)
            {
                damageTime += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                colorizeAmt = ShipGame.Effects.RedFlash.Evaluate(damageTime);
                if (damageTime > 100) takingDamage = false;
            }


            position += direction * 100 * (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Once the level is complete, satellites keep drifting but neither recycle nor fire.
            if (!ShipGame.Level.Complete)
            {
                // A satellite more than 50 units past the camera in +Z is moved back ahead of the
                // player, or marked dead when AutoRespawn is off.
                if (this.position.Z - 50 > ShipGame.CameraPosition.Z)
                {
                    if (autoRespawn) Respawn();
                    else dead = true;
                }

                if (fireMode == SatelliteFireMode.Spread || fireMode == SatelliteFireMode.Sphere)
                {
                    fireTimer -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                    if (fireTimer <= 0) Fire(fireMode);
                }

            }

            // Only satellites that have not yet reached the camera's Z are given to the partitions
            // this frame.
            if (position.Z < ShipGame.CameraPosition.Z)
            {
                ShipGame.AddToPartitions(this);
            }

            base.Update(gameTime);
        }

        public void Fire(SatelliteFireMode fireMode)
        {
            Vector3 origin = Vector3.Backward;
            origin.Normalize();
            fireTimer = fireRate;

            // Vector3.Backward is +Z, so an unrotated bullet travels at 0.2 along +Z before each
            // pattern turns it.
            Vector3 baseVelocity = Vector3.Backward * 0.2f;

            // Rotation only, with no scale or translation, so bullet speed stays 0.2 whatever the
            // satellite's size.
            Matrix rotation = Matrix.CreateRotationX(MathHelper.ToRadians(xRotation)) * Matrix.CreateRotationY(MathHelper.ToRadians(yRotation)) * Matrix.CreateRotationZ(MathHelper.ToRadians(zRotation));

            if (fireMode == SatelliteFireMode.Spread)
            {
                // Spread fires four groups 90 degrees apart, each with shots at -30, -15, +15 and
                // +30 degrees about Y, so 16 bullets in all; for i = 1 the angles are 60, 75, 105
                // and 120.
                for (int i = 0; i < 4; i++)
                {
                    // The muzzle point is in model space and is moved into the world by the full
                    // transform, so it follows scale, spin and position.
                    Vector3 pos = new Vector3(0, 11.5f, 1);
                    pos = Vector3.Transform(pos, this.Transform);

                    Vector3 size = new Vector3(5);

                    Vector3 bulletVelocity;
                    float groupAngle = i * 90;
                    float angle = groupAngle - 30;

                    bulletVelocity = Vector3.Transform(baseVelocity, Matrix.CreateRotationY(MathHelper.ToRadians(angle)) * rotation);
                    ShipGame.BulletEmitter.Add(pos, Color.White, bulletVelocity, size, 20000, Quaternion.Identity, 1f, false);
                    angle = groupAngle - 15;


                    bulletVelocity = Vector3.Transform(baseVelocity, Matrix.CreateRotationY(MathHelper.ToRadians(angle)) * rotation);
                    ShipGame.BulletEmitter.Add(pos, Color.White, bulletVelocity, size, 20000, Quaternion.Identity, 1f, false);

                    angle = groupAngle + 15;


                    bulletVelocity = Vector3.Transform(baseVelocity, Matrix.CreateRotationY(MathHelper.ToRadians(angle)) * rotation);
                    ShipGame.BulletEmitter.Add(pos, Color.White, bulletVelocity, size, 20000, Quaternion.Identity, 1f, false);

                    angle = groupAngle + 30;
                    bulletVelocity = Vector3.Transform(baseVelocity, Matrix.CreateRotationY(MathHelper.ToRadians(angle)) * rotation);
                    ShipGame.BulletEmitter.Add(pos, Color.White, bulletVelocity, size, 20000, Quaternion.Identity, 1f, false);
                }
            }
            else
            {
                // Sphere mode uses only each group's minus-30 angle, so -30, 60, 150 and 240
                // degrees. Each angle is turned about Y, X and Z in turn, giving 12 larger bullets
                // from the model origin.
                for (int i = 0; i < 4; i++)
                {
                    Vector3 pos = new Vector3(0, 0, 0);
                    pos = Vector3.Transform(pos, this.Transform);

                    Vector3 size = new Vector3(10);
                    Vector3 bulletVelocity;
                    float groupAngle = i * 90;
                    float angle = groupAngle - 30;

                    bulletVelocity = Vector3.Transform(baseVelocity, Matrix.CreateRotationY(MathHelper.ToRadians(angle)) * rotation);
                    ShipGame.BulletEmitter.Add(pos, Color.White, bulletVelocity, size, 20000, Quaternion.Identity, 1f, false);

                    bulletVelocity = Vector3.Transform(baseVelocity, Matrix.CreateRotationX(MathHelper.ToRadians(angle)) * rotation);
                    ShipGame.BulletEmitter.Add(pos, Color.White, bulletVelocity, size, 20000, Quaternion.Identity, 1f, false);

                    bulletVelocity = Vector3.Transform(baseVelocity, Matrix.CreateRotationZ(MathHelper.ToRadians(angle)) * rotation);
                    ShipGame.BulletEmitter.Add(pos, Color.White, bulletVelocity, size, 20000, Quaternion.Identity, 1f, false);
                }
            }
        }

        public override void TakeDamage(GameTime gameTime, int damage)
        {
            // The flash restarts on every hit, even after HP has reached zero.
            takingDamage = true;
            damageTime = 0;

            HP -= damage;

            // Example: from 100 HP, three hits of 40 leave 60, 20 and -20, so the third hit kills.
            if (HP <= 0)
            {
                // When AutoRespawn is off, this check plays the explosion only once, however many
                // hits land after HP reaches zero.
                if (!dead)
                {
                    dead = true;


                    // Three blasts are stacked 8 units above and below the sphere centre. Each
                    // gets a different second argument, its delay.
                    this.ShipGame.PlayExplosion(Vector3.Transform(modelBoundingSphere.Center + new Vector3(0, -8f, 0), this.Transform), 150f);
                    this.ShipGame.PlayExplosion(Vector3.Transform(modelBoundingSphere.Center, this.Transform), 0f);
                    this.ShipGame.PlayExplosion(Vector3.Transform(modelBoundingSphere.Center + new Vector3(0, 8f, 0), this.Transform), 300f);



                    exploded = true;
                    // With AutoRespawn, Respawn at once restores 100 HP and clears dead and
                    // exploded, so the satellite reappears elsewhere in the same call.
                    if (autoRespawn) Respawn();
                    
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Draw skips only the main menu, while Update runs only while Playing, so in other
            // states the last pose is still drawn.
            if (ShipGame.GameState == GameState.MainMenu) return;

            if (Dead)
                return;

            foreach (ModelMesh mesh in this.model.Meshes) // For each "mesh" in the Model
            {
                foreach (Effect effect in mesh.Effects) //"Effects" define how to draw objects and the way camera sees screen space.
                {
                    // Every effect on the model must declare these named parameters.
                    effect.Parameters["xWorld"].SetValue(this.Transform);
                    effect.Parameters["xView"].SetValue(this.ShipGame.ViewMatrix);
                    effect.Parameters["xViewInv"].SetValue(Matrix.Invert(this.ShipGame.ViewMatrix));
                    effect.Parameters["xProjection"].SetValue(ShipGame.ProjectionMatrix);

                    // The base colour is fixed here; xColorizeAmt carries the hit flash and
                    // xHueShift the HueShift value set from outside.
                    effect.Parameters["xDiffuseColor"].SetValue(new Vector4(1, 0, 0, 1));
                    effect.Parameters["xColorizeAmt"].SetValue(colorizeAmt);
                    
                    effect.Parameters["xHSVEnabled"].SetValue(true);
                    effect.Parameters["xHueShift"].SetValue(hueShift);

                }

                mesh.Draw();
            }


            base.Draw(gameTime);
        }

        private void InitCollisionDetection()
        {
        }

    }
}
