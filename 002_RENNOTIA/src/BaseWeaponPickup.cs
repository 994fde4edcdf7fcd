using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace RENNOTIA
{
	/// <summary>
	/// A model of the weapon pickup.
	/// </summary>
	public class BaseWeaponPickup : Microsoft.Xna.Framework.DrawableGameComponent
	{
		/// <summary> scale of the pickup:  10x bigger than object</summary>
		float scale = 10;

		/// <summary> the model for the pickup</summary>
		Model model;

		/// <summary> bounding sphere for model</summary>
		BoundingSphere boundingSphere, modelBoundingSphere;

		/// <summary> The acceleration factor of the pickup.  This
		/// lets us speed the pickup up and make it seem more deadly.
		/// </summary>
		Vector3 acceleration = Vector3.Zero;

		/// <summary>
		/// The type of pickup.
		/// </summary>
		PlayerWeaponType weaponType;
		public PlayerWeaponType WeaponType { get { return weaponType; } set { weaponType = value; } }

		/// <summary>
		/// Movement toward the player, used to chase the player.
		/// </summary>
		Vector3 playerDirection;

		/// <summary>
		/// The hue shift of the pickup.  The hue shift tells the ship how much
		/// to rotate the pickup's hue.
		/// </summary>
		int hueShift;

		/// <summary>
		/// The orientation of the pickup.
		/// </summary>
		float xRotation, yRotation, zRotation, xRotationVelocity, yRotationVelocity, zRotationVelocity;

		/// <summary>
		/// The current position and direction of the pickup.
		/// </summary>
		Vector3 position, direction;
		public Vector3 Acceleration { get { return acceleration; } set { acceleration = value; }}
		public Vector3 Direction { get { return direction; } set { direction = value; } }

		/// <summary>
		/// When the pickup is not active, it can't be spawned.
		/// </summary>
		bool active = false;
		/// <summary>
		/// The attraction radius is ten times the pickup's own bounding radius, so a pickup of
		/// radius 3 attracts within 30.
		/// </summary>
		public BoundingSphere AttractionSphere { get { return new BoundingSphere(boundingSphere.Center, boundingSphere.Radius * 10); } }
		public bool Active
		{
			get
			{
				return active;
			}
			set
			{
				// Keeps the emitter's Enabled flag in step with the pickup, so an inactive pickup
				// shows no particles.
				active = value;
				if (emitter != null)
					emitter.Enabled = value;
			}
		}

		/// <summary>
		/// Particle effect emitted around the pickup.
		/// </summary>
		ParticleEmitter emitter;

		/// <summary>
		/// The pickup's bounding sphere, in world coords.
		/// </summary>
		public BoundingSphere BoundingSphere { get { return boundingSphere; } }

		/// <summary>
		/// Where the pickup is.
		/// </summary>
		public Vector3 Position { get { return position; } set { position = value; } }

		/// <summary>
		/// Convenience function - cast game to ShipGame.
		/// </summary>
		private ShipGame ShipGame { get { return (ShipGame)Game; } }

		/// <summary>
		/// Create a world transformation for this pickup.
		/// </summary>
		public Matrix Transform
		{
			get
			{
				// Scale is applied first, then X, Y and Z rotations in degrees, then translation;
				// changing this order moves or skews the model.
				return Matrix.CreateScale(scale) *
					Matrix.CreateRotationX(MathHelper.ToRadians(xRotation)) *
					Matrix.CreateRotationY(MathHelper.ToRadians(yRotation)) *
					Matrix.CreateRotationZ(MathHelper.ToRadians(zRotation)) *
					Matrix.CreateTranslation(position);
			}
		}

		public BaseWeaponPickup(Game game)	: base(game)
		{
		}

		/// <summary>
		/// Sets a chase velocity of five times the offset to the player, so it grows with distance:
		/// 20 units away gives 100 units per second. It stays until the next Spawn clears it.
		/// </summary>
		public void MoveTowardPlayer()
		{
			playerDirection = ShipGame.Player.BoundingSphere.Center - BoundingSphere.Center;
			playerDirection *= 5f;
		}

		/// <summary>
		/// Activate the pickup: set it using the passed arguments.
		/// </summary>
		public void Spawn(Vector3 position, int typeFilter)
		{
			// Clears any chase from a previous life, since pickups are reused.
			playerDirection = Vector3.Zero;
			if (typeFilter < 0)
			{
				// A negative filter picks one of the first four weapon types at random; any other
				// value is cast as is, and a value outside the four listed types leaves the hue
				// and emitter color from the last spawn.
				weaponType = (PlayerWeaponType)(ShipGame.Random.Next() % 4);
			}
			else
			{
				weaponType = (PlayerWeaponType)typeFilter;
			}

			if (weaponType == PlayerWeaponType.Lightning)
			{
				hueShift = 60;
				emitter.Color = Color.MediumOrchid;
				emitter.Respawn();
			}
			else if (weaponType == PlayerWeaponType.Laser)
			{
				hueShift = 150;
				emitter.Color = Color.SkyBlue;
				emitter.Respawn();
			}
			else if (weaponType == PlayerWeaponType.Standard)
			{
				hueShift = -45;
				emitter.Color = Color.Orange;
				emitter.Respawn();
			}
			else if (weaponType == PlayerWeaponType.Wave)
			{
				hueShift = -90;
				emitter.Color = Color.LimeGreen;
				emitter.Respawn();
			}

			this.position = position;

			// Rotations are in degrees; Next() % 360 gives a whole number from 0 to 359.
			xRotation = ShipGame.Random.Next() % 360;
			yRotation = ShipGame.Random.Next() % 360;
			zRotation = ShipGame.Random.Next() % 360;
			float maxRotation = 2.0f;
			// Each spin rate lies in [0, 2) degrees per scaled time unit, and is never negative.
			xRotationVelocity = (float)ShipGame.Random.NextDouble() * maxRotation;
			yRotationVelocity = (float)ShipGame.Random.NextDouble() * maxRotation;
			zRotationVelocity = (float)ShipGame.Random.NextDouble() * maxRotation;

			emitter.DrawOrder = 10;
			emitter.Enabled = true;

			active = true;

			// The bounding sphere is set here as well as in Update, so collision tests made before
			// the first Update see the new position.
			boundingSphere.Center = Vector3.Transform(modelBoundingSphere.Center, Transform);
			boundingSphere.Radius = modelBoundingSphere.Radius * scale;

			direction = Vector3.Forward;
			// Drifts forward at 60% of the player's current speed, so the player closes on it at
			// 40% of its own speed.
			direction *= ShipGame.Player.Speed * .6f;
		}

		/// <summary>
		/// Setup the pickup.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();

			// The model's first mesh sphere stands for the whole pickup in collision tests.
			model = Game.Content.Load<Model>("Models//Player/CannonPowerUp01");

			modelBoundingSphere = model.Meshes[0].BoundingSphere;

			emitter = new ParticleEmitter(Game);
			emitter.Color = Color.Red;
			emitter.BaseDirection = new Vector3(0, 1, 0);
			emitter.MaxParticles = 20;
			emitter.DirectionVariance = new Vector3(2, 2, 2);
			emitter.BaseSize = 5.0f;
			emitter.SizeVariance = 15.0f;
			// With a base age of zero, particle lifetimes come only from the variance, from 0 to
			// 3000.
			emitter.BaseMaxAge = 0;
			emitter.MaxAgeVariance = 3000;
			emitter.ContentName = "wisptparticle";
			emitter.Speed = 3.0f;
			emitter.BlendMode = BlendModes.Additive;
			emitter.Enabled = false;

			Game.Components.Add(emitter);
		}

		/// <summary>
		/// Draw the pickup.
		/// </summary>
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
					// The shader takes the inverse view and camera position as well; all are set
					// per effect each frame because the view changes.
					effect.Parameters["xWorld"].SetValue(Transform);
					effect.Parameters["xView"].SetValue(ShipGame.ViewMatrix);

					effect.Parameters["xViewInv"].SetValue(Matrix.Invert(ShipGame.ViewMatrix));

					effect.Parameters["xCameraPos"].SetValue(new Vector4(ShipGame.CameraPosition,1));

					effect.Parameters["xProjection"].SetValue(ShipGame.ProjectionMatrix);

					effect.Parameters["xHSVEnabled"].SetValue(true);
					effect.Parameters["xHueShift"].SetValue(hueShift);
				}
				mesh.Draw();
			}
		}

		/// <summary>
		/// Update the pickup.
		/// </summary>
		public override void Update(GameTime gameTime)
		{
			if (ShipGame.GameState != GameState.Playing)
				return;

			if (!active)
				return;
			
			//Rotate the model around all 3 axes.
			float timeMult = (float) gameTime.ElapsedGameTime.TotalSeconds * 50;
			xRotation += xRotationVelocity * timeMult;
			yRotation += yRotationVelocity * timeMult;
			zRotation += zRotationVelocity * timeMult;

			//Increase the velocity a bit.
			if (acceleration != Vector3.Zero)
				direction += acceleration;

			//Calculate the new position.
			position += (direction + playerDirection) * (float)gameTime.ElapsedGameTime.TotalSeconds;

			//Set the new bounding sphere.
			boundingSphere.Center =
				Vector3.Transform(modelBoundingSphere.Center, Transform);
			boundingSphere.Radius =
				 modelBoundingSphere.Radius * scale;

			emitter.Position = boundingSphere.Center;
			
			// Deactivates once the pickup is more than 50 units past the camera along Z, which
			// frees it for reuse.
			if (position.Z - 50 > ShipGame.CameraPosition.Z)
			{
				active = false;
				emitter.Enabled = false;
			}

			base.Update(gameTime);
		}
	}
}
