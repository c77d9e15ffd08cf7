/*
 * Shows a bonus icon that climbs one unit per update and shifts from gold toward red over 0.75
 * seconds. The owner calls Update each frame and drops the message once it returns false, and Draw
 * renders it through the level camera.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TestChamber.Levels;

namespace TestChamber
{
    /// <summary>
    /// The message that is spawned whenever the player picks up a time orb. Tells the player how many
    /// seconds the time orb was worth.
    /// </summary>
    public class TimeOrbMessage
    {
        Vector2 position;
        private static string bonusLarge = "bonus_large";
        private static string bonusSmall = "bonus_small";
        private const float LifeTime = .75f;
        private float elapsedTime = 0f;
        private Texture2D texture;

        public Level Level { get; set; }
        public string Message { get; set; }
        public Color DrawColor { get; set; }
        public SpriteFont SpriteFont { get; set; }

        private Color BaseColor = Color.Gold;

        /// <param name="isLarge">Decides which texture is drawn.</param>
        public TimeOrbMessage(bool isLarge, Vector2 position, Level level)
        {
            Level = level;
            this.position = position;
            DrawColor = BaseColor;
            SpriteFont = level.GamePlayScreen.FontSmall;
            if (isLarge)
                texture = level.Content.Load<Texture2D>(bonusLarge);
            else 
                texture = level.Content.Load<Texture2D>(bonusSmall);
        }

        public bool Update(GameTime gameTime)
        {
            elapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            // The climb is per call, not per second, so its speed follows the frame rate.
            position.Y--;

            // The blend amount is elapsedTime / LifeTime. For example, at 0.375 s the colour is
            // halfway between gold and red.
            Color color = Color.Lerp(BaseColor, Graphics.ColorHelper.Red, (elapsedTime / LifeTime));
            // Alpha is forced to 255, so the icon stays opaque while only its hue changes.
            DrawColor = new Color((int)color.R, (int)color.G, (int)color.B, 255);

            // Returning false once the lifetime is used up tells the caller to remove this
            // message.
            if (elapsedTime >= LifeTime)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public void Draw(SpriteBatch sb)
        {
            // The texture is centred on the position, scaled to 70% and drawn at layer depth 1.
            sb.Draw(texture,
                        Level.Camera.WorldToScreen(position),
                        null,
                        DrawColor,
                        0.0f,
                        new Vector2(texture.Width / 2, texture.Height / 2),
                        new Vector2(.7f, .7f),
                        SpriteEffects.None,
                        1.0f);
        }
    }
}
