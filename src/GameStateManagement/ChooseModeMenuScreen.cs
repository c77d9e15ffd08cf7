/*
 * Offers a choice of three game modes and starts the game in the chosen one. The constructor
 * builds three entries and routes all of them to one Accepted handler. Accepted and Draw both cast
 * the menu's selected entry number straight to GameType. Draw paints a logo, a centered heading
 * and a description box whose lines follow the selected entry, then hands over to the base menu.
 * On acceptance the mode is stored in GlobalShare. The first time, the options are saved and a
 * how-to-play screen follows; after that, the gameplay screen is loaded.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TestChamber.Graphics;

namespace TestChamber.GameStateManagement
{
    class ChooseModeMenuScreen : MenuScreen
    {
        MenuEntry casualMenuEntry;
        MenuEntry standardMenuEntry;
        MenuEntry hardcoreMenuEntry;

        /// <summary>
        /// menuBox is the description panel background, and whitePixel is stretched into the small
        /// bullet squares beside each description line.
        /// </summary>
        Texture2D menuBox;
        Texture2D whitePixel;

        string chooseMode = "Choose a Mode";
        /// <summary>
        /// Description lines, three per mode, chosen in Draw by the selected entry.
        /// </summary>
        const string infiniteLives = "infinite lives";
        const string noscoring = "no scoring";
        const string casualfri = "casual like friday";
        const string lives = "3 extra lives";
        const string scoring = "earn bonus lives";
        const string suit = "roll up your sleeves";
        const string oneLife = "one life to live";
        const string noBonus = "no bonus lives";
        const string master = "masters only";

        /// <summary>
        /// The base menu gets no title text and the position (410, 265); the heading is drawn in
        /// Draw instead.
        /// </summary>
        public ChooseModeMenuScreen() : base(string.Empty, new Vector2(410, 265))
        {
            this.Scale = 0.8f;

            this.ShowBack = true;

            //Create three Empty MenuEntry's and assign their Selected (enter) Targets
            casualMenuEntry = new MenuEntry(string.Empty);
            standardMenuEntry = new MenuEntry(string.Empty);
            hardcoreMenuEntry = new MenuEntry(string.Empty);
            this.SetMenuEntryText();
            // All three entries share one handler, which ignores the sender and goes by the
            // selected entry instead.
            casualMenuEntry.Selected += Accepted;
            standardMenuEntry.Selected += Accepted;
            hardcoreMenuEntry.Selected += Accepted;

            // Add entries to the menu.
            MenuEntries.Add(casualMenuEntry);
            // Add order matters: the selected entry number is cast to GameType, so reordering
            // these lines changes which mode each entry starts and which description it shows.
            MenuEntries.Add(standardMenuEntry);
            MenuEntries.Add(hardcoreMenuEntry);

        }
        void SetMenuEntryText()
        {
            casualMenuEntry.Text = "Casual";
            standardMenuEntry.Text = "Standard";
            hardcoreMenuEntry.Text = "Hardcore";
        }
        public override void LoadContent()
        {
            menuBox = ScreenManager.Content.Load<Texture2D>("modeBox");
            whitePixel = ScreenManager.Content.Load<Texture2D>("whitePixel");
            base.LoadContent();
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();

            //The Logo
            spriteBatch.Draw(ScreenManager.logo, new Vector2(640, 125), null, Color.White, 0f, new Vector2(ScreenManager.logo.Width / 2, ScreenManager.logo.Height / 2), 1.1f, SpriteEffects.None, 1f);

            //ChooseMode Text
            Vector2 stringSize = ScreenManager.Font.MeasureString(chooseMode);
            // Centered on x 640 by subtracting half the measured width, so a heading 300 px wide
            // starts at 490.
            spriteBatch.DrawString(ScreenManager.Font, chooseMode, new Vector2(640 - stringSize.X / 2, 185), Color.Black, 0, Vector2.Zero, 1f, SpriteEffects.None, 1);

            //Description Box
            spriteBatch.Draw(menuBox, new Rectangle(640, 263, 335, 122), Color.White);

            // Bullets are 35 px apart at x 658, each 12 px below the top of its description line
            // (273, 308, 343).
            spriteBatch.Draw(whitePixel, new Rectangle(658, 285, 5, 5), Color.White);
            spriteBatch.Draw(whitePixel, new Rectangle(658, 320, 5, 5), Color.White);
            spriteBatch.Draw(whitePixel, new Rectangle(658, 355, 5, 5), Color.White);

            // A selected entry value outside the three modes matches no case, so the box keeps its
            // bullets but shows no text.
            switch ((GameType)selectedEntry)
            {
                case GameType.Casual:
                    // Text starts at x 671, 8 px past the right edge of the 5 px bullet at 658,
                    // and is drawn at 0.6 scale.
                    spriteBatch.DrawString(ScreenManager.Font, infiniteLives, new Vector2(671, 273), Color.White, 0, Vector2.Zero, 0.6f, SpriteEffects.None, 1);
                    spriteBatch.DrawString(ScreenManager.Font, noscoring, new Vector2(671, 308), Color.White, 0, Vector2.Zero, 0.6f, SpriteEffects.None, 1);
                    spriteBatch.DrawString(ScreenManager.Font, casualfri, new Vector2(671, 343), Color.White, 0, Vector2.Zero, 0.6f, SpriteEffects.None, 1);
                    break;
                case GameType.Standard:
                    spriteBatch.DrawString(ScreenManager.Font, lives, new Vector2(671, 273), Color.White, 0, Vector2.Zero, 0.6f, SpriteEffects.None, 1);
                    spriteBatch.DrawString(ScreenManager.Font, scoring, new Vector2(671, 308), Color.White, 0, Vector2.Zero, 0.6f, SpriteEffects.None, 1);
                    spriteBatch.DrawString(ScreenManager.Font, suit, new Vector2(671, 343), Color.White, 0, Vector2.Zero, 0.6f, SpriteEffects.None, 1);
                    break;
                case GameType.Hardcore:
                    spriteBatch.DrawString(ScreenManager.Font, oneLife, new Vector2(671, 273), Color.White, 0, Vector2.Zero, 0.6f, SpriteEffects.None, 1);
                    spriteBatch.DrawString(ScreenManager.Font, noBonus, new Vector2(671, 308), Color.White, 0, Vector2.Zero, 0.6f, SpriteEffects.None, 1);
                    spriteBatch.DrawString(ScreenManager.Font, master, new Vector2(671, 343), Color.White, 0, Vector2.Zero, 0.6f, SpriteEffects.None, 1);
                    break;
            }

            // This batch is ended before base.Draw, so anything the base draws lands over the logo
            // and box.
            spriteBatch.End();

            base.Draw(gameTime);
        }
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            base.OnCancel(playerIndex);
        }

        /// <summary>
        /// Stores the chosen mode in GlobalShare before any screen change.
        /// </summary>
        void Accepted(object sender, PlayerIndexEventArgs e)
        {
            GlobalShare.ShowMouse = false;
            GlobalShare.GameType = (GameType)selectedEntry;


            // The how-to-play detour happens once: the flag is set here, so later acceptances go
            // straight to loading.
            if (!GlobalShare.ShownControlsOnStart)
            {
                // The flag is set before saving so the written file already records true.
                GlobalShare.ShownControlsOnStart = true;
                try
                {
                    // The four values are written one per line in this order, which is the file's
                    // layout for anything that reads it back.
                    GlobalShare.MyPCSaveDevice.Save(GlobalShare.containerName, GlobalShare.fileName_options, stream =>
                    {
                        // Disposing the writer at the end of the block flushes the lines into the
                        // stream.
                        using (var writer = new StreamWriter(stream))
                        {
                            writer.WriteLine(GlobalShare.Music);
                            writer.WriteLine(GlobalShare.Fullscreen);
                            writer.WriteLine(GlobalShare.ShownControlsOnStart);
                            writer.WriteLine(GlobalShare.BackgroundSelection);
                        }
                    });
                }
                catch
                {
                    // Something bad probably happened while trying to (over)write the options. Just silently allow the game to continue.
                }

                ScreenManager.AddScreen(new HowToPlayMenuScreen(false), GlobalShare.ControllingPlayer);
            }
            else
                LoadingScreen.Load(ScreenManager, true, GlobalShare.ControllingPlayer, new GameplayScreen());
        }
    }
}
