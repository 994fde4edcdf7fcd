using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace RENNOTIA
{
	/// <summary>
	/// Generates particle effects for the help screen.
	/// </summary>
	public class HelpScreenParticleEmitter
	{
		/// <summary> name of this particle emitter</summary>
		string name;
		public string Name { get { return name; } set { name = value; } }

		/// <summary> Whether or not the alpha should fade out </summary>
		bool alphaFade;
		public bool AlphaFade { get { return alphaFade; } set { alphaFade = value; resendParams = true; } }

		/// <summary> variance of the color in RGBA tetrad</summary>
		Vector4 colorVariance = new Vector4(0, 0, 0, 1);
		public Vector4 ColorVariance { get { return colorVariance; } set { colorVariance = value; } }

		/// <summary> should we respawn particles</summary>
		bool autoRespawnEnabled = true;
		public bool AutoRespawnEnabled { get { return autoRespawnEnabled;} set { autoRespawnEnabled = value; } }

		/// <summary> how close particls should be rendered</summary>
		Vector3 positionVariance = new Vector3(0, 0, 0);
		public Vector3 PositionVariance { get { return positionVariance; } set { positionVariance = value; } }

		/// <summary> name of texture to use to texture particles</summary>
		string contentName = "FireParticle";
		public string ContentName { get { return contentName; } set { contentName = value; } }

		/// <summary>
		/// The game this emitter belongs to.
		/// </summary>
		ShipGame shipGame;
		private ShipGame ShipGame { get { return shipGame; } }

		/// <summary> Whether or not the particle effect is dead.</summary>
		bool dead;

		/// <summary> Supresses new updates until game has passed this time</summary>
		float delay;
		public float Delay { get { return delay; } set { delay = value; } }

		/// <summary> Maximum number of particles to render for this emitter</summary>
		int maxParticles = 5000;
		public int MaxParticles { get { return maxParticles; } set { maxParticles = value; } }


		/// <summary> direction of particle movement</summary>
		Vector3 baseDirection = new Vector3(0, 4, 0);
		public Vector3 BaseDirection { get { return baseDirection; } set { baseDirection = value; } }

		/// <summary> particle direction randomization parameter</summary>
		Vector3 directionVariance = new Vector3(6, 5, 0);
		/// <summary>
		/// Setters marked with resendParams push their value to the shader on the next Draw;
		/// Gravity, Position, ColorVariance and BlendMode do not.
		/// </summary>
		public Vector3 DirectionVariance { get { return directionVariance; } set { directionVariance = value; resendParams = true; } }

		/// <summary> gravity applied to particles</summary>
		float gravity;
		public float Gravity { get { return gravity; } set { gravity = value; } }

		/// <summary> size randomization parameter</summary>
		float sizeVariance;
		public float SizeVariance { get { return sizeVariance; } set { sizeVariance = value; resendParams = true; } }

		/// <summary> particle speed</summary>
		float speed = 1;
		public float Speed { get { return speed; } set { speed = value; resendParams = true; } }

		/// <summary> default size of particles, modified by variance</summary>
		float baseSize = 1;
		public float BaseSize { get { return baseSize; } set { baseSize = value; resendParams = true; } }

		/// <summary> particle color, modified by variance</summary>
		Color color = Color.Red;
		public Color Color { get { return color; } set { color = value; resendParams = true; } }

		/// <summary> position of particle system</summary>
		Vector3 position = new Vector3(0, 0, 0);
		public Vector3 Position { get { return position; } set { position = value; } }

		/// <summary> how long can particle survive before it expires</summary>
		int baseMaxAge = 1000;
		public int BaseMaxAge { get { return baseMaxAge; } set { baseMaxAge = value; resendParams = true; } }

		/// <summary> randomization parameter. particles never have zero age</summary>
		int maxAgeVariance = 3000;
		public int MaxAgeVariance { get { return maxAgeVariance; } set { maxAgeVariance = value; resendParams = true; } }

		/// <summary> Draw mode for particles</summary>
		BlendModes blendMode = BlendModes.Additive;
		public BlendModes BlendMode { get { return blendMode; } set { blendMode = value; } }


		/// <summary> force update of particle parameters on draw</summary>
		bool resendParams = true;

		/// <summary> particle ages; small ones expire first</summary>
		float[] expireAges;

		/// <summary> index to oldest particle</summary>
		int minExpireIndex;

		/// <summary> minimum expire age</summary>
		float minExpireTime;	

		/// <summary> current time in milliseconds</summary>
		float time;

		Random randomGenerator = new Random();

		ParticleVertex[] vertices;
		VertexDeclaration vertexDeclaration;

		/// <summary> Vertex buffer for quad sprites</summary>
		DynamicVertexBuffer vertexBuffer;

		/// <summary> effect to render sprites with</summary>
		Effect particleEffect;
		 
		/// <summary> texture for sprites</summary>
		Texture2D texture;
		
		/// <summary>
		/// Create a particle effect emitter for the given game.
		/// </summary>
		public HelpScreenParticleEmitter(ShipGame shipGame)
		{
			this.shipGame = shipGame;
		}

		/// <summary>
		/// Initialize the particle vertices.
		/// </summary>
		public void Initialize()
		{
			InitVertices(shipGame.GraphicsDevice);
		}

		/// <summary>
		/// Map effect to graphics device and load texture.
		/// </summary>
		public void LoadContent()
		{
			particleEffect = shipGame.Content.Load<Effect>("HWParticles").Clone(shipGame.GraphicsDevice);
			texture = shipGame.Content.Load<Texture2D>(@"Particles\" + contentName);
		}

		/// <summary>
		/// Called every frame to update particle positions.
		/// </summary>
		/// <param name="gameTime">Game timing object</param>
		public void Update(GameTime gameTime)
		{
			// While delayed, time does not advance, so particle ages stay put.
			if (delay > 0)
			{
				delay -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
				return;
			}
			// Time is summed in milliseconds, matching the ages built from baseMaxAge and
			// maxAgeVariance.
			time += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
			if (time > minExpireTime)
				RespawnParticles(time);
		}

		/// <summary>
		/// Recreate dead particles that have expired.
		/// </summary>
		/// <param name="time">Current timing in float milliseconds</param>
		void RespawnParticles(float time)
		{
			if (!autoRespawnEnabled)
				return;
			// Recomputed on each scan, so the next respawn happens at the earliest expiry after
			// this one.
			minExpireTime = float.MaxValue;

			for (int i = 0; i < maxParticles; i++)
			{
				if (expireAges[i] < time)
				{
					vertices[i] = CreateParticle(time, i);					
				}  
				minExpireTime = Math.Min(minExpireTime, expireAges[i]);
				
			}
			int stride = ParticleVertex.SizeInBytes;
			// Discard gives the whole range a fresh buffer, so the driver can keep drawing from the
			// old one while it is rewritten.
			vertexBuffer.SetData(0, vertices, 0, 
				maxParticles, stride, SetDataOptions.Discard);
		}

		/// <summary>
		/// Create a new particle with randomized parameters.
		/// </summary>
		/// <param name="time">current timing in milliseconds</param>
		/// <returns>A ParticleVertex</returns>
		ParticleVertex CreateParticle(float time, int index)
		{
			Vector3 direction = baseDirection;
			direction.X += (float)(randomGenerator.NextDouble() * 2 - 1) * directionVariance.X;
			direction.Y += (float)(randomGenerator.NextDouble() * 2 - 1) * directionVariance.Y;
			direction.Z += (float)(randomGenerator.NextDouble() * 2 - 1) * directionVariance.Z;
			direction *= speed;

			Vector3 position = Vector3.Zero;
			position.X += (float)(randomGenerator.NextDouble() * 2 - 1) * positionVariance.X;
			position.Y += (float)(randomGenerator.NextDouble() * 2 - 1) * positionVariance.Y;
			position.Z += (float)(randomGenerator.NextDouble() * 2 - 1) * positionVariance.Z;

			Vector4 random = new Vector4((float)randomGenerator.NextDouble(),
				(float)randomGenerator.NextDouble(), (float)randomGenerator.NextDouble(),
				(float)randomGenerator.NextDouble());

			// The particle's start time is its old expiry, not the current time, so a particle
			// that expired between frames keeps its place in the cycle.
			float startTime = expireAges[index];
			// Lifetime is baseMaxAge plus a random share of the variance: 1000 + 0.5 × 3000 gives
			// 2500.
			expireAges[index] += baseMaxAge  + random.Y * maxAgeVariance;

			Vector4 partColor = color.ToVector4();
			// Variance only adds to each channel, clamped at 1, so colors can only brighten.
			partColor.X = Math.Min(partColor.X +
				((float)randomGenerator.NextDouble()) * colorVariance.X, 1);
			partColor.Y = Math.Min(partColor.Y +
				((float)randomGenerator.NextDouble()) * colorVariance.Y, 1);
			partColor.Z = Math.Min(partColor.Z +
				((float)randomGenerator.NextDouble()) * colorVariance.Z, 1);
			partColor.W = Math.Min(partColor.W +
				((float)randomGenerator.NextDouble()) * colorVariance.W, 1);
			// The same random vector that set the lifetime goes to the shader as a color, so the
			// shader sees the same per-particle values.
			return new ParticleVertex(position, new Color(partColor), startTime, new Color(random), direction);
		}

		/// <summary>
		/// Initialize particle vertices and load them into the vertex buffer for
		/// first use.
		/// </summary>
		void InitVertices(GraphicsDevice device)
		{
			minExpireIndex = -1;
			minExpireTime = float.MaxValue;

			// allocate our particle vertex array
			vertices = new ParticleVertex[maxParticles];
			expireAges = new float[maxParticles];

			// A ushort counter never reaches maxParticles above 65535, and the loop would never
			// end.
			for (ushort i = 0; i < maxParticles; i++)
			{
				expireAges[i] = 0;
				vertices[i] = CreateParticle(0, i);
				minExpireTime = Math.Min(minExpireTime, expireAges[i]);
				if (minExpireTime == expireAges[i])
					minExpireIndex = i;
			}

			int stride = ParticleVertex.SizeInBytes;
			int totalSize = stride * maxParticles;

			// Points usage is needed because the buffer is drawn as a point list of sprites.
			vertexBuffer = new DynamicVertexBuffer(shipGame.GraphicsDevice, 
				totalSize, BufferUsage.WriteOnly | BufferUsage.Points);
			vertexBuffer.SetData(vertices);
		}

		/// <summary>
		/// Initialize all data for this particle emitter.
		/// </summary>
		public void Respawn()
		{
			// Resetting time to 0 along with the ages restarts every particle together.
			time = 0;
			minExpireTime = float.MaxValue;

			for (ushort i = 0; i < maxParticles; i++)
			{
				expireAges[i] = 0;
				vertices[i] = CreateParticle(time, i);
				minExpireTime = Math.Min(minExpireTime, expireAges[i]);
				if (minExpireTime == expireAges[i])
					minExpireIndex = i;
			}

			int stride = ParticleVertex.SizeInBytes;

			vertexBuffer.SetData(0, vertices, 0, maxParticles, 
				stride, SetDataOptions.Discard);
		}

		/// <summary>
		/// Called every frame to draw the particles.
		/// </summary>
		public void Draw(GameTime gameTime)
		{
			// set up our vertex declaration only once
			if (vertexDeclaration == null)
				vertexDeclaration = new VertexDeclaration(shipGame.GraphicsDevice, ParticleVertex.VertexElements);

			// A dynamic buffer can lose its contents when the device is lost, so it is refilled
			// from the array kept in memory.
			if (vertexBuffer.IsContentLost)
				vertexBuffer.SetData(vertices);

			if (particleEffect != null)
			{
				ShipGame.SetBlendMode(blendMode);
				// Depth writes are off so overlapping transparent sprites do not hide one another;
				// both states are restored after the draw.
				shipGame.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
				shipGame.GraphicsDevice.RenderState.AlphaBlendEnable = true;

				shipGame.GraphicsDevice.VertexDeclaration = vertexDeclaration;		
				shipGame.GraphicsDevice.Vertices[0].SetSource(vertexBuffer, 0,
					ParticleVertex.SizeInBytes);

				if (resendParams)
				{
					particleEffect.Parameters["xTexture"].SetValue(texture);
					particleEffect.Parameters["xMaxAge"].SetValue(baseMaxAge);
					particleEffect.Parameters["xMaxAgeVariance"].SetValue(maxAgeVariance);
					particleEffect.Parameters["xBaseSize"].SetValue(baseSize);
					particleEffect.Parameters["xSizeVariance"].SetValue(sizeVariance);
					particleEffect.Parameters["xSpeed"].SetValue(speed);
					particleEffect.Parameters["xAlphaFade"].SetValue(alphaFade);
					resendParams = false;
				}

				// Uses the main menu camera, not the gameplay one, since this emitter is for the
				// help screen.
				particleEffect.Parameters["xView"].SetValue(shipGame.MainMenuView);
				particleEffect.Parameters["xProjection"].SetValue(shipGame.MainMenuProjection);

				particleEffect.Parameters["xWorld"].SetValue(Matrix.CreateTranslation(position));

				particleEffect.Parameters["xTime"].SetValue(time);
				particleEffect.Begin();
				particleEffect.CurrentTechnique.Passes[0].Begin();

				shipGame.GraphicsDevice.DrawPrimitives(PrimitiveType.PointList, 0,
					maxParticles);

				particleEffect.CurrentTechnique.Passes[0].End();
				particleEffect.End();

				//Restore render state.
				shipGame.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
				shipGame.GraphicsDevice.RenderState.AlphaBlendEnable = false;
				ShipGame.SetBlendMode(BlendModes.Default);
			}
		}
	}
}
