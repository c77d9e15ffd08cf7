/*
 * Holds a texture together with a source region, scale, origin, white tint and settable rotation,
 * deriving the region and origin at construction.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TestChamber.Graphics
{
    public class Sprite
    {
        private Texture2D texture;
        private Rectangle sourceRect;
        private Vector2 scale;
        private Vector2 origin;
        private Color color;

        public Texture2D Texture { get { return texture; } }
        public Rectangle SourceRectangle { get { return sourceRect; } set { sourceRect = value; } }
        public Vector2 Scale { get { return scale; } }
        public Vector2 Origin { get { return origin; } }
        public Color Color { get { return color; } }
        public float Rotation { get; set; }

        public Sprite(Texture2D texture, Vector2 scale, Rectangle? sourceRect)
        {
            this.texture = texture;
            // With no source rectangle given, the whole texture is used as the region.
            if (sourceRect.HasValue)
                this.sourceRect = sourceRect.Value;
            else
                this.sourceRect = new Rectangle(0, 0, texture.Width, texture.Height);
            this.scale = scale;
            // Integer division centres the origin in the region, e.g. width 33 gives 16; it is set
            // only here, so later SourceRectangle assignments leave it unchanged.
            origin = new Vector2(SourceRectangle.Width / 2, SourceRectangle.Height / 2);
            color = Color.White;
        }
    }
}
