/*
 * Maps a color name to one of a few shared RGB colors and keeps those colors as static fields for
 * drawing code elsewhere.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TestChamber.Graphics
{
    public static class ColorHelper
    {
        public static Color Parse(string color)
        {
            // Matching ignores case because the name is lowered first, and a null name throws
            // here. Only red, yellow and green are matched; "blue" and any other name fall back to
            // white.
            switch (color.ToLower())
            {
                case "red":
                    return Red;
                case "yellow":
                    return Yellow;
                case "green":
                    return Green;
                default:
                    return Color.White;
            }
        }

        public static Color Red = new Color(204, 14, 8);
        public static Color Yellow = new Color(212, 198, 83);
        public static Color Green = new Color(85, 177, 20);
        public static Color Blue = new Color(97, 187, 189);
        public static Color DarkBlue = new Color(1, 130, 160);
    }
}
