// Stand-in for the XNA Framework 3.1: the time of a game step.
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Game time of one step: the fixed step and the total so far.
    /// </summary>
    public class GameTime
    {
        internal GameTime(TimeSpan totalGameTime, TimeSpan elapsedGameTime)
        {
            TotalGameTime = totalGameTime;
            ElapsedGameTime = elapsedGameTime;
        }

        /// <summary>Game time since the start.</summary>
        public TimeSpan TotalGameTime { get; private set; }

        /// <summary>Game time since the last step.</summary>
        public TimeSpan ElapsedGameTime { get; private set; }
    }
}
