/*
 * Runs a regular level as a sequence of waves, played one at a time, and keeps per-level counters
 * that other code updates through the properties. Load sizes the wave array from the index,
 * initialises every wave, spawns the first one and shows a banner. Update drives the current wave;
 * when that wave dies it waits a 1000 ms buffer before spawning the next, and it sets complete
 * after the last wave. Subclasses override Load, Update and End and share the protected complete
 * flag.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace RENNOTIA
{
    public class Level
    {
        ShipGame shipGame;
        int index;

        /// <summary>
        /// Index into waves of the wave being played, or of the next one while the buffer timer
        /// runs.
        /// </summary>
        int currentWave;
        Wave[] waves;

        /// <summary>
        /// Milliseconds left before the next wave spawns; it only counts down while waveBuffer is
        /// true.
        /// </summary>
        float waveBufferTimer;
        bool waveBuffer;

        /// <summary>
        /// Statistics that Load zeroes; maxPower and maxSquadMembers are recomputed there instead.
        /// </summary>
        int totalShotsFired;
        int totalHits;
        int maxPower;
        int totalKilled;
        int totalSquadsKilled;
        int totalWavesKilled;
        int longestChain;
        int maxSquadMembers;

        /// <summary>
        /// Protected so that subclasses such as boss levels can set it from their own Load and
        /// Update.
        /// </summary>
        protected bool complete;

        public ShipGame ShipGame
        {
            get
            {
                return shipGame;
            }
        }

        public int Index
        {
            get
            {
                return index;
            }
        }

        public int MaxPower
        {
            get
            {
                return maxPower;
            }
            set
            {
                maxPower = value;
            }
        }

        public int MaxSquadMembers
        {
            get
            {
                return maxSquadMembers;
            }
            set
            {
                maxSquadMembers = value;
            }
        }

        public bool Complete
        {
            get
            {
                return complete;
            }
        }

        public int TotalHits
        {
            get
            {
                return totalHits;
            }
            set
            {
                totalHits = value;
            }
        }

        public int TotalKilled
        {
            get
            {
                return totalKilled;
            }
            set
            {
                totalKilled = value;
            }
        }

        public int TotalSquadsKilled
        {
            get
            {
                return totalSquadsKilled;
            }
            set
            {
                totalSquadsKilled = value;
            }
        }

        public int TotalWavesKilled
        {
            get
            {
                return totalWavesKilled;
            }
            set
            {
                totalWavesKilled = value;
            }
        }

        public int LongestChain
        {
            get
            {
                return longestChain;
            }
            set
            {
                longestChain = value;
            }
        }

        public int TotalShotsFired
        {
            get
            {
                return totalShotsFired;
            }
            set
            {
                totalShotsFired = value;
            }
        }

        public Level(int index, ShipGame shipGame)
        {
            this.index = index;
            this.shipGame = shipGame;
        }

        /// <summary>
        /// Returns early when no waves exist, for example before Load or in a subclass that never
        /// builds them. Pointing currentWave at the last wave keeps later indexing in range.
        /// </summary>
        public virtual void End()
        {
            if (waves == null)
                return;
            for (int i = 0; i < waves.Length; i++)
            {
                waves[i].End();
            }
            currentWave = waves.Length - 1;
        }

        /// <summary>
        /// Prepares level variables
        /// </summary>
        public virtual void Load()
        {
            currentWave = 0;
            totalShotsFired = 0;
            totalHits = 0;
            totalKilled = 0;
            totalSquadsKilled = 0;
            totalWavesKilled = 0;
            longestChain = 0;
            waveBuffer = false;

            // Wave count grows with the index: index 0 gives 2, index 14 gives 2+1+2=5, index 20
            // gives 6. Always at least 2, so waves[0] below exists.
            int count = 2 + (int)Math.Floor((((float)index) / 10.0f)) + (index % 3);

            // For example, index 7 gives 10 + 2 plus a random 0 to 2, so 12 to 14; Random.Next()
            // is non-negative, so the remainder is too.
            maxPower = 10 + (int)Math.Floor((((float)index) / 3.0f)) + (shipGame.Random.Next() % 3);
            // For example, index 18 gives 5 + 2 = 7.
            maxSquadMembers = 5 + (int)Math.Floor((float)index / 9.0f);

            // In trial mode the wave count is doubled; for example, index 0 gives 4 waves instead
            // of 2.
            if (Guide.IsTrialMode)
                count *= 2;

            waves = new Wave[count];
            
            for (int i = 0; i < waves.Length; ++i)
            {
                waves[i] = new Wave();
                // Every wave is initialised up front, but only waves[0] is spawned here; Update
                // spawns the rest.
                waves[i].Init(this, shipGame);
            }

            waves[0].Spawn();

            complete = false;

            // Level and wave numbers are shown 1-based.
            shipGame.SetInformation("Level " + (index + 1) + "\nWave 1");
        }

        /// <summary>
        /// Updates current wave and deals with wave buffers
        /// </summary>
        /// <param name="gameTime"></param>
        public virtual void Update(GameTime gameTime)
        {
            if (ShipGame.GameState != GameState.Playing)
                return;

            if (complete)
                return;

            if (waveBuffer)
            {
                // Counts down by real elapsed milliseconds, so the gap is frame-rate independent.
                waveBufferTimer -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                if (waveBufferTimer <= 0.0f)
                {
                    // currentWave was already advanced when the previous wave died, so this spawns
                    // the new wave.
                    waves[currentWave].Spawn();
                    shipGame.SetInformation("Wave " + (currentWave + 1));
                    waveBuffer = false;
                }
            }
            else
            {
                waves[currentWave].Update(gameTime);

                if (waves[currentWave].Dead)
                {
                    ++currentWave;
                
                    // Past the last index the level is complete, and the complete check above then
                    // stops further updates.
                    if (currentWave >= waves.Length)
                        complete = true;
                    else
                    {
                        waveBuffer = true;
                        waveBufferTimer = 1000.0f;
                    }
                }
            }
        }
    }
}
