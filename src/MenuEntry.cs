/*
 * Holds an entry's text and three events that MenuScreen raises from input, and draws the entry
 * inside the SpriteBatch that the screen has already begun.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Puzzle_Pandemonium
{
    /// <summary>
    /// One line of a MenuScreen: its text, and the events raised when it is selected or stepped
    /// left or right.
    /// </summary>
    public class MenuEntry
    {
        public string Text { get; set; }

        public event EventHandler<PlayerIndexEventArgs> Selected;
        public event EventHandler<PlayerIndexEventArgs> SelectedLeft;
        public event EventHandler<PlayerIndexEventArgs> SelectedRight;

        public MenuEntry(string text)
        {
            Text = text;
        }

        protected internal virtual void OnSelectEntry(PlayerIndex playerIndex)
        {
            // With no handler attached, nothing happens and the entry stays inert.
            Selected?.Invoke(this, new PlayerIndexEventArgs(playerIndex));
        }

        protected internal virtual void OnSelectLeft(PlayerIndex playerIndex)
        {
            SelectedLeft?.Invoke(this, new PlayerIndexEventArgs(playerIndex));
        }

        protected internal virtual void OnSelectRight(PlayerIndex playerIndex)
        {
            SelectedRight?.Invoke(this, new PlayerIndexEventArgs(playerIndex));
        }

        /// <summary>
        /// The selected entry pulses in yellow; the others are white.
        /// </summary>
        public virtual void Draw(MenuScreen screen, Vector2 position, bool isSelected, GameTime gameTime)
        {
            Color color = isSelected ? Color.Yellow : Color.White;

            double time = gameTime.TotalGameTime.TotalSeconds;
            // Sine plus one runs from 0 to 2, so a selected entry's scale swings between 1 and
            // 1.1, one cycle about every 1.05 seconds.
            float pulsate = (float)Math.Sin(time * 6) + 1;
            float scale = isSelected ? 1 + pulsate * 0.05f : 1;

            // The screen's TransitionAlpha replaces alpha, so entries fade in and out with their
            // screen.
            color = new Color(color.R, color.G, color.B, screen.TransitionAlpha);

            ScreenManager screenManager = screen.ScreenManager;
            SpriteFont font = screenManager.Font;
            // Half the line spacing as origin centres the text vertically on position.Y while X
            // stays its left edge.
            Vector2 origin = new Vector2(0, font.LineSpacing / 2);

            screenManager.SpriteBatch.DrawString(font, Text, position, color, 0, origin, scale, SpriteEffects.None, 0);
        }

        public virtual int GetHeight(MenuScreen screen)
        {
            // MenuScreen adds this to Y after each entry, so it sets the spacing between lines.
            return screen.ScreenManager.Font.LineSpacing;
        }
    }
}
