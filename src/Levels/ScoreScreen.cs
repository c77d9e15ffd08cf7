/*
 * Runs the end-of-chamber tally that turns the level's leftover time into points and possible
 * extra lives, then commits them to the player. Level builds one instance, calls LoadContent
 * whenever a chamber loads and calls Init when a chamber is finished outside Kids mode. It then
 * routes Update, HandleInput and Draw here while its State is ScoreScreen. Internally the tally
 * moves from ShowCompletionTime to ShowCalculating to Finished. After one second, RemainingTime is
 * drained a little each frame, and a press converts the rest at once. Player.Score and Lives
 * change only on the final press, which also advances to the next level.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TestChamber.GameStateManagement;
using System.Text;
using TestChamber.Graphics;

namespace TestChamber.Levels
{
    public class ScoreScreen    
    {
        private Level level;
        private ScoringState state;
        private SpriteFont font;
        private Texture2D pixel, aButton;

        private float pointModifier = .1f; // number of seconds remaining on level to score 1 point.

        /// <summary>
        /// Points from leftover time only. The fixed level bonus is added separately.
        /// </summary>
        private int pointsEarned;
        private StringBuilder pointsEarnedBuilder;
        private StringBuilder totalPointsBuilder;
        /// <summary>
        /// Lives to grant when the tally is committed. They are not added to Player.Lives until the
        /// final press.
        /// </summary>
        private int extraLives;
        private StringBuilder extraLivesBuilder;

        private float elapsedTime;
        /// <summary>
        /// Seconds the completion time is shown alone before the drain starts.
        /// </summary>
        private const float CompletionTimeWait = 1f;

        private const float FinishTimeWait = 3f;
        /// <summary>
        /// One extra life is granted for each 1000-point boundary the running total crosses.
        /// </summary>
        private const int extraLivesMultiplier = 1000;

        private const int levelBonus = 100;

        SoundEffect sfxCalc;
        SoundEffectInstance sfxiCalc;
        SoundEffect sfxExtraLife;
        
        string completionTime;

        private const string completedIn = "Completed In";
        private const string N2 = "N2";
        private const string seconds = " seconds";
        private const string skip = " skip";
        private const string cont = " Continue";
        private const string pointsEarnedString = "Points\nEarned";
        private const string completionBonusString = "Completion\nBonus";
        /// <summary>
        /// Displayed as-is, so it must be kept equal to levelBonus.
        /// </summary>
        private const string levelBonusString = "100";
        private const string yourScoreString = "Your\nScore";
        private const string totalString = "\nTotal";
        private const string extraLivesStr = "Extra Lives";
        private const string boost = "boost";
        private const string toSkip = "to skip";
        private const string toNext = "to continue";

        public ScoreScreen(Level level)
        {
            this.level = level;
            pointsEarnedBuilder = new StringBuilder();
            totalPointsBuilder = new StringBuilder();
            extraLivesBuilder = new StringBuilder();
        }

        /// <summary>
        /// Assets load through the level's content manager and are freed with it. The looping
        /// calculate-sound instance is recreated on each load.
        /// </summary>
        public void LoadContent()
        {
            font = level.GamePlayScreen.FontMedium;
            pixel = level.Content.Load<Texture2D>("whitePixel");
            aButton = level.Content.Load<Texture2D>("ButtonImages/xboxControllerButtonA");            
            sfxCalc = level.Content.Load<SoundEffect>("Sound Effects/score_calculate");
            sfxiCalc = sfxCalc.CreateInstance();
            sfxExtraLife = level.Content.Load<SoundEffect>("Sound Effects/extralife");

        }

        /// <summary>
        /// Must run before each tally, since it resets the state, timer and counts left from the
        /// previous chamber.
        /// </summary>
        public void Init()
        {
            state = ScoringState.ShowCompletionTime;
            elapsedTime = 0;
            pointsEarned = 0;
            extraLives = 0;

            // The level bonus alone can cross a boundary. For example, score 950 gives 950/1000 =
            // 0 before and 1050/1000 = 1 after, so one life is added.
            if (level.Player.Score / extraLivesMultiplier < (level.Player.Score + levelBonus) / extraLivesMultiplier)
            {
                AddExtraLife();
            }

            extraLivesBuilder.Remove(0, extraLivesBuilder.Length);
                       Utility.AppendWithoutGarbage(extraLivesBuilder, extraLives);

            pointsEarnedBuilder.Remove(0, pointsEarnedBuilder.Length);
                       Utility.AppendWithoutGarbage(pointsEarnedBuilder, 0);

            totalPointsBuilder.Remove(0, totalPointsBuilder.Length);
                       Utility.AppendWithoutGarbage(totalPointsBuilder, level.Player.Score + levelBonus);

            // Two decimals, so 37.5 s shows as "37.50 seconds".
            completionTime = level.ElapsedTime.ToString(N2) + seconds;
        }

        private void AddExtraLife()
        {
            // Only Standard games earn lives. In other modes extraLives stays 0 and the builder
            // keeps showing 0.
            if (GlobalShare.GameType == GameType.Standard)
            {
                extraLives++;

                extraLivesBuilder.Remove(0, extraLivesBuilder.Length);
                           Utility.AppendWithoutGarbage(extraLivesBuilder, extraLives);

                sfxExtraLife.Play(.18f, 0, 0);
            }
        }

        public void Update(GameTime gameTime)
        {
            if (state == ScoringState.ShowCompletionTime)
            {
                elapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (elapsedTime >= CompletionTimeWait)
                {
                    state = ScoringState.ShowCalculating;
                    sfxiCalc.Volume = .25f;
                    sfxiCalc.IsLooped = true;
                    sfxiCalc.Play();
                }
            }
            else if (state == ScoringState.ShowCalculating)
            {
                // The drain is per frame, not per second. While more than 0.2 s is left, each
                // frame takes 0.2 s for 2 points, then 0.1 s for 1 point. For example, 0.25 s left
                // yields 2 points and leaves 0.05 s, which is zeroed without scoring.
                if (level.RemainingTime > pointModifier * 2)
                {
                    UpdateHudForCalculate(2);
                }
                else if (level.RemainingTime > pointModifier)
                {
                    UpdateHudForCalculate(1);
                }
                else
                {
                    level.RemainingTime = 0;
                    sfxiCalc.Stop();
                    state = ScoringState.Finished;
                }
            }
        }

        private void UpdateHudForCalculate(int speed)
        {
            // Checks for a boundary crossing by comparing the total, level bonus included, before
            // and after this step. For example, score 880 with 18 points gives 998/1000 = 0, and
            // 20 points gives 1000/1000 = 1, which adds a life.
            level.RemainingTime -= pointModifier * speed;

            int newPointsEarned = pointsEarned + speed;

            if ((level.Player.Score + pointsEarned + levelBonus) / extraLivesMultiplier < (level.Player.Score + newPointsEarned + levelBonus) / extraLivesMultiplier)
            {
                AddExtraLife();
            }
            pointsEarned = newPointsEarned;
            pointsEarnedBuilder.Remove(0, pointsEarnedBuilder.Length);
                       Utility.AppendWithoutGarbage(pointsEarnedBuilder, pointsEarned);

            totalPointsBuilder.Remove(0, totalPointsBuilder.Length);
                       Utility.AppendWithoutGarbage(totalPointsBuilder, level.Player.Score + levelBonus + pointsEarned);
        }

        public void HandleInput(InputState input)
        {
            GamePadState currentGamePadState = input.CurrentGamePadStates[(int)level.GamePlayScreen.ControllingPlayer.Value];
            GamePadState lastGamePadState = input.LastGamePadStates[(int)level.GamePlayScreen.ControllingPlayer.Value];


            KeyboardState keyboardState = input.CurrentKeyboardStates[(int)level.GamePlayScreen.ControllingPlayer.Value];
            KeyboardState lastKeyboardState = input.LastKeyboardStates[(int)level.GamePlayScreen.ControllingPlayer.Value];

            // A press during ShowCompletionTime does nothing. Only the calculating and finished
            // phases react.
            if (state == ScoringState.ShowCalculating)
            {
                if ((lastGamePadState.Buttons.A == ButtonState.Released && currentGamePadState.Buttons.A == ButtonState.Pressed)
                    || (lastKeyboardState.IsKeyUp(Keys.RightControl) && keyboardState.IsKeyDown(Keys.RightControl))
                    || (lastKeyboardState.IsKeyUp(Keys.LeftControl) && keyboardState.IsKeyDown(Keys.LeftControl))
                    || (lastKeyboardState.IsKeyUp(Keys.Space) && keyboardState.IsKeyDown(Keys.Space)
                    ))
                {
                    // Adds the whole rest at one point per 0.1 s, rounded down, to the points
                    // already drained. For example, 12.35 s left adds floor(123.5) = 123.
                    pointsEarned += (int)Math.Floor(level.RemainingTime / pointModifier);
                    level.RemainingTime = 0;
                    if (GlobalShare.GameType == GameType.Standard)
                    {
                        // Lives are recomputed from scratch rather than added to, replacing any
                        // counted during the drain. For example, score 950, bonus 100 and 960
                        // points give (2010/1000) - (950/1000) = 2. The extra-life sound does not
                        // play on this path.
                        int before = level.Player.Score / extraLivesMultiplier;
                        int after = (level.Player.Score + levelBonus + pointsEarned) / extraLivesMultiplier;
                        extraLives = after - before;

                        extraLivesBuilder.Remove(0, extraLivesBuilder.Length);
                                   Utility.AppendWithoutGarbage(extraLivesBuilder, extraLives);                        
                    }

                    pointsEarnedBuilder.Remove(0, pointsEarnedBuilder.Length);
                               Utility.AppendWithoutGarbage(pointsEarnedBuilder, pointsEarned);

                    totalPointsBuilder.Remove(0, totalPointsBuilder.Length);
                               Utility.AppendWithoutGarbage(totalPointsBuilder, level.Player.Score + levelBonus + pointsEarned);
                    state = ScoringState.Finished;
                    GlobalShare.ScreenManager.sfxItemChange.Play(.4f, 0, 0);

                    // Stops the looping calculate sound, which would otherwise keep playing after
                    // the skip.
                    if (sfxiCalc != null) sfxiCalc.Stop();
                }
            }
            else if (state == ScoringState.Finished)
            {
                if ((lastGamePadState.Buttons.A == ButtonState.Released && currentGamePadState.Buttons.A == ButtonState.Pressed)
                    || (lastKeyboardState.IsKeyUp(Keys.RightControl) && keyboardState.IsKeyDown(Keys.RightControl))
                    || (lastKeyboardState.IsKeyUp(Keys.LeftControl) && keyboardState.IsKeyDown(Keys.LeftControl))
                    || (lastKeyboardState.IsKeyUp(Keys.Space) && keyboardState.IsKeyDown(Keys.Space))
                )
                {
                    // Commits the tally. ScoreString is refreshed because the HUD and the next
                    // score screen draw it rather than Score.
                    level.Player.Score += pointsEarned + levelBonus;
                    level.Player.ScoreString = level.Player.Score.ToString();
                    level.Player.Lives += extraLives;

                    level.GamePlayScreen.NextLevel();
                    GlobalShare.ScreenManager.sfxItemAccept.Play(.4f, 0, 0);
                }
            }
        }

        public void Draw(SpriteBatch sb)
        {
            // A 75% white overlay over the full 1280x720 screen.
            sb.Draw(pixel, new Rectangle(0, 0, 1280, 720), new Color(255, 255, 255) * .75f);
            sb.DrawString(font, completedIn, new Vector2(100, 125), Color.Black, 0, Vector2.Zero, .8f, SpriteEffects.None, 1);
            sb.DrawString(font, completionTime, new Vector2(100, 165), ColorHelper.DarkBlue);

            if (state == ScoringState.ShowCalculating)
            {
                sb.DrawString(level.GamePlayScreen.FontMedium, boost, new Vector2(100, 600), ColorHelper.DarkBlue);
                sb.DrawString(level.GamePlayScreen.FontMedium, toSkip, new Vector2(265, 600), Color.Black); 
            }

            if (state == ScoringState.ShowCalculating || state == ScoringState.Finished)
            {
                sb.DrawString(font, pointsEarnedString, new Vector2(100, 265), Color.Black, 0, Vector2.Zero, .8f, SpriteEffects.None, 1);
                sb.DrawString(font, pointsEarnedBuilder, new Vector2(100, 355), ColorHelper.DarkBlue);

                sb.DrawString(font, completionBonusString, new Vector2(370, 265), Color.Black, 0, Vector2.Zero, .8f, SpriteEffects.None, 1);
                sb.DrawString(font, levelBonusString, new Vector2(370, 355), ColorHelper.DarkBlue);

                sb.DrawString(font, yourScoreString, new Vector2(705, 265), Color.Black, 0, Vector2.Zero, .8f, SpriteEffects.None, 1);
                // Shows the score before this tally, because it is not updated until the commit.
                // The total column shows the score with bonus and points added.
                sb.DrawString(font, level.Player.ScoreString, new Vector2(705, 355), ColorHelper.DarkBlue);

                sb.DrawString(font, totalString, new Vector2(930, 265), Color.Black, 0, Vector2.Zero, .8f, SpriteEffects.None, 1);
                sb.DrawString(font, totalPointsBuilder, new Vector2(930, 355), ColorHelper.DarkBlue);

                if (GlobalShare.GameType == GameType.Standard)
                {
                    sb.DrawString(font, extraLivesStr, new Vector2(100, 450), Color.Black, 0, Vector2.Zero, .8f, SpriteEffects.None, 1);
                    sb.DrawString(font, extraLivesBuilder, new Vector2(100, 485), ColorHelper.DarkBlue);
                }
            }

            if (state == ScoringState.Finished)
            { 
                sb.DrawString(level.GamePlayScreen.FontMedium, boost, new Vector2(100, 600), ColorHelper.DarkBlue);
                sb.DrawString(level.GamePlayScreen.FontMedium, toNext, new Vector2(270, 600), Color.Black);            
            }
        }       

        /// <summary>
        /// Phases of one tally, advanced by Update on a timer and by the drain, and by HandleInput
        /// on a skip.
        /// </summary>
        private enum ScoringState
        {
            ShowCompletionTime,
            ShowCalculating,
            Finished
        }
    }
}
