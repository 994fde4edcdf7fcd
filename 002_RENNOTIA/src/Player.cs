/*
 * Flies, arms and draws the player's ship as one drawable game component. Initialize loads the
 * model and sounds and registers four base-weapon laser emitters, three sub-weapon bullet emitters
 * and three engine particle emitters as separate game components. Each frame, Update reads gamepad
 * and keyboard, advances the chaos, death, respawn and invincibility timers, and picks flash
 * colour, opacity and jitter. It then moves and rolls the ship, eases the aim, and fires through
 * FireWeapon, AddLaser and FireSubWeapon into whichever emitters baseWeaponType and subWeaponType
 * select. Pickups, damage and healing arrive through the public methods, which only set flags,
 * timers and flashTimer for Update to turn into colour, sound and death. Initialize must run
 * before Update or Draw, since both index the arrays and model it fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

using System.Xml.Serialization;

namespace RENNOTIA
{
    /// <summary>
    /// Owns all ship state; the weapon and engine emitters it creates run as their own components,
    /// and this class only adds shots to them and moves them.
    /// </summary>
    public class Player : DrawableGameComponent
    {
        #region Fields and Data Members
        /// <summary>
        /// Current health. TakeDamage lowers it with no floor, so it can go below zero. Heal clamps
        /// it to maxHP, and the respawn sequence ramps it from 0 up to maxHP.
        /// </summary>
        int hp;
        /// <summary>
        /// Full health; Initialize, RestartGame and the end of a respawn all set hp to this value.
        /// </summary>
        int maxHP = 50;

        /// <summary>
        /// Reset to 0 only by RestartGame; otherwise it changes only through the Score property.
        /// </summary>
        int score;

        /// <summary>
        /// Ammunition for the current sub weapon. UpdateSubWeapon caps it at 99 and zeroes it when
        /// the pickup is a different type; each shot lowers it by one.
        /// </summary>
        int subWeaponInventory;
        /// <summary>
        /// Cached HUD text for the sub-weapon count, rebuilt by UpdateInventoryString and handed
        /// out as-is by the SubWeaponInventory property.
        /// </summary>
        string strSubWeaponInventory = "x00";

        /// <summary>
        /// HUD text for the base weapon level, shown one higher than the stored level, so level 0
        /// reads "L.1".
        /// </summary>
        string strBaseWeaponLevel = "L.1";

        /// <summary>
        /// Target that aimDirectionAnimation eases aimDirection toward; recomputed from stick input
        /// every frame the player is alive.
        /// </summary>
        Vector3 desiredAimDirection;

        /// <summary>
        /// These counters change only through their properties; shots counted in AddLaser and
        /// FireSubWeapon go to ShipGame.Level.TotalShotsFired instead.
        /// </summary>
        int totalShotsFired;
        int totalHits;
        int totalKilled;
        int totalSquadsKilled;
        int totalWavesKilled;
        int longestChain;

        /// <summary>
        /// Current colorize color. When taking damage or upgrading, this variable gets set to an appropriate color.
        /// </summary>
        Color colorizeColor;

        /// <summary>
        /// Counter for number of explosions allow during death sequence.
        /// </summary>
        int deathExplosions;

        /// <summary>
        /// True when player isn't visible on screen. Typically during death/respawn sequence.
        /// </summary>
        bool dead;

        /// <summary>
        /// Used for stylizing flashing color. Not chaotically color shifting, but rather, flashing during life lost.
        /// </summary>
        float hueshift;

        /// <summary>
        /// True when player has taken damage recently.
        /// </summary>
        bool takingDamage;

        /// <summary>
        /// True when player has been healed recently.
        /// </summary>
        bool healing;

        /// <summary>
        /// True when player has just had their weapon powered up.
        /// </summary>
        bool weaponUpgrading;

        /// <summary>
        /// True when player has just had a 1-up life pickup.
        /// </summary>
        bool pickingupLife;

        SoundEffect pickupSound;
        SoundEffect clickSound;
        SoundEffect boostSound;
        SoundEffect healSound;

        /// <summary>
        /// Looped engine boost sound. Respawn starts it and End stops it, and Update sets its
        /// volume to 0.5 in turbo and 0.25 otherwise.
        /// </summary>
        SoundEffectInstance boostSoundInstance;

        /// <summary>
        /// Timer on which various flash effects go off.
        /// </summary>
        float flashTimer;

        /// <summary>
        /// Current colorize amount. Used to help fade from red and/or tint red in when damaged or fade the powerup-color back to normal color when upgrading weapons.
        /// </summary>
        float colorizeAmt;

        /// <summary>
        /// Chaos time is for an incredibly powerful weapon.
        /// </summary>
        GameTimer chaosTimer = new GameTimer();

        /// <summary>
        /// Drives held-button auto fire. It is started at 200, one volley fires on the frame it
        /// runs out, and it restarts on the next frame while A stays held.
        /// </summary>
        GameTimer autoFireTimer = new GameTimer();

        /// <summary>
        /// Timer while player is respawning and invincibile.
        /// </summary>
        GameTimer invensibilityTimer = new GameTimer();

        /// <summary>
        /// Timer from Respawn() to when ship actually begins appearing again.
        /// </summary>
        GameTimer respawnTimer = new GameTimer();

        /// <summary>
        /// Timer from start of death sequence to complete. Includes explosions and ship invisibility.
        /// </summary>
        GameTimer deathTimer = new GameTimer();

        #region Physical Parts
        /// <summary>
        /// Per-frame displacement, not a unit vector: its size is already multiplied by the elapsed
        /// seconds, so at forwardSpeed 400 and 1/60 s its Z is about -6.67.
        /// </summary>
        Vector3 shipDirection;

        /// <summary>
        /// Same per-frame scale as shipDirection. AddLaser uses only its direction through Atan2,
        /// while the crosshair uses its length times 1000.
        /// </summary>
        Vector3 aimDirection;

        /// <summary>
        /// Eases aimDirection toward desiredAimDirection over 0.3, or over 1 when there is no
        /// input.
        /// </summary>
        InterpolationAnimation aimDirectionAnimation = new InterpolationAnimation();

        /// <summary>
        /// Bone transforms for player's model
        /// </summary>
        Matrix[] transforms;
        /// <summary>
        /// Loaded in Initialize; mesh 0 supplies the collision sphere and every mesh is drawn in
        /// Draw.
        /// </summary>
        Model model;

        /// <summary>
        /// Applied to both the draw world matrix and the bounding sphere radius, so changing it
        /// keeps collision and visuals in step.
        /// </summary>
        float scale = 1;

        /// <summary>
        /// World position; advanced by shipDirection and barrel-roll drift every frame, including
        /// while dead.
        /// </summary>
        Vector3 position = new Vector3(0, 0, 0);

        /// <summary>
        /// Forward speed in units per second; doubled in turbo, at level completion or during
        /// chaos.
        /// </summary>
        float forwardSpeed = 400f;


        /// <summary>
        /// Reused builders so the HUD strings are rebuilt without new string allocations each time.
        /// </summary>
        GarbageFreeStringBuilder sbSubWeaponInventory = new GarbageFreeStringBuilder();
        GarbageFreeStringBuilder sbBaseWeaponLevel = new GarbageFreeStringBuilder();

        /// <summary>
        /// Visual jolt, reset to zero each Update and then set by damage or turbo jitter. It is
        /// added to the draw position and engine emitter positions but not to the bounding sphere,
        /// so collisions ignore it.
        /// </summary>
        Vector3 positionOffset = Vector3.Zero;

        /// <summary>
        /// Pitch from xRotation times roll from rollRotation, with no yaw. Update rebuilds it each
        /// frame, and it positions the model, the engine emitters and the laser fire points.
        /// </summary>
        Quaternion rotation = Quaternion.Identity;

        #endregion

        /// <summary>
        /// Last frame's input, compared against this frame's to detect the first frame of a press;
        /// both are saved at the end of Update.
        /// </summary>
        GamePadState previousPadState;
        KeyboardState previousKeyboardState;

        /// <summary>
        /// 3D particle effect. Used for engine exhaust.
        /// </summary>
        ParticleEmitter[] engineEmitters;

        List<Vector3> projectiles;

        /// <summary>
        /// Pitch and roll in degrees. zRotation is the steady roll from the triggers or stick,
        /// before any barrel-roll spin is added.
        /// </summary>
        float xRotation = 0;
        float zRotation = 0;

        float zRotationDesired = 0;

        float zRotationTimer = 0;
        /// <summary>
        /// Barrel-roll countdown in milliseconds, starting at 360; its remaining value is also
        /// added to the roll angle in degrees.
        /// </summary>
        float barrelRollTimer = 0;
        /// <summary>
        /// Either 2.75 or -2.75. The sign picks the spin direction, and the value times 3 is the
        /// sideways drift per frame.
        /// </summary>
        float barrelRollDirection = 0;

        /// <summary>
        /// Engine flame colours. Update writes one or the other every frame depending on turbo.
        /// </summary>
        Color emitterColor = Color.BlueViolet;
        Color emitterColorTurbo = Color.OrangeRed;

        #region Weapon Storage
        /// <summary>
        /// Base weapon emitters
        /// </summary>
        LaserEmitter[] baseWeapons = new LaserEmitter[4];

        /// <summary>
        /// Sub weapon emitters
        /// </summary>
        BulletEmitter[] subWeapons = new BulletEmitter[3];
        #endregion

        /// <summary>
        /// Used to verify completion of grenade step. 
        /// </summary>
        bool grenadeFlying;

        /// <summary>
        /// Initial and transformed bounding sphere used for collision detection
        /// </summary>
        BoundingSphere boundingSphere;
        /// <summary>
        /// Sphere from the model's first mesh in model space. Update transforms it into
        /// boundingSphere each frame and never changes it.
        /// </summary>
        BoundingSphere modelSpaceBoundingSphere;

        /// <summary>
        /// The position of the center of the palyer's cross hairs
        /// </summary>
        Vector3 crossHairsPosition;

        #region Weapon Owned
        /// <summary>
        /// The weapon that is currently equiped as base weapon. Fires normally on attack button press. 
        /// </summary>
        PlayerWeaponType baseWeaponType;

        /// <summary>
        /// Base weapon level. Controls actual firing such as number of lasers fired at once and visual upgrades later.
        /// </summary>
        int baseWeaponLevel = 0;

        /// <summary>
        /// The weapon that is currently equiped as sub weapon. Fires on X Button press.
        /// </summary>
        SubWeaponType subWeaponType = SubWeaponType.HomingRocket;
        #endregion

        /// <summary>
        /// Bool indicating turbo state (B button pressed)
        /// </summary>
        bool turbo = false;

        /// <summary>
        /// Player texture for particle effects.
        /// </summary>
        Texture2D projectileTexture = null;
        #endregion //Fields and Data Members

        #region Properties
        /// <summary>
        /// Exposed so the game can start or pause chaos; nothing in this class starts it. While it
        /// runs, weapons fire at full power, turbo is forced and damage is ignored.
        /// </summary>
        public GameTimer ChaosTimer
        {
            get { return chaosTimer; }
        }

        /// <summary>
        /// Returns the cached display string, not the numeric count.
        /// </summary>
        public string SubWeaponInventory
        {
            get { return strSubWeaponInventory; }
        }

        public string BaseWeaponInventory
        {
            get { return strBaseWeaponLevel; }
        }

        /// <summary>
        /// The setter changes only the type, leaving level and HUD string as they were.
        /// </summary>
        public PlayerWeaponType WeaponType
        {
            get { return baseWeaponType; }
            set { baseWeaponType = value; }
        }

        public bool Dead
        {
            get { return dead; }
        }

        /// <summary>
        /// True if player is in the middle of the death sequence.
        /// </summary>
        public bool Dying
        {
            // True from TakeDamage's fatal hit until the 2000 ms death sequence ends and dead
            // becomes true.
            get { return deathTimer.Running; }
        }

        /// <summary>
        /// Returns total hits as recorded. Hits are not tracked by player but when hits occur in level, they're given to player for stats tracking.
        /// </summary>
        public int TotalHits
        {
            get { return totalHits; }
            set { this.totalHits = value; }
        }

        public int TotalKilled
        {
            get { return totalKilled; }
            set { this.totalKilled = value; }
        }

        public int TotalSquadsKilled
        {
            get { return this.totalSquadsKilled; }
            set { this.totalSquadsKilled = value; }
        }

        public int TotalWavesKilled
        {
            get { return this.totalWavesKilled; }
            set { this.totalWavesKilled = value; }
        }

        public int LongestChain
        {
            get { return this.longestChain; }
            set { this.longestChain = value; }
        }

        public int TotalShotsFired
        {
            get { return this.totalShotsFired; }
            set { this.totalShotsFired = value; }
        }

        public Vector3 CrossHairsPosition
        {
            get { return this.crossHairsPosition; }
        }

        public bool Turbo
        {
            get { return turbo; }
        }

        public int Score
        {
            get { return this.score; }
            set { this.score = value; }
        }

        public float Speed
        {
            get { return this.forwardSpeed; }
            set { this.forwardSpeed = value; }
        }

        public int HP
        {
            get { return this.hp; }
            set { this.hp = value; }
        }

        public int MaxHP
        {
            get { return this.maxHP; }
            set { this.maxHP = value; }
        }

        public BoundingSphere BoundingSphere
        {
            get { return this.boundingSphere; }
        }

        public Vector3 Position
        {
            get { return this.position; }
            set { this.position = value; }
        }

        public Vector3 Direction
        {
            get { return this.shipDirection; }
        }

        private ShipGame ShipGame
        {
            // Null if the hosting Game is not a ShipGame, which most methods here dereference
            // without a check.
            get { return this.Game as ShipGame; }
        }

        public LaserEmitter CurrentBaseWeapon
        {
            // Indexes baseWeapons by the enum's integer value, so every PlayerWeaponType value
            // must be 0 to 3, matching the slots Initialize fills.
            get { return this.baseWeapons[(int)baseWeaponType]; }
        }

        public PlayerWeaponType BaseWeaponType
        {
            get { return baseWeaponType; }
        }

        public BulletEmitter CurrentSubWeapon
        {
            // Indexes subWeapons by the enum value, so SubWeaponType values must be 0 to 2.
            get { return this.subWeapons[(int)subWeaponType]; }
        }


        /// <summary>
        /// Reset to 1 at the start of each Update and then overwritten by the death, respawn and
        /// invincibility steps, in that order, so the last running one wins. Draw skips the ship
        /// entirely at 0.
        /// </summary>
        float opacity=1.0f;//explosion death flash
        #endregion

        /// <summary>
        /// Construction only hands the game to the base component; content and emitters are created
        /// in Initialize.
        /// </summary>
        public Player(Game game)
            : base(game)
        {
        }

        #region Methods

        #region Initialization
        /// <summary>
        /// Load and create all emitters, load content and initialize fields and objects.
        /// </summary>
        public override void Initialize()
        {
            //Load player model
            this.model = this.Game.Content.Load<Model>("Models//player//ship01");


            //Set up bone transforms
            transforms = new Matrix[model.Bones.Count];
            // Absolute bone transforms are copied once here and reused by Update and Draw, so the
            // model's bones are treated as fixed.
            model.CopyAbsoluteBoneTransformsTo(transforms);

            this.clickSound = Game.Content.Load<SoundEffect>("SFX//new//click");
            this.pickupSound = Game.Content.Load<SoundEffect>("SFX//new//powerup01");
            this.healSound = Game.Content.Load<SoundEffect>("SFX//new//health01");
            this.boostSound = Game.Content.Load<SoundEffect>("SFX//New//boost01");
            // One looped instance is created once, so Respawn and End start and stop the same
            // sound.
            this.boostSoundInstance = this.boostSound.CreateInstance();
            this.boostSoundInstance.IsLooped = true;

            #region Base Weapons
            // . laser base weapon
            baseWeapons[2] = new LaserEmitter(Game);
            // Each slot's ContentName, size, damage, tilt and sound configure one base weapon.
            // Every emitter is added to Game.Components so the game updates and draws it; the
            // player only adds shots.
            baseWeapons[2].ContentName = "Models//Weapons//laserCannon";
            baseWeapons[2].BoundingBoxSize = new Vector3(0.5f, 2, 5);
            baseWeapons[2].MaxLasers = 50;
            baseWeapons[2].Damage = 7;
            baseWeapons[2].Width = 1;
            baseWeapons[2].Height = 40;
            baseWeapons[2].SoundContent = "Temporary//laser";
            baseWeapons[2].IconContent = "HUDLaserCannon";
            baseWeapons[2].Tilt = -5;
            // Registration order is 2, 1, 0, 3, but lookups go by index, so the order only affects
            // component order.
            Game.Components.Add(baseWeapons[2]);

            //. particle wave base weapon
            baseWeapons[1] = new LaserEmitter(Game);
            baseWeapons[1].ContentName = "Models//Weapons//WaveCannon";
            baseWeapons[1].Tilt = -90;
            baseWeapons[1].MaxLasers = 50;
            baseWeapons[1].BoundingBoxSize = new Vector3(2, 2, 5);
            baseWeapons[1].Damage = 4;
            baseWeapons[1].Width = 4;
            baseWeapons[1].Height = 3;
            baseWeapons[1].SoundContent = "new//wave03";
            baseWeapons[1].Volume = 0.5f;
            baseWeapons[1].Indestructable = true;
            baseWeapons[1].IconContent = "HUDWaveCannon";
            Game.Components.Add(baseWeapons[1]);

            //. standard base weapon
            baseWeapons[0] = new LaserEmitter(Game);
            baseWeapons[0].ContentName = "Models//Weapons//StandardCannon";
            baseWeapons[0].BoundingBoxSize = new Vector3(4, 4, 15);
            baseWeapons[0].Damage = 4;
            baseWeapons[0].Tilt = -5;
            baseWeapons[0].MaxLasers = 100;
            baseWeapons[0].Width = 1;
            baseWeapons[0].Height = 30;
            baseWeapons[0].SoundContent = "new//standardcannon02";
            baseWeapons[0].Volume = 0.3f;
            baseWeapons[0].IconContent = "HUDStandardCannon";
            Game.Components.Add(baseWeapons[0]);

            //. lightning base weapon
            baseWeapons[3] = new LaserEmitter(Game);
            baseWeapons[3].ContentName = "Models//Weapons//LightningCannon";
            baseWeapons[3].BoundingBoxSize = new Vector3(2, 2, 5);
            baseWeapons[3].Tilt = -5;
            baseWeapons[3].Damage = 15;
            baseWeapons[3].MaxLasers = 50;
            baseWeapons[3].Width = 1;
            baseWeapons[3].Height = 20;
            baseWeapons[3].SoundContent = "new//lightning01";
            baseWeapons[3].Volume = 0.5f;
            baseWeapons[3].IconContent = "HUDLightningCannon";
            Game.Components.Add(baseWeapons[3]); 
            #endregion

            #region Sub Weapons
            //. standard sub weapon missile, dumb-fire with explosion.
            subWeapons[0] = new BulletEmitter(Game);
            // InventoryAddAmount is what one pickup of this type adds in UpdateSubWeapon: 10 here,
            // 5 for slot 1 and 3 for the grenade.
            subWeapons[0].ContentName = "Models//Player//PlayerMissile01";
            subWeapons[0].MaxBullets = 25;
            subWeapons[0].Damage = 50;
            subWeapons[0].InventoryAddAmount = 10;
            subWeapons[0].EnableSmokeTrail = true;
            subWeapons[0].IconContent = "HUDStandardMissile";
            subWeapons[0].SoundContent = "new//Missile04";
            Game.Components.Add(subWeapons[0]);

            //. fast-flying missiles that home-in to target
            subWeapons[1] = new BulletEmitter(Game);
            subWeapons[1].ContentName = "Models//Player//PlayerMissile02";
            subWeapons[1].MaxBullets = 25;
            subWeapons[1].Damage = 10;
            subWeapons[1].Homing = true;
            subWeapons[1].InventoryAddAmount = 5;
            subWeapons[1].EnableSmokeTrail = true;
            subWeapons[1].IconContent = "HUDHomingMissile";
            subWeapons[1].SoundContent = "new//Missile03";
            Game.Components.Add(subWeapons[1]);

            //. long delayed explosion, after coming to stop. grenade type weapon.
            subWeapons[2] = new BulletEmitter(Game);
            // The grenade emitter holds a single bullet, which ExplodeGrenade reads back as
            // Bullets[0].
            subWeapons[2].ContentName = "Models//Player//Grenade01";
            subWeapons[2].InventoryAddAmount = 3;
            subWeapons[2].MaxBullets = 1;
            subWeapons[2].Damage = 50;
            subWeapons[2].Grenade = true;
            subWeapons[2].IconContent = "HUDGrenade";
            subWeapons[2].SoundContent = "new//Grenade01";
            Game.Components.Add(subWeapons[2]);
#endregion

            #region Engine Emitters
            //Create engine emitters and add to game's components
            engineEmitters = new ParticleEmitter[3];
            // Three engine nozzles, created disabled; the respawn sequence enables them once the
            // ship reappears. Speed and colour set here are overwritten by Update every frame.
            for (int i = 0; i < engineEmitters.Length; i++)
            {
                engineEmitters[i] = new ParticleEmitter(Game);
                ParticleEmitter engineEmitter = engineEmitters[i];
                engineEmitter.Name = "Engine Emitter" + i;
                engineEmitter.Color = this.emitterColor;
                engineEmitter.BaseDirection = new Vector3(0, 0, .2f);
                engineEmitter.MaxParticles = 100;
                engineEmitter.DirectionVariance = new Vector3(.01f, .01f, .1f);
                engineEmitter.BaseSize = .3f;
                engineEmitter.BaseMaxAge = 100;
                engineEmitter.MaxAgeVariance = 500;
                engineEmitter.Speed = 4;
                engineEmitter.BlendMode = BlendModes.Additive;
                engineEmitter.Enabled = false;
                Game.Components.Add(engineEmitter);
            }
            #endregion

            //Load player texture
            projectileTexture = Game.Content.Load<Texture2D>("Particles\\SparkleParticle");



            //Take player model's bounding sphere from model space as the starting bounding sphere
            this.modelSpaceBoundingSphere = this.model.Meshes[0].BoundingSphere;
            // boundingSphere starts as a copy of the model-space sphere, so collision queries
            // before the first Update see the model's own centre.
            this.boundingSphere = this.modelSpaceBoundingSphere;

            //Set up other fields who might be reading values before being initialized
            this.HP = maxHP;

            // Runs after the emitters are created and added, so they are registered before the
            // game first initializes or updates them.
            base.Initialize();
        }
        #endregion

        #region Command methods
        /// <summary>
        /// Faster base class method for adding lasers.
        /// Position and Lase direction are in relation to the player's position.
        /// </summary>
        /// <param name="baseDirection">Direction of laser before player's ship rotation is applied. On an unrotated plane it would be the +Z axis.</param>
        /// <param name="laserPosition">Laser position before player's ship rotation and position are applied.</param>
        /// <param name="yRotation">Laser before player ship's rotation is applied. (above description).</param>
        /// <param name="speed">Speed of laser.</param>
        /// <param name="life">Life of laser in milliseconds.</param>
        private void AddLaser(Vector3 baseDirection, Vector3 laserPosition, float yRotation, float speed, float life, Vector3 scale)
        {
            // Lasers are always added untinted from this method.
            bool tint = false;

            #region Orientate weapon fire point based on crosshair's position
            //Rotate weapon fire point to point towards aiming crosshair
            float yaw = -MathHelper.ToDegrees((float)Math.Atan2(aimDirection.X, aimDirection.Z));
            float pitch = -MathHelper.ToDegrees((float)Math.Atan2(aimDirection.Y, aimDirection.Z));

            // Counted once per laser, so a full laser volley of eight adds eight.
            ShipGame.Level.TotalShotsFired++;
            Quaternion weaponRotation = Quaternion.CreateFromAxisAngle(Vector3.Right, MathHelper.ToRadians(pitch)) *
                    Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.ToRadians(yaw)) *
                    Quaternion.CreateFromAxisAngle(Vector3.Forward, MathHelper.ToRadians(-zRotation));

            // The spread angle turns the shot about Y before the aim rotation, so the ±3, ±5 and
            // ±7 pairs in FireWeapon fan out around the aim line.
            baseDirection = Vector3.Transform(baseDirection, Matrix.CreateRotationY(MathHelper.ToRadians(yRotation)));

            baseDirection = Vector3.Transform(baseDirection, Matrix.CreateFromQuaternion(weaponRotation));
            #endregion

            // Velocity is direction times speed times 3, doubled again in turbo. Vector3.Forward
            // at speed 1 gives length 3, or 6 in turbo or chaos.
            baseDirection *= speed;
            baseDirection *= 3f;

            if (this.turbo)
            {
                baseDirection *= 2f;
            }

            // laserPosition was already rotated by the ship's rotation in FireWeapon, so only the
            // ship position is added here.
            baseWeapons[(int)this.baseWeaponType].Add(this.Position + laserPosition, Color.White, baseDirection, scale, life, weaponRotation, 1.0f, tint);
        }
        #endregion

        /// <summary>
        /// Bursts the one grenade in place: it plays a lime explosion at the grenade's centre and
        /// adds a damage sphere of radius 100 using the grenade's damage. Clearing grenadeFlying
        /// lets the next X press throw a new grenade instead of detonating again.
        /// </summary>
        public void ExplodeGrenade(GameTime gameTime)
        {
            Projectile grenade = subWeapons[(int)SubWeaponType.Grenade].Bullets[0];

            ShipGame.PlayExplosion(grenade.BoundingSphere.Center, 0.0f, Color.LimeGreen, 2f);

            this.grenadeFlying = false;
            ShipGame.AddDamageSphere((int)grenade.Damage, new BoundingSphere(grenade.BoundingSphere.Center, 100.0f), 1000.0f);
        }

        /// <summary>
        /// X does one of three things: detonate a grenade already in flight, fire one sub-weapon
        /// round if stock remains, or play the empty click. baseDirection is the per-frame-scaled
        /// aim vector from Update.
        /// </summary>
        private void FireSubWeapon(GameTime gameTime, Vector3 baseDirection)
        {
            //If grenade is currently flying, skip everything else and just explode it.
            if (subWeaponType == SubWeaponType.Grenade && grenadeFlying)
            {
                // The fire handler in Update already added one during chaos when the stock was above
                // zero, and exploding a flying grenade consumes nothing, so the extra one is
                // removed here to keep the stock unchanged.
                if (chaosTimer.Running && subWeaponInventory > 0)//Chaos gave one back before firing, but exploding consumes none, so take it back
                {
                    subWeaponInventory--;
                }
                ExplodeGrenade(gameTime);
            }
            else if (subWeaponInventory > 0)
            {
                ShipGame.Level.TotalShotsFired++;
                //FireWeapon fires all base weapons, but since sub-weapons fire only one direction, offset doesn't matter.
                Vector3 bulletPosition = this.position + new Vector3(0, -1, -15) + baseDirection;
                Vector3 bulletDirection = baseDirection * 0.15f;

                // Orientation here is taken from shipDirection, not the aim, with the same
                // -zRotation roll as the base weapon.
                float yaw = -MathHelper.ToDegrees((float)Math.Atan2(shipDirection.X, shipDirection.Z));
                float pitch = -MathHelper.ToDegrees((float)Math.Atan2(shipDirection.Y, shipDirection.Z));

                Quaternion weaponRotation =
                    Quaternion.CreateFromAxisAngle(Vector3.Right, MathHelper.ToRadians(pitch)) *
                    Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.ToRadians(yaw)) *
                    Quaternion.CreateFromAxisAngle(Vector3.Forward, MathHelper.ToRadians(-zRotation));

                if (subWeaponType == SubWeaponType.Grenade)
                {
                    //gets special highlight when flying through the air
                    grenadeFlying = true;

                    // Grenades get an upward lift, then are normalized to unit speed. Aim (0, 0,
                    // -6.67) × 0.15 is (0, 0, -1); adding 0.1 to Y gives about (0, 0.0995,
                    // -0.995), doubled in chaos or turbo.
                    bulletDirection.Y = bulletDirection.Y + 0.1f;
                    bulletDirection.Normalize();

                    if (this.ChaosTimer.Running || this.turbo)
                    {
                        bulletDirection *= 2f;
                    }

                    // Grenades are added at scale 1, other rounds at scale 15, all with 3000 ms
                    // life.
                    subWeapons[(int)subWeaponType].Add(bulletPosition, Color.White, bulletDirection, new Vector3(1), 3000, weaponRotation, 1.0f, false);
                }
                else//all others are uniform in size and henceforth use 'else'
                {
                    subWeapons[(int)subWeaponType].Add(bulletPosition, Color.White, bulletDirection, new Vector3(15), 3000, weaponRotation, 1.0f, false);
                }

                //Update subweapon
                this.CurrentSubWeapon.PlaySound();

                // Stock drops after the shot. When the chaos path added one beforehand, the count
                // ends where it started.
                subWeaponInventory--;

                // HUD text is refreshed only when stock actually changes here.
                UpdateInventoryString();
            }
            else
            {
                // Reached with zero stock, including a grenade selection with nothing flying and
                // nothing left.
                clickSound.Play();
                //Play click sound - empty load
            }
        }

        /// <summary>
        /// Fires bullets from all hardpoints based on base weapon level.
        /// </summary>
        /// <param name="baseDirection">Base direction to go in before ship's rotation is applied.</param>
        /// <param name="gameTime"></param>
        private void FireWeapon(Vector3 baseDirection, GameTime gameTime)
        {
            // Every laser in a volley lives 1500 ms.
            float bulletLife = 1500;

            #region Calculate Some Common Laser Properties
            // Fire points sit 1 below and 1 ahead of the ship: left and right are ±0.5 on X and
            // middle is centred. Each also has the aim vector added before being turned by the
            // ship's pitch and roll.
            Vector3 offsetLeft = new Vector3(-0.5f, -1, -1) + baseDirection;
            Vector3 offsetMiddle = new Vector3(0, -1, -1) + baseDirection;
            Vector3 offsetRight = new Vector3(0.5f, -1, -1) + baseDirection;

            offsetLeft = Vector3.Transform(offsetLeft, Matrix.CreateFromQuaternion(this.rotation));
            offsetRight = Vector3.Transform(offsetRight, Matrix.CreateFromQuaternion(this.rotation));
            offsetMiddle = Vector3.Transform(offsetMiddle, Matrix.CreateFromQuaternion(this.rotation));
            #endregion

            #region Different Weapons
            // Laser fires a pair at level 0 and adds a wider pair (±3, ±5, ±7 degrees) at each
            // level above 0, 1 and 2. Chaos adds all three pairs, for eight lasers.
            if (this.baseWeaponType == PlayerWeaponType.Laser)
            {
                AddLaser(Vector3.Forward, offsetLeft, 0, 1, bulletLife, Vector3.One);
                AddLaser(Vector3.Forward, offsetRight, 0, 1, bulletLife, Vector3.One);
                if (this.baseWeaponLevel > 0 || chaosTimer.Running)
                {
                    AddLaser(Vector3.Forward, offsetLeft, 3, 1, bulletLife, Vector3.One);
                    AddLaser(Vector3.Forward, offsetRight, -3, 1, bulletLife, Vector3.One);
                }
                if (this.baseWeaponLevel > 1 || chaosTimer.Running)
                {
                    AddLaser(Vector3.Forward, offsetLeft, 5, 1, bulletLife, Vector3.One);
                    AddLaser(Vector3.Forward, offsetRight, -5, 1, bulletLife, Vector3.One);
                }
                if (this.baseWeaponLevel > 2 || chaosTimer.Running)
                {
                    AddLaser(Vector3.Forward, offsetLeft, 7, 1, bulletLife, Vector3.One);
                    AddLaser(Vector3.Forward, offsetRight, -7, 1, bulletLife, Vector3.One);
                }
            }
            else if (this.baseWeaponType == PlayerWeaponType.Standard)
            {
                bulletLife = 1500;
                AddLaser(Vector3.Forward, offsetMiddle, 0, 1, bulletLife, Vector3.One);

                if (this.baseWeaponLevel > 0 && this.baseWeaponLevel < 4 && !chaosTimer.Running)
                {
                    AddLaser(Vector3.Forward, offsetLeft, 3, 1, bulletLife, Vector3.One);
                    AddLaser(Vector3.Forward, offsetRight, -3, 1, bulletLife, Vector3.One);

                    if (this.baseWeaponLevel > 1)
                    {
                        AddLaser(Vector3.Forward, offsetLeft, 5, 1, bulletLife, Vector3.One);
                        AddLaser(Vector3.Forward, offsetRight, -5, 1, bulletLife, Vector3.One);
                    }
                    if (this.baseWeaponLevel > 2)
                    {
                        AddLaser(Vector3.Forward, offsetLeft, 7, 1, bulletLife, Vector3.One);
                        AddLaser(Vector3.Forward, offsetRight, -7, 1, bulletLife, Vector3.One);
                    }
                }
                else if (this.baseWeaponLevel == 4 || chaosTimer.Running)
                {
                    // Nine spokes at 0, 40 ... 320 degrees about Z, each fired twice with Y
                    // offsets 0.1 and 0.05, plus a final centre shot. With the opening shot that
                    // makes 20 lasers per volley.
                    for (int i = 0; i < 9; i++)
                    {
                        float angle = i * 40;

                        Vector3 direction = Vector3.Transform(new Vector3(0, 0.1f, -1),
                            Matrix.CreateRotationZ(MathHelper.ToRadians(angle)));

                        AddLaser(direction, offsetMiddle, 0, 1, bulletLife, Vector3.One);

                        direction = Vector3.Transform(new Vector3(0, 0.05f, -1),
                            Matrix.CreateRotationZ(MathHelper.ToRadians(angle)));

                        AddLaser(direction, offsetMiddle, 0, 1, bulletLife, Vector3.One);
                    }

                    AddLaser(Vector3.Forward, offsetMiddle, 0, 1, bulletLife, Vector3.One);
                }
            }
            else if (this.baseWeaponType == PlayerWeaponType.Wave)
            {
                // The wave fires from 10 units further along -Z. Its level only scales the single
                // shot: 1, then (3,2,3), (5,2.5,5), (7,3,7), and (12,6,12) at level 4 or in chaos.
                offsetMiddle.Z = offsetMiddle.Z - 10;
                if (this.baseWeaponLevel == 0 && !chaosTimer.Running)
                {
                    AddLaser(Vector3.Forward, offsetMiddle, 0, 1, bulletLife, Vector3.One);
                }
                else if (this.baseWeaponLevel == 1 && !chaosTimer.Running)
                {
                    AddLaser(Vector3.Forward, offsetMiddle, 0, 1, bulletLife, new Vector3(3, 2, 3));
                }
                else if (this.baseWeaponLevel == 2 && !chaosTimer.Running)
                {
                    AddLaser(Vector3.Forward, offsetMiddle, 0, 1, bulletLife, new Vector3(5, 2.5f, 5));
                }
                else if (this.baseWeaponLevel == 3 && !chaosTimer.Running)
                {
                    AddLaser(Vector3.Forward, offsetMiddle, 0, 1, bulletLife, new Vector3(7, 3, 7));
                }
                else if (this.baseWeaponLevel == 4 || chaosTimer.Running)
                {
                    AddLaser(Vector3.Forward, offsetMiddle, 0, 1, bulletLife, new Vector3(12, 6, 12));
                }
            }
            else if (this.baseWeaponType == PlayerWeaponType.Lightning)
            {
                // Lightning stretches its centre bolt along Z with level: 1, 6, 10, 15, then 20.
                // Level 3 adds the ±3 pair, and level 4 or chaos adds all three side pairs, for
                // seven bolts.
                if (this.baseWeaponLevel == 0 && !chaosTimer.Running)
                {
                    AddLaser(Vector3.Forward, offsetMiddle, 0, 1, bulletLife, Vector3.One);
                }
                else if (this.baseWeaponLevel == 1 && !chaosTimer.Running)
                {
                    AddLaser(Vector3.Forward, offsetMiddle, 0, 1, bulletLife, new Vector3(2, 1, 6));
                }
                else if (this.baseWeaponLevel == 2 && !chaosTimer.Running)
                {
                    AddLaser(Vector3.Forward, offsetMiddle, 0, 1f, bulletLife, new Vector3(3, 1, 10));
                }
                else if (this.baseWeaponLevel == 3 && !chaosTimer.Running)
                {
                    AddLaser(Vector3.Forward, offsetMiddle, 0, 1, bulletLife, new Vector3(4, 1, 15));

                    AddLaser(Vector3.Forward, offsetLeft, 3, 1, bulletLife, Vector3.One);
                    AddLaser(Vector3.Forward, offsetRight, -3, 1, bulletLife, Vector3.One);
                }
                else if (this.baseWeaponLevel == 4 || chaosTimer.Running)
                {
                    AddLaser(Vector3.Forward, offsetMiddle, 0, 1, bulletLife, new Vector3(4, 1, 20));

                    AddLaser(Vector3.Forward, offsetLeft, 3, 1, bulletLife, Vector3.One);
                    AddLaser(Vector3.Forward, offsetRight, -3, 1, bulletLife, Vector3.One);

                    AddLaser(Vector3.Forward, offsetLeft, 5, 1, bulletLife, Vector3.One);
                    AddLaser(Vector3.Forward, offsetRight, -5, 1, bulletLife, Vector3.One);

                    AddLaser(Vector3.Forward, offsetLeft, 7, 1, bulletLife, Vector3.One);
                    AddLaser(Vector3.Forward, offsetRight, -7, 1, bulletLife, Vector3.One);
                }
            }
            #endregion

            //Update base weapon
            this.CurrentBaseWeapon.PlaySound();

            // In chaos each base volley also fires a Rocket. The type is swapped in and restored
            // afterwards, so the grenade branch is never taken here. Stock is raised by one first
            // so FireSubWeapon's decrement leaves it unchanged, which means a rocket fires even
            // when stock is 0.
            if (this.chaosTimer.Running)//Fire subweapon. Chaos mode better hope they don't fire the grenade.
            {
                SubWeaponType oldType = this.subWeaponType;
                this.subWeaponType = SubWeaponType.Rocket;
                this.subWeaponInventory += 1;//negate the 1 that gets consumed
                this.FireSubWeapon(gameTime, baseDirection);
                this.subWeaponType = oldType;
            }
        }

        /// <summary>
        /// Resets base weapon and spawns a base weapon pickup in the player's place.
        /// </summary>
        public void ResetBaseWeapon()
        {
            // Drops one pickup per earned level, then returns to Standard at level 0. Starting at
            // 1 for Standard means a Standard ship drops one fewer: Laser level 2 spawns three
            // pickups (i = 0, 1, 2), Standard level 2 spawns two, and Standard level 0 spawns
            // none.
            int start = 0;
            if (this.WeaponType == PlayerWeaponType.Standard)
            {
                start = 1;
            }

            // Set directly to the level-0 text, since the level is zeroed below without calling
            // UpdateBaseWeaponString.
            strBaseWeaponLevel = "L.1";
            for (int i = start; i <= this.baseWeaponLevel; i++)
            {
                BaseWeaponPickup pickupWeapon = this.ShipGame.SpawnBaseWeaponPickup(this.boundingSphere.Center + this.Direction, (int)this.WeaponType);
                // Random.Next() % 50 gives 0 to 49, so X and Y spread runs from -25 to 24 while
                // the pickup is flung hard along -Z. The +5 Z acceleration slows it over time.
                Vector3 direction = new Vector3(-25 + this.ShipGame.Random.Next() % 50, -25 + this.ShipGame.Random.Next() % 50, -1500);
                pickupWeapon.Acceleration = new Vector3(0, 0, 5);
                pickupWeapon.Direction = direction;
            }
            this.baseWeaponLevel = 0;
            this.WeaponType = PlayerWeaponType.Standard;
        }

        /// <summary>
        /// Per frame: bail out unless playing; run timers into opacity, flash and vibration; read
        /// input into speed, aim, pitch, roll and barrel roll; then move the ship, engines and
        /// bounding sphere. After that it fires, runs death explosions, saves input and updates the
        /// camera. Movement must precede the bounding sphere and camera steps, which read the new
        /// position.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            //No updating player from game options/pause menu/end game.
            if (this.ShipGame.GameState != GameState.Playing || this.ShipGame.GameWon)
            {
                // Rumble is cleared before returning so it cannot stay on through menus or the win
                // screen.
                GamePad.SetVibration(this.ShipGame.ActiveControllerIndex, 0.0f, 0.0f);
                return;
            }
            if (this.ShipGame.GameState == GameState.Paused)
            {
                GamePad.SetVibration(this.ShipGame.ActiveControllerIndex, 0.0f, 0.0f);
            }

            //Timers.
            GamePadState padState = GamePad.GetState(this.ShipGame.ActiveControllerIndex);
            KeyboardState keyboardState = Keyboard.GetState();

            // Per-frame visual state starts neutral; each running effect below may overwrite it.
            colorizeAmt = 0;
            opacity = 1;

            positionOffset = Vector3.Zero;

            // Chaos time advances only while it is running, and it does so before anything reads
            // it this frame.
            if (chaosTimer.Running)
            {
                chaosTimer.Update(gameTime);
            }

            if (deathTimer.Running)
            {
                deathTimer.Update(gameTime);
                // The frame the death timer finishes, the ship is marked dead, its engines go out
                // and ShipGame.PlayerDied is told once.
                if (!deathTimer.Running)//Death sequence has ended. Player is dead. Game will decide to game over or continue game, not this class.
                {
                    dead = true;

                    for (int i = 0; i < engineEmitters.Length; i++)//Turn off "dead" engine emitters.
                    {
                        ParticleEmitter engineEmitter = engineEmitters[i];
                        engineEmitter.Enabled = false;
                    }

                    this.ShipGame.PlayerDied();
                }
                // Evaluated even on the frame the timer ends, so the flash curve is sampled at the
                // final elapsed time.
                opacity = ShipGame.Effects.RedFlash.Evaluate(deathTimer.Current);
            }

            // Respawn lasts 2000 ms. For the first 1000 the ship is invisible with engines off;
            // after that the engines restart, opacity follows the flash curve and hp ramps up
            // linearly.
            if (respawnTimer.Running)
            {
                respawnTimer.Update(gameTime);
                // When the timer ends, health is set to full outright, since the ramp below may
                // stop short of maxHP on the last frame.
                if (!respawnTimer.Running)
                {
                    dead = false;
                    hp = maxHP;
                }

                // The ramp is maxHP × (elapsed - 1000) / 1000. At 1500 ms that is 50 × 500 / 1000
                // = 25, and at 1999 ms it is 49.
                if (respawnTimer.Current > 1000)//Ship warps back in and health fills up
                {
                    // Emitters are toggled only when their state differs; the first emitter stands
                    // in for all three.
                    if (!engineEmitters[0].Enabled)
                    {
                        for (int i = 0; i < engineEmitters.Length; i++)
                        {
                            engineEmitters[i].Enabled = true;
                        }
                    }
                    opacity = ShipGame.Effects.RedFlash.Evaluate(respawnTimer.Current);
                    hp = (int)(maxHP * (respawnTimer.Current - 1000) / 1000);
                }
                else
                {
                    opacity = 0;
                    if (engineEmitters[0].Enabled)
                    {
                        for (int i = 0; i < engineEmitters.Length; i++)
                        {
                            engineEmitters[i].Enabled = false;
                        }
                    }
                }
            }

            // While invincible the ship flashes. When the timer ends, opacity returns to 1 and
            // chaosTimer is unpaused; nothing in this class pauses it.
            if (invensibilityTimer.Running)
            {
                invensibilityTimer.Update(gameTime);
                if (invensibilityTimer.Running)
                {
                    opacity = ShipGame.Effects.RedFlash.Evaluate(invensibilityTimer.Current);

                }
                else
                {
                    this.opacity = 1;
                    chaosTimer.Paused = false;
                }
            }

            // Damage and death share a red flash and random jolt of -0.1 to 0.4 on X and Y. Rumble
            // is 0.5 during death and 0.25 when hit, and only when vibration is enabled.
            // takingDamage clears after 500 ms, but the death sequence keeps the effect going.
            if (takingDamage || deathTimer.Running)
            {
                if (ShipGame.VibrationEnabled)
                {
                    if (deathTimer.Running)
                        GamePad.SetVibration(this.ShipGame.ActiveControllerIndex, 0.5f, 0.5f);
                    else
                        GamePad.SetVibration(this.ShipGame.ActiveControllerIndex, 0.25f, 0.25f);

                }

                flashTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                colorizeAmt = ShipGame.Effects.RedFlash.Evaluate(flashTimer);
                //Erratic ship jolting
                positionOffset.X = -0.1f + (float)ShipGame.Random.NextDouble() * 0.5f;
                positionOffset.Y = -0.1f + (float)ShipGame.Random.NextDouble() * 0.5f;

                if (this.flashTimer > 500)
                {
                    takingDamage = false;
                }
            }
            else
            {
                //Not taking damage so strict vibration off.
                GamePad.SetVibration(this.ShipGame.ActiveControllerIndex, 0.0f, 0.0f);

                if (healing)
                {
                    flashTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                    colorizeAmt = ShipGame.Effects.RedFlash.Evaluate(flashTimer);

                    if (this.flashTimer > 1000)
                    {
                        healing = false;
                    }
                }
                else if (weaponUpgrading)
                {
                    flashTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                    colorizeAmt = ShipGame.Effects.RedFlash.Evaluate(flashTimer);

                    if (this.flashTimer > 2000)
                    {
                        weaponUpgrading = false;
                    }
                }
                else if (pickingupLife)//rainbow flash
                {
                    flashTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                    colorizeAmt = ShipGame.Effects.RedFlash.Evaluate(flashTimer);

                    if (flashTimer > 1000)
                    {
                        pickingupLife = false;
                    }
                    else if (flashTimer > 750)
                    {
                        colorizeColor = Color.Red;                        
                    }
                    else if (flashTimer > 500)
                    {
                        if(colorizeColor != Color.Yellow)
                            healSound.Play();
                        colorizeColor = Color.Yellow;
                    }
                    else if (flashTimer > 250)
                    {
                        colorizeColor = Color.Green;
                    }
                    else
                    {
                        colorizeColor = Color.Blue;
                    }
                }
            }

            //Player Controls
            float playerYawRate = 120;//character yaw rate(wiggle stick)
            float playerPitchRate = 120;//character pitch rate (wiggle stick). slower speed to make speed controllable.
            float playerSpeed = forwardSpeed;//Flying speed.
            // Turbo comes from holding B, a completed level or chaos. Its smaller jolt of -0.1 to
            // 0.1 replaces any damage jolt set above this frame.
            if (padState.IsButtonDown(Buttons.B) == true || ShipGame.Level.Complete || chaosTimer.Running)//Turbo mode
            {
                playerSpeed *= 2.0f;
                positionOffset.X = -0.1f + (float)ShipGame.Random.NextDouble() * 0.2f;
                positionOffset.Y = -0.1f + (float)ShipGame.Random.NextDouble() * 0.2f;

                this.turbo = true;
                this.boostSoundInstance.Volume = 0.5f;
            }
            else
            {
                this.turbo = false;//for particles;
                this.boostSoundInstance.Volume = 0.25f;
            }

            Vector2 leftThumbstick = padState.ThumbSticks.Left;

            // Axis flip applies only to the stick. The arrow keys below overwrite the values with
            // ±1 afterwards, unflipped, and Up gives -1 like a pushed-forward stick.
            if (this.ShipGame.FlipAxis)
            {
                leftThumbstick.Y = -leftThumbstick.Y;
            }

            if (keyboardState.IsKeyDown(Keys.Left))
            {
                leftThumbstick.X = -1;
            }
            else if (keyboardState.IsKeyDown(Keys.Right))
            {
                leftThumbstick.X = 1;
            }

            if (keyboardState.IsKeyDown(Keys.Up))
            {
                leftThumbstick.Y = -1;
            }
            else if (keyboardState.IsKeyDown(Keys.Down))
            {
                leftThumbstick.Y = 1;
            }

            // While dead, shipDirection keeps its last value, so the ship keeps drifting with its
            // final motion.
            if (!this.dead)//hide strafing during death.
            {
                // Example at 1/60 s: stick X = 1 gives 2 sideways, the Up key (Y = -1) gives 2
                // upward, and Z is -400/60 ≈ -6.67, or -13.33 in turbo.
                this.shipDirection = new Vector3(leftThumbstick.X * (float)gameTime.ElapsedGameTime.TotalSeconds * playerPitchRate,
                    -leftThumbstick.Y * (float)gameTime.ElapsedGameTime.TotalSeconds * playerYawRate, -(float)gameTime.ElapsedGameTime.TotalSeconds * playerSpeed);

                // The aim leads the motion: X is ×1.75 and, in turbo or chaos, X and Y are doubled
                // again. A 2-unit sideways move aims at 3.5, or 7 in turbo.
                this.desiredAimDirection = this.shipDirection;
                this.desiredAimDirection.X *= 1.75f;

                float  animationLength = 0.3f;
                if (this.chaosTimer.Running || this.turbo)
                {
                    desiredAimDirection.X *= 2;
                    desiredAimDirection.Y *= 2;
                }

                // With no input the aim eases back at speed 1 instead of 0.3.
                if (leftThumbstick.X == 0 && leftThumbstick.Y == 0)
                {
                    animationLength = 1f;//direction witing is off while standing still but still a direction so move slowly
                }

                // The ease restarts from the current aim only when the target has changed.
                if (desiredAimDirection != this.aimDirection)
                {
                    this.aimDirectionAnimation.Play(this.aimDirection, this.desiredAimDirection, animationLength);
                }
            }

            
            // Aim keeps easing toward its last target even while dead.
            if (this.aimDirectionAnimation.Running)
            {
                this.aimDirection = this.aimDirectionAnimation.GetNext();
            }

            // Chaos doubles the move after the aim is worked out, on top of the doubled
            // playerSpeed, so chaos flies at four times forwardSpeed: about -26.67 per frame at 60
            // fps.
            if (this.chaosTimer.Running)
            {
                this.shipDirection *= 2;
            }          

            //Z Rotation (rolling). Conglomerates both custom wiggle and buttons
            xRotation = -leftThumbstick.Y * 30;
            if (leftThumbstick.Y == 0)
            {
                if (xRotation > 0)
                    xRotation = Math.Max(0, xRotation - 2);
                else if (xRotation < 0)
                    xRotation = Math.Min(0, xRotation + 2);
            }

            // Triggers step roll by 5 degrees a frame toward a limit of trigger × 90, clamped on
            // both sides. A half-pulled right trigger takes zRotation 0, -5, ... -45 over nine
            // frames, and easing off the trigger pulls it back inside the smaller limit.
            if (padState.IsButtonDown(Buttons.RightTrigger))
            {
                float maxRoll = padState.Triggers.Right * 90;
                zRotation = Math.Max(Math.Min(zRotation - 5, maxRoll), -maxRoll);
            }
            else if (padState.IsButtonDown(Buttons.LeftTrigger))
            {
                float maxRoll = padState.Triggers.Left * 90;
                zRotation = Math.Max(Math.Min(zRotation + 5, maxRoll), -maxRoll);
            }
            else if (leftThumbstick.X == 0)
            {
                if (zRotation > 0)
                    zRotation = Math.Max(zRotation - 5, 0f);
                else if (zRotation < 0)
                    zRotation = Math.Min(zRotation + 5, 0f);
            }
            else
            {
                zRotation = -leftThumbstick.X * 30;
            }

            float rollRotation = zRotation;

            // A barrel roll starts only on the first frame a shoulder button goes down and only
            // when no roll is running. Right shoulder gives +2.75 and left gives -2.75.
            if (padState.IsButtonDown(Buttons.RightShoulder) && previousPadState.Buttons.RightShoulder == ButtonState.Released)
            {
                if (barrelRollTimer <= 0)
                {
                    barrelRollTimer = 360;
                    barrelRollDirection = 2.75f;
                }

            }
            else if (padState.IsButtonDown(Buttons.LeftShoulder))
            {
                if (previousPadState.Buttons.LeftShoulder == ButtonState.Released && barrelRollTimer <= 0)
                {
                    barrelRollTimer = 360;
                    barrelRollDirection = -2.75f;
                }
            }
            // The remaining milliseconds are added to the roll in degrees, so the ship starts a
            // full turn off and unwinds to level as the roughly 360 ms countdown reaches zero.
            if (barrelRollTimer > 0)
            {
                barrelRollTimer -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (barrelRollDirection < 1f)
                {
                    rollRotation -= barrelRollTimer;
                }
                else
                {
                    rollRotation += barrelRollTimer;
                }
            }



            //Save ship rotation [used to transform laser vectors before adding them]
            this.rotation =
                Quaternion.CreateFromAxisAngle(Vector3.Right, MathHelper.ToRadians(xRotation)) *
                    Quaternion.CreateFromAxisAngle(Vector3.Backward, MathHelper.ToRadians(rollRotation));

            //Apply ship transform and increment player's position in world space
            position += shipDirection;
            
            // While rolling the ship also slides 3 × 2.75 = 8.25 units sideways per frame, in the
            // roll's direction.
            if (barrelRollTimer > 0)
            {
                this.position.X += 3f * barrelRollDirection;
            }

            // The crosshair sits 1000 aim vectors ahead. Because the aim is scaled by frame time,
            // aim Z of -6.67 puts it about 6670 units ahead at 60 fps.
            this.crossHairsPosition = this.position + (this.aimDirection * 1000);
            
            // Engine nozzles at left, right and centre of the tail follow the ship's pitch, roll,
            // position and jolt. They draw one step after the ship and switch to turbo colour and
            // speed 10 when boosting.
            for (int i = 0; i < engineEmitters.Length; i++)
            {
                ParticleEmitter engineEmitter = engineEmitters[i];
                if (this.turbo)
                {
                    engineEmitter.Color = this.emitterColorTurbo;
                    engineEmitter.Speed = 10;
                }
                else
                {
                    engineEmitter.Color = this.emitterColor;
                    engineEmitter.Speed = 5;
                }
                Vector3 localOffset;
                if (i == 0)
                {
                    localOffset = new Vector3(-.46f, .45f, 2.5f);
                }
                else if (i == 1)
                {
                    localOffset = new Vector3(.5f, .45f, 2.5f);
                }
                else
                {
                    localOffset = new Vector3(.05f, .45f, 2.5f);
                }

                localOffset += positionOffset;

                engineEmitter.Position =
                    Vector3.Transform(localOffset, Matrix.CreateFromQuaternion(this.rotation) * Matrix.CreateTranslation(this.position));

                engineEmitter.DrawOrder = DrawOrder + 1;
            }

            // Only the current weapons are moved to the ship's draw order; the other emitters keep
            // whatever order they had.
            this.CurrentBaseWeapon.DrawOrder = this.DrawOrder; ;
            this.CurrentSubWeapon.DrawOrder = this.DrawOrder; ;

            //Calculate bounding box and sphere now that player has moved
            this.boundingSphere.Center =
                Vector3.Transform(
                    modelSpaceBoundingSphere.Center,
                    transforms[0] *
                    Matrix.CreateScale(this.scale) *
                    Matrix.CreateFromQuaternion(this.rotation) *
                    Matrix.CreateTranslation(this.position));

            // The centre uses root bone, scale, rotation and position but not the jolt offset. The
            // radius is scaled only, so a non-uniform model transform is not reflected.
            this.boundingSphere.Radius = this.modelSpaceBoundingSphere.Radius * this.scale;

            // No firing while dead or mid barrel roll.
            if (!this.dead && barrelRollTimer <= 0)
            {
                //Fire base weapon
                if (padState.IsButtonDown(Buttons.A) && previousPadState.IsButtonUp(Buttons.A) ||
                    keyboardState.IsKeyDown(Keys.Space) && previousKeyboardState.IsKeyUp(Keys.Space))
                {
                    this.FireWeapon(aimDirection, gameTime);
                }
                else if (this.ShipGame.AutoFireEnabled && padState.IsButtonDown(Buttons.A) && previousPadState.IsButtonDown(Buttons.A))
                {
                    if (autoFireTimer.Running)
                    {
                        this.autoFireTimer.Update(gameTime);
                        if (!autoFireTimer.Running)
                        {
                            this.FireWeapon(aimDirection, gameTime);
                        }
                    }
                    else
                    {
                        autoFireTimer.Start(200);
                    }
                }
                else if (padState.IsButtonUp(Buttons.A))
                {
                    if (autoFireTimer.Running)
                    {
                        this.autoFireTimer.Stop();
                    }
                }

                //Fire sub weapon
                if (padState.IsButtonDown(Buttons.X) && previousPadState.IsButtonUp(Buttons.X))
                {
                    // The +1 is added only when stock is above zero, so in chaos an empty stock
                    // still clicks instead of firing.
                    if (chaosTimer.Running && this.subWeaponInventory > 0)
                    {
                        subWeaponInventory++;//give back the one that is going to be fired.
                    }
                    this.FireSubWeapon(gameTime, aimDirection);
                }
            }            

            //Create explosions around ship during death sequence.
            if (deathExplosions == 1 && deathTimer.Current > deathTimer.Length * 0.75f)
            {
                this.ShipGame.PlayExplosion(this.position + this.shipDirection * 20, 0);
                deathExplosions--;
                this.ResetBaseWeapon();
            }
            else if (deathExplosions == 2 && deathTimer.Current > deathTimer.Length * 0.5f)
            {
                this.ShipGame.PlayExplosion(this.position + this.shipDirection * 20, 0);
                deathExplosions--;
            }
            else if (deathExplosions == 3 && deathTimer.Current > deathTimer.Length * 0.25f)
            {
                this.ShipGame.PlayExplosion(this.position + this.shipDirection * 20, 0);
                deathExplosions--;
            }

            // Saved last, so next frame's press checks compare against this frame.
            previousPadState = padState;
            previousKeyboardState = keyboardState;

            // The camera is updated after the ship has moved, so it follows this frame's position.
            this.ShipGame.UpdateCamera();

            base.Update(gameTime);
        }

        /// <summary>
        /// Clears sub-weapon emitters, chaos, score and weapons, then places the ship at (0, 0,
        /// -100) with full hp and starts the respawn sequence. Kill and shot totals are not reset
        /// here.
        /// </summary>
        public void RestartGame()
        {
            subWeapons[0].Reset();
            subWeapons[1].Reset();
            subWeapons[2].Reset();

            // Sampling the pad now means a button still held from the menu does not count as a
            // fresh press on the first frame.
            this.previousPadState = GamePad.GetState(this.ShipGame.ActiveControllerIndex);

            this.chaosTimer.Stop();

            score = 0;
            this.baseWeaponLevel = 0;
            this.baseWeaponType = PlayerWeaponType.Standard;
            this.subWeaponInventory = 0;

            UpdateInventoryString();
            UpdateBaseWeaponString();

            this.Position = new Vector3(0, 0, -100);
            this.hp = this.maxHP;

            Respawn();
        }

        /// <summary>
        /// Flags this player as respawning. 
        /// </summary>
        public void Respawn()
        {
            // Starts the 2000 ms sequence that Update turns into reappearing, engines restarting
            // and the hp ramp. The dead flag clears only when it ends.
            respawnTimer.Start(2000);

            boostSoundInstance.Play();
        }

        /// <summary>
        /// Stops the looped boost sound, which otherwise keeps playing after Respawn started it.
        /// </summary>
        public void End()
        {
            boostSoundInstance.Stop();            
        }

        #region Weapon Updating
        /// <summary>
        /// Builds "x" followed by the stock count, then caches the string for the HUD property.
        /// </summary>
        private void UpdateInventoryString()
        {
            sbSubWeaponInventory.Set("x");
            sbSubWeaponInventory.Append(this.subWeaponInventory, 2);

            strSubWeaponInventory = sbSubWeaponInventory.ToString();
        }

        /// <summary>
        /// Shows the stored level plus one, so level 4 reads "L.5".
        /// </summary>
        private void UpdateBaseWeaponString()
        {
            sbBaseWeaponLevel.Set("L.");
            sbBaseWeaponLevel.Append(this.baseWeaponLevel + 1, 1);

            strBaseWeaponLevel = sbBaseWeaponLevel.ToString();
        }

        /// <summary>
        /// Ignored during chaos, death, while dead or after level completion. A different type
        /// replaces the stock, while the same type adds to it, capped at 99. Homing adds 5: 0
        /// becomes 5, then 10, and 97 becomes 99.
        /// </summary>
        public void UpdateSubWeapon(SubWeaponType pickupWeaponType)
        {
            if (ChaosTimer.Running || this.deathTimer.Running || this.dead || ShipGame.Level.Complete)
            {
                return;
            }
            pickupSound.Play();
            this.weaponUpgrading = true;
            this.flashTimer = 0;
            colorizeColor = Color.Magenta;

            if (pickupWeaponType != this.subWeaponType)//Pickup weapon != current weapon so reset inventory to 0
            {
                this.subWeaponInventory = 0;
            }

            this.subWeaponType = pickupWeaponType;
            // Clearing grenadeFlying here means a grenade thrown before the pickup can no longer
            // be detonated with X.
            this.grenadeFlying = false;
            this.subWeaponInventory = Math.Min(99, this.subWeaponInventory + this.CurrentSubWeapon.InventoryAddAmount);

            UpdateInventoryString();
        }
        /// <summary>
        /// Starts only the rainbow flash and heal sound; no health or lives are changed here.
        /// </summary>
        public void PickupLife(GameTime gameTime)
        {
            if (this.deathTimer.Running || this.dead)
            {
                return;
            }
            this.pickingupLife = true;
            this.flashTimer = 0;
            healSound.Play();
        }

        /// <summary>
        /// Ignored during chaos, death, while dead or after level completion. The flash and sound
        /// start before the trial check, so in trial mode at level 2 or above a pickup flashes in
        /// the previous colour, plays its sound and changes nothing, even for another weapon type.
        /// </summary>
        public void UpdateBaseWeapon(PlayerWeaponType weaponType)
        {
            if (ChaosTimer.Running || this.deathTimer.Running || this.dead || ShipGame.Level.Complete)
            {
                return;
            }
            this.weaponUpgrading = true;
            this.flashTimer = 0;

            pickupSound.Play();
            if (Guide.IsTrialMode)
            {
                if (this.baseWeaponLevel >= 2)
                {
                    return;
                }
            }

            #region New weapon type colorization
            if (weaponType == PlayerWeaponType.Laser)
            {
                colorizeColor = Color.SkyBlue;
            }
            else if (weaponType == PlayerWeaponType.Standard)
            {
                colorizeColor = Color.Orange;

            }
            else if (weaponType == PlayerWeaponType.Lightning)
            {
                colorizeColor = Color.MediumOrchid;

            }
            else if (weaponType == PlayerWeaponType.Wave)
            {
                colorizeColor = Color.LimeGreen;

            }
            #endregion

            // A different type switches weapons at level 0. The same type levels up, capped at 3
            // for Laser and 4 for the others: Wave at 3 goes to 4 and stays there.
            if (this.baseWeaponType != weaponType)//New Weapon
            {
                this.baseWeaponType = weaponType;
                this.baseWeaponLevel = 0;
            }
            else//Upgrade Weapon (has laser, lightning, standard, wave leveling.
            {
                if (this.baseWeaponType == PlayerWeaponType.Laser)
                {
                    if (this.baseWeaponLevel < 3)
                    {
                        this.baseWeaponLevel++;
                    }
                }
                else if (this.baseWeaponType == PlayerWeaponType.Standard)
                {
                    if (this.baseWeaponLevel < 4)
                    {
                        this.baseWeaponLevel++;
                    }
                }
                else if (this.baseWeaponType == PlayerWeaponType.Lightning)
                {
                    if (this.baseWeaponLevel < 4)
                    {
                        this.baseWeaponLevel++;
                    }
                }
                else if (this.baseWeaponType == PlayerWeaponType.Wave)
                {
                    if (this.baseWeaponLevel < 4)
                    {
                        this.baseWeaponLevel++;
                    }
                }
            }

            UpdateBaseWeaponString();
        }
        #endregion

        /// <summary>
        /// Ignored when dead, dying, respawning, in chaos or invincible. HP can drop below zero,
        /// and the first hit that reaches 0 or less starts the 2000 ms death sequence with three
        /// explosions. Later hits are then ignored because the death timer is running.
        /// </summary>
        public void TakeDamage(GameTime gameTime, int damage)
        {
            if (dead || this.deathTimer.Running || this.respawnTimer.Running || this.chaosTimer.Running || this.invensibilityTimer.Running)
                return;

            this.colorizeColor = Color.Red;
            takingDamage = true;
            healing = false;
            flashTimer = 0;

            HP -= damage;

            if (HP <= 0)
            {
                deathTimer.Start(2000);
                deathExplosions = 3;
            }
        }

        /// <summary>
        /// While this runs, TakeDamage is ignored and the ship flashes. When it ends, Update
        /// unpauses the chaos timer.
        /// </summary>
        public void StartInvincibility(float length)
        {
            invensibilityTimer.Start(length);
        }

        /// <summary>
        /// Blocked in chaos, death or while dead, but allowed while respawning or invincible. It
        /// cancels a damage flash so the blue heal flash shows. HP 45 healed by 10 clamps to 50.
        /// </summary>
        public void Heal(GameTime gameTime, int amount)
        {
            if (this.ChaosTimer.Running || this.deathTimer.Running || this.dead)
                return;

            colorizeColor = Color.Blue;

            takingDamage = false;
            healing = true;
            flashTimer = 0;

            healSound.Play();

            HP = Math.Min(MaxHP, HP + amount);
        }

        #region Drawing
        /// <summary>
        /// Nothing is drawn on the main menu, after a win, when dead with no respawn running, or at
        /// zero opacity, which covers the first second of a respawn. Otherwise each effect gets the
        /// world, camera, tint and opacity values Update computed.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (this.ShipGame.GameState == GameState.MainMenu)
            {
                return;
            }

            if (this.ShipGame.GameWon)
            {
                return;
            }

            if (this.dead && !this.respawnTimer.Running)
            {
                return;
            }
            if (opacity == 0)
            {
                return;
            }

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    // The world matrix includes the jolt offset, which the bounding sphere leaves
                    // out.
                    effect.Parameters["xWorld"].SetValue(
                        transforms[mesh.ParentBone.Index] *
                        Matrix.CreateScale(this.scale) *
                        Matrix.CreateFromQuaternion(this.rotation) *
                        Matrix.CreateTranslation(this.position + this.positionOffset)
                        );

                    effect.Parameters["xView"].SetValue(ShipGame.ViewMatrix);
                    // The inverse view is recomputed for every effect of every mesh.
                    effect.Parameters["xViewInv"].SetValue(Matrix.Invert(ShipGame.ViewMatrix));
                    effect.Parameters["xCameraPos"].SetValue(new Vector4(ShipGame.CameraPosition, 1f));
                    effect.Parameters["xProjection"].SetValue(ShipGame.ProjectionMatrix);

                    effect.Parameters["xDiffuseColor"].SetValue(this.colorizeColor.ToVector4());
                    effect.Parameters["xColorizeAmt"].SetValue(colorizeAmt);
                    // Blending is switched on only for a partly transparent ship and switched off
                    // again after each mesh, so later draws are not blended.
                    if (opacity < 1)
                    {
                        this.GraphicsDevice.RenderState.AlphaBlendEnable = true;
                        ShipGame.SetBlendMode(BlendModes.Default);
                    }
                    effect.Parameters["xOpacity"].SetValue(opacity);
                }
                mesh.Draw();
                if (opacity < 1)
                {
                    this.GraphicsDevice.RenderState.AlphaBlendEnable = false;
                }
            }
        }
        #endregion
        #endregion
    }
}
