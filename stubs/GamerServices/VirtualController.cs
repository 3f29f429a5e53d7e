// Stand-in for the Xbox 360 controller: one virtual game controller in SDL whose buttons follow the
// keyboard. MonoGame sees it as PlayerIndex.One.
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Arrow keys are the D-pad, the A, B, X and Y keys those buttons, Enter is Start and Escape
    /// is Back.
    /// </summary>
    static class VirtualController
    {
        const string SDL = "libSDL2-2.0.so.0";

        /// <summary>
        /// The key for each button in SDL's game-controller order: A, B, X, Y, BACK, GUIDE, START,
        /// LEFTSTICK, RIGHTSTICK, LEFTSHOULDER, RIGHTSHOULDER, DPAD_UP, DPAD_DOWN, DPAD_LEFT,
        /// DPAD_RIGHT.
        /// </summary>
        static readonly Keys[] keys =
        {
            Keys.A, Keys.B, Keys.X, Keys.Y, Keys.Escape, Keys.None, Keys.Enter,
            Keys.None, Keys.None, Keys.None, Keys.None, Keys.Up, Keys.Down, Keys.Left, Keys.Right,
        };

        static IntPtr joystick;

        /// <summary>
        /// Attaches the controller once, then sets its buttons from the keyboard.
        /// </summary>
        public static void Pump()
        {
            if (joystick == IntPtr.Zero)
            {
                // 1 is SDL_JOYSTICK_TYPE_GAMECONTROLLER: 6 axes, 15 buttons, no hats.
                joystick = SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, 6, keys.Length, 0));
            }

            KeyboardState state = Keyboard.GetState();
            for (int i = 0; i < keys.Length; i++)
            {
                SDL_JoystickSetVirtualButton(joystick, i, (byte)(state.IsKeyDown(keys[i]) ? 1 : 0));
            }
        }

        [DllImport(SDL)]
        static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);

        [DllImport(SDL)]
        static extern IntPtr SDL_JoystickOpen(int deviceIndex);

        [DllImport(SDL)]
        static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
    }
}
