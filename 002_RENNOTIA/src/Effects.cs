namespace RENNOTIA
{
    using Microsoft.Xna.Framework;

    class Effects
    {
        /// <summary>
        /// Gets the red flash.
        /// </summary>
        /// <value>The red flash.</value>
        public Curve RedFlash
        {
            get { return this.redFlash; }
        }

        // we need to use floats as keys.

        private Curve redFlash = new Curve();

        public void Initialize()
        {
            // Keys are in milliseconds: full red at 0, none at 50, and full red again at 100.
            // Cycle repeats the pattern outside that range.
            redFlash.Keys.Add(new CurveKey(0.00f, 1f));
            redFlash.Keys.Add(new CurveKey(050f, 0f));

            redFlash.Keys.Add(new CurveKey(100, 1f));

            redFlash.PostLoop = CurveLoopType.Cycle;
            redFlash.PreLoop = CurveLoopType.Cycle;
        }
    }
}
