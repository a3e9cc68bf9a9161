/*
 * Appends the select and cancel hints to the question, then draws it centred on a tinted box over
 * a darkened display. Input raises either Accepted or Cancelled and then exits, so the handler
 * runs while the box is still in the stack, and the box fades out over 0.2 s.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Puzzle_Pandemonium
{
    /// <summary>
    /// A popup that asks a question: select raises Accepted, cancel raises Cancelled, and either
    /// closes it.
    /// </summary>
    class MessageBoxScreen : GameScreen
    {
        string message;
        Texture2D gradientTexture;

        public event EventHandler<PlayerIndexEventArgs> Accepted;
        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        public MessageBoxScreen(string message)
        {
            this.message = message + "\nSelect = ok" +
                                     "\nCancel = cancel";

            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;

            // A texture stretched over the whole box and tinted by boxColor.
            gradientTexture = content.Load<Texture2D>("Sprites/blank2");
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                Accepted?.Invoke(this, new PlayerIndexEventArgs(playerIndex));

                // TransitionOffTime is not zero, so this sets IsExiting rather than removing the
                // box at once.
                ExitScreen();
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                Cancelled?.Invoke(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // Darkens whatever lies under the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 textSize = font.MeasureString(message);
            Vector2 textPosition = (new Vector2(viewport.Width, viewport.Height) - textSize) / 2;

            const int hPad = 32;
            const int vPad = 16;
            // The box pads the text by 32 px on each side and 16 px above and below: text 400x90
            // on 1280x720 starts at (440,315), giving the box (408,299,464,122).
            Rectangle backgroundRectangle = new Rectangle((int)textPosition.X - hPad, (int)textPosition.Y - vPad,
                                                          (int)textSize.X + hPad * 2, (int)textSize.Y + vPad * 2);

            // Both the text and the box take TransitionAlpha, so they fade with the screen; the
            // darkening above uses two thirds of it, 170 when fully on.
            Color color = new Color((byte)255, (byte)255, (byte)255, TransitionAlpha);
            Color boxColor = new Color((byte)40, (byte)40, (byte)90, TransitionAlpha);

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            spriteBatch.Draw(gradientTexture, backgroundRectangle, boxColor);
            spriteBatch.DrawString(font, message, textPosition, color);
            spriteBatch.End();
        }
    }
}
