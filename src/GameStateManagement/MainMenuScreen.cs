using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Reflection;
using TestChamber.Levels;

namespace TestChamber.GameStateManagement
{
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// </summary>
    class MainMenuScreen : MenuScreen
    {
        #region Fields

        float elapsedTime = 0f;
        SpriteBatch sb;
        string version;
        Texture2D purchase;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public MainMenuScreen() : base(string.Empty, new Vector2(640, 235))
        {
            // Create our menu entries.
            MenuEntry playGameMenuEntry = new MenuEntry("New Game");
            var highScoreMenuEntry = new MenuEntry("Leaderboard");
            
            var optionsMenuEntry = new MenuEntry("Options");
            var creditsMenuEntry = new MenuEntry("Credits");
            var exitMenuEntry = new MenuEntry("Quit");
            
            playGameMenuEntry.Selected += PlayGameMenuEntrySelected;
            highScoreMenuEntry.Selected += HighScoreMenuEntrySelected;
            optionsMenuEntry.Selected += OptionsMenuEntrySelected;
            creditsMenuEntry.Selected += CreditsMenuEntrySelected;
            // Quit is routed to the cancel handler, so it shows the same confirmation box as
            // backing out of the menu.
            exitMenuEntry.Selected += OnCancel;
            

            // Add entries to the menu.
            MenuEntries.Add(playGameMenuEntry);
            MenuEntries.Add(highScoreMenuEntry);
            MenuEntries.Add(optionsMenuEntry);
            MenuEntries.Add(creditsMenuEntry);
            MenuEntries.Add(exitMenuEntry);

            Assembly assembly = Assembly.GetExecutingAssembly();
            AssemblyName assemblyName = assembly.GetName();
            Version version = assemblyName.Version;
            this.version = version.Major.ToString()
                + "." + version.Minor.ToString()
                + "." + version.Build.ToString()
                + "." + version.Revision.ToString();
        }


        /// <summary>
        /// Load graphics content for the menu.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            sb = new SpriteBatch(GlobalShare.GraphicsDevice);
            purchase = ScreenManager.Content.Load<Texture2D>("ButtonImages/xboxControllerButtonX");
            GlobalShare.ShowMouse = true;
            GlobalShare.CurrentLevel = 0;            
            GlobalShare.Ghettoblaster.Play();

            //Create the highscores
            HighScoreData data = Highscores.LoadAllHighScores();
            // The extension branch below uses the literal bounds 10 and 20, so changing this size
            // also means changing those loops.
            int numberOfScores = 20;
            
            if (data.Count<=0)
            {
                // With no entries loaded, all 20 slots get the same default name and score and are
                // saved, so later loads have 20 entries and skip both branches.
                data = new HighScoreData(numberOfScores);

                for (int i = 0; i < numberOfScores; i++)
                {
                    data.PlayerName[i] = "Kim";
                    data.Score[i] = 100;
                }
                
                Highscores.SaveHighScores(data);
            }
            else if(data.Count == 10)
            {
                //Create new highscores
                HighScoreData newData = new HighScoreData(numberOfScores);

                //save the first 10
                for (int i = 0; i < 10; i++)
                {
                    // Only a table of exactly 10 is extended. Entries 0-9 keep their names, scores
                    // and order, and slots 10-19 get the defaults. Any other non-empty count is
                    // neither changed nor saved.
                    newData.PlayerName[i] = data.PlayerName[i];
                    newData.Score[i] = data.Score[i];
                }

                //Fill the last 10 with default entries
                for (int i = 10; i < 20; i++)
                {
                    newData.PlayerName[i] = "Kim";
                    newData.Score[i] = 100;
                }

                Highscores.SaveHighScores(newData);

            }


        }

        public override void UnloadContent()
        {
            sb.Dispose();
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Counts the time the screen has been active, so that input
        /// is ignored for a short moment after it appears.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {            
            // count the elapsed time up to the limit
            if (IsActive && elapsedTime < 0.5f)
                elapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Time only builds up while IsActive, so time spent covered by another screen doesn't
            // shorten the wait.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }


        /// <summary>
        /// Input reaches the menu only after 0.5 s of active time has passed. Update stops counting
        /// at that limit and never resets it, so after the first half second, returning from
        /// another screen brings no new delay.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // ignore any input for a time
            if (elapsedTime >= 0.5f)
                base.HandleInput(input);
        }

        /// <summary>
        /// Draw the menu with the version number and logo
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            // Drawn after base.Draw, so the version, logo and artwork sit on top of the menu
            // entries.
            sb.Begin();
            sb.DrawString(ScreenManager.Font, version, new Vector2(329, 567), Color.Black, 0, Vector2.Zero, new Vector2(0.5f,0.5f), SpriteEffects.None, 1);
            // The origin is the logo's centre, so (640, 125) is where its middle lands. Width/2 is
            // integer division, so odd sizes round down.
            sb.Draw(ScreenManager.logo, new Vector2(640, 125), null, Color.White, 0f, new Vector2(ScreenManager.logo.Width/2, ScreenManager.logo.Height/2), 1.1f, SpriteEffects.None, 1f);
            sb.Draw(ScreenManager.building, new Vector2(260, 176), null, Color.White, 0f, new Vector2(), 1f, SpriteEffects.None, 1f);
            sb.End();
        }

        #endregion

        #region Handle Input


        /// <summary>
        /// Event handler for when the Play Game menu entry is selected.
        /// </summary>
        void PlayGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // This passes GlobalShare.ControllingPlayer, not e.PlayerIndex as the other handlers
            // do.
            ScreenManager.AddScreen(new ChooseModeMenuScreen(), GlobalShare.ControllingPlayer);
        }


        /// <summary>
        /// Event handler for when the Credits menu entry is selected.
        /// </summary>
        void CreditsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new CreditsScreen(ScreenManager.Content), e.PlayerIndex);
        }

        /// <summary>
        /// Event handler for when the Options menu entry is selected.
        /// </summary>
        void OptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new OptionsMenuScreen(false, this), e.PlayerIndex);
        }

        /// <summary>
        /// Event handler for when the High score menu is selected
        /// </summary>
        void HighScoreMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new HighScoreScreen(), e.PlayerIndex);
        }

        /// <summary>
        /// When the user cancels the main menu, ask if
        /// they want to exit the game.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            const string message = "Are you sure you want to quit?";

            var confirmExitMessageBox = new MessageBoxScreen(message);

            // Only Accepted is handled, so nothing here runs if the box is declined.
            confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmExitMessageBox, playerIndex);
        }
        

        /// <summary>
        /// Event handler for when the user selects ok on the "Are you sure
        /// want to exit" message box.
        /// </summary>
        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.Game.Exit();
        }

        #endregion
    }
}
