/*
 * The constructor requests a 1280x720 back buffer and publishes the game through GlobalShare.
 * Initialize then creates the screen manager, music player and save device, loads the saved
 * options, switches to fullscreen at the desktop mode when the options ask for it, and pushes the
 * first two screens. Each frame, mouse visibility and music fades update before the screens, and
 * the backbuffer clears to black before they draw.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using TestChamber.GameStateManagement;

namespace TestChamber
{
    /// <summary>
    /// Sets up graphics, storage, music and the screen manager, reads the saved options and
    /// starts with the company splash.
    /// </summary>
    public class TestChamberGame : Game
    {
        GraphicsDeviceManager graphics;

        public TestChamberGame()
        {
            GlobalShare.Game = this;
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = GlobalShare.NativeResolution.X;
            graphics.PreferredBackBufferHeight = GlobalShare.NativeResolution.Y;
            GlobalShare.GraphicsDeviceManager = graphics;
            GlobalShare.DisplayResolution = GlobalShare.NativeResolution;
            Content.RootDirectory = "Content";
        }

        protected override void Initialize()
        {
            GlobalShare.GraphicsDevice = GraphicsDevice;
            GlobalShare.ScreenManager = new ScreenManager(this);
            // Registering the manager as a component before base.Initialize lets the base call
            // initialize it along with the game.
            Components.Add(GlobalShare.ScreenManager);
            GlobalShare.Ghettoblaster = new Ghettoblaster(Content);
            GlobalShare.MyPCSaveDevice = new EasyStorage.PCSaveDevice("TestChamber");
            TextInputEXT.Attach(Window);

            // Options load before the fullscreen check because Fullscreen comes from that file.
            LoadOptions();
            // Same as the fullscreen toggle in OptionsMenuScreen.
            if (GlobalShare.Fullscreen)
            {
                GlobalShare.DesktopResolution = new Point(GraphicsDevice.DisplayMode.Width,
                    GraphicsDevice.DisplayMode.Height);
                GlobalShare.DisplayResolution = GlobalShare.DesktopResolution;
                graphics.IsFullScreen = true;
                graphics.PreferredBackBufferWidth = GlobalShare.DesktopResolution.X;
                graphics.PreferredBackBufferHeight = GlobalShare.DesktopResolution.Y;
                graphics.ApplyChanges();
            }

            base.Initialize();

            // Screens are added after base.Initialize, by which point the manager component has
            // been initialized.
            GlobalShare.ScreenManager.AddScreen(new BackgroundScreen(), null);
            GlobalShare.ScreenManager.AddScreen(new SplashScreen(Content), null);
        }

        /// <summary>
        /// Reads the options in the order ChooseModeMenuScreen and OptionsMenuScreen write them.
        /// </summary>
        void LoadOptions()
        {
            // Any failure is swallowed and loading stops at that line: with only two lines, Music
            // and Fullscreen are set, then ReadLine returns null, bool.Parse throws, and the
            // remaining options keep their defaults.
            try
            {
                if (GlobalShare.MyPCSaveDevice.FileExists(GlobalShare.containerName, GlobalShare.fileName_options))
                {
                    GlobalShare.MyPCSaveDevice.Load(GlobalShare.containerName, GlobalShare.fileName_options,
                        stream =>
                        {
                            using (StreamReader reader = new StreamReader(stream))
                            {
                                GlobalShare.Music = bool.Parse(reader.ReadLine());
                                GlobalShare.Fullscreen = bool.Parse(reader.ReadLine());
                                GlobalShare.ShownControlsOnStart = bool.Parse(reader.ReadLine());
                                // A file of the lines True, False, False, 0 turns music on, stays
                                // windowed, leaves ShownControlsOnStart false and picks a random
                                // background.
                                GlobalShare.BackgroundSelection = int.Parse(reader.ReadLine());
                            }
                        });
                }
            }
            catch { }
        }

        protected override void Update(GameTime gameTime)
        {
            IsMouseVisible = GlobalShare.ShowMouse;
            // Advancing fades here, outside the screens, keeps a fade running whichever screen is
            // active.
            GlobalShare.Ghettoblaster.Update(gameTime);
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            base.Draw(gameTime);
        }
    }
}
