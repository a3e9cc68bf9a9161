/*
 * Keeps two snapshots per player, this frame's and the last, so that a press counts only on the
 * frame it starts. Update must run once per frame before any query: it shifts current to last,
 * then reads fresh states. The menu questions are built from IsNewKeyPress and IsNewButtonPress,
 * which either check one player or, with a null player, scan all four and report who pressed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Puzzle_Pandemonium
{
    /// <summary>
    /// The keyboard and game pad states of this frame and the last, and the questions the menus
    /// ask of them. The keyboard is player one's; the other players' keyboard states stay empty.
    /// </summary>
    public class InputState
    {
        /// <summary>
        /// Sizes every array; index i is PlayerIndex i, so 0 to 3.
        /// </summary>
        public const int MaxInputs = 4;

        public readonly KeyboardState[] CurrentKeyboardStates = new KeyboardState[MaxInputs];
        public readonly GamePadState[] CurrentGamePadStates = new GamePadState[MaxInputs];

        public readonly KeyboardState[] LastKeyboardStates = new KeyboardState[MaxInputs];
        public readonly GamePadState[] LastGamePadStates = new GamePadState[MaxInputs];

        /// <summary>
        /// Becomes true the first frame a pad is seen connected and is never set back to false
        /// here.
        /// </summary>
        public readonly bool[] GamePadWasConnected = new bool[MaxInputs];

        public void Update()
        {
            for (int i = 0; i < MaxInputs; i++)
            {
                // Copying before reading makes Last hold the previous frame; a second Update in
                // one frame would make both equal and hide that frame's presses.
                LastKeyboardStates[i] = CurrentKeyboardStates[i];
                LastGamePadStates[i] = CurrentGamePadStates[i];

                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);

                if (CurrentGamePadStates[i].IsConnected)
                {
                    GamePadWasConnected[i] = true;
                }
            }
            // Only slot 0 gets the keyboard; slots 1 to 3 keep default states with no key down, so
            // keyboard checks for those players always fail.
            CurrentKeyboardStates[0] = Keyboard.GetState();
        }

        /// <summary>
        /// A key pressed this frame and not the last, by controllingPlayer or, when it is null, by
        /// any player; playerIndex tells who pressed it.
        /// </summary>
        public bool IsNewKeyPress(Keys key, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;
                int i = (int)playerIndex;

                return CurrentKeyboardStates[i].IsKeyDown(key) && LastKeyboardStates[i].IsKeyUp(key);
            }

            for (int i = 0; i < MaxInputs; i++)
            {
                // With a null player, the first player from One to Four who pressed it wins; for
                // keys that can only be One.
                if (IsNewKeyPress(key, (PlayerIndex)i, out playerIndex))
                    return true;
            }
            // Nobody pressed it; the out value must still be set, so One is given and means
            // nothing here.
            playerIndex = PlayerIndex.One;
            return false;
        }

        /// <summary>
        /// The same as IsNewKeyPress, for a game pad button.
        /// </summary>
        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;
                int i = (int)playerIndex;

                return CurrentGamePadStates[i].IsButtonDown(button) && LastGamePadStates[i].IsButtonUp(button);
            }

            for (int i = 0; i < MaxInputs; i++)
            {
                if (IsNewButtonPress(button, (PlayerIndex)i, out playerIndex))
                    return true;
            }
            playerIndex = PlayerIndex.One;
            return false;
        }

        public bool IsMenuSelect(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // The || stops at the first true call, so playerIndex comes from that call; when all
            // fail it is One for a null player or the controlling player itself.
            return IsNewKeyPress(Keys.Space, controllingPlayer, out playerIndex) ||
                   IsNewKeyPress(Keys.Enter, controllingPlayer, out playerIndex) ||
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
            // Who pressed is discarded; callers only move the selection.
            return IsNewKeyPress(Keys.Up, controllingPlayer, out _) ||
                   IsNewButtonPress(Buttons.DPadUp, controllingPlayer, out _) ||
                   IsNewButtonPress(Buttons.LeftThumbstickUp, controllingPlayer, out _);
        }

        public bool IsMenuDown(PlayerIndex? controllingPlayer)
        {
            return IsNewKeyPress(Keys.Down, controllingPlayer, out _) ||
                   IsNewButtonPress(Buttons.DPadDown, controllingPlayer, out _) ||
                   IsNewButtonPress(Buttons.LeftThumbstickDown, controllingPlayer, out _);
        }

        public bool IsMenuLeft(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.Left, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadLeft, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickLeft, controllingPlayer, out playerIndex);
        }

        public bool IsMenuRight(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.Right, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadRight, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickRight, controllingPlayer, out playerIndex);
        }

        public bool IsPauseGame(PlayerIndex? controllingPlayer)
        {
            // Escape and Back also count as menu cancel and Start as menu select, so one press
            // answers both questions on the same frame.
            return IsNewKeyPress(Keys.Escape, controllingPlayer, out _) ||
                   IsNewButtonPress(Buttons.Back, controllingPlayer, out _) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer, out _);
        }
    }
}
