using System;
using Microsoft.Xna.Framework;

namespace ArcadeTowerDefense.Extensions
{
    public static class RectangleExtensions
    {
        /// <summary>
        /// Rounds both coordinates down, so a point at -0.5 tests as -1 and lies outside a
        /// rectangle starting at 0.
        /// </summary>
        public static bool Contains( this Rectangle rectangle, Vector2 point )
        {
            return rectangle.Contains( new Point( (int) Math.Floor( point.X ), (int) Math.Floor( point.Y ) ) );
        }
    }
}
