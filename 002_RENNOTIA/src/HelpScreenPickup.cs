/*
 * Shows one spinning 3D pickup model on the help screen, with a particle emitter that follows it.
 * The owner sets ContentName and any colour, scale or hue settings, then calls Initialize to load
 * the model and its bone transforms and build the emitter. Spawn then places and scales the model
 * and gives it random spin rates. Each frame Update advances the rotation angles and moves the
 * emitter to the model, and Draw renders the meshes under the main-menu camera before drawing the
 * emitter.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RENNOTIA
{
    public class HelpScreenPickup
    {
           #region Fields
        Model model;
        float scale = 1f;
        bool alphablend;
        /// <summary>
        /// Passed to the custom mesh shader as xHueShift, so meshes that share one model can be
        /// drawn in different colours.
        /// </summary>
        private int hueShift;
        string contentName;

        float xRotation = 0;
        float yRotation = 0;
        float zRotation = 0;
        float xRotationVelocity = 0;
        float yRotationVelocity = 0;
        float zRotationVelocity = 0;
        /// <summary>
        /// Absolute bone transforms taken once in Initialize; Transform uses only the root bone's
        /// entry for every mesh.
        /// </summary>
        Matrix[] transforms;
        Vector3 position = Vector3.Zero;

        /// <summary>
        /// Copied into the emitter during Initialize, so changing it afterwards does not reach an
        /// emitter that already exists.
        /// </summary>
        Color emitterColor = Color.PaleTurquoise;
        HelpScreenParticleEmitter emitter;
        Game game;
        #endregion

        #region Properties
        public int HueShift
        {
            get { return hueShift; }
            set { hueShift = value; }
        }

        public Color EmitterColor
        {
            get { return emitterColor; }
            set { emitterColor = value; }
        }
        public float XRotation
        {
            get { return xRotation; }
            set { xRotation = value; }
        }

        public HelpScreenParticleEmitter Emitter
        {
            get { return emitter; }
        }
        public float XRotationVelocity
        {
            get { return xRotationVelocity; }
            set { xRotationVelocity = value; }
        }
        public float YRotationVelocity
        {
            get { return yRotationVelocity; }
            set { yRotationVelocity = value; }
        }
        public float ZRotationVelocity
        {
            get { return zRotationVelocity; }
            set { zRotationVelocity = value; }
        }
        public bool Alphablend
        {
            get { return alphablend; }
            set { alphablend = value; }
        }
        public float Scale
        {
            get { return scale; }
            set { scale = value; }
        }
        public string ContentName
        {
            get { return contentName; }
            set { contentName = value; }
        }
        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// The constructor takes a plain Game, but Spawn, Initialize and Draw all use this cast, so
        /// the object passed in must be a ShipGame or the cast throws.
        /// </summary>
        private ShipGame ShipGame
        {
            get { return (ShipGame)game; }
        }

        /// <summary>
        /// Composes, in order, the root bone transform, the uniform scale, the rotation, and the
        /// translation to position. XNA's row-vector order means the model is scaled, then rotated,
        /// then moved. Angles are stored in degrees and converted here: Y rotation is yaw, X
        /// rotation is pitch, Z rotation is roll.
        /// </summary>
        public Matrix Transform
        {
            get
            {
                return transforms[0] * Matrix.CreateScale(scale) * Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(yRotation), MathHelper.ToRadians(xRotation), MathHelper.ToRadians(zRotation)) * Matrix.CreateTranslation(position);
            }
        }
        #endregion



        #region Constructor
        public HelpScreenPickup(Game game)
        {
            this.game = game;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Sets world position and scale, then picks a spin rate from 0 up to 1 for each axis. The
        /// owner can override these rates afterwards.
        /// </summary>
        public void Spawn(Vector3 position, float scale)
        {
            this.position = position;
            this.scale = scale;            

            float ROTATION_VELOCITY = 1;
            xRotationVelocity = ((float)ShipGame.Random.NextDouble()) * ROTATION_VELOCITY;
            yRotationVelocity = ((float)ShipGame.Random.NextDouble()) * ROTATION_VELOCITY;
            zRotationVelocity = ((float)ShipGame.Random.NextDouble()) * ROTATION_VELOCITY;
        }

        /// <summary>
        /// Prepares any resources needed by the object.
        /// </summary>
        public void Initialize()
        {
            // Requires ContentName to be set first. Draw and Transform both depend on the model
            // and bone array loaded here.
            model = game.Content.Load<Model>(contentName);
            transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);

            emitter = new HelpScreenParticleEmitter(ShipGame);
            emitter.Color = emitterColor;
            emitter.BaseDirection = new Vector3(0, 1, 0);

            emitter.MaxParticles = 20;
            emitter.DirectionVariance = new Vector3(0.2f, 0.2f, 0.2f);
            emitter.BaseSize = 0.5f;
            emitter.SizeVariance = 0.15f;
            emitter.BaseMaxAge = 490 + 10;
            emitter.MaxAgeVariance = 5990 + 10;
            emitter.ContentName = "wisptparticle";
            emitter.Speed = .5f;
            emitter.BlendMode = BlendModes.Additive;
            // The emitter is initialized and its content loaded right away, so Update and Draw can
            // use it as soon as Initialize returns.
            emitter.Initialize();
            emitter.LoadContent();
        }

        /// <summary>
        /// Draws the object in its current state
        /// </summary>
        /// <param name="gameTime">The current gametime</param>
        public void Draw(GameTime gameTime)
        {
            // Additive blending with depth testing and culling turned off lets the model glow and
            // shows its back faces through the front.
            if (alphablend)
            {
                game.GraphicsDevice.RenderState.AlphaBlendEnable = true;
                ShipGame.SetBlendMode(BlendModes.Additive);
                game.GraphicsDevice.RenderState.DepthBufferEnable = false;
                game.GraphicsDevice.RenderState.CullMode = CullMode.None;
            }
            foreach (ModelMesh mesh in model.Meshes)
            {
                // Only the first effect is checked; if it is a BasicEffect, every effect on the
                // mesh is treated as one. Otherwise the mesh is given the custom shader's named
                // parameters.
                if (mesh.Effects[0] is BasicEffect)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.LightingEnabled = false;
                        effect.World = Transform;
                        effect.View = ShipGame.MainMenuView;
                        effect.Projection = ShipGame.MainMenuProjection;
                    }
                }
                else
                {
                    foreach (Effect effect in mesh.Effects)
                    {
                        effect.Parameters["xWorld"].SetValue(Transform);
                        effect.Parameters["xView"].SetValue(ShipGame.MainMenuView);
                        effect.Parameters["xViewInv"].SetValue(Matrix.Invert(ShipGame.MainMenuView));
                        // The camera position is sent as a point with w = 1.
                        effect.Parameters["xCameraPos"].SetValue(new Vector4(ShipGame.CameraPosition, 1));
                        effect.Parameters["xProjection"].SetValue(ShipGame.MainMenuProjection);
                        effect.Parameters["xHSVEnabled"].SetValue(true);
                        effect.Parameters["xHueShift"].SetValue(hueShift);

                    }
                }

                mesh.Draw();
            }
            // Restores fixed values rather than the state in place before this Draw: depth on and
            // counter-clockwise culling. Alpha blending is turned off again.
            if (alphablend)
            {
                game.GraphicsDevice.RenderState.AlphaBlendEnable = false;
                game.GraphicsDevice.RenderState.DepthBufferEnable = true;
                game.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            }
            // The emitter is drawn after the model and the render-state reset, whether or not the
            // model used alpha blending.
            emitter.Draw(gameTime);
        }

        /// <summary>
        /// Updates the behavior of the object
        /// </summary>
        /// <param name="gameTime">The current gametime</param>
        public void Update(GameTime gameTime)
        {
            // Scales the spin by the elapsed time so it does not depend on frame rate. At 60
            // frames per second, 1/60 × 50 ≈ 0.83, so a rate of 1 turns about 0.83 degrees a
            // frame, or 50 degrees a second.
            float VELOCITY_SCALE = (float)gameTime.ElapsedGameTime.TotalSeconds * 50f;
            xRotation += xRotationVelocity * VELOCITY_SCALE;
            yRotation += yRotationVelocity * VELOCITY_SCALE;
            zRotation += zRotationVelocity * VELOCITY_SCALE;

            // The emitter is moved to the pickup's position on every update, so its particles
            // follow the model if Position changes.
            emitter.Position = position;
            emitter.Update(gameTime);
        }
        #endregion
    }
}
