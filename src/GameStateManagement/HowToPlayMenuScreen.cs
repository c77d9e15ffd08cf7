/*
 * Draws a fixed list of control hints centred in the 1280-wide frame, with the first line larger
 * as a heading. Either select or cancel leaves the screen: with startGame set it loads a new
 * GameplayScreen through the loading screen, and otherwise it exits and makes its parent menu show
 * its text again. As a popup it darkens the game below and uses white text, and otherwise it draws
 * the logo above black text.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TestChamber.GameStateManagement
{
    /// <summary>
    /// Lists the controls. Before the first game, leaving it starts the game; from the options it
    /// returns to the options menu.
    /// </summary>
    internal class HowToPlayMenuScreen : GameScreen
    {
        static readonly string[] lines =
        {
            "Controls",
            "steer: left stick / arrow keys / WASD",
            "boost: A / Space / Ctrl",
            "pause: Start / Escape",
            "back: B / Escape"
        };

        MenuScreen parent;
        bool startGame;

        /// <summary>
        /// Passes no parent menu and sets startGame to true, so leaving this screen never touches
        /// the null parent.
        /// </summary>
        public HowToPlayMenuScreen(bool ingame)
            : this(ingame, null, true)
        {
        }

        public HowToPlayMenuScreen(bool ingame, MenuScreen parent, bool startGame)
        {
            this.parent = parent;
            this.startGame = startGame;
            // The ingame flag marks the screen as a popup, so ScreenManager does not count it as
            // covering the screens below. Draw also uses it to pick the darkened in-game look.
            IsPopup = ingame;
            TransitionOnTime = TimeSpan.FromSeconds(0.4);
            TransitionOffTime = TimeSpan.FromSeconds(0);
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex) ||
                input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                if (startGame)
                {
                    ScreenManager.sfxItemAccept.Play(0.45f, 0, 0);
                    LoadingScreen.Load(ScreenManager, true, GlobalShare.ControllingPlayer, new GameplayScreen());
                }
                else
                {
                    ScreenManager.sfxItemCancel.Play(0.45f, 0, 0);
                    // The parent is set only by the three-argument constructor, so when startGame
                    // is false it must not be null.
                    parent.HideText = false;
                    ExitScreen();
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            Color color = Color.Black;

            // In game the paused level stays below, so it is darkened and the text is white.
            if (IsPopup)
            {
                // Two thirds of the transition alpha, so a fully shown popup darkens the game by
                // 170 of 255.
                ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);
                color = Color.White;
            }
            color *= TransitionAlpha / 255f;

            spriteBatch.Begin();
            if (!IsPopup)
                spriteBatch.Draw(ScreenManager.logo, new Vector2(640, 125), null, Color.White, 0,
                    new Vector2(ScreenManager.logo.Width / 2, ScreenManager.logo.Height / 2), 1.1f, 0, 1);

            float y = 185;
            for (int i = 0; i < lines.Length; i++)
            {
                float scale = i == 0 ? 1f : 0.7f;
                Vector2 size = font.MeasureString(lines[i]) * scale;
                spriteBatch.DrawString(font, lines[i], new Vector2(640 - size.X / 2, y), color,
                    0, Vector2.Zero, scale, 0, 1);
                // Moves down by the scaled line height plus 20 pixels.
                y += size.Y + 20;
            }
            spriteBatch.End();
        }
    }
}
