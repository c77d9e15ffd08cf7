/*
 * Options menu, opened from the front end or, with ingame set, as a popup over the pause menu.
 * Each entry toggles or cycles a value in GlobalShare, applies it at once and calls
 * SetMenuEntryText so the labels show the new state. Backing out restores the parent's title text
 * when this is a popup. It then writes the music, fullscreen, controls-shown and background
 * settings to the options file in that order before closing.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TestChamber.GameStateManagement
{
    class OptionsMenuScreen : MenuScreen
    {
        MenuEntry controlsMenuEntry;
        MenuEntry musicMenuEntry;
        MenuEntry backgroundMenuEntry;

        private bool ingame;
        private string options = "Options";

        /// <summary>
        /// Menu that opened this screen; its HideText is cleared on cancel so its title reappears.
        /// </summary>
        private MenuScreen parent;
        MenuEntry fullscreenMenuEntry;

        private static string on = "on";
        private static string off = "off";

        public OptionsMenuScreen(bool ingame, MenuScreen parent)
            : base(String.Empty, new Vector2(500, 265))
        {
            Scale = .7f;
            this.ingame = ingame;
            this.parent = parent;
            ShowBack = true;
            // Only the in-game instance is a popup, which is also what makes OnCancel restore the
            // parent's text.
            if (this.ingame)
                IsPopup = true;

            controlsMenuEntry = new MenuEntry(String.Empty);
            musicMenuEntry = new MenuEntry(String.Empty);
            backgroundMenuEntry = new MenuEntry(String.Empty);
            fullscreenMenuEntry = new MenuEntry(String.Empty);

            // Entries are created empty and get their labels here, from current GlobalShare state,
            // before they are added.
            SetMenuEntryText();

            controlsMenuEntry.Selected += controlsMenuEntrySelected;
            musicMenuEntry.Selected += MusicMenuEntrySelected;
            backgroundMenuEntry.Selected += BackgroundMenuEntrySelected;
            MenuEntries.Add(controlsMenuEntry);
            MenuEntries.Add(musicMenuEntry);
            MenuEntries.Add(backgroundMenuEntry);

            fullscreenMenuEntry.Selected += FullscreenMenuEntrySelected;
            MenuEntries.Add(fullscreenMenuEntry);
        }

        void SetMenuEntryText()
        {
            controlsMenuEntry.Text = "View Controls";
            musicMenuEntry.Text = "Music: " + (GlobalShare.Music ? on : off);
            // BackgroundSelection indexes Backgrounds directly, so it must stay within 0..Count-1;
            // BackgroundMenuEntrySelected keeps it there.
            backgroundMenuEntry.Text = "Background: " + GlobalShare.Backgrounds[GlobalShare.BackgroundSelection];
            // Reads the graphics manager's flag rather than GlobalShare.Fullscreen, so the label
            // reflects what was applied.
            fullscreenMenuEntry.Text = "Fullscreen: " + (GlobalShare.GraphicsDeviceManager.IsFullScreen ? on : off);
        }

        public override void LoadContent()
        {
            base.LoadContent();
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin();

            // The logo is drawn only on the front end, not when opened in game.
            if (!ingame)
            {
                spriteBatch.Draw(ScreenManager.logo, new Vector2(640, 125), null, Color.White,
                    0, new Vector2(ScreenManager.logo.Width / 2,
                        ScreenManager.logo.Height / 2), 1.1f, 0, 1);
            }

            if (!HideText)
            {
                // Centers the title at x 640 by subtracting half its measured width.
                Vector2 xpos = ScreenManager.Font.MeasureString(options);
                spriteBatch.DrawString(ScreenManager.Font,
                    options,
                    new Vector2(
                        640 - (xpos.X / 2),
                            185),
                            Color.Black, 0, Vector2.Zero, 1, 0, 1);
            }
            
            spriteBatch.End();

            base.Draw(gameTime);
        }

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // In game this screen was opened with the parent's text hidden, so it is shown again
            // here.
            if (IsPopup)
                parent.HideText = false;

            // save the settings
            try
            {
                // One value per line in a fixed order, and any reader of this file must read them
                // back in the same order. Save errors are swallowed, so closing the menu goes
                // ahead either way.
                GlobalShare.MyPCSaveDevice.Save(GlobalShare.containerName,
                   GlobalShare.fileName_options,
                   stream =>
                   {
                       using (StreamWriter writer = new StreamWriter(stream))
                       {
                           writer.WriteLine(GlobalShare.Music);
                           writer.WriteLine(GlobalShare.Fullscreen);
                           writer.WriteLine(GlobalShare.ShownControlsOnStart);
                           writer.WriteLine(GlobalShare.BackgroundSelection);
                       }
                   });
            }
            catch { }
            base.OnCancel(playerIndex);
        }

        void controlsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Hides this menu's title while the controls screen is on top; that screen gets this
            // menu as its parent.
            HideText = true;
            ScreenManager.AddScreen(new HowToPlayMenuScreen(ingame, this, false), e.PlayerIndex);
        }

        void MusicMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            GlobalShare.Music = !GlobalShare.Music;
            // The music player is stopped or started immediately, so the change is heard without
            // leaving the menu.
            if (!GlobalShare.Music)
                GlobalShare.Ghettoblaster.Stop();
            else
                GlobalShare.Ghettoblaster.Play();
            SetMenuEntryText();
        }

        void BackgroundMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            GlobalShare.BackgroundSelection++;
            // Wraps to the first background; with three backgrounds, selecting at 2 gives 3, which
            // resets to 0.
            if (GlobalShare.BackgroundSelection >= GlobalShare.Backgrounds.Count)
                GlobalShare.BackgroundSelection = 0;
            SetMenuEntryText();
        }

        void FullscreenMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            GlobalShare.Fullscreen = !GlobalShare.Fullscreen;
            // Captures the current display mode before switching, so full screen uses the
            // desktop's size as the back buffer.
            GlobalShare.DesktopResolution =
                new Point(GlobalShare.GraphicsDevice.DisplayMode.Width,
                    GlobalShare.GraphicsDevice.DisplayMode.Height);

            if (GlobalShare.Fullscreen) // go full
            {
                GlobalShare.DisplayResolution = GlobalShare.DesktopResolution;
                GlobalShare.GraphicsDeviceManager.IsFullScreen = true;

                GlobalShare.GraphicsDeviceManager.PreferredBackBufferWidth = GlobalShare.DesktopResolution.X;
                GlobalShare.GraphicsDeviceManager.PreferredBackBufferHeight = GlobalShare.DesktopResolution.Y;
            }
            else
            {
                // restore window
                GlobalShare.DisplayResolution = GlobalShare.NativeResolution;
                GlobalShare.GraphicsDeviceManager.IsFullScreen = false;

                GlobalShare.GraphicsDeviceManager.PreferredBackBufferWidth = GlobalShare.NativeResolution.X;
                GlobalShare.GraphicsDeviceManager.PreferredBackBufferHeight = GlobalShare.NativeResolution.Y;
            }
            // Applies the mode and back buffer size together; the fullscreen label is refreshed
            // afterwards to match.
            GlobalShare.GraphicsDeviceManager.ApplyChanges();

            SetMenuEntryText();
        }
    }
}
