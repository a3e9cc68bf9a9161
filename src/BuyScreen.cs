/*
 * Shows a purchase page. On its first update in trial mode it opens the marketplace for the
 * controlling player, if that gamer is on Live and may buy content; when nobody is signed in, it
 * asks for an online sign-in instead. Each frame it prints a message chosen from the trial state
 * and from validplayer, which Update sets and Draw reads. Menu select or cancel leaves for a new
 * background and main menu screen.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;


namespace Puzzle_Pandemonium
{
   
    internal class BuyScreen : GameScreen
    {
        ContentManager content;
        Texture2D backgroundTexture;
        SpriteFont gameFont;
        /// <summary>
        /// Counts runs of the purchase attempt; the check for 0 keeps the marketplace from
        /// reopening on every frame.
        /// </summary>
        int BuyRan;
        /// <summary>
        /// Set to 1 only when the marketplace was opened; Draw chooses its trial-mode message from
        /// it.
        /// </summary>
        int validplayer;

        public BuyScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(.5);
            TransitionOffTime = TimeSpan.FromSeconds(.5);

        

        }

        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            backgroundTexture = content.Load<Texture2D>("Sprites\\background3");

            gameFont = content.Load<SpriteFont>("gamefont");

        }


        public override void HandleInput(InputState input)
        {
            PlayerIndex player;
            
            if (input.IsMenuSelect(ControllingPlayer, out player) ||
                input.IsMenuCancel(ControllingPlayer, out player))
            {

                // Moves on through the loading screen to a new background screen with the main
                // menu.
                LoadingScreen.Load(ScreenManager,
                                    false,
                                    null,
                                    new BackgroundScreen(),
                                    new MainMenuScreen()
                                    );

            }
        }

        public override void UnloadContent()
        {
            content.Unload();

        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {

            base.Update(gameTime, otherScreenHasFocus, false);


            if (Guide.IsTrialMode && BuyRan == 0)
            {
                BuyRan = BuyRan + 1;
                // ControllingPlayer must be set here, since .Value is read. The lookup yields null
                // when that player is not signed in, which the next check allows for.
                SignedInGamer gamer = Gamer.SignedInGamers[ControllingPlayer.Value];

                if (gamer != null && gamer.IsSignedInToLive && gamer.Privileges.AllowPurchaseContent)
                {
                    validplayer = 1;
                    Guide.ShowMarketplace(gamer.PlayerIndex);                      
                }

                if (Gamer.SignedInGamers.Count == 0 && Guide.IsVisible == false)
                {
                    // Opens the sign-in guide with one pane, limited to online profiles, and only
                    // while the guide is not already showing.
                    Guide.ShowSignIn(1, true);                       
                }
            }



        }

        public override void Draw(GameTime gameTime)
        {
  
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;//
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;//
            Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);//

            // resolution
            Vector2 centersize = new Vector2(viewport.Width / 1280.0f, viewport.Height / 720.0f);
           

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            spriteBatch.Draw(backgroundTexture, fullscreen, Color.White); 

            String theText = "";

            if (Guide.IsTrialMode == true)
            {
                if (validplayer == 1)
                {
                    theText = "Redirecting to the market place.";
                }
                else
                {
                    theText = "Sorry, either you are not signed into XBox Live \nor not allowed to puchase the game";
                }
            }
            else
            {
                theText = "Thank you for purchasing Puzzle Pandemonium. ";
            }

  

            spriteBatch.DrawString(gameFont, theText, new Vector2(100 * centersize.X, 8 * centersize.Y), Color.Yellow, 0, new Vector2(0.0f, 0.0f), .6f, SpriteEffects.None, 0);
            theText = "Press B to return to main menu. ";
            spriteBatch.DrawString(gameFont, theText, new Vector2(100 * centersize.X, 100 * centersize.Y), Color.Yellow, 0, new Vector2(0.0f, 0.0f), .6f, SpriteEffects.None, 0);
            
            
            spriteBatch.End();
        }

    }
}
