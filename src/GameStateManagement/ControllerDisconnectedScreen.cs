/*
 * Pops up over the current screens while the controlling player's gamepad is disconnected and
 * closes itself once it reconnects. HandleInput checks the pad on each call; on reconnection it
 * raises Accepted, plays the accept sound and exits. Draw dims what lies beneath, grows a black
 * band with the transition and pulses the heading between red and white.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using TestChamber.Graphics;

namespace TestChamber.GameStateManagement
{
    /// <summary>
    /// Popup screen that automatically exits when a pad reconnects.
    /// </summary>
    class ControllerDisconnectedScreen : GameScreen
    {
        Texture2D pixel;

        const string message1 = "CONTROLLER DISCONNECTED!";
        const string message2 = "Please Reconnect to Continue";

        /// <summary>
        /// Scale of the smaller second line; the heading uses the 0.9 set in Draw.
        /// </summary>
        float usageScale = 0.55f;

        #region Events
        /// <summary>
        /// Raised once the pad is back, with the controlling player as the argument, before the
        /// screen exits.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Accepted;
        #endregion

        public ControllerDisconnectedScreen()
        {
            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        } // END ControllerDisconnectedScreen()

        public override void LoadContent()
        {
            ContentManager content = this.ScreenManager.Game.Content;
            pixel = content.Load<Texture2D>("whitePixel");
        } // END LoadContent()

        public override void HandleInput(InputState input)
        {
            // No other input closes this screen; only the controlling player's pad being reported
            // as connected does.
            if (input.CurrentGamePadStates[(int)GlobalShare.ControllingPlayer].IsConnected)
            {
                Accepted?.Invoke(this, new PlayerIndexEventArgs(GlobalShare.ControllingPlayer));
                ScreenManager.sfxItemAccept.Play(0.45f, 0f, 0f);

                ExitScreen();
            }
        } // END HandleInput()

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            // Oscillate value over time
            float normalize = ((float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 6) + 1) / (float)Math.PI;

            // normalize ranges from 0 to 2/π, about 0.64, so the text never turns fully white;
            // both colors also fade in with TransitionAlpha, with 0 to 255 mapped to 0 to 1.
            Color color1 = ColorHelper.Red * (TransitionAlpha / 255f);
            Color color2 = new Color(255, 255, 255) * (TransitionAlpha / 255f);

            // Oscillate color1 into color2 depending on value of normalized
            Color textColor = Color.Lerp(color1, color2, normalize);

            #region Draw Message Text
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            float scale = 0.9f;

            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

            Vector2 messageSize1 = ScreenManager.Font.MeasureString(message1) * scale;

            Vector2 messageOrigin1 = new Vector2((viewportSize.X - messageSize1.X) / 2, 240);

            Vector2 messageSize2 = ScreenManager.Font.MeasureString(message2) * usageScale;
            Vector2 messageOrigin2 = (viewportSize - messageSize2) / 2;
            // The second line is centered across the width but placed one scaled line spacing plus
            // 10 px below the heading.
            messageOrigin2.Y = messageOrigin1.Y + ScreenManager.Font.LineSpacing * scale + 10;

            Color messageC = new Color(255, 255, 255) * (TransitionAlpha / 255f);
            #endregion

            #region Draw Rectangle
            // Band height eases from 0 toward 145 px as TransitionAlpha goes from 0 to 255.
            int rectHeight = (int)Cubic.EaseIn(TransitionAlpha, 0, 145f, 255);
            int halfRectHeight = (int)(rectHeight / 2f);
            int centerY = (int)messageOrigin1.Y + 60;
            // Full 1280 px width, centered 60 px below the top of the heading.
            Rectangle rect = new Rectangle(0, centerY - halfRectHeight, 1280, rectHeight);
            #endregion

            spriteBatch.Begin();

            // Make the background black
            spriteBatch.Draw(pixel, rect, Color.Black);

            // Draw the strings
            spriteBatch.DrawString(ScreenManager.Font, message1, messageOrigin1, textColor, 0f, Vector2.Zero, scale, SpriteEffects.None, 1f);
            spriteBatch.DrawString(ScreenManager.Font, message2, new Vector2(messageOrigin2.X, messageOrigin2.Y), messageC, 0f, Vector2.Zero, usageScale, SpriteEffects.None, 1f);

            spriteBatch.End();
        } // END Draw()
    }
}
