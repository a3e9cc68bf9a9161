/*
 * Draws a full-screen backdrop at about two-thirds of the screen's transition alpha, adds smoke
 * puffs over it, and handles no input. Update only adds up elapsed time. Draw compares that total
 * against the time of the last spawn and, every half second, adds one particle at a random point
 * through the shared game's block particle system. It then draws that system's active particles
 * itself as faint puffs that grow as they fade.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;



namespace Puzzle_Pandemonium
{
    internal class BackgroundScreen : GameScreen
    {
        ContentManager content;
        Texture2D backgroundTexture;

        Texture2D blocks3;
        Random random = new Random();
        Game1 thisgame;

        /// <summary>
        /// Milliseconds summed by Update; saveplaytime holds the total at the last spawn, and the
        /// gap between them paces the smoke.
        /// </summary>
        double playtime;
        double saveplaytime;
        

        public BackgroundScreen()
        {
            thisgame = Game1.returngame();
            TransitionOnTime = TimeSpan.FromSeconds(.5);
            TransitionOffTime = TimeSpan.FromSeconds(.5);

        }


        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            
            blocks3 = content.Load<Texture2D>("Sprites\\blocks3");

            backgroundTexture = content.Load<Texture2D>("Sprites\\background3");
            

        }

        public override void UnloadContent()
        {
            content.Unload();

        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {

            playtime += gameTime.ElapsedGameTime.Milliseconds;

            // Passes false for the covered flag, so the base update is always told this screen is
            // not covered by another screen.
            base.Update(gameTime, otherScreenHasFocus, false);

            

        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;//
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;//
            Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);//
            byte fade = TransitionAlpha;
            // Integer division comes first: a fade of 255 gives 85 * 2 = 170, about two-thirds
            // brightness, and the grey scales down with the transition.
            byte fade2 = (byte)((fade / 3) * 2);
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            spriteBatch.Draw(backgroundTexture, fullscreen, new Color(fade2, fade2, fade2));

            // smoke effect
            if (playtime > saveplaytime + 500)
            {
                saveplaytime = playtime;
               thisgame.block.AddParticles2(new Vector2(random.Next() % ScreenManager.GraphicsDevice.Viewport.Width, random.Next() % ScreenManager.GraphicsDevice.Viewport.Height),1 );
            }
            foreach (Particle p in thisgame.block.particles)
            {
                if (p.Active == true)
                {
                    // cc runs from 0 at birth to 1 at end of life, so alpha falls from 0.2 to 0
                    // while size grows from 0.25 to 8.25 times the particle's scale.
                    float cc = p.TimeSinceStart / p.Lifetime;
                    float alpha = (.2f) * (1 - cc);

                    Color color = new Color(
                                    new Vector4(1, 1, 1, alpha));

                    float size = p.Scale * (.25f + (8) * cc);
                    spriteBatch.Draw(blocks3, p.Position, p.SpriteSelect, color, p.Rotation, new Vector2(25,25), size, SpriteEffects.None, cc);
                }
            }

            spriteBatch.End();

        }



    }
}
