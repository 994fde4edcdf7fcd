namespace RENNOTIA
{
    using Microsoft.Xna.Framework;

    /// <summary>
    /// A wave is a variable-length stage within a level of the game.
    /// A wave stops when all squads of enemies are killed.
    /// </summary>
    public class Wave
    {
        /// <summary>
        /// Gets a value indicating whether this <see cref="Wave"/> is dead.
        /// </summary>
        /// <value><c>true</c> if dead; otherwise, <c>false</c>.</value>
        public bool Dead
        {
            get { return this.dead; }
        }

        // each wave gets a max number of squads, and then ends

        /// <summary>
        /// The level that this wave is running in.
        /// </summary>
        private Level level;

        /// <summary>
        /// The maximum squads to play in this wave.
        /// </summary>
        private int numSquads;

        /// <summary>
        /// The next squad to play in this wave.
        /// </summary>
        private int nextSquad;

        /// <summary>
        /// The squads.
        /// </summary>
        private RENNOTIA.Squad.Squad[] squads;

        /// <summary>
        /// The maximum number of active squads at a given time.
        /// </summary>
        private int maxActiveSquads = 2;

        /// <summary>
        /// Whether the wave is dead.
        /// </summary>
        private bool dead;

        /// <summary>
        /// Holds the eventual location of the squads.
        /// </summary>
        private float formationDistance = 1000;

        private ShipGame shipGame;

        /// <summary>
        /// Ends this wave.
        /// </summary>
        public void End()
        {
            // Requires Init first. Slots not yet spawned are null and are skipped.
            for (int i = 0; i < squads.Length; i++)
            {
                if (squads[i] != null)
                {
                    squads[i].End();
                }
            }

            dead = true;
        }

        /// <summary>
        /// Initializes the wave with the specified level and game.
        /// </summary>
        /// <param name="level">The level.</param>
        /// <param name="shipGame">The ship game.</param>
        public void Init(Level level, ShipGame shipGame)
        {
            this.level = level;
            this.shipGame = shipGame;

            // squadMax grows by one every 5 levels. Level 12 gives 3, so numSquads is 2 plus 0 to
            // 2 plus 0 to 2, which is 2 to 6.
            int squadMax = 1 + (int)System.Math.Floor(level.Index / 5.0f);

            // add some squads over time
            numSquads = 2 + (level.ShipGame.Random.Next() % squadMax) + (level.ShipGame.Random.Next() % 3);

            // predefine all squads in the wave
            squads = new RENNOTIA.Squad.Squad[numSquads];

            // nextSquad counts the squads spawned so far and is the next slot to fill. The active
            // cap is 2 plus one per 8 levels, never above 6, so level 16 allows 4.
            nextSquad = 0;

            // 2 squads by default, 1 squad every 8 levels
            maxActiveSquads = System.Math.Min(6, 2 + (int)System.Math.Floor(level.Index / 8.0f));
        }

        /// <summary>
        /// Spawns this wave.
        /// </summary>
        public void Spawn()
        {
            dead = false;

            // spawn up to the maximum number of active squads
            for (int i = 0; i < System.Math.Min(numSquads, maxActiveSquads); i++)
            {
                // Squads are requested by one-based position in the wave. The first batch spawns
                // at 2000, which is formationDistance plus 1000.
                squads[i] = level.ShipGame.GetSquad(i + 1);
                squads[i].Spawn(1000 + formationDistance, level);
                squads[i].Enabled = true;
                nextSquad++;
            }
        }

        /// <summary>
        /// Updates the specified game time.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public void Update(GameTime gameTime)
        {
            if (Dead)
            {
                return;
            }

            int activeSquads = 0;

            // count number of active squads
            for (int i = 0; i < System.Math.Min(squads.Length, nextSquad); i++)
            {
                // Only slots already spawned are checked, since later ones are still null.
                if (!squads[i].Dead)
                {
                    activeSquads++;
                }
            }

            // if we want more squads out, queue them in
            if (activeSquads < maxActiveSquads)
            {
                // Each refill counts toward activeSquads, and later squads spawn further out. The
                // distance is formationDistance/2 plus formationDistance per active squad, so with
                // one active squad the next one spawns at 2500.
                for (int i = nextSquad; i < squads.Length && activeSquads < maxActiveSquads; activeSquads++, i++)
                {
                    squads[i] = level.ShipGame.GetSquad(i + 1);
                    squads[i].Spawn(formationDistance / 2 + (formationDistance * (activeSquads + 1)), level);
                    squads[i].Enabled = true;
                    nextSquad++;
                }
            }

            // if there's no active squads, we're done with the wave
            if (activeSquads == 0)
            {
                // activeSquads is zero here only after every slot has been spawned, since the
                // refill above raises the count otherwise. Every entry is therefore non-null in
                // this loop.
                bool killed = true;

                for (int i = 0; i < squads.Length; i++)
                {
                    if (!squads[i].PlayerKilledAll)
                    {
                        killed = false;
                    }
                }

                // The 1000-point bonus and the wave count apply only if the player killed every
                // squad. The wave ends either way.
                if (killed)
                {
                    level.TotalWavesKilled += 1;
                    shipGame.Player.Score += 1000;
                }

                dead = true;
            }
        }
    }
}
