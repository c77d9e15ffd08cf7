/*
 * A static hazard built from a named texture that kills the player on contact. Its collision shape
 * is either a rectangle the size of the scaled texture or the supplied polygon. It sits in
 * category Cat2 and collides only with Cat1 and Cat4. The wallSpikes texture also gets a shadow
 * texture drawn beneath it.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;
using TestChamber.GameObjects;
using TestChamber.Levels;
using TestChamber.Interfaces;

namespace TestChamber
{
    public class GenericTrap : IDrawer
    {
        Level level;
        Body body;
        Geom geom;
        Vector2 Direction;

        Texture2D back;

        Texture2D shadow;

        float Rotation;
        float Scale;
        Vector2 Origin;

        static string wallSpikes = "wallSpikes";

        public bool Visible { get; set; }
        public GenericTrap(Level level, string texture, Vector2 position, float rotation, float scale, Vertices verts, Vector2[] nodes)
        {
            Scale = scale;
            Rotation = rotation;

            // Only the wallSpikes texture has a shadow; for every other texture shadow stays null
            // and Draw skips it.
            if (texture == wallSpikes)
            {
                shadow = level.Content.Load<Texture2D>("wallSpikes_shadow");
            }
            back = level.Content.Load<Texture2D>(texture);
            

            this.level = level;

            // With no vertices the shape is the texture's size times scale, so a 64x32 texture at
            // scale 0.5 gives a 32x16 rectangle.
            if (verts == null || verts.Count < 1)
            {
                body = BodyFactory.Instance.CreateRectangleBody(level.PhysicsSim, back.Width*scale, back.Height*scale, 1f);
                geom = GeomFactory.Instance.CreateRectangleGeom(level.PhysicsSim, body, back.Width * scale, back.Height * scale);
            }
            else
            {
                body = BodyFactory.Instance.CreatePolygonBody(level.PhysicsSim, verts, 1f);
                geom = GeomFactory.Instance.CreatePolygonGeom(level.PhysicsSim, body, verts, 0f);
            }


            body.IsStatic = true;
            body.Rotation = rotation;
            // Tagging the geom with this trap lets other collision handlers recognise it through
            // g2.Tag.
            geom.Tag = this;

            geom.CollisionCategories = CollisionCategory.Cat2;
            geom.CollidesWith = CollisionCategory.Cat1 | CollisionCategory.Cat4;


            geom.OnCollision += HandleCollision;

            Origin = new Vector2(back.Width / 2, back.Height / 2);
            body.Position = position;
            // Unit vector for the rotation, with y pointing down the screen: rotation 0 gives (0,
            // -1), straight up, and a quarter turn (about 1.5708) gives (1, 0).
            Direction = new Vector2((float)Math.Sin(Rotation), -(float)Math.Cos(Rotation));
        }

        private bool HandleCollision(Geom g1, Geom g2, ContactList contactList)
        {
            if (g2.Tag is Player)
            {
                ((Player)g2.Tag).Kill();
            }
            return true;
        }

        public void Draw(SpriteBatch spritebatch)
        {
            // With no braces, only the shadow draw is conditional. The main texture below is
            // always drawn, and because it comes after the shadow it appears on top.
            if (shadow != null)
                spritebatch.Draw(shadow,
                            body.Position,
                            null,
                            Color.White,
                            Rotation,
                            new Vector2(shadow.Width / 2, shadow.Height / 2),
                            Scale,
                            0,
                            0);
                

            spritebatch.Draw(back, 
                                       body.Position, 
                                       null, 
                                       Color.White, 
                                       Rotation,
                                       Origin,
                                       Scale,
                                       0,
                                       0);
        }
    }
}
