using System;
using Microsoft.Xna.Framework;

namespace ArcadeTowerDefense.Extensions {
    /// <summary>
    /// Extension methods for Vector2 structs.
    /// </summary>
    public static class Vector2Extensions {

        /// <summary>
        /// Converts the Vector2 to radians
        /// </summary>
        public static float ToRadians(this Vector2 vector) {
            float result = 0F;
            Vector2 normal = Vector2.Normalize(vector);
            // A zero vector normalizes to NaN components; this check leaves the result at 0 for
            // it.
            if (!float.IsNaN(normal.X)) {
                // Maps a vector pointing along -X to 0 and +X to pi, matching
                // FloatExtensions.ToVector2, which negates the cosine. Example: (1,0) gives |0 -
                // pi| = pi.
                result = (float)Math.Abs(Math.Acos(normal.X) - Math.PI);
                // Acos only covers 0..pi, so the sign of Y picks the half-plane.
                if (normal.Y < 0F) {
                    result = -result;
                }
            }

            return result;
        }
    }
}
