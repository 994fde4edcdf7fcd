// Stand-in for the XNA Framework 3.1: angle and clamp helpers (real).
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Angle conversions and constants.
    /// </summary>
    public static class MathHelper
    {
        public const float PiOver4 = MathF.PI / 4f;

        public static float Clamp(float value, float min, float max)
        {
            return Math.Clamp(value, min, max);
        }

        public static float ToRadians(float degrees)
        {
            return degrees * (MathF.PI / 180f);
        }

        public static float ToDegrees(float radians)
        {
            return radians * (180f / MathF.PI);
        }
    }
}
