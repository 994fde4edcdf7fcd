using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using RENNOTIA.Squad;
using RENNOTIA.PostProcessing;
using RENNOTIA.Menu;

namespace RENNOTIA
{
    /// <summary>
    /// States for the game
    /// </summary>
    public enum GameState
    {
        /// <summary>
        /// main menu displayed
        /// </summary>
        MainMenu,
        /// <summary>
        /// game is running
        /// </summary>
        Playing,
        /// <summary>
        /// game is paused
        /// </summary>
        Paused,
        GameOver,
        LevelSummary,
    }

    /// <summary>
    /// Main game class, add an instance to your console program's main to create a new instance of the game
    /// </summary>
    public class ShipGame : Game
    {
        /// <summary>
        /// range for changing volume
        /// </summary>
        const float maxVolume = 0.75f;

        /// <summary>
        /// range for changing volume
        /// </summary>
        const float quietVolume = 0.15f;
        
        /// <summary>
        /// the level at which the game is considered won, currently 35
        /// </summary>
        const int finalLevel = 35;

        /// <summary>
        /// multiplier values for going on a combo streak
        /// </summary>
        public const float ChaosChain1 = 8f, ChaosChain2 = 16f, ChaosChain3 = 32f;

        /// <summary>
        /// start index for the special mines that the mine layer lays
        /// </summary>
        const int layMineStartIndex = 15;

        /// <summary>
        /// size of pool of health pickups
        /// </summary>
        const int maxHealthPickups = 10;

        /// <summary>
        /// size of life pickup pool
        /// </summary>
        const int maxLifePickups = 5;

        /// <summary>
        /// size of pool of base weapon pickups
        /// </summary>
        const int maxBaseWeaponPickups = 10;

        /// <summary>
        /// pool size for the particle explosions
        /// </summary>
        const int maxExplosions = 20;

        /// <summary>
        /// the bounds of the play field
        /// </summary>
        const int fieldWidth = 1600, fieldHeight = 800;

        /// <summary>
        /// far clip distance
        /// </summary>
        const int clipDistance = 5000;

        /// <summary>
        /// pool size of normal asteroids
        /// </summary>
        const int numAsteroids = 100;

        /// <summary>
        /// size of the enemies pool
        /// </summary>
        const int numEnemies = 50;

        int startLevel;

        public int FinalLevel
        {
            get { return finalLevel; }
        }

        /// <summary>
        /// the current level we start the game at
        /// </summary>
        public int StartLevel
        {
            get { return startLevel; }
            set { startLevel = value; }
        }

        /// <summary>
        /// reference to the HUD component
        /// </summary>
        public HUD HUD
        {
            get { return hud; }
            set { hud = value; }
        }

        public bool MusicEnabled
        {
            get { return musicEnabled; }
            set { musicEnabled = value; }
        }

        public bool VibrationEnabled
        {
            get { return vibrationEnabled; }
            set { vibrationEnabled = value; }
        }

        public bool AutoFireEnabled
        {
            get { return autoFireEnabled; }
            set { autoFireEnabled = value; }
        }

        public bool FlipAxis
        {
            get { return flipAxis; }
            set { flipAxis = value; }
        }

        public List<Enemy> Enemies
        {
            get { return enemies; }
        }

        public GameState GameState 
        {
            get
            {
                // While the Guide overlay is showing, a running game reports Paused without
                // changing the stored state. Callers that read this property stop gameplay for as
                // long as the overlay is up.
                if (gameState == GameState.Playing && Guide.IsVisible)
                    return GameState.Paused;

                return gameState;
            }
        }

        public MineLayer MineLayer
        {
            get { return mineLayer; }
        }

        public HelpScreen HelpScreen
        {
            get { return helpScreen; }
        }

        public PlayerIndex ActiveControllerIndex
        {
            get { return activeControllerIndex; }
        }

        public int PlayerMaxHP
        {
            get { return playerMaxHP; }
            set { playerMaxHP = value; }
        }

        public int StartLives
        {
            get { return startLives; }
            set { startLives = value; }
        }

        public float Chain
        {
            get { return chain; }
        }

        public float ChaosMeter
        {
            get { return chaosMeter; }
        }


        internal Effects Effects
        {
            get { return effects; }
        }

        public Player Player
        {
            get { return player; }
        }

        public ColorizeComponent ColorizeComponent
        {
            get { return colorizeComponent; }
        }

        public ScoreData ScoreData
        {
            get { return scoreData; }
        }

        public BoundingFrustum BoundingFrustum
        {
            get { return boundingFrustum; }
        }

        public bool GameEnded
        {
            get { return gameEnded; }
        }

        public bool GameWon
        {
            get { return gameWon; }
        }

        public float HealthSpawnPercent
        {
            get { return healthSpawnPercent; }
        }

        public Rectangle TitleSafeArea
        {
            get { return titleSafeArea; }
        }

        public int FieldWidth
        {
            get { return fieldWidth; }
        }

        public int FieldHeight
        {
            get { return fieldHeight; }
        }

        public Random Random
        {
            get { return random; }
        }

        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }

        public Vector3 CameraPosition
        {
            get { return player.Position + cameraOffset; }
        }

        public bool Debugging
        {
            get { return debugging; }
        }


        public Matrix MainMenuView
        {
            get { return mainMenuView; }
        }

        public Matrix MainMenuProjection
        {
            get { return mainMenuProjection; }
        }

        public Matrix ViewMatrix
        {
            get { return GameState == GameState.MainMenu ? mainMenuView : viewMatrix; }
        }

        public Matrix ProjectionMatrix
        {
            get { return GameState == GameState.MainMenu ? mainMenuProjection : projectionMatrix; }
        }

        public LaserEmitter BulletEmitter
        {
            get { return bulletEmitter; }
        }

        public LaserEmitter EnemyLasers
        {
            get { return enemyLasers; }
        }

        public LaserEmitter EnemyLightning
        {
            get { return enemyLightning; }
        }

        public BulletEmitter EnemyRockets
        {
            get { return enemyRockets; }
        }

        public BasicEffect BasicEffect
        {
            get { return basicEffect; }
        }

        /// <summary>
        /// reference to the current level that we're at
        /// </summary>
        public Level Level
        {
            get
            {
                if (levels == null || currentLevel >= levels.Length)
                    return null;

                return levels[currentLevel];
            }
        }

        #region fields
        /// <summary>
        /// enables/disables the music
        /// </summary>
        bool musicEnabled = true;

        bool flipAxis;

        /// <summary>
        /// loads common content in the background while the splash screen is shown
        /// </summary>
        Thread preloadThread;

        /// <summary>
        /// enables/disables controller vibration
        /// </summary>
        bool vibrationEnabled = true;

        /// <summary>
        /// enables/disables auto fire
        /// </summary>
        bool autoFireEnabled = true;

        /// <summary>
        /// how long the splash screen is shown
        /// </summary>
        GameTimer splashTimer = new GameTimer();
        SplashScreen splashScreen;

        /// <summary>
        /// allows the user to use more than one controller and stores the index of the latest one that
        /// the player has been using
        /// </summary>
        bool detectActiveController = true;
        PlayerIndex activeControllerIndex;

        /// <summary>
        /// current state of the game, defaults at Playing
        /// </summary>
        GameState gameState = GameState.Playing;

        /// <summary>
        /// the gamer services component
        /// </summary>
        GamerServicesComponent gamerServices;

        /// <summary>
        /// the pause menu
        /// </summary>
        Menu.Menu pauseMenu;

        ColorizeComponent colorizeComponent = new ColorizeComponent();

        /// <summary>
        /// builders for the HUD and summary strings
        /// </summary>
        GarbageFreeStringBuilder sbFPS  = new GarbageFreeStringBuilder();
        GarbageFreeStringBuilder sbScore = new GarbageFreeStringBuilder();
        GarbageFreeStringBuilder sbHighScore = new GarbageFreeStringBuilder();
        GarbageFreeStringBuilder sbTotalShots = new GarbageFreeStringBuilder();
        GarbageFreeStringBuilder sbTotalHits = new GarbageFreeStringBuilder();
        GarbageFreeStringBuilder sbTotalKills = new GarbageFreeStringBuilder();
        GarbageFreeStringBuilder sbTotalSquads = new GarbageFreeStringBuilder();
        GarbageFreeStringBuilder sbTotalWaves = new GarbageFreeStringBuilder();
        GarbageFreeStringBuilder sbLongestChain = new GarbageFreeStringBuilder();

        /// <summary>
        /// background texture
        /// </summary>
        Texture2D backGroundTexture;

		/// <summary>
		/// the ship that lays the special mines
		/// </summary>
        MineLayer mineLayer;

        /// <summary>
        /// time left to continue the current kill chain
        /// </summary>
        float comboTimer;

        /// <summary>
        /// number of kills in the current chain
        /// </summary>
        float chain;

        /// <summary>
        /// time until the game returns to the main menu after game over
        /// </summary>
        float gameOverTimer = 0f;

        /// <summary>
        /// fills with the kills of the current chain, a full enough meter starts the chaos shift
        /// </summary>
        float chaosMeter;

        /// <summary>
        /// view matrix of the main menu
        /// </summary>
        Matrix mainMenuView;

        /// <summary>
        /// projection matrix of the main menu
        /// </summary>
        Matrix mainMenuProjection;

        /// <summary>
        /// debug stuff
        /// </summary>
        BoundingBox debugBoundingBox;

        /// <summary>
        /// view frustum of the game camera
        /// </summary>
        BoundingFrustum boundingFrustum;

        /// <summary>
        /// the bloom post process component, used to make the glow stand out
        /// </summary>
        BloomPostprocess.BloomComponent bloom;

        /// <summary>
        /// pool indices and drop counters
        /// </summary>
        int addHealthPickupIndex, addLifePickupIndex, addBaseWeaponPickupIndex, addSubWeaponPickupIndex,
            currentLevel, highScore, healthDropCounter, baseWeaponDropCounter, subWeaponDropCounter, lifeDropCounter;
       
        HUD hud;

        /// <summary>
        /// the screen shown when the game is won
        /// </summary>
        GameWonScreen gameWonScreen;

        /// <summary>
        /// the help screen
        /// </summary>
        HelpScreen helpScreen;

        /// <summary>
        /// state of the current level, either playing or showing the summary
        /// </summary>
        PlayState playState = PlayState.Playing;

        /// <summary>
        /// remaining lives
        /// </summary>
        int lives;

        /// <summary>
        /// whether the game has been lost or won
        /// </summary>
        bool gameEnded, gameWon;

        GamePadState previousPadState;

        KeyboardState previousKeyboardState;

        /// <summary>
        /// score data
        /// </summary>
        ScoreData scoreData = new ScoreData();
        
        /// <summary>
        /// number of lives at the start of a game
        /// </summary>
        int startLives = 3;

        /// <summary>
        /// maximum hp of the player
        /// </summary>
        int playerMaxHP = 75;

        float healthSpawnPercent = 0.50f;

        /// <summary>
        /// These are shown in trial mode, at the start of a game and when the trial ends.
        /// </summary>
        string trialBlurb = "You are currently playing in trial mode. In this mode, you will be restricted to the Standard weapon and no Sub-Weapons. In addition, you may only power your weapon up to level 3.";
        string trialBlurb2 = "Thank you for evaulating \"Chaos Shift\". To purchase the full version, click \"Buy Full Game\" on the main menu.";
        #endregion

        public ShipGame()
        {
            // init Gfx and other stuff 
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            gamerServices = new GamerServicesComponent(this);
            this.Components.Add(gamerServices);
        }


        protected override void Initialize()
        {
            helpScreen = new HelpScreen(this);
            gameWonScreen = new GameWonScreen(this);

            splashScreen = new SplashScreen(this);
            this.Components.Add(splashScreen);
            splashTimer.Start(8000);

            mainMenu = new MainMenu(this);
            mainMenu.Enabled = false;
            this.Components.Add(mainMenu);
            effects = new Effects();
            effects.Initialize();

            // initialize the skybox bckground
            skybox = new Skybox(this);
            skybox.DrawOrder = 0;
            this.Components.Add(skybox);
            random = new Random((int)System.DateTime.Now.Ticks);

            // audio
            music = Content.Load<SoundEffect>("Battlemusic03");
            musicInstance = music.CreateInstance();
            musicInstance.IsLooped = true;
            musicInstance.Volume = maxVolume;

            statMusic = Content.Load<SoundEffect>("SFX//new/stats01");
            statMusicInstance = statMusic.CreateInstance();
            statMusicInstance.Volume = maxVolume;
            statMusicInstance.IsLooped = true;

            gameOverMusic = Content.Load<SoundEffect>("gameovernointro");
            gameOverMusicInstance = gameOverMusic.CreateInstance();
            gameOverMusicInstance.IsLooped = true;
            gameOverMusicInstance.Volume = 1f;

            gameWonMusic = Content.Load<SoundEffect>("gameoverwithintro");
            gameWonMusicInstance = gameWonMusic.CreateInstance();
            gameWonMusicInstance.IsLooped = true;
            gameWonMusicInstance.Volume = 1f;

            explosionSound = Content.Load<SoundEffect>("SFX//new//Explosion01");
            explosionVolume = 1f;

            explosionSoundInstance = new SoundEffectInstance[3];
            for (int i = 0; i < 3; i++)
            {
                explosionSoundInstance[i] = explosionSound.CreateInstance();
                explosionSoundInstance[i].IsLooped = false;
                explosionSoundInstance[i].Pitch = 1f;
                explosionSoundInstance[i].Volume = explosionVolume;
            }
            explosionSoundIndex = 0;

            levelFinishedSound = Content.Load<SoundEffect>("SFX//new//levelfinished");

            // set up the graphics target
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            graphics.ApplyChanges();
            titleSafeArea = GraphicsDevice.Viewport.TitleSafeArea;

            hud = new HUD(this);
            this.Components.Add(hud);

            // this is for the enemies to shoot down at the player
            enemyLasers = new LaserEmitter(this);
            enemyLasers.ContentName = "Models//Weapons//Temporary//enemylaser";
            enemyLasers.MaxLasers = 200;
            enemyLasers.BoundingBoxSize = new Vector3(0.5f, 2, 5);
            enemyLasers.Tilt = 5;
            this.Components.Add(enemyLasers);

            // final boss uses this
            enemyLightning = new LaserEmitter(this);
            enemyLightning.ContentName = "Models//Weapons//BosslightningCannon";
            enemyLightning.MaxLasers = 8;
            enemyLightning.BoundingBoxSize = new Vector3(0.5f, 2, 5);
            enemyLightning.Tilt = 5;
            this.Components.Add(enemyLightning);

            // enemy missiles
            enemyRockets = new BulletEmitter(this);
            enemyRockets.ContentName = "Models//Weapons//PlayerMissile01";
            enemyRockets.MaxBullets = 25;
            enemyRockets.Damage = 15;
            enemyRockets.EnableSmokeTrail = true;
            enemyRockets.IconContent = "HUDStandardMissile";
            enemyRockets.SoundContent = "new//Missile04";
            this.Components.Add(enemyRockets);

            // bullets
            bulletEmitter = new LaserEmitter(this);
            bulletEmitter.ContentName = "Models//Weapons//bullet";
            bulletEmitter.Width = 1f;
            bulletEmitter.Height = 1f;
            bulletEmitter.BoundingBoxSize = new Vector3(3f, 3f, 3f);
            bulletEmitter.Tilt = 90f;
            bulletEmitter.MaxLasers = 200;
            bulletEmitter.BlendMode = BlendModes.Additive;
            this.Components.Add(bulletEmitter);

            // so we can draw stuffs
            basicEffect = new BasicEffect(GraphicsDevice, null);
            
            // create the set that has all models that share the same asteroid content
            asteroidSet1 = new AsteroidRenderSet(this, "Asteroid01", 130, GraphicsDevice);
            asteroidSet1.FarAsteroids = numAsteroids;
            Components.Add(asteroidSet1);

            asteroidSet2 = new AsteroidRenderSet(this, "Asteroid02", 30, GraphicsDevice);
            asteroidSet2.FarAsteroids = 15;
            Components.Add(asteroidSet2);

            // this just adds random gigantic rocks
            asteroidSet3 = new AsteroidRenderSet(this, "Asteroid03", 20, GraphicsDevice);
            asteroidSet3.FarAsteroids = 10;
            Components.Add(asteroidSet3);

            asteroidSet4 = new AsteroidRenderSet(this, "Asteroid04", 20, GraphicsDevice);
            asteroidSet4.FarAsteroids = 10;
            Components.Add(asteroidSet4);

            asteroidSet5 = new AsteroidRenderSet(this, "Asteroid05", 10, GraphicsDevice);
            asteroidSet5.FarAsteroids = 5;
            Components.Add(asteroidSet5);

            asteroidSet6 = new AsteroidRenderSet(this, "Asteroid06", 10, GraphicsDevice);
            asteroidSet6.FarAsteroids = 5;
            Components.Add(asteroidSet6);

            player = new Player(this);
            Components.Add(player);

            // some values how the enemy spawns, handled by the wave emitter class
            CreateFormationPatterns();

            // the settings the enemy can use, handled by the enemy class
            CreateEnemySettings();

            // initial light pool of enemies
            for (int i = 0; i < numEnemies; i++)
            {
                enemies.Add(CreateEnemy(-1));
            }

            // the mine layer
            CreateMineLayer();

            // the boss
            boss = new Enemy(this);
            // The standalone boss uses settings index 4 and starts invincible and static.
            boss.Settings = enemySettings[4];
            boss.Invincible = true;
            boss.State = EnemyState.Static;
            Components.Add(boss);

            squads = new List<Squad.Squad>();

            // creates the levels
            levels = new Level[100];
            for (int i = 0; i < levels.Length; i++)
            {
                // every 4th level is a boss level
                if ((i + 1) % 4 == 0)
                    levels[i] = new BossLevel1(i, this);
                else
                    levels[i] = new Level(i, this);
            }

            // health/life/baseweapon/subweapon pickup pool
            healthPickups = new HealthPickup[maxHealthPickups];
            for (int i = 0; i < healthPickups.Length; i++)
            {
                healthPickups[i] = new HealthPickup(this);
                Components.Add(healthPickups[i]);
            }

            lifePickups = new LifePickup[maxLifePickups];
            for (int i = 0; i < lifePickups.Length; i++)
            {
                lifePickups[i] = new LifePickup(this);
                Components.Add(lifePickups[i]);
            }

            baseWeaponPickups = new BaseWeaponPickup[maxBaseWeaponPickups];
            for (int i = 0; i < baseWeaponPickups.Length; i++)
            {
                baseWeaponPickups[i] = new BaseWeaponPickup(this);
                Components.Add(baseWeaponPickups[i]);
            }

            subWeaponPickups = new SubWeaponPickup[maxBaseWeaponPickups];
            for (int i = 0; i < subWeaponPickups.Length; i++)
            {
                subWeaponPickups[i] = new SubWeaponPickup(this);
                Components.Add(subWeaponPickups[i]);
            }

            Mine newMine = null;
            // add the mines, the first set are placed in the field
            for (int i = 0; i < layMineStartIndex; i++)
            {
                newMine = new Mine(this);
                newMine.ContentName = "Mine01";
                newMine.HueShift = GetHueShift(4);
                Components.Add(newMine);
                mines.Add(newMine);
            }

            // the second set is laid by the mine layer
            for (int i = layMineStartIndex; i < layMineStartIndex * 3; i++)
            {
                newMine = new Mine(this);
                newMine.ContentName = "Mine02";
                newMine.HueShift = GetHueShift(4);
                newMine.AutoRespawn = false;
                Components.Add(newMine);
                mines.Add(newMine);
                newMine.Enabled = false;
            }

            // the satellites
            for (int i = 0; i < 15; i++)
            {
                // Satellite types cycle with i % 3: 0 fires in all directions, 1 never fires, and
                // 2 fires a spread.
                if (i % 3 == 2)
                {
                    //triple blasters
                    Satellite newSatellite = new Satellite(this);
                    newSatellite.ContentName = "Satellite01";
                    newSatellite.HueShift = GetHueShift(4);
                    newSatellite.FireMode = Satellite.SatelliteFireMode.Spread;
                    newSatellite.Scale = 5;
                    Components.Add(newSatellite);
                    satellites.Add(newSatellite);
                }
                else if (i % 3 == 1)
                {
                    // this is the satelitte that can never shoot 
                    Satellite newSatellite = new Satellite(this);
                    newSatellite.ContentName = "Satellite02";
                    newSatellite.HueShift = GetHueShift(4);
                    newSatellite.FireMode = Satellite.SatelliteFireMode.None;
                    newSatellite.Scale = 5;
                    Components.Add(newSatellite);
                    satellites.Add(newSatellite);
                }
                else
                {
                    // fires in all directions
                    Satellite newSatellite = new Satellite(this);
                    newSatellite.ContentName = "Satellite03";
                    newSatellite.HueShift = GetHueShift(4);
                    newSatellite.FireMode = Satellite.SatelliteFireMode.Sphere;
                    newSatellite.Scale = 20;
                    Components.Add(newSatellite);
                    satellites.Add(newSatellite);
                }
            }

            //particle explosions
            explosions = new ParticleEmitter[maxExplosions];
            for (int i = 0; i < explosions.Length; i++)
            {
                explosions[i] = new ParticleEmitter(this);
                explosions[i].Color = new Color(255, 153, 51);
                explosions[i].ContentName = "DustParticle";
                explosions[i].BaseDirection = new Vector3(0, 0, 0);
                explosions[i].PositionVariance = new Vector3(0.1f, 0.1f, 0.1f);
                explosions[i].MaxParticles = 80;
                explosions[i].DirectionVariance = new Vector3(6, 5, 0);
                explosions[i].BaseSize = 50;
                explosions[i].SizeVariance = 10;
                explosions[i].BaseMaxAge = 500;
                explosions[i].MaxAgeVariance = 100;
                explosions[i].Speed = 20;
                explosions[i].AutoRespawnEnabled = false;
                explosions[i].Enabled = false;
                explosions[i].BlendMode = BlendModes.Additive;
                explosions[i].DrawOrder = 5;
                explosions[i].Name = "Explosion" + i;
                Components.Add(explosions[i]);
            }

            // glow effects
            bloom = new BloomPostprocess.BloomComponent(this);
            bloom.DrawOrder = 1000;
            bloom.Settings = BloomPostprocess.BloomSettings.PresetSettings[3];
            Components.Add(bloom);

            pauseMenu = new RENNOTIA.Menu.Menu(this);
            pauseMenu.Items.Add(new MenuItem("RESUME", null, OnResume));
            pauseMenu.Items.Add(new MenuItem("HELP", null, OnHelp));
            pauseMenu.Items.Add(new MenuItem("RETURN TO MAIN", null, OnReturnToMain));
            pauseMenu.Items.Add(new MenuItem("EXIT TO DASHBOARD", null, OnExitToDashboard));
            pauseMenu.Window = true;
            pauseMenu.Active = false;
            pauseMenu.Visible = false;
            Components.Add(pauseMenu);
            pauseMenu.DrawOrder = 3000;

            base.Initialize();


            // The storage selector is asynchronous. Saved scores may replace scoreData some time
            // after this call returns.
            BeginLoad();

            // set the main menu view and projection matrices
            mainMenuView = Matrix.CreateLookAt(new Vector3(0, 0, 10), new Vector3(0, 0, 0), Vector3.Up);
            mainMenuProjection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, GraphicsDevice.Viewport.AspectRatio, 1, 1000);

            // Model loading runs on a second thread while the splash screen is shown. Update waits
            // on contentPreloaded, so nothing that depends on these models runs first.
            preloadThread = new Thread(PreloadContent);
            preloadThread.Start();

            // go to main menu
            gameState = GameState.MainMenu;
        }

        protected void OnResume(object sender, MenuItemEventArgs e)
        {
            pauseMenu.Visible = false;
            pauseMenu.Active = false;
            gameState = GameState.Playing;
            musicInstance.Volume = maxVolume;
        }

        protected void OnHelp(object sender, MenuItemEventArgs e)
        {
            pauseMenu.Visible = false;
            pauseMenu.Active = false;
            helpScreen.Visible = true;
        }

        protected void OnReturnToMain(object sender, MenuItemEventArgs e)
        {
            pauseMenu.Visible = false;
            pauseMenu.Active = false;
            ReturnToMainMenu();
        }

        protected void OnExitToDashboard(object sender, MenuItemEventArgs e)
        {
            pauseMenu.Visible = false;
            pauseMenu.Active = false;
            Exit();
        }

        /// <summary>
        /// used to start an actual game, called from the menu component
        /// </summary>
        public void StartGame()
        {
            // show the trial message
            try
            {

                // Guide calls can throw while gamer services are not ready. In that case the
                // message is skipped.
                if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
                    Guide.BeginShowMessageBox("Trial", trialBlurb, new string[] { "Ok" }, 0, MessageBoxIcon.None, null, null);
            }
            catch (Exception e)
            {
                string g = e.Message;
            }

            // set states
            mainMenu.End();
            gameState = GameState.Playing;

            // stop audio
            musicInstance.Stop();
            gameOverMusicInstance.Stop();
            statMusicInstance.Stop();

            // reset volumes back to normal
            musicInstance = music.CreateInstance();
            musicInstance.IsLooped = true;
            musicInstance.Volume = maxVolume;
            playState = PlayState.Playing;

            // prevent the satelitte from shooting from the previous level
            for (int i = 0; i < satellites.Count; i++)
                satellites[i].Enabled = false;

            // disables all pickups and enemies just in case any are alive
            for (int i = 0; i < healthPickups.Length; i++)
                healthPickups[i].Active = false;
            for (int i = 0; i < lifePickups.Length; i++)
                lifePickups[i].Active = false;
            for (int i = 0; i < subWeaponPickups.Length; i++)
                subWeaponPickups[i].Active = false;
            for (int i = 0; i < baseWeaponPickups.Length; i++)
                baseWeaponPickups[i].Active = false;

            // kill all enemies
            for (int i = 0; i < enemies.Count; i++)
                enemies[i].State = EnemyState.Dead;

            // and then the mines
            for (int i = 0; i < mines.Count; i++)
                mines[i].Enabled = false;

            // resets for beginning
            enemyLasers.Reset();
            enemyRockets.Reset();
            enemyLightning.Reset();
            skybox.ChangeTexture("space01", 0);

            // reset stats
            player.MaxHP = playerMaxHP;
            player.RestartGame();
            // AdvanceLevel increments before loading, so starting one below startLevel makes
            // startLevel the first level played.
            currentLevel = startLevel - 1;
            AdvanceLevel();
            asteroidSet1.Respawn();
            asteroidSet2.Respawn();
            asteroidSet3.Respawn();
            asteroidSet4.Respawn();
            asteroidSet5.Respawn();
            asteroidSet6.Respawn();
            mineLayer.Respawn();
            lives = startLives;
            UpdateLivesString();
            gameEnded = false;
            gameWon = false;

            // reset the chain
            comboTimer = 0;
            chain = 0;
            chaosMeter = 0;

            // update pickup rates
            healthDropCounter = 8 + Random.Next() % 4;
            baseWeaponDropCounter = 4 + Random.Next() % 4;
            subWeaponDropCounter = 2 + Random.Next() % 4;
            lifeDropCounter = 50;

            // update the high score for the display
            if (scoreData.scores.Length > 0)
                highScore = scoreData.scores[0].score;
            else
                highScore = 0;
            UpdateHighScore();

            // the thing that stores all the game objects in the world, in an oct tree for fast access
            ocTree = new OCTreeNode(new BoundingBox(new Vector3(-512, -256, -1024), new Vector3(512, 256, 0)), 256);

            // read the pad state now so a button held from the menu does not count as a new press
            previousPadState = GamePad.GetState(ActiveControllerIndex);
        }

        public Vector3 GetNextSquadPosition()
        {
            // Positions and formation patterns cycle in order and wrap with modulo, so the same
            // sequence repeats.
            Vector3 ret = squadPositions[squadPostionCounter];
            squadPostionCounter = (squadPostionCounter + 1) % squadPositions.Length;
            return ret;
        }

        /// <summary>
        /// Gets the next formation pattern
        /// </summary>
        /// <returns></returns>
        public FormationPattern GetNextFormationPattern()
        {
            FormationPattern ret = formationPatterns[formationPatternCounter];
            formationPatternCounter = (formationPatternCounter + 1) % formationPatterns.Length;
            return ret;
        }

        /// <summary>
        /// Returns whether we should drop a life pickup this time around based on the random life
        /// counter
        /// </summary>
        /// <returns></returns>
        public bool DropLife()
        {
            // The life counter is set to 50 at the start of a game. After each life drop it resets
            // to 100 to 124 calls.
            lifeDropCounter--;
            if (lifeDropCounter <= 0)
            {
                // The first drop comes after 50 calls, and later drops after 100 to 124 calls.
                lifeDropCounter = 100 + Random.Next() % 25;
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Returns whether we should drop a health pickup this time around based on the random health
        /// counter
        /// </summary>
        /// <returns></returns>
        public bool DropHealth()
        {
            // Each health drop resets the counter to 8 to 11 calls, so at least 8 calls pass
            // between drops.
            healthDropCounter--;
            if (healthDropCounter <= 0)
            {
                healthDropCounter = 8 + Random.Next() % 4;
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Returns whether we should drop a weapon pickup this time around based on the random weapon
        /// counter
        /// </summary>
        /// <returns></returns>
        public bool DropBaseWeapon()
        {
            // Base weapon drops come every 4 to 7 calls.
            baseWeaponDropCounter--;
            if (baseWeaponDropCounter <= 0)
            {
                baseWeaponDropCounter = 4 + Random.Next() % 4;
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Returns whether we should drop a sub weapon pickup this time around based on the random weapon
        /// counter
        /// </summary>
        /// <returns></returns>
        public bool DropSubWeapon()
        {
            // Sub-weapon drops come every 2 to 5 calls.
            subWeaponDropCounter--;
            if (subWeaponDropCounter <= 0)
            {
                subWeaponDropCounter = 2 + Random.Next() % 4;
                return true;
            }
            else return false;
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            gameWonScreen.LoadContent();
            helpScreen.LoadContent();
            colorizeComponent.LoadContent(GraphicsDevice, Content);
        }

        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Updates the score for the player HUD
        /// </summary>
        protected void UpdateScore()
        {
            sbScore.Length = 0;
            // The builder is reused so that no new string is built for the number each frame.
            sbScore.Append(this.Player.Score, 10);
            hud.Score = sbScore.ToString();
            if (this.Player.Score > highScore)
            {
                highScore = player.Score;
                UpdateHighScore();
            }
        }

        /// <summary>
        /// UDpates the high score for the player HUD
        /// </summary>
        protected void UpdateHighScore()
        {
            sbHighScore.Length = 0;
            sbHighScore.Append(highScore, 10);
            hud.HiScore = sbHighScore.ToString();
        }

        /// <summary>
        /// UPdates the FPS on the player HUD
        /// </summary>
        protected void UpdateFPS()
        {
            //Update the fps string
            if (elapsedTime > TimeSpan.FromSeconds(1))
            {
                // Subtracting one second, rather than resetting to zero, carries the extra time
                // into the next second.
                elapsedTime -= TimeSpan.FromSeconds(1);
                FPS = frames;
                frames = 0;

                sbFPS.Length = 0;
                sbFPS.Append(" FPS: ");
                sbFPS.Append(FPS, 0);

                sbFPS.Append("   HP: ");
                sbFPS.Append(player.HP, 0);

                sbFPS.Append("   Hue Shift: ");
                sbFPS.Append((int)GetHueShift(currentLevel), 0);

                hud.FPS = sbFPS.ToString();
            }
        }

        /// <summary>
        /// given a level index, return the color shift for the level
        /// </summary>
        /// <param name="levelIndex"></param>
        public float GetHueShift(int levelIndex)
        {
            // Integer division happens before the floor, so the hue rises 60 degrees every 3
            // levels and another 15 degrees every 18 levels. For example, level 7 gives 2*60 +
            // 0*15 = 120, and level 20 gives 6*60 + 1*15 = 375. The result is not wrapped to 360.
            return (float)Math.Floor((float)(levelIndex / 3)) * 60f + (float)Math.Floor((float)(levelIndex / 18)) * 15f;
        }

        /// <summary>
        /// setup our main game view matrices
        /// </summary>
        public void UpdateCamera()
        {
            Vector3 lookat = player.Position + lookAtOffset;
            viewMatrix = Matrix.CreateLookAt(CameraPosition, lookat, Vector3.Up);
            projectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, GraphicsDevice.Viewport.AspectRatio,
                                                                                                1, clipDistance);
            // The frustum is created once and then only has its matrix updated.
            if (boundingFrustum == null)
                boundingFrustum = new BoundingFrustum(viewMatrix * projectionMatrix);
            else boundingFrustum.Matrix = viewMatrix * projectionMatrix;
        }

        /// <summary>
        /// moves the partition tree along with the player
        /// </summary>
        protected void UpdatePartitions()
        {
            if (ocTree != null)
            {
                // The tree is moved by how far the player has moved, so objects are always looked
                // up around the player.
                Vector3 offset = player.Position - ocTree.Position;
                ocTree.UpdatePosition(offset);
            }
        }

        /// <summary>
        /// adds a game object to the partition tree
        /// </summary>
        /// <param name="obj"></param>
        public void AddToPartitions(GameObject obj)
        {
            ocTree.AddObject(obj);
        }

        /// <summary>
        /// Returns the game to the main menu screen.
        /// </summary>
        public void ReturnToMainMenu()
        {
            // The summary uses HUD lines 0 to 9. They are cleared so that no stats remain on the
            // menu.
            for (int i = 0; i < 10; i++)
                hud.SetInformationLine(string.Empty, i);

            gameState = GameState.MainMenu;
            gameWon = false;
            musicInstance.Stop();
            statMusicInstance.Stop();
            gameOverMusicInstance.Stop();
            gameWonMusicInstance.Stop();
            player.End();
            mainMenu.Start();
            // Level is read last. It returns null if currentLevel is outside the level array.
            Level.End();
        }

        /// <summary>
        /// Sees if the current player index is disconnected
        /// </summary>
        private void UpdateActiveControllerIndex()
        {
            // if the active player controller is disconnected, go back to auto-detect
            if (!GamePad.GetState(activeControllerIndex).IsConnected)
                detectActiveController = true;

            GamePadState state;

            // In the main menu every frame rescans pads in order One to Four. The first one with
            // any button down becomes active.
            if (detectActiveController || gameState == GameState.MainMenu)
            {
                state = GamePad.GetState(PlayerIndex.One);
                if (AnyButtonsPressed(state))
                {
                    detectActiveController = false;
                    activeControllerIndex = PlayerIndex.One;
                    return;
                }

                state = GamePad.GetState(PlayerIndex.Two);
                if (AnyButtonsPressed(state))
                {
                    detectActiveController = false;
                    activeControllerIndex = PlayerIndex.Two;
                    return;
                }

                state = GamePad.GetState(PlayerIndex.Three);
                if (AnyButtonsPressed(state))
                {
                    detectActiveController = false;
                    activeControllerIndex = PlayerIndex.Three;
                    return;
                }

                state = GamePad.GetState(PlayerIndex.Four);
                if (AnyButtonsPressed(state))
                {
                    detectActiveController = false;
                    activeControllerIndex = PlayerIndex.Four;
                    return;
                }
            }
        }

        /// <summary>
        /// used to determine the player controlleri ndex
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        private bool AnyButtonsPressed(GamePadState state)
        {
            if (state.IsButtonDown(Buttons.A))
                return true;
            if (state.IsButtonDown(Buttons.B))
                return true;
            if (state.IsButtonDown(Buttons.X))
                return true;
            if (state.IsButtonDown(Buttons.Y))
                return true;
            if (state.IsButtonDown(Buttons.Back))
                return true;
            if (state.IsButtonDown(Buttons.BigButton))
                return true;
            if (state.IsButtonDown(Buttons.DPadDown))
                return true;
            if (state.IsButtonDown(Buttons.DPadLeft))
                return true;
            if (state.IsButtonDown(Buttons.DPadRight))
                return true;
            if (state.IsButtonDown(Buttons.DPadUp))
                return true;
            if (state.IsButtonDown(Buttons.LeftShoulder))
                return true;
            if (state.IsButtonDown(Buttons.LeftStick))
                return true;
            if (state.IsButtonDown(Buttons.LeftThumbstickDown))
                return true;
            if (state.IsButtonDown(Buttons.LeftThumbstickLeft))
                return true;
            if (state.IsButtonDown(Buttons.LeftThumbstickRight))
                return true;
            if (state.IsButtonDown(Buttons.LeftThumbstickUp))
                return true;
            if (state.IsButtonDown(Buttons.LeftTrigger))
                return true;
            if (state.IsButtonDown(Buttons.RightShoulder))
                return true;
            if (state.IsButtonDown(Buttons.RightStick))
                return true;
            if (state.IsButtonDown(Buttons.RightThumbstickDown))
                return true;
            if (state.IsButtonDown(Buttons.RightThumbstickLeft))
                return true;
            if (state.IsButtonDown(Buttons.RightThumbstickRight))
                return true;
            if (state.IsButtonDown(Buttons.RightThumbstickUp))
                return true;
            if (state.IsButtonDown(Buttons.RightTrigger))
                return true;
            if (state.IsButtonDown(Buttons.Start))
                return true;
            return false;
        }

		///<summary>
		/// Main game update
		///</summary>
        protected override void Update(GameTime gameTime)
        {
            // update the splash screen stuff
            if (splashTimer.Running || !contentPreloaded)
            {
                splashTimer.Update(gameTime);
                splashScreen.Update(gameTime);
                gamerServices.Update(gameTime);
                if (!splashTimer.Running && Components.Contains(splashScreen))
                {
                    mainMenu.Start();
                    // The splash screen is removed only once its timer stops. A preload that runs
                    // longer keeps this branch active, but it will not start the menu twice,
                    // because the splash screen is already gone.
                    Components.Remove(splashScreen);
                }
                return;
            }

            //detect the active controller
            UpdateActiveControllerIndex();

            // update the partitions
            UpdatePartitions();

            // update the components
            base.Update(gameTime);

            // update the help screen if need be
            if (helpScreen.Visible)
            {
                helpScreen.Update(gameTime);
                // When the help screen closes, the pause menu comes back.
                if (!helpScreen.Visible)
                {
                    pauseMenu.Visible = true;
                    pauseMenu.Active = true;
                }
            }

            // switch the bloom settings during chaos shift
            if (player.ChaosTimer.Running)
            {
                // During a chaos shift the player is drawn after the bloom pass (order 1001
                // against 1000), so the ship is not run through the bloom settings used for the
                // scene.
                player.DrawOrder = (bloom.DrawOrder + 1);
                bloom.Settings = BloomPostprocess.BloomSettings.PresetSettings[3];
            }
            else
            {
                player.DrawOrder = 10;
                bloom.Settings = BloomPostprocess.BloomSettings.PresetSettings[5];
            }

            // pad/kb states
            GamePadState padState = GamePad.GetState(ActiveControllerIndex);

            // after game over wait for the timer to run out, then return to the main menu
            if (gameEnded && GameState == GameState.Playing)
            {
                if (gameOverTimer > 0)
                {
                    // This counts down in milliseconds from the 60000 set in GameOver. The return
                    // to the menu happens on the frame the timer crosses zero.
                    gameOverTimer -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                    if (gameOverTimer <= 0)
                        ReturnToMainMenu();
                }
            }
            else if (gameWon && GameState == GameState.Playing)
            {
                gameWonScreen.Update(gameTime);
            }


            // if the game state is not main
            if (gameState != GameState.MainMenu)
            {
                // update the paused state, the whole pause game mechanic
                if (padState.Buttons.Start == ButtonState.Pressed &&
                    previousPadState.Buttons.Start == ButtonState.Released)
                {
                    // After game over, Start skips the rest of the 60 s timeout and returns to the
                    // menu.
                    if (gameEnded)
                    {
                        ReturnToMainMenu();
                    }
                    else
                    {
                        if (gameState == GameState.Playing && !gameWon)
                        {
                            gameState = GameState.Paused;
                            pauseMenu.Visible = true;
                            pauseMenu.Active = true;
                            pauseMenu.SelectedIndex = 0;
                        }
                        // Music is turned down while paused. OnResume restores maxVolume.
                        if (gameState == GameState.Paused)
                            musicInstance.Volume = 0.25f;
                    }
                }
            }

            elapsedTime += gameTime.ElapsedGameTime;

            UpdateFPS();
            // The camera follows the player this frame, and the frustum is updated from the same
            // view and projection.
            UpdateCamera();

            // put boss where it needs to be
            boss.Position = new Vector3(100, 100, player.Position.Z - (4000 - (currentLevel * 200)));

            // keyboard stuff
            KeyboardState keyState = Keyboard.GetState();
            
            // reset the chain when the player dies
            if (player.Dead || player.Dying)
            {
                // Dying clears the chain immediately. A pending combo cannot start a chaos shift
                // after death.
                comboTimer = 0;
                chain = 0;
                chaosMeter = 0;
            }

            // update combo timer
            if (GameState == GameState.Playing && comboTimer > 0 && !Level.Complete)
            {
                // The chain only ends when 1500 ms pass without a kill, because every kill resets
                // comboTimer. The countdown is frozen while the game is paused and after the level
                // is complete.
                comboTimer -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                // if the timer has gone to 0
                if (comboTimer <= 0)
                {
                    // update the chaos shift meter
                    if (chaosMeter > 1)
                    {
                        // a long enough chain starts the chaos shift
                        if (chaosMeter >= ChaosChain1)
                        {
                            // The chaos meter decides the length of the shift: 8 or more gives 5
                            // s, 16 or more gives 10 s, and 32 or more gives 15 s. A meter of
                            // exactly 1 skips the message and the longest-chain record.
                            if (chaosMeter >= ChaosChain3)
                                player.ChaosTimer.Start(15000);
                            else if (chaosMeter >= ChaosChain2)
                                player.ChaosTimer.Start(10000);
                            else
                                player.ChaosTimer.Start(5000);
                            SetInformation(chain + " Chain!\nCHAOS SHIFT!!!");
                        }
                        else
                        {
                            SetInformation(chain + " Chain!");
                        }

                        // remember the longest chain
                        Level.LongestChain = (int)Math.Max(Level.LongestChain, chain);
                    }

                    // reset the meter and chain
                    chain = 0;
                    chaosMeter = 0;
                }
            }

            // collision detection
            UpdateCollisionDetection(gameTime);

            // update this current level
            levels[currentLevel].Update(gameTime);

            // update the score
            UpdateScore();

            // the level is running
            if (playState == PlayState.Playing)
            {
                // delayed particle explosion
                for (int i = delayedExplosions.Count - 1; i >= 0; i--)
                {
                    // Each entry is rebuilt with the reduced delay instead of being changed in
                    // place. An explosion fires once its delay reaches 0 or less.
                    delayedExplosions[i] = new Explosion(
                        delayedExplosions[i].Delay - (float)gameTime.ElapsedGameTime.TotalMilliseconds,
                        delayedExplosions[i].Position,
                        delayedExplosions[i].Color,
                        delayedExplosions[i].Size);
                    if (delayedExplosions[i].Delay <= 0)
                    {
                        // play it
                        PlayExplosion(delayedExplosions[i].Position, 0, delayedExplosions[i].Color, delayedExplosions[i].Size);
                        // remove it
                        delayedExplosions.RemoveAt(i);
                    }                        
                }

                // if the level is completed, do a countdown then advance
                if (Level.Complete && !gameWon && !gameEnded && !levelEndBuffer.Running)
                {
                    // pause the chaos shift
                    player.ChaosTimer.Paused = true; 
						
                    musicInstance.Stop();
                    gameOverMusicInstance.Stop();

                    // show that the level is complete
                    hud.SetInformation("Level " + (currentLevel + 1) + " Complete!", 2000);
                    levelEndBuffer.Start(2000);
                    if (musicEnabled)
                        levelFinishedSound.Play();
                }
                else if (Level.Complete && !gameEnded && !gameWon)
                {
                    // camera zoom out
                    levelEndBuffer.Update(gameTime);
                    // Current/Length goes from 0 to 1 over the 2000 ms buffer, moving the camera
                    // from the base offset to the wide summary view.
                    cameraOffset = Vector3.Lerp(baseCameraOffset, new Vector3(10, 5, -10), levelEndBuffer.Current / levelEndBuffer.Length);
                    lookAtOffset = Vector3.Lerp(baseLookAtOffset, new Vector3(0, 4, 0), levelEndBuffer.Current / levelEndBuffer.Length);

                    // when the countdown is over
                    if (!levelEndBuffer.Running)
                    {
                        // show the summary screen
                        ShowSummary();                        
                    }
                }
            }
            else if (playState == PlayState.Summary)
            {
                // look for a press to continue
                if (padState.Buttons.B == ButtonState.Pressed &&
                    previousPadState.Buttons.B == ButtonState.Released && !levelStartBuffer.Running)
                {
                    // clear the summary
                    for (int i = 0; i < 10; i++)
                        hud.SetInformationLine(string.Empty, i);

                    // if the last level is done, show the game won screen
                    if (currentLevel == finalLevel && !gameWon)
                    {
                        StartGameWon();
                        return;
                    }
                    else if (!gameWon)
                    {
                        // camera zoom in
                        levelStartBuffer.Start(1000);
                    }
                }
                // if were are running a level start buffer then go through buffering stuff
                else if (levelStartBuffer.Running)
                {
                    // update the timer
                    levelStartBuffer.Update(gameTime);
                    // update the camera
                    cameraOffset = Vector3.Lerp(new Vector3(10, 5, -10), baseCameraOffset, levelStartBuffer.Current / levelStartBuffer.Length);
                    lookAtOffset = Vector3.Lerp(new Vector3(0, 4, 0), baseLookAtOffset, levelStartBuffer.Current / levelStartBuffer.Length);

                    // advance the level, and warp out
                    if (!levelStartBuffer.Running)
                    {
                        AdvanceLevel();
                    }
                }
            }

            // update previous states to equal this state
            previousPadState = padState;
            previousKeyboardState = keyState;
        }

        /// <summary>
        /// Shows the statistics of the level
        /// </summary>
        private void ShowSummary()
        {
            // play the stats music
            if (musicEnabled) statMusicInstance.Play();

            // setup tallies for the Summary screen
            sbTotalShots.Set("TOTAL SHOTS..........");
            sbTotalShots.Append(Level.TotalShotsFired, 5, '.');
            hud.SetInformationLine(sbTotalShots.ToString(), 0);

            sbTotalHits.Set("TOTAL HITS............");
            sbTotalHits.Append(Level.TotalHits, 5, '.');
            sbTotalHits.Append(" (");
            if (this.Level.TotalShotsFired > 0)
                sbTotalHits.Append((100 * Level.TotalHits / Level.TotalShotsFired), 0);
            else sbTotalHits.Append(0, 0);
            sbTotalHits.Append("%)");
            hud.SetInformationLine(sbTotalHits.ToString(), 1);

            sbTotalKills.Set("TOTAL KILLED.........");
            sbTotalKills.Append(Level.TotalKilled, 5, '.');
            hud.SetInformationLine(sbTotalKills.ToString(), 2);

            sbTotalSquads.Set("TOTAL SQUADS KILLED.");
            sbTotalSquads.Append(Level.TotalSquadsKilled, 5, '.');
            hud.SetInformationLine(sbTotalSquads.ToString(), 3);

            sbTotalWaves.Set("TOTAL WAVES DESTROYED");
            sbTotalWaves.Append(Level.TotalWavesKilled, 5, '.');
            hud.SetInformationLine(sbTotalWaves.ToString(), 4);

            sbLongestChain.Set("LONGEST CHAIN......");
            sbLongestChain.Append(Level.LongestChain, 5, '.');
            hud.SetInformationLine(sbLongestChain.ToString(), 5);

            hud.SetInformationLine("Press the \"B\" button to continue", 7);
            playState = PlayState.Summary;
        }

        /// <summary>
        /// Fired when an enemy ship is killed of the squad
        /// </summary>
        /// <param name="value"></param>
        private void EnemyKilled(int value)
        {
            // update the chain and combo streak
            comboTimer = 1500;

            // during the chaos shift the meter fills at half speed
            if (this.Player.ChaosTimer.Running)
                chaosMeter += .5f;
            else chaosMeter += 1;

            chain += 1;

            // The kill value is multiplied by the chain length, counting this kill. For example,
            // an enemy with PowerRanking 3 is worth 15, so the fourth kill in a chain scores 60.
            this.Player.Score += value * (int)chain;
        }

        /// <summary>
        /// Do collision detection
        /// </summary>
        /// <param name="gameTime"></param>
        private void UpdateCollisionDetection(GameTime gameTime)
        {
            // if not playing dont need coll det
            if (GameState != GameState.Playing)
                return;

            // damage is only dealt while the level is running
            if (!Level.Complete)
            {
                // update the damage spheres
                for (int i = 0; i < damageSpheres.Count; i++)
                {
                    damageSpheres[i].Update(gameTime);
                    if (!damageSpheres[i].Dead)
                        DamageRadius(gameTime, damageSpheres[i].BoundingSphere, damageSpheres[i].Damage);
                }

                // get active lasers
                activeLasers.Clear();
                // A single list gathers base-weapon lasers and sub-weapon bullets, so both are
                // tested the same way.
                for (int i = 0; i < player.CurrentBaseWeapon.Lasers.Length; i++)
                {
                    if (player.CurrentBaseWeapon.Lasers[i] != null && !player.CurrentBaseWeapon.Lasers[i].Dead)
                        activeLasers.Add(player.CurrentBaseWeapon.Lasers[i]);
                }
                for (int i = 0; i < player.CurrentSubWeapon.Bullets.Length; i++)
                {
                    if (player.CurrentSubWeapon.Bullets[i] != null && !player.CurrentSubWeapon.Bullets[i].Dead)
                        activeLasers.Add(player.CurrentSubWeapon.Bullets[i]);
                }

                // go through the lasers, for those that are not null and dead, look through collisions
                for (int i = 0; i < activeLasers.Count; i++)
                {
                    Projectile laser = activeLasers[i];
                    if (laser != null)
                    {
                        if (!laser.Dead)
                        {
                            DoLaserCollision(laser, gameTime);
                        }
                    }
                }

                // player against the game objects
                collisionNodes.Clear();
                ocTree.GetCollisionNodes(player.BoundingSphere, collisionNodes);
                for (int i = 0; i < collisionNodes.Count; i++)
                {
                    for (int j = 0; j < collisionNodes[i].GameObjects.Count; j++)
                    {
                        GameObject obj = collisionNodes[i].GameObjects[j];
                        if (!obj.Dead)
                        {
                            if (obj.BoundingSphere.Intersects(player.BoundingSphere))
                            {
                                // player rammed an asteroid
                                if (obj is Asteroid)
                                {
                                    // Ramming an asteroid costs HP equal to its scale rounded up,
                                    // for example 3 for a scale of 2.1. The asteroid is then
                                    // destroyed with 5000 damage, and GiveEnabled is cleared
                                    // first.
                                    player.TakeDamage(gameTime, (int)Math.Ceiling(obj.Scale));
                                    obj.GiveEnabled = false;
                                    obj.TakeDamage(gameTime, 5000);
                                }
                                // player rammed an enemy or a satellite
                                else if (obj is Enemy || obj is Satellite)
                                {
                                    player.TakeDamage(gameTime, 15);
                                    obj.GiveEnabled = false;
                                    obj.TakeDamage(gameTime, 5000);
                                }
                                // player touched a mine
                                else if (obj is Mine)
                                {
                                    Mine mine = (Mine)obj;
                                    // The bounding check is repeated here. Detonate(0) makes the
                                    // mine go off at once on contact.
                                    if (!mine.Exploding && mine.BoundingSphere.Intersects(player.BoundingSphere))
                                        mine.Detonate(0);
                                }

                                // This break leaves only the inner loop. At most one object per
                                // node can hit the player each frame.
                                break;
                            }
                        }
                    }
                }

                // enemy lasers hitting the player
                for (int i = 0; i < enemyLasers.Lasers.Length; i++)
                {
                    if (enemyLasers.Lasers[i] != null && !enemyLasers.Lasers[i].Dead)
                    {
                        if (enemyLasers.Lasers[i].BoundingBox.Intersects(player.BoundingSphere))
                        {
                            player.TakeDamage(gameTime, (int)(5 * enemyLasers.Lasers[i].DamageMultiplier));
                            enemyLasers.Lasers[i].Destroy();
                        }
                    }
                }

                // boss lightning hitting the player
                for (int i = 0; i < enemyLightning.Lasers.Length; i++)
                {
                    if (enemyLightning.Lasers[i] != null && !enemyLightning.Lasers[i].Dead)
                    {
                        if (enemyLightning.Lasers[i].BoundingBox.Intersects(player.BoundingSphere))
                        {
                            player.TakeDamage(gameTime, (int)(5 * enemyLightning.Lasers[i].DamageMultiplier));
                            enemyLightning.Lasers[i].Destroy();
                        }
                    }
                }

                // enemy rockets hitting the player
                for (int i = 0; i < enemyRockets.Bullets.Length; i++)
                {
                    if (enemyRockets.Bullets[i] != null && !enemyRockets.Bullets[i].Dead)
                    {
                        if (enemyRockets.Bullets[i].BoundingBox.Intersects(player.BoundingSphere))
                        {
                            player.TakeDamage(gameTime, (int)enemyRockets.Bullets[i].Damage);
                            enemyRockets.Bullets[i].Destroy();
                        }
                    }
                }

                // bullets hitting the player
                for (int i = 0; i < bulletEmitter.Lasers.Length; i++)
                {
                    if (bulletEmitter.Lasers[i] != null && !bulletEmitter.Lasers[i].Dead)
                    {
                        if (bulletEmitter.Lasers[i].BoundingBox.Intersects(player.BoundingSphere))
                        {
                            player.TakeDamage(gameTime, (int)(5 * bulletEmitter.Lasers[i].DamageMultiplier));
                            bulletEmitter.Lasers[i].Destroy();
                        }
                    }
                }
            }

            // check for pickups
            for (int i = 0; i < healthPickups.Length; i++)
            {
                if (healthPickups[i].Active)
                {
                    if (healthPickups[i].BoundingSphere.Intersects(player.BoundingSphere))
                    {
                        player.Heal(gameTime, healthPickups[i].HealAmount);
                        healthPickups[i].Active = false;
                    }
                }
            }

            // life pickups
            for (int i = 0; i < lifePickups.Length; i++)
            {
                if (lifePickups[i].Active)
                {
                    if (lifePickups[i].BoundingSphere.Intersects(player.BoundingSphere))
                    {
                        lives += 1;
                        player.PickupLife(gameTime);
                        lifePickups[i].Active = false;
                        UpdateLivesString();
                    }
                }
            }

            // weapon pickups, they move toward the player when near
            for (int i = 0; i < baseWeaponPickups.Length; i++)
            {
                if (baseWeaponPickups[i].Active)
                {
                    if (baseWeaponPickups[i].BoundingSphere.Intersects(player.BoundingSphere))
                    {
                        player.UpdateBaseWeapon(baseWeaponPickups[i].WeaponType);
                        baseWeaponPickups[i].Active = false;
                    }
                    else if (baseWeaponPickups[i].Active)
                    {
                        if (baseWeaponPickups[i].AttractionSphere.Intersects(player.BoundingSphere))
                        {
                            baseWeaponPickups[i].MoveTowardPlayer();
                        }
                    }
                }
            }

            for (int i = 0; i < subWeaponPickups.Length; i++)
            {
                if (subWeaponPickups[i].Active)
                {
                    if (subWeaponPickups[i].BoundingSphere.Intersects(player.BoundingSphere))
                    {
                        player.UpdateSubWeapon(subWeaponPickups[i].SubWeaponType);
                        subWeaponPickups[i].Active = false;
                    }
                    else if (subWeaponPickups[i].Active)
                    {
                        if (subWeaponPickups[i].AttractionSphere.Intersects(player.BoundingSphere))
                        {
                            subWeaponPickups[i].MoveTowardPlayer();
                        }
                    }
                }
            }

            // check to explode and detonate some mines
            Mine currentMine;
            for (int i = 0; i < mines.Count; i++)
            {
                currentMine = mines[i];

                // only live mines detonate
                if (!currentMine.Dead)
                {
                    // if the mine isnt already exploding, check whether the player is in its detonation sphere
                    if (!currentMine.Exploding)
                    {
                        if (currentMine.DetonationSphere.Intersects(player.BoundingSphere))
                        {
                            // The player is inside the detonation sphere, so the mine is set to
                            // explode after 1250 ms. continue skips the explosion check in this
                            // frame.
                            currentMine.Detonate(1250);
                            continue;
                        }
                    }
                    // check for the player being in teh explosion
                    if (currentMine.Exploding)
                    {
                        if (currentMine.ExplosionSphere.Intersects(player.BoundingSphere))
                        {
                            // The explosion does 1 HP per frame while the player is inside it, so
                            // the damage depends on frame rate.
                            player.TakeDamage(gameTime, 1);
                        }
                    }                   
                }
            }

            // the final boss clears the asteroids in its way
            if (Level is BossLevel1)
            {
                BossLevel1 level = (BossLevel1)Level;
                for (int j = 0; j < level.Bosses.Length; j++)
                {
                    if (level.Bosses[j] is FinalBoss)
                    {
                        collisionNodes.Clear();
                        ocTree.GetCollisionNodes(level.Bosses[j].BoundingSphere, collisionNodes);
                        for (int i = 0; i < collisionNodes.Count; i++)
                        {
                            for (int k = 0; k < collisionNodes[i].GameObjects.Count; k++)
                            {
                                GameObject obj = collisionNodes[i].GameObjects[k];
                                if (!(obj is Enemy) && !obj.Dead)
                                {
                                    if (level.Bosses[j].BoundingSphere.Contains(obj.BoundingSphere) !=
                                        ContainmentType.Disjoint)
                                    {
                                        if (obj is Asteroid)
                                        {
                                            // Asteroids in front of the final boss are respawned
                                            // instead of damaged. This clears its path without
                                            // making an explosion.
                                            if (obj.BoundingSphere.Center.Z < level.Bosses[j].BoundingSphere.Center.Z)
                                                ((Asteroid)(obj)).Respawn();
                                            else
                                                obj.TakeDamage(gameTime, 1);
                                        }
                                        // Only the first overlapping non-enemy object in each node
                                        // is handled per frame.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Damages every game object inside the damage sphere
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="damageSphere"></param>
        /// <param name="damage"></param>
        public void DamageRadius(GameTime gameTime, BoundingSphere damageSphere, float damage)
        {
            collisionNodes.Clear();
            ocTree.GetCollisionNodes(damageSphere, collisionNodes);
            for (int i = 0; i < collisionNodes.Count; i++)
            {
                for (int j = 0; j < collisionNodes[i].GameObjects.Count; j++)
                {
                    GameObject obj = collisionNodes[i].GameObjects[j];
                    if (!obj.Dead)
                    {
                        if (obj.BoundingSphere.Intersects(damageSphere))
                        {
                            // bosses take no radius damage
                            if (!(obj is Boss))
                            {
                                // if its an asteroid dont blow it up tho
                                if (obj is Asteroid)
                                {
                                    ((Asteroid)(obj)).TakeDamageNoExplode(gameTime, (int)damage);
                                }
                                else
                                {
                                    obj.TakeDamage(gameTime, (int)damage);
                                }
                            }

                            // if it was killed as a result of this damage then count the kill
                            if (obj.Dead)
                            {
                                if (obj is Enemy)
                                {
                                    Enemy enemy = (Enemy)obj;

                                    // count the kill
                                    Level.TotalKilled += 1;
                                    // A radius kill counts toward the chain just like a direct
                                    // hit.
                                    EnemyKilled(enemy.Settings.PowerRanking * 5);

                                    // update the squad
                                    if (enemy.Squad != null)
                                        enemy.Squad.EnemiesPlayerKilled += 1;
                                }
                                else if (obj is Satellite)
                                {
                                    Satellite sat = (Satellite)obj;
                                    // A satellite or mine killed here is respawned at once and
                                    // scored at a fixed value of 10.
                                    if (sat.Dead)
                                    {
                                        sat.Respawn();
                                        EnemyKilled(10);
                                    }
                                }
                                else if (obj is Mine)
                                {
                                    Mine mine = (Mine)obj;
                                    mine.Respawn();
                                    EnemyKilled(10);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks for a laser hitting a game object
        /// </summary>
        /// <param name="laser">laser projectile</param>
        /// <param name="gameTime">game time</param>
        protected void DoLaserCollision(Projectile laser, GameTime gameTime)
        {
            collisionNodes.Clear();
            ocTree.GetCollisionNodes(laser.BoundingBox, collisionNodes);
            for (int i = 0; i < collisionNodes.Count; i++)
            {
                for (int j = 0; j < collisionNodes[i].GameObjects.Count; j++)
                {
                    GameObject obj = collisionNodes[i].GameObjects[j];
                    if (!obj.Dead)
                    {
                        if (obj.BoundingSphere.Intersects(laser.BoundingBox))
                        {
                            // count the hit
                            Level.TotalHits += 1;
                            
                            // destroy the laser
                            laser.Destroy();

                            // grenades explode, other projectiles damage the object
                            if (laser.Grenade)
                                player.ExplodeGrenade(gameTime);
                            else
                                obj.TakeDamage(gameTime, (int)laser.Damage);

                            // if the object was killed and an enemy then make sure the enemy and squad
                            // unlinked so the squad will increment its timer
                            if (obj.Dead)
                            {
                                if (obj is Enemy)
                                {
                                    Enemy enemy = (Enemy)obj;

                                    // count the kill
                                    Level.TotalKilled += 1;
                                    EnemyKilled(enemy.Settings.PowerRanking * 5);

                                    // update the squad
                                    if (enemy.Squad != null)
                                    {
                                        enemy.Squad.EnemiesPlayerKilled += 1;
                                        // Bumping the squad's count is what lets the squad see the
                                        // kill.
                                        return;
                                    }

                                }
                                else if (obj is Satellite)
                                {
                                    Satellite sat = (Satellite)obj;
                                    if (sat.Dead)
                                    {
                                        sat.Respawn();
                                        EnemyKilled(10);
                                        return;
                                    }
                                }
                                else if (obj is Mine)
                                {
                                    Mine mine = (Mine)obj;
                                    mine.Respawn();
                                    EnemyKilled(10);
                                }
                            }
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the closest enemy to the supplied position for targetting
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        public Enemy GetClosestEnemy(Vector3 position)
        {
            float closestDist = float.MaxValue;
            Enemy closestEnemy = null;

            for (int i = 0; i < enemies.Count; i++)
            {
                // Only enemies at least 10 units further down the -Z axis than the position count.
                // Enemies level with or behind the shooter are never targeted. Returns null if
                // none qualify.
                if (!enemies[i].Dead && enemies[i].BoundingSphere.Center.Z + 10 < position.Z)
                {
                    float distance = (enemies[i].BoundingSphere.Center - position).Length();
                    if (distance < closestDist)
                    {
                        closestDist = distance;
                        closestEnemy = enemies[i];
                    }
                }
            }
            return closestEnemy;
        }

        /// <summary>
        /// Gets the color scheme based on the current level
        /// </summary>
        /// <returns></returns>
        public ColorScheme GetColorScheme()
        {
            // Boss levels (indices 3, 7, 11, ...) use Triad. The others cast currentLevel % 4 to
            // the enum, which gives only the values 0 to 2 here.
            if ((currentLevel + 1) % 4 == 0)
                return ColorScheme.Triad;
            else
                return (ColorScheme)(currentLevel % 4);
        }

        /// <summary>
        /// Advances to the next level
        /// </summary>
        private void AdvanceLevel()
        {
            // stop the stats music
            if (statMusicInstance.State == SoundState.Playing)
                statMusicInstance.Stop();

            // reset the offset
            cameraOffset = baseCameraOffset;
            lookAtOffset = baseLookAtOffset;

            // the trial ends after the third level
            if (currentLevel == 2 && Guide.IsTrialMode)
            {
                EndTrial();
                return;
            }

            // From here on, currentLevel indexes both levels and all per-level values. It must
            // stay below levels.Length.
            currentLevel++;
            playState = PlayState.Playing;
            hud.Level = (currentLevel + 1).ToString();
            levelEndBuffer.Stop();

            // Satellites and mines grow by one for every four levels, with a bonus of one each
            // after the opening levels. For example, index 5 gives floor(6/4) = 1, plus 1 = 2
            // satellites, and 1 + 1 = 2 field mines. Field mines are capped at layMineStartIndex.
            int numSatellites = (int)Math.Floor((float)(currentLevel + 1) / 4);
            int numMines = Math.Min(layMineStartIndex, (int)Math.Floor((float)(currentLevel + 1) / 4));

            if (currentLevel > 0)
                numMines += 1;

            if (currentLevel > 1)
                numSatellites += 1;

            // update colorshift values
            for (int i = 0; i < enemies.Count; i++)
            {
                enemies[i].HueShift = GetHueShift(currentLevel);
                enemies[i].ColorScheme = GetColorScheme();
                enemies[i].UpdateContent();
            }
            for (int i = 0; i < satellites.Count; i++)
            {
                satellites[i].HueShift = GetHueShift(currentLevel + 4);
                satellites[i].ColorScheme = GetColorScheme();
                satellites[i].UpdateContent();

                if (i < numSatellites)
                    satellites[i].Enabled = true;
                else
                    satellites[i].Enabled = false;
            }
            for (int i = 0; i < mines.Count; i++)
            {
                mines[i].HueShift = GetHueShift(currentLevel + 4);
                mines[i].ColorScheme = GetColorScheme();
                mines[i].UpdateContent();

                // Only the first numMines entries are enabled. This keeps the laid mines, which
                // start at layMineStartIndex, disabled until LayMine uses them, as long as
                // numMines stays at most 15 after the +1.
                if (i < numMines)
                    mines[i].Enabled = true;
                else
                    mines[i].Enabled = false;
            }

            // Initalize the level (spawns the squads mostly, boss levels are special)
            levels[currentLevel].Load();

            // pick the music for the level
            string musicString = "BattleMusic03";
            if (Level is BossLevel1)
            {
                if (currentLevel == finalLevel)
                    musicString = "CSFinalBoss";
                else
                    musicString = "BossMusic";

                // prevent the boss from updating and turn off the mine layer
                Components.Remove(boss);
                mineLayer.Spawn();
                mineLayer.Enabled = false;
            }
            else
            {
                // Non-boss levels alternate between two music tracks by level parity.
                if (currentLevel % 2 == 1)
                    musicString = "title";

                // allow update of mine layer
                mineLayer.Enabled = true;
                mineLayer.HueShift = GetHueShift(currentLevel);
                mineLayer.ColorScheme = GetColorScheme();
                mineLayer.UpdateContent();
            }

            // load the music
            music = Content.Load<SoundEffect>(musicString);
            musicInstance = music.CreateInstance();
            musicInstance.IsLooped = true;
            musicInstance.Volume = maxVolume;

            // play the music
            if (musicEnabled) musicInstance.Play();

            // change the background texture
            if (currentLevel % 9 == 0)
                skybox.ChangeTexture("space01", 5000);
            else if (currentLevel % 9 == 1)
                skybox.ChangeTexture("space02", 5000);
            else if (currentLevel % 9 == 2)
                skybox.ChangeTexture("space03", 5000);
            else if (currentLevel % 9 == 3)
                skybox.ChangeTexture("space04", 5000);
            else if (currentLevel % 9 == 4)
                skybox.ChangeTexture("space05", 5000);
            else if (currentLevel % 9 == 5)
                skybox.ChangeTexture("space06", 5000);
            else if (currentLevel % 9 == 6)
                skybox.ChangeTexture("space07", 5000);
            else if (currentLevel % 9 == 7)
                skybox.ChangeTexture("space08", 5000);
            else
                skybox.ChangeTexture("space09", 5000);

            // get ready message and a short invincibility
            hud.SetInformation("GET READY!", 2000);
            // This matches the 2000 ms GET READY message, so the player cannot be hit while the
            // message is shown.
            player.StartInvincibility(2000);
        }

		///<summary>
		/// Main game draw
		///</summary>
        protected override void Draw(GameTime gameTime)
        {
            // tracking FPS
            frames++;

            GraphicsDevice.Clear(Color.Black);

            // splash screen has its own draw method
            if (splashTimer.Running)
                splashScreen.Draw(gameTime);

            // if game is won the only draw is this screen
            if (gameWon)
            {
                gameWonScreen.Draw(gameTime);
                return;
            }

            // draw the game stuff
            GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            GraphicsDevice.RenderState.DepthBufferEnable = true;

            // draw the damage spheres
            for (int i = 0; i < damageSpheres.Count; i++)
            {
                if (!damageSpheres[i].Dead)
                    damageSpheres[i].Draw();
            }

            // call the parent for other drawable xna stuff
            base.Draw(gameTime);

            // here for debug stuff if need be
            DrawBoundingBox(debugBoundingBox, Color.White);

            // if the help is showing then use the help screen draw method
            if (helpScreen.Visible)
            {
                helpScreen.Draw(gameTime);
            }
        }

		#region  waves and enemy setup
        /// <summary>
        /// Defines the list of formation patterns used by the squads
        /// </summary>
        private void CreateFormationPatterns()
        {
            formationPatterns = new FormationPattern[11];
            formationPatterns[0] = new FormationPattern(PatternRepeatType.Tile, new int[] { 3 }, true);
            formationPatterns[1] = new FormationPattern(PatternRepeatType.Tile, new int[] { 3, 4 }, false);
            formationPatterns[2] = new FormationPattern(PatternRepeatType.Tile, new int[] { 4 }, true);
            formationPatterns[3] = new FormationPattern(PatternRepeatType.Mirror, new int[] { 3, 4, 6 }, false);
            formationPatterns[4] = new FormationPattern(PatternRepeatType.Tile, new int[] { 4, 6 }, false);
            formationPatterns[5] = new FormationPattern(PatternRepeatType.Tile, new int[] { 6 }, true);
            formationPatterns[6] = new FormationPattern(PatternRepeatType.Mirror, new int[] { 2, 3, 4 }, false);
            formationPatterns[7] = new FormationPattern(PatternRepeatType.Tile, new int[] { 2, 4 }, false);
            formationPatterns[8] = new FormationPattern(PatternRepeatType.Tile, new int[] { 3, 6 }, false);
            formationPatterns[9] = new FormationPattern(PatternRepeatType.Tile, new int[] { 2 }, true);
            formationPatterns[10] = new FormationPattern(PatternRepeatType.Tile, new int[] { -1 }, false);
        }

		/// <summary>
		/// Defines all of the Enemy presets (which model to use, and their shooting damage, health, scale among other things)
		/// </summary>
        void CreateEnemySettings()
        {
            enemySettings = new EnemySettings[6];
            enemySettings[0] = new EnemySettings(2, "Ship02", 4, 400, 1, 10, 100, 30, .1f, true, true);
            enemySettings[1] = new EnemySettings(3, "Ship03", 1, 150, .25f, 10, 100, 5, .05f, true, true);
            enemySettings[2] = new EnemySettings(4, "Ship04", 2, 250, .5f, 10, 100, 10, .07f, true, true);
            enemySettings[3] = new EnemySettings(6, "Ship06", 2, 250, .5f, 10, 100, 20, .07f, true, true);
            enemySettings[4] = new EnemySettings(5, "Ship05", 10, 250, 1, 50, 100, 5000, .05f, true, true);
            enemySettings[5] = new EnemySettings(7, "Ship07", 10, 250, 3, 25, 100, 1000, .05f, true, true);
        }
		#endregion
        
        /// <summary>
        /// Draws a boundingbox that embodies the argument object (used only for debug mode)
        /// </summary>
        /// <param name="boundingBox"></param>
        /// <param name="objectColor"></param>
        public void DrawBoundingBox(BoundingBox boundingBox, Color objectColor)
        {
        }

        #region enemy creation
        /// <summary>
        /// Creates an enemy with the specified filter
        /// </summary>
        /// <param name="IDFilter"></param>
        /// <returns></returns>
        private Enemy CreateEnemy(int IDFilter)
        {
            Enemy newEnemy = new Enemy(this);
            if (IDFilter < 0)
            {
                // Pool enemies with no filter take one of the first four settings. Indices 4 and 5
                // are kept for the boss and the mine layer.
                int settingIndex = Random.Next() % 4;
                newEnemy.Settings = enemySettings[settingIndex];
            }
            else
            {
                // If no setting has the requested ID, the enemy keeps its default Settings.
                for (int i = 0; i < enemySettings.Length; i++)
                {
                    if (enemySettings[i].ID == IDFilter)
                        {
                            newEnemy.Settings = enemySettings[i];
                            break;
                        }
                }
            }
            newEnemy.ColorScheme = GetColorScheme();
            newEnemy.HueShift = GetHueShift(currentLevel);
            Components.Add(newEnemy);
            return newEnemy;
        }

        /// <summary>
        /// Creates the minelayer ship
        /// </summary>
        private void CreateMineLayer()
        {
            mineLayer = new MineLayer(this);
            // The mine layer uses settings index 5.
            mineLayer.Settings = enemySettings[5];
            mineLayer.ColorScheme = GetColorScheme();
            mineLayer.HueShift = GetHueShift(currentLevel);
            Components.Add(mineLayer);
            mineLayer.Spawn();
        }
        #endregion

        /// <summary>
        /// After updating the lives count, set up the string for display
        /// </summary>
        public void UpdateLivesString()
        {
            hud.SetInformation("Lives :" + lives, 3000);
            hud.Lives = "x" + lives;
        }

        /// <summary>
        /// Called when the player has died
        /// </summary>
        public void PlayerDied()
        {
            for (int i = 0; i < 10; i++)
                hud.SetInformationLine(string.Empty, i);
            lives -= 1;
            // Lives are checked for exactly 0 after the decrement. Each death triggers this once.
            if (lives == 0)
                GameOver();
            else
            {
                UpdateLivesString();
                Player.Respawn();
            }
        }

        /// <summary>
        /// Called when the player gets to the end of the trial mode
        /// </summary>
        private void EndTrial()
        {

            try
            {

                if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
                    Guide.BeginShowMessageBox("Trial", trialBlurb2, new string[] { "Ok" }, 0, MessageBoxIcon.None, null, null);
            }
            catch (Exception e)
            {
                string g = e.Message;
            }
            player.End();
            gameEnded = true;
            levels[currentLevel].End();
            statMusicInstance.Stop();
            musicInstance.Stop();
            ReturnToMainMenu();
        }

		///<summary>
		///if the player loses all their lives 
		///</summary>
        private void GameOver()
        {
            player.End();
            gameEnded = true;
            levels[currentLevel].End();
            hud.SetInformation("Game Over", int.MaxValue);

            // add the players score to the rankings
            try
            {
                // Any failure, such as no signed-in gamer on that pad, skips the high score
                // silently.
                scoreData.Add(new Score(Gamer.SignedInGamers[activeControllerIndex].Gamertag, Player.Score, DateTime.Now));
            }
            catch (Exception)
            {
            }

            statMusicInstance.Stop();
            musicInstance.Stop();
            if (musicEnabled)
                gameOverMusicInstance.Play();
            // Scores are saved only through the storage selector. If the Guide is already visible,
            // nothing is saved this time.
            BeginSave();
            // This is in milliseconds, so the game returns to the menu after 60 s unless Start is
            // pressed.
            gameOverTimer = 60000f;
        }

		///<summary>
		///when the player wins the game
		///</summary> 
        private void StartGameWon()
        {
            Level.End();
            player.End();
            gameWon = true;
            gameWonScreen.Start();

            // add the players score to the rankings
            try
            {
                scoreData.Add(new Score(Gamer.SignedInGamers[activeControllerIndex].Gamertag, Player.Score, DateTime.Now));
            }
            catch (Exception)
            {
            }
            statMusicInstance.Stop();
            musicInstance.Stop();
            gameWonMusicInstance.Play();
        }

        /// <summary>
        /// Loads the scores from teh StorageDevice
        /// </summary>
        /// <param name="storageDevice"></param>
        private void LoadGame(StorageDevice storageDevice)
        {
            // Open a storage container 
            StorageContainer container = storageDevice.OpenContainer("ChaosShift");

            string filename = Path.Combine(container.Path, "score0001.sav");

            // Check to see whether the save exists
            if (File.Exists(filename))
            {
                bool invalidSave = false;
                
                // Open the file
                FileStream fileStream = File.Open(filename, FileMode.Open);

                XmlSerializer serializer = new XmlSerializer(typeof(ScoreData));
                try
                {
                    // A file that fails to read is deleted, and scoreData keeps its earlier
                    // contents.
                    scoreData = (ScoreData)serializer.Deserialize(fileStream);
                }
                catch (Exception)
                {
                    invalidSave = true;
                }
                fileStream.Close();

                // an invalid save is deleted
                if (invalidSave)
                {
                    try
                    {
                        File.Delete(filename);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // Close the container
            container.Dispose();
        }

		/// <summary>
		/// Begins Loading the game context from the storage device
		/// </summary>
        private void BeginLoad()
        {
            try
            {
                if (!Guide.IsVisible)
                {
                    Guide.BeginShowStorageDeviceSelector(FindStorageDevice, "loadRequest");
                }
            }
            catch (Exception)
            {
            }
        }

		///<summary>
		/// Called at game over to save the scores to the storage device
		///</summary> 
        public void BeginSave()
        {
            try
            {
                if (!Guide.IsVisible)
                {
                    Guide.BeginShowStorageDeviceSelector(FindStorageDevice, "saveRequest");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Activates the selected storage device to use for Saving or loading
        /// </summary>
        /// <param name="result"></param>
        private void FindStorageDevice(IAsyncResult result)
        {
            try
            {
                StorageDevice device = Guide.EndShowStorageDeviceSelector(result);

                // Check for valid storage device
                if (device != null)
                {
                    // If device handle is recognized, save the data
                    if (result.AsyncState == "saveRequest")
                    {
                            SaveGame(device);
                    }
                    else if (result.AsyncState == "loadRequest")
                    {
                            LoadGame(device);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

		///<summary>
		///saves the scores to the storage device
		///</summary> 
        private void SaveGame(StorageDevice storageDevice)
        {
            // Open a storage container 
            StorageContainer container = storageDevice.OpenContainer("ChaosShift");

            // Get the path of the save game
            string filename = Path.Combine(container.Path, "score0001.sav");

            try
            {
                // Open the file
                FileStream fileStream = File.Open(filename, FileMode.Create);
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(ScoreData));
                    serializer.Serialize(fileStream, scoreData);
                }
                finally
                {
                    fileStream.Close();
                }
            }
            finally
            {
                // Close the container
                container.Dispose();
            }
        }

        public void AddDamageSphere(int damage, BoundingSphere boundingSphere, float lifeSpan)
        {
            // Dead spheres are reused first. The list only grows when every sphere is live.
            for (int i = 0; i < damageSpheres.Count; i++)
                if (damageSpheres[i].Dead)
                    {
                        damageSpheres[i].Spawn(damage, boundingSphere, lifeSpan);
                        return;
                    }
            damageSpheres.Add(new DamageSphere());
            damageSpheres[damageSpheres.Count-1].Initialize(this);
            damageSpheres[damageSpheres.Count-1].Spawn(damage, boundingSphere, lifeSpan);
        }

        /// <summary>
        /// Gets an enemy from the pool that matches the filter
        /// </summary>
        /// <param name="maxPower">maximum power</param>
        /// <param name="IDFilter">equals ID</param>
        /// <returns>enemy object reference or null</returns>
        public Enemy GetEnemy(int maxPower, int IDFilter)
        {
            for (int i = 0; i < enemies.Count; i++)
            {
                // Only dead enemies with PowerRanking at or below maxPower are reused. When none
                // qualifies, the pool grows by one enemy.
                if (enemies[i].State == EnemyState.Dead && enemies[i].Settings.PowerRanking <= maxPower)
                {
                    // if we don't care about the ID filter or the ID filter matches the one we want
                    if (IDFilter < 0 || enemies[i].Settings.ID == IDFilter)
                        return enemies[i];
                }
            }

            // if we don't have a match then make new dude and return em
            enemies.Add(CreateEnemy(IDFilter));
            return enemies[enemies.Count - 1];
        }

        /// <summary>
        /// Disables all squads
        /// </summary>
        public void ResetSquads()
        {
            for (int i = 0; i < squads.Count; i++)
            {
                squads[i].Enabled = false;
            }
        }

        /// <summary>
        /// Gets the squad specified
        /// </summary>
        /// <param name="squadNumber"></param>
        /// <returns></returns>
        public Squad.Squad GetSquad(int squadNumber)
        {
            // squadNumber is 1-based. At most one squad is added per call, so a caller must not
            // ask for more than Count + 1.
            if (squads.Count < squadNumber)
            {
                squads.Add(new Squad.Squad(this));
                Components.Add(squads[squadNumber - 1]);
            }

            return squads[squadNumber - 1];
        }

        /// <summary>
        /// Sets the informational string on our HUD
        /// </summary>
        /// <param name="information"></param>
        public void SetInformation(string information)
        {
            hud.SetInformation(information, 3000);
        }

        /// <summary>
        /// Lays a mine based on the MineLayer's instructions
        /// </summary>
        /// <param name="position"></param>
        public void LayMine(Vector3 position)
        {
            // Only mines from layMineStartIndex up are laid. These are the 30 mines with
            // AutoRespawn turned off. If all of them are in use, no mine is laid.
            for (int i = layMineStartIndex; i < mines.Count; i++)
            {
                if (mines[i].Dead)
                {
                    mines[i].Respawn();
                    mines[i].Enabled = true;
                    mines[i].Position = position;
                    return;
                }
            }
        }

        /// <summary>
        /// Plays the explosion sound
        /// </summary>
        public void PlayExplosion(Vector3 position, float delay)
        {
            PlayExplosion(position, delay, new Color(255, 153, 51), 1f);
        }

        /// <summary>
        /// Plays the explosion sound
        /// </summary>
        public void PlayExplosion(Vector3 position, float delay, Color color, float size)
        {
            // A positive delay only queues the explosion. Update calls this again with a delay of
            // 0 once the time runs out.
            if (delay > 0)
            {
                delayedExplosions.Add(new Explosion(delay, position, color, size));
                return;
            }

            // the explosion uses the specified values and then is told to respond
            explosions[currentExplosion].BaseSize = 50 * size;
            explosions[currentExplosion].SizeVariance = 10 * size;
            explosions[currentExplosion].BaseMaxAge = (int)(500 * size);
            explosions[currentExplosion].MaxAgeVariance = (int)(100 * size);
            explosions[currentExplosion].Speed = 5 * size;
            explosions[currentExplosion].Color = color;
            explosions[currentExplosion].Delay = delay;
            explosions[currentExplosion].Enabled = true;
            explosions[currentExplosion].Position = position;
            explosions[currentExplosion].Respawn();
            // There are 20 explosion emitters used in a ring. A 21st explosion in quick succession
            // restarts the oldest one.
            currentExplosion = (currentExplosion + 1) % maxExplosions;
            // There are three sound instances, used in turn. A slot that is still playing is
            // skipped rather than restarted, so a burst of more than three explosions plays fewer
            // sounds.
            if (explosionSoundInstance[explosionSoundIndex].State != SoundState.Playing)
                explosionSoundInstance[explosionSoundIndex].Play();
            explosionSoundIndex = (explosionSoundIndex + 1) % 3;
        }

        public void SpawnHealthPickup(Vector3 position, float scale, int amount)
        {
            // The pickup pools are rings. Spawning past the pool size reuses the oldest pickup,
            // even if it is still active.
            healthPickups[addHealthPickupIndex].Spawn(position, scale, amount);
            // clock around to the next spot
            addHealthPickupIndex = (addHealthPickupIndex + 1) % maxHealthPickups;
        }

        /// <summary>
        /// Adds a life pickup at the position specified
        /// </summary> 
        public void SpawnLifePickup(Vector3 position)
        {
            lifePickups[addLifePickupIndex].Spawn(position);
            // clock around to the next spot
            addLifePickupIndex = (addLifePickupIndex + 1) % maxLifePickups;
        }

        /// <summary>
        /// Adds a base weapon pickup at the position specified, 
        /// </summary>
        public BaseWeaponPickup SpawnBaseWeaponPickup(Vector3 position, int typeFilter)
        {
            // In trial mode only base weapon type 0 is spawned.
            if (Guide.IsTrialMode)
                typeFilter = 0;

            baseWeaponPickups[addBaseWeaponPickupIndex].Spawn(position, typeFilter);

            BaseWeaponPickup ret = baseWeaponPickups[addBaseWeaponPickupIndex];

            addBaseWeaponPickupIndex = (addBaseWeaponPickupIndex + 1) % maxBaseWeaponPickups;

            return ret;
        }

        public void SpawnSubWeaponPickup(Vector3 position)
        {
            // In trial mode no sub-weapon pickups appear.
            if (Guide.IsTrialMode)
                return;

            subWeaponPickups[addSubWeaponPickupIndex].Spawn(position);
            // The sub-weapon pool was created with maxBaseWeaponPickups entries, so it wraps at
            // that same size.
            addSubWeaponPickupIndex= (addSubWeaponPickupIndex + 1) % maxBaseWeaponPickups;
        }

        #region Render state
        /// <summary>
        /// Sets the graphics device blend mode
        /// </summary>
        /// <param name="blendMode"></param>
        public void SetBlendMode(BlendModes blendMode)
        {
            // Default is checked by itself. The else chain below starts at Additive.
            if (blendMode == BlendModes.Default)
            {
                GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
                GraphicsDevice.RenderState.BlendFunction = BlendFunction.Add;
            }
            if (blendMode == BlendModes.Additive)
            {
                GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                GraphicsDevice.RenderState.DestinationBlend = Blend.One;
                GraphicsDevice.RenderState.BlendFunction = BlendFunction.Add;
            }
            else if (blendMode == BlendModes.Max)
            {
                GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                GraphicsDevice.RenderState.DestinationBlend = Blend.One;
                GraphicsDevice.RenderState.BlendFunction = BlendFunction.Max;
            }
            else if (blendMode == BlendModes.Min)
            {
                GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                GraphicsDevice.RenderState.DestinationBlend = Blend.One;
                GraphicsDevice.RenderState.BlendFunction = BlendFunction.Min;
            }
            else if (blendMode == BlendModes.Subtract)
            {
                GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                GraphicsDevice.RenderState.DestinationBlend = Blend.One;
                GraphicsDevice.RenderState.BlendFunction = BlendFunction.Subtract;
            }
            else if (blendMode == BlendModes.ReverseSubtract)
            {
                GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                GraphicsDevice.RenderState.DestinationBlend = Blend.One;
                GraphicsDevice.RenderState.BlendFunction = BlendFunction.ReverseSubtract;
            }
            else if (blendMode == BlendModes.LinearDodge)
            {
                GraphicsDevice.RenderState.SourceBlend = Blend.One;
                GraphicsDevice.RenderState.DestinationBlend = Blend.One;
                GraphicsDevice.RenderState.BlendFunction = BlendFunction.Add;
            }
            else if (blendMode == BlendModes.Darken)
            {
                GraphicsDevice.RenderState.SourceBlend = Blend.One;
                GraphicsDevice.RenderState.DestinationBlend = Blend.One;
                GraphicsDevice.RenderState.BlendFunction = BlendFunction.Min;
            }
            else if (blendMode == BlendModes.Lighten)
            {
                GraphicsDevice.RenderState.SourceBlend = Blend.One;
                GraphicsDevice.RenderState.DestinationBlend = Blend.One;
                GraphicsDevice.RenderState.BlendFunction = BlendFunction.Max;
            }
            else if (blendMode == BlendModes.Multiply)
            {
                GraphicsDevice.RenderState.SourceBlend = Blend.DestinationColor;
                GraphicsDevice.RenderState.DestinationBlend = Blend.Zero;
                GraphicsDevice.RenderState.BlendFunction = BlendFunction.Add;
            }
            else if (blendMode == BlendModes.Screen)
            {
                GraphicsDevice.RenderState.SourceBlend = Blend.InverseDestinationColor;
                GraphicsDevice.RenderState.DestinationBlend = Blend.One;
                GraphicsDevice.RenderState.BlendFunction = BlendFunction.Add;
            }
            else if (blendMode == BlendModes.AlphaCutout)
            {
                GraphicsDevice.RenderState.BlendFunction = BlendFunction.Add;
                GraphicsDevice.RenderState.SourceBlend = Blend.One;
                GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
            }
        }
        #endregion

        /// <summary>
        /// Loads the models of every color scheme in the background, then marks the content as preloaded
        /// </summary>
        public void PreloadContent()
        {
            string[] modelNames = new string[]
            {
                "Mine01", "Mine02", "Missile01", "Missile02",
                "Satellite01", "Satellite02", "Satellite03",
                "Ship01", "Ship02", "Ship03", "Ship04", "Ship05", "Ship06"
            };

            // Every listed model is loaded once for each of the three color scheme folders, so
            // later loads come from the content cache.
            for (int i = 0; i < 3; i++)
            {
                string scheme = "Complimentary";
                if (i == 1)
                    scheme = "Triad";
                else if (i == 2)
                    scheme = "Monochrome";

                foreach (string modelName in modelNames)
                    Content.Load<Model>("Models//" + scheme + "//" + modelName);
            }

            contentPreloaded = true;
        }

        #region private stuffs

        private bool contentPreloaded;
        private int frames;
        private Random random;
        private String FPSinfo;
        private int FPS;
        private BasicEffect basicEffect;
        private TimeSpan elapsedTime = TimeSpan.Zero;
        // debug mode
        private bool debugging;
        private GraphicsDeviceManager graphics;
        // the sprite batch
        private SpriteBatch spriteBatch;
        Matrix viewMatrix;
        Matrix projectionMatrix;
        private Player player;
        // camera offsets
        private Vector3 cameraOffset;
        private Vector3 lookAtOffset;
        private int squadPostionCounter;
        private Level[] levels;
        private Rectangle titleSafeArea;
        private EnemySettings[] enemySettings;
        private FormationPattern[] formationPatterns;
        private int formationPatternCounter;
        // boss enemy instance
        private Enemy boss;

        Effects effects;

        /// <summary>
        /// countdowns for the camera moves at the end and start of a level
        /// </summary>
        GameTimer levelEndBuffer = new GameTimer();
        GameTimer levelStartBuffer = new GameTimer();

		/// <summary>
		/// the bullets
		/// </summary>
        LaserEmitter bulletEmitter;

		/// <summary>
		/// the lasers the enemies shoot
		/// </summary>
        LaserEmitter enemyLasers;

		/// <summary>
		/// the boss lightning
		/// </summary>
        LaserEmitter enemyLightning;

		/// <summary>
		/// missiles fired by the enemies
		/// </summary>
        BulletEmitter enemyRockets;

        int currentExplosion;
        ParticleEmitter[] explosions;
        SoundEffect explosionSound;
        SoundEffectInstance[] explosionSoundInstance;
        int explosionSoundIndex;
        float explosionVolume = 0.5f;

        /// <summary>
        /// after each level there is a countdown and a particular sound
        /// </summary>
        SoundEffect levelFinishedSound;
        Skybox skybox;
        MainMenu mainMenu;

        // pools of game objects
        List<Enemy> enemies = new List<Enemy>();
        List<Satellite> satellites = new List<Satellite>();
        List<Mine> mines = new List<Mine>();
        List<Mine> laidMines = new List<Mine>();
        List<Explosion> delayedExplosions = new List<Explosion>();

        /// <summary>
        /// collision helpers
        /// </summary>
        List<OCTreeNode> collisionNodes = new List<OCTreeNode>();
        List<Projectile> activeLasers = new List<Projectile>();
        List<DamageSphere> damageSpheres = new List<DamageSphere>();
        OCTreeNode ocTree;
        bool[] laserPartitions;
        
        // the asteroid sets
        AsteroidRenderSet asteroidSet1;
        AsteroidRenderSet asteroidSet2;
        AsteroidRenderSet asteroidSet3;
        AsteroidRenderSet asteroidSet4;
        AsteroidRenderSet asteroidSet5;
        AsteroidRenderSet asteroidSet6;
        
        Microsoft.Xna.Framework.Audio.SoundEffect music;
        Microsoft.Xna.Framework.Audio.SoundEffectInstance musicInstance;	// maintains the music state, volume etc

        Microsoft.Xna.Framework.Audio.SoundEffect statMusic;
        Microsoft.Xna.Framework.Audio.SoundEffectInstance statMusicInstance;

		Microsoft.Xna.Framework.Audio.SoundEffect gameOverMusic;
        Microsoft.Xna.Framework.Audio.SoundEffectInstance gameOverMusicInstance;

        Microsoft.Xna.Framework.Audio.SoundEffect gameWonMusic;
        Microsoft.Xna.Framework.Audio.SoundEffectInstance gameWonMusicInstance;

        /// <summary>
        /// the squads
        /// </summary>
        List<Squad.Squad> squads;

		/// <summary>
		/// health pickups
		/// </summary>
        HealthPickup[] healthPickups;

		/// <summary>
		/// life pickups
		/// </summary>
        LifePickup[] lifePickups;

		/// <summary>
		/// base weapon pickups
		/// </summary>
        BaseWeaponPickup[] baseWeaponPickups;

		/// <summary>
		/// sub weapon pickups
		/// </summary>
        SubWeaponPickup[] subWeaponPickups;

        Microsoft.Xna.Framework.Vector3 baseCameraOffset = new Microsoft.Xna.Framework.Vector3(0, 5, 15);
        Microsoft.Xna.Framework.Vector3 baseLookAtOffset = new Microsoft.Xna.Framework.Vector3(0, 3, -5);

        Microsoft.Xna.Framework.Vector3[] squadPositions = new Vector3[5]
        {
            new Vector3(0,0,0),
            new Vector3(100,0,0),
            new Vector3(-100,0,0),
            new Vector3(0,-25,0),
            new Vector3(0,25,0)
        };
        #endregion
    }
}
