using System;
using Microsoft.Xna.Framework;

namespace ArcadeTowerDefense.Extensions {
    public static class FloatExtensions {
        /// <summary>
        /// Converts the current float to a Vector 2.
        /// </summary>
        public static Vector2 ToVector2(this float f) {
            float cos = (float)Math.Cos(f);
            float sin = (float)Math.Sin(f);
            cos = -cos;
            return new Vector2(cos, sin);
        }
    }
}
