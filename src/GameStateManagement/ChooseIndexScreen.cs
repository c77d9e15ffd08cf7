/*
 * Shows an animated title screen in which a player sprite and spinning spike balls sweep across
 * between two rows of wall tiles, under the logo and a flashing "Press Start" prompt. After a
 * short lockout, the first new Start press on any of four gamepads, or a new Enter press, records
 * the controlling player. That press then adds a shared save device component to the game and
 * prompts for a storage device. The device-selected handler stores the device and raises the
 * static KillScreen flag, which the next Update turns into a switch to the main menu. The
 * constructor resets that flag and drops any save device component left from an earlier visit.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using TestChamber.Graphics;
using System.Security.Cryptography;
using Microsoft.Xna.Framework.Media;
using System.ComponentModel.Design;
#endregion

namespace TestChamber.GameStateManagement
{
    /// <summary>
    /// Press Start screen: waits for a controlling player, prompts for a storage device, then opens the main menu
    /// </summary>
    class ChooseIndexScreen : GameScreen
    {

        ContentManager Content;

        KeyboardState previousKeyboardState;
        GamePadState[] previousGamePadStates;

        /// <summary>
        /// Static, so the event handler and Update share it; the constructor clears it for each new
        /// instance.
        /// </summary>
        static bool KillScreen;

        SpriteBatch sb;

        string directions = "Press Start";
        /// <summary>
        /// Seconds during which Start and Enter are ignored after the screen opens. At 1/60 s per
        /// update that is about 12 updates.
        /// </summary>
        float lockoutTime = .2f;
        /// <summary>
        /// Set once a device prompt has been started, so later presses cannot create a second save
        /// device component.
        /// </summary>
        bool triggered = false;

        Texture2D walls;
        Texture2D player;
        Texture2D playerBright;
        Texture2D spikeBall;
        Texture2D playerShadow;
        Texture2D spikeBallShadow;

        /// <summary>
        /// Opacity of the bright player overlay. It ping-pongs between 0 and 1 at highlightRate per
        /// update: 40 updates up, 40 down.
        /// </summary>
        float highlightAlpha;
        readonly float highlightRate = .025f;
        bool decrease;

        float spikeRot;

        /// <summary>
        /// All three spike balls start at x 1370, 70 px to the right of the player at 1300.
        /// Rotation π draws the player flipped for the leftward pass.
        /// </summary>
        Vector2 playerPos = new Vector2(1300f, 320f);
        Vector2 bladePos = new Vector2(1300f + 70f, 320f);
        Vector2 blade2Pos = new Vector2(1300f + 70f, 320f);
        Vector2 blade3Pos = new Vector2(1300f + 70f, 320f);
        float playerRot = (float)Math.PI;

        float moveSpeed = 3.5f;
        bool moveLeft = true;

        public ChooseIndexScreen(ContentManager content)
        {
            Content = content;
            // Fills the previous-state arrays before the first Update, so a button already held on
            // entry is not read as a new press.
            previousGamePadStates = new GamePadState[4];
            GlobalShare.Ghettoblaster.Play();
            for (int i = 0; i < 4; i++)
                previousGamePadStates[i] = GamePad.GetState((PlayerIndex)i);
            previousKeyboardState = Keyboard.GetState((PlayerIndex)0);

            KillScreen = false;

            GlobalShare.StorageDeviceRemoved = false;
            if (GlobalShare.SaveDeviceComponentDONTSAVEWITHTHIS != null)
            {
                GlobalShare.Game.Components.Remove(GlobalShare.SaveDeviceComponentDONTSAVEWITHTHIS);
                GlobalShare.SaveDeviceComponentDONTSAVEWITHTHIS.DeviceSelectorCanceled -= (s, e) => e.Response = EasyStorage.SaveDeviceEventResponse.Force;
                GlobalShare.SaveDeviceComponentDONTSAVEWITHTHIS.DeviceDisconnected -= (s, e) => e.Response = EasyStorage.SaveDeviceEventResponse.Force;
                GlobalShare.SaveDeviceComponentDONTSAVEWITHTHIS.DeviceSelected -= SaveDeviceComponentDONTSAVEWITHTHIS_DeviceSelected;
                GlobalShare.SaveDeviceComponentDONTSAVEWITHTHIS = null;
            }
            sb = new SpriteBatch(GlobalShare.GraphicsDevice);
        }

        public override void LoadContent()
        {
            base.LoadContent();

            walls = ScreenManager.Content.Load<Texture2D>("TileSheets/japaneseWalls");
            player = ScreenManager.Content.Load<Texture2D>("player");
            playerBright = ScreenManager.Content.Load<Texture2D>("player1");
            playerShadow = ScreenManager.Content.Load<Texture2D>("player_shadow");
            spikeBall = ScreenManager.Content.Load<Texture2D>("spikeBall");
            spikeBallShadow = ScreenManager.Content.Load<Texture2D>("spikeBall_shadow");

        }

        public override void UnloadContent()
        {
            sb.Dispose();
        }

        /// <summary>
        /// While KillScreen is set, Kill runs instead of the normal update, and base.Update is
        /// skipped for that frame.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (KillScreen)
            {
                Kill();
            }
            else
            {
                if (lockoutTime > 0)
                {
                    lockoutTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                    // Clamped to exactly 0 because the input gate below tests lockoutTime == 0.
                    lockoutTime = lockoutTime < 0 ? 0 : lockoutTime;
                }

                // Only the first ball moves with the player on the leftward pass. At 3.5 per
                // update it goes from 1370 to below -10 in 395 updates.
                if (moveLeft)
                {
                    bladePos.X -= moveSpeed;
                    playerPos.X -= moveSpeed;
                    if (bladePos.X < -(60 - 50))
                    {
                        // Puts the group off the left edge in a line, with the player at -20 and
                        // balls at -90, -150 and -210, facing the other way.
                        playerRot = (float)Math.PI * 2;
                        playerPos.X = -(60 + 10 - 50);
                        bladePos.X = -(120 + 20 - 50);
                        blade2Pos.X = -(120 + 20 + 60 - 50);
                        blade3Pos.X = -(120 + 20 + 120 - 50);
                        moveLeft = false;
                    }
                }
                else
                {
                    bladePos.X += moveSpeed;
                    playerPos.X += moveSpeed;
                    blade2Pos.X += moveSpeed;
                    blade3Pos.X += moveSpeed;

                    // The rightward pass ends when the trailing ball at -210 passes 1310, after
                    // 435 updates. The second and third balls are not reset and stay where they
                    // stopped.
                    if (blade3Pos.X > 1300 + 10)
                    {
                        playerRot = (float)Math.PI;
                        playerPos.X = 1300;
                        bladePos.X = 1300 + 70;
                        moveLeft = true;
                    }
                }

                if (decrease)
                {
                    highlightAlpha -= highlightRate;
                    if (highlightAlpha <= 0)
                    {
                        decrease = false;
                        highlightAlpha = 0;
                    }
                }
                else
                {
                    highlightAlpha += highlightRate;
                    if (highlightAlpha >= 1)
                    {
                        decrease = true;
                        highlightAlpha = 1;
                    }
                }

                spikeRot += 0.3f;

                KeyboardState keyboardState = Keyboard.GetState((PlayerIndex)0);

                // During the lockout the previous gamepad states are not refreshed, so they still
                // hold the constructor's snapshot.
                if (!triggered && lockoutTime == 0)
                {
                    bool triggerStarted = false;
                    // Checks pads One to Four in order and takes the first whose Start went from
                    // released to pressed. The break leaves that pad's stored state and any later
                    // pads' states unrefreshed.
                    for (PlayerIndex i = 0; i <= PlayerIndex.Three; i++)
                    {
                        GamePadState gamePadState = GamePad.GetState(i);

                        if (gamePadState.Buttons.Start == ButtonState.Pressed && previousGamePadStates[(int)i].Buttons.Start == ButtonState.Released)
                        {
                            GlobalShare.ControllingPlayer = i;
                            triggerStarted = true;
                            break;
                        }

                        previousGamePadStates[(int)i] = gamePadState;
                    }

                    // Checked after the gamepads, so an Enter press in the same update overrides a
                    // gamepad choice with PlayerIndex.One.
                    if (keyboardState.IsKeyDown(Keys.Enter) && previousKeyboardState.IsKeyUp(Keys.Enter))
                    {
                        GlobalShare.ControllingPlayer = PlayerIndex.One;
                        triggerStarted = true;
                    }

                    if (triggerStarted)
                    {
                        triggered = true;

                        #region DO NOT SAVE
                        // The component has to be in Game.Components so the game updates it.
                        // Cancelling the selector or disconnecting the device answers Force, which
                        // asks again instead of continuing without a device.
                        GlobalShare.SaveDeviceComponentDONTSAVEWITHTHIS = new EasyStorage.SharedSaveDevice();
                        ScreenManager.Game.Components.Add(GlobalShare.SaveDeviceComponentDONTSAVEWITHTHIS);
                        GlobalShare.SaveDeviceComponentDONTSAVEWITHTHIS.DeviceSelectorCanceled += (s, e) => e.Response = EasyStorage.SaveDeviceEventResponse.Force;
                        GlobalShare.SaveDeviceComponentDONTSAVEWITHTHIS.DeviceDisconnected += (s, e) => e.Response = EasyStorage.SaveDeviceEventResponse.Force;
                        GlobalShare.SaveDeviceComponentDONTSAVEWITHTHIS.DeviceSelected += SaveDeviceComponentDONTSAVEWITHTHIS_DeviceSelected;
                        GlobalShare.SaveDeviceComponentDONTSAVEWITHTHIS.PromptForDevice();
                        #endregion
                    }
                }

                // Kept on every non-killing update, including during the lockout, so Enter edges
                // are measured against the last frame.
                previousKeyboardState = keyboardState;

                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            }
        }

        void Kill()
        {
            // Plays the accept sound at 0.45 volume. It then adds the main menu for the recorded
            // controlling player before removing this screen.
            ScreenManager.sfxItemAccept.Play(0.45f, 0, 0);

            ScreenManager.AddScreen(new MainMenuScreen(), GlobalShare.ControllingPlayer);
            ScreenManager.PastPressStart = true;
            ScreenManager.RemoveScreen(this);
        }

        /// <summary>
        /// Runs from the save device component rather than from Update. It only sets the flag, and
        /// the screen change happens on the next Update.
        /// </summary>
        void SaveDeviceComponentDONTSAVEWITHTHIS_DeviceSelected(object sender, EventArgs e)
        {
            GlobalShare.SaveDevice = (EasyStorage.IAsyncSaveDevice)sender;
            KillScreen = true;
        }
        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);
        }
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);



            Vector2 textSize = ScreenManager.Font.MeasureString(directions);
            // Sin plus 1 spans 0 to 2, and dividing by π gives a lerp amount from 0 to about 0.64,
            // so the text stays short of full Blue. It pulses about once per 1.05 s.
            float flashCol = ((float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 6) + 1f) / (float)Math.PI;
            Color col = Color.Lerp(ColorHelper.DarkBlue, ColorHelper.Blue, flashCol);

            sb.Begin();

            sb.Draw(playerShadow, playerPos, null, Color.White, playerRot, new Vector2(playerShadow.Width / 2, playerShadow.Height / 2), 1f, SpriteEffects.None, 1f);
            sb.Draw(player, playerPos, null, Color.White, playerRot, new Vector2(player.Width / 2, player.Height / 2), 1f, SpriteEffects.None, 1f);
            // Tinted by highlightAlpha and drawn over the plain sprite to make it glow. It takes
            // its origin from the player texture, so both line up when the two textures are the
            // same size.
            sb.Draw(playerBright, playerPos, null, Color.White * highlightAlpha, playerRot, new Vector2(player.Width / 2, player.Height / 2), 1f, SpriteEffects.None, 1f);

            sb.Draw(spikeBallShadow, bladePos, null, Color.White, spikeRot, new Vector2(spikeBallShadow.Width / 2, spikeBallShadow.Height / 2), 1f, SpriteEffects.None, 1f);
            sb.Draw(spikeBall, bladePos, null, Color.White, spikeRot, new Vector2(spikeBall.Width / 2, spikeBall.Height / 2), 1f, SpriteEffects.None, 1f);

            sb.Draw(spikeBallShadow, blade2Pos, null, Color.White, spikeRot, new Vector2(spikeBallShadow.Width / 2, spikeBallShadow.Height / 2), 1f, SpriteEffects.None, 1f);
            sb.Draw(spikeBall, blade2Pos, null, Color.White, spikeRot, new Vector2(spikeBall.Width / 2, spikeBall.Height / 2), 1f, SpriteEffects.None, 1f);

            sb.Draw(spikeBallShadow, blade3Pos, null, Color.White, spikeRot, new Vector2(spikeBallShadow.Width / 2, spikeBallShadow.Height / 2), 1f, SpriteEffects.None, 1f);
            sb.Draw(spikeBall, blade3Pos, null, Color.White, spikeRot, new Vector2(spikeBall.Width / 2, spikeBall.Height / 2), 1f, SpriteEffects.None, 1f);

            // The logo is centred at x 640 with a scale of 1.1.
            sb.Draw(ScreenManager.logo, new Vector2(640, 125), null, Color.White, 0, new Vector2(ScreenManager.logo.Width / 2, ScreenManager.logo.Height / 2), 1.1f, SpriteEffects.None, 1f);
            

            float yOffset = 420;

            // Twenty 64-px tiles cover x 0 to 1280, all cut from the tile at x 128 of the sheet.
            for (int i = 0; i < 20; i++)
            {
                //different bottom wall because rendering issue
                sb.Draw(walls, new Vector2(i * 64, yOffset), new Rectangle(128, 0, 64, 64), Color.White);
            }
            for (int i = 0; i < 20; i++)
            {
                // The lower row sits at y 420 + 128 + 15 = 563. It is flipped vertically so it
                // mirrors the upper row.
                sb.Draw(walls, new Vector2(i * 64, yOffset + 64*2 + 15), new Rectangle(128, 0, 64, 64), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.FlipVertically, 0f);
            }

            // Centred horizontally on x 640 using the measured text width, 78 px below the top
            // wall row.
            sb.DrawString(ScreenManager.Font, directions, new Vector2(640 - textSize.X / 2, yOffset + 78), col);

            sb.End();
        }

    }
}
