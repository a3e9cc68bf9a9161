/*
 * Builds the four entries, wires each Selected event to a handler, and turns cancel into an exit
 * prompt whose acceptance ends the program.
 */
using Microsoft.Xna.Framework;

namespace Puzzle_Pandemonium
{
    /// <summary>
    /// The first menu: Play Game, Options, Buy and Exit.
    /// </summary>
    class MainMenuScreen : MenuScreen
    {
        public MainMenuScreen()
            : base("Main Menu")
        {
            MenuEntry playGameMenuEntry = new MenuEntry("Play Game");
            MenuEntry optionsMenuEntry = new MenuEntry("Options");
            MenuEntry buyMenuEntry = new MenuEntry("Buy");
            MenuEntry exitMenuEntry = new MenuEntry("Exit");

            playGameMenuEntry.Selected += PlayGameMenuEntrySelected;
            optionsMenuEntry.Selected += OptionsMenuEntrySelected;
            buyMenuEntry.Selected += BuyMenuEntrySelected;
            // OnCancel(object, PlayerIndexEventArgs) forwards to the overridden OnCancel below, so
            // Exit shows the prompt just as Escape does rather than closing the menu.
            exitMenuEntry.Selected += OnCancel;

            MenuEntries.Add(playGameMenuEntry);
            MenuEntries.Add(optionsMenuEntry);
            MenuEntries.Add(buyMenuEntry);
            MenuEntries.Add(exitMenuEntry);
        }

        void PlayGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Every screen exits through LoadingScreen and the game board is added after; true
            // shows Loading... meanwhile.
            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new GameplayScreen());
        }

        void OptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Added on top without exiting this menu, which stays in the stack beneath the
            // options.
            ScreenManager.AddScreen(new OptionsMenuScreen(), e.PlayerIndex);
        }

        void BuyMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The same route as Play Game, but with no Loading... text.
            LoadingScreen.Load(ScreenManager, false, e.PlayerIndex, new BuyScreen());
        }

        /// <summary>
        /// Exit, or cancel on the main menu, asks before the program ends.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen("Are you sure you want to exit this game?");

            confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;

            // The main menu stays underneath; declining only closes the box, since Cancelled has
            // no handler.
            ScreenManager.AddScreen(confirmExitMessageBox, playerIndex);
        }

        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.Game.Exit();
        }
    }
}
