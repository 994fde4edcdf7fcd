/*
 * Models a timed damage area. Spawn arms it with a damage value, a sphere and a life span in
 * milliseconds. Each Update then subtracts the elapsed time and marks the area dead once the life
 * span reaches zero or below. While dead, Update does nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RENNOTIA
{
	public class DamageSphere
	{
		ShipGame shipGame;

		int damage;
		BoundingSphere boundingSphere;

		/// <summary>
		/// Starts dead, so a sphere that has never been spawned stays inert until Spawn clears the
		/// flag.
		/// </summary>
		bool dead = true;
		float lifeSpan;

		float opacity = 0.5f;

		Model sphereModel;

		public int Damage
		{
			get { return damage; }
			set { damage = value; }
		}

		public bool Dead
		{
			get { return dead; }
			set { dead = value; }
		}

		public BoundingSphere BoundingSphere
		{
			get { return boundingSphere; }
			set { boundingSphere = value; }
		}

		public float LifeSpan
		{
			get { return lifeSpan; }
			set { lifeSpan = value; }
		}

		public DamageSphere()
		{

		}

		public void Initialize(ShipGame shipGame)
		{
			this.shipGame = shipGame;
		}

		public void Spawn(int damage, BoundingSphere boundingSphere, float lifeSpan)
		{
			dead = false;
			this.lifeSpan = lifeSpan;
			this.damage = damage;
			this.boundingSphere = boundingSphere;
		}

		public void Update(GameTime gameTime)
		{
			if (dead)
				return;

			lifeSpan -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;

			if (lifeSpan <= 0)
				dead = true;

		}

		public void Draw()
		{
		}
	}

}
