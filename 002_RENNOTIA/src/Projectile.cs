/*
 * Is a projectile holding position, direction, scale, damage and lifetime. Update ages it and
 * moves it by direction per elapsed millisecond, and Dead becomes true once age reaches maxAge.
 * Reset reinitialises every motion and lifetime field, including born and age, so one instance can
 * be reused. Destroy ends the lifetime early unless the projectile is indestructable.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RENNOTIA
{
    public class Projectile
    {
        Vector3 scale;
        bool grenade;
        bool indestructable;

        Vector3 position;
        /// <summary>
        /// Added to Y only when Position is read; Update and Reset set it to 0.
        /// </summary>
        float yOffset;

        Vector3 direction;
        Color color;
        float damage;
        float damageMultiplier = 1.0f;
        Quaternion rotation;

        bool active;
        bool born;

        double birthTime;
        /// <summary>
        /// Lifetime in milliseconds of game time, since age is accumulated from ElapsedGameTime.
        /// </summary>
        double maxAge = -1.0;
        double age;

        bool wave = true;

        BoundingBox boundingBox;
        BoundingSphere boundingSphere;

        public bool Indestructable
        {
            get
            {
                return indestructable;
            }
            set
            {
                indestructable = value;
            }
        }

        public bool Grenade
        {
            get
            {
                return grenade;
            }
            set
            {
                grenade = value;
            }
        }

        public Vector3 Scale
        {
            get
            {
                return scale;
            }
            set
            {
                scale = value;
            }
        }

        public bool Wave
        {
            get
            {
                return wave;
            }
            set
            {
                wave = value;
            }
        }

        public float Damage
        {
            get
            {
                return damage;
            }
            set
            {
                damage = value;
            }
        }

        public Quaternion Rotation
        {
            get
            {
                return rotation;
            }
            set
            {
                rotation = value;
            }
        }

        public BoundingBox BoundingBox
        {
            get
            {
                return boundingBox;
            }
            set
            {
                boundingBox = value;
            }
        }

        public BoundingSphere BoundingSphere
        {
            get
            {
                return boundingSphere;
            }
            set
            {
                boundingSphere = value;
            }
        }

        /// <summary>
        /// The getter adds yOffset, while the setter stores the raw position, so reading back a set
        /// value can differ by yOffset.
        /// </summary>
        public Vector3 Position
        {
            get
            {
                return new Vector3(position.X, position.Y + yOffset, position.Z);
            }
            set
            {
                position = value;
            }
        }

        public float DamageMultiplier
        {
            get
            {
                return damageMultiplier;
            }
        }

        public Color Color
        {
            get
            {
                return color;
            }
        }

        public bool Active
        {
            get
            {
                return active;
            }
            set
            {
                active = value;
            }
        }

        public Vector3 Direction
        {
            get
            {
                return direction;
            }
            set
            {
                direction = value;
            }
        }

        /// <summary>
        /// An inactive projectile is never Dead. With maxAge 0 or less, it becomes Dead right after
        /// its first Update, since age is 0 then.
        /// </summary>
        public bool Dead
        {
            get
            {
                return active && age >= maxAge;
            }
        }

        public Projectile(Vector3 position, Color color, Vector3 direction, Vector3 scale, float maxAge, float damageMultiplier, bool wave, float damage)
        {
            this.position = position;
            this.color = color;
            this.direction = direction;
            this.scale = scale;
            this.maxAge = maxAge;
            this.wave = wave;
            this.damageMultiplier = damageMultiplier;
            this.damage = damage;
            active = true;
        }

        public void Reset(Vector3 position, Color color, Vector3 direction, Vector3 scale, 
            float maxAge, float damageMultiplier, bool wave, float damage)
        {
            this.position = position;
            this.color = color;
            this.direction = direction;
            this.scale = scale;
            this.maxAge = maxAge;
            this.wave = wave;
            this.damageMultiplier = damageMultiplier;
            this.damage = damage;
            active = true;
            born = false;
            age = 0;
            yOffset = 0;
        }

        /// <summary>
        /// Jumps age to maxAge so Dead becomes true; an indestructable projectile keeps flying
        /// until its own lifetime ends.
        /// </summary>
        public void Destroy()
        {
            if (!indestructable)
                age = maxAge;
        }

        public void Update(GameTime gameTime)
        {
            if (active)
            {
                // The first active Update only records the birth and does not move the projectile;
                // motion starts on the next call.
                if (!born)
                {
                    birthTime = gameTime.TotalGameTime.TotalMilliseconds;
                    age = 0;
                    born = true;
                }
                else if(!Dead)
                {
                    age += gameTime.ElapsedGameTime.TotalMilliseconds;

                    yOffset = 0.0f;
                    // Direction is a velocity per millisecond. For example, (0, 0, -0.5) over 16
                    // ms moves the projectile by -8 in Z.
                    position += direction * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                }
            }
        }
    }
}
