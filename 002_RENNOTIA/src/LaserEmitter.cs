/*
 * Keeps a fixed-size ring of Projectile shots, moves them each frame and draws every slot as a
 * textured quad with shader instancing. Add writes the next slot in turn, reusing an existing
 * Projectile through Reset rather than allocating a new one. Update advances live shots and writes
 * each slot's world transform and collision box. Draw hands the per-slot transforms to
 * InstancingHelper.DrawShaderInstancing in batches. MaxLasers, Width, Height, Tilt,
 * BoundingBoxSize and the content names must be set before Initialize, because that is when they
 * size the pool and build the geometry and content. Update runs only while Playing, and Draw is
 * skipped while Paused.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace RENNOTIA
{
    public class LaserEmitter : DrawableGameComponent
    {
        #region Fields

        // Base bounding box. Used for updating the bounding box
        // for each projectile.
        BoundingBox baseBoundingBox;

        string contentName;
        Effect effect;
        /// <summary>
        /// Slot the next Add writes into. It cycles through 0 to maxLasers - 1, so once the ring
        /// wraps, the oldest slot is reused even if that shot is still alive.
        /// </summary>
        int addLaserIndex = 0;
        Texture2D laserTexture;
        Texture2D iconTexture;

        /// <summary>
        /// Copied onto every shot when Add creates or reuses it, so a change applies only to later
        /// shots.
        /// </summary>
        bool indestructable = false;

        // Sound content to load.
        string soundContent = "";

        VertexDeclaration vertexDeclaration;
        IndexBuffer indexBuffer;
        VertexBuffer vertexBuffer;
        /// <summary>
        /// Created, or replaced by a larger one, in Draw so that it holds one MatrixColor-sized
        /// entry per pool slot.
        /// </summary>
        DynamicVertexBuffer instanceDataStream;

        SoundEffect sound;

        /// <summary>
        /// Index and vertex counts of one quad (6 and 4), set before ReplicateIndexData copies the
        /// indices.
        /// </summary>
        int indexCount;
        int vertexCount;

        string iconContent = "";

        /// <summary>
        /// In degrees; InitVertices converts it to radians and rotates the quad about the X axis.
        /// </summary>
        float tilt = 0;

        // Shader instancing.
        Matrix[] instanceTransforms;
        /// <summary>
        /// Parallel to instanceTransforms, with one entry per pool slot pairing the slot's matrix
        /// with its shot colour.
        /// </summary>
        MatrixColor[] instanceTransformsColor;

        /// <summary>
        /// Half-extents of each shot's collision box before the shot's transform is applied.
        /// </summary>
        Vector3 boundingBoxSize = new Vector3(1);

        BlendModes blendMode = BlendModes.Additive;

        #endregion

        #region Properties

        public Vector3 BoundingBoxSize
        {
            // Read only when InitVertices builds the base box, so it must be set before
            // Initialize.
            get { return boundingBoxSize; }
            set { boundingBoxSize = value; }
        }

        public float Volume
        {
            // Passed to SoundEffect.Play on every PlaySound call, so a change takes effect on the
            // next sound.
            get { return volume; }
            set { volume = value; }
        }

        public bool Indestructable
        {
            get { return indestructable; }
            set { indestructable = value; }
        }

        public string IconContent
        {
            get { return iconContent; }
            set { iconContent = value; }
        }

        /// <summary>
        /// Gets or sets the sound that the emitter will make when it starts firing.
        /// </summary>
        public string SoundContent
        {
            get { return soundContent; }
            set { soundContent = value; }
        }

        /// <summary>
        /// Gets or sets the damage the projectiles will do.
        /// </summary>
        public int Damage
        {
            // Read on each Add and multiplied by that shot's damageMultiplier, so a change affects
            // only later shots.
            get { return damage; }
            set { damage = value; }
        }

        /// <summary>
        /// Blend mode of the particles.
        /// </summary>
        public BlendModes BlendMode
        {
            get { return blendMode; }
            set { blendMode = value; }
        }

        /// <summary>
        /// Gets or sets the width of the underlying quad.
        /// </summary>
        public float Width
        {
            // Width and Height are used only when InitVertices builds the quad, so they must be
            // set before Initialize.
            get { return width; }
            set { width = value; }
        }

        /// <summary>
        /// Gets or sets the height of the underlying quad.
        /// </summary>
        public float Height
        {
            get { return height; }
            set { height = value; }
        }

        /// <summary>
        /// Gets or sets the tilt of the quad.
        /// </summary>
        public float Tilt
        {
            get { return tilt; }
            set { tilt = value; }
        }

        /// <summary>
        /// Gets or sets the content name of the laser texture.
        /// </summary>
        public string ContentName
        {
            get { return contentName; }
            set { contentName = value; }
        }

        /// <summary>
        /// Gets or sets the maximum number of lasers to cycle
        /// through before reusing lasers again.
        /// </summary>
        public int MaxLasers
        {
            // Sizes the pool and both transform arrays during Initialize, and Add wraps its slot
            // index by this value.
            get { return maxLasers; }
            set { maxLasers = value; }
        }

        /// <summary>
        /// Gets the texture to the laser's icon.
        /// </summary>
        public Texture2D IconTexture
        {
            get { return iconTexture; }
        }

        private ShipGame ShipGame
        {
            // Casts the hosting Game, so the component works only inside a ShipGame; with any
            // other game this cast throws.
            get { return (ShipGame)Game; }
        }

        /// <summary>
        /// Gets the array of lasers that can be updated or collided against.
        /// </summary>
        public Projectile[] Lasers
        {
            get { return lasers; }
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Default pool of 100 slots, which Draw sends as two instancing batches of 50.
        /// </summary>
        int maxLasers = 100;

        float volume = .25f;

        /// <summary>
        /// Overall tint sent to the shader as xColor. Per-shot colours are kept in
        /// instanceTransformsColor.
        /// </summary>
        Color color = Color.White;

        // Temporary matrices used for instancing.
        Matrix[] tempMatrices = new Matrix[InstancingHelper.MaxShaderMatrices];

        // Individual particles.
        Projectile[] lasers;

        /// <summary>
        /// Base damage. Each shot gets this value times its multiplier, e.g. 5 × 2 = 10.
        /// </summary>
        int damage = 5;

        /// <summary>
        /// The default quad is half a unit wide and 20 units long.
        /// </summary>
        float width = .5f;
        float height = 20;

        #endregion

        #region Initialization

        public LaserEmitter(Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            DrawOrder = 5;

            // Every pool slot stays null until Add fills it for the first time.
            lasers = new Projectile[maxLasers];

            effect = Game.Content.Load<Effect>("Particle");
            // Sound and icon are optional: each loads only when its name is non-empty, from the
            // SFX and HUD content folders.
            if (soundContent != String.Empty)
                sound = Game.Content.Load<SoundEffect>("SFX//" + soundContent);

            if (iconContent != String.Empty)
                iconTexture = Game.Content.Load<Texture2D>("HUD//" + iconContent);

            vertexDeclaration = new VertexDeclaration(Game.GraphicsDevice,
                VertexPositionTexture.VertexElements);

            // Builds the quad, the replicated indices and the transform arrays, all of which need
            // maxLasers, width, height and tilt to be set already.
            InitVertices(Game.GraphicsDevice);

            laserTexture = Game.Content.Load<Texture2D>(contentName);

            base.Initialize();
        }

        /// <summary>
        /// The quad lies in the XZ plane, width wide across X and running from z = 0 back to z =
        /// -height, and is then tilted about X by tilt degrees. With the defaults and no tilt, the
        /// corners are x = ±0.25 and z = 0 or -20.
        /// </summary>
        private void InitVertices(GraphicsDevice device)
        {
            // Create a quad in the passed width and height.
            VertexPositionTexture[] vertices = new VertexPositionTexture[4];

            Vector3 topLeft = new Vector3(-width / 2, 0, -height);
            Vector3 topRight = new Vector3(width / 2, 0, -height);
            Vector3 btmLeft = new Vector3(-width / 2, 0, 0);
            Vector3 btmRight = new Vector3(width / 2, 0, 0);

            topLeft = Vector3.Transform(topLeft,
                                        Matrix.CreateRotationX(
                                            MathHelper.ToRadians(tilt)));

            topRight = Vector3.Transform(topRight,
                                         Matrix.CreateRotationX(
                                             MathHelper.ToRadians(tilt)));

            btmLeft = Vector3.Transform(btmLeft,
                                        Matrix.CreateRotationX(
                                            MathHelper.ToRadians(tilt)));

            btmRight = Vector3.Transform(btmRight,
                                         Matrix.CreateRotationX(
                                             MathHelper.ToRadians(tilt)));

            baseBoundingBox.Min.X = Math.Min(topLeft.X, topRight.X);
            baseBoundingBox.Max.X = Math.Max(topLeft.X, topRight.X);

            baseBoundingBox.Min.Y = Math.Min(btmLeft.Y, topLeft.Y) - 1;
            baseBoundingBox.Max.Y = Math.Max(btmLeft.Y, topLeft.Y) + 1;

            baseBoundingBox.Min.Z = Math.Min(btmLeft.Y, topLeft.Y) - 1;
            baseBoundingBox.Max.Z = Math.Max(btmLeft.Y, topLeft.Y) + 1;

            // Collision uses a box from -boundingBoxSize to +boundingBoxSize around the shot's
            // origin. With the default (1,1,1) this is a 2-unit cube, which Update transforms per
            // shot.
            baseBoundingBox = new BoundingBox(-boundingBoxSize, boundingBoxSize);

            // Top left coord
            vertices[0] = new VertexPositionTexture(
                topLeft,
                new Vector2(0, 0));

            // Top right
            vertices[1] = new VertexPositionTexture(
                topRight,
                new Vector2(1, 0));

            // Btm left
            vertices[2] = new VertexPositionTexture(
                btmLeft,
                new Vector2(0, 1));

            // Btm right
            vertices[3] = new VertexPositionTexture(
                btmRight,
                new Vector2(1, 1));

            vertexBuffer = new VertexBuffer(device,
                                            vertices.Length * VertexPositionTexture.SizeInBytes,
                                            BufferUsage.WriteOnly);

            vertexBuffer.SetData(vertices);

            // Two triangles sharing the top-right to bottom-left diagonal make up the quad.
            ushort[] data = {
                                0,1,2,
                                2,1,3,
                            };

            indexBuffer = new IndexBuffer(device, typeof(ushort), data.Length, BufferUsage.None);
            indexBuffer.SetData(data);

            // At two bytes per ushort index, 12 bytes give 6 indices.
            indexCount = indexBuffer.SizeInBytes / 2;
            vertexCount = 4;

            vertexDeclaration.Dispose();
            vertexDeclaration = new VertexDeclaration(
                device, VertexPositionTexture.VertexElements);

            // Must come after indexCount and vertexCount are set, because it uses them to copy and
            // offset the indices.
            ReplicateIndexData(device);

            // Sized per pool slot, so shot i is always drawn with transform i; empty slots get a
            // zero scale and draw nothing.
            instanceTransforms = new Matrix[maxLasers];
            instanceTransformsColor = new MatrixColor[maxLasers];
            for (int i = 0; i < instanceTransforms.Length; i++)
            {
                instanceTransforms[i] = Matrix.CreateScale(0);
            }
        }

        /// <summary>
        /// Does nothing when no SoundContent was given; otherwise plays at volume with no pitch or
        /// pan shift.
        /// </summary>
        public void PlaySound()
        {
            if (sound != null)
            {
                sound.Play(volume, 0, 0);
            }
        }

        /// <summary>
        /// Reads back the six quad indices and writes MaxShaderMatrices copies of them, offsetting
        /// copy i by i × vertexCount so that it references vertices 4i to 4i+3. For example, copy 2
        /// becomes 8,9,10,10,9,11. This fills the index range that DrawShaderInstancing requests:
        /// two triangles per instance for up to 50 instances in one call.
        /// </summary>
        private void ReplicateIndexData(GraphicsDevice device)
        {
            ushort[] origData = new ushort[indexCount];
            indexBuffer.GetData(origData);
            // The single-quad buffer is released once its contents have been read back; the field
            // is replaced below.
            indexBuffer.Dispose();

            ushort[] replData = new ushort[indexCount * InstancingHelper.MaxShaderMatrices];

            int currIndex = 0;
            for (int i = 0; i < InstancingHelper.MaxShaderMatrices; i++)
            {
                int vertexStart = i * vertexCount;

                for (int k = 0; k < indexCount; k++)
                {
                    // The largest value is 49 × 4 + 3 = 199, well inside the ushort range.
                    replData[currIndex] = (ushort)(origData[k] + vertexStart);
                    currIndex++;
                }
            }
            // 300 indices at two bytes each give a 600-byte buffer.
            indexBuffer = new IndexBuffer(device, 2 * replData.Length, BufferUsage.None,
                                          IndexElementSize.SixteenBits);
            indexBuffer.SetData(replData);
        }

        #endregion

        #region Methods

        public override void Draw(GameTime gameTime)
        {
            // While paused, nothing is drawn, so shots disappear until play resumes.
            if (this.ShipGame.GameState == GameState.Paused)
            {
                return;
            }
            this.ShipGame.SetBlendMode(blendMode);
            // Depth writes are turned off so overlapping translucent shots do not hide one
            // another, and culling is turned off so the quad shows from both sides.
            GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
            GraphicsDevice.RenderState.AlphaBlendEnable = true;
            GraphicsDevice.RenderState.CullMode = CullMode.None;

            effect.CurrentTechnique = effect.Techniques["VFetchInstancing"];

            effect.Parameters["xTexture"].SetValue(laserTexture);
            effect.Parameters["xView"].SetValue(this.ShipGame.ViewMatrix);
            effect.Parameters["xProjection"].SetValue(this.ShipGame.ProjectionMatrix);
            effect.Parameters["xModelTransform"].SetValue(Matrix.Identity);

            effect.Parameters["xColor"].SetValue(color.ToVector4());
            effect.Parameters["xVertexCount"].SetValue(vertexCount);

            // 80 bytes per slot; with 100 slots this is 8000 bytes.
            int bufferSize = InstancingHelper.SizeOfMatrixColor * instanceTransforms.Length;

            // The stream is created only when missing or too small, and any smaller one is
            // disposed first, so its size only grows.
            if (instanceDataStream == null || instanceDataStream.SizeInBytes < bufferSize)
            {
                if (instanceDataStream != null)
                    instanceDataStream.Dispose();

                instanceDataStream = new DynamicVertexBuffer(Game.GraphicsDevice,
                                     bufferSize,
                                     BufferUsage.WriteOnly);
            }

            effect.Begin();

            for (int i = 0; i < effect.CurrentTechnique.Passes.Count; i++)
            {
                EffectPass pass = effect.CurrentTechnique.Passes[i];

                pass.Begin();

                // The vertex declaration, the single-quad vertex stream and the replicated indices
                // are bound on every pass before drawing.
                effect.GraphicsDevice.VertexDeclaration = vertexDeclaration;
                effect.GraphicsDevice.Vertices[0].SetSource(vertexBuffer, 0,
                                                            VertexPositionTexture.SizeInBytes);

                effect.GraphicsDevice.Indices = indexBuffer;

                // A primitiveCount of 1 gives two triangles per instance. 100 slots are drawn as
                // two batches of 50, and empty slots still go through with a zero-scale matrix.
                InstancingHelper.DrawShaderInstancing(
                    instanceTransforms, tempMatrices,
                    effect.GraphicsDevice, effect,
                    vertexCount, 1);

                pass.End();
            }
            effect.End();

            // Render state and blend mode are reset to fixed values afterwards, not to whatever
            // was set before Draw ran.
            GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            GraphicsDevice.RenderState.AlphaBlendEnable = false;
            GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;

            this.ShipGame.SetBlendMode(BlendModes.Default);
        }

        /// <summary>
        /// Places a shot in slot addLaserIndex, creating the Projectile the first time the slot is
        /// used and resetting it on later uses, so the ring allocates at most maxLasers objects.
        /// </summary>
        public void Add(Vector3 position, Color color, Vector3 direction,
                        Vector3 scale, float maxAge, Quaternion rotation,
                        float damageMultiplier, bool wave)
        {
            // If the slot is still empty then add a new one.
            if (lasers[addLaserIndex] == null)
            {
                // The damage passed is damage times damageMultiplier, e.g. 5 × 1.5 = 7.5.
                Projectile laser = new Projectile(position, color, direction, scale,
                                            maxAge, damageMultiplier, wave, damage * damageMultiplier);

                laser.Indestructable = indestructable;
                laser.Rotation = rotation;

                lasers[addLaserIndex] = laser;
            }
            else
            {
                // If not then reset one so we dont instantiate any more objects.
                lasers[addLaserIndex].Reset(position, color, direction, scale,
                                      maxAge, damageMultiplier, wave, damage * damageMultiplier);
                lasers[addLaserIndex].Rotation = rotation;
                lasers[addLaserIndex].Indestructable = indestructable;
            }

            // Wraps the slot index; for example, with 100 slots, index 99 goes back to 0.
            addLaserIndex = (addLaserIndex + 1) % maxLasers;
        }

        /// <summary>
        /// Moves every created shot to the origin and marks it inactive. Null slots stay null, and
        /// the next Add slot is left unchanged.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < lasers.Length; i++)
            {
                if (lasers[i] != null)
                {
                    lasers[i].Position = Vector3.Zero;
                    lasers[i].Active = false;
                }
            }
        }

        /// <summary>
        /// Moves live shots, rebuilds their draw transforms and world-space collision boxes; empty
        /// or dead slots get a zero-scale transform.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (this.ShipGame.GameState != GameState.Playing)
            {
                return;
            }
            // Returns when InitVertices has not yet built the transform arrays.
            if (instanceTransforms == null) return;
            for (int i = 0; i < lasers.Length; i++)
            {
                Projectile laser = lasers[i];

                // Only slots holding a live shot are advanced. The slot index i also selects the
                // shot's transform, so a shot's slot and its draw entry stay tied together.
                if (laser != null && !laser.Dead)
                {
                    laser.Update(gameTime);

                    // Applies scale, then rotation, then translation: XNA multiplies row vectors,
                    // so the leftmost matrix applies first.
                    instanceTransforms[i] = (Matrix.CreateScale(laser.Scale)*
                        Matrix.CreateFromQuaternion(laser.Rotation))*Matrix.CreateTranslation(laser.Position);

                    instanceTransformsColor[i].matrix = instanceTransforms[i];

                    // Very special and inefficient.
                    // All eight corners are transformed, since after a rotation two opposite
                    // corners alone can collapse the box on an axis.
                    Vector3[] corners = baseBoundingBox.GetCorners();
                    for (int corner = 0; corner < corners.Length; corner++)
                    {
                        // Each corner goes through the shot's full matrix, so the box follows the
                        // shot's scale, rotation and position. For example, a shot at (0,0,-10)
                        // with a uniform scale of 2 turns the default ±1 cube into x and y from -2
                        // to 2 and z from -12 to -8.
                        corners[corner] = Vector3.Transform(corners[corner], instanceTransformsColor[i].matrix);
                    }

                    laser.BoundingBox = BoundingBox.CreateFromPoints(corners);

                    // The shot's colour is stored next to its matrix for this slot.
                    instanceTransformsColor[i].color = laser.Color.ToVector4();
                }
                else
                {
                    // A zero scale draws nothing, so no quad shows at the origin.
                    instanceTransformsColor[i].matrix = Matrix.CreateScale(0);
                    instanceTransforms[i] = Matrix.CreateScale(0);
                }
            }

            base.Update(gameTime);
        }

        #endregion
    }
}
