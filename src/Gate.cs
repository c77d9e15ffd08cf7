/*
 * A coloured barrier that blocks the player until they touch it while holding a key of the same
 * colour. The constructor creates a static polygon body and geom in the level's physics
 * simulation, loads the back sprite, the lock texture and the unlock sound, and hooks the
 * collision event. When the colours match, HandleCollision takes that key out of the player's
 * GateKeys, and Kill removes the gate from physics and drawing.
 */
using System;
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
using TestChamber.Graphics;

namespace TestChamber
{
    public class Gate : IDrawer
    {
        Level Level;

        Sprite Sprite;
        Body Body;
        Geom Geom;

        /// <summary>
        /// Colour of the key needed to open this gate; it also tints the lock drawn on top.
        /// </summary>
        Color color;

        SoundEffect sf;

        Texture2D gateLock;

        static string gate_back = "gate_back";
        static string gate_front = "gate_front";

        static string unlock = "Sound Effects/unlock";

        public bool Visible { get; set; }

        public Gate(Level level, Vector2 position, Color color, float rotation, Vertices verts)
        {
            Level = level;
            this.color = color;
            Body = BodyFactory.Instance.CreatePolygonBody(level.PhysicsSim, verts, 1f);
            Geom = GeomFactory.Instance.CreatePolygonGeom(level.PhysicsSim, Body, verts, 10.0f);

            Body.IsStatic = true;
            Body.Position = position;
            Body.Rotation = rotation;

            Geom.OnCollision += new CollisionEventHandler(HandleCollision);

            Sprite = new Sprite(level.Content.Load<Texture2D>(gate_back), Vector2.One, null);

            gateLock = level.Content.Load<Texture2D>(gate_front);

            sf = level.Content.Load<SoundEffect>(unlock);
        }

        public bool HandleCollision(Geom g1, Geom g2, ContactList contactList)
        {
            if (g2.Tag is Player)
            {
                Player p = (Player)g2.Tag;
                // Without a matching colour nothing changes and true is returned, so the gate
                // stays solid.
                if (p.GateKeys.Contains(color))
                {
                    p.GateKeys.Remove(color);
                    Kill();
                }
            }
            

            return true;
        }

        private void Kill()
        {
            sf.Play(.7f, 0f, 0f);
           // The body and geom are disabled and moved to the origin, then the gate is removed from
           // the level's Drawables so it no longer appears.
           Body.Enabled = false;
           Geom.CollisionEnabled = false;
           Body.Position = Vector2.Zero;
           Level.EntityManager.Drawables.Remove(this);
        }

        public void Draw(SpriteBatch sb)
        {
            sb.Draw(Sprite.Texture, Body.Position, Sprite.SourceRectangle, Color.White, Body.Rotation, Sprite.Origin, Sprite.Scale, 0, 0);
            // The lock is drawn upright whatever the gate's rotation, centred on the body and
            // tinted with the gate colour.
            sb.Draw(gateLock, Body.Position, null, color, 0f, new Vector2(gateLock.Width / 2, gateLock.Height / 2), 1f, 0, 0);
        }


    }
}
