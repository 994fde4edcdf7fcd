/*
 * Plays an ending sequence. Update advances a step counter after each 2000 ms of game time and
 * reveals the next of four story lines on every second step. Draw scrolls a background and three
 * sprites across the screen and fades in the newest line. Draw reads the step, stepTimer and
 * currentLine values that Update writes, and LoadContent must run before Draw. Once step passes 7,
 * timing stops and a prompt appears. A fresh press of A then begins a save and returns to the main
 * menu. Start resets the sequence.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace RENNOTIA
{
    public class GameWonScreen
    {
        Texture2D space;
        Texture2D ship;
        Texture2D smAsteroid;
        Texture2D lgAsteroid;

        bool fadeIn;
        bool fadeOut;

        float spaceBGOffset;
        float shipOffset;
        float smAsteroidOffset;
        float lgAsteroidOffset;

        SpriteFont font;

        string[] story;
        int step;
        int currentLine;

        /// <summary>
        /// Milliseconds per step. Reaching step 8 takes eight such intervals, about 16 seconds,
        /// before the prompt shows.
        /// </summary>
        const float stepLength = 2000.0f;

        /// <summary>
        /// Casts the Game given to the constructor, so that object must be a ShipGame or this
        /// throws InvalidCastException.
        /// </summary>
        public ShipGame ShipGame { get { return (ShipGame)game; } }

        Game game;

		public Game Game {
			get { return game; }
		}

        public GameWonScreen(Game game)
        {
            this.game = game;
        }

        public void LoadContent() {
			space = Game.Content.Load<Texture2D>("MainMenu//spaceBG");
			ship = Game.Content.Load<Texture2D>("MainMenu//damagedship");
			smAsteroid = Game.Content.Load<Texture2D>("MainMenu//smAsteroid");
			lgAsteroid = Game.Content.Load<Texture2D>("MainMenu//lgAsteroid");

			font = Game.Content.Load<SpriteFont>("SpriteFont2");

			story = new string[4] { 
			"And so, with ship battered and wounds gaping, he finds\r\n" + 
			"himself with no one left to kill and no home to return to.",
		
			"As the chaos within his soul finally abates, he closes \r\n" +
			"his eyes for the final time and slips away, elated \r\n" +
			"by the revenge he has exacted.",
		
			"From now until eternity, he drifts silently in his alien \r\n" +
			"tomb - a violent final epitaph for the human race.",
		
			"THE END" };
		}

		GamePadState previousPadState;

		float stepTimer;

        /// <summary>
        /// Resets only the story sequence. The scroll offsets keep their values, so the sprites
        /// resume where they were.
        /// </summary>
        public void Start() {
			step = 0;
			stepTimer = 0;
			currentLine = 0;
		}



        public void Draw(GameTime gameTime) {
			ShipGame.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
			// Wrap addressing lets the negative, ever-decreasing source X of the background tile
			// instead of clamping; Immediate mode keeps it, where a deferred flush resets it.
			Game.GraphicsDevice.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
			Game.GraphicsDevice.SamplerStates[0].AddressV = TextureAddressMode.Wrap;

			{
				// Offsets change once per Draw call rather than by elapsed time, so the scroll
				// speed follows the frame rate.
				spaceBGOffset -= 0.5f;
				Rectangle source = new Rectangle((int)(spaceBGOffset), 0, 1280, 320);
				Rectangle target = new Rectangle(0, 200, 1280, 320);

				// Immediate mode draws in call order, so the background, large asteroid, ship,
				// small asteroid and text stack in that order whatever layer depth is passed.
				ShipGame.SpriteBatch.Draw(space, target, source,
				Color.White, 0.0f,
				Vector2.Zero, SpriteEffects.None, 1.0f);
			}

			{
				lgAsteroidOffset--;
				// Once the sprite has scrolled fully past the left edge, it re-enters from x =
				// 1280. The ship and the small asteroid wrap the same way.
				if (lgAsteroidOffset < -lgAsteroid.Width) {
					lgAsteroidOffset = 1280;
				}
				Rectangle source = new Rectangle(0, 0, lgAsteroid.Width, lgAsteroid.Height);
				Rectangle target = new Rectangle((int)(lgAsteroidOffset), 200, lgAsteroid.Width, lgAsteroid.Height);

				ShipGame.SpriteBatch.Draw(lgAsteroid, target, source,
				Color.White, 0.0f,
				Vector2.Zero, SpriteEffects.None, 0.75f);
			}

			{
				shipOffset-=1.5f;
				if (shipOffset < -ship.Width) {
					shipOffset = 1280;
				}
				Rectangle source = new Rectangle(0, 0, ship.Width, ship.Height);
				Rectangle target = new Rectangle((int)(shipOffset), 200, ship.Width, ship.Height);

				ShipGame.SpriteBatch.Draw(ship, target, source,
				Color.White, 0.0f,
				Vector2.Zero, SpriteEffects.None, 0.5f);
			}

			{
				smAsteroidOffset -= 2;
				if (smAsteroidOffset < -smAsteroid.Width) {
					smAsteroidOffset = 1280;
				}
				Rectangle source = new Rectangle(0, 0, smAsteroid.Width, smAsteroid.Height);
				Rectangle target = new Rectangle((int)(smAsteroidOffset), 400, smAsteroid.Width, smAsteroid.Height);

				ShipGame.SpriteBatch.Draw(smAsteroid, target, source,
					Color.White, 0.0f,
					Vector2.Zero, SpriteEffects.None, 0.25f);
			}

			Vector2 loc = new Vector2(200, 100);
			for (int i = 0; i <= currentLine; i++) {
				Color color = Color.White;
				if (i == currentLine) {
					// The newest line fades in during each even step below 7, with alpha = 255 *
					// stepTimer / 2000. For example, 1000 ms into the step gives 127. Odd steps
					// and step 8 show the line opaque.
					if (step % 2 == 0 && step < 7) {
						color.A = (byte)(255 * (stepTimer / stepLength));
					}
				}
				// The last entry, THE END, is shifted right to x = 550 instead of 200.
				if (i == 3) {
					loc.X = 550;
				}
				ShipGame.SpriteBatch.DrawString(font, story[i], loc,
			color, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);

				// The next line starts below this line's measured height plus a 50-pixel gap.
				loc.Y = loc.Y + (font.MeasureString(story[i]).Y) + 50;
			}

			loc.Y = 610;
			if (step > 7) {
				ShipGame.SpriteBatch.DrawString(font, "Press \"A\" to continue", loc,
				Color.White, 0.0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0.0f);
			}

			ShipGame.SpriteBatch.End();

			if (fadeIn || fadeOut) {
				ShipGame.ColorizeComponent.Enabled = true;
				ShipGame.ColorizeComponent.Draw(Game.GraphicsDevice, gameTime);
			}
		}

		public void Update(GameTime gameTime) {

			GamePadState state = GamePad.GetState(ShipGame.ActiveControllerIndex);
			// Timing stops once step passes 7, which leaves step fixed at 8 and the prompt shown.
			if (step <= 7) {
				stepTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
				if (stepTimer > stepLength) {
					step++;
					// Resetting to zero instead of subtracting drops any overshoot past 2000 ms.
					stepTimer = 0;
					if (step % 2 == 0) {
						// only advance lines every two steps
						if (currentLine < 3) {
							// currentLine is capped at 3, the last index of story, so Draw never
							// reads past the array.
							currentLine++;
						}
					}
				}
			}
			if (step > 7) {
				if (state.Buttons.A == ButtonState.Pressed) {
					// Because A must have been released on the previous Update, only a fresh press
					// triggers the exit, not a button held from earlier.
					if (previousPadState.Buttons.A == ButtonState.Released) {
						ShipGame.BeginSave();
						ShipGame.ReturnToMainMenu();
					}
				}
			}
			// The state is stored on every call, even before step 8, so the press check always
			// compares consecutive frames.
			previousPadState = state;
		}



	}
}
