using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace RENNOTIA
{
  public class BulletEmitter : DrawableGameComponent
	{
   

    private BoundingSphere modelBoundingSphere;
    private Matrix[] transforms;

    private int addBulletIndex;

    private bool homing;

    private bool homingPlayer;

    private bool grenade;

    private int maxBullets = 100;

    private int damage = 5;

    private int inventoryAddAmount;

    private float volume = 0.5f;

    private bool enableSmokeTrail;

    private int trailLength = 25;

    private VertexPositionTexture[] smokeTrailVertices;

    private int[] smokeTrailAddIndicies;

    private Texture2D smokeTexture;

    private int indexCount;
    private int vertexCount;



    #region Member Fields

    private Projectile[] bullets;

    private string contentName;
    private Texture2D iconTexture;

    private Color color = Color.White;

    private Matrix[] tempMatrices = new Matrix[InstancingHelper.MaxShaderMatrices];

    private SoundEffect sound;

    private Matrix[] instanceTransforms;

    private InstanceModel instanceModel;

    private string soundContent = string.Empty;

    private string iconContent = string.Empty;
    #endregion

    #region Member Properties

    public int InventoryAddAmount
    {
      get { return inventoryAddAmount; }
      set { inventoryAddAmount = value; }
    }

    public string IconContent
    {
      get { return iconContent; }
      set { iconContent = value; }
    }

    public string SoundContent
    {
      get { return soundContent; }
      set { soundContent = value; }
    }

    public Texture2D IconTexture
    {
      get { return iconTexture; }
    }

    public float Volume
    {
      get { return volume; }
      set { volume = value; }
    }

    public bool Grenade
    {
      get { return grenade; }
      set { grenade = value; }
    }

    public bool Homing
    {
      get { return homing; }
      set { homing = value; }
    }

    public bool HomingPlayer
    {
      get { return homingPlayer; }
      set { homingPlayer = value; }
    }

    public int Damage
    {
      get { return damage; }
      set { damage = value; }
    }
    /// <summary>
    /// Path to the asset that will be loaded and used to render the bullet.
    /// </summary>
    public string ContentName
    {
      get { return contentName; }
      set{ contentName = value; }
    }

    public bool EnableSmokeTrail
    {
      get { return enableSmokeTrail; }
      set { enableSmokeTrail = value; }
    }

    /// <summary>
    /// Gets or sets the maximum number of bullets allowed in the emitter at a single time. Setting this number
    /// to higher allows for more bullets to be managed, but due to the constant intialization and re-allocation
    /// of memory, setting it too high is a performance hit. The default value is 100.
    /// </summary>
    public int MaxBullets
    {
      get { return maxBullets; }
      set { maxBullets = value; }
    }

    private ShipGame ShipGame
    {
      get
      {
        return (ShipGame)Game;

      }
    }

    /// <summary>
    /// Gets the array of bullets set up by the emitter.
    /// </summary>
    public Projectile[] Bullets
    {
      get { return bullets; }
    }


    #endregion

    #region Initialization

    /// <summary>
    /// Initializes a new instance of the <see cref="BulletEmitter"/> class.
    /// </summary>
    /// <param name="game">The game instance to assiciated this emitter with.</param>
    public BulletEmitter(Game game)
      : base(game)
    {
    }
    #endregion
    private VertexDeclaration pointSpriteVertexDeclaration;

    private Effect pointSprite;


    /// <summary>
    /// Plays the bullet sound effect.
    /// </summary>
    public void PlaySound()
    {
      if (sound != null)
      {
        sound.Play(volume, 0, 0);
      }
    }

    #region XNA Methods

    /// <summary>
    /// Initializes the <see cref="BulletEmitter"/> component.
    /// </summary>
    public override void Initialize()
    {
      // A fixed DrawOrder of 5 sets where bullets draw relative to other drawable components.
      DrawOrder = 5;
      // The pool and the per-slot transforms are sized once here, so MaxBullets and
      // EnableSmokeTrail must be set before Initialize.
      bullets = new Projectile[maxBullets];
      instanceTransforms = new Matrix[maxBullets];
      if (enableSmokeTrail)
      {
        // Every bullet owns a contiguous run of trailLength point vertices. Bullet i uses indices
        // i*25 through i*25+24.
        smokeTrailVertices = new VertexPositionTexture[maxBullets * trailLength];
        smokeTrailAddIndicies = new int[maxBullets];
        for (int i = 0; i < maxBullets; ++i)
        {
          smokeTrailAddIndicies[i] = 0;
        }
      }
      smokeTexture = Game.Content.Load<Texture2D>("particles//smokeparticle");
      pointSprite = Game.Content.Load<Effect>("pointsprite");
      instanceModel = new InstanceModel(Game.Content.Load<Model>(contentName), Game.GraphicsDevice);
      // Sound and icon are optional; an empty asset name skips loading, and PlaySound then does
      // nothing.
      if (soundContent != string.Empty)
      {
        sound = Game.Content.Load<SoundEffect>("SFX//" + soundContent);
      }

      if (iconContent != string.Empty)
      {
        iconTexture = Game.Content.Load<Texture2D>("HUD//" + iconContent);
      }
      modelBoundingSphere = instanceModel.Model.Meshes[0].BoundingSphere;

      transforms = new Matrix[instanceModel.Model.Bones.Count];
      instanceModel.Model.CopyAbsoluteBoneTransformsTo(transforms);
      // Only the X of the radius vector after the root bone transform is kept, which makes it the
      // radius under that transform's X scale.
      float maxRadius = Vector3.Transform(new Vector3(modelBoundingSphere.Radius), transforms[0]).X;
      modelBoundingSphere.Radius = maxRadius;
      base.Initialize();
    }

    /// <summary>
    /// Draws the bullet manager in 3D.
    /// </summary>
    /// <param name="gameTime">Current GameTime.</param>
    public override void Draw(GameTime gameTime)
    {
      if (ShipGame.GameState == GameState.MainMenu)
      {
        return;
      }

      // Every slot is drawn, inactive ones included; their zero-scale transform draws nothing.
      instanceModel.DrawInstances(instanceTransforms, ShipGame.ViewMatrix, ShipGame.ProjectionMatrix);
      if (enableSmokeTrail)
      {
        if (pointSpriteVertexDeclaration == null)
        {
          pointSpriteVertexDeclaration = new VertexDeclaration(base.GraphicsDevice, VertexPositionTexture.VertexElements);
        }
        ShipGame.SetBlendMode(BlendModes.Additive);
        GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
        GraphicsDevice.RenderState.AlphaBlendEnable = true;
        GraphicsDevice.RenderState.CullMode = CullMode.None;
        GraphicsDevice.RenderState.PointSpriteEnable = true;
        pointSprite.Parameters["xWorld"].SetValue(Matrix.Identity);
        pointSprite.Parameters["xView"].SetValue(ShipGame.ViewMatrix);
        pointSprite.Parameters["xProjection"].SetValue(ShipGame.ProjectionMatrix);
        pointSprite.Parameters["xTexture"].SetValue(smokeTexture);
        pointSprite.Begin();
        pointSprite.CurrentTechnique.Passes[0].Begin();
        GraphicsDevice.VertexDeclaration = pointSpriteVertexDeclaration;
        // Only the trail points of live bullets are drawn, so dead bullets and slots never used
        // leave no smoke.
        for (int index = 0; index < bullets.Length; ++index)
        {
          if (bullets[index] != null && !bullets[index].Dead)
          {
            GraphicsDevice.DrawUserPrimitives<VertexPositionTexture>(PrimitiveType.PointList, smokeTrailVertices, index * trailLength, trailLength);
          }
        }
        
        pointSprite.CurrentTechnique.Passes[0].End();
        pointSprite.End();
        GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
        GraphicsDevice.RenderState.AlphaBlendEnable = false;
        GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
        GraphicsDevice.RenderState.PointSpriteEnable = false;
        ShipGame.SetBlendMode(BlendModes.Default);
      }
      base.Draw(gameTime);
    }

    #endregion

    #region Bullet Management
    /// <summary>
    /// Adds a new bullet to the bullet array.
    /// </summary>
    /// <param name="position">The starting position of the bullet.</param>
    /// <param name="color">The rendering color of the bullet.</param>
    /// <param name="direction">The starting velocity of the bullet.</param>
    public void Add(Vector3 position, Color color, Vector3 direction, Vector3 scale, float maxAge, Quaternion rotation, float damageMultiplier, bool wave)
    {
      // Slots are created lazily and then reused in ring order. Once maxBullets shots exist, each
      // new one overwrites the oldest, live or not.
      if (bullets[addBulletIndex] == null)
      {
        // Damage is the emitter's base damage times the multiplier, so 5 times 1.5 gives 7.5.
        Projectile newBullet = new Projectile(position, color, direction, scale, maxAge, damageMultiplier, wave, damage * damageMultiplier);
        newBullet.Rotation = rotation;
        newBullet.Grenade = grenade;
        bullets[addBulletIndex] = newBullet;
      }
      else
      {
        bullets[addBulletIndex].Reset(position, color, direction, scale, maxAge, damageMultiplier, wave, damage * damageMultiplier);
        bullets[addBulletIndex].Grenade = grenade;
        bullets[addBulletIndex].Rotation = rotation;
      }
      if (enableSmokeTrail)
      {
        // The slot's trail starts at the new shot, not where its last shot was.
        for (int i = 0; i < trailLength; ++i)
        {
          smokeTrailVertices[addBulletIndex * trailLength + i].Position = position;
        }
      }
      addBulletIndex = (addBulletIndex + 1) % maxBullets;
    }

    /// <summary>
    /// Resets the manager, marking all bullets as inactive.
    /// </summary>
    public void Reset()
    {
      for (int index = 0; index < bullets.Length; ++index)
      {
        if (bullets[index] != null)
        {
          bullets[index].Position = Vector3.Zero;
          bullets[index].Active = false;
        }
      }
    }
    #endregion


    /// <summary>
    /// Updates the bullet manager, which in turn updates the bullets.
    /// </summary>
    /// <param name="gameTime">Current GameTime.</param>
    public override void Update(GameTime gameTime)
    {
      if (ShipGame.GameState != GameState.Playing)
      {
        return;
      }
      if (instanceTransforms == null)
      {
        return;
      }
      for (int index = 0; index < bullets.Length; ++index)
      {
        Projectile bullet = bullets[index];
        if (bullet != null && !bullet.Dead)
        {
          if (homing)
          {
            Enemy closestEnemy = null;
            // Homing only looks for a target once the bullet is more than 50 units from the player
            // along Z; closer in, it keeps flying straight.
            if (Math.Abs(bullet.Position.Z - ShipGame.Player.Position.Z) > 50)
            {
              closestEnemy = ShipGame.GetClosestEnemy(bullet.Position);
            }
            if (closestEnemy != null)
            {
              // The bullet turns but keeps its speed: the direction is normalized and scaled back
              // to the old length.
              float bulletSpeed = bullet.Direction.Length();
              Vector3 newBulletDir = closestEnemy.BoundingSphere.Center - bullet.Position;
              newBulletDir.Normalize();
              newBulletDir *= bulletSpeed;
              bullet.Direction = newBulletDir;
              // Yaw and pitch each come from atan2 against Z alone, then go from radians to
              // degrees and back to radians.
              float bulletRotY = -MathHelper.ToDegrees((float)Math.Atan2(newBulletDir.X, newBulletDir.Z));
              float bulletRotX = -MathHelper.ToDegrees((float)Math.Atan2(newBulletDir.Y, newBulletDir.Z));
              bullet.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Right, MathHelper.ToRadians(bulletRotX))
                              * Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.ToRadians(bulletRotY));
            }
          }
          else if (homingPlayer)
          {
            float bulletSpeed = bullet.Direction.Length();
            // The bullet aims 5 direction units ahead of the player's sphere center, leading a
            // moving target.
            Vector3 newBulletDir = ShipGame.Player.BoundingSphere.Center +
                                 ShipGame.Player.Direction * 5 - bullet.Position;
            newBulletDir.Normalize();
            newBulletDir *= bulletSpeed;
            bullet.Direction = newBulletDir;
            float bulletRotY = -MathHelper.ToDegrees((float)Math.Atan2(newBulletDir.X, newBulletDir.Z));
            float bulletRotX = -MathHelper.ToDegrees((float)Math.Atan2(newBulletDir.Y, newBulletDir.Z));
            bullet.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Right, MathHelper.ToRadians(bulletRotX))
                            * Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.ToRadians(bulletRotY));
          }
          else if (grenade)
          {
            Vector3 newBulletDir = bullet.Direction;
            // Grenades lose 0.01 of Y velocity each update, so the pull scales with frame count,
            // not elapsed time. Homing takes precedence over this flag.
            newBulletDir.Y -= 0.01f;
            bullet.Direction = newBulletDir;
          }
          bullet.Update(gameTime);
          // The transform order is root bone, then scale, then rotation, then translation, the
          // same order the trail point uses below.
          instanceTransforms[index] = transforms[0] * Matrix.CreateScale(bullet.Scale) *
                                      Matrix.CreateFromQuaternion(bullet.Rotation) *
                                      Matrix.CreateTranslation(bullet.Position);
          BoundingSphere newSphere = modelBoundingSphere;
          newSphere.Center = Vector3.Transform(newSphere.Center, Matrix.CreateTranslation(bullet.Position));
          // Only Scale.X scales the collision sphere, so non-uniform scale isn't reflected.
          newSphere.Radius *= bullet.Scale.X;
          bullet.BoundingSphere = newSphere;
          bullet.BoundingBox = BoundingBox.CreateFromSphere(newSphere);
          if (enableSmokeTrail)
          {
            // The trail point sits two model radii along the bullet's local Z. It goes through the
            // same transform as the mesh, so it follows rotation and scale.
            Vector3 transformedVector = new Vector3(0, 0, modelBoundingSphere.Radius * 2);
            transformedVector = Vector3.Transform(transformedVector, transforms[0] * Matrix.CreateScale(bullet.Scale) *
                                           Matrix.CreateFromQuaternion(bullet.Rotation) *
                                           Matrix.CreateTranslation(bullet.Position));

            int addSmokeTrailIndex = smokeTrailAddIndicies[index];
            int trailVertexIndex = index * trailLength + addSmokeTrailIndex;
            smokeTrailVertices[trailVertexIndex].Position = transformedVector;
            // Each bullet's trail is a ring of trailLength points, and the oldest point is
            // overwritten first.
            smokeTrailAddIndicies[index] = (addSmokeTrailIndex + 1) % trailLength;
          }
        }
        else
        {
          // Dead or empty slots get a zero scale so that neither stale transforms from earlier
          // shots nor a model at the origin are drawn.
          instanceTransforms[index] = Matrix.CreateScale(0);
        }
      }
      base.Update(gameTime);
    }


  }
}
