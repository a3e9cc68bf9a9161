/*
 * Builds the pause popup's two entries and wires them up: Resume Game reuses the menu's cancel
 * handler. Quit Game pushes a confirmation box, and accepting it loads a fresh background and main
 * menu through LoadingScreen. While drawn, it darkens whatever lies beneath by two thirds of its
 * transition alpha before the menu draws on top.
 */
using Microsoft.Xna.Framework;

namespace Puzzle_Pandemonium
{
    /// <summary>
    /// A popup over the round: Resume Game, or Quit Game, which asks and then returns to the
    /// main menu.
    /// </summary>
    class PauseMenuScreen : MenuScreen
    {
        public PauseMenuScreen()
            : base("Paused")
        {
            // ScreenManager marks lower screens as covered only for non-popups, so the round
            // beneath stays drawn and is only dimmed.
            IsPopup = true;

            MenuEntry resumeGameMenuEntry = new MenuEntry("Resume Game");
            MenuEntry quitGameMenuEntry = new MenuEntry("Quit Game");

            resumeGameMenuEntry.Selected += OnCancel;
            quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;

            MenuEntries.Add(resumeGameMenuEntry);
            MenuEntries.Add(quitGameMenuEntry);
        }

        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            MessageBoxScreen confirmQuitMessageBox = new MessageBoxScreen("Are you sure you want to quit this game?");

            confirmQuitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmQuitMessageBox, ControllingPlayer);
        }

        void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(), new MainMenuScreen());
        }

        public override void Draw(GameTime gameTime)
        {
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            base.Draw(gameTime);
        }
    }
}
