/*
 * Random helpers for vectors and floats built on NextDouble.
 */
using System;
using Microsoft.Xna.Framework;

namespace ArcadeTowerDefense.Extensions {
    public static class RandomExtensions {
        /// <summary>
        /// Generates a random Vector2
        /// </summary>
        public static Vector2 NextVector2(this Random random) {
            // Each component starts in [0, 1) and gets its sign flipped by a fair coin. The result
            // lies in the square (-1, 1) and is not normalized; its length can reach almost √2.
            float x = (float)random.NextDouble();
            float y = (float)random.NextDouble();
            if (random.Next(2) == 1) {
                x = -x;
            }

            if (random.Next(2) == 1) {
                y = -y;
            }

            return new Vector2(x, y);
        }

        /// <summary>
        /// Generates a random float.
        /// </summary>
        public static float NextFloat(this Random random) {
            // Range [0, 1), the same as NextDouble.
            return (float)random.NextDouble();
        }
    }
}
