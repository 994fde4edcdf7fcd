using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RENNOTIA
{
    /// <summary>
    /// Stores information specific to a particle instance, and has
    /// methods for working with an individual particle.
    /// </summary>
    public class Particle
    {
        private Random random;
        private Vector3 position;
        private Color color;
        private bool active;
        private bool born;
        private double birthTime;
        private double age;
        private Vector3 baseDirection;

        /// <summary>
        /// Gets or sets the position of the particle.
        /// </summary>
        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// Gets the color of the particle.
        /// </summary>
        public Color Color
        {
            get { return color; }
        }

        /// <summary>
        /// Gets or sets the percent chance that the particle's
        /// direction will change once.
        /// </summary>
        public float DirectionChangeChance
        {
            get { return directionChangeChance; }
            set { directionChangeChance = value; }
        }

        private Vector3 positionVariance;
        private float size;
        private float directionChangeChance;
        private double maxAge;
        private Vector3 basePosition;
        private Vector4 colorVariance;
        private float redOffset;
        private float greenOffset;
        private float blueOffset;
        private Color baseColor;
        private float baseSpeed;
        private float baseSize;
        private int baseMaxAge;
        private Vector3 directionVariance;
        private float sizeVariance;
        private int maxAgeVariance;
        private float alphaModifier;
        private float gravity;
        private Vector3 positionOffset;
        private Vector3 directionOffset;
        private float sizeAdjustment;
        private Vector4 currentColor;

        /// <summary>
        /// Gets or sets the color variance for the particle.
        /// RBGA; Defines a random bonus to apply to the particle's color.
        /// </summary>
        public Vector4 ColorVariance
        {
            get { return colorVariance; }
            set { colorVariance = value; }
        }

        /// <summary>
        /// Gets or sets the direction variance for the particle.
        /// Defines a random bonus to apply to the particle's direction.
        /// </summary>
        public Vector3 DirectionVariance
        {
            get { return directionVariance; }
            set { directionVariance = value; }
        }

        /// <summary>
        /// Gets or sets the position variance for the particle.
        /// Defines a random bonus to apply to the particle's position.
        /// </summary>
        public Vector3 PositionVariance
        {
            get { return positionVariance; }
            set { positionVariance = value; }
        }

        /// <summary>
        /// Gets or sets the base direction of the particle.
        /// </summary>
        public Vector3 BaseDirection
        {
            get { return baseDirection; }
            set { baseDirection = value; }
        }

        /// <summary>
        /// Calculates (baseSpeed / 500) for the particle.
        /// </summary>
        public float Speed
        {
            get { return baseSpeed/500; }
        }

        /// <summary>
        /// Gets or sets a bool determining whether the particle is active
        /// or not.  Used when updating, so that inactive particles are not
        /// updated (though they are still drawn).
        /// </summary>
        public bool Active
        {
            get { return active; }
            set { active = value; }
        }

        /// <summary>
        /// Gets or sets the base number of milliseconds the particle
        /// should live before dying.
        /// </summary>
        public int BaseMaxAge
        {
            get { return baseMaxAge; }
            set { baseMaxAge = value; }
        }

        /// <summary>
        /// Gets or sets the size variance for the particle.
        /// Defines a random bonus to apply to the particle's size.
        /// </summary>
        public float SizeVariance
        {
            get { return sizeVariance; }
            set { sizeVariance = value; }
        }

        /// <summary>
        /// Gets or sets the max age variance for the particle.  The max age
        /// determines when the particle expires.
        /// </summary>
        public int MaxAgeVariance
        {
            get { return maxAgeVariance; }
            set { maxAgeVariance = value; }
        }

        /// <summary>
        /// Gets or sets the speed at which the particle should move in
        /// the direction it is currently pointed.
        /// </summary>
        public float BaseSpeed
        {
            get { return baseSpeed; }
            set { baseSpeed = value; }
        }

        /// <summary>
        /// Gets or sets the base size of the particle.
        /// </summary>
        public float BaseSize
        {
            get { return baseSize; }
            set { baseSize = value; }
        }

        /// <summary>
        /// Gets or sets the base color of the particle.
        /// </summary>
        public Color BaseColor
        {
            get { return baseColor; }
            set { baseColor = value; }
        }

        /// <summary>
        /// Gets or sets the particle's base position.
        /// </summary>
        public Vector3 BasePosition
        {
            get { return basePosition; }
            set { basePosition = value; }
        }

        /// <summary>
        /// Gets the current full direction, which is the sum of the base direction,
        /// and the direction offset.
        /// </summary>
        protected Vector3 Direction
        {
            get { return baseDirection + directionOffset; }
        }
        /// <summary>
        /// Gets or sets the gravity acting on the particle.
        /// </summary>
        public float Gravity
        {
            get { return gravity; }
            set { gravity = value; }
        }

        public bool Dead
        {
            get
            {
                return age >= maxAge;
            }
        }
        public float Size
        {
            get
            {
                return size;
            }
            set
            {
                size = value;
            }
        }

        /// <summary>
        /// Builds a particle and rolls all of its random offsets at once. The shared Random is
        /// kept, so later respawns and direction changes draw from the same sequence as every other
        /// particle using it.
        /// </summary>
        public Particle(Vector3 positionVariance, float directionChangeChance, Vector4 colorVariance, Vector3 baseDirection, Vector3 directionVariance, float baseSpeed, float baseSize, int baseMaxAge, float sizeVariance, int maxAgeVariance, float gravity, Color baseColor, Vector3 basePosition, Random random)
        {
            this.colorVariance = colorVariance;
            this.baseDirection = baseDirection;
            this.directionVariance = directionVariance;
            this.baseSpeed = baseSpeed;
            this.baseSize = baseSize;
            this.baseMaxAge = baseMaxAge;
            this.sizeVariance = sizeVariance;
            this.maxAgeVariance = maxAgeVariance;
            this.gravity = gravity;
            this.basePosition = basePosition;
            this.baseColor = baseColor;
            this.random = random;
            this.positionVariance = positionVariance;
            this.directionChangeChance = directionChangeChance;
            Respawn();
            // Shortens only the first lifetime by up to 99 ms, so a batch built in the same frame
            // does not die in the same frame. Respawn resets maxAge without this cut, so later
            // lifetimes are not staggered. With a base of 1000 and no variance, the first life is
            // between 901 and 1000 ms.
            maxAge -= random.Next() % 100;
        }

        /// <summary>
        /// Respawns the particle, randomizing the direction and color.
        /// </summary>
        public void Respawn()
        {
            // Size, colour, alpha, position and lifetime are all rerolled here; direction is
            // rerolled through ResetDirection. Clearing born makes the next Update restart the age
            // clock instead of carrying the old one.
            sizeAdjustment = (float)random.NextDouble() * sizeVariance;
            ResetDirection();
            redOffset = (float)random.NextDouble() * colorVariance.X;
            greenOffset = (float)random.NextDouble() * colorVariance.Y;
            blueOffset = (float)random.NextDouble() * colorVariance.Z;
            // Alpha starts at 1 and is reduced by up to colorVariance.W, so W = 0.3 gives a
            // modifier between 0.7 and 1.
            alphaModifier = 1f - ((float)random.NextDouble() * colorVariance.W);
            born = false;
            float posXOffset = (((float)random.NextDouble()) - 0.5f) * positionVariance.X;
            // Y has no 0.5 shift, so particles only spawn at or above the base position, while X
            // and Z spread evenly on both sides of it.
            float posYOffset = ((float)random.NextDouble()) * positionVariance.Y;
            float posZOffset = (((float)random.NextDouble()) - 0.5f) * positionVariance.Z;
            positionOffset = new Vector3(posXOffset, posYOffset, posZOffset);
            // Random.Next(n) returns a value from 0 up to n - 1 and throws if n is negative. A
            // maxAgeVariance of 0 adds nothing, because Next(0) returns 0.
            maxAge = baseMaxAge + random.Next(maxAgeVariance);
        }

        /// <summary>
        /// Resets this particle's direction to a random value.
        /// </summary>
        protected void ResetDirection()
        {
            // Each axis is centred on zero, so a variance of 2 yields an offset between -1 and 1
            // that is added to the base direction.
            float xDir = (((float)random.NextDouble()) - 0.5f) * directionVariance.X;
            float yDir = (((float)random.NextDouble()) - 0.5f) * directionVariance.Y;
            float zDir = (((float)random.NextDouble()) - 0.5f) * directionVariance.Z;
            directionOffset = new Vector3(xDir, yDir, zDir);
        }

        /// <summary>
        /// Updates the particle's position, color, and direction
        /// </summary>
        /// <param name="gameTime">Time passed since the last call to Update.</param>
        public void Update(GameTime gameTime)
        {
            // Inactive particles keep their last colour, position and size, so they are still
            // drawn as they were last left.
            if (active)
            {
                // alter particle color
                color = baseColor;
                // The offset byte is added as an int and capped at 255 before the cast back to
                // byte, so a bright base colour saturates instead of wrapping. For example, R 200
                // plus an offset of 0.4 (102) gives 255, not 46.
                color.R = (byte)Math.Min(255, color.R + (byte)(255f * redOffset));
                color.G = (byte)Math.Min(255, color.G + (byte)(255f * greenOffset));
                color.B = (byte)Math.Min(255, color.B + (byte)(255f * blueOffset));
                color.A = (byte)(color.A * alphaModifier);

                // The first active update only stamps the birth time. The particle does not move
                // that frame, so it is timed from when it became active rather than from when it
                // was built.
                if (!born)
                {
                    birthTime = gameTime.TotalGameTime.TotalMilliseconds;
                    age = 0;
                    born = true;
                    return;
                }
                else
                {
                    // Once dead, the particle stops moving and keeps its last size, which has
                    // shrunk to near zero. Respawn is the only way to bring it back.
                    if (Dead)
                    {
                        return;
                    }
                    // apply gravity by updating y direction (y is up).
                    directionOffset.Y -= gravity/50000;
                    // update the particle position based on its speed and direction
                    positionOffset += Direction * (float)(Speed * gameTime.ElapsedGameTime.TotalMilliseconds);
                    Position = basePosition + positionOffset;

                    double currTime = gameTime.TotalGameTime.TotalMilliseconds;
                    age = currTime - birthTime;

                    // Because age is measured from the birth time, ageFactor reaches 1 at maxAge
                    // and Size shrinks linearly to 0. A maxAge of 0 would divide by zero here.
                    double ageFactor = age / maxAge;
                    Size = (float)(1-ageFactor) * (baseSize+sizeAdjustment);

                    // check whether this particle's direction should change
                    if (random.NextDouble() < directionChangeChance)
                    {
                        // The Y offset is saved and restored around the reroll, so the gravity
                        // pulled in so far is not lost when the direction changes.
                        float yComponent = directionOffset.Y;
                        ResetDirection();
                        directionOffset.Y = yComponent;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the vertices representing the particle as a
        /// full, textured versions of itself.
        /// </summary>
        /// <param name="yAngle">Angle of rotation (in radians) about the y axis.</param>
        /// <returns>An array of 6 vertices representing the particle.</returns>
        public VertexPositionColorTexture[] GetVertices(float yAngle)
        {
            // The colour is recomputed from the base colour and offsets rather than read from the
            // color field, so the quad can be drawn before the first Update.
            Color baseCol = baseColor;
            baseCol.R = (byte)Math.Min(255, baseCol.R + (byte)(255f*redOffset));
            baseCol.G = (byte)Math.Min(255, baseCol.G + (byte)(255f*greenOffset));
            baseCol.B = (byte)Math.Min(255, baseCol.B + (byte)(255f*blueOffset));
            baseCol.A = (byte)(baseCol.A * alphaModifier);

            VertexPositionColorTexture[] quad = new VertexPositionColorTexture[6];

            Vector3 topLeft = new Vector3(-.5f, .5f, 0);
            Vector3 topRight = new Vector3(.5f, .5f, 0);
            Vector3 bottomLeft = new Vector3(-.5f, -.5f, 0);
            Vector3 bottomRight = new Vector3(.5f, -.5f, 0);

            // Scales first, then turns about Y, then moves to the position. Reordering these would
            // place or size the unit quad wrongly.
            Matrix transform = 
                Matrix.CreateScale(size) *
                Matrix.CreateRotationY(yAngle) *
                Matrix.CreateTranslation(position);

            topLeft = Vector3.Transform(topLeft, transform);
            topRight = Vector3.Transform(topRight, transform);
            bottomLeft = Vector3.Transform(bottomLeft, transform);
            bottomRight = Vector3.Transform(bottomRight, transform);

            // Two triangles, top-left/top-right/bottom-left and
            // bottom-left/top-right/bottom-right, with texture coordinates running from (0,0) at
            // top left to (1,1) at bottom right.
            quad[0] = new VertexPositionColorTexture(
                topLeft, baseCol, new Vector2(0, 0));
            quad[1] = new VertexPositionColorTexture(
                topRight, baseCol, new Vector2(1, 0));
            quad[2] = new VertexPositionColorTexture(
                bottomLeft, baseCol, new Vector2(0, 1));
            quad[3] = new VertexPositionColorTexture(
                bottomLeft, baseCol, new Vector2(0, 1));
            quad[4] = new VertexPositionColorTexture(
                topRight, baseCol, new Vector2(1, 0));
            quad[5] = new VertexPositionColorTexture(
                bottomRight, baseCol, new Vector2(1, 1));
            return quad;
        }
    }
}
