/*
 * Reads a level's layout from its XML file under Content/XML and turns it into tile layers, start
 * and end pads, collision rectangles, obstacle descriptions and a length value, and also supplies
 * the fixed list of level names. Each loader opens its own reader on the file, jumps forward to
 * the element it needs with ReadToFollowing, parses attributes and closes the reader. The methods
 * can therefore run in any order, and none depends on another's reader position. The only state
 * shared between calls is the random generator and lastRand, which LoadLayers uses to give
 * consecutive levels different background variants. Obstacles are only collected here and then
 * passed on to HardCodedLoader.LoadObstacles.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using System.Xml;

using TestChamber.Levels;
using TestChamber.Graphics;

using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;

using TestChamber.GameObjects;

namespace TestChamber
{
    public static class Loader
    {
        /// <summary>
        /// Element and attribute names as they appear in the level XML; the comparisons against
        /// them are case-sensitive.
        /// </summary>
        static string
            name = "Name",
            levels = "Levels",
            level = "Level",
            layersStr = "Layers",
            tileLayer = "TileLayer",
            decalLayer = "DecalLayer",
            tileWidthStr = "TileWidth",
            tileHeightStr = "TileHeight",
            offsetX = "OffsetX",
            offsetY = "OffsetY",
            flipStr = "Flip",
            none = "None",
            flipHor = "FlipHorizontally",
            flipVer = "FlipVertically",
            sheet = "Sheet",
            srcRect = "SrcRect",
            dstRect = "DstRect",
            tilesheets = "TileSheets/",
            decalsheets = "DecalSheets/",
            color = "Color",
            flipXstr = "FlipX",
            flipYstr = "FlipY";

        /// <summary>
        /// Shared across all levels: lastRand holds the variant chosen by the previous LoadLayers
        /// call and starts at 0.
        /// </summary>
        static Random random = new Random();
        static int lastRand = 0;

        /// <summary>
        /// Sheet names for the background variants; a tile whose sheet is the first name is
        /// redirected to one of the numbered ones by LoadLayers.
        /// </summary>
        static string
            scrollTexture = "scrollTexture",
            scrollTexture1 = "scrollTexture1",
            scrollTexture2 = "scrollTexture2",
            scrollTexture3 = "scrollTexture3",
            scrollTexture4 = "scrollTexture4",
            scrollTexture5 = "scrollTexture5";

        static string
            startPad = "StartPad",
            endPad = "EndPad",
            x = "X",
            y = "Y",
            width = "Width",
            height = "Height";

        static string
            collidablesStr = "Collidables",
            positionStr = "Position";

        static string
            obstacles = "Obstacles", 
            properties = "properties", 
            parts = "parts",
            nameStr = "name", 
            valueStr = "value", 
            rotation = "Rotation", 
            texture = "texture",
            sourcex = "sourcex",
            sourcey = "sourcey",
            sourcew = "sourcew",
            sourceh = "sourceh";

        static string lengthStr = "Length";

        // give me an XMLReader for my level
        static XmlReader GetXMLReader(string levelName)
        {            
            // Builds a relative path from the level name, e.g. chamber01 opens
            // Content/XML/chamber01.xml.
            return XmlReader.Create("Content/XML/" + levelName + ".xml");        
        }
                
        /// <summary>
        /// Returns the levels in the fixed order listed here, independent of which XML files exist.
        /// </summary>
        public static string[] LoadLevelNames()
        {          
            List<string> names = new List<string>();

            names.Add("chamber01");
            names.Add("chamber02");
            names.Add("chamber03");
            names.Add("level_funk16");
            names.Add("Chamber40");
            names.Add("level_funk25");
            names.Add("old_level_01");
            names.Add("level_funk11");
            names.Add("Chamber41");
            names.Add("Chamber46");
            names.Add("level_funk20");
            names.Add("chamber09");
            names.Add("level_funk22");
            names.Add("level_funk13");
            names.Add("level_funky");
            names.Add("Chamber45");
            names.Add("Chamber47");
            names.Add("Chamber43");
            names.Add("level_funk23");
            names.Add("level_funk18");
            names.Add("level_funk14");
            names.Add("level_remake");
            names.Add("Chamber38");
            names.Add("chamber18");
            names.Add("level_funk4");
            names.Add("Chamber39");
            names.Add("level_funk6");
            names.Add("old_level_02");
            names.Add("old_level_03");
            names.Add("Chamber37");
            names.Add("level_funk17");
            names.Add("level_funk21");
            names.Add("level_03");
            names.Add("level_funk5");
            names.Add("level_funk8");
            names.Add("chamber27");
            names.Add("level_05");
            names.Add("level_funk3");
            names.Add("level_funk7");
            names.Add("Chamber48");
            names.Add("Chamber44");
            names.Add("level_funk15");
            names.Add("level_funk2");
            names.Add("level_funk24");
            names.Add("level_funk9");
            names.Add("level_funk12");
            names.Add("Chamber42");
            names.Add("chamber36");

            return names.ToArray();
        }

        public static Layer[] LoadLayers(Level level)
        {
            //check the global share. This way we can see if there is no random selection and have 6 different settings for a level
            XmlReader reader = GetXMLReader(level.Name);

            // Moves to the first Layers element; the loop below then reads its descendants until
            // the matching end tag.
            reader.ReadToFollowing(layersStr);

            List<Layer> layers = new List<Layer>();
            //select a number that is different from the last number.
            int tRand = lastRand;

            // With random selection, drawing again until the value differs from lastRand always
            // yields a new variant; because lastRand starts at 0, the first random pick is never
            // 0. A fixed setting n maps to variant n - 1, so setting 3 gives scrollTexture2 and
            // setting 1 keeps scrollTexture.
            if (GlobalShare.BackgroundSelection == 0)
            {
                while (tRand == lastRand)
                    tRand = random.Next(0, 6);
            }
            else
            {
                tRand = GlobalShare.BackgroundSelection - 1;
            }

            lastRand = tRand;

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == layersStr)
                    break;

                // Whitespace, comments and other end tags are skipped, so only element nodes are
                // handled here and in the tile loop.
                if (reader.NodeType != XmlNodeType.Element)
                    continue;

                // Only TileLayer elements become layers; any other element under Layers is passed
                // over.
                if (reader.Name == tileLayer)
                {
                    string name = reader.GetAttribute(Loader.name);
                    // A missing TileWidth or TileHeight reads as 0, since Convert.ToInt32 returns
                    // 0 for null.
                    int tileWidth = Convert.ToInt32(reader.GetAttribute(tileWidthStr));
                    int tileHeight = Convert.ToInt32(reader.GetAttribute(tileHeightStr));

                    //See if layer has offset value; a missing one counts as zero
                    Vector2 off = new Vector2(
                        float.Parse(reader.GetAttribute(offsetX) ?? "0", System.Globalization.CultureInfo.InvariantCulture),
                        float.Parse(reader.GetAttribute(offsetY) ?? "0", System.Globalization.CultureInfo.InvariantCulture));

                    //create layer
                    TileLayer layer = new TileLayer(name, tileWidth, tileHeight);

                    // Every element inside the TileLayer is read as one tile until its end tag.
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.EndElement && reader.Name == tileLayer)
                            break;

                        if (reader.NodeType != XmlNodeType.Element)
                            continue;

                        // get sprite effects, it's the flip
                        string flip = reader.GetAttribute(flipStr);
                        // Any Flip value other than None, FlipHorizontally or FlipVertically,
                        // including a missing attribute, flips the tile both ways.
                        SpriteEffects effect;
                        if (flip == none) effect = SpriteEffects.None;
                        else if (flip == flipHor) effect = SpriteEffects.FlipHorizontally;
                        else if (flip == flipVer) effect = SpriteEffects.FlipVertically;
                        else effect = SpriteEffects.FlipVertically | SpriteEffects.FlipHorizontally;

                        //create tile
                        string tilesheetName = reader.GetAttribute(sheet);

                        // Only tiles on the generic scroll sheet follow the chosen variant;
                        // variant 0 and all other sheets keep their names.
                        if (tilesheetName == scrollTexture)
                        {
                            switch (tRand)
                            {
                                default: break;
                                case 1:
                                    tilesheetName = scrollTexture1;
                                    break;
                                case 2:
                                    tilesheetName = scrollTexture2;
                                    break;
                                case 3:
                                    tilesheetName = scrollTexture3;
                                    break;
                                case 4:
                                    tilesheetName = scrollTexture4;
                                    break;
                                case 5:
                                    tilesheetName = scrollTexture5;
                                    break;
                            }
                        }

                        //create tile
                        string path = tilesheets + tilesheetName;
                        // Sheets load from TileSheets/ through the level's content manager; the
                        // destination rectangle is then shifted by the layer offset and truncated
                        // to whole pixels, e.g. X 100 with OffsetX 12.7 becomes 112.
                        Tile tile = new Tile(
                        level.Content.Load<Texture2D>(path), 
                        Utility.ParseRectangle(reader.GetAttribute(srcRect)),
                        Utility.ParseRectangle(reader.GetAttribute(dstRect)),
                        effect
                        );

                        //move the tile according to the offset
                        tile.DstRect = new Rectangle((int)(tile.DstRect.X + off.X), (int)(tile.DstRect.Y + off.Y), tile.DstRect.Width, tile.DstRect.Height);

                        layer.Tiles.Add(tile); 

                        if (reader.NodeType == XmlNodeType.EndElement && reader.Name == tileLayer)
                            break;
                    }

                    layers.Add(layer);
                }
                
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == layersStr)
                    break;
            }

            reader.Close();

            // return the reversed list of layers
            layers.Reverse();
            // Layers are reversed first, so the last TileLayer in the file comes first in the
            // array.
            return layers.ToArray();
        }

        public static Rectangle LoadStartPad(Level level)
        {
            XmlReader reader = GetXMLReader(level.Name);

            reader.ReadToFollowing(startPad);

            Rectangle rectangle = new Rectangle();
            // The XML gives the pad's center, so half the size is subtracted to get the top-left
            // corner; integer division drops the remainder, e.g. X 200 with Width 51 gives 175.
            // Missing attributes read as 0.
            rectangle.X = Convert.ToInt32(reader.GetAttribute(x)) - (Convert.ToInt32(reader.GetAttribute(width)) / 2);
            rectangle.Y = Convert.ToInt32(reader.GetAttribute(y)) - (Convert.ToInt32(reader.GetAttribute(height)) / 2);
            rectangle.Width = Convert.ToInt32(reader.GetAttribute(width));
            rectangle.Height = Convert.ToInt32(reader.GetAttribute(height));

            reader.Close();

            return rectangle;
        }

        public static EndPad LoadEndPad(Level level)
        {
            XmlReader reader = GetXMLReader(level.Name);

            reader.ReadToFollowing(endPad);

            Rectangle rectangle = new Rectangle();
            rectangle.X = Convert.ToInt32(reader.GetAttribute(x)) - (Convert.ToInt32(reader.GetAttribute(width)) / 2);
            rectangle.Y = Convert.ToInt32(reader.GetAttribute(y)) - (Convert.ToInt32(reader.GetAttribute(height)) / 2);
            rectangle.Width = Convert.ToInt32(reader.GetAttribute(width));
            rectangle.Height = Convert.ToInt32(reader.GetAttribute(height));

            reader.Close();

            // The end pad uses the same center-to-corner conversion as the start pad and is
            // wrapped in an EndPad for the level.
            return new EndPad(level, rectangle);
        }

        public static List<Collidable> LoadCollidables(Level level)
        {
            XmlReader reader = GetXMLReader(level.Name);

            reader.ReadToFollowing(collidablesStr);

            List<Collidable> collidables = new List<Collidable>();

            // Each element inside Collidables becomes one rectangle; Width and Height are parsed
            // with the invariant culture, so the decimal separator must be a dot.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == collidablesStr)
                    break;

                if (reader.NodeType != XmlNodeType.Element)
                    continue;

                // create it
                Vector2 pos = Utility.ParseVector2(reader.GetAttribute(positionStr));
                Collidable c = new Collidable();
                c.SetRectangle(pos,
                    float.Parse(reader.GetAttribute(width), System.Globalization.CultureInfo.InvariantCulture),
                    float.Parse(reader.GetAttribute(height), System.Globalization.CultureInfo.InvariantCulture));

                collidables.Add(c);

                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == collidablesStr)
                    break;
            }

            reader.Close();

            return collidables;
        }

        public static void LoadObstacles(Level level)
        {
            XmlReader reader = GetXMLReader(level.Name);

            reader.ReadToFollowing(Loader.obstacles);

            List<ObstacleWrap> obstacles = new List<ObstacleWrap>();
            // A self-closing Obstacles element means the level has none; the reader is closed and
            // HardCodedLoader is not called.
            if (reader.IsEmptyElement && reader.Name == Loader.obstacles)
            {
                reader.Close();
                return;
            }
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == Loader.obstacles)
                    break;
                if (reader.NodeType != XmlNodeType.Element)
                    continue;
                // Each child of Obstacles is one obstacle, and its element name becomes the
                // obstacle's name; its properties block is read first, then its parts block.
                ObstacleWrap obstacle = new ObstacleWrap();
                obstacle.Name = reader.Name;
                // Stops at the end of properties or at an empty properties element; the opening
                // properties tag itself is skipped, and every other element adds its name and
                // value attributes as one property.
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.EndElement && reader.Name == Loader.properties)
                        break;
                    if (reader.NodeType != XmlNodeType.Element)
                        continue;
                    if (reader.IsEmptyElement && reader.Name == Loader.properties)
                        break;
                    if (reader.Name == Loader.properties)
                        continue;
                    obstacle.Properties.Add(reader.GetAttribute(nameStr), reader.GetAttribute(valueStr));
                    if (reader.NodeType == XmlNodeType.EndElement && reader.Name == Loader.properties)
                        break;
                }
                // Reads parts the same way: each element inside parts gives a name, an X and Y
                // position, a rotation and a texture name, with the numbers parsed using the
                // invariant culture.
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.EndElement && reader.Name == Loader.parts)
                        break;
                    if (reader.NodeType != XmlNodeType.Element)
                        continue;
                    if (reader.IsEmptyElement && reader.Name == Loader.parts)
                        break;
                    if (reader.Name == Loader.parts)
                        continue;
                    ObstaclePartWrap part = new ObstaclePartWrap();
                    part.Name = reader.GetAttribute(nameStr);
                    part.Position = new Vector2(float.Parse(reader.GetAttribute(x), System.Globalization.CultureInfo.InvariantCulture), float.Parse(reader.GetAttribute(y), System.Globalization.CultureInfo.InvariantCulture));
                    part.Rotation = float.Parse(reader.GetAttribute(Loader.rotation), System.Globalization.CultureInfo.InvariantCulture);
                    part.Texture = reader.GetAttribute(Loader.texture);
                    // If any of the four source attributes is missing or not an integer, the parse
                    // throws and the exception is swallowed, leaving SourceRectangle as it was.
                    try
                    {
                        part.SourceRectangle = new Rectangle(int.Parse(reader.GetAttribute(sourcex)), int.Parse(reader.GetAttribute(sourcey)), int.Parse(reader.GetAttribute(sourcew)), int.Parse(reader.GetAttribute(sourceh)));
                    } catch {}

                    obstacle.Parts.Add(part);

                    if (reader.NodeType == XmlNodeType.EndElement && reader.Name == Loader.parts)
                        break;
                }
                obstacles.Add(obstacle);
                
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == Loader.obstacles)
                    break;
            }

            reader.Close();

            // The collected descriptions are handed to HardCodedLoader together with the level.
            HardCodedLoader.LoadObstacles(level, obstacles);
        }

        internal static int LoadLength(string name)
        {
            XmlReader reader = GetXMLReader(name);
            
            reader.ReadToFollowing(level);
            // Takes a level name rather than a Level and reads the Length attribute of the first
            // Level element; if the attribute is missing, Convert.ToInt32 returns 0.
            int length = Convert.ToInt32(reader.GetAttribute(lengthStr));
                        
            reader.Close();

            return length;
        }
    }
}
