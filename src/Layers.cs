using Microsoft.Xna.Framework.Graphics;
using TestChamber.Levels;

namespace TestChamber
{
    /// <summary>
    /// Holds the current chamber's layers, in the order Loader returns them, and draws them.
    /// </summary>
    public static class Layers
    {
        static Layer[] layers;

        public static void LoadContent(Level level)
        {
            layers = Loader.LoadLayers(level);
        }

        public static void Draw(SpriteBatch sb)
        {
            foreach (Layer layer in layers)
                layer.Draw(sb);
        }
    }
}
