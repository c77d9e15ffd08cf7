/*
 * Runs a static floor spike trap that switches on a timer between lowered and raised, and kills
 * the player on contact only while raised. The constructor loads both textures, a shadow and two
 * sounds from the level's content. It then builds a static polygon body and geometry in the
 * level's physics simulation and hooks HandleCollision to it. Update counts seconds and flips
 * isActive, playing a sound whose volume falls with the player's distance. HandleCollision and
 * Draw both read isActive, so the kill check and the drawn texture match the state set by the last
 * Update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

using TestChamber.Interfaces;
using TestChamber.Levels;
using TestChamber.Graphics;

using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;

using TestChamber.GameObjects;

namespace TestChamber
{
    public class FloorSpikes: IDrawer, IUpdater 
    {
        Level Level;

        Body Body;
        Geom Geom;
        Sprite sprite;

        Texture2D textureDown;
        Texture2D textureUp;
        Texture2D shadow;

        SoundEffect sfxUp;
        SoundEffect sfxDown;

        /// <summary>
        /// True while the spikes are raised; it starts false, so a new trap first waits timeDown
        /// seconds before rising.
        /// </summary>
        bool isActive = false;
        float timeUp = 0f;
        float timeDown = 0f;

        /// <summary>
        /// Seconds spent in the current state; reset to zero on each switch, so any overshoot in
        /// the frame that crossed the limit is dropped, e.g. with timeDown 2 and half-second frames
        /// the spikes rise on the fourth frame.
        /// </summary>
        float elapsedTime = 0f;

        public bool Visible { get; set; }
        public bool Enabled { get; set; }

        static string floorSpikesDown = "floorSpikesDown";
        static string floorSpikesUp = "floorSpikesUp";
        static string floorSpikesShadow = "floorSpikes_shadow";
        static string floorSpikesUpSfx = "Sound Effects/spikes_up";
        static string floorSpikesDownSfx = "Sound Effects/spikes_down";
        public FloorSpikes(Level level, Vector2 position, float timeUp, float timeDown, Vertices verts)
        {
            this.Level = level;

            this.timeUp = timeUp;
            this.timeDown = timeDown;
                        
            textureDown = level.Content.Load<Texture2D>(floorSpikesDown);
            textureUp = level.Content.Load<Texture2D>(floorSpikesUp);
            shadow = level.Content.Load<Texture2D>(floorSpikesShadow);

            sfxUp = level.Content.Load<SoundEffect>(floorSpikesUpSfx);
            sfxDown = level.Content.Load<SoundEffect>(floorSpikesDownSfx);
            sprite = new Sprite(textureDown, Vector2.One, null);

            Body = BodyFactory.Instance.CreatePolygonBody(level.PhysicsSim, verts, 1);
            Geom = GeomFactory.Instance.CreatePolygonGeom(level.PhysicsSim, Body, verts, 0);

            Body.IsStatic = true;
            Body.Position = position;

            Geom.OnCollision += new CollisionEventHandler(HandleCollision);
            // The trap's geometry is in category 2 and reports contacts only with geometries in
            // categories 1 or 4.
            Geom.CollisionCategories = CollisionCategory.Cat2;
            Geom.CollidesWith = CollisionCategory.Cat1 | CollisionCategory.Cat4;
        }

        public void Deactivate()
        {
            
        }

        public void Update(GameTime gameTime)
        {
            elapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (isActive)
            {
                if (elapsedTime >= timeUp)
                {
                    isActive = false;
                    elapsedTime = 0;
                    PlaySoundEffect(sfxDown);
                }
            }
            else
            {
                if (elapsedTime >= timeDown)
                {
                    isActive = true;
                    elapsedTime = 0;
                    PlaySoundEffect(sfxUp);
                }
            }
        }

        void PlaySoundEffect(SoundEffect s)
        {
            // Volume falls linearly with distance to the player and no sound plays beyond 130
            // units; at 65 units it plays at 0.5, at exactly 130 at 0.
            float distance = Vector2.Distance(Level.Player.body.Position, Body.Position);

            float neededDistance = 130f;

            if (distance <= neededDistance)
            {
                float volume = 1f - (distance / neededDistance);

                s.Play(volume, 0, 0);
            }
        }

        public bool HandleCollision(Geom g1, Geom g2, ContactList contactList)
        {
            bool handled = false;
            
            // Contacts while lowered are ignored; a raised trap kills only when the player is the
            // second geometry of the pair, and the method returns false in every case.
            if (isActive)
            {
                // player collided
                if (g2.Tag is Player)
                    ((Player)g2.Tag).Kill();
            }

            return handled;
        }

        public void Draw(SpriteBatch sb)
        {
            sb.Draw(shadow, Body.Position, null, Color.White, 0f, new Vector2(44,39), 1f, SpriteEffects.None, 1f);

            // The sprite built from the lowered texture supplies the source rectangle and origin
            // for both states.
            if (isActive)
                sb.Draw(textureUp, Body.Position, sprite.SourceRectangle, Color.White, 0f, sprite.Origin, 1f, SpriteEffects.None, 0f);
            else
                sb.Draw(textureDown, Body.Position, sprite.SourceRectangle, Color.White, 0f, sprite.Origin, 1f, SpriteEffects.None, 0f);
        }
    }
}
