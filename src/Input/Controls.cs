/*
 * Holds single shared accelerometer and left thumbstick instances, readable from anywhere.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace ArcadeTowerDefense.Input
{
    public static class Controls
    {
        public static Accelerometer Accelerometer = new Accelerometer();
        public static Thumbstick LeftThumbstick = new Thumbstick();
    }
}
