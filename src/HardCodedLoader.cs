/*
 * Turns each parsed ObstacleWrap into a game object by matching its element name, reading numeric
 * settings from its properties and giving colliding objects fixed shapes from Box or Octagon.
 * Every object made goes into the level's drawables, and those that also implement IUpdater go
 * into its updateables too, so they receive Update and Deactivate calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;
using TestChamber.Graphics;
using TestChamber.Interfaces;
using TestChamber.Levels;

namespace TestChamber
{
    /// <summary>
    /// Builds the obstacles read from a level file, with fixed collision shapes sized to the art.
    /// </summary>
    public static class HardCodedLoader
    {
        public static void LoadObstacles(Level level, List<ObstacleWrap> wraps)
        {
            foreach (ObstacleWrap w in wraps)
            {
                // The first part supplies position, rotation and, for GenericTrap, the texture, so
                // each wrap needs at least one part.
                ObstaclePartWrap p = w.Parts[0];
                // Parts named "node" become the waypoint list in file order for the two obstacles
                // that take one; with no such parts the array is empty.
                Vector2[] nodes = w.Parts.Where(n => n.Name == "node").Select(n => n.Position).ToArray();
                IDrawer d;
                switch (w.Name)
                {
                    case "FloorSpikes":
                        d = new FloorSpikes(level, p.Position, Float(w, "timeUp"), Float(w, "timeDown"), Box(60, 60));
                        break;
                    case "Gate":
                        d = new Gate(level, p.Position, ColorHelper.Parse(w.Properties["color"]), p.Rotation, Box(16, 64));
                        break;
                    case "GenericTrap":
                        d = new GenericTrap(level, p.Texture, p.Position, p.Rotation, Float(w, "scale"), null, nodes);
                        break;
                    case "Key":
                        d = new Key(level, p.Position, ColorHelper.Parse(w.Properties["color"]), p.Rotation);
                        break;
                    case "SpikeBall":
                        d = new SpikeBall(level, p.Position, p.Rotation, null, nodes, Float(w, "speed"), Float(w, "spin"));
                        break;
                    case "SpinningBlade":
                        d = new SpinningBlade(level, p.Position, p.Rotation, Octagon(28), Float(w, "speed"));
                        break;
                    case "SpinningBladeLarge":
                        d = new SpinningBladeLarge(level, p.Position, p.Rotation, Octagon(58), Float(w, "speed"));
                        break;
                    case "TimeOrb":
                        d = new TimeOrb(level, p.Position, w.Properties["size"] == "Large" ? TimeOrb.OrbSize.Large : TimeOrb.OrbSize.Small);
                        break;
                    case "WallGun":
                        d = new WallGun(level, p.Position, p.Rotation, Float(w, "fireRate"), Float(w, "projectileSpeed"));
                        break;
                    // Unrecognised names are skipped without error, and nothing is registered for
                    // them.
                    default:
                        continue;
                }
                level.EntityManager.Drawables.Add(d);
                if (d is IUpdater)
                    level.EntityManager.Updateables.Add((IUpdater)d);
            }
        }

        static float Float(ObstacleWrap w, string name)
        {
            // The property must exist or the dictionary lookup throws; the invariant culture makes
            // "1.5" read as one and a half on any system locale.
            return float.Parse(w.Properties[name], CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A w x h rectangle centred on the body.
        /// </summary>
        static Vertices Box(float w, float h)
        {
            // Corners run clockwise on screen from the top left: Box(60, 60) gives (-30,-30),
            // (30,-30), (30,30), (-30,30).
            return new Vertices(new Vector2[] { new Vector2(-w / 2, -h / 2), new Vector2(w / 2, -h / 2), new Vector2(w / 2, h / 2), new Vector2(-w / 2, h / 2) });
        }

        static Vertices Octagon(float radius)
        {
            Vertices v = new Vertices();
            // Eight points at 45-degree steps from angle zero: Octagon(28) starts at (28, 0), and
            // its third point is about (0, 28).
            for (int i = 0; i < 8; i++)
                v.Add(radius * Utility.RadiansToVector2(i * MathHelper.PiOver4));
            return v;
        }
    }
}
