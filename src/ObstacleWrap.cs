using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace TestChamber
{
    /// <summary>
    /// One obstacle as read from the level file: its element name, properties and parts.
    /// </summary>
    public class ObstacleWrap
    {
        public string Name;
        public Dictionary<string, string> Properties = new Dictionary<string, string>();
        public List<ObstaclePartWrap> Parts = new List<ObstaclePartWrap>();
    }

    public class ObstaclePartWrap
    {
        public string Name;
        public Vector2 Position;
        public float Rotation;
        public string Texture;
        public Rectangle SourceRectangle;
    }
}
