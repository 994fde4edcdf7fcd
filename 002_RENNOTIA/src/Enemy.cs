/*
 * Drives a squad enemy ship through its states: flying to its squad slot, holding formation,
 * breaking off as a kamikaze, facing the player, firing lasers, flashing when hit, and dropping a
 * pickup when destroyed. InterpolationAnimation eases the ship's rotation a fixed fraction per
 * frame. FormationPattern walks an array of enemy type ids under a repeat rule. Settings and
 * ColorScheme must be set before Initialize, which loads the model from them. Spawn or Respawn
 * then reset per-life state. Update recomputes currentTransform and the bounds each frame, and
 * Draw renders with whatever transform Update last produced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RENNOTIA.Squad;
using RENNOTIA;

namespace RENNOTIA {
    /// <summary>
    /// Advances per GetNext call, not per elapsed time. At speed 1 each call adds 0.06, so about 17
    /// calls reach the target. The timer starts at 1, so a new instance reports not running.
    /// </summary>
    public class InterpolationAnimation {
        /// <summary>
        /// The timer for the animation. It runs from 0 to 1 and is not clamped.
        /// </summary>
        float timer = 1f;
        public Vector3 Target {
            get {
                return target;
            }
        }

        float speed = 1f;
        /// <summary>
        /// The speed of the animation.
        /// </summary>
        public float Speed {
            get {
                return speed;
            }
            set {
                speed = value;
            }
        }

        /// <summary>
        /// Returns true if the animation is currently playing.
        /// </summary>
        public bool Running {
            get {
                return timer < 1f;
            }
        }

        Vector3 start;
        Vector3 target;
        /// <summary>
        /// Plays the animation.
        /// </summary>
        /// <param name="start">The start position.</param>
        /// <param name="target">The target position.</param>
        /// <param name="speed">The speed multiplier to play the animation at.</param>
        public void Play(Vector3 start, Vector3 target, float speed) {
            this.speed = speed;
            this.start = start;
            this.target = target;
            // Restarts from zero even if an animation is already running, beginning at the given
            // start rather than the current interpolated point.
            timer = 0f;
        }

        /// <summary>
        /// Gets the next position in the interpolation animation.
        /// </summary>
        /// <returns>The next position in the interpolation animation.</returns>
        public Vector3 GetNext() {
            // The timer is not clamped and Vector3.Lerp extrapolates. After 17 calls at speed 1
            // the timer is 1.02, which lands 2% past the target.
            timer += speed * 0.06f;
            return Vector3.Lerp(start, target, timer);
        }

        /// <summary>
        /// Cancels the current animation.
        /// </summary>
        public void Cancel() {
            timer = 1f;
        }
    }

    /// <summary>
    /// Index starts at 0, so without a Reset the first NextID returns element 1. Reset sets -1 so
    /// the first call returns element 0.
    /// </summary>
    public class FormationPattern {
        int[] enemyTypes;
        PatternRepeatType repeatType;
        int index;
        int indexDirection = 1;

        bool alternateHue;
        int hueIndex;

        public int HueShift {
            get {
                // Only ever 0 or 180, since hueIndex is only set to 0 or 1.
                return hueIndex * 180;
            }
        }

        public FormationPattern(PatternRepeatType repeatType, int[] enemyTypes, bool alternateHue) {
            this.repeatType = repeatType;
            this.enemyTypes = enemyTypes;
            this.alternateHue = alternateHue;
        }

        public void Reset() {
            index = -1;
            indexDirection = 1;
        }

        /// <summary>
        /// Gets the next enemy type in the pattern.
        /// </summary>
        /// <returns>The next enemy type.</returns>
        public int NextID() {
            // Toggles on every call, so after construction the sequence of shifts is 180, 0, 180,
            // and so on. Reset does not touch hueIndex.
            if(alternateHue) {
                // if hue is 0, then it is now 1 and vice versa
                if(hueIndex == 0) hueIndex = 1;
                else hueIndex = 0;
            } else {
                hueIndex = 0;
            }


            index = index + indexDirection;
            // Only reachable when Mirror is walking backward past 0. It bounces to index 1. A
            // length-3 Mirror pattern therefore yields 0,1,2,1,0,1,2.
            if(index < 0) {
                indexDirection = 1;
                index = 1;
            }
            // Clamp stops on the last element by zeroing the step. Tile wraps to 0. Mirror turns
            // back to the second-last element, and a single-element array stays at 0. An empty
            // array makes the final indexing throw.
            if(index >= enemyTypes.Length) {
                if(repeatType == PatternRepeatType.Clamp) {
                    index = enemyTypes.Length - 1;
                    indexDirection = 0;
                } else if(repeatType == PatternRepeatType.Tile) {
                    index = 0;
                } else if(repeatType == PatternRepeatType.Mirror) {
                    if(enemyTypes.Length > 1) {
                        index = enemyTypes.Length - 2;
                        indexDirection = -1;
                    } else {
                        index = 0;
                    }
                }
            }
            return enemyTypes[index];
        }
    }

    /// <summary>
    /// An enemy that can be a member of a squad.
    /// </summary>
    public class Enemy : GameObject {
        #region Properties

        /// <summary>
        /// Compared with how far the enemy is ahead of the player along Z, not with the full 3D
        /// distance.
        /// </summary>
        float maxFireDistance = 1750f;

        bool inView = false;
        bool pointTowardPlayer = true;
        bool invincible = false;
        public bool TakingDamage {
            get {
                return takingDamage;
            }
        }

        string contentName;

        float accuracy = 0.2f;
        /// <summary>
        /// The paramter used for calculating the offset from the aiming point.
        /// A value of 1 will be 100% accuracy, a value of 0 will be 0% accuracy. Only used
        /// when the terminator is enabled.
        /// </summary>
        public float Accuracy {
            get {
                return accuracy;
            }
            set {
                accuracy = value;
            }
        }

        public int MaxHP {
            get {
                return maxHP;
            }
            set {
                maxHP = value;
            }
        }

        public bool Invincible {
            get {
                return invincible;
            }
            set {
                invincible = value;
            }
        }

        protected bool takingDamage;
        protected float flashTime;

        bool terminator;
        /// <summary>
        /// The enemy aims its shots at the player.
        /// </summary>
        public bool Terminator {
            get {
                return terminator;
            }
            set {
                terminator = value;
            }
        }

        /// <summary>
        /// Counted down in milliseconds in Update once enabled. On reaching zero the enemy switches
        /// to Kamikaze.
        /// </summary>
        float kamikazeTimer;
        public float KamikazeTimer {
            get {
                return kamikazeTimer;
            }
            set {
                kamikazeTimer = value;
            }
        }
        bool kamikazeTimerEnabled;

        int hp;
        int maxHP;
        /// <summary>
        /// The current HP of the enemy.
        /// </summary>
        public int HP {
            get {
                return hp;
            }
            set {
                this.hp = value;
            }
        }

        RENNOTIA.Squad.Squad squad;
        /// <summary>
        /// The squad assigned to this enemy. Can be null.
        /// </summary>
        public RENNOTIA.Squad.Squad Squad {
            get {
                return squad;
            }
            set {
                squad = value;
            }
        }

        /// <summary>
        /// Must be set before Initialize, Spawn or Respawn. LoadSettings, Speed and UpdateContent
        /// all read it without a null check.
        /// </summary>
        EnemySettings enemySettings = null;
        /// <summary>
        /// The settings for the ship.
        /// </summary>
        public EnemySettings Settings {
            get {
                return enemySettings;
            }
            set {
                enemySettings = value;
            }
        }

        /// <summary>
        /// Red-flash strength sent to the shader. Update resets it to 0 every frame unless a hit is
        /// still flashing.
        /// </summary>
        protected float colorizeAmt = 0;

        protected float hueShift = 0f;
        public float HueShift {
            get {
                return hueShift;
            }
            set {
                hueShift = value;
            }
        }

        public string ContentName {
            get {
                return contentName;
            }
            set {
                contentName = value;
            }
        }

        ColorScheme colorScheme;
        public ColorScheme ColorScheme {
            get {
                return colorScheme;
            }
            set {
                colorScheme = value;
            }
        }

        /// <summary>
        /// If an enemy sees a player, they will shoot at them if they are in firing range.
        /// </summary>
        public bool InView {
            get {
                return inView;
            }
        }

        EnemyState state;
        public EnemyState State {
            get {
                return state;
            }
            set {
                state = value;
            }
        }

        /// <summary>
        /// Available counts as dead, so a pooled enemy that has not been spawned is skipped by Draw
        /// and by the death logic in TakeDamage.
        /// </summary>
        public override bool Dead {
            get {
                return (State == EnemyState.Dead || State == EnemyState.Available);
            }
        }

        protected Matrix[] transforms;

        public float Speed {
            get {
                return enemySettings.ForwardSpeed;
            }
        }

        protected float fireRate;
        protected float laserTimer;

        public Vector3 Position {
            get {
                return position;
            }
            set {
                position = value;
            }
        }
        protected Vector3 position = new Vector3(0, 0, 0);
        Vector3 squadOffset = new Vector3(0, 0, 0);
        public Vector3 SquadOffset {
            get {
                return squadOffset;
            }
            set {
                squadOffset = value;
            }
        }
        /// <summary>
        /// The position of the squad plus the squad offset.
        /// </summary>
        public Vector3 SquadPosition {
            // Reads squad without a null check. Respawn clears Squad, and this is read only while
            // Forming.
            get {
                return squad.Position + squadOffset;
            }
        }

        Vector3 direction = Vector3.Backward;
        public Vector3 Direction {
            get {
                return direction;
            }
            set {
                direction = value;
            }
        }

        /// <summary>
        /// The orientation along the y coordinate system, degrees
        /// </summary>
        protected Vector3 rotation = new Vector3(0);

        protected InterpolationAnimation rotationAnimation = new InterpolationAnimation();
        
        /// <summary>
        /// Added to the translation in UpdateCurrentTransform only. The bounding box ignores it.
        /// </summary>
        protected Vector3 positionOffset = Vector3.Zero;

        protected ShipGame ShipGame {
            get {
                return (ShipGame)Game;
            }
        }

        /// <summary>
        /// Used for drawing the current transformation.
        /// </summary>
        protected Matrix currentTransform;

        protected Model model;

        /// <summary>
        /// The model-space bounding sphere of the object that isn't scaled.
        /// </summary>
        protected BoundingSphere modelSpaceBoundingSphere;
        /// <summary>
        /// The bounding box of the model that isn't scaled.
        /// </summary>
        protected BoundingBox modelSpaceBoundingBox;
        protected BoundingBox scaledBoundingBox;

        #endregion

        #region Constructor

        public Enemy(Game game) : base(game) {

            // Placeholder scale. LoadSettings replaces it with the settings scale during
            // Initialize and Spawn.
            scale = 10;
        }

        #endregion

        #region Loading

        public override void Initialize() {

            // the models must be initialized after the constructor in case multiple aircraft were created
            // since this constructor must be called after model loading. The bad thing is that if you don't use this
            // method, it won't work
            UpdateContent();
            // Only transforms[0], the root bone, is used later by UpdateCurrentTransform.
            transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);
            // The sphere comes from the first mesh alone.
            modelSpaceBoundingSphere = model.Meshes[0].BoundingSphere;
            boundingSphere = modelSpaceBoundingSphere;

            modelSpaceBoundingBox = GetBoundingBoxFromModel(model);
            // Settings must load before the scaled box is built, because the box uses the scale
            // from the settings.
            LoadSettings();
            CreateScaledBoundingBox();

            base.Initialize();
        }

        /// <summary>
        /// Produces an accurate bounding box from the vertices of the model.
        /// </summary>
        public BoundingBox GetBoundingBoxFromModel(Model model) {
            BoundingBox box = new BoundingBox();
            foreach (ModelMesh mesh in model.Meshes) {
                VertexPositionNormalTexture[] vertices = new VertexPositionNormalTexture[mesh.VertexBuffer.SizeInBytes / VertexPositionNormalTexture.SizeInBytes];
                mesh.VertexBuffer.GetData(vertices);
                Vector3[] points = new Vector3[vertices.Length];
                for (int i = 0; i < points.Length; i++) {
                    points[i] = vertices[i].Position;
                }
                box = BoundingBox.CreateMerged(box, BoundingBox.CreateFromPoints(points));
            }
            return box;
        }

        /// <summary>
        /// Gets the content appropriate for the color scheme.
        /// </summary>
        public virtual void UpdateContent() {
            if (model != null) {
                model = null;
            }
            // Builds the path from the ColorScheme name and Settings.ContentName, not the
            // ContentName property. ContentManager returns its cached model for a name it has
            // already loaded.
            model = Game.Content.Load<Model>("Models//" + ColorScheme + "//" + Settings.ContentName);
        }

        #endregion

        #region Updating

        protected virtual void UpdateCurrentTransform() {
            // Applies the root bone, uniform scale, and yaw/pitch/roll in degrees with 180 added
            // to yaw, then translates to position plus positionOffset.
            currentTransform = transforms[0] 
                * Matrix.CreateScale(scale)
                * Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(rotation.Y + 180), MathHelper.ToRadians(rotation.X), MathHelper.ToRadians(rotation.Z))
                * Matrix.CreateTranslation(position + positionOffset);
        }

        public override void Update(GameTime gameTime) {

            if (ShipGame.GameState != GameState.Playing) {
                return;
            }

            if(State == EnemyState.Available) {
                return;
            }

            // Cleared every frame and set again only when the bounding sphere touches the view
            // frustum.
            inView = false;

            if (State != EnemyState.Dead) {

                colorizeAmt = 0;
                // flashTime accumulates milliseconds since the last hit and feeds the RedFlash
                // curve. The flash ends once 500 ms have passed.
                if (takingDamage) {
                    flashTime += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                    colorizeAmt = ShipGame.Effects.RedFlash.Evaluate(flashTime);
                    if (flashTime > 500) {
                        takingDamage = false;
                    }
                }

                // When the countdown expires, the enemy aims at the player offset by -50..49 in X
                // and Y, since Random.Next() is non-negative. Z is then forced to -0.1 before
                // normalizing, so the dive is almost all sideways. For example, delta (30,40,500)
                // becomes about (0.6,0.8,-0.002).
                if (kamikazeTimerEnabled) {
                    kamikazeTimer -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                    if (kamikazeTimer <= 0) {
                        kamikazeTimerEnabled = false;

                        State = RENNOTIA.Squad.EnemyState.Kamikaze;
                        Vector3 destination = ShipGame.Player.Position;
                        destination.X += -50 + ShipGame.Random.Next() % 100;
                        destination.Y += -50 + ShipGame.Random.Next() % 100;
                        direction = destination - position;
                        direction.Z = -0.1f;
                        direction.Normalize();

                    }
                }

                // Targets yaw from atan2(X,Z) and pitch from atan2(Y,Z) minus 10 degrees. The
                // float targets almost never match exactly, so Play restarts every frame from the
                // current rotation. Each GetNext then moves 6% of the remaining gap, giving an
                // exponential ease.
                if (State == EnemyState.Formation || State == EnemyState.Kamikaze || State == EnemyState.Static) {
                    Vector3 playerPos = ShipGame.Player.Position;

                    // rotate the ship to face the player

                    Vector3 delta = playerPos - position;
                    Vector3 targetRotation = Vector3.Zero;
                    targetRotation.Y = MathHelper.ToDegrees((float)Math.Atan2(delta.X, delta.Z));
                    targetRotation.X = MathHelper.ToDegrees((float)Math.Atan2(delta.Y, delta.Z)) - 10;
                    if(targetRotation != rotation) {
                        rotationAnimation.Play(rotation, targetRotation, 1f);
                    }

                    if (State == EnemyState.Kamikaze) {
                        // Moves 100 units per second along the unit dive direction.
                        position += direction * (float)gameTime.ElapsedGameTime.TotalSeconds * 100;
                    }
                } else {
                    // Forming and any other non-combat state face the movement direction on yaw
                    // only, with pitch and roll eased toward 0.
                    Vector3 targetRotation = Vector3.Zero;
                    Vector3 dir = direction;
                    dir.Normalize();
                    targetRotation.Y = MathHelper.ToDegrees((float)Math.Atan2(dir.X, dir.Z));
                    if(targetRotation != rotation) {
                        rotationAnimation.Play(rotation, targetRotation, 1f);
                    }
                }
                if(rotationAnimation.Running) {
                    rotation = rotationAnimation.GetNext();
                }

                // UPDATE theBOUNDING SPHERE!
                UpdateCurrentTransform();
                // The sphere follows the full transform. The box is the axis-aligned scaled box
                // shifted by position only, so it ignores rotation.
                boundingSphere.Center = Vector3.Transform(modelSpaceBoundingSphere.Center, currentTransform);
                boundingBox = scaledBoundingBox;

                boundingBox.Max += position;
                boundingBox.Min += position;
                boundingSphere.Radius = (modelSpaceBoundingSphere.Radius * scale);

                // Direction is added unscaled each frame, so its length is the per-frame step.
                // Snapping when within one step prevents overshoot: 12 away with step 5 goes to 7,
                // then 2, then snaps. Arrival arms the kamikaze timer that Spawn set.
                if (State == EnemyState.Forming) {
                    double distance = (position - SquadPosition).Length();
                    if(distance <= direction.Length()) {
                        position = SquadPosition;
                        State = EnemyState.Formation;
                        StartKamikazeTimer();
                    } else {
                        position += direction;
                    }
                }

                // Positive when the enemy is ahead of the player, at lower Z.
                float distanceFromPlayer = ShipGame.Player.Position.Z - position.Z;

                if (boundingSphere.Intersects(ShipGame.BoundingFrustum)) {
                    inView = true;

                    // if the enemy is in the formation, have it shoot at you
                    if (State == EnemyState.Formation || State == EnemyState.Kamikaze) {
                        // Only Formation and Kamikaze ships shoot, and only while visible and
                        // within 1750 along Z.
                        if (distanceFromPlayer < maxFireDistance) {
                            FireWeapon(gameTime);
                        }
                    }

                    // Only enemies still in front of the player are put into the collision
                    // partitions.
                    if (position.Z < ShipGame.Player.Position.Z) {
                        ShipGame.AddToPartitions(this);
                    }
                }

                // Any living ship more than 10 units behind the camera is marked Dead, unless it
                // is still Forming toward its slot.
                if (!Dead && position.Z - 10 > ShipGame.CameraPosition.Z) {
                    if (State != EnemyState.Forming) {
                        State = EnemyState.Dead;
                    }
                }
            }

            base.Update(gameTime);
        }

        protected void CreateScaledBoundingBox() {
            // Scaling the 8 corners and rebuilding from points gives the box at settings scale, in
            // model space before translation.
            Vector3[] pts = new Vector3[8];
            modelSpaceBoundingBox.GetCorners().CopyTo(pts, 0);
            for(int i = 0; i < pts.Length; i++) {
                pts[i] = Vector3.Transform(pts[i], Matrix.CreateScale(scale));
            }
            scaledBoundingBox = BoundingBox.CreateFromPoints(pts);
        }

        protected void LoadSettings() {
            // Restores full HP and the settings scale. Up to 250 of random jitter is added to the
            // fire rate per enemy.
            MaxHP = enemySettings.MaxHP;
            HP = MaxHP;
            scale = enemySettings.Scale;
            fireRate = enemySettings.FireRate + (float)ShipGame.Random.NextDouble() * 250;
        }

        public void Respawn() {
            // The Z is 2000 to 2999 ahead of the camera. X and Y are then replaced to lie within
            // -300..299 and -100..99 of the player. The enemy is left Available, so Update and
            // Draw skip it until its state changes.
            position = new Vector3(-ShipGame.FieldWidth/2 + ShipGame.Random.Next() % ShipGame.FieldWidth, -ShipGame.FieldHeight/2 + ShipGame.Random.Next() % ShipGame.FieldHeight, ShipGame.CameraPosition.Z - (2000 + ShipGame.Random.Next() % 1000));
            position.X = ShipGame.Player.Position.X - 300 + ShipGame.Random.Next() % 600;
            position.Y = ShipGame.Player.Position.Y - 100 + ShipGame.Random.Next() % 200;
            Squad = null;

            kamikazeTimerEnabled = false;
            kamikazeTimer = 2000 + ShipGame.Random.Next() % 5000;

            boundingSphere.Center = Vector3.Transform(modelSpaceBoundingSphere.Center, Matrix.CreateScale(scale) * Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(rotation.Y + 180), MathHelper.ToRadians(rotation.X), MathHelper.ToRadians(rotation.Z)) * Matrix.CreateTranslation(position));
            boundingSphere.Radius = (modelSpaceBoundingSphere.Radius * scale);
            CreateScaledBoundingBox();

            takingDamage = false;
            flashTime = 0f;
            State = EnemyState.Available;
            HP = 50;

            Terminator = ShipGame.Random.NextDouble() < 0.1;

            fireRate = 250 + (float)ShipGame.Random.NextDouble() * 250;
            laserTimer = fireRate;

            giveEnabled = true;

            // These final assignments decide the terminator flag and fire rate. Terminators fire
            // at twice the base rate.
            Terminator = ShipGame.Random.NextDouble() < enemySettings.TerminatorChance;
            fireRate = enemySettings.FireRate + (float)ShipGame.Random.NextDouble() * 250;
            if(Terminator)
                fireRate = fireRate * 2;

            // maxHP becomes 50, matching the HP set above.
            maxHP = HP;
        }

        /// <summary>
        /// Fires the weapon. Checks the fire rate as well.
        /// </summary>
        private void FireWeapon(GameTime gameTime) {

            bool fire = false;
            // laserTimer is a millisecond cooldown. It counts down only while FireWeapon is
            // called, that is, while visible and in range.
            laserTimer -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (laserTimer <= 0) {
                fire = true;
            }
            
            

            if(fire) {

                Vector3 fireLeft = new Vector3(-2,0,20) + position;
                Vector3 fireRight = new Vector3(2,0,20) + position;

                if(terminator) {

                    float max = 50f;
                    Vector3 offset;

                    // Random aim error of up to ±25 in X and Y, shrunk by accuracy. With the
                    // default 0.2 the error is at most ±20.
                    offset = new Vector3(-max/2f + (float)ShipGame.Random.NextDouble() * max, -max/2f + (float)ShipGame.Random.NextDouble() * max, 0);
                    offset *= 1f - accuracy;



                    // Steps i from 480 down to 10 in fives, pairing the player predicted i-1
                    // direction units ahead with a laser that has flown 1000*(i/60) along the aim.
                    // Only targets at higher Z than the muzzle are considered.
                    for(float i = 480; i >= 10; i-= 5) {
                        Vector3 destination = ShipGame.Player.Position + ShipGame.Player.Direction * (i - 1);
                        
                        destination += offset;

                        if (destination.Z > fireLeft.Z) {
                            Vector3 intercept = destination - fireLeft;
                            float intLength = intercept.Length();
                            intercept /= intLength;
                            Vector3 pos = fireLeft + intercept * 1000 * (i/60f);

                            float dist = (destination - pos).Length();
                            if (dist < 100) {
                                // A hit solution sets a cooldown four times the fire rate. If no i
                                // matches, the method returns with the timer still expired, so it
                                // retries next frame.
                                laserTimer = fireRate*4.0f;

                                float xRot = MathHelper.ToDegrees((float)Math.Atan2(intercept.X, intercept.Z));
                                float yRot = MathHelper.ToDegrees((float)Math.Atan2(intercept.Y, intercept.Z));

                                // Yaw and pitch are taken from the aim vector so the laser model
                                // points along its flight.
                                Quaternion rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.ToRadians(xRot)) *
                                    Quaternion.CreateFromAxisAngle(Vector3.Right, MathHelper.ToRadians(-yRot));
                                ShipGame.EnemyLasers.Add(fireLeft, Color.White, intercept, new Vector3(3), 3000, rotation, this.Settings.DamageMultiplier, false);
                                ShipGame.EnemyLasers.Add(fireRight, Color.White, intercept, new Vector3(3), 3000, rotation, this.Settings.DamageMultiplier, false);

                                return;
                            }
                        }
                    }
                    return;
                    
                }

                // normal firing sequence
                Vector3 directionToFire = Vector3.Backward;
                directionToFire.Normalize();
                // Non-terminators fire both guns straight along +Z and wait one fire-rate period.
                laserTimer = fireRate;

                ShipGame.EnemyLasers.Add(fireLeft, Color.White, directionToFire, new Vector3(3), 3000, Quaternion.Identity, this.Settings.DamageMultiplier, false);
                ShipGame.EnemyLasers.Add(fireRight, Color.White, directionToFire, new Vector3(3), 3000, Quaternion.Identity, this.Settings.DamageMultiplier, false);
                
            }

            
        }

        /// <summary>
        /// Legacy update that moves the enemy straight forward.
        /// </summary>
        /// <param name="gameTime">The current game time.</param>
        public void UpdateOld(GameTime gameTime) {
            // The per-frame step is Speed times elapsed seconds along negative Z.
            direction = new Vector3(0, 0, (float)gameTime.ElapsedGameTime.TotalSeconds * -Speed);
            position += direction;

            // fire your weapon
            if (!Dead) {
                FireWeapon(gameTime);
            }

            // if the enemy has passed the camera, it has to respawn
            if (position.Z - 10 > ShipGame.CameraPosition.Z) {
                Respawn();
            }

            base.Update(gameTime);
        }

        public void StartKamikazeTimer() {
            // Keeps whatever countdown was last set, such as the 15000–29999 ms value from Spawn.
            kamikazeTimerEnabled = true;
        }

        public void StartKamikazeTimer(float timerLength) {
            kamikazeTimerEnabled = true;
            kamikazeTimer = timerLength;
        }

        public void Spawn(Vector3 position, RENNOTIA.Squad.Squad squad) {
            this.position = position;
            // Forming makes Update steer the ship to SquadPosition, so squad must be set here.
            State = EnemyState.Forming;
            this.squad = squad;
            UpdateOrder = 1;

            // LoadSettings resets HP to MaxHP before the level bonus is added below.
            LoadSettings();

            kamikazeTimerEnabled = false;
            // The kamikaze countdown is 15000–29999 ms. It is only armed once the ship reaches
            // formation.
            kamikazeTimer = 15000 + ShipGame.Random.Next() % 15000;

            // This rotation order lacks the 180 degree yaw used in UpdateCurrentTransform. The
            // next Update recomputes the center anyway.
            boundingSphere.Center = Vector3.Transform(modelSpaceBoundingSphere.Center, Matrix.CreateScale(scale) *
                Matrix.CreateRotationX(MathHelper.ToRadians(rotation.X)) * Matrix.CreateRotationY(MathHelper.ToRadians(rotation.Y)) * 
                Matrix.CreateRotationZ(MathHelper.ToRadians(rotation.Z)) * Matrix.CreateTranslation(position));
            boundingSphere.Radius = (modelSpaceBoundingSphere.Radius * scale);
            CreateScaledBoundingBox();

            takingDamage = false;
            flashTime = 0f;
            laserTimer = fireRate;

            giveEnabled = true;

            Terminator = ShipGame.Random.NextDouble() < enemySettings.TerminatorChance;
            fireRate = enemySettings.FireRate + (float)ShipGame.Random.NextDouble() * 250;

            // Adds one HP per eight levels. For example, level index 17 gives floor(2.125) = 2.
            int levelIncrease = (int)Math.Floor(ShipGame.Level.Index / 8f);
            hp += levelIncrease;
            maxHP = hp;
        }

        #endregion

        #region Taking Damage

        public override void TakeDamage(GameTime gameTime, int damage) {
            // An invincible enemy neither flashes nor loses HP.
            if(invincible) {
                return;
            }
            takingDamage = true;
            flashTime = 0f;
            HP -= damage;

            if (HP <= 0) {
                // The Dead check makes the explosions and drop roll happen once, even if further
                // hits drive HP lower.
                if (!Dead) {
                    State = EnemyState.Dead;
                    ShipGame.PlayExplosion(boundingSphere.Center, 0);
                    if (this is Boss) {
                        // Bosses get two more orange explosions 30 units either side on X.
                        ShipGame.PlayExplosion(new Vector3(boundingSphere.Center.X - 30, boundingSphere.Center.Y, boundingSphere.Center.Z), 250, new Color(255,153,51), 1.5f);
                        ShipGame.PlayExplosion(new Vector3(boundingSphere.Center.X + 30, boundingSphere.Center.Y, boundingSphere.Center.Z), 500, new Color(255, 153, 51), 1.5f);
                    }

                    // power up drop conditions
                    if ((Math.Abs(ShipGame.Player.Position.Z - position.Z) > 100) && giveEnabled) {
                        if (ShipGame.DropLife()) {
                            ShipGame.SpawnLifePickup(boundingSphere.Center);
                        } else if (ShipGame.DropBaseWeapon()) {
                            if (ShipGame.Random.NextDouble() < 0.2f) {
                                ShipGame.SpawnBaseWeaponPickup(boundingSphere.Center, (int)ShipGame.Player.BaseWeaponType);
                            } else {
                                ShipGame.SpawnBaseWeaponPickup(boundingSphere.Center, -1);
                            }
                        } else if (ShipGame.DropSubWeapon()) {
                            ShipGame.SpawnSubWeaponPickup(boundingSphere.Center);
                        } else if (ShipGame.DropHealth()) {
                            ShipGame.SpawnHealthPickup(boundingSphere.Center, 10, 10);
                        }
                    }
                }
            }
        }

        #endregion

        #region Drawing

        public override void Draw(GameTime gameTime) {
            if (ShipGame.GameState == GameState.MainMenu) {
                return;
            }

            // Dead includes Available, so pooled enemies are not drawn.
            if(Dead || !Enabled) {
                return;
            }

            // loop through a mesh, apply some conditions etc to the effect
            foreach (ModelMesh mesh in model.Meshes) {
                foreach (Effect effect in mesh.Effects) {
                    // currentTransform comes from the last Update. The view inverse and camera
                    // position are set per effect for the shader's lighting parameters.
                    effect.Parameters["xWorld"].SetValue(currentTransform);
                    effect.Parameters["xView"].SetValue(ShipGame.ViewMatrix);
                    effect.Parameters["xViewInv"].SetValue(Matrix.Invert(ShipGame.ViewMatrix));
                    effect.Parameters["xCameraPos"].SetValue(new Vector4(ShipGame.CameraPosition, 1));
                    effect.Parameters["xProjection"].SetValue(ShipGame.ProjectionMatrix);
                    effect.Parameters["xDiffuseColor"].SetValue(new Vector4(1f, 0f, 0f, 1f));
                    effect.Parameters["xColorizeAmt"].SetValue(colorizeAmt);

                    // The hue shift is applied in the shader through HSV.
                    effect.Parameters["xHSVEnabled"].SetValue(true);
                    effect.Parameters["xHueShift"].SetValue(hueShift);
                }
                mesh.Draw();
            }


        }

        #endregion
    }
}
