using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RENNOTIA
{
    /// <summary>
    /// Stores information about a booming explosion that should occur
    /// a set time in the future, and has a position, color, and size.
    /// </summary>
    public struct Explosion
    {
        private float delay;
        private Vector3 position;
        private Color color;
        private float size;
        /// <summary>
        /// Gets the amount of time until this explosion occurs.
        /// </summary>
        public float Delay
        {
            get { return delay; }
        }
        /// <summary>
        /// Gets the size of this explosion.
        /// </summary>
        public float Size
        {
            get { return size; }
        }
        /// <summary>
        /// Gets the position of this explosion.
        /// </summary>
        public Vector3 Position
        {
            get { return position; }
        }
        /// <summary>
        /// Gets the color of this explosion.
        /// </summary>
        public Color Color
        {
            get { return color; }
        }

        /// <summary>
        /// A plain value holder; the delay is stored as given and nothing here counts it down.
        /// </summary>
        public Explosion(float delay, Vector3 position, Color color, float size)
        {
            this.delay = delay;
            this.color = color;
            this.position = position;
            this.size = size;
        }
    }
}
