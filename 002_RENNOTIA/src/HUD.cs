using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RENNOTIA
{
    /// <summary>
    /// Heads-up display drawn over the game: score, high score, level, lives, the message in the
    /// middle of the screen, the level summary lines and the crosshair. The main menu also uses
    /// it to draw the high-score table.
    /// </summary>
    public class HUD : DrawableGameComponent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HUD"/> class.
        /// </summary>
        /// <param name="game">The game.</param>
        public HUD(Game game)
            : base(game)
        {
            // Above the bloom pass (1000), so the text is not blurred, and below the pause menu
            // (3000), so the menu covers it.
            DrawOrder = 2000;
        }

        #region Fields

        /// <summary>
        /// The number of summary lines ShipGame.ShowSummary fills, 0 to 9.
        /// </summary>
        private const int informationLineCount = 10;

        /// <summary>
        /// Space between the edge of the title-safe area and the HUD text.
        /// </summary>
        private const int margin = 20;

        private SpriteFont font;
        private SpriteFont informationFont;
        private Texture2D solid;
        private Texture2D crossHairsTexture;

        // The options picker starts on crosshair 1; 0 is its "N/A", no crosshair.
        private int currentCrossHairs = 1;

        private string score = string.Empty;
        private string hiScore = string.Empty;
        private string fps = string.Empty;
        private string level = string.Empty;
        private string lives = string.Empty;

        private string information = string.Empty;
        private GameTimer informationTimer = new GameTimer();
        private string[] informationLines = new string[informationLineCount];

        #endregion

        #region Properties

        /// <summary>
        /// Reference cast of base.Game to ShipGame.
        /// </summary>
        private ShipGame ShipGame
        {
            get { return (ShipGame)Game; }
        }

        /// <summary>
        /// The player's score, as ShipGame formats it.
        /// </summary>
        public string Score
        {
            get { return score; }
            set { score = value; }
        }

        /// <summary>
        /// The high score, as ShipGame formats it.
        /// </summary>
        public string HiScore
        {
            get { return hiScore; }
            set { hiScore = value; }
        }

        /// <summary>
        /// The frame rate line; shown only while ShipGame.Debugging.
        /// </summary>
        public string FPS
        {
            get { return fps; }
            set { fps = value; }
        }

        /// <summary>
        /// The number of the level being played.
        /// </summary>
        public string Level
        {
            get { return level; }
            set { level = value; }
        }

        /// <summary>
        /// The lives left, such as "x3".
        /// </summary>
        public string Lives
        {
            get { return lives; }
            set { lives = value; }
        }

        /// <summary>
        /// The crosshair picked in the options; 0 shows none. LoadCrossHairs loads its texture.
        /// </summary>
        public int CurrentCrossHairs
        {
            get { return currentCrossHairs; }
            set { currentCrossHairs = value; }
        }

        #endregion

        #region Loading

        /// <summary>
        /// Loads the fonts, the solid texture and the current crosshair.
        /// </summary>
        protected override void LoadContent()
        {
            font = Game.Content.Load<SpriteFont>("Fonts//BlueGlow");
            informationFont = Game.Content.Load<SpriteFont>("Fonts//PinkGlow");
            solid = Game.Content.Load<Texture2D>("solid");
            LoadCrossHairs();

            base.LoadContent();
        }

        /// <summary>
        /// Loads the texture of the current crosshair, "CrossHair0" followed by its number.
        /// </summary>
        public void LoadCrossHairs()
        {
            // The main menu calls this from its own Initialize, before this component has loaded
            // its content; Game.Content is ready by then.
            if (currentCrossHairs > 0)
            {
                crossHairsTexture = Game.Content.Load<Texture2D>("CrossHair0" + currentCrossHairs);
            }
            else
            {
                crossHairsTexture = null;
            }
        }

        #endregion

        #region Information

        /// <summary>
        /// Shows a message in the middle of the screen for the given time; it replaces the
        /// message shown before.
        /// </summary>
        /// <param name="text">The message.</param>
        /// <param name="milliseconds">How long it stays, in milliseconds.</param>
        public void SetInformation(string text, int milliseconds)
        {
            information = text;
            informationTimer.Start(milliseconds);
        }

        /// <summary>
        /// Sets one line of the level summary; an empty string clears it.
        /// </summary>
        /// <param name="text">The text of the line.</param>
        /// <param name="line">The line, 0 to 9, counted from the top.</param>
        public void SetInformationLine(string text, int line)
        {
            informationLines[line] = text;
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Counts down the time left for the message.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Update(GameTime gameTime)
        {
            informationTimer.Update(gameTime);

            base.Update(gameTime);
        }

        /// <summary>
        /// Draws the HUD while a game is played; on the main menu only the debug line.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public override void Draw(GameTime gameTime)
        {
            Rectangle safe = ShipGame.TitleSafeArea;
            float lineHeight = font.MeasureString("0").Y;

            ShipGame.SpriteBatch.Begin();

            if (ShipGame.GameState != GameState.MainMenu)
            {
                DrawCrossHairs();

                // score at the top left, level at the top centre, high score at the top right
                ShipGame.SpriteBatch.DrawString(font, "SCORE", new Vector2(safe.X + margin, safe.Y + margin), Color.White);
                ShipGame.SpriteBatch.DrawString(font, score, new Vector2(safe.X + margin, safe.Y + margin + lineHeight), Color.White);

                float x = safe.X + (safe.Width - font.MeasureString("LEVEL").X) / 2;
                ShipGame.SpriteBatch.DrawString(font, "LEVEL", new Vector2(x, safe.Y + margin), Color.White);
                x = safe.X + (safe.Width - font.MeasureString(level).X) / 2;
                ShipGame.SpriteBatch.DrawString(font, level, new Vector2(x, safe.Y + margin + lineHeight), Color.White);

                x = safe.X + safe.Width - margin - font.MeasureString("HI SCORE").X;
                ShipGame.SpriteBatch.DrawString(font, "HI SCORE", new Vector2(x, safe.Y + margin), Color.White);
                x = safe.X + safe.Width - margin - font.MeasureString(hiScore).X;
                ShipGame.SpriteBatch.DrawString(font, hiScore, new Vector2(x, safe.Y + margin + lineHeight), Color.White);

                // lives at the bottom left
                float y = safe.Y + safe.Height - margin - lineHeight * 2;
                ShipGame.SpriteBatch.DrawString(font, "LIVES", new Vector2(safe.X + margin, y), Color.White);
                ShipGame.SpriteBatch.DrawString(font, lives, new Vector2(safe.X + margin, y + lineHeight), Color.White);

                DrawInformationLines(safe, lineHeight);

                // the message, centred on the screen
                if (informationTimer.Running && information.Length > 0)
                {
                    Vector2 size = informationFont.MeasureString(information);
                    Vector2 position = new Vector2(safe.X + (safe.Width - size.X) / 2, safe.Y + (safe.Height - size.Y) / 2);
                    ShipGame.SpriteBatch.DrawString(informationFont, information, position, Color.White);
                }
            }

            // debug line at the bottom right
            if (ShipGame.Debugging)
            {
                Vector2 size = font.MeasureString(fps);
                Vector2 position = new Vector2(safe.X + safe.Width - margin - size.X, safe.Y + safe.Height - margin - size.Y);
                ShipGame.SpriteBatch.DrawString(font, fps, position, Color.White);
            }

            ShipGame.SpriteBatch.End();

            base.Draw(gameTime);
        }

        /// <summary>
        /// Draws the crosshair where the player aims: Player.CrossHairsPosition projected through
        /// the game's view and projection.
        /// </summary>
        private void DrawCrossHairs()
        {
            if (crossHairsTexture == null || ShipGame.GameState != GameState.Playing || ShipGame.Player.Dead)
            {
                return;
            }

            Vector3 viewPosition = Vector3.Transform(ShipGame.Player.CrossHairsPosition, ShipGame.ViewMatrix);
            // The game's projection is a perspective one, whose w is the distance in front of
            // the camera, -Z in view space. Nothing is drawn for a point behind the camera.
            float w = -viewPosition.Z;
            if (w <= 0)
            {
                return;
            }

            Vector3 clip = Vector3.Transform(viewPosition, ShipGame.ProjectionMatrix) / w;
            Viewport viewport = GraphicsDevice.Viewport;
            // Clip space runs -1 to 1 with Y up; the screen runs 0 to width and height with Y down.
            float x = (clip.X + 1) * 0.5f * viewport.Width;
            float y = (1 - clip.Y) * 0.5f * viewport.Height;

            Rectangle dest = new Rectangle((int)(x - crossHairsTexture.Width / 2), (int)(y - crossHairsTexture.Height / 2),
                crossHairsTexture.Width, crossHairsTexture.Height);
            ShipGame.SpriteBatch.Draw(crossHairsTexture, dest, Color.White);
        }

        /// <summary>
        /// Draws the level summary lines one under another on a dark panel.
        /// </summary>
        /// <param name="safe">The title-safe area.</param>
        /// <param name="lineHeight">The height of one line.</param>
        private void DrawInformationLines(Rectangle safe, float lineHeight)
        {
            // The panel spans the widest line and reaches down to the last line set; empty lines
            // above it keep their place, as the gap before the summary's prompt.
            int lastLine = -1;
            float width = 0;
            for (int i = 0; i < informationLineCount; i++)
            {
                if (!string.IsNullOrEmpty(informationLines[i]))
                {
                    lastLine = i;
                    width = System.Math.Max(width, font.MeasureString(informationLines[i]).X);
                }
            }

            if (lastLine < 0)
            {
                return;
            }

            float left = safe.X + (safe.Width - width) / 2;
            float top = safe.Y + safe.Height / 4;

            Rectangle panel = new Rectangle((int)left - margin, (int)top - margin,
                (int)width + margin * 2, (int)(lineHeight * (lastLine + 1)) + margin * 2);
            ShipGame.SpriteBatch.Draw(solid, panel, new Color((byte)0, (byte)0, (byte)0, (byte)160));

            for (int i = 0; i <= lastLine; i++)
            {
                if (!string.IsNullOrEmpty(informationLines[i]))
                {
                    ShipGame.SpriteBatch.DrawString(font, informationLines[i], new Vector2(left, top + lineHeight * i), Color.White);
                }
            }
        }

        /// <summary>
        /// Draws the high-score table, rank, name and score of each entry that holds a name,
        /// then the prompt under it, all faded by the opacity.
        /// </summary>
        /// <param name="position">The top left of the table.</param>
        /// <param name="prompt">The prompt drawn under the table.</param>
        /// <param name="opacity">The opacity, 0 to 1.</param>
        public void DrawScores(Vector2 position, string prompt, float opacity)
        {
            Color color = new Color(new Vector4(1.0f, 1.0f, 1.0f, opacity));
            Score[] scores = ShipGame.ScoreData.scores;

            // Twenty entries in two columns of ten, at three quarters of the font's size so that
            // the table and the prompt fit between the logo and the bottom of the screen.
            const float rowScale = 0.75f;
            const int rowsPerColumn = 10;
            float rowHeight = font.MeasureString("0").Y * rowScale;

            ShipGame.SpriteBatch.Begin();

            float x = position.X + (1280 - informationFont.MeasureString("HIGH SCORES").X) / 2;
            ShipGame.SpriteBatch.DrawString(informationFont, "HIGH SCORES", new Vector2(x, position.Y), color);
            float top = position.Y + informationFont.MeasureString("HIGH SCORES").Y;

            int rank = 0;
            for (int i = 0; i < scores.Length; i++)
            {
                if (string.IsNullOrEmpty(scores[i].name))
                {
                    continue;
                }

                int column = rank / rowsPerColumn;
                int row = rank % rowsPerColumn;
                rank++;

                float left = position.X + 140 + column * 540;
                float y = top + row * rowHeight;
                ShipGame.SpriteBatch.DrawString(font, rank + ".", new Vector2(left, y), color, 0, Vector2.Zero, rowScale, SpriteEffects.None, 0);
                ShipGame.SpriteBatch.DrawString(font, scores[i].name, new Vector2(left + 60, y), color, 0, Vector2.Zero, rowScale, SpriteEffects.None, 0);
                ShipGame.SpriteBatch.DrawString(font, scores[i].score.ToString(), new Vector2(left + 340, y), color, 0, Vector2.Zero, rowScale, SpriteEffects.None, 0);
            }

            // the prompt one row under the ten rows, however many entries there are
            float promptY = top + rowsPerColumn * rowHeight + rowHeight;
            x = position.X + (1280 - font.MeasureString(prompt).X) / 2;
            ShipGame.SpriteBatch.DrawString(font, prompt, new Vector2(x, promptY), color);

            ShipGame.SpriteBatch.End();
        }

        #endregion
    }
}
