/*
 * Shows a popup announcing a new high score and waits for the controlling player's select input.
 * On select, Exit raises Accepted, plays the accept sound, starts the transition off and then
 * records the score through Highscores.SaveHighScore, all behind a flag so it runs once. Draw
 * fades the screens beneath toward black and paints a black band that changes with the transition.
 * On top of the band it draws a pulsing title and an A-button prompt labelled Accept.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TestChamber.Levels;
using TestChamber.Graphics;

namespace TestChamber.GameStateManagement
{
    class NewHighScoreScreen : GameScreen
    {
        float usageScale = .55f;
        Texture2D pixel;
        Texture2D aButton;

        public event EventHandler<PlayerIndexEventArgs> Accepted;
        private const string message1 = "New High Score Achieved!";

        /// <summary>
        /// Set on the first select, so a second press during the transition off neither raises
        /// Accepted again nor saves the score twice.
        /// </summary>
        private bool exited = false;
        private int score;

        public NewHighScoreScreen(int score)
        {
            IsPopup = true;
            this.score = score;
            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            aButton = content.Load<Texture2D>("ButtonImages/xboxControllerButtonA");
            pixel = content.Load<Texture2D>("whitePixel");
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex index;
            if (input.IsMenuSelect(ControllingPlayer, out index))
            {
                Exit();
            }
        }

        private void Exit()
        {
            if (!exited)
            {
                exited = true;

                // Raise the accepted event, then exit the message box.
                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(GlobalShare.ControllingPlayer));
                ScreenManager.sfxItemAccept.Play(0.45f, 0.0f, 0.0f);
                ExitScreen();
                // The score is saved after ExitScreen is requested; SaveHighScore inserts it into
                // the current game type's ten entries only if it strictly beats one of them.
                Highscores.SaveHighScore(score);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            double time = gameTime.TotalGameTime.TotalSeconds;
            // Sin(time*6)+1 swings between 0 and 2, so the lerp amount pulsate/π runs from 0 to
            // about 0.64 and the title never turns fully white.
            float pulsate = (float)Math.Sin(time * 6) + 1;

            // Both colors are scaled by TransitionAlpha/255 so the title fades in and out with the
            // screen.
            Color c1 = ColorHelper.Red * (TransitionAlpha / 255.0f);
            Color c2 = new Color(255, 255, 255) * (TransitionAlpha / 255.0f);
            Color textColor = Color.Lerp(c1, c2, pulsate / MathHelper.Pi);

            Viewport vp = ScreenManager.GraphicsDevice.Viewport;
            float viewW = vp.Width;
            float viewH = vp.Height;
            float txtScale = 0.9f;

            // Center the text in the viewport.
            Vector2 viewportSize = new Vector2(viewW, viewH);
            Vector2 textSize = ScreenManager.Font.MeasureString(message1) * txtScale;
            // Centered horizontally from the scaled measured width; the top is fixed at 240
            // whatever the viewport height.
            Vector2 textPosition1 = new Vector2((viewportSize.X - textSize.X) / 2, 240);

            Vector2 textPosition2 = new Vector2(640, 360);
            // The prompt row sits one scaled line plus 20 pixels under the title; only its Y is
            // used.
            textPosition2.Y = textPosition1.Y +
                (ScreenManager.Font.LineSpacing * txtScale) + 20;

            Color buttonColor = new Color(255, 255, 255) * (TransitionAlpha / 255.0f);

            // Band height is derived from TransitionAlpha through Cubic.EaseIn. The band is
            // centered 60 pixels below the title's top, raised 8 more, and spans a fixed 1280
            // width.
            int rectHeight = (int)Cubic.EaseIn(TransitionAlpha, 0, 145, 255);
            int halfRectHeight = (int)(rectHeight / 2.0f);

            int centerY = (int)textPosition1.Y + 60;
            Rectangle transitionRectangle =
                new Rectangle(0, centerY - halfRectHeight - 8, 1280, rectHeight);

            // Draw the text.
            spriteBatch.Begin();
            spriteBatch.Draw(pixel, transitionRectangle, Color.Black);
            spriteBatch.DrawString(ScreenManager.Font, message1,
                                   textPosition1, textColor, 0,
                                   Vector2.Zero, txtScale, 0, 1);

            // Prompt X positions are fixed, not measured: the A icon at 575 drawn at 0.4 scale,
            // and the label 34 pixels to its right.
            float buttonBeginX = 575f;

            spriteBatch.Draw(aButton, new Vector2(buttonBeginX,
             textPosition2.Y - 2), null, buttonColor, 0, Vector2.Zero, .4f, 0, 1);
            spriteBatch.DrawString(ScreenManager.Font,
                "Accept",
                new Vector2(buttonBeginX + 34, textPosition2.Y), buttonColor,
                0, Vector2.Zero, usageScale, 0, 1);

            spriteBatch.End();
        }
    }
}
