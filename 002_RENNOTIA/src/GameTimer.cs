/*
 * Counts game time in milliseconds up to a set length. Start arms it, each Update call adds the
 * frame's elapsed time unless the timer is paused, and Running reports whether the count is still
 * below the length.
 */
using Microsoft.Xna.Framework;

namespace RENNOTIA
{
    public class GameTimer
    {
        float length;
        float current;
        bool paused;

        public bool Paused {
            get { return paused; }
            set { paused = value; }
        }

        public bool Running {
            get
            {
                // After Start(0) or Stop, current equals length, so Running is false at once.
                return current < length;
            }
        }

        public float Length {
            get
            {
                return length;
            }

            set
            {
                length = value;
            }
        }

        public float Current {
            get
            {
                return current;
            }

            set
            {
                current = value;
            }
        }

        public void Start(float length) {
            this.length = length;
            paused = false;
            current = 0.0f;
        }

        public void Stop() {
            // Zeroing both values makes Running false, so later Update calls do nothing until
            // Start is called.
            length = current = 0.0f;
            paused = false;
        }

        public void Update(GameTime gameTime) {
            // Once current reaches length, updates stop until Start restarts it.
            if (paused || !Running) {
                return;
            }

            current += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            // The clamp keeps Current within 0..Length. For example, with length 1000 and current
            // 990, a 16.7 ms frame gives 1006.7, which is stored as 1000 and ends Running.
            if (current > length) {
                current = length;
            }

        }
    }
}
