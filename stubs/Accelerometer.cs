// Stand-in for the phone's accelerometer (Microsoft.Devices.Sensors). The phone lies flat, face
// up, unless an arrow key is held: each arrow tilts it about 0.5 g the way a player held in
// landscape would tilt it to steer that way. PhoneInput.SetTilt overrides the keys.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Devices.Sensors
{
    public struct AccelerometerReading
    {
        public Vector3 Acceleration { get; internal set; }
    }

    public class Accelerometer
    {
        internal static Vector3? Tilt;

        private bool started;

        public bool IsDataValid => started;

        public AccelerometerReading CurrentValue
        {
            get
            {
                if (Tilt.HasValue)
                    return new AccelerometerReading { Acceleration = Tilt.Value };

                KeyboardState keys = Keyboard.GetState();
                var g = new Vector3(0, 0, -1);
                if (keys.IsKeyDown(Keys.Up)) g.X += 0.5f;
                if (keys.IsKeyDown(Keys.Down)) g.X -= 0.5f;
                if (keys.IsKeyDown(Keys.Left)) g.Y += 0.5f;
                if (keys.IsKeyDown(Keys.Right)) g.Y -= 0.5f;
                return new AccelerometerReading { Acceleration = g };
            }
        }

        public void Start()
        {
            started = true;
        }
    }
}
