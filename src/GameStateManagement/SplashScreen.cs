/*
 * Full-screen splash that plays a sound on its first update. It fades the backdrop in from black
 * over 1.5 seconds and back to black between 4 and 5 seconds. Once the accumulated time reaches 5
 * seconds it removes itself and adds a ChooseIndexScreen that shares the same ContentManager.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using TestChamber;

namespace TestChamber.GameStateManagement
{
    /// <summary>
    /// Company splash shown for TotalWaitTime seconds, then replaced by the Press Start screen.
    /// </summary>
    class SplashScreen : GameScreen
    {
        ContentManager Content;

        private const float TotalWaitTime = 5.0f;

        private Texture2D backdrop;
        private Texture2D pixel;
        private SoundEffect sfx;
        /// <summary>
        /// Own SpriteBatch, built in the constructor, so GlobalShare.GraphicsDevice must exist
        /// before this screen is created.
        /// </summary>
        private SpriteBatch sb;

        private float elapsedTime = 0;
        /// <summary>
        /// The sound is started on the first Update rather than in LoadContent, so it begins when
        /// the screen starts updating.
        /// </summary>
        private bool firstTimeThroughUpdate = true;

        public SplashScreen(ContentManager content)
        {
            this.Content = content;
            this.sb = new SpriteBatch(GlobalShare.GraphicsDevice);
        }

        public override void LoadContent()
        {
            base.LoadContent();
            backdrop = Content.Load<Texture2D>("bitkid");
            pixel = Content.Load<Texture2D>("whitePixel");
            sfx = Content.Load<SoundEffect>("Sound Effects/company_splash_sound");
        }

        public override void Update(GameTime gameTime,
                                    bool otherScreenHasFocus,
                                    bool coveredByOtherScreen)
        {
            if (firstTimeThroughUpdate)
            {
                sfx.Play();
                firstTimeThroughUpdate = false;
            }

            elapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Removing this screen and adding the Press Start screen happen together, so the
            // handoff occurs once the wait is up.
            if (elapsedTime >= TotalWaitTime)
            {
                ScreenManager.RemoveScreen(this);

                ScreenManager.AddScreen(new ChooseIndexScreen(Content), GlobalShare.ControllingPlayer);
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        void HiddenMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            sb.Begin();
            sb.Draw(backdrop, Vector2.Zero, null, Color.White, 0, Vector2.Zero, 1, 0, 0);

            // Fade-in overlay: alpha falls from 1 to 0 over 1.5 seconds; at 0.75 seconds it is
            // 0.5.
            if (elapsedTime < 1.5f)
            {
                float alpha = 1 - elapsedTime / 1.5f;
                sb.Draw(pixel, new Rectangle(0, 0, 1280, 720), Color.Black * alpha);
            }
            else if (elapsedTime > 4f)
            {
                // Fade-out overlay: at 4.5 seconds alpha is 0.5, reaching 1 at 5 seconds, when
                // Update hands off; between 1.5 and 4 seconds no overlay is drawn.
                float alpha = (elapsedTime - 4f) / 1.0f;
                sb.Draw(pixel, new Rectangle(0, 0, 1280, 720), Color.Black * alpha);
            }

            sb.End();
        }
    }
}
