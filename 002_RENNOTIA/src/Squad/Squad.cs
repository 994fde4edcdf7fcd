/*
 * Manages one enemy squad from spawn until it is destroyed. Spawn or SpawnEmpty places the squad
 * ahead of the player and resets it. The formation builders then fill it through CreateEnemy until
 * the member count or the level's power budget runs out. Each Update releases dead members; once
 * no survivor is still Forming, it pushes the squad's depth away from the player at a rate that
 * depends on distance, eases its X and Y toward the player plus an offset, and lays out the
 * members by movement type. The flag dead starts true, so Update does nothing until a spawn, and
 * the kill reward can be paid only on the frame the squad empties.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
namespace RENNOTIA.Squad
{
    public class Squad : DrawableGameComponent
    {
        #region Properties

        /// <summary>
        /// Extra spacing that grows with the level index; it widens the gaps in both line
        /// formations and the circle radius.
        /// </summary>
        private float SpaceModifier 
        { 
            get 
            {
                return ShipGame.Level.Index/2;
            } 
        }
        private Vector3 startPosition;
        /// <summary>
        /// Depth gap below which Update also pulls a formed squad away at twice the player's speed;
        /// the default is 400.
        /// </summary>
        public float MinDistance
        {
            get { return minDistance; }
            set { minDistance = value; }
        }

        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }
        /// <summary>
        /// When false, Update skips positioning every member.
        /// </summary>
        public bool UpdateEnemyDirection
        {
            get { return updateEnemyDirection; }
            set { updateEnemyDirection = value; }
        }

        public MovementType MovementType
        {
            get { return movementType; }
            set { movementType = value; }
        }

        /// <summary>
        /// True once the kill count reaches numEnemies, which Spawn sets to the number of members
        /// actually created; callers count kills through EnemiesPlayerKilled.
        /// </summary>
        public bool PlayerKilledAll
        {
            get { return enemiesPlayerKilled == numEnemies; }
        }
        public int EnemiesPlayerKilled
        {
            get { return enemiesPlayerKilled; }
            set { enemiesPlayerKilled = value; }
        }
        public int NumEnemies
        {
            get { return numEnemies; }
            set { numEnemies = value; }
        }

        public bool Dead { get { return dead; } }

        private ShipGame ShipGame
        {
            get { return (ShipGame)Game; }
        }

        #endregion
        #region Fields
        /// <summary>
        /// Velocity of the sway offset, set by InitDirection and flipped by UpdateDirection; it
        /// stays zero for Static and Clockwise.
        /// </summary>
        Vector3 direction = Vector3.Zero;
        /// <summary>
        /// Eases the squad's X and Y toward the player's position plus playerOffset.
        /// </summary>
        InterpolationAnimation positionAnimation = new InterpolationAnimation();
        /// <summary>
        /// The squad's placement relative to the player, fixed at spawn; Update uses only its X and
        /// Y.
        /// </summary>
        Vector3 playerOffset = Vector3.Zero;
        /// <summary>
        /// Accumulated sway that is added to the members; each spawn resets it to zero.
        /// </summary>
        Vector3 positionOffset;
        Vector3 desiredPosition;

        private float minDistance = 400;
        private float startDistance;
        List<Enemy> enemies = new List<Enemy>();
        private int enemiesPlayerKilled = 0;
        FormationPattern pattern;
        /// <summary>
        /// Starts true so that Update stays idle until Spawn or SpawnEmpty clears it.
        /// </summary>
        public bool dead = true;
        private bool updateEnemyDirection = true;

        /// <summary>
        /// Holds the requested size while a formation is built, then the number of members actually
        /// created.
        /// </summary>
        private int numEnemies = 5;
        /// <summary>
        /// Length of each member's fly-in direction vector.
        /// </summary>
        private float formationSpeed = 7;
        private float baseSpeed = 50;
        private float speedModifier = 1.0f;
        /// <summary>
        /// Gap between members of a horizontal line and the circle radius, before SpaceModifier is
        /// added.
        /// </summary>
        private float baseSpacing = 40;

        /// <summary>
        /// Sum of the members' PowerRanking; the formation builders stop adding members once it
        /// reaches level.MaxPower.
        /// </summary>
        private int totalPower = 0;

        /// <summary>
        /// Angle in degrees used by Clockwise movement; it advances by 50 per second and wraps at
        /// 360.
        /// </summary>
        private float zRotation = 0;

        private MovementType movementType = MovementType.Static;
        private FormationType formationType = FormationType.Horizontal;
        Vector3 position = new Vector3();

        #endregion

        private Level level;
        public Squad(Game game)
            : base(game)
        {
        }

        public float Speed
        {
            // Gives 50 times the modifier, which is 50 by default; it is used as the sway speed
            // along X or Y.
            get { return baseSpeed * speedModifier; }
        }

        public float SpeedModifier
        {
            get { return speedModifier; }
            set { speedModifier = value; }
        }

        /// <summary>
        /// Releases every member as Available and empties the list. Because dead is set inside the
        /// loop, an already empty squad keeps its current flag.
        /// </summary>
        public void End()
        {
            for ( int e = enemies.Count - 1; e >= 0; e-- )
            {
                enemies[e].State = EnemyState.Available;
                enemies.RemoveAt( e );
                dead = true;
            }
        }
        public override void Update(GameTime gameTime)
        {
            // The squad stays idle outside the Playing state, while disabled, or once dead.
            if (ShipGame.GameState != GameState.Playing)
                return;

            if (!Enabled)
                return;

            if (dead) return;
            // The squad counts as dead until a living member is found. Iterating backward keeps
            // RemoveAt from skipping the element after the one removed.
            dead = true;
            bool inFormation = true;
            for (int e = enemies.Count - 1; e >= 0; e--)
            {
                if (!enemies[e].Dead)
                {
                    dead = false;
                    if ( enemies[e].State == EnemyState.Forming )
                    {
                        inFormation = false;
                    }
                }
                else
                {
                    // Dead members are released as Available and dropped from the list.
                    enemies[e].State = EnemyState.Available;
                    enemies.RemoveAt( e );
                }
            }
            if (!dead)
            {

                if (inFormation)
                {
                    // A positive delta means the squad is ahead of the player in -Z. With a delta
                    // of 300 and a player speed of 100, both the 400 and the 500 rules apply, so
                    // the squad pulls away at 300 units per second; turbo doubles both rates.
                    // Beyond 2000 the squad holds still and the player closes in.
                    float delta = ShipGame.Player.Position.Z - startPosition.Z;
                    if (delta < minDistance)
                    {
                        float speed = ShipGame.Player.Speed * 2;
                        if (ShipGame.Player.Turbo)
                            speed *= 2;
                        startPosition.Z -= (float)gameTime.ElapsedGameTime.TotalSeconds * speed;
                    }
                    if (delta < 500)
                    {

                        float speed = ShipGame.Player.Speed;
                        if (ShipGame.Player.Turbo)
                            speed *= 2;
                        startPosition.Z -= (float)gameTime.ElapsedGameTime.TotalSeconds * speed;
                    }
                    else if (delta < 1000)
                    {
                        startPosition.Z -= (float)gameTime.ElapsedGameTime.TotalSeconds * ShipGame.Player.Speed * 0.75f;
                    }
                    else if (delta < 2000)
                    {
                        startPosition.Z -= (float)gameTime.ElapsedGameTime.TotalSeconds * ShipGame.Player.Speed * 0.5f;
                    }
                    UpdateDirection(gameTime);

                    float startDist = startPosition.Z;
                    Vector3 targetPosition = ShipGame.Player.Position + playerOffset;
                    // ignore depth
                    position.Z = 0;
                    targetPosition.Z = 0;
                    // Whenever X or Y differ from the target, Play is called again from the
                    // current point toward the new target.
                    if ( (targetPosition.X != position.X) || (targetPosition.Y != position.Y) )
                        positionAnimation.Play( position, targetPosition, 0.25f );

                    if ( positionAnimation.Running )
                        position = positionAnimation.GetNext();

                    // Depth comes from startPosition, not from the tween.
                    position = new Vector3( position.X, position.Y, startDist );

                    // UpdateDirection has already reversed the direction if the sway passed its
                    // limit.
                    positionOffset += direction * (float)gameTime.ElapsedGameTime.TotalSeconds;

                    // At 50 degrees per second, one full turn takes 7.2 seconds.
                    zRotation = (zRotation + (float)gameTime.ElapsedGameTime.TotalSeconds * 50) % 360;

                    
                    for (int e = 0; e < enemies.Count; e++)
                    {
                        // Kamikaze members keep their own motion.
                        if (enemies[e].State != EnemyState.Kamikaze && UpdateEnemyDirection )
                        {
                            UpdateEnemyPosition(enemies[e], positionOffset, zRotation);
                        }
                    }
                }
                else
                {
                    // While any member is still Forming, the squad's depth does not change. Once
                    // the player comes within 500 in depth, every member is placed at its
                    // SquadPosition.
                    float delta = ShipGame.Player.Position.Z - startPosition.Z;
                    
                    if (delta < 500)
                        for (int e = 0; e < enemies.Count; e++)
                            enemies[e].Position = enemies[e].SquadPosition;

                }
            }

            // The next Update returns early, so the 500 points and the squad count are given only
            // once, and only if the player's kills equal numEnemies.
            if (dead && enemiesPlayerKilled == numEnemies)
            {
                level.TotalSquadsKilled++;
                ShipGame.Player.Score += 500;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Places one member at the squad position plus its SquadOffset. Line and wave types add
        /// the sway, and Clockwise rotates the offset instead; in every case the depth comes from
        /// startPosition.
        /// </summary>
        private void UpdateEnemyPosition(Enemy enemy, Vector3 positionOffset, float zRotation)
        {
            Vector3 enemyPosition = enemy.SquadOffset + position;
            if (movementType == MovementType.Static ||
                movementType == MovementType.Vertical ||
                movementType == MovementType.Horizontal ||
                movementType == MovementType.HorizontalWave ||
                movementType == MovementType.VerticalWave)
            {
                enemyPosition += positionOffset;
                if (movementType == MovementType.HorizontalWave)
                {
                    // The wave has an amplitude of 30 and a wavelength of 180 units of absolute X:
                    // at X = 45 the sine of 90 degrees lifts the member by 30.
                    enemyPosition.Y += 30 * (float)Math.Sin ( MathHelper.ToRadians ( enemyPosition.X * 2 ) );
                }
                if (movementType == MovementType.VerticalWave)
                {
                    enemyPosition.X += 30 * (float)Math.Sin(MathHelper.ToRadians(enemyPosition.Y * 2));
                }
            }
            if ( movementType == MovementType.Clockwise )
            {
                Vector3 zOffset = enemy.SquadOffset;
                zOffset.Z = 0;
                // The offset is rotated about Z by zRotation. For a squad spawned as Clockwise,
                // positionOffset stays zero because InitDirection gives it no direction.
                enemyPosition = Vector3.Transform(zOffset, Matrix.CreateRotationZ(MathHelper.ToRadians(zRotation))) + (position + positionOffset);

            }
            enemyPosition.Z = startPosition.Z;

            enemy.Position = enemyPosition;
        }

        /// <summary>
        /// Bounces the sway: X reverses beyond ±200 and Y beyond ±100. The new value is read from
        /// Speed, so a changed SpeedModifier takes effect at the next bounce.
        /// </summary>
        private void UpdateDirection(GameTime gameTime)
        {
            if (movementType == MovementType.Horizontal || movementType == MovementType.HorizontalWave)
            {
                if (positionOffset.X > 200)
                {
                    direction.X = -Speed;
                }
                else if (positionOffset.X < -200)
                {
                    direction.X = Speed;
                }
            }
            else if (movementType == MovementType.Vertical || movementType == MovementType.VerticalWave)
            {
                if (positionOffset.Y > 100)
                {
                    direction.Y = -Speed;
                }
                else if (positionOffset.Y < -100)
                {
                    direction.Y = Speed;
                }
            }
        }

        /// <summary>
        /// Starts the sway along +X or +Y at Speed for line and wave types; every other type gets a
        /// zero direction, and the rotation angle is reset.
        /// </summary>
        private void InitDirection()
        {        
            direction = Vector3.Zero;
            zRotation = 0;
            if (movementType == MovementType.Horizontal || movementType == MovementType.HorizontalWave)
            {
                direction.X = Speed;
            }
            else if (movementType == MovementType.Vertical || movementType == MovementType.VerticalWave)
            {
                direction.Y = Speed;
            }
        }

        private void CreateHorizontalFormation()
        {
            InitDirection();
            float spacing = baseSpacing + SpaceModifier;
            Vector3 enemyOffset = Vector3.Zero;
            // numEnemies / 2 is integer division, and the spacing is added before each spawn. With
            // 5 members and spacing 40 the start is -80, so the members sit at -40, 0, 40, 80 and
            // 120.
            enemyOffset.X -= spacing * (numEnemies / 2);
             
            for (int i = 0; i < numEnemies && totalPower < level.MaxPower; i++)
            {
                enemyOffset.X += spacing;
                CreateEnemy( enemyOffset );
            }
        }
        private void CreateVerticalFormation()
        {
            InitDirection();
            // Vertical gaps are three quarters of the horizontal ones, which is 30 before
            // SpaceModifier.
            float spacing = baseSpacing * 0.75f + SpaceModifier;
            Vector3 enemyOffset = Vector3.Zero;
            enemyOffset.Y -= spacing * (numEnemies / 2);

            for (int i = 0; i < numEnemies && totalPower < level.MaxPower; i++)
            {
                enemyOffset.Y += spacing;
                CreateEnemy( enemyOffset );
            }
        }

        private void CreateCircleFormation()
        {
            InitDirection();
            float currentAngle = 0;
            // 360 / numEnemies is integer division: 5 members get 72 degrees each, while 7 members
            // get 51 each and span only 357.
            float angle = 360 / numEnemies;
            // The radius equals the horizontal spacing; the first member sits at angle 0, on +Y.
            Vector3 enemyOffset = new Vector3( 0, baseSpacing + SpaceModifier, 0);
          
            for (int i = 0; i < numEnemies && totalPower < level.MaxPower; i++)
            {
                // Set Up
                Vector3 pos = Vector3.Transform(enemyOffset, Matrix.CreateRotationZ(MathHelper.ToRadians(currentAngle)));
                currentAngle += angle;
                CreateEnemy(pos);
            }
        }

        /// <summary>
        /// Attaches an existing enemy in the Forming state and aims it from startPosition toward
        /// its slot at formationSpeed. Unlike CreateEnemy, it changes neither totalPower nor
        /// numEnemies.
        /// </summary>
        public void AddEnemy( Enemy enemy, Vector3 squadOffset, Vector3 startPosition )
        {
            enemies.Add( enemy );
            enemy.State = EnemyState.Forming;
            enemy.SquadOffset = squadOffset;
            enemy.Squad = this;
            enemy.Position = startPosition;
            Vector3 formationPosition = position + squadOffset;
            Vector3 flyInDirection = formationPosition - startPosition;
            flyInDirection.Normalize();
            flyInDirection *= formationSpeed;
            enemy.Direction = flyInDirection;
        }

        private void CreateEnemy(Vector3 enemyOffset)
        {
            // Spawn
            int id = -1;
            // Without a pattern, the ID stays -1.
            if (pattern != null) id = pattern.NextID() ;
            // Requests an enemy that fits within the remaining power budget.
            Enemy enemy = ShipGame.GetEnemy(level.MaxPower - totalPower, id);
            enemy.HueShift = ShipGame.GetHueShift( ShipGame.Level.Index ) + pattern.HueShift;
            Vector3 formationPosition = position + enemyOffset;
            Vector3 spawnPosition = formationPosition;
            // Random.Next() is non-negative, so each axis gets an offset from -1000 to 999.
            spawnPosition.X += -1000 + ShipGame.Random.Next() % 2000;
            spawnPosition.Z += -1000 + ShipGame.Random.Next() % 2000;
            spawnPosition.Y += -1000 + ShipGame.Random.Next() % 2000;
            enemy.Spawn(spawnPosition, this);

            // Set Up
            enemy.SquadOffset = enemyOffset;
            Vector3 flyInDirection =  formationPosition - spawnPosition;
            flyInDirection.Normalize();
            flyInDirection *= formationSpeed;
            enemy.Direction = flyInDirection;
            enemies.Add(enemy);

            // Power
            totalPower += enemy.Settings.PowerRanking;
        }

        /// <summary>
        /// Readies an empty squad for members added through AddEnemy. It keeps the current pattern,
        /// totalPower and numEnemies, so PlayerKilledAll compares against whatever NumEnemies
        /// already holds.
        /// </summary>
        public void SpawnEmpty(float startDistance, Level level)
        {
            // With UpdateOrder 2, the game updates this component after components with a lower
            // order.
            UpdateOrder = 2;
            this.level = level;
            this.startDistance = startDistance;
            dead = false;
            enemiesPlayerKilled = 0;
            
            startPosition = ShipGame.Player.Position;
            startPosition += ShipGame.GetNextSquadPosition();
            startPosition.Z -= startDistance;
            position = startPosition;
            // Here playerOffset includes the depth gap, but Update sets the target's depth to
            // zero, so only X and Y matter.
            playerOffset = startPosition - ShipGame.Player.Position;
            enemies.Clear();
            positionOffset = Vector3.Zero;
            InitDirection();
            
        }
        public void Spawn(float startDistance, Level level)
        {
            // While the chaos timer runs, the squad starts further away: a distance of 1000
            // becomes 1500.
            if ( ShipGame.Player.ChaosTimer.Running )
            {
                startDistance *= 1.5f;
            }
            // Each spawn takes the next formation pattern and resets it before CreateEnemy draws
            // IDs from it.
            pattern = ShipGame.GetNextFormationPattern();
            pattern.Reset();
            UpdateOrder = 2;
            this.level = level;
            this.startDistance = startDistance;
            dead = false;
            enemiesPlayerKilled = 0;
            startPosition = ShipGame.Player.Position;
            
            playerOffset = ShipGame.GetNextSquadPosition();
            startPosition += playerOffset;
            startPosition.Z -= startDistance;
            positionOffset = Vector3.Zero;
            position = startPosition;
            enemies.Clear();
            totalPower = 0;
            // Between 3 and MaxSquadMembers-1 members; MaxSquadMembers must exceed 3 or the modulo
            // fails or goes negative.
            numEnemies = 3 + ShipGame.Random.Next() % (level.MaxSquadMembers - 3);
            // The moduli 6 and 3 match the member counts of MovementType and FormationType, so
            // every value can be picked, and only defined values, as long as those counts stay the
            // same.
            movementType = (MovementType)(ShipGame.Random.Next() % 6);
            formationType = (FormationType)(ShipGame.Random.Next() % 3);
            if (formationType == FormationType.Horizontal)
            {
                CreateHorizontalFormation();
            }
            else if (formationType == FormationType.Vertical)
            {
                CreateVerticalFormation();
            }
            else if (formationType == FormationType.Circle)
            {
                CreateCircleFormation();
            }
            // The power budget can stop a formation early, so the count is the members spawned.
            numEnemies = enemies.Count;
        }    
    }
}
