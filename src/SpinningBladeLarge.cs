/*
 * The large version of the spinning blade: Update advances the rotation of its static polygon body
 * by speed on each call, and touching its geom kills the player. It differs from SpinningBlade
 * only in its textures and in the layer depth of its shadow.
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
    public class SpinningBladeLarge : IDrawer, IUpdater
    {
        Level Level;

        Sprite Sprite;
        Body Body;
        Geom Geom;
        float speed;
        static string shadowstr = "largeSpinningBlade_shadow";
        static string largeSpinningBlade = "largeSpinningBlade";

        Texture2D shadow;

        public bool Visible { get; set; }
        public bool Enabled { get; set; }
        public SpinningBladeLarge(Level level, Vector2 position, float rotation, Vertices verts, float speed)
        {
            Level = level;
            Body = BodyFactory.Instance.CreatePolygonBody(level.PhysicsSim, verts, 1f);
            // The geom uses the same vertices as the body, so the deadly area is the supplied
            // polygon, not the texture bounds.
            Geom = GeomFactory.Instance.CreatePolygonGeom(level.PhysicsSim, Body, verts, 10);

            Body.IsStatic = true;
            Body.Position = position;
            Body.Rotation = rotation;

            Geom.OnCollision += new CollisionEventHandler(HandleCollision);

            Geom.CollisionCategories = CollisionCategory.Cat2;
            Geom.CollidesWith = CollisionCategory.Cat1 | CollisionCategory.Cat4;

            Sprite = new Sprite(level.Content.Load<Texture2D>(largeSpinningBlade), Vector2.One, null);

            shadow = level.Content.Load<Texture2D>(shadowstr);
            this.speed = speed;
        }

        public void Deactivate()
        {

        }

        public void Update(GameTime gameTime)
        {
            // Adding a fixed amount each call ties the spin rate to how often Update runs, not to
            // gameTime.
            Body.Rotation = Body.Rotation + speed;
        }

        public bool HandleCollision(Geom g1, Geom g2, ContactList contactList)
        {
            // The player is expected as g2; any other geom just collides normally.
            if (g2.Tag is Player)
                ((Player)g2.Tag).Kill();

            return true;
        }


        public void Draw(SpriteBatch sb)
        {
            // The shadow uses layer depth 1 and the blade 0. That changes the stacking only when
            // the sprite batch is begun with a depth-sorting mode; otherwise draw order puts the
            // blade on top.
            sb.Draw(shadow, Body.Position, null, Color.White, Body.Rotation, new Vector2(shadow.Width/2, shadow.Height/2), 1f, 0, 1);
            sb.Draw(Sprite.Texture, Body.Position, Sprite.SourceRectangle, Color.White, Body.Rotation, Sprite.Origin, Sprite.Scale, 0, 0);
        }
    }
}
