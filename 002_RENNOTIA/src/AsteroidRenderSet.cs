using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace RENNOTIA
{
	/// <summary>
	/// Renders a set of a single asteroid using instancing.
	/// </summary>
	class AsteroidRenderSet : Microsoft.Xna.Framework.DrawableGameComponent
	{
		/// <summary> how many asteroids are spawned</summary>
		int numAsteroids;

		/// <summary>
		/// How many of the asteroids are "far" away.  This lets me control
		/// clipping.. this model is clipped less frequently than normal models.
		/// </summary>
		int farAsteroids;
		/// <summary>
		/// Clamps to 0 when more far asteroids are asked for than exist.
		/// </summary>
		public int FarAsteroidStartIndex { get { if (farAsteroids > numAsteroids) return 0; return numAsteroids - farAsteroids; } }
		public int FarAsteroids { get { return farAsteroids; }  set { farAsteroids = value; } }

		/// <summary> content name of the model that's loaded</summary>
		string contentName;

		/// <summary> the transform that are passed in to the shader</summary>
		Matrix[] instanceTransforms;

		/// <summary> the instanced drawing model that we use to draw asteroids</summary>
		InstanceModel instanceModel;

		/// <summary>
		/// Every single asteroid.
		/// </summary>
		Asteroid[] asteroids;

		/// <summary>
		/// Convenience function - cast Game to ShipGame
		/// </summary>
		private ShipGame ShipGame { get { return (ShipGame)Game; } }

		public AsteroidRenderSet(Game game, string contentName, int numAsteroids, GraphicsDevice device)
			: base(game)
		{
			this.numAsteroids = numAsteroids;
			this.contentName = contentName;
		}

		/// <summary>
		/// Load the given model and create #numAsteroids from it.
		/// </summary>
		public override void Initialize()
		{
			//Load a model.
			instanceModel = new InstanceModel(Game.Content.Load<Model>(@"Models\Asteroids\" + contentName), Game.GraphicsDevice);

			//Set the draw layer for this instanced model class.
			UpdateOrder = 5;
			DrawOrder = 1;

			//Allocate the arrays.
			instanceTransforms = new Matrix[numAsteroids + 18];
			asteroids = new Asteroid[numAsteroids + 18];

			for (int i = 0; i < numAsteroids + 18; i++)
			{
				Asteroid asteroid = new Asteroid(Game);

				asteroid.ContentName = contentName;
				asteroids[i] = asteroid;
				asteroids[i].Index = i;
				// FarAsteroids asteroids from FarAsteroidStartIndex on are far, and spare slots are
				// never far.
				asteroid.Far = (i >= FarAsteroidStartIndex && i < numAsteroids);

				if (i >= numAsteroids)
					asteroids[i].AutoRespawn = false;

				Game.Components.Add(asteroid);
			}

			//We've initialized ourselves.
			base.Initialize();
		}

		public void Respawn()
		{
			for (int i = 0; i < asteroids.Length; i++)
			{
				//The specified number of asteroids are marked as "far".
				asteroids[i].Far = (i >= FarAsteroidStartIndex && i < numAsteroids);

				//Respawn
				asteroids[i].Respawn();
			}
		}

		/// <summary>
		/// Draw each asteroid.
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			if (ShipGame.GameState == GameState.MainMenu)
				return;

			//Draw the instances.
			instanceModel.DrawInstances(instanceTransforms, ShipGame.ViewMatrix, ShipGame.ProjectionMatrix);

			base.Draw(gameTime);
		}

		/// <summary>
		/// Update all the asteroids.
		/// </summary>
		public override void Update(GameTime gameTime)
		{
			if (ShipGame.GameState != GameState.Playing)
				return;

			for (int i = 0; i < asteroids.Length; i++)
			{
				// Every slot is rewritten each frame, so the instance array always matches the
				// asteroid array.
				instanceTransforms[i] = asteroids[i].Transform;

				if (asteroids[i].TakingDamage || asteroids[i].Dead)
				{
					//Asteroids that are damaged are pulled out of the 
					//world until respawned.
					instanceTransforms[i] =
						Matrix.CreateTranslation(Vector3.Backward * 1000);
				}

				if (asteroids[i].Exploded)
				{
					ExplodeAsteroid(asteroids[i]);
				}

				//Nudge out!  Necessary here because we can't pass ourselves
				//into the partition manager at our Draw routine.
				ShipGame.AddToPartitions(asteroids[i]);
			}
		}

		/// <summary>
		/// Explode an asteroid.
		/// </summary>
		private void ExplodeAsteroid(Asteroid asteroid)
		{
			//Randomly spawn health.
			if (asteroid.GiveEnabled)
				if (ShipGame.Random.NextDouble() < ShipGame.HealthSpawnPercent)
					ShipGame.SpawnHealthPickup(asteroid.BoundingSphere.Center, asteroid.Scale, (int)asteroid.Scale);

			//Stop calling us over and over.
			asteroid.Exploded = false;

			//Spawn some new asteroids.
			int fragmentsLeft = 6;
			// Fragments are one fifth of the parent's scale.
			float scale = asteroid.Scale * 0.2f;

			// Rotation angles are in radians, so Next() % 360 is an angle in radians, not degrees.
			Vector3 direction = Vector3.Transform(Vector3.Right,
				Matrix.CreateRotationZ(ShipGame.Random.Next() % 360));

            // Only spare slots are searched; if fewer than six are dead, fewer fragments appear.
            for (int i = numAsteroids; i < asteroids.Length; i++)
            {
				//Find dead asteroids.
                if (asteroids[i] == null || asteroids[i].Dead)
				{
					//If entry is null, it's an overflow asteroid.
					if (asteroids[i] == null)
					{
						asteroids[i] = new Asteroid(Game);
						Game.Components.Add(asteroids[i]);
					}

					//Immediately respawn the asteroid, because by doing so we get
					//it clipped correctly by the draw function.  This is model
					//specific to asteroids only.
					asteroids[i].Initialize();

					//Spawn this asteroid.
					asteroids[i].Scale = scale;
					// Spreads fragments by 60 degrees per fragment spawned, so the six point six
					// ways around Z whichever slots they take.
					asteroids[i].Direction = Vector3.Transform(direction,
						Matrix.CreateRotationZ(MathHelper.ToRadians(fragmentsLeft * 60)));
					asteroids[i].Position = asteroid.BoundingSphere.Center + asteroids[i].Direction;
					asteroids[i].AutoRespawn = false;

					//That's another asteroid...
					fragmentsLeft--;
                }

				//We only need 6 asteroids.
				if (fragmentsLeft == 0)
                    break;
            }
			
			//Revive the original asteroid.
			asteroid.Respawn();
		}
	}
}
