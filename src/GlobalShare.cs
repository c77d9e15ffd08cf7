/*
 * Static fields read and written directly, with no locking, by the rest of the game.
 * TestChamberGame fills the engine services and the save device at startup, and LoadOptions then
 * overwrites the option fields from disk. Player, Ghettoblaster and the screens read them in
 * place, so the defaults here apply until that load, and stay whenever it fails.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TestChamber.GameStateManagement;

namespace TestChamber
{
    /// <summary>
    /// Settings and services shared by every screen.
    /// </summary>
    static class GlobalShare
    {
        public static Game Game;
        public static GraphicsDevice GraphicsDevice;
        public static GraphicsDeviceManager GraphicsDeviceManager;
        public static ScreenManager ScreenManager;
        public static Ghettoblaster Ghettoblaster;

        public static EasyStorage.PCSaveDevice MyPCSaveDevice;
        public static EasyStorage.IAsyncSaveDevice SaveDevice;
        public static EasyStorage.SharedSaveDevice SaveDeviceComponentDONTSAVEWITHTHIS;
        public static bool StorageDeviceRemoved;
        public static string containerName = "TestChamber";
        public static string fileName_options = "options.txt";
        public static string fileName_highscores = "highscores.xml";

        public static Point NativeResolution = new Point(1280, 720);
        /// <summary>
        /// Both start at the native 1280x720; TestChamberGame.Initialize replaces them with the
        /// monitor's display mode only when Fullscreen was loaded as true.
        /// </summary>
        public static Point DisplayResolution = NativeResolution;
        public static Point DesktopResolution = NativeResolution;

        public static PlayerIndex ControllingPlayer = PlayerIndex.One;
        public static GameType GameType;
        public static int CurrentLevel;
        public static string GamerTag = "Player";

        public static bool Music = true;
        public static bool Fullscreen;
        public static bool ShownControlsOnStart;
        public static bool ShowMouse = true;

        /// <summary>
        /// 0 picks a random background for each chamber; 1 to 6 force one.
        /// </summary>
        public static int BackgroundSelection;
        /// <summary>
        /// Indexed by BackgroundSelection, so 0 gives "Random" and 4 gives "Sand".
        /// </summary>
        public static List<string> Backgrounds = new List<string>
        {
            "Random", "Classic", "Steel", "Stone", "Sand", "Night", "Moss"
        };
    }
}
