/*
 * Keeps the screens in a list that is drawn bottom to top and updated top to bottom. Each Update
 * refreshes input, adds the disconnect and storage popups when they are due, and walks a copy of
 * the list from the top. Only the first screen found in TransitionOn or Active gets HandleInput,
 * and a non-popup screen marks every lower screen as covered. Draw skips hidden screens, and when
 * the display size differs from the native one it renders into an offscreen target that is then
 * stretched onto the backbuffer.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TestChamber.GameStateManagement
{
    /// <summary>
    /// Manages the stack of screens: updates them all, routes input to the topmost active one,
    /// and draws them into the native 1280x720 frame, scaled to the display.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        List<GameScreen> screens = new List<GameScreen>();
        /// <summary>
        /// A working copy for Update, so a screen's own Update or HandleInput can add or remove
        /// screens without breaking the loop.
        /// </summary>
        List<GameScreen> screensToUpdate = new List<GameScreen>();

        public InputState Input = new InputState();

        public ContentManager Content;
        public SpriteBatch SpriteBatch;
        public SpriteFont Font;
        public Texture2D logo;
        public Texture2D building;
        public SoundEffect sfxItemAccept;
        public SoundEffect sfxItemChange;
        public SoundEffect sfxItemCancel;

        /// <summary>
        /// Set once the Press Start screen is passed; from then on a lost pad brings up the
        /// controller disconnected popup.
        /// </summary>
        public bool PastPressStart;

        Texture2D blankTexture;
        RenderTarget2D renderTarget;
        /// <summary>
        /// Set after base.Initialize, which calls LoadContent; screens added before that load their
        /// content in that pass rather than in AddScreen.
        /// </summary>
        bool isInitialized;

        public ScreenManager(Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            isInitialized = true;
        }

        protected override void LoadContent()
        {
            Content = Game.Content;
            SpriteBatch = new SpriteBatch(GraphicsDevice);
            Font = Content.Load<SpriteFont>("Fonts/font");
            logo = Content.Load<Texture2D>("logo");
            building = Content.Load<Texture2D>("building");
            sfxItemAccept = Content.Load<SoundEffect>("Sound Effects/item_accept");
            sfxItemChange = Content.Load<SoundEffect>("Sound Effects/item_change");
            sfxItemCancel = Content.Load<SoundEffect>("Sound Effects/item_cancel");

            blankTexture = new Texture2D(GraphicsDevice, 1, 1);
            blankTexture.SetData(new[] { Color.White });

            foreach (GameScreen screen in screens)
                screen.LoadContent();
        }

        protected override void UnloadContent()
        {
            foreach (GameScreen screen in screens)
                screen.UnloadContent();
        }

        public override void Update(GameTime gameTime)
        {
            Point native = GlobalShare.NativeResolution;
            Point display = GlobalShare.DisplayResolution;
            // Native size divided by display size; a 1920x1080 display gives 1280/1920, about
            // 0.667, on each axis.
            InputState.MouseScale = new Vector2((float)native.X / display.X, (float)native.Y / display.Y);
            Input.Update();

            CheckPopups();

            screensToUpdate.Clear();
            screensToUpdate.AddRange(screens);

            // When the game window is inactive, every screen starts as if another had focus, so
            // none of them gets input.
            bool otherScreenHasFocus = !Game.IsActive;
            bool coveredByOtherScreen = false;

            // Topmost first: only the first active screen gets input, and a non-popup covers
            // everything beneath it.
            while (screensToUpdate.Count > 0)
            {
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];
                // Taking from the end pops the topmost screen first.
                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                if (screen.ScreenState == ScreenState.TransitionOn ||
                    screen.ScreenState == ScreenState.Active)
                {
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleInput(Input);
                        otherScreenHasFocus = true;
                    }

                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }
        }

        /// <summary>
        /// Adds the controller disconnected and storage removed popups when they are due.
        /// </summary>
        void CheckPopups()
        {
            int player = (int)GlobalShare.ControllingPlayer;

            // Fires only for a pad that was connected at some point and is now gone, and not while
            // such a popup is already open.
            if (PastPressStart && Input.GamePadWasConnected[player] &&
                !Input.CurrentGamePadStates[player].IsConnected &&
                !screens.Exists(s => s is ControllerDisconnectedScreen))
                AddScreen(new ControllerDisconnectedScreen(), GlobalShare.ControllingPlayer);

            // StorageDeviceRemoved stays set, so this popup is added once and not on every frame
            // that the device is not ready.
            if (GlobalShare.SaveDevice != null && !GlobalShare.SaveDevice.IsReady &&
                !GlobalShare.StorageDeviceRemoved)
            {
                GlobalShare.StorageDeviceRemoved = true;
                AddScreen(new SaveDeviceRemovedScreen(), GlobalShare.ControllingPlayer);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            Point native = GlobalShare.NativeResolution;
            Point display = GlobalShare.DisplayResolution;
            // Compares both width and height; when they are equal, the screens draw straight to
            // the backbuffer.
            bool scaled = native != display;

            if (scaled)
            {
                // Created on the first scaled frame at the native size and reused after that.
                if (renderTarget == null)
                    renderTarget = new RenderTarget2D(GraphicsDevice, native.X, native.Y);
                GraphicsDevice.SetRenderTarget(renderTarget);
                GraphicsDevice.Clear(Color.Black);
            }

            foreach (GameScreen screen in screens)
            {
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                screen.Draw(gameTime);
            }

            if (scaled)
            {
                // Returns to the backbuffer, then stretches the whole native frame over the
                // display with linear filtering.
                GraphicsDevice.SetRenderTarget(null);
                SpriteBatch.Begin(samplerState: SamplerState.LinearClamp);
                SpriteBatch.Draw(renderTarget, new Rectangle(0, 0, display.X, display.Y), Color.White);
                SpriteBatch.End();
            }
        }

        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;
            // Clears IsExiting so that a screen that was exiting can be added again without being
            // removed at once.
            screen.IsExiting = false;

            if (isInitialized)
                screen.LoadContent();

            screens.Add(screen);
        }

        /// <summary>
        /// Removes a screen at once; ExitScreen is the usual way, as it transitions off first.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            if (isInitialized)
                screen.UnloadContent();

            screens.Remove(screen);
            // Also dropped from the update copy, so a screen removed partway through Update is not
            // updated later in that frame.
            screensToUpdate.Remove(screen);
        }

        /// <summary>
        /// A copy of the screen list, so it can be changed while looping over it.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }

        /// <summary>
        /// Draws a black sprite over the frame; alpha 0..255.
        /// </summary>
        public void FadeBackBufferToBlack(int alpha)
        {
            // Covers the current viewport, which while scaling is the native-size render target.
            Viewport viewport = GraphicsDevice.Viewport;

            SpriteBatch.Begin();
            SpriteBatch.Draw(blankTexture, new Rectangle(0, 0, viewport.Width, viewport.Height),
                             Color.Black * (alpha / 255f));
            SpriteBatch.End();
        }
    }
}
