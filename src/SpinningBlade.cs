/*
 * A blade that rotates in place and kills the player on contact. Update turns its static polygon
 * body by speed radians on each call, and because the geom belongs to the body, the collision
 * shape turns with it. Draw renders a shadow and then the blade, both at the body's rotation.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Dynamics;

using TestChamber.GameObjects;
using TestChamber.Levels;
using TestChamber.Interfaces;
using TestChamber.Graphics;

namespace TestChamber
{
    public class SpinningBlade : IDrawer, IUpdater
    {
        Level Level;

        Sprite Sprite;
        Body Body;
        Geom Geom;
        float speed;
        static string spinningBlade = "spinningBlade";

        static string spinningBladeShadow = "spinningBlade_shadow";
        Texture2D shadow;
        public bool Visible { get; set; }
        public bool Enabled { get; set; }
        public SpinningBlade(Level level, Vector2 position, float rotation, Vertices verts, float speed)
        {
            Level = level;
            Body = BodyFactory.Instance.CreatePolygonBody(level.PhysicsSim, verts, 1f);
            // The geom is built from the same vertices as the body, so the hit area is the polygon
            // passed in.
            Geom = GeomFactory.Instance.CreatePolygonGeom(level.PhysicsSim, Body, verts, 10.0f);

            Body.IsStatic = true;
            Body.Position = position;
            Body.Rotation = rotation;

            Geom.OnCollision += new CollisionEventHandler(HandleCollision);

            // It shares category Cat2 with the other hazards, so it reacts only to geoms in Cat1
            // or Cat4.
            Geom.CollisionCategories = CollisionCategory.Cat2;
            Geom.CollidesWith = CollisionCategory.Cat1 | CollisionCategory.Cat4;

            Sprite = new Sprite(level.Content.Load<Texture2D>(spinningBlade), Vector2.One, null);
            shadow = level.Content.Load<Texture2D>(spinningBladeShadow);

            this.speed = speed;
        }

        /// <summary>
        /// There is nothing to release here; unlike SpikeBall, the blade holds no sound instance.
        /// </summary>
        public void Deactivate()
        {

        }

        public void Update(GameTime gameTime)
        {
            // Rotation grows by a fixed amount per call, not per elapsed time, so speed 0.05 gives
            // 0.05 radians per call.
            Body.Rotation = Body.Rotation + speed;
        }

        public bool HandleCollision(Geom g1, Geom g2, ContactList contactList)
        {
            if (g2.Tag is Player)
                ((Player)g2.Tag).Kill();

            return true;
        }


        public void Draw(SpriteBatch sb)
        {
            sb.Draw(shadow, Body.Position, null, Color.White, Body.Rotation, new Vector2(shadow.Width / 2, shadow.Height / 2), 1, 0, 0);
            sb.Draw(Sprite.Texture, Body.Position, Sprite.SourceRectangle, Color.White, Body.Rotation, Sprite.Origin, Sprite.Scale, 0, 0);
        }
    }
}
