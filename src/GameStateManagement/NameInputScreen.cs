/*
 * Collects a player name typed through TextInputEXT and uploads it, with the score and chamber, on
 * a BackgroundWorker. The constructor subscribes OnTextInput and starts text input, and
 * OnTextInput edits textBuffer until Accept or Cancel stops text input and unsubscribes. Accept
 * packs the current name into UploadData, starts the worker and sets exited. The worker's result
 * then sets uploadState, which Draw uses to pick between the name form and a status line, and
 * which HandleInput uses to allow closing after an error. GlobalShare.ShowMouse is turned on in
 * the constructor and off again by Accept or Cancel.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using TestChamber.Graphics;

namespace TestChamber.GameStateManagement
{
    /// <summary>
    /// Bundles the values handed to the worker as its single argument; GameMode is turned into a
    /// string only when sendScore is called.
    /// </summary>
    internal class UploadData
    {
        public string Name;
        public string Chamber;
        public int Score;
        public int GameMode;

        public UploadData(string name, string chamber, int score, int gameMode)
        {
            Name = name;
            Chamber = chamber;
            Score = score;
            GameMode = gameMode;
        }
    }

    internal class NameInputScreen : GameScreen
    {
        /// <summary>
        /// Waiting draws the name form, Uploading and Error draw a status line, and OK draws
        /// neither, leaving only the title and box.
        /// </summary>
        enum RequestState
        {
            Waiting,
            Uploading,
            Error,
            OK
        }

        #region Properties

        // graphics
        private Texture2D pixel;

        // text
        const string message1 = "submit your score!";
        const string message2 = "please enter your name";
        /// <summary>
        /// Holds at most 16 printable characters, enforced in OnTextInput.
        /// </summary>
        private StringBuilder textBuffer;

        const string error = "An error occured. Upload failed.";
        const string requesting = "uploading score...";

        // upload
        int score;
        string chamber;
        RequestState uploadState;
        /// <summary>
        /// Receives the string form of a non-null upload result in the completion handler.
        /// </summary>
        private string uploadKey;

        // worker
        BackgroundWorker worker;

        #endregion
        #region Events

        public event EventHandler<PlayerIndexEventArgs> Accepted;

        #endregion

        #region Locations
        
        const string usageCancel = "Cancel";
        const string usageAccept = "upload";
        bool overCancel = false;
        bool overAccept = false;
       
        float usageX = 525;
        float usageAcceptOffset = 150;

        float usageY = 370;

        #endregion

        /// <summary>
        /// Once true, HandleInput only reacts to select or cancel, and only while uploadState is
        /// Error.
        /// </summary>
        bool exited = false;
        float usageScale = 0.55f;

        public NameInputScreen(int score, string chamber)
        {
            IsPopup = true;

            this.score = score;
            this.chamber = chamber;

            textBuffer = new StringBuilder();
            // Subscribing here and unsubscribing in Accept or Cancel confines typed characters to
            // this screen's lifetime.
            TextInputEXT.TextInput += OnTextInput;
            TextInputEXT.StartTextInput();

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);

            uploadState = RequestState.Waiting;

            // the score upload runs on a background thread
            worker = new BackgroundWorker();
            // Cancellation is reported from bw_DoWork itself by setting e.Cancel when sendScore
            // throws.
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += new DoWorkEventHandler(bw_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);

            GlobalShare.ShowMouse = true;
        }

        #region Worker

        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            UploadData args = e.Argument as UploadData;
            try
            {
                // The return of sendScore becomes the worker's Result. A null return later counts
                // as an error even though OK is set here first.
                e.Result = OnlineLeaderboards.sendScore(args.GameMode.ToString(), args.Name, args.Chamber, args.Score);
                uploadState = RequestState.OK;
            }
            catch
            {
                // Setting Cancel makes the completion handler see Cancelled and take the error
                // path without reading Result.
                e.Cancel = true;
            }
        }

        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Cancelled is tested first, so Result is never read for a failed upload.
            if (e.Cancelled || e.Result == null)
            {
                uploadState = RequestState.Error;
            }
            else
            {
                // If turning the result into a string throws, the state becomes Error, yet
                // ExitScreen below still runs on this path.
                try
                {
                    // get result string
                    uploadKey = e.Result.ToString();
                    uploadState = RequestState.OK;
                }
                catch
                {
                    uploadState = RequestState.Error;
                }

                // The screen closes itself on this path, after a non-null result. After an error
                // the message stays until select or cancel closes it.
                ExitScreen();
            }
        }
        #endregion
        #region Init

        public override void LoadContent()
        {
            var content = ScreenManager.Game.Content;

            pixel = content.Load<Texture2D>("whitePixel");

        }

        #endregion

        public override void HandleInput(InputState input)
        {
            // Accept and Cancel set exited. After that, the form ignores input, so a second Accept
            // cannot call RunWorkerAsync while the worker is busy, which would throw.
            if (!exited)
            {
                // get mouse pos
                Vector2 mousePos = new Vector2(input.CurrentMouseState.X, input.CurrentMouseState.Y);

                // Hit boxes are the label sizes at usageScale 0.55, placed at fixed coordinates,
                // with the upload label 150 pixels right of Cancel.
                Vector2 cSize = ScreenManager.Font.MeasureString(usageCancel) * usageScale;
                Vector2 aSize = ScreenManager.Font.MeasureString(usageAccept) * usageScale;

                Rectangle cCenter =
                    new Rectangle((int)usageX, (int)usageY, (int)cSize.X, (int)cSize.Y);
                Rectangle aCenter =
                    new Rectangle((int)(usageX + usageAcceptOffset), (int)usageY, (int)aSize.X, (int)aSize.Y);

                // Strict bounds, so border pixels do not count as hover.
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

                // Rising-edge click, so holding the button triggers only once.
                if (input.LastMouseState.LeftButton == ButtonState.Released &&
                    input.CurrentMouseState.LeftButton == ButtonState.Pressed)
                {
                    if(overCancel)
                        Cancel();
                    if(overAccept)
                        Accept();
                }
                // Only keyboard state 0 is read for Enter. The !exited test keeps Enter from
                // calling Accept again after a click already did in this frame.
                if (!exited && input.LastKeyboardStates[0].IsKeyUp(Keys.Enter) && input.CurrentKeyboardStates[0].IsKeyDown(Keys.Enter))
                {
                    Accept();
                }
            }
            else if (uploadState == RequestState.Error)
            {
                PlayerIndex playerIndex;
                // After a failed upload, either select or cancel closes the screen. The player
                // index is not used.
                if (input.IsMenuSelect(ControllingPlayer, out playerIndex) || input.IsMenuCancel(ControllingPlayer, out playerIndex))
                    ExitScreen();
            }
        }

        private void Accept()
        {
            // Subscribers are notified before the upload starts, whatever its outcome.
            if (Accepted != null)
                Accepted(this, new PlayerIndexEventArgs(GlobalShare.ControllingPlayer));

            ScreenManager.sfxItemAccept.Play(0.45f, 0, 0);

            // create online highscore
            uploadState = RequestState.Uploading;

            // The name is read from textBuffer at this moment; typing after this point cannot
            // change it because input stops below.
            worker.RunWorkerAsync(new UploadData(textBuffer.ToString(), chamber, score, (int)GlobalShare.GameType));

            TextInputEXT.StopTextInput();
            TextInputEXT.TextInput -= OnTextInput;

            GlobalShare.ShowMouse = false;

            // Setting exited last still blocks further input for the rest of this frame's
            // HandleInput.
            exited = true;
        }

        /// <summary>
        /// Closes at once without raising Accepted or starting the worker.
        /// </summary>
        private void Cancel()
        {
            TextInputEXT.StopTextInput();
            TextInputEXT.TextInput -= OnTextInput;

            exited = true;
            GlobalShare.ShowMouse = false;
            ExitScreen();
        }

        private void OnTextInput(char c)
        {
            // Accepts printable ASCII only, 32 (space) through 126 (~), and ignores characters
            // typed while either Control key is held. A 17th character is dropped.
            if (c >= 32 && c <= 126)
            {
                if (!Keyboard.GetState().IsKeyDown(Keys.LeftControl) && !Keyboard.GetState().IsKeyDown(Keys.RightControl))
                {
                    if (textBuffer.Length < 16)
                    {
                        ScreenManager.sfxItemChange.Play(0.4f, 0, 0);
                        textBuffer.Append(c);
                    }
                }
            }

            // lets handle backspace here aswell
            if (c == 8)
            {
                // remove a character from the string
                if (textBuffer.Length > 0)
                {
                    ScreenManager.sfxItemChange.Play(0.4f, 0, 0);
                    textBuffer = textBuffer.Remove(textBuffer.Length - 1, 1);
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            // At TransitionAlpha 255 the backbuffer is darkened by 170 (255 * 2 / 3).
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            // text animates between red and white
            float wave = ((float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 6) + 1) / (float)Math.PI;

            Color redColor = ColorHelper.Red * (TransitionAlpha / 255f);
            Color whiteColor = new Color(255, 255, 255) * (TransitionAlpha / 255f);
            // Blends red toward white by wave, which peaks near 0.64, so the title stays partly
            // red.
            Color waveColor = Color.Lerp(redColor, whiteColor, wave);

            var viewport = ScreenManager.GraphicsDevice.Viewport;
            float font1Scale = 0.9f;
            var viewportSize = new Vector2(viewport.Width, viewport.Height);
            var textSize = ScreenManager.Font.MeasureString(message1) * font1Scale;
            // The title is centered in the actual viewport width at a fixed y of 220.
            var textPosition = new Vector2((viewportSize.X - textSize.X) / 2, 220); 
                
            // The typed text is centered horizontally, and its y is placed one scaled title line
            // plus 45 pixels below the title.
            var current = ScreenManager.Font.MeasureString(textBuffer) * usageScale;
            var formPos = (viewportSize - current) / 2;
            formPos.Y = textPosition.Y + ScreenManager.Font.LineSpacing * font1Scale + 45;


            Color enterTextColor = new Color(255, 255, 255) * (TransitionAlpha / 255f);

            // fade
            int boxHeight = (int)Cubic.EaseIn(TransitionAlpha, 0, 210, 255);
            int boxOff = boxHeight / 2;
            int rectY = (int)textPosition.Y + 90;


            spriteBatch.Begin();

            // draw black box
            Rectangle fullscreen = new Rectangle(0, rectY - boxOff, 1280, boxHeight);
            spriteBatch.Draw(pixel, fullscreen, Color.Black);

            // The secondary messages use scale 0.6.
            float font2Scale = font1Scale - 0.3f;
            var textSize2 = ScreenManager.Font.MeasureString(message2) * font2Scale;

            // Draw the text.
            spriteBatch.DrawString(ScreenManager.Font, message1, textPosition, waveColor, 0, Vector2.Zero, 
                font1Scale, SpriteEffects.None, 1);
            // The form, caret and buttons are drawn only before Accept, while the name can still
            // be edited.
            if (uploadState == RequestState.Waiting)
            {
                // text
                spriteBatch.DrawString(ScreenManager.Font, message2,
                    new Vector2(640 - textSize2.X / 2, textPosition.Y + 50), Color.White, 0, Vector2.Zero, font2Scale, SpriteEffects.None, 1);
                spriteBatch.DrawString(ScreenManager.Font, textBuffer, new Vector2(formPos.X, formPos.Y), enterTextColor, 0, Vector2.Zero, usageScale, SpriteEffects.None, 1);

                // blink the little vertical bar right of the current text
                Color blink = Color.Lerp(whiteColor, Color.Transparent, wave);

                // The caret is a 2-by-25 bar 3 pixels right of the text's end. Since wave stays
                // below about 0.64, it dims but never vanishes.
                spriteBatch.Draw(pixel, new Rectangle((int)(formPos.X + current.X) + 3, (int)formPos.Y + 5, 2, 25), blink);

                // lets draw the buttons
                Color cColor = enterTextColor;
                if (overCancel)
                    cColor = Color.Lerp(new Color(170, 78, 47), Color.White, wave);

                spriteBatch.DrawString(ScreenManager.Font, usageCancel, new Vector2(usageX, usageY), cColor, 
                    0, Vector2.Zero, usageScale, SpriteEffects.None, 1);

                Color aColor = enterTextColor;
                if (overAccept)
                    aColor = Color.Lerp(new Color(170, 78, 47), Color.White, wave);
                spriteBatch.DrawString(ScreenManager.Font, usageAccept, new Vector2(usageX + usageAcceptOffset, usageY), aColor,
                    0, Vector2.Zero, usageScale, SpriteEffects.None, 1);
                
            }
            else if (uploadState == RequestState.Uploading || uploadState == RequestState.Error)
            {
                // text
                string status = uploadState == RequestState.Error ? error : requesting;
                var size = ScreenManager.Font.MeasureString(status) * font2Scale;
                spriteBatch.DrawString(ScreenManager.Font, status,
                    new Vector2(640 - size.X / 2, textPosition.Y + 85), Color.White, 0, Vector2.Zero, font2Scale, SpriteEffects.None, 1);
            }

            spriteBatch.End();
        }
    }
}
