/*
 * Runs the title screen: a scrolling parallax backdrop with a pulsing logo, a horizontal main
 * menu, a pop-up options window, and overlays for scores, help and credits. Start shows the menu,
 * plays the title music and begins a fade from black. When Update sees that fade finish, it
 * activates the menu. Choosing START, or pressing the pad's Start button, hides both menus and
 * fades to black while the music volume follows the fade; when that fade ends, the music restarts,
 * the intro slideshow plays, and its completion calls ShipGame.StartGame. Draw and Update share
 * the fade flags, overlay flags and scroll offsets, and the options handlers write each choice
 * straight into ShipGame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using System.Threading;

using RENNOTIA.Menu;

namespace RENNOTIA
{
    /// <summary>
    /// This is a game component that implements IDrawable.
    /// </summary>
    class MainMenu : Microsoft.Xna.Framework.DrawableGameComponent
    {
        /// <summary>
        /// Casts the host Game on every access, so the component only works inside a ShipGame; any
        /// other Game type throws InvalidCastException here.
        /// </summary>
        public ShipGame ShipGame { get { return (ShipGame)Game; } }


        // main menu music stuff
        SoundEffect bgMusic;
        SoundEffectInstance bgMusicInstance;
        SoundEffect chaosShiftVoice;
        SoundEffectInstance chaosShiftVoiceInstance;

        Texture2D logo;
        Texture2D space;
        Texture2D ship;
        Texture2D smAsteroid;
        Texture2D lgAsteroid;

        Texture2D[] crossHairs;

        /// <summary>
        /// Grows by elapsed milliseconds divided by 20, so 50 units per second, and drives the logo
        /// pulse in Update.
        /// </summary>
        float opacityTimer = 0.0f;
        float logoOpacity = 1.0f;
        /// <summary>
        /// fadeIn and fadeOut tell Update and Draw which way the shared fade is running; Update
        /// clears each one when the fade stops.
        /// </summary>
        bool fadeIn = false;
        bool fadeOut = false;

        /// <summary>
        /// Set only by the menu handlers while the main menu is hidden; Update clears each one on a
        /// fresh B press.
        /// </summary>
        bool showingScores = false;
        bool showingCredits = false;
        bool showingHelp = false;

        CreditsScreen creditsScreen;

        /// <summary>
        /// One animation serves both fades; Start and StartGameClicked each restart it with their
        /// own endpoints.
        /// </summary>
        InterpolationAnimation fade = new InterpolationAnimation();

        Texture2D solid;

        RENNOTIA.SlideShow.Slideshow intro;

        Menu.Menu menu;
        Menu.Menu optionsMenu;

        /// <summary>
        /// Kept from the previous Update so button handling fires only on a released-to-pressed
        /// change, not on every frame a button is held.
        /// </summary>
        GamePadState previousPadState;

        // Background offsets used for scrolling
        float spaceBGOffset;
        float shipOffset;
        float smAsteroidOffset;
        float lgAsteroidOffset;

        SpriteFont blueGlowFont;

        public MainMenu(Game game)
            : base(game)
        {
           
        }

        public override void Initialize()
        {
			// Created here and not in LoadContent because LoadContent calls
			// creditsScreen.LoadContent and intro.LoadContent, and those objects must exist by
			// then.
			creditsScreen = new CreditsScreen(Game);

            string[] slideText = new string[4];
            slideText[0] = "It is the year 2552 and the planet Earth has been destroyed by a \r\nhomicidal race of aliens hell-bent on conquering the universe...\r\nThere is one survivor.";
            slideText[1] = "After years of being prodded and studied, a rare opportunity to \r\nescape his cell is seized. Necks are snapped, blood is sprayed, and \r\nwhat was once a revenge of fantasy starts to become a reality.";
            slideText[2] = "Killing his way through the halls of the alien vessel, he discovers a \r\nsmall one-man ship armed with the aliens' experimental new technology.";
            slideText[3] = "Armed with the mysterious \"Chaos Shift\" weapon, he sets out to enact \r\nthe only thought left in his head...KILL THEM ALL!!!";    

            // The four slides play in the order added; each pairs a content path with one of the
            // texts above.
            intro = new RENNOTIA.SlideShow.Slideshow(ShipGame);
            intro.Slides.Add(new RENNOTIA.SlideShow.Slide(ShipGame, "Intro//Slide1", slideText[0]));
            intro.Slides.Add(new RENNOTIA.SlideShow.Slide(ShipGame, "Intro//Slide2", slideText[1]));
            intro.Slides.Add(new RENNOTIA.SlideShow.Slide(ShipGame, "Intro//Slide3", slideText[2]));
            intro.Slides.Add(new RENNOTIA.SlideShow.Slide(ShipGame, "Intro//Slide4", slideText[3]));

            intro.Initialize();

            menu = new Menu.Menu(Game);
            // The x of 128 leaves room for seven items; Start and Update move it to 200 once
            // PURCHASE is removed.
            menu.DestRectangle = new Rectangle(128, 550, 0, 0);

            menu.Items.Add(new Menu.MenuItem("START", null, new MenuItem.OnClickEventHandler(StartGameClicked)));
            menu.Items.Add(new Menu.MenuItem("OPTIONS", null, new MenuItem.OnClickEventHandler(OptionsClicked)));
            menu.Items.Add(new Menu.MenuItem("SCORES", null, new MenuItem.OnClickEventHandler(ShowScoresClicked)));
            menu.Items.Add(new Menu.MenuItem("HELP", null, new MenuItem.OnClickEventHandler(HelpClicked)));

            menu.Items.Add(new Menu.MenuItem("CREDITS", null, new MenuItem.OnClickEventHandler(CreditsClicked)));
            menu.Items.Add(new Menu.MenuItem("QUIT", null, new MenuItem.OnClickEventHandler(QuitClicked)));
            // PURCHASE must stay the seventh item: Start and Update remove index 6 when the count
            // is 7 and the game is not in trial mode.
            menu.Items.Add(new Menu.MenuItem("PURCHASE", null, new MenuItem.OnClickEventHandler(BuyClicked)));
            menu.HorizontalLayout = true;

            solid = ShipGame.Content.Load<Texture2D>("solid");

            optionsMenu = new Menu.Menu(Game);
            optionsMenu.FontSize = .7f;
            // Registering the menu as a game component lets the game update and draw it; the
            // options menu is registered the same way further down.
            Game.Components.Add(menu);

            MenuItemValuePicker diffPicker = new MenuItemValuePicker("DIFFICULTY", null, new MenuItem.OnClickEventHandler(DifficultyChanged));
            diffPicker.Options.Add(new MenuItemValue("Easy", "easy"));
            diffPicker.Options.Add(new MenuItemValue("Normal", "normal"));
            diffPicker.Options.Add(new MenuItemValue("Hard", "hard"));
            diffPicker.Options.Add(new MenuItemValue("Chaos", "chaos"));
            // Index 1 is "normal"; setting it calls the handler at once, so the game starts on
            // normal hit points.
            diffPicker.SelectedIndex = 1;
            optionsMenu.Items.Add(diffPicker);

            MenuItemValuePicker livesPicker = new MenuItemValuePicker("LIVES", null, new MenuItem.OnClickEventHandler(LivesChanged));
            livesPicker.Options.Add(new MenuItemValue("1", 1));
            livesPicker.Options.Add(new MenuItemValue("3", 3));
            livesPicker.Options.Add(new MenuItemValue("5", 5));
            livesPicker.Options.Add(new MenuItemValue("7", 7));
            // Index 1 selects 3 lives; as with difficulty, setting it calls the handler, which
            // writes StartLives.
            livesPicker.SelectedIndex = 1;
            optionsMenu.Items.Add(livesPicker);

            MenuItemValuePicker vibes = new MenuItemValuePicker("ENABLE VIBRATION:", null, new MenuItem.OnClickEventHandler(VibrationChanged));
            vibes.Options.Add(new MenuItemValue("Yes", true));
            vibes.Options.Add(new MenuItemValue("N0", false));
            // For each yes/no picker, SelectedIndex sets the default: vibration and autofire start
            // on Yes (index 0), and the Y-axis inversion starts on its index 0, not inverted.
            vibes.SelectedIndex = 0;
            optionsMenu.Items.Add(vibes);


            MenuItemValuePicker axis = new MenuItemValuePicker("INVERT Y-AXIS:", null, new MenuItem.OnClickEventHandler(AxisChanged));
            axis.Options.Add(new MenuItemValue("N0", false));
            axis.Options.Add(new MenuItemValue("Yes", true));
            axis.SelectedIndex = 0;
            optionsMenu.Items.Add(axis);

            MenuItemValuePicker autofire = new MenuItemValuePicker("ENABLE AUTOFIRE:", null, new MenuItem.OnClickEventHandler(AutoFireChanged));
            autofire.Options.Add(new MenuItemValue("Yes", true));
            autofire.Options.Add(new MenuItemValue("N0", false));
            autofire.SelectedIndex = 0;
            optionsMenu.Items.Add(autofire);

            // CrossHairs-------------------------------------
            crossHairs = new Texture2D[4];
            // Loads only indices 1 to 3, as "CrossHair01" through "CrossHair03"; slot 0 of the
            // array is never assigned.
            for (int i = 0; i < 4; i++)
            {
                if (i > 0)
                {
                    crossHairs[i] = ShipGame.Content.Load<Texture2D>("CrossHair0" + i);
                }
            }

            MenuItemIconPicker crossHairPicker = new MenuItemIconPicker("CROSSHAIR", null, new MenuItem.OnClickEventHandler(CrossHairsChanged), crossHairs);
            // Index 1 is the first loaded crosshair image.
            crossHairPicker.SelectedIndex = 1;
            optionsMenu.Items.Add(crossHairPicker);



            optionsMenu.Items.Add(new Menu.MenuItem("CLOSE", null, new MenuItem.OnClickEventHandler(CloseOptionsClicked)));
            optionsMenu.Window = true;

            chaosShiftVoice = Game.Content.Load<SoundEffect>("SFX//ChaosShiftVoice");
            chaosShiftVoiceInstance = chaosShiftVoice.CreateInstance();

            Game.Components.Add(optionsMenu);
            // Both menus start hidden and inactive; Start later shows the main menu but leaves it
            // inactive until the fade-in completes.
            optionsMenu.Visible = false;

            menu.Active = false;
            menu.Visible = false;

            // DrawableGameComponent.Initialize calls LoadContent, so this call must stay last,
            // after every object that LoadContent touches has been built.
            base.Initialize();
        }


        // MENU STUFF
        protected void CrossHairsChanged(object sender, MenuItemEventArgs e)
        {
            // Stores the picked value as an int, then asks the HUD to reload so the new crosshair
            // takes effect.
            ShipGame.HUD.CurrentCrossHairs = (int)e.Value;
            ShipGame.HUD.LoadCrossHairs();
        }

        protected void VibrationChanged(object sender, MenuItemEventArgs e)
        {
            ShipGame.VibrationEnabled = (bool)e.Value;
        }

        protected void AxisChanged(object sender, MenuItemEventArgs e)
        {
            ShipGame.FlipAxis = (bool)e.Value;
        }

        protected void AutoFireChanged(object sender, MenuItemEventArgs e)
        {
            ShipGame.AutoFireEnabled = (bool)e.Value;
        }

        protected void LivesChanged(object sender, MenuItemEventArgs e)
        {
            ShipGame.StartLives = (int)e.Value;
        }
        
        protected void DifficultyChanged(object sender, MenuItemEventArgs e)
        {
            // Maps the picked string to the player's maximum hit points: easy 150, normal 75, hard
            // 35, and any other value, such as "chaos", gives 5.
            if (((string)e.Value) == "easy")
            {
                ShipGame.PlayerMaxHP = 150;
            }
            else if (((string)e.Value) == "normal")
            {
                ShipGame.PlayerMaxHP = 75;
            }
            else if (((string)e.Value) == "hard")
            {
                ShipGame.PlayerMaxHP = 35;
            }
            else
            {
                ShipGame.PlayerMaxHP = 5;
            }
        }

        /// <summary>
        /// Also called from Update when the pad's Start button is pressed, with null event args,
        /// which is fine because e is never read.
        /// </summary>
        protected void StartGameClicked(object sender, MenuItemEventArgs e)
        {
            chaosShiftVoiceInstance.Play(); 
            menu.Visible = false;
            menu.Active = false;
            optionsMenu.Visible = false;
            optionsMenu.Active = false;

            // Fades the colorize amount from 0 toward 1 over the set duration; Update reads each
            // step and stops the music and starts the intro when the fade ends.
            fade.Play(new Vector3(0), new Vector3(1), .25f);
            fadeOut = true;

            ShipGame.ColorizeComponent.Color = Color.Black;
            // Starting at 0 keeps the scene uncovered on the first frame, before Update applies
            // the first fade value.
            ShipGame.ColorizeComponent.ColorizeAmount = 0.0f;
        }

        /// <summary>
        /// The main menu stays visible but inactive behind the options window, so only the window
        /// takes input.
        /// </summary>
        protected void OptionsClicked(object sender, MenuItemEventArgs e)
        {
            menu.Active = false;
            optionsMenu.Active = true;
            optionsMenu.Visible = true;
        }

        /// <summary>
        /// The credits, help and scores handlers all hide the main menu and raise one overlay flag;
        /// Update lowers that flag and brings the menu back on a B press.
        /// </summary>
        protected void CreditsClicked(object sender, MenuItemEventArgs e)
        {
            menu.Active = false;
            menu.Visible = false;
            showingCredits = true;
        }

        protected void HelpClicked(object sender, MenuItemEventArgs e)
        {
            menu.Active = false;
            menu.Visible = false;
            showingHelp = true;
        }

        protected void ShowScoresClicked(object sender, MenuItemEventArgs e)
        {
            menu.Active = false;
            menu.Visible = false;
            showingScores = true;
        }

        /// <summary>
        /// Visibility is left alone here because OptionsClicked never hid the main menu.
        /// </summary>
        protected void CloseOptionsClicked(object sender, MenuItemEventArgs e)
        {
            optionsMenu.Active = false;
            optionsMenu.Visible = false;
            menu.Active = true;
        }

        protected void QuitClicked(object sender, MenuItemEventArgs e)
        {
            // Quit the game
            Game.Exit();
        }

        /// <summary>
        /// Opens the marketplace for the active pad only when a gamer is signed in there with
        /// purchase rights; otherwise it shows an error box.
        /// </summary>
        protected void BuyClicked(object sender, MenuItemEventArgs e)
        {
            // SignedInGamers returns null when no gamer is signed in on that controller, which the
            // check below handles.
            SignedInGamer gamer = (SignedInGamer)Gamer.SignedInGamers[ShipGame.ActiveControllerIndex];
            if (gamer != null && gamer.Privileges.AllowPurchaseContent)
            {
                Guide.ShowMarketplace(ShipGame.ActiveControllerIndex);
            }
            else
            {
                // Any exception from showing the message box is discarded, so the menu simply
                // carries on.
                try
                {
                    Guide.BeginShowMessageBox("Error",
                                              "You must be logged into Live to purchase this game",
                                              new string[1] { "Ok" },
                                              0,
                                              MessageBoxIcon.Error,
                                              null,
                                              null);
                }
                catch (Exception)
                {

                }
            }
        }


        protected override void LoadContent()
        {
            // Called from base.Initialize, so the sub-screens created in Initialize already exist
            // when their content loads here.
            base.LoadContent();


            creditsScreen.LoadContent();

            intro.LoadContent();

            blueGlowFont = ShipGame.Content.Load<SpriteFont>("Fonts//BlueGlow");
            // Negative spacing draws the glow font's characters closer together.
            blueGlowFont.Spacing = -10.0f;

            space = Game.Content.Load<Texture2D>("MainMenu//spaceBG");
            ship = Game.Content.Load<Texture2D>("MainMenu//ship");
            smAsteroid = Game.Content.Load<Texture2D>("MainMenu//smAsteroid");
            lgAsteroid = Game.Content.Load<Texture2D>("MainMenu//lgAsteroid");
            logo = Game.Content.Load<Texture2D>("MainMenu//csLogo");

            // Load the background music
            bgMusic = Game.Content.Load<SoundEffect>("title");
            // A looped instance at 0.75 volume; 0.75 is also the ceiling the fade-out volume
            // formula starts from.
            bgMusicInstance = bgMusic.CreateInstance();
            bgMusicInstance.Volume = .75f;
            bgMusicInstance.IsLooped = true;
        }

        /// <summary>
        /// Puts the title screen in its opening state each time it is entered; repeat calls are
        /// fine because each step sets a value rather than adding to one.
        /// </summary>
        public void Start()
        {
            // Drops PURCHASE only for a full version, and the count check stops a second removal.
            if (!Guide.IsTrialMode && menu.Items.Count == 7)
            {
                menu.DestRectangle = new Rectangle(200, 550, 0, 0);
                menu.Items.RemoveAt(6);
            }

            Enabled = true;

            bgMusicInstance.Volume = .75f;
            // The instance plays only if music is enabled, but it exists either way, so the
            // fade-out can still set its volume.
            if (ShipGame.MusicEnabled)
            {
                bgMusicInstance.Play();
            }
            menu.Visible = true;
            menu.Active = false;
            optionsMenu.Visible = false;
            optionsMenu.Active = false;

            // Covers the screen in black (amount 1) and fades to 0; the menu becomes active only
            // when Update sees this fade stop.
            fadeIn = true;
            ShipGame.ColorizeComponent.Color = Color.Black;
            ShipGame.ColorizeComponent.ColorizeAmount = 1.0f;
            fade.Play(new Vector3(1), new Vector3(), .25f);
            fadeOut = false;

            // Centres the ship by integer division, for example width 400 gives 440, although Draw
            // sets it to 10 whenever no fade-out is running.
            shipOffset = (1280 - ship.Width) / 2;
            spaceBGOffset = 0.0f;
            // Both asteroids enter from x = 1100, near the right edge of the 1280-wide view.
            smAsteroidOffset = 1100.0f;
            lgAsteroidOffset = 1100.0f;

            intro.Reset();
        }

        public void End()
        {
            bgMusicInstance.Stop();
            menu.Active = false;
        }


        /// <summary>
        /// Draws the intro alone while it plays; otherwise draws the backdrop, logo and text, then
        /// the fade overlay, then any open overlay screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Draws nothing once the game has left the main-menu state, even if the component is
            // still enabled.
            if (!Enabled || ShipGame.GameState != RENNOTIA.GameState.MainMenu)
            {
                return;
            }

            if (intro.Playing)
            {
                intro.Draw(gameTime);
                return;
            }

            // In Immediate mode the sprites appear in call order, so the stack from back to front
            // is space, large asteroid, ship, small asteroid, logo.
            ShipGame.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);

            // Wrap addressing lets the source rectangle run past the texture's width so the
            // backdrop tiles endlessly; Immediate mode keeps it, where a deferred flush resets it,
            // and SaveState restores sampler state at End.
            GraphicsDevice.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
            GraphicsDevice.SamplerStates[0].AddressV = TextureAddressMode.Wrap;

            // Moves 5.5 pixels per frame; the source x keeps growing past the texture width and
            // relies on wrap addressing, so after 300 frames it samples from x 1650.
            spaceBGOffset += 5.5f;
            Rectangle source = new Rectangle((int)spaceBGOffset, 0, 1280, 320);
            Rectangle dest = new Rectangle(0, 200, 1280, 320);

            ShipGame.SpriteBatch.Draw(space, dest, source, Color.White, 0.0f, new Vector2(), SpriteEffects.None, 1.0f);

            // The asteroid moves 5 pixels left per frame and jumps back to x 1280 once fully off
            // the left edge, for example below -200 for a width of 200.
            lgAsteroidOffset -= 5.0f;
            if (lgAsteroidOffset < -lgAsteroid.Width)
            {
                lgAsteroidOffset = 1280.0f;
            }
            source = new Rectangle(0, 0, lgAsteroid.Width, lgAsteroid.Height);
            dest = new Rectangle((int)lgAsteroidOffset, 200, lgAsteroid.Width, lgAsteroid.Height);

            ShipGame.SpriteBatch.Draw(lgAsteroid, dest, source, Color.White, 0.0f, new Vector2(), SpriteEffects.None, .75f);

            // The ship is pinned at x 10 on the menu and slides right 15 pixels per frame during
            // the fade-out.
            if (fadeOut)
            {
                shipOffset += 15.0f;
            }
            else
            {
                shipOffset = 10;
            }

            if (shipOffset < -ship.Width)
            {
                shipOffset = 1280.0f;
            }
            source = new Rectangle(0, 0, ship.Width, ship.Height);
            dest = new Rectangle((int)shipOffset, 200, ship.Width, ship.Height);

            ShipGame.SpriteBatch.Draw(ship, dest, source, Color.White, 0.0f, new Vector2(), SpriteEffects.None, .5f);

            // The small asteroid moves 10 pixels per frame, twice the large one's rate, giving the
            // parallax depth.
            smAsteroidOffset -= 10.0f;
            if (smAsteroidOffset < -smAsteroid.Width)
            {
                smAsteroidOffset = 1280.0f;
            }
            source = new Rectangle(0, 0, smAsteroid.Width, smAsteroid.Height);
            dest = new Rectangle((int)smAsteroidOffset, 400, smAsteroid.Width, smAsteroid.Height);

            ShipGame.SpriteBatch.Draw(smAsteroid, dest, source, Color.White, 0.0f, new Vector2(), SpriteEffects.None, .25f);

            source = new Rectangle(0, 0, logo.Width, logo.Height);
            // Centres the logo horizontally, for example width 600 gives x 340, 50 pixels from the
            // top.
            dest = new Rectangle(((1280 - logo.Width) / 2), 50, logo.Width, logo.Height);
            // Only alpha varies, taken from the pulse computed in Update.
            Color lc = new Color(new Vector4(1.0f, 1.0f, 1.0f, logoOpacity));
            ShipGame.SpriteBatch.Draw(logo, dest, source, lc, 0.0f, new Vector2(), SpriteEffects.None, .05f);

            // The footer text is hidden while scores are shown so it does not clash with the score
            // table.
            if (!showingScores)
            {
                ShipGame.SpriteBatch.DrawString(blueGlowFont, "Copyright Renvotix Games 2010", new Vector2(400, 590), Color.White);
                ShipGame.SpriteBatch.DrawString(blueGlowFont, "www.renvotixgames.example", new Vector2(450, 620), Color.White);
            }

            ShipGame.SpriteBatch.End();

            // Drawn after End so the colour wash covers the whole scene drawn above.
            if (fadeIn || fadeOut)
            {
                ShipGame.ColorizeComponent.Enabled = true;
                ShipGame.ColorizeComponent.Draw(Game.GraphicsDevice, gameTime);
            }
            if (showingScores)
            {
                ShipGame.SpriteBatch.Begin();

                // Dims the full 1280x720 screen with black at alpha 160 of 255, about 63 percent,
                // behind the score table.
                ShipGame.SpriteBatch.Draw(solid, new Rectangle(0, 0, 1280, 720), null, new Color((byte)0, (byte)0, (byte)0, (byte)160), 0, Vector2.Zero, SpriteEffects.None, 1.0f);

                ShipGame.SpriteBatch.End();

                // The score table reuses logoOpacity, so it pulses in step with the logo.
                ShipGame.HUD.DrawScores(new Vector2(0, 200), "PRESS \"B\" TO CLOSE", logoOpacity);
            }

            if (showingHelp)
            {
                ShipGame.HelpScreen.Draw(gameTime);
            }

            if (showingCredits)
            {
				creditsScreen.Draw(gameTime);
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // Repeats the trial check from Start, so leaving trial mode while on this screen also
            // removes PURCHASE.
            if (!Guide.IsTrialMode && menu.Items.Count == 7)
            {
                menu.DestRectangle = new Rectangle(200, 550, 0, 0);
                menu.Items.RemoveAt(6);
            }

            GamePadState padState = GamePad.GetState(ShipGame.ActiveControllerIndex);

            opacityTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds / 20.0f;
            // Maps the RedFlash curve onto opacity: a curve value of 0 gives 0.5 and a value of 1
            // gives 1.0.
            logoOpacity = 0.5f + 0.5f * ShipGame.Effects.RedFlash.Evaluate(opacityTimer);

            // The pad's Start button counts only while the menu is active, which excludes the
            // fade-in, the overlays and the options window.
            if (menu.Active)
            {
                if (previousPadState.Buttons.Start == ButtonState.Released)
                {
                    if (padState.Buttons.Start == ButtonState.Pressed)
                    {
                        StartGameClicked(this, null);
                    }
                }
            }


            // Each Update takes one step of the fade and applies it as the colorize amount, for
            // either direction.
            if (fadeIn || fadeOut)
            {
                float fadeAmount = fade.GetNext().X;
                ShipGame.ColorizeComponent.ColorizeAmount = fadeAmount;
                if (fadeOut)
                {
                    ShipGame.ColorizeComponent.Color = Color.Black;
                }
                else
                {
                    ShipGame.ColorizeComponent.Color = Color.Black;
                }


                if (fadeOut)
                {

                    // Music volume falls linearly with the fade, from 0.75 at fadeAmount = 0 to 0 at
                    // fadeAmount = 1, clamped to that range.
                    bgMusicInstance.Volume = Math.Max(Math.Min(.75f, .75f * (1.0f - fadeAmount)), 0.0f);
                }

                // When the fade stops, a finished fade-out restarts the music and starts the
                // intro, and a finished fade-in hands input to the menu.
                if (!fade.Running)
                {
                    if (fadeOut)
                    {
                        bgMusicInstance.Stop();
                        Thread.Sleep(1000);
                        bgMusicInstance = bgMusic.CreateInstance();
                        bgMusicInstance.Volume = .75f;
                        bgMusicInstance.IsLooped = true;
                        if (ShipGame.MusicEnabled)
                        {
                            bgMusicInstance.Play();
                        }
                        intro.Start();
                        fadeOut = false;
                    }
                    else if (fadeIn)
                    {
                        fadeIn = false;
                        menu.Active = true;
                    }
                }
            }

            // The intro is updated here and drawn in Draw, which skips the menu scene while it
            // plays.
            if (intro.Playing)
            {
                intro.Update(gameTime);
                if (intro.Complete)
                {
                    // The show stops playing as it completes, so this runs once.
                    ShipGame.StartGame();
                }
            }


            // The else-if chain handles one overlay per frame, checking scores first, then help,
            // then credits; each closes on a fresh B press and restores the menu.
            if (showingScores)
            {
                // Close the scores view
                if (previousPadState.Buttons.B == ButtonState.Released)
                {
                    if (padState.Buttons.B == ButtonState.Pressed)
                    {
                        showingScores = false;
                        menu.Active = true;
                        menu.Visible = true;
                    }
                }
            }
            else if (showingHelp)
            {

                ShipGame.HelpScreen.Update(gameTime);

                if (previousPadState.Buttons.B == ButtonState.Released)
                {
                    if (padState.Buttons.B == ButtonState.Pressed)
                    {
                        showingHelp = false;
                        menu.Active = true;
                        menu.Visible = true;
                    }
                }

            }
			else if (showingCredits)
            {
                ShipGame.HelpScreen.Update(gameTime);

                // Close the credits view
                if (previousPadState.Buttons.B == ButtonState.Released)
                {
                    if (padState.Buttons.B == ButtonState.Pressed)
                    {
                        showingCredits = false;
                        menu.Active = true;
                        menu.Visible = true;
                    }
                }
            }

            // Must run last so every check above compares this frame with the previous one.
            previousPadState = padState;
        }
    }
}
