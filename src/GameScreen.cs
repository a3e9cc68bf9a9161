using System;
using Microsoft.Xna.Framework;

namespace Puzzle_Pandemonium
{
    /// <summary>
    /// Where a screen stands in its transition on to or off the display.
    /// </summary>
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }

    /// <summary>
    /// One layer of the screen stack: a menu, the game board or a popup. The ScreenManager
    /// updates, hands input to and draws every screen it holds.
    /// </summary>
    public abstract class GameScreen
    {
        public bool IsPopup { get; protected set; }

        public TimeSpan TransitionOnTime { get; protected set; } = TimeSpan.Zero;

        public TimeSpan TransitionOffTime { get; protected set; } = TimeSpan.Zero;

        /// <summary>
        /// 0 when fully on, 1 when fully off.
        /// </summary>
        public float TransitionPosition { get; protected set; } = 1;

        public byte TransitionAlpha
        {
            get { return (byte)(255 - TransitionPosition * 255); }
        }

        public ScreenState ScreenState { get; protected set; } = ScreenState.TransitionOn;

        /// <summary>
        /// Set while the screen transitions off for good; the manager removes it at the end.
        /// </summary>
        public bool IsExiting { get; protected internal set; }

        public bool IsActive
        {
            get
            {
                return !otherScreenHasFocus &&
                       (ScreenState == ScreenState.TransitionOn || ScreenState == ScreenState.Active);
            }
        }

        bool otherScreenHasFocus;

        /// <summary>
        /// The player whose input this screen reads, or null for any player.
        /// </summary>
        public PlayerIndex? ControllingPlayer { get; internal set; }

        public ScreenManager ScreenManager { get; internal set; }

        public virtual void LoadContent() { }

        public virtual void UnloadContent() { }

        /// <summary>
        /// Runs the transitions; called whether or not the screen has focus.
        /// </summary>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            this.otherScreenHasFocus = otherScreenHasFocus;

            if (IsExiting)
            {
                ScreenState = ScreenState.TransitionOff;
                if (!UpdateTransition(gameTime, TransitionOffTime, 1))
                {
                    ScreenManager.RemoveScreen(this);
                }
            }
            else if (coveredByOtherScreen)
            {
                ScreenState = UpdateTransition(gameTime, TransitionOffTime, 1) ? ScreenState.TransitionOff : ScreenState.Hidden;
            }
            else
            {
                ScreenState = UpdateTransition(gameTime, TransitionOnTime, -1) ? ScreenState.TransitionOn : ScreenState.Active;
            }
        }

        /// <summary>
        /// Moves TransitionPosition towards direction's end; false once it is there.
        /// </summary>
        bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            float delta = time == TimeSpan.Zero ? 1 :
                (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);

            TransitionPosition += delta * direction;

            if ((direction < 0 && TransitionPosition <= 0) || (direction > 0 && TransitionPosition >= 1))
            {
                TransitionPosition = MathHelper.Clamp(TransitionPosition, 0, 1);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only the topmost screen with focus is handed input.
        /// </summary>
        public virtual void HandleInput(InputState input) { }

        public virtual void Draw(GameTime gameTime) { }

        /// <summary>
        /// Transitions the screen off, then removes it.
        /// </summary>
        public void ExitScreen()
        {
            if (TransitionOffTime == TimeSpan.Zero)
            {
                ScreenManager.RemoveScreen(this);
            }
            else
            {
                IsExiting = true;
            }
        }
    }
}
