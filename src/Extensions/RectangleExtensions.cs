using System;
using Microsoft.Xna.Framework;

namespace ArcadeTowerDefense.Extensions
{
    public static class RectangleExtensions
    {
        /// <summary>
        /// Truncates both coordinates toward zero, so a point at -0.5 tests as 0 and can count as
        /// inside a rectangle starting at 0.
        /// </summary>
        public static bool Contains( this Rectangle rectangle, Vector2 point )
        {
            return rectangle.Contains( new Point( (int) point.X, (int) point.Y ) );
        }
    }
}
