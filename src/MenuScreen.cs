/*
 * Keeps the entry list and the index of the selected entry, turns each frame's menu input into
 * moves or into calls on that entry or on OnCancel, and draws the entries and title placed by the
 * transition. Subclasses fill MenuEntries in their constructors and subscribe to the entries'
 * events.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Puzzle_Pandemonium
{
    /// <summary>
    /// A titled list of entries: Up/Down move, select raises Selected, Left/Right raise
    /// SelectedLeft/SelectedRight, and cancel calls OnCancel.
    /// </summary>
    public abstract class MenuScreen : GameScreen
    {
        List<MenuEntry> menuEntries = new List<MenuEntry>();
        int selectedEntry = 0;
        string menuTitle;

        protected IList<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }

        public MenuScreen(string menuTitle)
        {
            this.menuTitle = menuTitle;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void HandleInput(InputState input)
        {
            if (input.IsMenuUp(ControllingPlayer))
            {
                // Up and Down wrap around: with four entries, Up from 0 goes to 3 and Down from 3
                // goes to 0; both pressed at once cancel out.
                selectedEntry--;
                if (selectedEntry < 0)
                    selectedEntry = menuEntries.Count - 1;
            }

            if (input.IsMenuDown(ControllingPlayer))
            {
                selectedEntry++;
                if (selectedEntry >= menuEntries.Count)
                    selectedEntry = 0;
            }

            PlayerIndex playerIndex;

            // Only one of select, cancel, left and right acts per frame, in that order of
            // priority. The list must hold an entry here, since selectedEntry indexes it.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                menuEntries[selectedEntry].OnSelectEntry(playerIndex);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }
            else if (input.IsMenuLeft(ControllingPlayer, out playerIndex))
            {
                menuEntries[selectedEntry].OnSelectLeft(playerIndex);
            }
            else if (input.IsMenuRight(ControllingPlayer, out playerIndex))
            {
                menuEntries[selectedEntry].OnSelectRight(playerIndex);
            }
        }

        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen();
        }

        /// <summary>
        /// For an entry's Selected event, such as Back.
        /// </summary>
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            OnCancel(e.PlayerIndex);
        }

        public override void Draw(GameTime gameTime)
        {
            ScreenManager screenManager = ScreenManager;

            // The entries slide in from the right and out to the left as the screen transitions.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);
            // At TransitionPosition 0.5 the squared offset is 0.25: 64 px right while coming on,
            // 128 px left while going off. An active screen sits at 0, so it does not slide.
            int slide = ScreenState == ScreenState.TransitionOn ? 256 : -512;

            Vector2 position = new Vector2(100, 150);
            position.X += transitionOffset * slide;

            screenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            for (int i = 0; i < menuEntries.Count; i++)
            {
                // Only an active screen highlights its entry, so a menu under a popup or another
                // menu shows none.
                menuEntries[i].Draw(this, position, IsActive && i == selectedEntry, gameTime);
                position.Y += menuEntries[i].GetHeight(this);
            }

            Vector2 titlePosition = new Vector2(640, 80);
            // Half the measured size as origin centres the title on x 640, drawn at 1.25 scale.
            Vector2 titleOrigin = screenManager.Font.MeasureString(menuTitle) / 2;
            Color titleColor = new Color((byte)192, (byte)192, (byte)192, TransitionAlpha);
            // The title sits up to 100 px higher while off screen, rising as it goes off.
            titlePosition.Y -= transitionOffset * 100;

            screenManager.SpriteBatch.DrawString(screenManager.Font, menuTitle, titlePosition, titleColor, 0,
                                                 titleOrigin, 1.25f, SpriteEffects.None, 0);

            screenManager.SpriteBatch.End();
        }
    }
}
