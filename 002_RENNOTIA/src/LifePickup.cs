/*
 * A collectible model that spins and drifts along the negative Z axis, with a particle emitter
 * trailing its bounding sphere. Initialize loads the model and registers the emitter as a separate
 * game component, and it must run before Spawn, which uses both. Spawn resets the position and
 * gives random rotation, after which Update advances the pickup only while the game is Playing.
 * The pickup switches itself and its emitter off once its Z passes more than 50 units beyond the
 * camera's Z.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;

namespace RENNOTIA
{
	class LifePickup : DrawableGameComponent
	{
		Model model;
		BoundingSphere boundingSphere;
		/// <summary>
		/// Local-space sphere of the model's first mesh only, read once in Initialize.
		/// </summary>
		BoundingSphere modelBoundingSphere;
		float xRotation, yRotation, zRotation;
		float xRotationVelocity, yRotationVelocity, zRotationVelocity;
		Vector3 position;
		Vector3 direction;
		bool active = false;
		public bool Active
		{
			set
			{
				active = value;
				// The emitter is null until Initialize runs, so this setter can be used earlier.
				if (emitter != null)
					emitter.Enabled = value;
			}
			get { return active; }
		}
		public BoundingSphere BoundingSphere
		{
			get { return boundingSphere; }
		}
		float scale = 20;
		private ParticleEmitter emitter;
		public Vector3 Position
		{
			set { position = value; }
			get { return position; }
		}
		private ShipGame ShipGame
		{
			get { return (ShipGame)Game; }
		}
		public Matrix Transform
		{
			// Scale first, then X, Y and Z rotations in degrees, then translation, so the pickup
			// spins about its own origin.
			get{ return Matrix.CreateScale(scale) * 
				Matrix.CreateRotationX(MathHelper.ToRadians(xRotation)) * 
				Matrix.CreateRotationY(MathHelper.ToRadians(yRotation)) * 
				Matrix.CreateRotationZ(MathHelper.ToRadians(zRotation)) * 
				Matrix.CreateTranslation(position);}
		}
		public LifePickup(Game game)
			: base(game)
		{

		}

		public void Spawn(Vector3 position)
		{
			this.position = position;
			direction = new Vector3(0, 0, -250f);
		

			// Next() is non-negative, so each start angle lands in 0 to 359 degrees.
			xRotation = ShipGame.Random.Next() % 360;
			yRotation = ShipGame.Random.Next() % 360;
			zRotation = ShipGame.Random.Next() % 360;

			float rotMax = 2f;

			// Each spin rate falls in 0 to 2 degrees per unit of the scaled time that Update uses.
			xRotationVelocity = (float)ShipGame.Random.NextDouble() * rotMax;
			yRotationVelocity = (float)ShipGame.Random.NextDouble() * rotMax;
			zRotationVelocity = (float)ShipGame.Random.NextDouble() * rotMax;

			emitter.DrawOrder = 10;
			emitter.Enabled = true;

			active = true;

			boundingSphere.Center = Vector3.Transform(modelBoundingSphere.Center, Transform);
			// Rotation keeps the radius the same, so scaling the model radius is enough.
			boundingSphere.Radius = modelBoundingSphere.Radius * scale;
		}

		public override void Initialize()
		{
			base.Initialize();

			model = Game.Content.Load<Model>("Models//player//lightning01");
			modelBoundingSphere = model.Meshes[0].BoundingSphere;
			DrawOrder = 50;

			emitter = new ParticleEmitter(Game);
			emitter.Color = Color.Black;
			emitter.ColorVariance = new Vector4(1f);
			emitter.BaseDirection = new Vector3(0, 1f, 0f);
			emitter.MaxParticles = 50;
			emitter.DirectionVariance = new Vector3(2, 2, 2);
			emitter.BaseSize = 10f;
			emitter.SizeVariance = 15;
			emitter.BaseMaxAge = 0;
			emitter.MaxAgeVariance = 3000;
			emitter.ContentName = "wisptparticle";
			emitter.Speed = 3;
			emitter.BlendMode = BlendModes.Additive;
			emitter.Enabled = false;
			// Adding the emitter to Game.Components makes it update and draw by itself.
			Game.Components.Add(emitter);
		}

		public override void Draw(GameTime gameTime)
		{
			if (ShipGame.GameState == GameState.MainMenu)
				return;
			if (!active)
				return;
			foreach (ModelMesh mesh in model.Meshes)
			{
				foreach (Effect effect in mesh.Effects)
				{
					// The model's effects must expose these named parameters.
					effect.Parameters["xWorld"].SetValue(Transform);
					effect.Parameters["xView"].SetValue(ShipGame.ViewMatrix);
					effect.Parameters["xViewInv"].SetValue(Matrix.Invert(ShipGame.ViewMatrix));
					effect.Parameters["xCameraPos"].SetValue(new Vector4(ShipGame.CameraPosition, 1));
					effect.Parameters["xProjection"].SetValue(ShipGame.ProjectionMatrix);
					effect.Parameters["xHSVEnabled"].SetValue(false);
				}
				mesh.Draw();
			}
		}

		public override void Update(GameTime gameTime)
		{
			// The pickup freezes in every state except Playing, yet Draw still shows it outside
			// MainMenu.
			if (ShipGame.GameState != GameState.Playing)
				return;
			if (!active)
				return;
			// Scaled by 50, so at 60 frames per second one frame gives about 0.83 units and a
			// 2-degree rate turns about 1.7 degrees per frame.
			float timeDelta = (float)gameTime.ElapsedGameTime.TotalSeconds * 50;
			xRotation += xRotationVelocity * timeDelta;
			yRotation += yRotationVelocity * timeDelta;
			zRotation += zRotationVelocity * timeDelta;
			// The sphere is computed before the move below, so it lags one frame behind the
			// position.
			boundingSphere.Center = Vector3.Transform(modelBoundingSphere.Center, Transform);
			boundingSphere.Radius = modelBoundingSphere.Radius * scale;
			position = position + (direction * (float)gameTime.ElapsedGameTime.TotalSeconds);
			emitter.Position = boundingSphere.Center;
			if (position.Z - 50 > ShipGame.CameraPosition.Z)
			{
				active = false;
				emitter.Enabled = false;
			}
			base.Update(gameTime);
		}
	}
}
