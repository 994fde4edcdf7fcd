/*
 * Runs a spinning health pickup with a particle trail. Initialize must run first: it loads the
 * mesh, records its bounding sphere, and registers a disabled emitter as a separate game
 * component. Spawn then places, sizes and activates the pickup with random spin. Update turns it,
 * keeps the collision sphere and emitter on the moved mesh, and deactivates both once the pickup
 * falls behind the camera.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RENNOTIA
{
	class HealthPickup : DrawableGameComponent
	{
		Model model;
		BoundingSphere boundingSphere, modelBoundingSphere;

		int healAmount;

		float xRotation, yRotation, zRotation;
		float xRotationVelocity, yRotationVelocity, zRotationVelocity;

		Vector3 position;
		Vector3 direction;
		bool active = false;

		float baseScale = 1.25f;
		float scale = 1;

		ParticleEmitter emitter;

		public int HealAmount
		{
			get { return healAmount; }
		}

		public bool Active
		{
			get { return active; }
			// Keeps the emitter in step with the flag; the null check covers sets made before
			// Initialize creates the emitter.
			set
			{
				active = value;
				if (emitter != null)
					emitter.Enabled = value;
			}
		}

		public BoundingSphere BoundingSphere
		{
			get { return boundingSphere; }
		}

		public Vector3 Position
		{
			get { return position; }
			set { position = value; }
		}

		ShipGame ShipGame
		{
			get { return (ShipGame)Game; }
		}

		public Matrix Transform
		{
			get
			{
				// Scale is applied first, then the X, Y and Z turns in degrees, then translation,
				// so the mesh spins about its own origin before being placed.
				return Matrix.CreateScale(scale) *
							Matrix.CreateRotationX(MathHelper.ToRadians(xRotation)) *
							Matrix.CreateRotationY(MathHelper.ToRadians(yRotation)) *
							Matrix.CreateRotationZ(MathHelper.ToRadians(zRotation)) *
							Matrix.CreateTranslation(position);
			}
		}

		public HealthPickup(Game game)
			: base(game)
		{

		}

		/// <summary>
		/// Touches the emitter and the model bound without checks, so it relies on Initialize
		/// having run. Start angles are 0 to 359 degrees and spin rates 0 to 2.
		/// </summary>
		public void Spawn(Vector3 position, float scale, int healAmount)
		{
			this.position = position;
			this.scale = scale;
			this.healAmount = healAmount;

			xRotation = ShipGame.Random.Next() % 360;
			yRotation = ShipGame.Random.Next() % 360;
			zRotation = ShipGame.Random.Next() % 360;
			float maxAngle = 2.0f;
			xRotationVelocity = (float)ShipGame.Random.NextDouble() * maxAngle;
			yRotationVelocity = (float)ShipGame.Random.NextDouble() * maxAngle;
			zRotationVelocity = (float)ShipGame.Random.NextDouble() * maxAngle;

			emitter.DrawOrder = 10;
			emitter.Enabled = true;
			active = true;

			// The sphere is computed here so the pickup can collide before its first Update.
			boundingSphere.Center = Vector3.Transform(modelBoundingSphere.Center, Transform);
			boundingSphere.Radius = modelBoundingSphere.Radius * scale;
		}

		public override void Initialize()
		{
			base.Initialize();

			model = Game.Content.Load<Model>("Models//" + "Health");

			modelBoundingSphere = model.Meshes[0].BoundingSphere;

			DrawOrder = 50;

			emitter = new ParticleEmitter(Game);
			emitter.Color = Color.PaleTurquoise;
			emitter.BaseDirection = new Vector3(0, 1, 0);
			emitter.MaxParticles = 10;
			emitter.DirectionVariance = new Vector3(2, 2, 2);
			emitter.BaseSize = 5;
			emitter.SizeVariance = 15;
			emitter.BaseMaxAge = 0;
			emitter.MaxAgeVariance = 3000;
			emitter.ContentName = "wisptparticle";
			emitter.Speed = 3;
			emitter.BlendMode = BlendModes.Additive;
			emitter.Enabled = false;
			Game.Components.Add(emitter);
		}

		public override void Draw(GameTime gameTime)
		{
            if (ShipGame.GameState == GameState.MainMenu)
                return;

			if (!active)
				return;

			// Draws additively with depth writes and culling off; the three states are restored
			// after the meshes so later draws are unaffected.
			GraphicsDevice.RenderState.AlphaBlendEnable = true;

			ShipGame.SetBlendMode(BlendModes.Additive);
			GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
			GraphicsDevice.RenderState.CullMode = CullMode.None;

		   

			foreach (ModelMesh mesh in model.Meshes)
			{
				foreach (BasicEffect effect in mesh.Effects)
				{
					effect.LightingEnabled = false;

					effect.World = Transform;
					effect.View = ShipGame.ViewMatrix;
					effect.Projection = ShipGame.ProjectionMatrix;
				   
				}
				mesh.Draw();
			}
			GraphicsDevice.RenderState.AlphaBlendEnable = false;
			GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
			GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
		}

		public override void Update(GameTime gameTime)
		{
            if (ShipGame.GameState != GameState.Playing)
                return;

			if (!active)
				return;

			

			// rotate the health "cube"
			float timeMult = (float)gameTime.ElapsedGameTime.TotalSeconds * 50;
			xRotation += xRotationVelocity * timeMult;
			yRotation += yRotationVelocity * timeMult;
			zRotation += zRotationVelocity * timeMult;

			boundingSphere.Center = Vector3.Transform(modelBoundingSphere.Center, Transform);
			boundingSphere.Radius = modelBoundingSphere.Radius * scale;

			position += direction * (float)gameTime.ElapsedGameTime.TotalSeconds;

			emitter.Position = boundingSphere.Center;

			// Deactivates once the pickup is more than 50 units past the camera along +Z.
			if (position.Z - 50 > ShipGame.CameraPosition.Z)
			{
				active = false;
				emitter.Enabled = false;
			}

			base.Update(gameTime);
		}
	}
}
