/*
 * A pickup that gives the player a coloured key. Its small circular geom is a sensor, so the
 * player passes through it. On contact the key's colour is added to the player's GateKeys, where
 * Gate looks for it, and Kill plays the pickup sound and removes the key from physics and the
 * drawable list. Draw renders an untinted shadow under a key tinted with its colour.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Dynamics;

using TestChamber.GameObjects;
using TestChamber.Levels;
using TestChamber.Interfaces;

namespace TestChamber
{
    public class Key : IDrawer
    {

        Texture2D texture;

        public Level Level;
        public Body Body;
        public Geom Geom;
        public Vector2 Origin;
        SoundEffect sf;
        Color color;
        Texture2D shadow;

        static string keySfx = "Sound Effects/key";
        static string key = "key";
        static string key_shadow = "key_shadow";

        public bool Visible { get; set; }

        public Key(Level level, Vector2 position, Color color, float rotation)
        {
            
            Level = level;
            this.color = color;
            Visible = true;
            Body = BodyFactory.Instance.CreateCircleBody(level.PhysicsSim, 12f, 1f);

            // The geom is a circle of radius 12, the same as the body, approximated with 6 edges.
            Geom = GeomFactory.Instance.CreateCircleGeom(level.PhysicsSim, Body, 12f, 6);
            Body.Position = position;
            Body.IsStatic = true;
            Body.Rotation = rotation;

            Geom.OnCollision += new CollisionEventHandler(HandleCollision);

            // As a sensor, the geom reports overlaps without pushing the player.
            Geom.IsSensor = true;
            
            sf = level.Content.Load<SoundEffect>(keySfx);
            texture = level.Content.Load<Texture2D>(key);

            shadow = level.Content.Load<Texture2D>(key_shadow);


            Origin = new Vector2(texture.Width / 2, texture.Height / 2);
    
        }

        

        private bool HandleCollision(Geom g1, Geom g2, ContactList contactList)
        {
            if (g2.Tag is Player)
            {
                Player p = (Player)g2.Tag;
                p.GateKeys.Add(color);
                Kill();
                // Returning false tells the physics engine not to resolve this contact; any other
                // geom gets true below.
                return false;
            }
            return true;
        }

        private void Kill()
        {
            
            sf.Play(.5f, 0f, 0f);
            Body.Enabled = false;
            Geom.CollisionEnabled = false;
            Body.Position = Vector2.Zero;
            Level.EntityManager.Drawables.Remove(this);
        }

        public void Draw(SpriteBatch sb)
        {
            sb.Draw(shadow, Body.Position, null, Color.White, Body.Rotation, new Vector2(shadow.Width/2, shadow.Height/2), 1f, 0, 0);
            // One key texture serves all colours because the tint comes from the colour passed to
            // Draw.
            sb.Draw(texture, Body.Position, null, color, Body.Rotation, Origin, 1, 0, 0);
        }
    }
}
