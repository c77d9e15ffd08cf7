/*
 * A named Layer whose Draw renders every Tile in its public Tiles list in list order, each with
 * its own texture and flip.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace TestChamber
{
    public class TileLayer : Layer
    {
        public List<Tile> Tiles = new List<Tile>();

        public TileLayer(string name, int tileWidth, int tileHeight)
        {
            Name = name;
        }

        public override void Draw(SpriteBatch sb)
        {
            foreach (Tile tile in Tiles)
                tile.Draw(sb);
        }
    }
}
