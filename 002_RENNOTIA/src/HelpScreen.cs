/*
 * Runs a five-page help overlay that pages through text and spinning 3D pickup models with the
 * gamepad. LoadContent must run first, because it loads the fonts, textures and sound, builds and
 * spawns the nine pickups, and sets the first page label. Each frame Update spins every pickup,
 * whether or not its page is shown, and turns edge-triggered D-pad or stick input into page
 * changes or a close request. Draw renders the 2D page with the SpriteBatch, then draws the
 * current page's 3D pickups on top. The caller reads Visible to decide whether to keep calling
 * Update and Draw; neither method reads it.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace RENNOTIA
{
    public class HelpScreen
    {
        #region Fields
        private SoundEffect pageChanged;

        /// <summary>
        /// One-based page index kept within 1 to 5; Update wraps it at both ends, and Draw uses it
        /// to choose the text and which pickups to render.
        /// </summary>
        private int currentPage = 1;

        /// <summary>
        /// Pad state from the previous Update, so input counts only on the frame a button goes down
        /// or the stick crosses the dead zone, not on every frame it is held.
        /// </summary>
        private GamePadState previousPadState;
        private SpriteFont blueGlowFont;
        private SpriteFont pinkGlowFont;
        /// <summary>
        /// Cleared when B is pressed; this class never reads it, so the owner must check Visible to
        /// hide the screen.
        /// </summary>
        private bool visible;
        /// <summary>
        /// Cached "Page n/5" label, rebuilt only when the page changes, so Draw does not build a
        /// new string every frame.
        /// </summary>
        private string pageText;

        private string healthBlurb = "These pickups are the only way to replenish your " +
            "\r\nlife meter. In addition to being dropped by enemy ships,\r\nyou will also find these hiding inside of asteroids";
        private string lifeBlurb = "These pickups add one extra life to your total" +
            "\r\nlives. These are dropped by all types of enemy\r\nships.";        
        private string grenadeBlurb = "If you manage to launch one in just the" +
            "\r\nright spot, you can wipe out an entire squad " +
            "\r\nof enemies with a single grenade.";
        private string rocketBlurb = "Rockets are the 2nd most powerful weapon in the game." +
            "\r\nA direct hit from these will destroy most enemies, but " +
            "\r\nthey are best used against boss ships.";
        private string homingRocketBlurb = "Homing Rockets can get you out of a jam in a hurry, " +
            "\r\nthese rockets are not as powerful as the standard ones, but" +
            "\r\nthey have the advantage of seeking out the closest enemy";
        /// <summary>
        /// Nine lines, which fits beside the two-by-two grid of weapon pickups drawn on page 3.
        /// </summary>
        private string weaponUpgradeBlurb = "There are 4 types of upgrades each" +
                "\r\nwith their own unique strengths. If you" +
                "\r\npickup a weapon type that is different" +
                "\r\nthan the one currently in use, your" +
                "\r\nupgrade level will be reset to 1." +
                "\r\n\r\nMax out your weapon to its highest level" +
                "\r\nand it will become more powerful and" +
                "\r\nmore spread out.";
        /// <summary>
        /// Drawn from x = 150, so its long lines run across most of the 1280-pixel-wide screen,
        /// under the chaos shift image.
        /// </summary>
        private string chaosShiftBlurb = "In order to really rack up kills quickly you will need to enter the Chaos Shift. To do this, " +
            "\r\nyou must fill the chaos meter by creating chains of kills. In the Chaos Shift, you will be " +
            "\r\ninvincible, your weapon will be powered up to its highest level and your speed is doubled.";

        private Texture2D helpScreen;
        private Texture2D helpGrid;        
        private Texture2D chaosShift;
        private Texture2D controls;

        /// <summary>
        /// Supplies the content manager, SpriteBatch, active controller index and the camera
        /// matrices the pickups use.
        /// </summary>
        private ShipGame shipGame;

        private HelpScreenPickup healthPickup;
        private HelpScreenPickup lifePickup;
        private HelpScreenPickup rocketPickup;
        private HelpScreenPickup homingRocketPickup;
        private HelpScreenPickup grenadePickup;
        private HelpScreenPickup standardWeaponPickup;
        private HelpScreenPickup laserWeaponPickup;
        private HelpScreenPickup waveWeaponPickup;
        private HelpScreenPickup lightningWeaponPickup;
        #endregion

        #region Properties

        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        #endregion

        #region Constructor

        public HelpScreen(ShipGame shipGame)
        {
            this.shipGame = shipGame;
        }
        #endregion

        #region LoadContent
        /// <summary>
        /// Must run before the first Update or Draw, since both use the fields it fills. Each
        /// pickup gets its settings before Initialize, then Spawn places it in world space under
        /// the menu camera and gives it random spin rates.
        /// </summary>
        public void LoadContent()
        {
            // Sets the label for the starting page, so page 1 reads "Page 1/5" before any input.
            pageText = "Page " + currentPage + "/5";
            blueGlowFont = shipGame.Content.Load<SpriteFont>("Fonts//BlueGlow");
            // Negative spacing pulls the glyphs of the glow font closer together.
            blueGlowFont.Spacing = -10f;

            pinkGlowFont = shipGame.Content.Load<SpriteFont>("Fonts//PinkGlowSelected");
            pinkGlowFont.Spacing = -10f;


            helpScreen = shipGame.Content.Load<Texture2D>("HUD//helpScreen");
            helpGrid = shipGame.Content.Load<Texture2D>("HUD//helpGrid");            
            chaosShift = shipGame.Content.Load<Texture2D>("HUD//chaosShift");
            controls = shipGame.Content.Load<Texture2D>("HUD//Controls");

            healthPickup = new HelpScreenPickup(shipGame);
            healthPickup.ContentName = "Models//Health";
            // Only the health pickup uses alpha blending, which in HelpScreenPickup.Draw means
            // additive blending with depth testing and culling turned off.
            healthPickup.Alphablend = true;
            healthPickup.Initialize();

            pageChanged = shipGame.Content.Load<SoundEffect>("SFX//Temporary//cursorMove");


            lifePickup = new HelpScreenPickup(shipGame);
            lifePickup.ContentName = "Models//player//lightning01";
            lifePickup.Scale = 0.95f;
            lifePickup.Initialize();
            
            // Emitter stays null until Initialize builds it, so these emitter settings must come
            // after Initialize.
            lifePickup.Emitter.Color = Color.Black;
            lifePickup.Emitter.ColorVariance = new Vector4(1, 1, 1, 1);


            rocketPickup = new HelpScreenPickup(shipGame);
            rocketPickup.ContentName = "Models//Player//Pickup//PlayerMissile01";
            // EmitterColor is read inside Initialize, so it must be set before it runs. XRotation,
            // on the other hand, is only read when Transform is built, so setting it after
            // Initialize still works.
            rocketPickup.EmitterColor = Color.Red;
            rocketPickup.Initialize();
            rocketPickup.XRotation = 90f;
            
            homingRocketPickup = new HelpScreenPickup(shipGame);
            homingRocketPickup.ContentName = "Models//Player//Pickup//PlayerMissile02";
            homingRocketPickup.EmitterColor = Color.Green;
            homingRocketPickup.Initialize();
            homingRocketPickup.XRotation = 90f;
            

            grenadePickup = new HelpScreenPickup(shipGame);
            grenadePickup.ContentName = "Models//Player//Pickup//Grenade01";
            grenadePickup.EmitterColor = Color.Yellow;
            grenadePickup.Initialize();
            grenadePickup.XRotation = 90f;
            

            standardWeaponPickup = new HelpScreenPickup(shipGame);
            standardWeaponPickup.ContentName = "Models//Player/CannonPowerUp01";
            standardWeaponPickup.EmitterColor = Color.Orange;
            standardWeaponPickup.HueShift = -45;
            standardWeaponPickup.Initialize();           
            
            waveWeaponPickup = new HelpScreenPickup(shipGame);
            waveWeaponPickup.ContentName = "Models//Player/CannonPowerUp01";
            waveWeaponPickup.EmitterColor = Color.LimeGreen;
            waveWeaponPickup.HueShift = -90;
            waveWeaponPickup.Initialize();   
            
            lightningWeaponPickup = new HelpScreenPickup(shipGame);
            lightningWeaponPickup.ContentName = "Models//Player/CannonPowerUp01";
            lightningWeaponPickup.EmitterColor = Color.MediumOrchid;
            lightningWeaponPickup.HueShift = 60;
            lightningWeaponPickup.Initialize();  

            laserWeaponPickup = new HelpScreenPickup(shipGame);
            laserWeaponPickup.ContentName = "Models//Player/CannonPowerUp01";
            laserWeaponPickup.EmitterColor = Color.SkyBlue;
            laserWeaponPickup.HueShift = 150;
            laserWeaponPickup.Initialize();  

            // Health and 1-UP share the x = -4.35 column, one above the other, to sit left of
            // their headings on page 2.
            healthPickup.Spawn(new Vector3(-4.35f, 1.25f, 0), 0.75f);
            lifePickup.Spawn(new Vector3(-4.35f, -1.25f, 0), 0.75f);

            // The rocket, homing rocket and grenade stack down the same column, at y = 1.25, -0.25
            // and -1.75, beside their three text blocks on page 4.
            rocketPickup.Spawn(new Vector3(-4.35f, 1.25f, 0), 1f);
            homingRocketPickup.Spawn(new Vector3(-4.35f, -0.25f, 0), 1f);
            grenadePickup.Spawn(new Vector3(-4.35f, -1.75f, 0), 0.25f);

            // The four weapon pickups form a two-by-two grid, with columns at x = -4.35 and -2.35
            // and rows at y = 1 and -1.5.
            standardWeaponPickup.Spawn(new Vector3(-4.35f, 1f, 0), 0.5f);
            waveWeaponPickup.Spawn(new Vector3(-2.35f, 1f, 0), 0.5f);
            lightningWeaponPickup.Spawn(new Vector3(-4.35f, -1.5f, 0), 0.5f);
            laserWeaponPickup.Spawn(new Vector3(-2.35f, -1.5f, 0), 0.5f);
            
            // Spawn gives every axis a random spin rate, so these overrides must come after it.
            // The rockets then spin only about their Y axis and the grenade only about X and Z.
            rocketPickup.XRotationVelocity = 0;
            rocketPickup.ZRotationVelocity = 0;
            homingRocketPickup.XRotationVelocity = 0;
            homingRocketPickup.ZRotationVelocity = 0;
            grenadePickup.YRotationVelocity = 0;
        }
        #endregion

        #region Update

        /// <summary>
        /// Called every frame while the screen is shown. It advances all nine pickups, handles
        /// paging and close input, and then stores the pad state for the next frame's edge checks.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            // The stick must move past a quarter of its range before it counts as a left or right
            // push.
            float DEADZONE = .25f;
            // All pickups are updated every frame, including those on hidden pages, so their
            // angles keep advancing off-screen.
            healthPickup.Update(gameTime);
            lifePickup.Update(gameTime);
            
            rocketPickup.Update(gameTime);
            homingRocketPickup.Update(gameTime);
            grenadePickup.Update(gameTime);

            standardWeaponPickup.Update(gameTime);
            waveWeaponPickup.Update(gameTime);
            lightningWeaponPickup.Update(gameTime);
            laserWeaponPickup.Update(gameTime);

            GamePadState padState = GamePad.GetState(shipGame.ActiveControllerIndex);
            // Fires once per press: either the D-pad Right button goes from released to pressed,
            // or the stick's X value crosses above 0.25 this frame. Holding either one does not
            // repeat the page turn.
            if (padState.DPad.Right == ButtonState.Pressed && previousPadState.DPad.Right == ButtonState.Released
                || padState.ThumbSticks.Left.X > DEADZONE && previousPadState.ThumbSticks.Left.X <= DEADZONE)
            {
                currentPage++;
                // Wraps forward, so from page 5 a right press gives 6, which becomes 1.
                if (currentPage > 5)
                    currentPage = 1;

                pageChanged.Play();
                pageText = "Page " + currentPage + "/5";
            }

            if (padState.DPad.Left == ButtonState.Pressed && previousPadState.DPad.Left == ButtonState.Released
                || padState.ThumbSticks.Left.X < -DEADZONE && previousPadState.ThumbSticks.Left.X >= -DEADZONE)
            {
                currentPage--;
                // Wraps backward, so from page 1 a left press gives 0, which becomes 5.
                if (currentPage < 1)
                    currentPage = 5;

                pageChanged.Play();
                pageText = "Page " + currentPage + "/5";
            }            

            // B closes the help screen only on the frame it is first pressed.
            if (previousPadState.Buttons.B == ButtonState.Released && padState.Buttons.B == ButtonState.Pressed)
            {
                visible = false;
            }            

            // Must run after all the checks above, since every one of them compares against the
            // state from the last frame.
            previousPadState = padState;

        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws in two passes. The SpriteBatch pass draws the background, the header and footer
        /// shown on every page, and the current page's text. After the batch ends, the current
        /// page's 3D pickups are drawn so they appear over the 2D layer.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            // SaveState makes the SpriteBatch restore the device render state at End, so the 3D
            // pickup draws below start from the state they had before the batch.
            shipGame.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
            // Stretches the background over a fixed 1280×720 area, tinted slightly grey by
            // Gainsboro.
            shipGame.SpriteBatch.Draw(helpScreen, new Rectangle(0, 0, 1280, 720), Color.Gainsboro);
                       
            shipGame.SpriteBatch.DrawString(pinkGlowFont, "HELP", new Vector2(200, 100), Color.White, 0, Vector2.Zero, 1.25f, SpriteEffects.None, 1f);
            shipGame.SpriteBatch.DrawString(pinkGlowFont, pageText, new Vector2(900, 100), Color.White, 0, Vector2.Zero, 1.25f, SpriteEffects.None, 1f);
            shipGame.SpriteBatch.DrawString(pinkGlowFont, "Use Left/Right to navigate.                    Press \"B\" to close.", new Vector2(350, 600), Color.White, 0, Vector2.Zero, .75f, SpriteEffects.None, 1f);

            // Pages 1 and 5 have no pickups and show only a picture with its title, while pages 2
            // to 4 pair text with the 3D models drawn after the batch ends.
            if (currentPage == 1)
            {
                shipGame.SpriteBatch.Draw(controls, new Rectangle(320, 200, chaosShift.Width, chaosShift.Height), Color.White);                
                shipGame.SpriteBatch.DrawString(pinkGlowFont, "\"CONTROLS\"", new Vector2(475, 100), Color.White, 0, Vector2.Zero, 1.25f, SpriteEffects.None, 1f);
            }

            if (currentPage == 2)
            {
                shipGame.SpriteBatch.DrawString(pinkGlowFont, "\"LIFE PICKUPS\"", new Vector2(450, 100), Color.White, 0, Vector2.Zero, 1.25f, SpriteEffects.None, 1f);

                shipGame.SpriteBatch.DrawString(blueGlowFont, "HEALTH", new Vector2(350, 150), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 1f);
                shipGame.SpriteBatch.DrawString(blueGlowFont, healthBlurb, new Vector2(350, 200), Color.White, 0, Vector2.Zero, .75f, SpriteEffects.None, 1f);

                shipGame.SpriteBatch.DrawString(blueGlowFont, "1-UP", new Vector2(350, 400), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 1f);
                shipGame.SpriteBatch.DrawString(blueGlowFont, lifeBlurb, new Vector2(350, 450), Color.White, 0, Vector2.Zero, .75f, SpriteEffects.None, 1f);
            }
            else if (currentPage == 3)
            {
                shipGame.SpriteBatch.DrawString(pinkGlowFont, "\"WEAPON UPGRADES\"", new Vector2(410, 100), Color.White, 0, Vector2.Zero, 1.25f, SpriteEffects.None, 1f);
                shipGame.SpriteBatch.DrawString(blueGlowFont, weaponUpgradeBlurb, new Vector2(550, 250), Color.White, 0, Vector2.Zero, .75f, SpriteEffects.None, 1f);
            }
            else if (currentPage == 4)
            {
                shipGame.SpriteBatch.DrawString(pinkGlowFont, "\"SUBWEAPONS\"", new Vector2(430, 100), Color.White, 0, Vector2.Zero, 1.25f, SpriteEffects.None, 1f);

                shipGame.SpriteBatch.DrawString(blueGlowFont, "ROCKET", new Vector2(350, 150), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 1f);
                shipGame.SpriteBatch.DrawString(blueGlowFont, rocketBlurb, new Vector2(350, 180), Color.White, 0, Vector2.Zero, .75f, SpriteEffects.None, 1f);
                shipGame.SpriteBatch.DrawString(blueGlowFont, "HOMING ROCKET", new Vector2(350, 310), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 1f);
                shipGame.SpriteBatch.DrawString(blueGlowFont, homingRocketBlurb, new Vector2(350, 340), Color.White, 0, Vector2.Zero, .75f, SpriteEffects.None, 1f);
                
                shipGame.SpriteBatch.DrawString(blueGlowFont, "GRENADE", new Vector2(350, 470), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 1f);
                shipGame.SpriteBatch.DrawString(blueGlowFont, grenadeBlurb, new Vector2(350, 500), Color.White, 0, Vector2.Zero, .75f, SpriteEffects.None, 1f);
            }
            else if (currentPage == 5)
            {
                shipGame.SpriteBatch.Draw(chaosShift, new Rectangle(320, 150, chaosShift.Width, chaosShift.Height), Color.White);                
                shipGame.SpriteBatch.DrawString(pinkGlowFont, "\"CHAOS SHIFT\"", new Vector2(450, 100), Color.White, 0, Vector2.Zero, 1.25f, SpriteEffects.None, 1f);
                shipGame.SpriteBatch.DrawString(blueGlowFont, chaosShiftBlurb, new Vector2(150, 500), Color.White, 0, Vector2.Zero, .75f, SpriteEffects.None, 1f);
            }
            // The batch must end here so its sprites are drawn before the models, which then
            // appear in front of the 2D page.
            shipGame.SpriteBatch.End();
            // Only the pickups for the current page are drawn, even though Update spins all of
            // them.
            if (currentPage == 2)
            {
                healthPickup.Draw(gameTime);
                lifePickup.Draw(gameTime);
            }
            else if (currentPage == 3)
            {
                standardWeaponPickup.Draw(gameTime);
                waveWeaponPickup.Draw(gameTime);
                laserWeaponPickup.Draw(gameTime);
                lightningWeaponPickup.Draw(gameTime);
            }
            else if (currentPage == 4)
            {                
                rocketPickup.Draw(gameTime);
                homingRocketPickup.Draw(gameTime);
                grenadePickup.Draw(gameTime);
            }
        }
        
        #endregion
    }
}
