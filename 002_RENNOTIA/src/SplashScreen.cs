namespace RENNOTIA
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using ObtaZo;

    /// <summary>
    /// Splash screen component that eventually gets drawn for the game.
    /// </summary>
    class SplashScreen : DrawableGameComponent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SplashScreen"/> class.
        /// </summary>
        /// <param name="game">The game.</param>
        public SplashScreen(Game game)
            : base(game)
        {
        }

        #region Fields

        private Model text;
        private Model symbol;

        private HelpScreenParticleEmitter fireEmitter;
        private Vector3 rotation;

        private Matrix[] textTransforms;
        private Matrix[] symbolTransforms;

        private Matrix textMatrix;
        private Matrix symbolMatrix;

        private SpriteFont font;

        private InterpolationAnimation textPosition;

        #endregion

        /// <summary>
        /// Reference cast of base.Game to ShipGame.
        /// </summary>
        /// <value>The ship game.</value>
        private ShipGame ShipGame
        {
            get { return (ShipGame)Game; }
        }

        /// <summary>
        /// Allows the game component to perform any initialization it needs to before starting
        /// to run.  This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        public override void Initialize()
        {
            fireEmitter = new HelpScreenParticleEmitter(ShipGame);
            fireEmitter.Position = new Vector3(0, -3, -100);
            fireEmitter.Color = new Color(255, 153, 51);
            fireEmitter.ContentName = "fireParticle";
            fireEmitter.AlphaFade = true;
            fireEmitter.BaseDirection = new Vector3(0, 5, 0);
            fireEmitter.PositionVariance = new Vector3(25, 5, 0);
            fireEmitter.MaxParticles = 1000;
            fireEmitter.DirectionVariance = new Vector3(3, 0, 0);
            fireEmitter.BaseSize = 2;
            fireEmitter.SizeVariance = 5;
            fireEmitter.BaseMaxAge = 100;
            fireEmitter.MaxAgeVariance = 4000;
            fireEmitter.Speed = 1.25f;
            fireEmitter.AutoRespawnEnabled = true;
            fireEmitter.BlendMode = BlendModes.Additive;
            fireEmitter.Initialize();

            // The text slides from y = -4 up to y = -1 while the animation runs.
            textPosition = new InterpolationAnimation();
            textPosition.Play(new Vector3(0, -4, 0), new Vector3(0, -1, 0), .5f);
            // Must stay last: base.Initialize triggers LoadContent, which needs fireEmitter and
            // textPosition created above.
            base.Initialize();
        }

        /// <summary>
        /// Loads the content.
        /// </summary>
        protected override void LoadContent()
        {
            // load font, effect, models, textures
            font = Game.Content.Load<SpriteFont>("fonts//blueGlow");

            symbol = Game.Content.Load<Model>("splash//renvotixlogo3d");
            text = Game.Content.Load<Model>("splash//RenvotixText3d");

            // store model transforms
            textTransforms = new Matrix[text.Bones.Count];
            symbolTransforms = new Matrix[symbol.Bones.Count];
            text.CopyAbsoluteBoneTransformsTo(textTransforms);
            symbol.CopyAbsoluteBoneTransformsTo(symbolTransforms);

            // place transform on screen
            textMatrix = Matrix.Identity;
            symbolMatrix = Matrix.CreateScale(.35f)
                    * Matrix.CreateTranslation(new Vector3(0, 1.25f, 0));
            // Places the text at its first animated position so it is in place before the first
            // Update. symbolMatrix above is replaced on every Update.
            textMatrix = Matrix.CreateTranslation(textPosition.GetNext());

            fireEmitter.LoadContent();

            base.LoadContent();
        }


        /// <summary>
        /// Allows the game component to update itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Update(GameTime gameTime)
        {
            // Once the animation stops, textMatrix keeps its last position.
            if (textPosition.Running)
            {
                Vector3 position = textPosition.GetNext();
                textMatrix = Matrix.CreateTranslation(position);
            }

            // update emitter
            fireEmitter.Update(gameTime);

            // rotate the model
            rotation.Y = (rotation.Y + .04f) % 360;
            // The angle advances a fixed step per Update call rather than per elapsed time, so
            // spin speed follows the frame rate. CreateRotationY reads the angle as radians.
            symbolMatrix = Matrix.CreateScale(.5f)
                    * Matrix.CreateRotationY(rotation.Y)
                    * Matrix.CreateTranslation(new Vector3(0, 0, 0));

            base.Update(gameTime);
        }

        /// <summary>
        /// Draws the specified game time.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public override void Draw(GameTime gameTime)
        {
            // Returning here also skips the depth-state changes below, so that state is left
            // untouched.
            if (!Enabled)
            {
                return;
            }

            // Particles are drawn first. With depth testing off, the logo and text below are
            // always drawn over them.
            fireEmitter.Draw(gameTime);

            // With depth testing off, the models draw in call order rather than by depth.
            GraphicsDevice.RenderState.DepthBufferEnable = false;

            // display the rotating symbol model
            foreach (ModelMesh mesh in symbol.Meshes)
            {
                foreach (Effect currentEffect in mesh.Effects)
                {
                    // Each mesh is placed by its bone transform first, then by the screen
                    // placement.
                    currentEffect.Parameters["xWorld"].SetValue(symbolTransforms[mesh.ParentBone.Index] * symbolMatrix);
                    currentEffect.Parameters["xView"].SetValue(ShipGame.MainMenuView);
                    // Uses the menu view and projection; only the camera position comes from the
                    // game camera.
                    currentEffect.Parameters["xViewInv"].SetValue(Matrix.Invert(ShipGame.MainMenuView));
                    currentEffect.Parameters["xCameraPos"].SetValue(new Vector4(ShipGame.CameraPosition, 1));
                    currentEffect.Parameters["xProjection"].SetValue(ShipGame.MainMenuProjection);
                    currentEffect.Parameters["xHSVEnabled"].SetValue(false);
                }

                mesh.Draw();
            }

            // using a separate loop from above is somewhat inefficient but avoids modifying the code 
            // just to works within the game

            // display the unrotated model
            foreach (ModelMesh mesh in text.Meshes)
            {
                foreach (Effect currentEffect in mesh.Effects)
                {
                    currentEffect.Parameters["xWorld"].SetValue(textTransforms[mesh.ParentBone.Index] * textMatrix);
                    currentEffect.Parameters["xView"].SetValue(ShipGame.MainMenuView);
                    currentEffect.Parameters["xViewInv"].SetValue(Matrix.Invert(ShipGame.MainMenuView));
                    currentEffect.Parameters["xCameraPos"].SetValue(new Vector4(ShipGame.CameraPosition, 1));
                    currentEffect.Parameters["xProjection"].SetValue(ShipGame.MainMenuProjection);
                    currentEffect.Parameters["xHSVEnabled"].SetValue(false);
                }

                mesh.Draw();
            }

            ShipGame.SpriteBatch.Begin();
            // Screen position is in pixels and does not depend on resolution.
            ShipGame.SpriteBatch.DrawString(font, "LOADING...", new Vector2(570, 575), Color.White);
            ShipGame.SpriteBatch.End();
            
            // Restores depth testing for everything drawn after the splash.
            GraphicsDevice.RenderState.DepthBufferEnable = true;
            base.Draw(gameTime);
        }
    }
}
