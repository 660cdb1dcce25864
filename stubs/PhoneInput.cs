// Stand-in for the phone's touch screen and hardware Back button, added to the game by
// Program.Main. The left mouse button is a finger: its press and release reach MonoGame's
// TouchPanel, which makes the Tap gestures the game reads. Escape is Back: one press reads as Back
// pressed in exactly one whole Update, however many run between two SDL polls, through a virtual
// SDL game controller that MonoGame's GamePad sees as player one. Tests tap, press Back, tilt and
// act through the same component, on the game's thread.
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Devices.Sensors;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Stubs
{
    public class PhoneInput : GameComponent
    {
        private const string Sdl = "libSDL2-2.0.so.0";
        private const int BackButton = 4;

        private static readonly MethodInfo addTouchEvent = typeof(TouchPanel).GetMethod("AddEvent",
            BindingFlags.NonPublic | BindingFlags.Static, null,
            new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2), typeof(bool) }, null);

        /// <summary>
        /// The last one made; a test reaches the running game through it.
        /// </summary>
        public static PhoneInput Current { get; private set; }

        private readonly ConcurrentQueue<Action> actions = new ConcurrentQueue<Action>();
        private readonly ConcurrentQueue<Tuple<TouchLocationState, Vector2>> touches = new ConcurrentQueue<Tuple<TouchLocationState, Vector2>>();
        private IntPtr joystick;
        private int touchId = 1;
        private bool mouseDown;
        private bool escapeDown;
        private bool backDown;
        private volatile bool backRequested;

        public PhoneInput(Game game) : base(game)
        {
            // Runs after the game's own components, so what it feeds in is read from the start of
            // the next Update, the game's own HandleInput included.
            UpdateOrder = int.MaxValue;
            Current = this;
        }

        public override void Initialize()
        {
            int index = SDL_JoystickAttachVirtual(1, 0, 15, 0);
            var guid = new byte[33];
            SDL_JoystickGetGUIDString(SDL_JoystickGetDeviceGUID(index), guid, guid.Length);
            SDL_GameControllerAddMapping(Encoding.ASCII.GetString(guid, 0, 32) + ",Phone Back,back:b" + BackButton + ",");
            joystick = SDL_JoystickOpen(index);
            base.Initialize();
        }

        /// <summary>
        /// A finger down at the point this frame and up the next.
        /// </summary>
        public void Tap(Vector2 point)
        {
            touches.Enqueue(Tuple.Create(TouchLocationState.Pressed, point));
            touches.Enqueue(Tuple.Create(TouchLocationState.Released, point));
        }

        public void PressBack()
        {
            backRequested = true;
        }

        /// <summary>
        /// Holds the phone at this reading instead of the arrow keys from the next Update on; null
        /// gives the keys back.
        /// </summary>
        public void SetTilt(Vector3? acceleration)
        {
            Invoke(() => Accelerometer.Tilt = acceleration);
        }

        /// <summary>
        /// Runs the action on the game's thread at the end of the next Update.
        /// </summary>
        public void Invoke(Action action)
        {
            actions.Enqueue(action);
        }

        public override void Update(GameTime gameTime)
        {
            while (actions.TryDequeue(out Action action))
                action();

            bool down = Mouse.GetState().LeftButton == ButtonState.Pressed;
            if (down != mouseDown)
            {
                mouseDown = down;
                Point p = Mouse.GetState().Position;
                Touch(down ? TouchLocationState.Pressed : TouchLocationState.Released, new Vector2(p.X, p.Y));
            }
            else if (touches.TryDequeue(out Tuple<TouchLocationState, Vector2> touch))
            {
                Touch(touch.Item1, touch.Item2);
            }

            // SDL_JoystickUpdate applies the button at once, not at the next poll, so Back reads as
            // pressed in the next Update only and is let go at its end.
            bool escape = Keyboard.GetState().IsKeyDown(Keys.Escape);
            bool back = backRequested || (escape && !escapeDown);
            backRequested = false;
            escapeDown = escape;
            if (back != backDown)
            {
                backDown = back;
                SDL_JoystickSetVirtualButton(joystick, BackButton, (byte)(back ? 1 : 0));
                SDL_JoystickUpdate();
            }
        }

        private void Touch(TouchLocationState state, Vector2 position)
        {
            if (state == TouchLocationState.Pressed)
                touchId++;
            addTouchEvent.Invoke(null, new object[] { touchId, state, position, false });
        }

        [DllImport(Sdl)]
        private static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);

        [DllImport(Sdl)]
        private static extern Guid SDL_JoystickGetDeviceGUID(int deviceIndex);

        [DllImport(Sdl)]
        private static extern void SDL_JoystickGetGUIDString(Guid guid, byte[] text, int length);

        [DllImport(Sdl)]
        private static extern int SDL_GameControllerAddMapping(string mapping);

        [DllImport(Sdl)]
        private static extern IntPtr SDL_JoystickOpen(int deviceIndex);

        [DllImport(Sdl)]
        private static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);

        [DllImport(Sdl)]
        private static extern void SDL_JoystickUpdate();
    }
}
