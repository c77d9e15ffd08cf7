/*
 * Pause popup over a gameplay screen offering Resume, Options and Quit. Opening it shows the mouse
 * and plays the cancel sound. Leaving it by Resume or cancel hides the mouse and unpauses the
 * level. Quit asks for confirmation in a message box and, on acceptance, stops the music and loads
 * the main menu over a background screen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace TestChamber.GameStateManagement
{
    class PauseMenuScreen : MenuScreen
    {
        GameplayScreen gamePlayScreen;

        private static string returnmessage = "Return to Main Menu?";
        private static string restartmessage = "Restart the level?";

        public PauseMenuScreen(GameplayScreen gamePlayScreen)
            : base(String.Empty, new Vector2(500, 245))
        {
            IsPopup = true;
            ShowBack = true;

            this.gamePlayScreen = gamePlayScreen;
            GlobalShare.ShowMouse = true;

            MenuEntry resumeGameMenuEntry = new MenuEntry("Resume");
            MenuEntry optionsMenuEntry = new MenuEntry("Options");
            MenuEntry quitGameMenuEntry = new MenuEntry("Quit");

            // Resume is bound to the cancel handler, so it takes the same path as backing out.
            resumeGameMenuEntry.Selected += OnCancel;
            optionsMenuEntry.Selected += OptionsMenuEntrySelected;
            quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;

            MenuEntries.Add(resumeGameMenuEntry);
            MenuEntries.Add(optionsMenuEntry);
            MenuEntries.Add(quitGameMenuEntry);

            GlobalShare.ScreenManager.sfxItemCancel.Play(.45f, 0.0f, 0.0f);
        }

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // The base call closes this screen before the mouse is hidden and the level unpaused.
            base.OnCancel(playerIndex);
            GlobalShare.ShowMouse = false;
            gamePlayScreen.Level.Paused = false;
        }

        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            MessageBoxScreen confirmQuitMessageBox = new MessageBoxScreen(returnmessage);

            confirmQuitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmQuitMessageBox, ControllingPlayer);
        }

        void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            MediaPlayer.Stop();
            // Music is stopped first, then the background and main menu screens are handed to
            // LoadingScreen.Load.
            LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(), new MainMenuScreen());
        }

        void OptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The pause title is hidden while the options popup is on top; that popup shows it
            // again when it is cancelled.
            HideText = true;
            ScreenManager.AddScreen(new OptionsMenuScreen(true, this), ControllingPlayer);
        }

        void ConfirmRestartLevelAccepted(object sender, PlayerIndexEventArgs e)
        {
            gamePlayScreen.RestartLevel();
            ExitScreen();
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

    }
}
