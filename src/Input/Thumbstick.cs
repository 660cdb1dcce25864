/*
 * Declares a class whose only member is an empty public constructor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace ArcadeTowerDefense.Input
{
    public class Thumbstick
    {
        public Thumbstick() 
        {
        }
    }
}
