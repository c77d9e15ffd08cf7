using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;

namespace TestChamber
{
    /// <summary>
    /// A static wall. Its geom's Tag is the Collidable, so projectiles can tell walls apart.
    /// </summary>
    public class Collidable
    {
        /// <summary>
        /// The current chamber's simulator, set by EntityManager before the walls are loaded.
        /// </summary>
        public static PhysicsSimulator Simulator;

        public void SetRectangle(Vector2 position, float width, float height)
        {
            Body body = BodyFactory.Instance.CreateRectangleBody(Simulator, width, height, 1f);
            body.IsStatic = true;
            body.Position = position;
            Geom geom = GeomFactory.Instance.CreateRectangleGeom(Simulator, body, width, height);
            geom.Tag = this;
        }
    }
}
