/*
 * A collectible orb that adds time to the level. Its size chooses the textures, the pickup sound
 * and the circle radius: 8 for Small and 12 for Large. When the player touches it, HandleCollision
 * adds 1 or 3 through Level.AddTime and queues a matching message on the HUD. Kill then plays the
 * sound and removes the orb from physics and drawing. Draw pulses a bright overlay on top of the
 * orb by fading its alpha up and down.
 */
using System.Collections.Generic;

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
using TestChamber.Graphics;



namespace TestChamber
{
    public class TimeOrb : IDrawer
    {
        public enum OrbSize { Small, Large, };

        Level Level;
        Body Body;
        Geom Geom;
        Sprite Sprite;

        OrbSize Size;

        /// <summary>
        /// Alpha changes by this much per Draw call, so going from 0 to 1 takes 40 calls and one
        /// full pulse, up and back down, takes 80.
        /// </summary>
        readonly float highlightRate = .025f;

        static string timeOrbSmall = "timeOrb_small";
        static string timeOrbSmallBright = "timeOrb_small_bright";
        static string timeOrbSmallShadow = "timeOrb_small_shadow";
        static string timeOrbSmallSfx = "Sound Effects/timeorb_small";

        static string timeOrbLarge = "timeOrb_large";
        static string timeOrbLargeBright = "timeOrb_large_bright";
        static string timeOrbLargeShadow = "timeOrb_large_shadow";
        static string timeOrbLargeSfx = "Sound Effects/timeorb_large";

        SoundEffect sfxGet;
        Texture2D shadow;
        Texture2D brightTexture;
        /// <summary>
        /// highlightAlpha and decrease keep the pulse state between Draw calls; decrease is true
        /// while the overlay fades out.
        /// </summary>
        float highlightAlpha;
        bool decrease;

        public bool Visible { get; set; }
        public TimeOrb(Level level, Vector2 position, OrbSize size)
        {

            Level = level;
            Size = size;

            // Every size other than Small falls into the else branch and gets the large assets and
            // radius.
            if (size == OrbSize.Small)
            {
                Sprite = new Sprite(level.Content.Load<Texture2D>(timeOrbSmall), Vector2.One, null);
                brightTexture = level.Content.Load<Texture2D>(timeOrbSmallBright);

                shadow = level.Content.Load<Texture2D>(timeOrbSmallShadow);


                sfxGet = level.Content.Load<SoundEffect>(timeOrbSmallSfx);

                Body = BodyFactory.Instance.CreateCircleBody(level.PhysicsSim, 8f, 1f);
                Geom = GeomFactory.Instance.CreateCircleGeom(level.PhysicsSim, Body, 8f, 10);
            }
            else
            {
                Sprite = new Sprite(level.Content.Load<Texture2D>(timeOrbLarge), Vector2.One, null);
                brightTexture = level.Content.Load<Texture2D>(timeOrbLargeBright);

                shadow = level.Content.Load<Texture2D>(timeOrbLargeShadow);

                sfxGet = level.Content.Load<SoundEffect>(timeOrbLargeSfx);

                Body = BodyFactory.Instance.CreateCircleBody(level.PhysicsSim, 12f, 1f);
                Geom = GeomFactory.Instance.CreateCircleGeom(level.PhysicsSim, Body, 12f, 10);
            }
           
            // The orb is never rotated, so all its textures are drawn at angle 0.
            Body.IsStatic = true;
            Body.Position = position;

            Geom.OnCollision += new CollisionEventHandler(HandleCollision);

            Geom.CollisionCategories = CollisionCategory.Cat2;
            Geom.CollidesWith = CollisionCategory.Cat1 | CollisionCategory.Cat4;
        }

        private void Kill()
        {
            sfxGet.Play(.4f, 0f, 0f);
            Body.Enabled = false;
            Geom.CollisionEnabled = false;
            Body.Position = Vector2.Zero;
            Level.EntityManager.Drawables.Remove(this);
        }

        public bool HandleCollision(Geom g1, Geom g2, ContactList contactList)
        {
            if (g2.Tag is Player)
            {
                if (Size == OrbSize.Small)
                {
                    Level.AddTime(1f);
                    // The first argument tells TimeOrbMessage which orb size was collected: false
                    // here, true for a large orb.
                    Level.Hud.TimeOrbMessages.Add(new TimeOrbMessage(false, Body.Position, Level));
                }
                else
                {
                    Level.AddTime(3f);
                    Level.Hud.TimeOrbMessages.Add(new TimeOrbMessage(true, Body.Position, Level));
                }


                Kill();
                return false;
            }

            // Returning false in both paths means the engine never resolves contacts with the orb,
            // so it pushes nothing and only reacts to the player.
            return false;
        }

        public void Draw(SpriteBatch sb)
        {
            sb.Draw(shadow, Body.Position, null, Color.White, 0f, new Vector2(shadow.Width / 2, shadow.Height / 2), 1f, 0, 1);

            sb.Draw(        Sprite.Texture, 
                            Body.Position, 
                            null, 
                            Color.White, 
                            0f,
                            new Vector2(Sprite.Texture.Width/2, Sprite.Texture.Height/2), 
                            Sprite.Scale, 
                            0, 
                            1);



            // The pulse advances in Draw rather than in an update, so its speed depends on how
            // often the orb is drawn.
            if (decrease)
            {
                highlightAlpha -= highlightRate;
                // Clamping at each end keeps alpha within 0 to 1 before the direction flips.
                if (highlightAlpha <= 0f)
                {
                    decrease = false;
                    highlightAlpha = 0f;
                }
            }
            else
            {
                highlightAlpha += highlightRate;
                if (highlightAlpha >= 1.0f)
                {
                    decrease = true;
                    highlightAlpha = 1f;
                }
            }

            // Multiplying white by the alpha scales all four channels, which fades the bright
            // overlay in and out over the normal sprite.
            sb.Draw(brightTexture, Body.Position, null, Color.White * highlightAlpha, 0f, new Vector2(brightTexture.Width / 2, brightTexture.Height / 2), 1f, 0, 1);


        }
    }
}
