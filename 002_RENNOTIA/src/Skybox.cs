/*
 * Draws a cube-mapped sky centred on the player that turns slowly about the X axis. It can switch
 * to a new cube texture either at once or by blending over a given number of milliseconds.
 * LoadContent loads the starting texture and the effect and builds the cube. Update advances the
 * turn and the blend timer while Playing, and Draw feeds both to the effect with depth writes off.
 * ChangeTexture loads the target immediately, and Update swaps it in once the timer reaches the
 * transition time.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace RENNOTIA
{
    class Skybox : DrawableGameComponent
    {
        #region Fields

        private Effect effect;
        private VertexBuffer vertexBuffer;
        private TextureCube texture, nextTexture;

        private VertexDeclaration vertexDeclaration;

        private Vector3 position;

        /// <summary>
        /// Only Y is used; its value in degrees drives a rotation about X in Draw.
        /// </summary>
        private Vector3 rotation = Vector3.Zero;

        private string textureContentName = "Space01";

        private Texture2D[] planetTextures;
        
        private int planetIndex;

        /// <summary>
        /// A transitionTime above zero means a blend is running; transitionTimer counts its elapsed
        /// milliseconds.
        /// </summary>
        private float transitionTime, transitionTimer;
        

        #endregion //Fields


        #region Properties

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

        protected ShipGame ShipGame
        {
            get
            {
                return (ShipGame)Game;
            }
        }

        #endregion //Properties


        #region Constructor

        public Skybox(Game game)
            : base(game)
        {
        }

        #endregion //Constructor
            
        protected override void LoadContent()
        {
            LoadTexture();
            effect = Game.Content.Load<Effect>("skybox//skyboxEffect");
            CreateVertices();

            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            if (ShipGame.GameState != GameState.Playing)
                return;


            // On a completed level the sky is pinned at 90 degrees, and the early return also
            // freezes any running blend.
            if (ShipGame.Level.Complete)
            {
                rotation.Y = 90f;
                return;
            }

            // At 0.001 degrees per millisecond the sky turns one degree per second, a full turn
            // every six minutes.
            float speed = 0.001f;
            
            rotation.Y += ((float)gameTime.ElapsedGameTime.TotalMilliseconds * speed);

            if (rotation.Y > 360)
            {
                rotation.Y -= 360;
            }

            if (transitionTime > 0)
            {
                transitionTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                // Setting transitionTime to zero ends blending in Draw, which from then on shows
                // the new texture alone.
                if (transitionTimer >= transitionTime)
                {
                    texture = nextTexture;
                    transitionTime = 0;
                }
            }

            base.Update(gameTime);
        }

        private void CreateVertices()
        {
            // Corners of a cube from -1 to 1 on each axis; Draw scales it by 30.
            Vector3 topLeftFront = new Vector3(-1.0f, -1.0f, -1.0f);
            Vector3 bottomLeftFront = new Vector3(1.0f, -1.0f, -1.0f);
            Vector3 topLeftBack = new Vector3(-1.0f, 1.0f, -1.0f);
            Vector3 topRightFront = new Vector3(1.0f, 1.0f, -1.0f);
            Vector3 bottomLeftBack = new Vector3(-1.0f, -1.0f, 1.0f);
            Vector3 bottomRightFront = new Vector3(1.0f, -1.0f, 1.0f);
            Vector3 topRightBack = new Vector3(-1.0f, 1.0f, 1.0f);
            Vector3 bottomRightBack = new Vector3(1.0f, 1.0f, 1.0f);

            // Twelve triangles, two per face, listed without an index buffer.
            VertexPosition[] vertices = new VertexPosition[36];

            int i = 0;

            vertices[i++] = new VertexPosition(topLeftFront);
            vertices[i++] = new VertexPosition(topLeftBack);
            vertices[i++] = new VertexPosition(topRightFront);
            vertices[i++] = new VertexPosition(topLeftFront);
            vertices[i++] = new VertexPosition(topRightFront);
            vertices[i++] = new VertexPosition(bottomLeftFront);
            vertices[i++] = new VertexPosition(bottomLeftFront);
            vertices[i++] = new VertexPosition(topRightFront);
            vertices[i++] = new VertexPosition(bottomRightBack);
            vertices[i++] = new VertexPosition(bottomLeftFront);
            vertices[i++] = new VertexPosition(bottomRightBack);
            vertices[i++] = new VertexPosition(bottomRightFront);
            vertices[i++] = new VertexPosition(bottomLeftBack);
            vertices[i++] = new VertexPosition(bottomRightBack);
            vertices[i++] = new VertexPosition(topRightBack);
            vertices[i++] = new VertexPosition(bottomLeftBack);
            vertices[i++] = new VertexPosition(bottomRightFront);
            vertices[i++] = new VertexPosition(bottomRightBack);
            vertices[i++] = new VertexPosition(bottomLeftBack);
            vertices[i++] = new VertexPosition(topRightBack);
            vertices[i++] = new VertexPosition(topLeftBack);
            vertices[i++] = new VertexPosition(bottomLeftBack);
            vertices[i++] = new VertexPosition(topLeftBack);
            vertices[i++] = new VertexPosition(topLeftFront);
            vertices[i++] = new VertexPosition(topLeftBack);
            vertices[i++] = new VertexPosition(topRightBack);
            vertices[i++] = new VertexPosition(bottomRightBack);
            vertices[i++] = new VertexPosition(topLeftBack);
            vertices[i++] = new VertexPosition(bottomRightBack);
            vertices[i++] = new VertexPosition(topRightFront);
            vertices[i++] = new VertexPosition(topLeftFront);
            vertices[i++] = new VertexPosition(bottomRightFront);
            vertices[i++] = new VertexPosition(bottomLeftBack);
            vertices[i++] = new VertexPosition(topLeftFront);
            vertices[i++] = new VertexPosition(bottomLeftFront);
            vertices[i++] = new VertexPosition(bottomRightFront);
 
            // The size is in bytes: 36 vertices times VertexPosition.SizeInBytes.
            vertexBuffer = new VertexBuffer(Game.GraphicsDevice, vertices.Length * VertexPosition.SizeInBytes, BufferUsage.WriteOnly);

            vertexBuffer.SetData(vertices);

            vertexDeclaration = new VertexDeclaration(
                Game.GraphicsDevice,
                VertexPosition.VertexElements);

        }

        protected void LoadTexture()
        {
            texture = Game.Content.Load<TextureCube>("skybox//" + textureContentName);
        }

        public void ChangeTexture(string textureContentName, float transitionTime)
        {
            if (transitionTime == 0)
            {
                // A pending blend is dropped, so it can't bring back the texture it was heading to.
                this.transitionTime = 0;
                this.textureContentName = textureContentName;
                LoadTexture();
                return;
            }

            // A blend always runs from texture to nextTexture, so a new call during a blend resets
            // the timer and the view jumps back to the old texture before fading to the new
            // target. A negative time still loads nextTexture, but Update and Draw never use it.
            this.transitionTimer = 0;
            this.transitionTime = transitionTime;

            nextTexture = Game.Content.Load<TextureCube>("skybox//" + textureContentName);
        }

        public override void Draw(GameTime gameTime)
        {
            if (ShipGame.GameState == GameState.MainMenu) return;

            base.Draw(gameTime);

            // With depth writes off, the sky leaves the depth buffer untouched, so anything drawn
            // afterwards appears in front of it; writes are turned back on at the end.
            GraphicsDevice.RenderState.DepthBufferWriteEnable = false;

            // Scaled by 30 and translated to the player, so the cube stays centred on the player
            // however far they fly.
            effect.Parameters["xWorld"].SetValue(Matrix.CreateScale(30) * Matrix.CreateRotationX(MathHelper.ToRadians(-rotation.Y)) * Matrix.CreateTranslation(ShipGame.Player.Position));

            effect.Parameters["xView"].SetValue(ShipGame.ViewMatrix);
            effect.Parameters["xProjection"].SetValue(ShipGame.ProjectionMatrix);

            effect.Parameters["xCubeTexture"].SetValue(texture);

            if (transitionTime > 0)
            {
                // The fraction of the blend done, rising from 0 to 1: with 2000 ms set and 500
                // elapsed it passes 0.25.
                effect.Parameters["xBlendAmount"].SetValue(transitionTimer / transitionTime);
                effect.Parameters["xCubeTexture2"].SetValue(nextTexture);
            }
            else
            {
                effect.Parameters["xBlendAmount"].SetValue(0);
            }

            // The Begin and End calls must pair in this order around the draw.
            effect.Begin();
            effect.CurrentTechnique.Passes[0].Begin();

            GraphicsDevice.VertexDeclaration = vertexDeclaration;

            GraphicsDevice.Vertices[0].SetSource(vertexBuffer, 0, VertexPosition.SizeInBytes);
            // 12 primitives of 3 vertices each use all 36 vertices in the buffer.
            GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, 12);

            effect.CurrentTechnique.Passes[0].End();
            effect.End();

            GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
        }


    }
}
