/*
 * Shows a popup message with Cancel and Accept choices over a darkened screen, and reports the
 * choice through the Accepted or Cancelled event. LoadContent must run before HandleInput and
 * Draw, because it measures the message and sets textPosition and usageY. Both the mouse hit boxes
 * and the drawn labels depend on those values. HandleInput records mouse hover in overCancel and
 * overAccept, and Draw reads them to animate the hovered label. A click or a menu select or cancel
 * goes to Accept or Cancel, which raise their event and then exit the screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Xml.Serialization;
using TestChamber.Graphics;

namespace TestChamber.GameStateManagement
{
    internal class MessageBoxScreen : GameScreen
    {
        #region Properties

        private Vector2 textPosition;
        private string message;
        private Texture2D aButton;
        private Texture2D bButton;
        private Texture2D pixel;

        #endregion

        #region Events

        public event EventHandler<PlayerIndexEventArgs> Accepted;
        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        #endregion

        const string usageCancel = "Cancel";
        const string usageAccept = "Accept";

        /// <summary>
        /// Left edge of the Cancel label. Accept sits usageAcceptOffset pixels to its right, and
        /// usageY is only known once LoadContent has measured the message.
        /// </summary>
        float usageX = 515;
        float usageY;
        float usageAcceptOffset = 150;

        float textScale = 0.85f;
        float usageScale = 0.6f;

        /// <summary>
        /// Hover flags are kept between frames so the change sound plays only when the pointer
        /// first enters a label, not on every frame it stays there.
        /// </summary>
        bool overCancel = false;
        bool overAccept = false;
        

        public MessageBoxScreen(string message)
        {
            this.message = message;

            // Marked as a popup so the screen beneath stays visible behind the darkened
            // backbuffer.
            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        public override void LoadContent()
        {
            var content = ScreenManager.Game.Content;

            pixel = content.Load<Texture2D>("whitePixel");
            aButton = content.Load<Texture2D>("ButtonImages/xboxControllerButtonA");
            bButton = content.Load<Texture2D>("ButtonImages/xboxControllerButtonB");

            // Measured at textScale so the size matches what Draw renders.
            var size = ScreenManager.Font.MeasureString(message) * textScale;

            // count newlines
            int lines = 1;
            // Each "\r\n" found adds one line: "a\r\nb" gives lines = 2.
            int nLPos = message.IndexOf("\r\n");
            while (nLPos > 0)
            {
                lines++;
                nLPos = message.IndexOf("\r\n", nLPos + 1);
            }
               
            // Centers the text on a 1280-pixel-wide screen: a scaled width of 340 gives X = 470.
            textPosition = new Vector2((1280 - size.X) / 2, 250);
            // Places the Cancel/Accept row below the text. With lines = 2 and size.Y = 60, usageY
            // = 250 + 60 + 40 = 350.
            usageY = textPosition.Y + lines * size.Y / 2 + 40;
        }


        public override void HandleInput(InputState input)
        {
            // get mouse pos
            Vector2 mousePos = new Vector2(input.CurrentMouseState.X, input.CurrentMouseState.Y);
            PlayerIndex tempPlayerIndex;

            // Mouse hover and clicks count only while the game window is active. Keyboard and
            // gamepad select or cancel below are checked either way.
            if(GlobalShare.Game.IsActive)
            {
                Vector2 cSize = ScreenManager.Font.MeasureString(usageCancel) * usageScale;
                Vector2 aSize = ScreenManager.Font.MeasureString(usageAccept) * usageScale;

                Rectangle cCenter =
                    new Rectangle((int)usageX, (int)usageY, (int)cSize.X, (int)cSize.Y);
                Rectangle aCenter =
                    new Rectangle((int)(usageX + usageAcceptOffset), (int)usageY, (int)aSize.X, (int)aSize.Y);

                // Strict comparisons, so a pointer exactly on the label's border is not over it.
                if (mousePos.X > cCenter.X && mousePos.X < cCenter.Right &&
                    mousePos.Y > cCenter.Y && mousePos.Y < cCenter.Bottom)
                {
                    if (!overCancel)
                        ScreenManager.sfxItemChange.Play(0.4f, 0, 0);
                    overCancel = true;
                }
                else
                    overCancel = false;

                if (mousePos.X > aCenter.X && mousePos.X < aCenter.Right &&
                mousePos.Y > aCenter.Y && mousePos.Y < aCenter.Bottom)
                {
                    if (!overAccept)
                        ScreenManager.sfxItemChange.Play(0.4f, 0, 0);
                    overAccept = true;
                }
                else
                    overAccept = false;


                // A click is a rising edge, pressed now and released last frame, so holding the
                // button fires only once.
                if (input.LastMouseState.LeftButton == ButtonState.Released &&
                    input.CurrentMouseState.LeftButton == ButtonState.Pressed)
                {
                    if (overCancel)
                        Cancel(GlobalShare.ControllingPlayer);

                    if (overAccept)
                        Accept(GlobalShare.ControllingPlayer);
                }
            }

            // The else-if gives select priority when select and cancel arrive in the same frame.
            if (input.IsMenuSelect(ControllingPlayer, out tempPlayerIndex))
            {
                Accept(tempPlayerIndex);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out tempPlayerIndex))
            {
                Cancel(tempPlayerIndex);
            }
        }


        private void Accept(PlayerIndex playerIndex)
        {
            // Subscribers run before the sound plays and the screen starts exiting.
            if (Accepted != null)
                Accepted(this, new PlayerIndexEventArgs(playerIndex));

            ScreenManager.sfxItemAccept.Play(0.45f, 0, 0);
            ExitScreen();
        }

        private void Cancel(PlayerIndex playerIndex)
        {
            if (Cancelled != null)
                Cancelled(this, new PlayerIndexEventArgs(playerIndex));

            ScreenManager.sfxItemCancel.Play(0.45f, 0, 0);
            ExitScreen();
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // animate font wave
            float wave = ((float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 6) + 1) / (float)Math.PI;

            // fade in textbox
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            // White scaled by TransitionAlpha, so the text fades in and out with the screen
            // transition.
            Color waveColor = new Color(255, 255, 255) * (TransitionAlpha / 255f);
            // The box height is eased from TransitionAlpha. Halving it in boxOff lets the box grow
            // evenly above and below rectY.
            int boxHeight = (int)Cubic.EaseIn(TransitionAlpha, 0, 160, 255);
            int boxOff = boxHeight / 2;
            int rectY = (int)textPosition.Y + 55;

            spriteBatch.Begin();

            // draw black box
            Rectangle fullscreen = new Rectangle(0, rectY - boxOff, 1280, boxHeight);
            spriteBatch.Draw(pixel, fullscreen, Color.Black);

            // Draw the message box text.
            spriteBatch.DrawString(ScreenManager.Font, message, textPosition, waveColor, 0, Vector2.Zero,
                textScale, SpriteEffects.None, 1f);

            float offset = usageX;

            // draw x to cancel
            Color cColor = waveColor;
            if (overCancel)
                cColor = Color.Lerp(new Color(170, 78, 47), waveColor, wave);
            spriteBatch.DrawString(ScreenManager.Font, usageCancel, new Vector2(offset, usageY), cColor, 
                0, Vector2.Zero, usageScale, SpriteEffects.None, 1);

            // draw a to accept
            Color aColor = waveColor;
            if (overAccept)
                aColor = Color.Lerp(new Color(170, 78, 47), waveColor, wave);
            spriteBatch.DrawString(ScreenManager.Font, usageAccept, new Vector2(offset + usageAcceptOffset, usageY), aColor,
                0, Vector2.Zero, usageScale, SpriteEffects.None, 1);

            spriteBatch.End();
        }
    }
}
