/*
 * Drives the menu screens through the TestGame helpers: Reset rebuilds the screen stack, Seconds
 * and Frames advance game time, Press, Hold and Release feed keys, and TopScreen or Top<T> shows
 * which screen is on top. Tests then check that screen along with GlobalShare state and the files
 * under SaveRoot. Tests that write options or need the save device call SelectStorage first.
 * Private fields and methods are reached by reflection. GlobalShare is static and shared by every
 * test, so the options test puts music and background back before it returns.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using TestChamber.GameStateManagement;
using TestChamber.Levels;
using Xunit;
using static TestChamber.Tests.TestGame;

namespace TestChamber.Tests
{
    /// <summary>
    /// One test for each thing the menus do: start, main menu, new game, options, leaderboard,
    /// credits and the storage popup.
    /// </summary>
    public class MenuTests
    {
        /// <summary>
        /// Starts from a background and a fresh main menu, lets 0.6 s of game time pass, then
        /// returns the top screen typed as the main menu.
        /// </summary>
        static MainMenuScreen MainMenu()
        {
            Reset(new BackgroundScreen(), new MainMenuScreen());
            Seconds(0.6);
            return Top<MainMenuScreen>();
        }

        [GameFact]
        public void SplashLeadsToPressStartAndEnterToTheMainMenu()
        {
            // After 5.1 s the splash has handed over to the press-start screen. Enter there must
            // open the main menu, leave the save device ready and set PastPressStart.
            Reset(new BackgroundScreen(), new SplashScreen(Instance.Content));
            Seconds(5.1);
            Assert.IsType<ChooseIndexScreen>(TopScreen);
            Seconds(0.3);
            Press(Keys.Enter);
            Instance.Frames(2);
            Assert.IsType<MainMenuScreen>(TopScreen);
            Assert.True(GlobalShare.SaveDevice.IsReady);
            Assert.True(Screens.PastPressStart);
        }

        [GameFact]
        public void MainMenuOpensItsEntriesAndQuitAsksFirst()
        {
            // Entry order, as these tests use it: new game, high scores, options, credits, then
            // quit last.
            MainMenu();
            Press(Keys.Down);
            Press(Keys.Enter);
            Assert.IsType<HighScoreScreen>(TopScreen);
            Press(Keys.Escape);
            Seconds(0.1);
            Assert.IsType<MainMenuScreen>(TopScreen);

            // From the second entry, two presses of Up wrap past the top to the last entry. That
            // entry opens a confirmation box, and the exit request only appears once Enter accepts
            // the box.
            Press(Keys.Up);
            Press(Keys.Up);
            Press(Keys.Enter);
            Assert.IsType<MessageBoxScreen>(TopScreen);
            Assert.False(TakeExitRequest());
            Press(Keys.Enter);
            Assert.True(TakeExitRequest());
        }

        [GameFact]
        public void NewGameShowsTheControlsTheFirstTimeOnly()
        {
            SelectStorage();
            GlobalShare.ShownControlsOnStart = false;
            MainMenu();
            Press(Keys.Enter);
            Seconds(0.6);
            Assert.IsType<ChooseModeMenuScreen>(TopScreen);
            Press(Keys.Down);
            Press(Keys.Enter);
            Assert.Equal(GameType.Standard, GlobalShare.GameType);
            Assert.IsType<HowToPlayMenuScreen>(TopScreen);
            // The third line of the saved options file must already read True when the how-to-play
            // screen opens, so the shown-controls flag is written at that point.
            Assert.Equal("True", File.ReadAllLines(Path.Combine(SaveRoot, GlobalShare.containerName, GlobalShare.fileName_options))[2]);
            Seconds(0.5);
            Press(Keys.Enter);
            Seconds(1);
            Assert.IsType<GameplayScreen>(TopScreen);

            // Second run: the first mode entry is Casual. With the flag now set, Enter goes
            // straight to the loading screen and then to a level that waits to start.
            MainMenu();
            Press(Keys.Enter);
            Seconds(0.6);
            Press(Keys.Enter);
            Assert.IsType<LoadingScreen>(TopScreen);
            Seconds(1);
            Assert.Equal(LevelState.Waiting, Top<GameplayScreen>().Level.State);
            Assert.Equal(GameType.Casual, GlobalShare.GameType);
        }

        [GameFact]
        public void OptionsAreSavedOnBackAndReadAtStart()
        {
            SelectStorage();
            bool music = GlobalShare.Music;
            MainMenu();
            Press(Keys.Down);
            Press(Keys.Down);
            Press(Keys.Enter);
            Seconds(0.5);
            var options = Top<OptionsMenuScreen>();
            Press(Keys.Enter);
            Assert.IsType<HowToPlayMenuScreen>(TopScreen);
            Seconds(0.5);
            Press(Keys.Escape);
            Seconds(0.1);
            Assert.Same(options, TopScreen);
            Assert.False(options.HideText);
            // The second entry toggles music. The third entry is pressed twice to move the
            // background selection, which the test expects to end at 2.
            Press(Keys.Down);
            Press(Keys.Enter);
            Press(Keys.Down);
            Press(Keys.Enter);
            Press(Keys.Enter);
            Assert.Equal(!music, GlobalShare.Music);
            int background = GlobalShare.BackgroundSelection;
            Press(Keys.Escape);
            Seconds(0.1);
            Assert.IsType<MainMenuScreen>(TopScreen);

            // Overwrites the in-memory values and then calls the game's private LoadOptions.
            // Getting the changed values back shows that leaving the menu wrote them to disk.
            GlobalShare.Music = music;
            GlobalShare.BackgroundSelection = 0;
            typeof(TestChamberGame).GetMethod("LoadOptions", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Instance, null);
            Assert.Equal(!music, GlobalShare.Music);
            Assert.Equal(background, GlobalShare.BackgroundSelection);
            Assert.Equal(2, background);
            // GlobalShare is shared by all tests, so music and background go back to known values.
            GlobalShare.Music = music;
            GlobalShare.BackgroundSelection = 0;
        }

        [GameFact]
        public void LeaderboardListsAnUploadedScore()
        {
            Reset();
            OnlineLeaderboards.sendScore(((int)GameType.Hardcore).ToString(), "Lena", "Chamber 07", 4321);
            Reset(new BackgroundScreen(), new MainMenuScreen(), new HighScoreScreen());
            var screen = Top<HighScoreScreen>();
            var results = (object[])typeof(HighScoreScreen).GetField("results", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);
            // Polls the private results array in 0.05 s steps until no entry is null, giving up
            // after 100 steps (5 s of game time).
            for (int i = 0; i < 100 && results.Contains(null); i++)
                Seconds(0.05);
            // Slot 2 of the results array is expected to hold the Hardcore table the score was
            // sent to.
            var hardcore = Assert.IsType<HighScoreData>(results[2]);
            Assert.Contains("Lena", hardcore.PlayerName);
            Assert.Equal(4321, hardcore.Score[System.Array.IndexOf(hardcore.PlayerName, "Lena")]);
        }

        [GameFact]
        public void CreditsScrollAndCloseOnEscape()
        {
            MainMenu();
            for (int i = 0; i < 3; i++)
                Press(Keys.Down);
            Press(Keys.Enter);
            var credits = Assert.IsType<CreditsScreen>(TopScreen);
            FieldInfo yMod = typeof(CreditsScreen).GetField("yMod", BindingFlags.NonPublic | BindingFlags.Instance);
            float start = (float)yMod.GetValue(credits);
            Seconds(2);
            // The private yMod offset must fall by more than 50 in 2 s, so the credits text moves
            // up as time passes.
            Assert.True((float)yMod.GetValue(credits) < start - 50);
            // Holding Escape for a frame leaves the credits open. The screen only closes once the
            // key is released.
            Hold(Keys.Escape);
            Instance.Frames(1);
            Assert.IsType<CreditsScreen>(TopScreen);
            Release(Keys.Escape);
            Instance.Frames(2);
            Assert.IsType<MainMenuScreen>(TopScreen);
        }

        [GameFact]
        public void RemovedStorageShowsItsPopupOnce()
        {
            SelectStorage();
            // Deleting the save folder stands for pulling the storage device. After two frames
            // there must be exactly one popup, not one per frame.
            Directory.Delete(SaveRoot, true);
            Instance.Frames(2);
            Assert.True(GlobalShare.StorageDeviceRemoved);
            Assert.Single(Screens.GetScreens().OfType<SaveDeviceRemovedScreen>());
            Press(Keys.Escape);
            Seconds(0.6);
            Assert.Empty(Screens.GetScreens().OfType<SaveDeviceRemovedScreen>());
            // Selecting storage again must leave the device ready.
            SelectStorage();
            Assert.True(GlobalShare.SaveDevice.IsReady);
        }
    }
}
