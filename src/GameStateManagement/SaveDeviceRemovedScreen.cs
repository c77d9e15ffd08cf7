/*
 * Popup telling the player that the storage device was removed and saving is off; the pause input
 * dismisses it. Dismissing raises Accepted, plays the accept sound and starts the transition off.
 * Draw fades the screens below toward black and draws a black band that changes with the
 * transition. Over the band it shows a pulsing title above a smaller instruction line.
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
    class SaveDeviceRemovedScreen : GameScreen
    {
        float usageScale = .55f;
        Texture2D pixel;

        public event EventHandler<PlayerIndexEventArgs> Accepted;
        private const string message1 = "STORAGE DEVICE REMOVED!";
        private const string message2 = "Saving has been Disabled. Press Start to Continue Without Saving.";

        public SaveDeviceRemovedScreen()
        {
            IsPopup = true;
            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            pixel = content.Load<Texture2D>("whitePixel");
        }

        public override void HandleInput(InputState input)
        {
            // Only the pause input of GlobalShare.ControllingPlayer dismisses the screen, matching
            // the Press Start wording in message2.
            if (input.IsPauseGame(GlobalShare.ControllingPlayer))
            {
                // Raise the accepted event, then exit the message box.
                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(GlobalShare.ControllingPlayer));
                ScreenManager.sfxItemAccept.Play(.45f, 0.0f, 0.0f);
                ExitScreen();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            double time = gameTime.TotalGameTime.TotalSeconds;
            // Sin(time*6)+1 lies in 0..2, so the lerp amount pulsate/π stays within 0..about 0.64
            // and the title moves between ColorHelper.Red and partway to white.
            float pulsate = (float)Math.Sin(time * 6) + 1;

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
            Vector2 textPosition1 = new Vector2((viewportSize.X - textSize.X) / 2, 240);

            // The instruction line is measured at usageScale to center it horizontally. Its Y is
            // then replaced so it sits one scaled title line plus 10 pixels under the title.
            Vector2 textSize2 = ScreenManager.Font.MeasureString(message2) * usageScale;
            Vector2 textPosition2 = (viewportSize - textSize2) / 2;
            textPosition2.Y = textPosition1.Y +
                (ScreenManager.Font.LineSpacing * txtScale) + 10;

            Color buttonColor = new Color(255, 255, 255) * (TransitionAlpha / 255.0f);

            // Band height is derived from TransitionAlpha by Cubic.EaseIn, so it changes with the
            // transition; the band is centered 60 pixels below the title's top across a fixed 1280
            // width.
            int rectHeight = (int)Cubic.EaseIn(TransitionAlpha, 0, 145, 255);
            int halfRectHeight = (int)(rectHeight / 2.0f);
            int centerY = (int)textPosition1.Y + 60;
            Rectangle transitionRectangle =
                new Rectangle(0, centerY - halfRectHeight, 1280, rectHeight);

            // Draw the text.
            spriteBatch.Begin();
            // The band is drawn first so both text lines sit on top of it.
            spriteBatch.Draw(pixel, transitionRectangle, Color.Black);
            spriteBatch.DrawString(ScreenManager.Font, message1,
                                   textPosition1, textColor, 0,
                                   Vector2.Zero, txtScale, 0, 1);

            spriteBatch.DrawString(ScreenManager.Font,
                message2,
                new Vector2(textPosition2.X, textPosition2.Y),
                buttonColor, 0, Vector2.Zero, usageScale, 0, 1);

            spriteBatch.End();
        }
    }
}
