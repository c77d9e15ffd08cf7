/*
 * Shows a credits roll that scrolls upward in a loop until the player dismisses it. Update moves
 * every line together by lowering yMod, and wraps it back once the last line has left the top.
 * Draw paints a full-screen black backdrop, then each text line and rule at a fixed base height
 * plus yMod. It uses the screen's own SpriteBatch, created in the constructor and disposed in
 * UnloadContent. HandleInput closes the screen on an Escape release, a mouse click, or a fresh A,
 * B or Start press on the controlling pad.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TestChamber.GameStateManagement
{
    public class CreditsScreen : GameScreen
    {
        /// <summary>
        /// Vertical offset added to every line's base Y; it starts at 30, falls on each update and
        /// wraps from below -1909 to 440.
        /// </summary>
        float yMod;
        SpriteFont font;
        Texture2D pixel;
        /// <summary>
        /// Content manager passed in by the caller, used here only for the white pixel texture.
        /// </summary>
        ContentManager Content;
        /// <summary>
        /// Owned by this screen rather than shared with the screen manager.
        /// </summary>
        SpriteBatch spritebatch;

        const string title = "48 Chambers";

        const string createdBy = "Designed and Developed By";
        const string studioName = "Lantern Works";

        const string leadName = "Alex Morgan";
        const string leadJob = "Design & Programming";

        const string programmerName = "Sam Rivera";
        const string programmerJob = "Additional Programming & artwork";

        const string artistName = "Chris Lee";
        const string artistJob = "Artwork";

        const string crew = "Crew";

        const string composerName = "Pat Kim";
        const string composerJob = "Music";

        const string designerName = "Robin Hale";
        const string designerJob = "Additional Design";

        const string testers = "Testers";

        /// <summary>
        /// Declared out of order; Draw lists the testers by the number in their constant names, 1
        /// through 8.
        /// </summary>
        const string tester8 = "Devon Price";
        const string tester2 = "Casey Ford";
        const string tester6 = "Taylor Grant";
        const string tester4 = "Drew & Morgan Lane";
        const string tester5 = "Jamie Cross";
        const string tester1 = "Jordan Blake";
        const string tester7 = "Quinn Avery";
        const string tester3 = "Riley Shaw";

        const string specialThanks = "Special Thanks to Alex for all the love & support";
        const string thanks = "Thanks for playing!";
        const string copyright = "Copyright 2012 Lantern Works, Inc., All rights reserved.";

        /// <summary>
        /// GlobalShare.GraphicsDevice must already be set, since the batch is created here, before
        /// LoadContent runs.
        /// </summary>
        public CreditsScreen(ContentManager content)
        {
            Content = content;
            TransitionOnTime = TimeSpan.FromSeconds(1);
            TransitionOffTime = TimeSpan.FromSeconds(0);
            yMod = 30f;

            spritebatch = new SpriteBatch(GlobalShare.GraphicsDevice);
        }

        public override void LoadContent()
        {
            font = ScreenManager.Font;
            pixel = Content.Load<Texture2D>("whitePixel");

            base.LoadContent();
        }//End:LoadContent

        /// <summary>
        /// Releases the batch made in the constructor, so the screen must not draw after this.
        /// </summary>
        public override void UnloadContent()
        {
            spritebatch.Dispose();
        }

        /// <summary>
        /// Scrolling moves 0.75 px per update call, not per elapsed second, so speed follows the
        /// update rate: 45 px per second at 60 updates.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            //Control the rate of scrolling
            yMod -= 0.75f;
            if (yMod < -1909.0f )
                 yMod = 440.0f;
 
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }//End:Update

        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);

            // Escape counts on release (down last frame, up now) and only for keyboard slot 0,
            // while the mouse counts on the press.
            if ((input.CurrentKeyboardStates[0].IsKeyUp(Keys.Escape) && input.LastKeyboardStates[0].IsKeyDown(Keys.Escape)) || (input.LastMouseState.LeftButton == ButtonState.Released && input.CurrentMouseState.LeftButton == ButtonState.Pressed))
            {
                ScreenManager.sfxItemCancel.Play(0.45f, 0, 0);
                ExitScreen();
            }

            // && binds tighter than ||, so this is three separate new-press tests on A, B and
            // Start; any one of them closes the credits.
            if (input.CurrentGamePadStates[(int)GlobalShare.ControllingPlayer].Buttons.A == ButtonState.Pressed && input.LastGamePadStates[(int)GlobalShare.ControllingPlayer].Buttons.A == ButtonState.Released || input.CurrentGamePadStates[(int)GlobalShare.ControllingPlayer].Buttons.B == ButtonState.Pressed && input.LastGamePadStates[(int)GlobalShare.ControllingPlayer].Buttons.B == ButtonState.Released || (input.CurrentGamePadStates[(int)GlobalShare.ControllingPlayer].Buttons.Start == ButtonState.Pressed && input.LastGamePadStates[(int)GlobalShare.ControllingPlayer].Buttons.Start == ButtonState.Released))
            {
                ScreenManager.sfxItemCancel.Play(0.45f, 0, 0);
                ExitScreen();
            }
        }//End:HandleInput

        public override void Draw(GameTime gameTime)
        {
            // Names start at x 655 and job titles end at x 625, leaving a 30 px gap between the
            // columns.
            float x = 655f;
            float center = 625f;
            // Job titles and the copyright line use the small scale.
            float normal = 0.45f;
            float small = 0.4f;
            spritebatch.Begin();
            
            // A black fill over the full 1280 by 720 area covers whatever the screens below drew.
            spritebatch.Draw(pixel, new Rectangle(0, 0, 1280, 720), Color.Black);
            // Centered lines subtract half their scaled width from 640; at scale 1 a 400 px title
            // starts at 440.
            spritebatch.DrawString(font, title, new Vector2(640 - font.MeasureString(title).X * 1f / 2, 280+yMod), new Color(217, 217, 217), 0, Vector2.Zero, 1f, SpriteEffects.None, 1);

            spritebatch.DrawString(font, createdBy, new Vector2(640 - font.MeasureString(createdBy).X * 0.5f / 2, 470 + yMod), new Color(217, 217, 217), 0, Vector2.Zero, 0.5f, SpriteEffects.None, 1);
            spritebatch.DrawString(font, studioName, new Vector2(640 - font.MeasureString(studioName).X * 0.75f / 2, 500 + yMod), new Color(217, 217, 217), 0, Vector2.Zero, 0.75f, SpriteEffects.None, 1);

            spritebatch.DrawString(font, crew, new Vector2(640 - font.MeasureString(crew).X * normal / 2, 720 + yMod), new Color(217, 217, 217), 0, Vector2.Zero, normal, SpriteEffects.None, 1);
            
            // A 200 px by 1 px rule under the Crew heading, 30 px below it.
            spritebatch.Draw(pixel, new Rectangle(550, 750 + (int)(yMod), 200, 1), Color.White);
            
            // Job titles are right-aligned: the full scaled width is subtracted from 625, so a 300
            // px string at 0.4 spans 505 to 625. Each title sits 4 px below its name, and rows are
            // 35 px apart.
            spritebatch.DrawString(font, leadJob, new Vector2(center - font.MeasureString(leadJob).X * small, 769 + yMod), new Color(217, 217, 217), 0, Vector2.Zero, small, SpriteEffects.None, 1);
            spritebatch.DrawString(font, leadName, new Vector2(x, 765 + yMod), new Color(217, 217, 217), 0, Vector2.Zero, normal, SpriteEffects.None, 1);

            spritebatch.DrawString(font, programmerJob, new Vector2(center - font.MeasureString(programmerJob).X * small, 804 + yMod), new Color(217, 217, 217), 0, Vector2.Zero, small, SpriteEffects.None, 1);
            spritebatch.DrawString(font, programmerName, new Vector2(x, 800 + yMod), new Color(217, 217, 217), 0, Vector2.Zero, normal, SpriteEffects.None, 1);

            spritebatch.DrawString(font, artistJob, new Vector2(center - font.MeasureString(artistJob).X * small, 839 + yMod), new Color(217, 217, 217), 0, Vector2.Zero, small, SpriteEffects.None, 1);
            spritebatch.DrawString(font, artistName, new Vector2(x, 835 + yMod), new Color(217, 217, 217), 0, Vector2.Zero, normal, SpriteEffects.None, 1);

            spritebatch.DrawString(font, composerJob, new Vector2(center - font.MeasureString(composerJob).X * small, 874 + yMod), new Color(217, 217, 217), 0, Vector2.Zero, small, SpriteEffects.None, 1);
            spritebatch.DrawString(font, composerName, new Vector2(x, 870 + yMod), new Color(217, 217, 217), 0, Vector2.Zero, normal, SpriteEffects.None, 1);

            spritebatch.DrawString(font, designerJob, new Vector2(center - font.MeasureString(designerJob).X * small, 909 + yMod), new Color(217, 217, 217), 0, Vector2.Zero, small, SpriteEffects.None, 1);
            spritebatch.DrawString(font, designerName, new Vector2(x, 905 + yMod), new Color(217, 217, 217), 0, Vector2.Zero, normal, SpriteEffects.None, 1);

            // The Testers heading is at 1000 and its rule at 1030, then one name every 30 px from
            // 1050 to 1260.
            spritebatch.DrawString(font, testers, new Vector2(640 - font.MeasureString(testers).X * normal / 2, 1000 + yMod), new Color(217, 217, 217), 0, Vector2.Zero, normal, SpriteEffects.None, 1);

            spritebatch.Draw(pixel, new Rectangle(540, 1030 + (int)(yMod), 200, 1), Color.White);

            spritebatch.DrawString(font, tester1, new Vector2(640 - font.MeasureString(tester1).X * normal / 2, 1050 + yMod), new Color(217, 217, 217), 0, Vector2.Zero, normal, SpriteEffects.None, 1);
            spritebatch.DrawString(font, tester2, new Vector2(640 - font.MeasureString(tester2).X * normal / 2, 1080 + yMod), new Color(217, 217, 217), 0, Vector2.Zero, normal, SpriteEffects.None, 1);
            spritebatch.DrawString(font, tester3, new Vector2(640 - font.MeasureString(tester3).X * normal / 2, 1110 + yMod), new Color(217, 217, 217), 0, Vector2.Zero, normal, SpriteEffects.None, 1);
            spritebatch.DrawString(font, tester4, new Vector2(640 - font.MeasureString(tester4).X * normal / 2, 1140 + yMod), new Color(217, 217, 217), 0, Vector2.Zero, normal, SpriteEffects.None, 1); 
            spritebatch.DrawString(font, tester5, new Vector2(640 - font.MeasureString(tester5).X * normal / 2, 1170 + yMod), new Color(217, 217, 217), 0, Vector2.Zero, normal, SpriteEffects.None, 1);
            spritebatch.DrawString(font, tester6, new Vector2(640 - font.MeasureString(tester6).X * normal / 2, 1200 + yMod), new Color(217, 217, 217), 0, Vector2.Zero, normal, SpriteEffects.None, 1);
            spritebatch.DrawString(font, tester7, new Vector2(640 - font.MeasureString(tester7).X * normal / 2, 1230 + yMod), new Color(217, 217, 217), 0, Vector2.Zero, normal, SpriteEffects.None, 1);
            spritebatch.DrawString(font, tester8, new Vector2(640 - font.MeasureString(tester8).X * normal / 2, 1260 + yMod), new Color(217, 217, 217), 0, Vector2.Zero, normal, SpriteEffects.None, 1);
            
            // Large gaps before the closing lines (1260 to 1500 to 1739) leave empty scroll time
            // between them.
            spritebatch.DrawString(font, specialThanks, new Vector2(640 - font.MeasureString(specialThanks).X * normal / 2, 1500 + yMod), new Color(217, 217, 217), 0, Vector2.Zero, normal, SpriteEffects.None, 1);
            spritebatch.DrawString(font, thanks, new Vector2(640 - font.MeasureString(thanks).X * normal / 2, 1739 + yMod), new Color(217, 217, 217), 0, Vector2.Zero, normal, SpriteEffects.None, 1);
            // This is the last and lowest line; the wrap threshold in Update lets it clear the top
            // before the roll restarts.
            spritebatch.DrawString(font, copyright, new Vector2(640 - font.MeasureString(copyright).X * small / 2, 1850 + yMod), new Color(217, 217, 217), 0, Vector2.Zero, small, SpriteEffects.None, 1);


            spritebatch.End();
        }//End:Draw
        
    }//End:CreditsScreen
    
}//End Namespace
