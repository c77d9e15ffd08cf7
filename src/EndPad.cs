/*
 * Creates a static rectangular sensor geom in the level's simulator, centred on rect, whose
 * collision handler calls level.StartScoring when the other geom's Tag is a Player and the level
 * State is Playing.
 */
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using TestChamber.GameObjects;
using TestChamber.Levels;

namespace TestChamber
{
    /// <summary>
    /// The goal: a static sensor that starts the tally when the player touches it during play.
    /// </summary>
    public class EndPad
    {
        Level level;
        Body body;
        Geom geom;

        public Rectangle rect;

        public EndPad(Level level, Rectangle rect)
        {
            this.level = level;
            this.rect = rect;
            body = BodyFactory.Instance.CreateRectangleBody(level.PhysicsSim, rect.Width, rect.Height, 1f);
            body.IsStatic = true;
            // The body position is the centre of the rectangle, so half the size is added to its
            // top-left corner; a 40x20 rect at (100, 50) gives (120, 60).
            body.Position = new Vector2(rect.X + rect.Width / 2f, rect.Y + rect.Height / 2f);
            geom = GeomFactory.Instance.CreateRectangleGeom(level.PhysicsSim, body, rect.Width, rect.Height);
            geom.IsSensor = true;
            geom.OnCollision += OnCollision;
        }

        bool OnCollision(Geom g1, Geom g2, ContactList contactList)
        {
            if (g2.Tag is Player && level.State == LevelState.Playing)
                level.StartScoring();
            return true;
        }
    }
}
