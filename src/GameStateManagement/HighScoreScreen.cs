/*
 * Shows three mode columns side by side. The constructor starts one worker per mode, and each
 * worker puts its result into the results slot with the same index. Draw reads those slots on
 * every frame, so a column moves from the loading text to a score table or to the failure text as
 * soon as its fetch finishes.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TestChamber.Levels;

namespace TestChamber.GameStateManagement
{
    /// <summary>
    /// The online leaderboard: the top ten of each mode, each fetched on its own BackgroundWorker.
    /// </summary>
    class HighScoreScreen : GameScreen
    {
        const string title = "Leaderboard";
        const string loading = "Loading...";
        const string failed = "could not load scores";
        const string back = "back";
        const float scale = 0.6f;

        static readonly GameType[] modes = { GameType.Casual, GameType.Standard, GameType.Hardcore };

        /// <summary>
        /// Per mode: null while loading, then the HighScoreData, or the exception of a failed fetch.
        /// </summary>
        object[] results = new object[modes.Length];

        public HighScoreScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.4);
            // A zero off time makes ExitScreen remove the screen at once, with no fade out.
            TransitionOffTime = TimeSpan.FromSeconds(0);

            for (int i = 0; i < modes.Length; i++)
            {
                // Copies the loop index so each lambda captures its own mode rather than the
                // single shared loop variable.
                int mode = i;
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += (s, e) =>
                    e.Result = OnlineLeaderboards.getScores(((int)modes[mode]).ToString(), "10");
                worker.RunWorkerCompleted += (s, e) =>
                    results[mode] = e.Error ?? e.Result;
                worker.RunWorkerAsync();
            }
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;
            if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                ScreenManager.sfxItemCancel.Play(0.45f, 0, 0);
                ExitScreen();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            Color color = Color.Black * (TransitionAlpha / 255f);
            // Height of one score row: the scaled line spacing plus a four-pixel gap.
            float row = font.LineSpacing * scale + 4;

            spriteBatch.Begin();
            Vector2 size = font.MeasureString(title);
            spriteBatch.DrawString(font, title, new Vector2(640 - size.X / 2, 120), color);

            for (int i = 0; i < modes.Length; i++)
            {
                // Columns start 400 pixels apart, at x 100, 500 and 900 in the 1280-wide frame.
                float x = 100 + i * 400;
                float y = 200;
                spriteBatch.DrawString(font, modes[i].ToString(), new Vector2(x, y), color);
                y += font.LineSpacing + 10;

                object result = results[i];
                if (result == null)
                    spriteBatch.DrawString(font, loading, new Vector2(x, y), color, 0, Vector2.Zero, scale, 0, 1);
                else if (result is HighScoreData data && data.Count > 0)
                {
                    // Rows come best first; the unused rows are blank.
                    for (int r = 0; r < 10 && (data.PlayerName[r] != "" || data.Score[r] != 0); r++)
                    {
                        string score = data.Score[r].ToString();
                        spriteBatch.DrawString(font, (r + 1) + ". " + data.PlayerName[r], new Vector2(x, y),
                            color, 0, Vector2.Zero, scale, 0, 1);
                        // Right-aligns each score to x + 340 by subtracting its scaled width; a
                        // score 50 pixels wide unscaled is 30 wide at 0.6 and starts at x + 310.
                        spriteBatch.DrawString(font, score, new Vector2(x + 340 - font.MeasureString(score).X * scale, y),
                            color, 0, Vector2.Zero, scale, 0, 1);
                        y += row;
                    }
                }
                // A failed request, or a reply without the server's marker (an empty table).
                else
                    spriteBatch.DrawString(font, failed, new Vector2(x, y), color, 0, Vector2.Zero, scale, 0, 1);
            }

            spriteBatch.DrawString(font, back, new Vector2(120, 600), color);
            spriteBatch.End();
        }
    }
}
