/*
 * Drives the real game through its screens with fixed-step frames and keyboard input, one test per
 * chamber behaviour. Each test sets GlobalShare.GameType and rebuilds the screen stack around a
 * new GameplayScreen through TestGame.Reset, and may reload a later chamber. It then advances time
 * with Seconds, Press and HoldUntil and asserts on Level, Player and screen state. Every test
 * shares one game instance and the static GlobalShare, so values a test changes there, such as
 * BackgroundSelection, are put back.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using TestChamber.GameObjects;
using TestChamber.GameStateManagement;
using TestChamber.Graphics;
using TestChamber.Levels;
using Xunit;
using static TestChamber.Tests.TestGame;

namespace TestChamber.Tests
{
    /// <summary>
    /// One test for each thing a chamber does, played on the shipped chambers with the keyboard.
    /// </summary>
    public class ChamberTests
    {
        /// <summary>Starts a new game in the given mode at the given chamber, waiting for boost.</summary>
        static Level Start(GameType mode, int index = 0)
        {
            // Set before Reset, because Reset already runs two frames in which the new gameplay
            // screen updates.
            GlobalShare.GameType = mode;
            Reset(new GameplayScreen());
            GameplayScreen screen = Top<GameplayScreen>();
            // Index 0 keeps the chamber the new screen loaded. Any other index reloads the level
            // from LevelNames, so index 2 gives chamber03, as the blade test asserts after its
            // restart.
            if (index > 0)
            {
                screen.LevelIndex = index;
                screen.Level.LoadContent(screen.LevelNames[index], index);
            }
            Seconds(0.5);
            return screen.Level;
        }

        /// <summary>Holds a key until the condition holds or the seconds run out.</summary>
        static void HoldUntil(Keys key, Func<bool> done, double seconds = 6)
        {
            Hold(key);
            // The condition is checked before each frame, so the loop stops on the first frame
            // after it holds. It runs at most seconds × 60 frames, 360 with the default. The key
            // is released either way, and the caller's asserts decide the outcome.
            for (int i = 0; i < seconds * 60 && !done(); i++)
                Instance.Frames(1);
            Release(key);
        }

        [GameFact]
        public void ChamberLoadsFadesInAndStartsOnBoost()
        {
            // Set only while the chamber loads and put back to 0 below, since GlobalShare is seen
            // by every later test.
            GlobalShare.BackgroundSelection = 3;
            Level level = Start(GameType.Standard);
            Assert.Equal("chamber01", level.Name);
            Assert.Equal("Chamber 01", level.DisplayName);
            Assert.Equal(LevelState.Waiting, level.State);
            Assert.Equal(new Rectangle(128, 352, 64, 64), level.startPad);
            Assert.Equal(new Rectangle(1088, 352, 64, 64), level.endPad.rect);
            Assert.Equal(2, level.EntityManager.Drawables.OfType<TimeOrb>().Count());
            // The player starts at the centre of the start pad: 128 + 32 = 160 and 352 + 32 = 384.
            Assert.Equal(new Vector2(160, 384), level.Player.body.Position);
            GlobalShare.BackgroundSelection = 0;

            Seconds(1);
            // A full second in Waiting leaves the clock at 60, so time only runs once Space starts
            // play. After one more second it reads about 59; the range absorbs frame rounding.
            Assert.Equal(60, level.RemainingTime);
            Press(Keys.Space);
            Assert.Equal(LevelState.Playing, level.State);
            Seconds(1);
            Assert.InRange(level.RemainingTime, 58.9f, 59.1f);
            Assert.Equal("3", level.Player.LivesString);
        }

        [GameFact]
        public void OrbsAddTimeAndTheEndPadLeadsThroughTheTallyToTheNextChamber()
        {
            Level level = Start(GameType.Standard);
            Press(Keys.Space);
            HoldUntil(Keys.Right, () => level.State != LevelState.Playing);
            Assert.Equal(LevelState.ScoreScreen, level.State);
            // Nothing added is left uncollected, so the 64 − 60 = 4 extra seconds all came from
            // the two orbs; the check is to one decimal place.
            Assert.Equal(64, level.RemainingTime + level.ElapsedTime, 1);
            Assert.Empty(level.EntityManager.Drawables.OfType<TimeOrb>());

            // The points are taken before the tally. The first Space drains the remaining time to
            // 0, and the second finishes the tally. For 30.57 s left, points is 305 and the score
            // must be 404 or 405.
            int points = (int)(level.RemainingTime * 10);
            Seconds(1.5);
            Press(Keys.Space);
            Assert.Equal(0, level.RemainingTime);
            Press(Keys.Space);
            Assert.InRange(level.Player.Score, 100 + points - 1, 100 + points);
            Seconds(1.5);
            Assert.Equal("chamber02", level.Name);
            Assert.Equal(LevelState.Waiting, level.State);
        }

        [GameFact]
        public void TheLastChamberWinsTheGame()
        {
            // Jumps to chamber index 47 and goes straight to the tally without playing it. The
            // same two presses that lead on to chamber02 above end the game here, with WonGame
            // set.
            Level level = Start(GameType.Standard, 47);
            level.State = LevelState.Playing;
            level.StartScoring();
            Seconds(1.5);
            Press(Keys.Space);
            Press(Keys.Space);
            Assert.Equal(LevelState.GameOver, level.State);
            Assert.True(level.WonGame);
        }

        [GameFact]
        public void KeyOpensTheGateOfItsColour()
        {
            Level level = Start(GameType.Standard, 1);
            Press(Keys.Space);
            // The condition never holds, so Right is held for the full 3 s. The player must still
            // be playing and stop between x 700 and 785, short of the end pad.
            HoldUntil(Keys.Right, () => false, 3);
            Assert.InRange(level.Player.body.Position.X, 700, 785);
            Assert.Equal(LevelState.Playing, level.State);

            Key key = level.EntityManager.Drawables.OfType<Key>().Single();
            // Moving the body onto the key and running two frames lets the physics step report the
            // overlap, so the key is taken without walking to it.
            level.Player.body.Position = key.Body.Position;
            Instance.Frames(2);
            Assert.Equal(ColorHelper.Red, level.Player.GateKeys.Single());
            Assert.DoesNotContain(key, level.EntityManager.Drawables);

            // Moved back before the gate. Running right now removes the gate, spends the red key
            // and reaches the end pad.
            level.Player.body.Position = new Vector2(700, 384);
            HoldUntil(Keys.Right, () => level.State != LevelState.Playing);
            Assert.Empty(level.EntityManager.Drawables.OfType<Gate>());
            Assert.Empty(level.Player.GateKeys);
            Assert.Equal(LevelState.ScoreScreen, level.State);
        }

        [GameFact]
        public void BladeKillsAndTheChamberRestartsWithALifeLess()
        {
            Level level = Start(GameType.Standard, 2);
            Press(Keys.Space);
            HoldUntil(Keys.Right, () => level.State != LevelState.Playing);
            Assert.Equal(LevelState.Dead, level.State);
            Assert.Equal(Player.PlayerState.Dead, level.Player.State);
            // Death happens before x 480, and lives go from 3 to 2.
            Assert.True(level.Player.body.Position.X < 480);
            Assert.Equal(2, level.Player.Lives);

            // After 2.5 s the same chamber, index 2, is waiting again with the player alive.
            Seconds(2.5);
            Assert.Equal(LevelState.Waiting, level.State);
            Assert.Equal("chamber03", level.Name);
            Assert.Equal(Player.PlayerState.Alive, level.Player.State);
        }

        [GameFact]
        public void WallGunShotKillsThePlayerInItsLine()
        {
            // The player is placed in the gun's line. In Casual the death leaves lives at 3.
            Level level = Start(GameType.Casual, 5);
            Press(Keys.Space);
            level.Player.body.Position = new Vector2(640, 300);
            Seconds(2.5);
            Assert.Equal(LevelState.Dead, level.State);
            Assert.Equal(3, level.Player.Lives);
        }

        [GameFact]
        public void RunningOutOfTimeKillsAndNoLivesLeftEndsTheGame()
        {
            Level level = Start(GameType.Hardcore);
            Press(Keys.Space);
            // 0.05 s left runs out within the 12 frames of 0.2 s. Lives then read -1 in Hardcore,
            // and 1.2 s later the game is over.
            level.RemainingTime = 0.05f;
            Seconds(0.2);
            Assert.Equal(LevelState.Dead, level.State);
            Assert.Equal(-1, level.Player.Lives);
            Seconds(1.2);
            Assert.Equal(LevelState.GameOver, level.State);
            Assert.False(level.WonGame);
            Assert.IsType<NameInputScreen>(TopScreen);
        }

        [GameFact]
        public void GameOverUploadsTheNameAndSavesTheNewLocalHighScore()
        {
            // The save device is selected first, so the local high score can be saved at the end.
            SelectStorage();
            Reset(new BackgroundScreen(), new MainMenuScreen());
            Level level = Start(GameType.Standard);
            Press(Keys.Space);
            // With no lives left, this Kill ends the game with 7000 points. The name screen then
            // sits above a NewHighScoreScreen.
            level.Player.Lives = 0;
            level.Player.Score = 7000;
            level.Player.Kill();
            Seconds(1.3);
            Assert.IsType<NameInputScreen>(TopScreen);
            Assert.Single(Screens.GetScreens().OfType<NewHighScoreScreen>());

            // The backspace removes '!', so the name sent online is "Zed?", as checked below.
            Type("Zed!\b?");
            Press(Keys.Enter);
            // Waits up to 100 steps of 3 frames each, about 5 s, for the upload to finish and the
            // name screen to close.
            for (int i = 0; i < 100 && TopScreen is NameInputScreen; i++)
                Seconds(0.05);
            Seconds(0.3);
            Assert.IsType<NewHighScoreScreen>(TopScreen);
            Press(Keys.Enter);
            Seconds(0.3);

            HighScoreData local = Highscores.LoadHighScores(GameType.Standard);
            Assert.Equal(7000, local.Score[0]);
            // The local table stores GlobalShare.GamerTag, not the typed name, which only goes to
            // the online board.
            Assert.Equal(GlobalShare.GamerTag, local.PlayerName[0]);
            // Asks the score server for the top 10 of the Standard mode, keyed by its enum number.
            HighScoreData online = OnlineLeaderboards.getScores(((int)GameType.Standard).ToString(), "10");
            Assert.Contains("Zed?", online.PlayerName);

            Seconds(1);
            Press(Keys.Space);
            Seconds(0.5);
            Assert.IsType<MainMenuScreen>(TopScreen);
        }

        [GameFact]
        public void PauseResumesAndQuitsToTheMainMenuAfterConfirming()
        {
            Level level = Start(GameType.Casual);
            Press(Keys.Escape);
            Assert.True(level.Paused);
            Assert.IsType<PauseMenuScreen>(TopScreen);
            Seconds(0.5);
            Press(Keys.Enter);
            Seconds(0.5);
            Assert.False(level.Paused);
            Assert.IsType<GameplayScreen>(TopScreen);

            Press(Keys.Escape);
            Seconds(0.5);
            // From the pause menu, Down then Enter opens Options, and Escape goes back to the
            // pause menu.
            Press(Keys.Down);
            Press(Keys.Enter);
            Seconds(0.5);
            Assert.IsType<OptionsMenuScreen>(TopScreen);
            Press(Keys.Escape);
            Seconds(0.5);
            // One more Down moves to the entry that asks for confirmation. Enter on the message
            // box confirms, and after 1.5 s no gameplay screen is left.
            Press(Keys.Down);
            Press(Keys.Enter);
            Assert.IsType<MessageBoxScreen>(TopScreen);
            Press(Keys.Enter);
            Seconds(1.5);
            Assert.IsType<MainMenuScreen>(TopScreen);
            Assert.Empty(Screens.GetScreens().OfType<GameplayScreen>());
        }
    }
}
