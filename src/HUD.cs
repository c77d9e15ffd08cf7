/*
 * Draws the in-game overlay for one level: floating time orb messages while playing, and a
 * translucent panel with level name, lives, score and game type while paused or between play
 * phases. It also draws a start prompt while waiting, the remaining-time clock, bar and collected
 * keys, and a separate game over screen. The constructor caches the level, its player, the
 * textures and the game type label, so the player and label stay fixed for the HUD's lifetime.
 * Update ages the message list and drops finished messages, while Draw and DrawGameOver only read
 * level and player state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

using TestChamber.Graphics;

using TestChamber.GameObjects;
using TestChamber.Levels;
using System.Text;

namespace TestChamber
{
    public class HUD
    {        
        Level level;
        Player player;

        Vector2 FLPosition = new Vector2(800, 30);

        Texture2D textureActionButton;
        Texture2D textureKey;

        Texture2D whitePixel;
        
        /// <summary>
        /// Reused every frame for the clock text; it is cleared before each build rather than
        /// replaced by a new string.
        /// </summary>
        StringBuilder remainingTimeBuilder;

        Vector2 Icon_position = new Vector2(10, 10);
        Vector2 Icon_offset = new Vector2(0, 0);

        /// <summary>
        /// Game type name read once at construction, so a later change to GlobalShare.GameType is
        /// not shown by this HUD.
        /// </summary>
        string gametype;

        /// <summary>
        /// Messages stay in this list until their own Update returns false.
        /// </summary>
        public List<TimeOrbMessage> TimeOrbMessages { get; set; }
        const string score = "score *";
        const string x = "x";
        const string play = "Play";
        const string seconds = "s";

        const char period = '.';
        const char zero = '0';

        const string congrats = "Congratulations!";
        const string gameOver = "Game Over!";
        const string finalScore = "final score *";
        const string cont = " Continue";

        const string strPress = "press";
        const string strBoost = "boost";
        const string strStart = "to begin";
        const string strExit = "to exit";

        public HUD(Level level)
        {
            this.level = level;
            this.player = level.Player;            

            textureActionButton = level.Content.Load<Texture2D>("ButtonImages/xboxControllerButtonA");
            textureKey = level.Content.Load<Texture2D>("key");

            whitePixel = level.Content.Load<Texture2D>("whitePixel");

            TimeOrbMessages = new List<TimeOrbMessage>();

            remainingTimeBuilder = new StringBuilder();

            gametype = GlobalShare.GameType.ToString();
        }
        
        public void Update(GameTime gameTime)
        {
            // The loop runs backwards, so removing a message shifts none that are still to be
            // updated this frame. Messages only advance while the level is Playing.
            if (level.State == LevelState.Playing)
                for (int i = TimeOrbMessages.Count - 1; i >= 0; i--)
                    if (!TimeOrbMessages[i].Update(gameTime))
                        TimeOrbMessages.Remove(TimeOrbMessages[i]);  
        }
        public void Draw(SpriteBatch sb)
        {
            // draw the time messages
            if (level.State == LevelState.Playing)
                foreach (TimeOrbMessage t in TimeOrbMessages)
                    t.Draw(sb);
         
            // draw the menu stuff
            if (level.Paused ||
                level.State == LevelState.Waiting ||
                level.State == LevelState.FadingIn ||
                level.State == LevelState.FadingOut)
            {
                // white.
                sb.Draw(whitePixel, new Rectangle(0, 0, 1280, 720), new Color(255, 255, 255) * 0.75f);

                // While fading out only the white panel is drawn; name, lives, score and game type
                // appear when paused, waiting or fading in.
                if (level.State != LevelState.FadingOut)
                {
                    // level name
                    Vector2 stringSize = level.GamePlayScreen.FontMedium.MeasureString(level.DisplayName);
                    // Right-aligned so the text ends at x 1180 whatever its measured width.
                    sb.DrawString(level.GamePlayScreen.FontMedium, level.DisplayName, new Vector2(1180 - stringSize.X, 600), Color.Black);

                    // lives and score
                    if (GlobalShare.GameType != GameType.Boost)
                    {
                        // Lives and score are hidden in Boost games, here and in DrawGameOver; the
                        // lives icon uses the player's own texture, orientation and origin.
                        sb.Draw(player.Texture, new Vector2(113, 125), null, Color.White, player.orientation, player.origin, 1.1f, SpriteEffects.None, 0);

                        sb.DrawString(level.GamePlayScreen.FontSmall, x, new Vector2(131, 116), Color.Black);
                        sb.DrawString(level.GamePlayScreen.FontSmall, player.LivesString, new Vector2(131 + 16, 115), Color.Black);

                        sb.DrawString(level.GamePlayScreen.FontSmall, score, new Vector2(100, 150), Color.Black);
                        sb.DrawString(level.GamePlayScreen.FontSmall, player.ScoreString, new Vector2(195, 150), Color.Black);
                    }

                    // game type
                    Vector2 gametypeSize = level.GamePlayScreen.FontMedium.MeasureString(gametype);
                    sb.DrawString(level.GamePlayScreen.FontMedium, gametype, new Vector2(1180 - gametypeSize.X, 55), Color.Black);
                }
            }            

            // Say Boost to Start
            if (level.State == LevelState.Waiting && !level.Paused)
            {
                sb.DrawString(level.GamePlayScreen.FontMedium, strBoost, new Vector2(100, 600), ColorHelper.DarkBlue);
                sb.DrawString(level.GamePlayScreen.FontMedium, strStart, new Vector2(270, 600), Color.Black);
            }

            // xbox button to boost
            if (player.showActionButton)
                sb.Draw(textureActionButton, new Vector2(1200, 500), null, Color.White, 0, Vector2.Zero, 1.5f, SpriteEffects.None, 0);

            // time and keys
            if (level.RemainingTime > 0 && level.State != LevelState.FadingOut)
            {                
                // color of clock text
                Color timeColor = Color.Black;

                // If there's less than 12 seconds remaining, it gets red
                if (level.RemainingTime <= 12)
                    timeColor = Color.Lerp(ColorHelper.Green, ColorHelper.Red, 1 - level.RemainingTime / 12f);
                else
                    timeColor = ColorHelper.Green;

                // Printing the remaining seconds and msec
                double floor = Math.Floor(level.RemainingTime);
                // Splits the time into whole seconds and hundredths: 7.25 gives 7 and 25, which
                // the next step lowers to 24, so the text reads 07.24; a whole 5.0 gives 0
                // hundredths, which is left unchanged.
                double remainingMsec = Math.Round(level.RemainingTime - floor, 2) * 100;

                // It looks like 13.99 sec remaining in really 14 sec.
                // This is a little patch to avoid that.
                if (remainingMsec > 0) remainingMsec--;

                remainingTimeBuilder.Remove(0, remainingTimeBuilder.Length);

                // Single-digit values get a leading zero so the clock keeps two digits on each
                // side of the point.
                if (floor < 10)
                    remainingTimeBuilder.Append(zero);
                Utility.AppendWithoutGarbage(remainingTimeBuilder, (int)floor);

                remainingTimeBuilder.Append(period);

                if (remainingMsec < 10)
                    remainingTimeBuilder.Append(zero);
                Utility.AppendWithoutGarbage(remainingTimeBuilder, (int)remainingMsec);

                // The text starts 3 pixels past the end of the bar, so it slides left as time runs
                // out.
                sb.DrawString(level.GamePlayScreen.FontSmall, remainingTimeBuilder, new Vector2(((int)(level.RemainingTime * 10) + 103), 52), Color.Black);

                // Time Bar
                sb.Draw(whitePixel, new Rectangle(100, 55, (int)(level.RemainingTime * 10), 22), Color.Black);
                // The inner bar is inset by 2 pixels and is 4 narrower than the black one, leaving
                // a 2-pixel outline; at 30 seconds the bars are 300 and 296 pixels wide and green,
                // while at or below 12 seconds the color blends toward red, halfway at 6 seconds.
                sb.Draw(whitePixel, new Rectangle(102, 57, (int)(level.RemainingTime * 10) - 4, 18), timeColor);
                                
                // Obtained keys
                int j = 45;
                // Each collected key is drawn in its own color from GateKeys, 45 pixels apart
                // starting at x 115, tilted by half a radian around its center.
                for (int i = 0; i < player.GateKeys.Count; i++)
                    sb.Draw(textureKey, new Vector2((i + 1) * j + 70, 90), null, player.GateKeys[i], 0 - .5f, new Vector2(textureKey.Width / 2, textureKey.Height / 2), 1f, SpriteEffects.None, 1);
            }
        }

        internal void DrawGameOver(SpriteBatch sb)
        {
            // Unlike the pause panel, the game over background is fully opaque white.
            sb.Draw(whitePixel, new Rectangle(0, 0, 1280, 720), new Color(255, 255, 255));

            Vector2 stringSize = level.GamePlayScreen.FontMedium.MeasureString(level.WonGame ? congrats : gameOver);
            // Centered on x 640 by subtracting half the measured width.
            sb.DrawString(level.GamePlayScreen.FontMedium, level.WonGame ? congrats : gameOver, new Vector2(640 - stringSize.X / 2, 290), Color.Black);
            if (level.WonGame) sb.DrawString(level.GamePlayScreen.FontMedium, "thanks for playing!", new Vector2(570, 450), Color.Black, 0, Vector2.Zero, .8f, SpriteEffects.None, 1);

            if (GlobalShare.GameType != GameType.Boost)
            {
                sb.DrawString(level.GamePlayScreen.FontMedium, finalScore, new Vector2(510, 370), Color.Black);
                sb.DrawString(level.GamePlayScreen.FontMedium, player.ScoreString, new Vector2(820, 370), ColorHelper.DarkBlue);
            }

            // reset game/quit game
            if (level.AllowQuit)
            {
                // The exit prompt appears only when the level allows quitting.
                sb.DrawString(level.GamePlayScreen.FontMedium, strBoost, new Vector2(100, 600), ColorHelper.DarkBlue);
                sb.DrawString(level.GamePlayScreen.FontMedium, strExit, new Vector2(265, 600), Color.Black);
            }
        }
    }
}
