using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace RENNOTIA
{
	public class ParticleEmitter : DrawableGameComponent
	{

    private string name;
    
    
    private bool resendParams = true;

    private bool useMainMenuViewProjection;

    private bool dead;

    private Vector4 colorVariance = new Vector4(0, 0, 0, 1);

    private Vector3 position = new Vector3(0, 0, 0);
    
    public Vector3 Position
    {
      get
      {
        return position;
      }
      set
      {
        position = value;
      }
    }

    private Vector3 positionVariance = new Vector3(0, 0, 0);

    private Vector3 baseDirection = new Vector3(0, 4, 0);
    private Vector3 directionVariance = new Vector3(6, 5, 0);

    private float gravity;

    private string contentName = "FireParticle";

    /// <summary>
    /// Name of the emitter.
    /// </summary>
    public string Name
    {
      get { return name; }
      set { name = value; }
    }

    /// <summary>
    /// Controls the amount of random color to apply to each particle. The starting
    /// color of each particle has a random value between 0 and ColorVariance added
    /// to it, clamped to 1 per channel.
    /// </summary>
    /// <remarks>
    /// This value defaults to the vector (0, 0, 0, 1).
    /// </remarks>
    public Vector4 ColorVariance
    {
      get { return colorVariance; }
      set { colorVariance = value; }
    }

    /// <summary>
    /// Controls if the emitter automactically respawns particles.
    /// </summary>
    public bool AutoRespawnEnabled
    {
      get { return autoRespawnEnabled; }
      set { autoRespawnEnabled = value; }
    }

    /// <summary>
    /// Controls the amount of random variance to apply to each particle's starting
    /// position. When each new particle is created, it adds a random scalar combined
    /// from this value and position to it's initiali position.
    /// </summary>
    /// <remarks>
    /// This value defaults to a zero vector.
    /// </remarks>
    public Vector3 PositionVariance
    {
      get { return positionVariance; }
      set { positionVariance = value; }
    }

    /// <summary>
    /// Controls the amount of random variance applied to the starting velocity of
    /// particles. It multiplies each component of this vector by a random scalar
    /// between -1 and 1 and adds it to the base direction.
    /// </summary>
    /// <remarks>
    /// This value defaults to the vector (6, 5, 0).
    /// </remarks>
    public Vector3 DirectionVariance
    {
      get { return directionVariance; }
      set
      {
        directionVariance = value;
        resendParams = true;
      }
    }

    /// <summary>
    /// Controls the content asset name for the particle texture.
    /// </summary>
    public string ContentName
    {
      get { return contentName; }
      set { contentName = value; }
    }

    private ShipGame ShipGame
    {
      get
      {
        return (ShipGame)Game;

      }
    }

    public float Delay
    {
      get { return delay; }
      set { delay = value; }
    }

    private bool autoRespawnEnabled = true;

    /// <summary>
    /// Controls the maximum number of particles managed by the emitter at a time.
    /// Increasing this value will allow the emitter to manage more particles; however
    /// the the emitter uses this number to determine how much memory to allocate
    /// for it's particles, so if you set this value too high you are may end up
    /// wasting lots of memory.
    /// </summary>
    /// <remarks>
    /// This value defaults to 5000.
    /// </remarks>

    private int maxParticles = 5000;

    public int MaxParticles
    {
      get { return maxParticles; }
      set { maxParticles = value; }
    }

    private float speed = 1;

    /// <summary>
    /// Controls a speed scalar applied to the starting velocity of particles.
    /// </summary>
    /// <remarks>
    /// This value defaults to 1.
    /// </remarks>
    public float Speed
    {
      get { return speed; }
      set
      {
        speed = value;
        resendParams = true;
      }
    }

    /// <summary>
    /// Controls the base color of particles created by this emitter. Additional
    /// randomness between 0 and ColorVariance is applied to this when particles
    /// are created.
    /// </summary>
    /// <remarks>
    /// This value defaults to Red.
    /// </remarks>
    public Color Color
    {
      get { return color; }
      set
      {
        color = value;
        resendParams = true;
      }
    }
    private Color color = Color.Red;

    /// <summary>
    /// Controls the base maximum age of particles. Particles will be live for the
    /// amount of milliseconds passed to this property, or longer if MaxAgeVariance
    /// is used.
    /// </summary>
    /// <remarks>
    /// This value defaults to 1000.
    /// </remarks>
    public int BaseMaxAge
    {
      get { return baseMaxAge; }
      set
      {
        baseMaxAge = value;
        resendParams = true;
      }
    }
    private int baseMaxAge = 1000;

    /// <summary>
    /// Controls the amount of random variance applied to the particle's maximum
    /// age.
    /// </summary>
    /// <remarks>
    /// This value defaults to 3000.
    /// </remarks>
    public int MaxAgeVariance
    {
      get { return maxAgeVariance; }
      set
      {
        maxAgeVariance = value;
        resendParams = true;
      }
    }
    private int maxAgeVariance = 3000;

    /// <summary>
    /// Controls the base size of particles. Particles can have their size increased
    /// or decreased during their lifetime, but this value controls their initial
    /// size. Final sizes are relative to starting sizes (in other words, the ending
    /// size will always be equivalent to some X% of their starting size).
    /// </summary>
    /// <remarks>
    /// This value defaults to 1.
    /// </remarks>
    public float BaseSize
    {
      get { return baseSize; }
      set
      {
        baseSize = value;
        resendParams = true;
      }
    }
    private float baseSize = 1;

    /// <summary>
    /// Controls the base direction particles are emitted in. This property is combined
    /// with the DirectionVariance and Speed properties to determine each particle's
    /// initial starting velocity.
    /// </summary>
    /// <remarks>
    /// This value defaults to the vector (0, 4, 0). Particles would be emitted
    /// directly upwards.
    /// </remarks>
    public Vector3 BaseDirection
    {
      get { return baseDirection; }
      set
      {
        baseDirection = value;
      }
    }


    /// <summary>
    /// Controls the amount of random variance applied to the size of particles.
    /// </summary>
    /// <remarks>
    /// This value defaults to 0.
    /// </remarks>
    public float SizeVariance
    {
      get { return sizeVariance; }
      set
      {
        sizeVariance = value;
        resendParams = true;
      }
    }

    private float sizeVariance;

    /// <summary>
    /// Controls the amount of gravity applied to each particle. Since we are in
    /// a right-handed coordinate system where Y is positive the upward direction,
    /// a negative value to this property will create a classicaly downward gravity
    /// effect.
    /// </summary>
    /// <remarks>
    /// This value defaults to 0.
    /// </remarks>
    public float Gravity
    {
      get { return gravity; }
      set
      {
        gravity = value;
        resendParams = true;
      }
    }

    float[] expireAges;
    int minExpireIndex;
    float minExpireTime;

    ParticleVertex[] vertices;
    VertexDeclaration vertexDeclaration;
    DynamicVertexBuffer vertexBuffer;
    Effect particleEffect;
    Texture2D texture;
    Random randomGenerator = new Random();

    float time;
    private float delay;

    public BlendModes BlendMode
    {
      get { return blendMode; }
      set { blendMode = value; }
    }

    private BlendModes blendMode = BlendModes.Additive;

    /// <summary>
    /// Initializes a new instance of the <see cref="ParticleEmitter"/> class.
    /// </summary>
    /// <param name="game">The game to assiciate this emitter with.</param>
    public ParticleEmitter(Game game) : base(game)
    {
      
    }

    public override void Initialize()
    {
      base.Initialize();

      InitVertices(Game.GraphicsDevice);
    }

    protected override void LoadContent()
    {
      particleEffect = Game.Content.Load<Effect>("HWParticles").Clone(GraphicsDevice);
      texture = Game.Content.Load<Texture2D>(@"Particles\" + contentName);
      base.LoadContent();
    }

    /// <summary>
    /// Allows the game component to update itself.
    /// </summary>
    /// <param name="gameTime">Provides a snapshot of timing values.</param>
    public override void Update(GameTime gameTime)
    {
      if (ShipGame.GameState != GameState.Playing)
      {
        return;
      }
      if (Enabled)
      {
        if (delay > 0)
        {
          delay -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
        }
        else
        {
          time += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
          // time and expireAges share one clock in milliseconds, so a particle is due for respawn
          // once its stored expire age falls behind the running time.
          if (time > minExpireTime)
          {
            // Nothing is rescanned until the earliest expire age is passed, so most frames skip
            // the loop over all maxParticles slots.
            RespawnParticles(time);
          }
        }
        
        base.Update(gameTime);
      }
    }


    /// <summary>
    /// For every particle at the minimum expiration value, respawns the particle.
    /// </summary>
    /// <param name="time"></param>
    private void RespawnParticles(float time)
    {
      if (autoRespawnEnabled)
      {
        // The minimum is rebuilt from scratch on every pass, because respawned slots move their
        // expire ages forward.
        minExpireTime = float.MaxValue;
        for (int index = 0; index < maxParticles; ++index)
        {
          if (expireAges[index] < time)
          {
            // Only expired slots are rebuilt; live particles keep their vertex data and the shader
            // keeps animating them from xTime.
            vertices[index] = CreateParticle(time, index);
          }

          // This reads the updated age, so a slot respawned just now counts with its new expiry,
          // not its old one.
          minExpireTime = Math.Min(minExpireTime, expireAges[index]);
        }

        // The whole array is re-uploaded, not just the changed slots, and Discard gives it a fresh
        // buffer, leaving the GPU's in-flight data alone during the write.
        vertexBuffer.SetData<ParticleVertex>(0, vertices, 0, maxParticles, ParticleVertex.SizeInBytes, SetDataOptions.Discard);
      }
    }


    /// <summary>
    /// Creates a new particle at the specified index of the vertices array.
    /// </summary>
    /// <param name="time">The time the particle is being created.</param>
    /// <param name="index">The index of the vertex being created.</param>
    private ParticleVertex CreateParticle(float time, int index)
    {
      // Each component becomes base plus a uniform value in [-variance, +variance], then
      // everything is scaled by speed. With the defaults (0,4,0), (6,5,0) and speed 1, X falls in
      // [-6,6], Y in [-1,9] and Z stays 0.
      Vector3 particleDirection = baseDirection;
      particleDirection.X += (((float)randomGenerator.NextDouble() * 2) - 1) * directionVariance.X;
      particleDirection.Y += (((float)randomGenerator.NextDouble() * 2) - 1) * directionVariance.Y;
      particleDirection.Z += (((float)randomGenerator.NextDouble() * 2) - 1) * directionVariance.Z;
      particleDirection *= speed;

      // The offset is relative to the emitter; Position is applied later through xWorld, so moving
      // the emitter also moves particles that are already alive.
      Vector3 particlePositionOffset = Vector3.Zero;
      particlePositionOffset.X += (((float)randomGenerator.NextDouble() * 2) - 1) * positionVariance.X;
      particlePositionOffset.Y += (((float)randomGenerator.NextDouble() * 2) - 1) * positionVariance.Y;
      particlePositionOffset.Z += (((float)randomGenerator.NextDouble() * 2) - 1) * positionVariance.Z;

      // These four random values are packed into a Color, so each one is quantized to 8 bits
      // before the shader sees it.
      Vector4 randomValues = new Vector4(
            (float)randomGenerator.NextDouble(),
            (float)randomGenerator.NextDouble(),
            (float)randomGenerator.NextDouble(),
            (float)randomGenerator.NextDouble()
      );

      // The birth time is the old expire age, not the current clock, so respawns stay on each
      // slot's own schedule even when several frames of lateness pile up.
      float birthTime = expireAges[index];
      // The lifetime is baseMaxAge plus Y times maxAgeVariance. With the defaults and Y = 0.5,
      // that is 1000 + 1500 = 2500 ms. The shader gets the same Y through randomValues, so it can
      // work out the same age.
      expireAges[index] += baseMaxAge + (randomValues.Y * maxAgeVariance);

      /* create a final color, with variance, then convert it to a vector4 which our
       * vertex declaration will use to convert it to 4 floats. */
      Vector4 finalColor = color.ToVector4();
      // Each channel is clamped to 1 so the added variance can't overflow what Color can hold.
      // With the default variance, only alpha gets a random boost.
      finalColor.X = Math.Min(finalColor.X + ((float)randomGenerator.NextDouble() * colorVariance.X), 1);
      finalColor.Y = Math.Min(finalColor.Y + ((float)randomGenerator.NextDouble() * colorVariance.Y), 1);
      finalColor.Z = Math.Min(finalColor.Z + ((float)randomGenerator.NextDouble() * colorVariance.Z), 1);
      finalColor.W = Math.Min(finalColor.W + ((float)randomGenerator.NextDouble() * colorVariance.W), 1);

      /** Return a new particle. */
      return new ParticleVertex(
          particlePositionOffset,
          new Color(finalColor),
          birthTime,
          new Color(randomValues),
          particleDirection
      );
    }

    /// <summary>
    /// Initializes the parallel particle attribute arrays for the emitter.
    /// </summary>
    private void InitVertices(GraphicsDevice device)
    {
      /** Create and initialize our parallel arrays. */
      minExpireIndex = -1;
      // Every age starts at 0 and CreateParticle moves it on by the particle's lifetime, so the
      // slots respawn as their first lifetimes run out.
      minExpireTime = float.MaxValue;
      vertices = new ParticleVertex[maxParticles];
      expireAges = new float[maxParticles];

      // The ushort counter would wrap if maxParticles went above 65535, and the loop would never
      // end.
      for (ushort index = 0; index < maxParticles; index++)
      {
        expireAges[index] = 0;
        vertices[index] = CreateParticle(0, index);
        minExpireTime = Math.Min(minExpireTime, expireAges[index]);
        // Because of the equality test, ties move the index to the last slot with the minimum.
        if (minExpireTime == expireAges[index])
        {
          minExpireIndex = index;
        }
      }

      /** Initialize resources for DirectX. */
      int vertexBufferSize = ParticleVertex.SizeInBytes * maxParticles;
      // Buffer size is the 36-byte stride times maxParticles. MaxParticles has to be set before
      // Initialize, since changing it later leaves the arrays and buffer at their old size.
      vertexBuffer = new DynamicVertexBuffer(base.GraphicsDevice, vertexBufferSize, BufferUsage.Points | BufferUsage.WriteOnly);
      vertexBuffer.SetData(vertices);
    }

    /// <summary>
    /// Restarts the burst: the clock and every expire age go back to 0 and all particles are
    /// rebuilt, just as on first setup.
    /// </summary>
    public void Respawn()
    {
      time = 0;
   
      minExpireTime = float.MaxValue;
      for (ushort index = 0; index < maxParticles; index++)
      {
        expireAges[index] = 0;
        vertices[index] = CreateParticle(time, index);
        minExpireTime = Math.Min(minExpireTime, expireAges[index]);
        if (minExpireTime == expireAges[index])
        {
          minExpireIndex = index;
        }
      }

      vertexBuffer.SetData<ParticleVertex>(0, vertices, 0, maxParticles, ParticleVertex.SizeInBytes, SetDataOptions.Discard);
 
    }

    public override void Draw(GameTime gameTime)
    {
      if (ShipGame.GameState == GameState.MainMenu)
      {
        return;
      }
      if (!Enabled)
      {
        return;
      }
      // Skips drawing once the player is more than 10 units past the emitter along Z, taking the
      // player's Z minus the emitter's Z.
      float disToPlayer = ShipGame.Player.Position.Z - position.Z;
      if (disToPlayer < -10)
      {
        return;
      }
      if (vertexDeclaration == null)
      {
        vertexDeclaration = new VertexDeclaration(base.GraphicsDevice, ParticleVertex.VertexElements);
      }

      // A dynamic buffer can lose its contents when the device is lost, so it is refilled from the
      // CPU-side array that still holds them.
      if (vertexBuffer.IsContentLost)
      {
        vertexBuffer.SetData(vertices);
      }
      if (particleEffect != null)
      {
        ShipGame.SetBlendMode(blendMode);
        // Depth writes are turned off so overlapping translucent points don't hide one another.
        // They are restored after drawing, along with blending, so later draws see the default
        // state.
        GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
        GraphicsDevice.RenderState.AlphaBlendEnable = true;
        Game.GraphicsDevice.VertexDeclaration = vertexDeclaration;
        Game.GraphicsDevice.Vertices[0].SetSource(vertexBuffer, 0, ParticleVertex.SizeInBytes);
        
        /** Only set the effect paramaters once, since we are only using one technique in one pass. */
        if (resendParams)
        {
          // Only properties whose setters raise resendParams are tracked. Changing Position or
          // BaseDirection alone does not send them again.
          particleEffect.Parameters["xTexture"].SetValue(texture);
          particleEffect.Parameters["xMaxAge"].SetValue(baseMaxAge);
          particleEffect.Parameters["xMaxAgeVariance"].SetValue(maxAgeVariance);
          particleEffect.Parameters["xBaseSize"].SetValue(baseSize);
          particleEffect.Parameters["xSizeVariance"].SetValue(sizeVariance);
          particleEffect.Parameters["xSpeed"].SetValue(speed);
          particleEffect.Parameters["xGravity"].SetValue(gravity);

          resendParams = false;
        }

        // The camera and translation change every frame, so these are always sent.
        particleEffect.Parameters["xView"].SetValue(ShipGame.ViewMatrix);
        particleEffect.Parameters["xProjection"].SetValue(ShipGame.ProjectionMatrix);
        particleEffect.Parameters["xWorld"].SetValue(Matrix.CreateTranslation(position));


        /** We always need to send the clock time! */
        particleEffect.Parameters["xTime"].SetValue(time);

        particleEffect.Begin();

        particleEffect.CurrentTechnique.Passes[0].Begin();
        // All maxParticles points are drawn; age and expiry are worked out in the shader from
        // xTime.
        GraphicsDevice.DrawPrimitives(PrimitiveType.PointList, 0, maxParticles);
        particleEffect.CurrentTechnique.Passes[0].End();

        particleEffect.End();

        GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
        GraphicsDevice.RenderState.AlphaBlendEnable = false;
        ShipGame.SetBlendMode(BlendModes.Default);
      }

      base.Draw(gameTime);
    }
     
    
  }
}
