/*
 * A spiked ball that patrols a loop of waypoints, spins on screen and kills the player on contact.
 * The body is static, and Update moves it by writing its position directly, a fixed step per call
 * toward the current node. Update also drives a looped spin sound whose volume falls off with
 * distance from the player. Deactivate stops and disposes that sound, after which Update returns
 * at once.
 */
using System;

using TestChamber.GameObjects;
using TestChamber.Levels;
using TestChamber.Interfaces;
using TestChamber.Graphics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;

namespace TestChamber
{
    public class SpikeBall : IDrawer, IUpdater
    {
        Level Level;

        Sprite Sprite;
        Body Body;
        Geom Geom;

        /// <summary>
        /// Distance moved toward the target node on each Update call.
        /// </summary>
        float speed;
        /// <summary>
        /// Drawing angle in radians, kept apart from the body's rotation; Update adds 0.32 per
        /// call.
        /// </summary>
        float spin;
        Vector2[] Nodes;
        int targetNode;

        SoundEffect sfxSpin;
        SoundEffectInstance sfxiSpin;

        static string spikeBallshadow = "spikeBall_shadow";
        static string spikeBall = "spikeBall";
        Texture2D shadow;

        static string spikeBallSfx = "Sound Effects/spikeball";
        public bool Visible { get; set; }
        public bool Enabled { get; set; }
        public SpikeBall(Level level, Vector2 position, float rotation, Vertices verts, Vector2[] nodes, float speed, float spin)
        {
            Level = level;
            Body = BodyFactory.Instance.CreateCircleBody(level.PhysicsSim, 32f, 1f);

            Geom = GeomFactory.Instance.CreateCircleGeom(level.PhysicsSim, Body, 32f, 12);
            Body.IsStatic = true;
            Body.Position = position;
            Body.Rotation = rotation;

            Geom.OnCollision += new CollisionEventHandler(HandleCollision);

            Geom.CollisionCategories = CollisionCategory.Cat2;
            Geom.CollidesWith = CollisionCategory.Cat1 | CollisionCategory.Cat4;

            Sprite = new Sprite(level.Content.Load<Texture2D>(spikeBall), Vector2.One, null);
            shadow = level.Content.Load<Texture2D>(spikeBallshadow);

            sfxSpin = level.Content.Load<SoundEffect>(spikeBallSfx);
            sfxiSpin = sfxSpin.CreateInstance();
            sfxiSpin.IsLooped = true;
            // Silent until Update sets the volume from the distance, so a far ball starts quiet.
            sfxiSpin.Volume = 0;

            this.speed = speed;
            this.spin = .36f;
            Body.LinearDragCoefficient = 4f;

            Nodes = nodes;
            targetNode = 0;
         

        }

        public void Deactivate()
        {
            if (sfxiSpin != null)
            {
                sfxiSpin.Stop();
                sfxiSpin.Dispose();
            }
        }

        public void Update(GameTime gameTime)
        {
            if (sfxiSpin != null && sfxiSpin.IsDisposed)
                return;

            float distance = Vector2.Distance(Level.Player.body.Position, Body.Position);
            // Volume falls off linearly over 140 units: at distance 70 it is 0.5, and at 140 or
            // more it is 0 after the clamp below.
            float volume = 1f - (distance / 140f);

            
            // While the sound is not playing it is started and the volume is left unchanged; once
            // it is playing, each later call sets the volume.
            if (sfxiSpin == null || sfxiSpin.State != SoundState.Playing)
                sfxiSpin.Play();
            else
            {
                if (volume < 0)
                    volume = 0;

                sfxiSpin.Volume = volume;
            }
                
           


            if (Nodes.Length > 0)
            {
                // Fixed-size steps rarely land exactly on a node, so coming within 2.5 units
                // counts as reaching it.
                if (Vector2.Distance(Body.Position, Nodes[targetNode]) > 2.5f)
                {
                    Vector2 dir = new Vector2();
                    dir.X = Nodes[targetNode].X - Body.Position.X;
                    dir.Y = Nodes[targetNode].Y - Body.Position.Y;
                    dir.Normalize();
                    // Normalising first makes each step exactly speed long, however far away the
                    // node is.
                    Body.Position = Body.Position + (dir * speed);
                }
                else
                {
                    // Reaching a node only advances the index, so the ball holds still for that
                    // one call; with three nodes the targets run 0, 1, 2, 0 and so on.
                    if (targetNode == Nodes.Length - 1)
                        targetNode = 0;
                    else
                        targetNode++;
                }
            }

            spin += .32f;
        }

        public bool HandleCollision(Geom g1, Geom g2, ContactList contactList)
        {
            if (g2.Tag is Player)
                ((Player)g2.Tag).Kill();

            return true;
        }


        public void Draw(SpriteBatch sb)
        {
            // The shadow and the ball share the spin angle, each centred on its own texture.
            sb.Draw(shadow, Body.Position, null, Color.White, spin, new Vector2(shadow.Width / 2, shadow.Height / 2), Sprite.Scale, 0, 0);

            sb.Draw(       Sprite.Texture,  
                            Body.Position, 
                            Sprite.SourceRectangle, 
                            Color.White, 
                            spin,
                            Sprite.Origin,
                            Sprite.Scale,
                            0,
                            0);

            

        }

       
    }
}
