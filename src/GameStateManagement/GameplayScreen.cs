/*
 * Runs the current level and hides level changes behind a white loading overlay with a spinning
 * spike ball. LoadContent loads fonts and textures, reads the list of level names and starts the
 * game at index 0. NextLevel and RestartLevel start a fade-out. When it ends, Update sets
 * WaitingForLoad, and the next Update loads LevelNames[LevelIndex]. After DoFadeIn is called,
 * Update counts the fade-in down to Waiting. Draw reads the same two timers, so the overlay's
 * alpha follows the fade progress.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TestChamber.Levels;

namespace TestChamber.GameStateManagement
{
    /// <summary>
    /// This screen implements the actual game logic.
    /// </summary>
    public class GameplayScreen : GameScreen
    {
        /// <summary>
        /// Created on the first LoadContent call only, and released in UnloadContent.
        /// </summary>
        ContentManager content;
        public SpriteFont FontMedium;
        public SpriteFont FontSmall;

        Texture2D whitePixel;
        Texture2D textureSpike;
        static String loading = "Loading...";
        static String spikeBallshadow = "spikeBall_shadow";

        #region State

        public Level Level { get; set; }

        /// <summary>
        /// Position in LevelNames. NextLevel can push it to LevelNames.Length, and that case ends
        /// the game instead of loading.
        /// </summary>
        public int LevelIndex;

        private Random random = new Random();
        
        /// <summary>
        /// Seconds since DoFadeIn or DoFadeOut reset these timers. Draw divides them by the
        /// matching total to get the overlay alpha.
        /// </summary>
        private float fadeInElapsedTime = 0;
        private float fadeOutElapsedTime = 0;
        const float totalFadeInTime = 0.3f;
        const float totalFadeOutTime = 0.5f;
        /// <summary>
        /// Radians, raised by 0.25 on each Update during a fade rather than by elapsed time. At 60
        /// updates a second that is 15 radians a second.
        /// </summary>
        private float loadRotation = 0;

            /// <summary>
            /// Gets or sets the names of all the levels
            /// </summary>
        public String[] LevelNames { get; set; } 


       
        #endregion

        #region Initialization

        public GameplayScreen()
        {
            // The screen appears at once but takes half a second to transition off.
            TransitionOnTime = TimeSpan.FromSeconds(0.0);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            // A second LoadContent call reuses the existing manager.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            FontMedium = content.Load<SpriteFont>("Fonts/font");
            FontSmall = content.Load<SpriteFont>("Fonts/font_small");
            
            textureSpike = content.Load<Texture2D>("spikeBall");
            shadow = content.Load<Texture2D>(spikeBallshadow);

            whitePixel = content.Load<Texture2D>("whitePixel");

            LevelNames = Loader.LoadLevelNames();

            // Passes this screen to the level it creates.
            Level = new Level(this);

            NewGame();

            // Resets the game clock, so the time spent loading is not handled as one long first
            // frame.
            ScreenManager.Game.ResetElapsedTime();
        }

        public override void UnloadContent()
        {
            // The level is unloaded before the shared content manager.
            Level.UnloadContent();
            content.Unload();
        }

        #endregion

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            
            // Only the level's own update stops when the screen is inactive. The fade timers below
            // keep running.
            if (IsActive)
            {
                Level.Update(gameTime);
            }

            // The level receives both the name and its index.
            if (Level.State == LevelState.WaitingForLoad)
            {
                Level.LoadContent(LevelNames[LevelIndex], LevelIndex);
            }
            else if (Level.State == LevelState.FadingIn)
            {
                // With updates of 1/60 s, the fade-in reaches 0.3 s on the 18th update.
                fadeInElapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

                loadRotation += .25f;
                if (fadeInElapsedTime >= totalFadeInTime)
                {
                    Level.State = LevelState.Waiting;
                }
            }
            else if (Level.State == LevelState.FadingOut)
            {
                fadeOutElapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                loadRotation += .25f;
                // Once 0.5 s has passed, the following Update loads the level at LevelIndex.
                if (fadeOutElapsedTime >= totalFadeOutTime)
                    Level.State = LevelState.WaitingForLoad;
            }
        }

        public void NewGame()
        {
            // Move to the first level
            LevelIndex = 0;
            // The first level is loaded directly, with no fade-out before it.
            Level.LoadContent(LevelNames[LevelIndex], LevelIndex);
        }

        public void DoFadeIn()
        {
            Level.State = LevelState.FadingIn;
            // Restarts the timer so that Draw's alpha begins at full opacity.
            fadeInElapsedTime = 0;
        }
        public void DoFadeOut()
        {
            Level.State = LevelState.FadingOut;
            fadeOutElapsedTime = 0;
        }


        /// <summary>
        /// With three level names, moving from index 2 to 3 ends the game as won.
        /// </summary>
        public void NextLevel()
        {
            // Move to the next level
            LevelIndex++;

            // If there are no more levels, the player has won!
            if (LevelIndex >= LevelNames.Length)
            {
                Level.State = LevelState.GameOver;
                Level.WonGame = true;
            } else DoFadeOut();
        }

        /// <summary>
        /// LevelIndex is left unchanged, so the load after the fade-out reloads the same level.
        /// </summary>
        public void RestartLevel()
        {
            DoFadeOut();
        }

        #region Handle Input

        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Look up inputs for the active player profile.
            int playerIndex = (int)ControllingPlayer.Value;

            KeyboardState keyboardState = input.CurrentKeyboardStates[playerIndex];
            GamePadState gamePadState = input.CurrentGamePadStates[playerIndex];

            // The game pauses either if the user presses the pause button, or if
            // they unplug the active gamepad. This requires us to keep track of
            // whether a gamepad was ever plugged in, because we don't want to pause
            // on PC if they are playing with a keyboard and have no gamepad at all!
            bool gamePadDisconnected = !gamePadState.IsConnected &&
                                       input.GamePadWasConnected[playerIndex];

            // Pausing only takes effect while the level is Playing or Waiting. In other states the
            // request is dropped, and the level does not get that input either.
            if (input.IsPauseGame(ControllingPlayer) || gamePadDisconnected)
            {
                if (Level.State == LevelState.Playing || Level.State == LevelState.Waiting)
                {
                    Level.Paused = true;
                    ScreenManager.AddScreen(new PauseMenuScreen(this), ControllingPlayer);
                }
            }
            else
            {


                // The level gets input only on frames with no pause request and no disconnected
                // gamepad.
                Level.HandleInput(input);
            }
        }

        #endregion

        #region Draw

        Texture2D shadow;

        public override void Draw(GameTime gameTime)
        {
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target, Color.CornflowerBlue, 0, 0);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            // The level is drawn under the overlay in every state except Loading.
            if (Level.State != LevelState.Loading) Level.Draw(spriteBatch, gameTime);

            // Fixed positions that assume the 1280x720 overlay drawn below.
            Vector2 center = new Vector2(512, 355);
            Vector2 stringSize = new Vector2(550, 330);

            if (Level.State == LevelState.Loading || Level.State == LevelState.WaitingForLoad)
            {
                spriteBatch.Begin();
                spriteBatch.Draw(whitePixel, new Rectangle(0, 0, 1280, 720), Color.White);
                // The origin of half the texture size makes the sprite spin around its middle. The
                // shadow is drawn first so that the spike ends up on top of it.
                spriteBatch.Draw(shadow, center, null, Color.White, loadRotation, new Vector2(shadow.Width / 2, shadow.Height / 2), 1, SpriteEffects.None, 1f);
                spriteBatch.Draw(textureSpike, center, null, Color.White, loadRotation, new Vector2(textureSpike.Width / 2, textureSpike.Height / 2), 1, SpriteEffects.None, 1f);
                spriteBatch.DrawString(FontMedium, loading, stringSize, Color.Black);
                spriteBatch.End();
            }
            else if (Level.State == LevelState.FadingIn)
            {
                spriteBatch.Begin(sortMode: SpriteSortMode.Immediate, blendState: BlendState.AlphaBlend);
                // Alpha is 1 - t/0.3, so at t = 0.15 s the overlay is half transparent.
                spriteBatch.Draw(whitePixel, new Rectangle(0, 0, 1280, 720), new Color(255, 255, 255) * (1 - (fadeInElapsedTime / totalFadeInTime)));
                spriteBatch.Draw(shadow, center, null, new Color(255, 255, 255) * (1 - (fadeInElapsedTime / totalFadeInTime)), loadRotation, new Vector2(shadow.Width / 2, shadow.Height / 2), 1, SpriteEffects.None, 1f);
                spriteBatch.Draw(textureSpike, center, null, new Color(255, 255, 255) * (1 - (fadeInElapsedTime / totalFadeInTime)), loadRotation, new Vector2(textureSpike.Width / 2, textureSpike.Height / 2), 1, SpriteEffects.None, 1f);
                spriteBatch.DrawString(FontMedium, loading, stringSize, new Color(0, 0, 0) * (1 - (fadeInElapsedTime / totalFadeInTime)));
                spriteBatch.End();
            }
            else if (Level.State == LevelState.FadingOut)
            {
                spriteBatch.Begin(sortMode: SpriteSortMode.Immediate, blendState: BlendState.AlphaBlend);
                // Alpha is t/0.5, so the overlay is half opaque at 0.25 s and fully opaque when
                // the state switches to WaitingForLoad.
                spriteBatch.Draw(whitePixel, new Rectangle(0, 0, 1280, 720), new Color(255, 255, 255) * (fadeOutElapsedTime / totalFadeOutTime));
                spriteBatch.Draw(shadow, center, null, new Color(255, 255, 255) * (fadeOutElapsedTime / totalFadeOutTime), loadRotation, new Vector2(shadow.Width / 2, shadow.Height / 2), 1, SpriteEffects.None, 1f);
                spriteBatch.Draw(textureSpike, center, null, new Color(255, 255, 255) * (fadeOutElapsedTime / totalFadeOutTime), loadRotation, new Vector2(textureSpike.Width / 2, textureSpike.Height / 2), 1, SpriteEffects.None, 1f);
                spriteBatch.DrawString(FontMedium, loading, stringSize, new Color(0, 0, 0) * (fadeOutElapsedTime / totalFadeOutTime));
                spriteBatch.End();
            }

        }

        #endregion
    }
}
