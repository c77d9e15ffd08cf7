/*
 * Checks the game's rules by running its own code: the end-of-level tally and clock, lives per
 * mode, floor spike timing, the level file loader, the high-score file, parsing of online
 * leaderboard replies, and the name entry box. NewLevel builds a fresh gameplay screen for a
 * chosen mode. LoadFile writes a temporary level file named test_rules, and every caller deletes
 * it in a finally block. WithTable swaps in a known high-score file and afterwards puts back the
 * old one or removes the new one. GlobalShare.GameType and BackgroundSelection are static, so
 * helpers set them before building anything and restore them afterwards. Private members are
 * reached through reflection.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TestChamber.GameObjects;
using TestChamber.GameStateManagement;
using TestChamber.Levels;
using Xunit;
using static TestChamber.Tests.TestGame;

namespace TestChamber.Tests
{
    /// <summary>
    /// The rules the game rests on, each checked through the game's own code.
    /// </summary>
    public class RulesTests
    {
        /// <summary>
        /// GameType is set before Reset, so the level inside the new gameplay screen is built for
        /// that mode.
        /// </summary>
        static Level NewLevel(GameType mode)
        {
            GlobalShare.GameType = mode;
            Reset(new GameplayScreen());
            return Top<GameplayScreen>().Level;
        }

        #region Tally and clock

        /// <summary>
        /// Sets the score and remaining time directly, then starts the tally from those values.
        /// </summary>
        static Level Tally(GameType mode, int score, float time)
        {
            Level level = NewLevel(mode);
            level.Player.Score = score;
            level.RemainingTime = time;
            level.StartScoring();
            return level;
        }

        [GameFact]
        public void TallyDrainsTimeIntoPointsAndALifeAtEachThousand()
        {
            // 1.35 s: six frames of 2 points, one of 1, and the last 0.05 s is dropped.
            Level level = Tally(GameType.Standard, 1890, 1.35f);
            // After 1.5 s the clock is empty but the score has not moved. The drained points plus
            // a 100 bonus are only added on Space: 1890 + 13 + 100 = 2003. That crosses 2000, so
            // Standard's 3 lives become 4, and the same press moves the level index to 1.
            Seconds(1.5);
            Assert.Equal(0, level.RemainingTime);
            Assert.Equal(1890, level.Player.Score);
            Press(Keys.Space);
            Assert.Equal(1890 + 13 + 100, level.Player.Score);
            Assert.Equal("2003", level.Player.ScoreString);
            Assert.Equal(4, level.Player.Lives);
            Assert.Equal(1, Top<GameplayScreen>().LevelIndex);
        }

        [GameFact]
        public void BonusCrossingAThousandEarnsALife()
        {
            // 0.05 s drains nothing, so only the 100 bonus is added. It takes 950 to 1050, across
            // 1000, for one life.
            Level level = Tally(GameType.Standard, 950, .05f);
            Seconds(1.2);
            Press(Keys.Space);
            Assert.Equal(1050, level.Player.Score);
            Assert.Equal(4, level.Player.Lives);
        }

        [GameFact]
        public void SkipAddsTheRestAndRecountsLivesFromTheStartingScore()
        {
            // With 100.05 s left, the tally is still running after 1.2 s. The first Space empties
            // the clock without changing the score. The second Space adds 1000 for the 100 s, plus
            // the 100 bonus, so 950 becomes 2050. Counting from 950, that crosses 1000 and 2000,
            // which gives two extra lives.
            Level level = Tally(GameType.Standard, 950, 100.05f);
            Seconds(1.2);
            Press(Keys.Space);
            Assert.Equal(0, level.RemainingTime);
            Assert.Equal(950, level.Player.Score);
            Press(Keys.Space);
            Assert.Equal(950 + 100 + 1000, level.Player.Score);
            Assert.Equal(3 + 2, level.Player.Lives);
        }

        [GameFact]
        public void OnlyStandardEarnsExtraLives()
        {
            // Same numbers as the Standard case, and the score matches it, but Casual keeps its 3
            // lives.
            Level level = Tally(GameType.Casual, 950, 100.05f);
            Seconds(1.2);
            Press(Keys.Space);
            Press(Keys.Space);
            Assert.Equal(2050, level.Player.Score);
            Assert.Equal(3, level.Player.Lives);
        }

        [GameFact]
        public void KidsSkipTheTally()
        {
            // In Kids mode StartScoring itself fades out and advances the level index, with no
            // tally and no key press.
            Level level = Tally(GameType.Kids, 0, 10);
            Assert.Equal(LevelState.FadingOut, level.State);
            Assert.Equal(1, Top<GameplayScreen>().LevelIndex);
        }

        [GameFact]
        public void AddedTimeIsCappedAt120()
        {
            Level level = NewLevel(GameType.Standard);
            // 50 + 3 = 53 is under the cap. 110 + 15 = 125 is cut to 120.
            level.RemainingTime = 50;
            level.AddTime(3);
            Assert.Equal(53, level.RemainingTime);
            level.RemainingTime = 110;
            level.AddTime(15);
            Assert.Equal(120, level.RemainingTime);
        }

        #endregion

        #region Lives and hazards

        /// <summary>
        /// The mode is set before the Player is built, because the starting lives depend on it.
        /// </summary>
        static Player NewPlayer(Level level, GameType mode)
        {
            GlobalShare.GameType = mode;
            Player player = new Player(level);
            player.LoadContent(Vector2.Zero);
            return player;
        }

        [GameFact]
        public void LivesDependOnTheModeAndOneDeathCostsOneLife()
        {
            Level level = NewLevel(GameType.Standard);
            // Each case is mode, starting lives, lives after two kills. Standard goes 3 to 2,
            // Hardcore 0 to -1, and Casual stays at 3. The second kill of a dead player costs
            // nothing, and each kill also sets the level to Dead.
            foreach (var (mode, start, left) in new[] { (GameType.Standard, 3, 2), (GameType.Hardcore, 0, -1), (GameType.Casual, 3, 3) })
            {
                Player player = NewPlayer(level, mode);
                Assert.Equal(start, player.Lives);
                player.Kill();
                player.Kill();
                Assert.Equal(left, player.Lives);
                Assert.Equal(Player.PlayerState.Dead, player.State);
                Assert.Equal(LevelState.Dead, level.State);
            }
        }

        [GameFact]
        public void FloorSpikesKillOnlyWhileUp()
        {
            Level level = LoadFile("<Obstacles><FloorSpikes><properties><property name=\"timeUp\" value=\"0.5\" />"
                + "<property name=\"timeDown\" value=\"1\" /></properties>"
                + "<parts><part name=\"body\" X=\"0\" Y=\"0\" Rotation=\"0\" texture=\"floorSpikes\" /></parts></FloorSpikes></Obstacles>");
            // Drawables are cleared so the single loaded obstacle is the only entry left to check.
            level.EntityManager.Drawables.Clear();
            try { Loader.LoadObstacles(level); }
            finally { File.Delete(testFile); }
            FloorSpikes spikes = Assert.IsType<FloorSpikes>(Assert.Single(level.EntityManager.Drawables));
            Player player = NewPlayer(level, GameType.Casual);
            // A circle geom in a separate zero-gravity simulator stands in for the player's body.
            // Its Tag carries the player the spikes should kill.
            var sim = new PhysicsSimulator(Vector2.Zero);
            var touch = GeomFactory.Instance.CreateCircleGeom(sim, BodyFactory.Instance.CreateCircleBody(sim, 1, 1), 1, 4);
            touch.Tag = player;
            var quarter = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(.25));
            // Down for 1 s, up for 0.5 s, down for 1 s, up again; contact never pushes back.
            foreach (bool up in new[] { false, false, false, false, true, true, false, false, false, false, true })
            {
                // The player is revived before each contact, so each step shows only whether the
                // spikes are up at that moment. Every Update then advances 0.25 s.
                player.State = Player.PlayerState.Alive;
                Assert.False(spikes.HandleCollision(null, touch, null));
                Assert.Equal(up, player.State == Player.PlayerState.Dead);
                spikes.Update(quarter);
            }
        }

        #endregion

        #region Loader

        /// <summary>
        /// Sits beside the game's own level files. LoadFile names the level test_rules, so the
        /// Loader, given that level, reads this file.
        /// </summary>
        static readonly string testFile = Path.Combine(AppContext.BaseDirectory, "Content/XML/test_rules.xml");

        /// <summary>Writes a level file with the given inner XML and gives the current level its name.</summary>
        static Level LoadFile(string inner)
        {
            Level level = NewLevel(GameType.Standard);
            File.WriteAllText(testFile, "<Level Length=\"30\">" + inner + "</Level>");
            level.Name = "test_rules";
            return level;
        }

        static Layer[] LoadLayers(string inner)
        {
            // Writes the layers inside a Layers element, runs the loader and deletes the file
            // whatever happens.
            Level level = LoadFile("<Layers>" + inner + "</Layers>");
            try { return Loader.LoadLayers(level); }
            finally { File.Delete(testFile); }
        }

        /// <summary>
        /// Every tile gets the same source and destination rectangles. A null flip leaves the Flip
        /// attribute out altogether.
        /// </summary>
        static string Tile(string sheet, string flip) =>
            "<Tile Sheet=\"" + sheet + "\" SrcRect=\"0 0 64 64\" DstRect=\"100 200 64 32\"" + (flip == null ? "" : " Flip=\"" + flip + "\"") + " />";

        [GameFact]
        public void PadsAreReadFromTheirCentre()
        {
            Level level = LoadFile("<StartPad X=\"200\" Y=\"300\" Width=\"100\" Height=\"60\" /><EndPad X=\"1000\" Y=\"400\" Width=\"64\" Height=\"32\" />");
            try
            {
                // X and Y give the pad centre. 200 - 100/2 = 150 and 300 - 60/2 = 270; likewise
                // 1000 - 32 = 968 and 400 - 16 = 384.
                Assert.Equal(new Rectangle(150, 270, 100, 60), Loader.LoadStartPad(level));
                Assert.Equal(new Rectangle(968, 384, 64, 32), Loader.LoadEndPad(level).rect);
            }
            finally { File.Delete(testFile); }
        }

        [GameFact]
        public void LayersComeReversedWithOffsetsAndFlips()
        {
            Layer[] layers = LoadLayers(
                "<TileLayer Name=\"a\" TileWidth=\"64\" TileHeight=\"32\" OffsetX=\"10.5\" OffsetY=\"-20\">"
                + Tile("japaneseWalls", "None") + Tile("japaneseWalls", "FlipHorizontally") + Tile("japaneseWalls", "FlipVertically")
                + Tile("japaneseWalls", null) + Tile("japaneseWalls", "Sideways") + "</TileLayer>"
                + "<DecalLayer Name=\"d\" />"
                + "<TileLayer Name=\"b\" TileWidth=\"64\" TileHeight=\"64\" OffsetX=\"0\" OffsetY=\"0\"></TileLayer>"
                + "<TileLayer Name=\"c\" TileWidth=\"64\" TileHeight=\"64\">" + Tile("japaneseWalls", "None") + "</TileLayer>");
            // Only tile layers come back, last in the file first. The decal layer is absent from
            // the result.
            Assert.Equal(new[] { "c", "b", "a" }, layers.Select(l => l.Name));
            // Layer c has no offset attributes, so its tile keeps the rectangle written in the
            // file.
            Assert.Equal(new Rectangle(100, 200, 64, 32), ((TileLayer)layers[0]).Tiles.Single().DstRect);
            TileLayer a = (TileLayer)layers[2];
            // Layer a's offsets move every tile: 100 + 10.5 gives 110 and 200 - 20 gives 180.
            Assert.All(a.Tiles, t => Assert.Equal(new Rectangle(110, 180, 64, 32), t.DstRect));
            var both = SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically;
            // A missing Flip and an unknown value such as Sideways both yield both flips.
            Assert.Equal(new[] { SpriteEffects.None, SpriteEffects.FlipHorizontally, SpriteEffects.FlipVertically, both, both },
                a.Tiles.Select(t => t.Effects));
            Assert.Empty(((TileLayer)layers[1]).Tiles);
        }

        [GameFact]
        public void EmptyObstaclesLoadNothing()
        {
            // Read past the empty tag, the next element would be built as an obstacle.
            Level level = LoadFile("<Obstacles /><FloorSpikes><properties><property name=\"timeUp\" value=\"1\" />"
                + "<property name=\"timeDown\" value=\"1\" /></properties>"
                + "<parts><part name=\"body\" X=\"0\" Y=\"0\" Rotation=\"0\" texture=\"floorSpikes\" /></parts></FloorSpikes>");
            level.EntityManager.Drawables.Clear();
            try { Loader.LoadObstacles(level); }
            finally { File.Delete(testFile); }
            Assert.Empty(level.EntityManager.Drawables);
        }

        /// <summary>
        /// Ordered to match selections 1 to 6, which is also ordinal sort order, so the distinct
        /// picks can be compared after sorting.
        /// </summary>
        static readonly string[] backgrounds = { "TileSheets/scrollTexture", "TileSheets/scrollTexture1", "TileSheets/scrollTexture2",
            "TileSheets/scrollTexture3", "TileSheets/scrollTexture4", "TileSheets/scrollTexture5" };

        /// <summary>Loads one file again and again on one level, with the selection set before each load.</summary>
        static string[] Backgrounds(params int[] selections)
        {
            // The layer has a scrollTexture tile, which the loader replaces according to the
            // selection, and a japaneseWalls tile, which must never change. Each load reuses the
            // same level, so the last background chosen carries over from one load to the next.
            int saved = GlobalShare.BackgroundSelection;
            Level level = LoadFile("<Layers><TileLayer Name=\"a\" TileWidth=\"64\" TileHeight=\"64\" OffsetX=\"0\" OffsetY=\"0\">"
                + Tile("scrollTexture", "None") + Tile("japaneseWalls", "None") + "</TileLayer></Layers>");
            try
            {
                return selections.Select(s =>
                {
                    GlobalShare.BackgroundSelection = s;
                    var tiles = ((TileLayer)Loader.LoadLayers(level)[0]).Tiles;
                    Assert.Equal("TileSheets/japaneseWalls", tiles[1].Texture.Name);
                    return tiles[0].Texture.Name;
                }).ToArray();
            }
            finally
            {
                GlobalShare.BackgroundSelection = saved;
                File.Delete(testFile);
            }
        }

        [GameFact]
        public void ChosenBackgroundIsForced()
        {
            // Selection n forces the n-th background, for n from 1 to 6.
            Assert.Equal(backgrounds, Backgrounds(1, 2, 3, 4, 5, 6));
        }

        [GameFact]
        public void RandomBackgroundNeverRepeats()
        {
            // Sixty loads at selection 0, the random choice: all six backgrounds must appear, and
            // no two neighbouring loads may match.
            string[] picks = Backgrounds(new int[60]);
            Assert.Equal(backgrounds, picks.Distinct().OrderBy(s => s, StringComparer.Ordinal));
            for (int i = 1; i < picks.Length; i++)
                Assert.NotEqual(picks[i - 1], picks[i]);
            // A forced background counts as the last one too.
            picks = Backgrounds(Enumerable.Range(0, 30).SelectMany(i => new[] { i % 6 + 1, 0 }).ToArray());
            // Each odd index is a random load that directly follows a forced one.
            for (int i = 1; i < picks.Length; i += 2)
                Assert.NotEqual(picks[i - 1], picks[i]);
        }

        #endregion

        #region High scores

        /// <summary>Runs the body against the given 20 scores (none: no table), then puts the old file back.</summary>
        static void WithTable(int[] scores, Action body)
        {
            // Instance is read first so that the game is in place before its save folder is used.
            _ = Instance;
            string file = Path.Combine(SaveRoot, GlobalShare.containerName, GlobalShare.fileName_highscores);
            // The current file is kept as bytes, and the mode is saved, so both can be put back in
            // the finally block.
            byte[] old = File.Exists(file) ? File.ReadAllBytes(file) : null;
            GameType mode = GlobalShare.GameType;
            try
            {
                if (old != null) File.Delete(file);
                if (scores != null)
                    Highscores.SaveHighScores(new HighScoreData(scores.Select(s => "n" + s).ToArray(), scores));
                body();
            }
            finally
            {
                GlobalShare.GameType = mode;
                if (old != null) File.WriteAllBytes(file, old);
                else if (File.Exists(file)) File.Delete(file);
            }
        }

        // Standard block 1000..100, Hardcore block 500..50.
        static int[] Table() => Enumerable.Range(0, 10).Select(i => 1000 - 100 * i).Concat(Enumerable.Range(0, 10).Select(i => 500 - 50 * i)).ToArray();

        [GameFact]
        public void EachModeReadsItsOwnTenOfTheTwenty()
        {
            WithTable(Table(), () =>
            {
                // All 20 scores load together. Standard reads the first ten and Hardcore the last
                // ten, so Hardcore's tenth name is n50.
                Assert.Equal(20, Highscores.LoadAllHighScores().Count);
                Assert.Equal(Table().Take(10), Highscores.LoadHighScores(GameType.Standard).Score);
                Assert.Equal(Table().Skip(10), Highscores.LoadHighScores(GameType.Hardcore).Score);
                Assert.Equal("n50", Highscores.LoadHighScores(GameType.Hardcore).PlayerName[9]);
            });
        }

        [GameFact]
        public void NewHighScoreMustBeatTheModesTenth()
        {
            WithTable(Table(), () =>
            {
                // A score must be strictly higher than the mode's tenth. Equal to it is not
                // enough: 100 is rejected and 101 accepted for Standard, 50 and 51 for Hardcore.
                GlobalShare.GameType = GameType.Standard;
                Assert.False(Highscores.IsNewHighScore(100));
                Assert.True(Highscores.IsNewHighScore(101));
                GlobalShare.GameType = GameType.Hardcore;
                Assert.False(Highscores.IsNewHighScore(50));
                Assert.True(Highscores.IsNewHighScore(51));
            });
        }

        [GameFact]
        public void SavedScoreIsInsertedBelowTiesAndShiftsOnlyItsBlock()
        {
            WithTable(Table(), () =>
            {
                GlobalShare.GameType = GameType.Hardcore;
                string tag = GlobalShare.GamerTag;
                // 400 goes in after the existing 400 and pushes 50 off Hardcore's block. The new
                // tenth is then 100, so 10 is not saved, and the Standard block stays as it was.
                Highscores.SaveHighScore(400);
                Highscores.SaveHighScore(10);
                HighScoreData data = Highscores.LoadAllHighScores();
                Assert.Equal(Table().Take(10), data.Score.Take(10));
                Assert.Equal(new[] { 500, 450, 400, 400, 350, 300, 250, 200, 150, 100 }, data.Score.Skip(10));
                Assert.Equal(new[] { "n400", tag, "n350" }, data.PlayerName.Skip(12).Take(3));
            });
        }

        [GameFact]
        public void WithoutATableAnyScoreIsNewButNothingIsSaved()
        {
            WithTable(null, () =>
            {
                GlobalShare.GameType = GameType.Standard;
                // With no file, any score, even 0, counts as new. Saving still writes no table, so
                // nothing loads afterwards.
                Assert.True(Highscores.IsNewHighScore(0));
                Highscores.SaveHighScore(500);
                Assert.Equal(0, Highscores.LoadAllHighScores().Count);
            });
        }

        #endregion

        #region Online leaderboards

        [GameFact]
        public void ReplyWithoutServerMarkGivesNoTable()
        {
            var parse = typeof(OnlineLeaderboards).GetMethod("parseToHighscoreTable", BindingFlags.NonPublic | BindingFlags.Static);
            // A reply without the server's mark gives an empty table with a null name array.
            HighScoreData data = (HighScoreData)parse.Invoke(null, new object[] { "<html>Not Found</html>", 100 });
            Assert.Equal(0, data.Count);
            Assert.Null(data.PlayerName);
        }

        #endregion

        #region Name box

        [GameFact]
        public void NameBoxTakesUpTo16PrintableCharactersAndBackspace()
        {
            var box = new NameInputScreen(0, "Chamber 01");
            Reset(box);
            Func<string> name = () => typeof(NameInputScreen).GetField("textBuffer", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(box).ToString();
            try
            {
                // Backspace on an empty buffer does nothing. In the next string é, tab and
                // carriage return are dropped, while ~ and space are kept.
                Type("\b");
                Type("ab\u00e9\t\r~ c");
                Assert.Equal("ab~ c", name());
                // A letter typed with Control held is ignored. The two backspaces then remove "
                // c".
                Hold(Keys.LeftControl);
                Type("z");
                Release(Keys.LeftControl);
                Type("\b\b");
                Assert.Equal("ab~", name());
                // Twenty more characters stop at 16 in total: 3 already there plus 13.
                Type(new string('x', 20));
                Assert.Equal("ab~" + new string('x', 13), name());
            }
            finally
            {
                // The box's private Cancel is called whatever the asserts did.
                typeof(NameInputScreen).GetMethod("Cancel", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, null);
            }
        }

        [GameFact]
        public void UploadStartsOnceAndAFailureStaysUntilAPress()
        {
            var box = new NameInputScreen(0, "Chamber 01");
            Reset(box);
            // The upload fails as it does when sendScore throws.
            var worker = (BackgroundWorker)typeof(NameInputScreen).GetField("worker", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
            // The screen's own bw_DoWork handler is removed and replaced, so the upload ends
            // cancelled without reaching the server.
            worker.DoWork -= (DoWorkEventHandler)Delegate.CreateDelegate(typeof(DoWorkEventHandler), box, "bw_DoWork");
            worker.DoWork += (s, e) => e.Cancel = true;
            // Added after the screen's own handler, so it is set once the error state is.
            var uploadDone = new ManualResetEventSlim();
            worker.RunWorkerCompleted += (s, e) => uploadDone.Set();

            // A click on "upload" and Enter in the same frame.
            var input = new InputState();
            // The arguments are x, y, scroll wheel, then the left, middle, right and two extra
            // buttons. Only the left button is down, at 690, 380.
            input.CurrentMouseState = new MouseState(690, 380, 0, ButtonState.Pressed, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
            input.CurrentKeyboardStates[0] = new KeyboardState(Keys.Enter);
            box.HandleInput(input);
            Seconds(0.5);
            // The worker must finish within 5 s. The box must then stay on top showing the failure
            // until Escape removes it.
            Assert.True(uploadDone.Wait(TimeSpan.FromSeconds(5)));
            Assert.Same(box, TopScreen);
            Press(Keys.Escape);
            Seconds(0.5);
            Assert.DoesNotContain(box, Screens.GetScreens());
        }

        #endregion
    }
}
