/*
 * Base for named map layers, each drawing itself through SpriteBatch.
 */
using Microsoft.Xna.Framework.Graphics;

namespace TestChamber
{
    public abstract class Layer
    {
        public string Name;

        public abstract void Draw(SpriteBatch sb);
    }
}
