/*
 * Holds one sprite-sheet region and its target; Draw stretches SrcRect to fill DstRect with no
 * tint or rotation, so a 32x32 source drawn into a 64x64 destination appears doubled, and Effects
 * can mirror it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TestChamber
{
    /// <summary>
    /// One piece of a tile sheet, drawn into a world rectangle.
    /// </summary>
    public class Tile
    {
        public Texture2D Texture;
        public Rectangle SrcRect;
        public Rectangle DstRect;
        public SpriteEffects Effects;

        public Tile(Texture2D texture, Rectangle srcRect, Rectangle dstRect, SpriteEffects effects)
        {
            Texture = texture;
            SrcRect = srcRect;
            DstRect = dstRect;
            Effects = effects;
        }

        public void Draw(SpriteBatch sb)
        {
            sb.Draw(Texture, DstRect, SrcRect, Color.White, 0f, Vector2.Zero, Effects, 0f);
        }
    }
}
