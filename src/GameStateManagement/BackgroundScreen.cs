using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TestChamber.GameStateManagement
{
    /// <summary>
    /// Sits behind the menus and draws one full-screen texture that does not move, whatever
    /// transitions happen on top of it.
    /// </summary>
    class BackgroundScreen : GameScreen
    {
        Texture2D backgroundTexture;

        public BackgroundScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            backgroundTexture = ScreenManager.Content.Load<Texture2D>("background");
        }

        /// <summary>
        /// Passes false for coveredByOtherScreen, so the background stays drawn under other
        /// screens.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Rectangle fullscreen = new Rectangle(0, 0, GlobalShare.NativeResolution.X, GlobalShare.NativeResolution.Y);

            spriteBatch.Begin();
            spriteBatch.Draw(backgroundTexture, fullscreen, Color.White * (TransitionAlpha / 255f));
            spriteBatch.End();
        }
    }
}
