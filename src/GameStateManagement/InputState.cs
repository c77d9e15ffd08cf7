/*
 * Each Update moves the current keyboard, gamepad and mouse states into the last ones and reads
 * new ones, so a press counts as new only on the frame it goes down. The menu and pause queries
 * chain key and button checks with short-circuit or. When no player is given, they try players One
 * to Four in turn and report the first one that matched.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TestChamber.GameStateManagement
{
    /// <summary>
    /// Reads the keyboard, gamepads and mouse, and answers the menu and pause questions.
    /// </summary>
    public class InputState
    {
        /// <summary>
        /// Sets the length of every per-player array and matches the four PlayerIndex values.
        /// </summary>
        public const int MaxInputs = 4;

        /// <summary>
        /// Native-space pixels per window pixel; set by ScreenManager when the frame is scaled.
        /// </summary>
        public static Vector2 MouseScale = Vector2.One;

        public readonly KeyboardState[] CurrentKeyboardStates = new KeyboardState[MaxInputs];
        public readonly GamePadState[] CurrentGamePadStates = new GamePadState[MaxInputs];
        public readonly KeyboardState[] LastKeyboardStates = new KeyboardState[MaxInputs];
        public readonly GamePadState[] LastGamePadStates = new GamePadState[MaxInputs];
        /// <summary>
        /// Only ever set to true here, so once a pad has been seen it stays marked for the rest of
        /// the run.
        /// </summary>
        public readonly bool[] GamePadWasConnected = new bool[MaxInputs];

        /// <summary>
        /// Mouse position is in the native 1280x720 space.
        /// </summary>
        public MouseState CurrentMouseState;
        public MouseState LastMouseState;

        public void Update()
        {
            KeyboardState keyboard = Keyboard.GetState();

            for (int i = 0; i < MaxInputs; i++)
            {
                LastKeyboardStates[i] = CurrentKeyboardStates[i];
                LastGamePadStates[i] = CurrentGamePadStates[i];

                // There is one keyboard, so every player's slot holds the same state; with a null
                // player, IsNewKeyPress therefore reports player One for any key press.
                CurrentKeyboardStates[i] = keyboard;
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);

                // Remembers that a pad was plugged in, so its loss can be noticed.
                if (CurrentGamePadStates[i].IsConnected)
                    GamePadWasConnected[i] = true;
            }

            LastMouseState = CurrentMouseState;
            MouseState m = Mouse.GetState();
            // Rescales the window position into native space; with a 1920x1080 window, x 960
            // becomes 960 * 1280/1920 = 640. The wheel and buttons are copied as read.
            CurrentMouseState = new MouseState((int)(m.X * MouseScale.X), (int)(m.Y * MouseScale.Y),
                m.ScrollWheelValue, m.LeftButton, m.MiddleButton, m.RightButton, m.XButton1, m.XButton2);
        }

        /// <summary>
        /// A key pressed this update. With a null controllingPlayer any player counts, and
        /// playerIndex says which one it was.
        /// </summary>
        public bool IsNewKeyPress(Keys key, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;
                int i = (int)playerIndex;

                // True only on the first frame the key is down; holding it gives false from the
                // next Update on.
                return CurrentKeyboardStates[i].IsKeyDown(key) && LastKeyboardStates[i].IsKeyUp(key);
            }

            // Each call overwrites playerIndex, so after the chain it names the player that
            // matched, or Four if none did.
            return IsNewKeyPress(key, PlayerIndex.One, out playerIndex) ||
                   IsNewKeyPress(key, PlayerIndex.Two, out playerIndex) ||
                   IsNewKeyPress(key, PlayerIndex.Three, out playerIndex) ||
                   IsNewKeyPress(key, PlayerIndex.Four, out playerIndex);
        }

        /// <summary>
        /// A button pressed this update; a null controllingPlayer works as in IsNewKeyPress.
        /// </summary>
        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;
                int i = (int)playerIndex;

                return CurrentGamePadStates[i].IsButtonDown(button) && LastGamePadStates[i].IsButtonUp(button);
            }

            return IsNewButtonPress(button, PlayerIndex.One, out playerIndex) ||
                   IsNewButtonPress(button, PlayerIndex.Two, out playerIndex) ||
                   IsNewButtonPress(button, PlayerIndex.Three, out playerIndex) ||
                   IsNewButtonPress(button, PlayerIndex.Four, out playerIndex);
        }

        public bool IsMenuSelect(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // Short-circuiting stops at the first input that fired, so playerIndex names the
            // player of that input.
            return IsNewKeyPress(Keys.Enter, controllingPlayer, out playerIndex) ||
                   IsNewKeyPress(Keys.Space, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.A, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex);
        }

        public bool IsMenuCancel(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.B, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex);
        }

        public bool IsMenuUp(PlayerIndex? controllingPlayer)
        {
            // The called methods require this out value, but these queries do not pass it on.
            PlayerIndex playerIndex;

            return IsNewKeyPress(Keys.Up, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadUp, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickUp, controllingPlayer, out playerIndex);
        }

        public bool IsMenuDown(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return IsNewKeyPress(Keys.Down, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadDown, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickDown, controllingPlayer, out playerIndex);
        }

        public bool IsPauseGame(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            // Start is also a menu select button, and Escape and Back are also cancel inputs, so
            // one press can satisfy both kinds of query in the same frame.
            return IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex);
        }
    }
}
