// Stand-in for the Xbox pad (a device): a GameComponent that attaches an SDL2 virtual game
// controller through MonoGame's own SDL library and sets its buttons and axes from the keyboard
// each update, so that a person or xdotool can play; a test sets them from code instead.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Input
{
    public class VirtualGamePad : GameComponent
    {
        private const string Sdl = "libSDL2-2.0.so.0";

        [DllImport(Sdl)]
        private static extern int SDL_JoystickAttachVirtual(int type, int axes, int buttons, int hats);

        [DllImport(Sdl)]
        private static extern IntPtr SDL_JoystickOpen(int deviceIndex);

        [DllImport(Sdl)]
        private static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);

        [DllImport(Sdl)]
        private static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

        [DllImport(Sdl)]
        private static extern void SDL_JoystickUpdate();

        /// <summary>
        /// The pad's buttons in SDL's game controller order, each with its key.
        /// </summary>
        private static readonly Buttons[] ButtonOrder =
        {
            Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton, Buttons.Start,
            Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder,
            Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight
        };

        private static readonly Keys[] ButtonKeys =
        {
            Keys.Z, Keys.X, Keys.C, Keys.V, Keys.Escape, Keys.Home, Keys.Enter,
            Keys.Q, Keys.E, Keys.A, Keys.S,
            Keys.T, Keys.G, Keys.F, Keys.H
        };

        private readonly IntPtr joystick;
        private readonly bool[] codeButtons = new bool[ButtonOrder.Length];
        private Vector2 codeLeftStick, codeRightStick, codeTriggers;
        private KeyboardState keyboard;

        public VirtualGamePad(Game game)
            : base(game)
        {
            joystick = SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, 6, ButtonOrder.Length, 0));
            Apply();
        }

        /// <summary>
        /// Presses or releases a button from code; it stays so until changed.
        /// </summary>
        public void SetButton(Buttons button, bool down)
        {
            codeButtons[Array.IndexOf(ButtonOrder, button)] = down;
            Apply();
        }

        /// <summary>
        /// Sets both sticks (X right, Y up, each -1 to 1) and the triggers (0 to 1) from code.
        /// </summary>
        public void SetSticks(Vector2 left, Vector2 right, float leftTrigger, float rightTrigger)
        {
            codeLeftStick = left;
            codeRightStick = right;
            codeTriggers = new Vector2(leftTrigger, rightTrigger);
            Apply();
        }

        /// <summary>
        /// Releases everything set from code.
        /// </summary>
        public void Release()
        {
            Array.Clear(codeButtons, 0, codeButtons.Length);
            SetSticks(Vector2.Zero, Vector2.Zero, 0, 0);
        }

        public override void Update(GameTime gameTime)
        {
            keyboard = Keyboard.GetState();
            Apply();
            base.Update(gameTime);
        }

        private void Apply()
        {
            for (int i = 0; i < ButtonOrder.Length; i++)
                SDL_JoystickSetVirtualButton(joystick, i, (byte)(codeButtons[i] || keyboard.IsKeyDown(ButtonKeys[i]) ? 1 : 0));

            var left = codeLeftStick + KeyStick(Keys.Left, Keys.Right, Keys.Down, Keys.Up);
            var right = codeRightStick + KeyStick(Keys.J, Keys.L, Keys.K, Keys.I);
            SetAxis(0, left.X);
            SetAxis(1, -left.Y);
            SetAxis(2, right.X);
            SetAxis(3, -right.Y);
            // Triggers rest at the bottom of the axis: -1 reads as released.
            SetAxis(4, Math.Max(codeTriggers.X, KeyValue(Keys.D)) * 2 - 1);
            SetAxis(5, Math.Max(codeTriggers.Y, KeyValue(Keys.R)) * 2 - 1);
            SDL_JoystickUpdate();
        }

        private Vector2 KeyStick(Keys left, Keys right, Keys down, Keys up)
        {
            return new Vector2(KeyValue(right) - KeyValue(left), KeyValue(up) - KeyValue(down));
        }

        private float KeyValue(Keys key)
        {
            return keyboard.IsKeyDown(key) ? 1 : 0;
        }

        private void SetAxis(int axis, float value)
        {
            value = MathHelper.Clamp(value, -1, 1);
            SDL_JoystickSetVirtualAxis(joystick, axis, (short)(value < 0 ? value * 32768 : value * 32767));
        }
    }
}
