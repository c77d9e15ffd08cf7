/*
 * A small sensor circle moves at a fixed velocity with no drag. It kills the player on contact,
 * and it deactivates on touching the player or a Collidable, or once its life timer runs out.
 * Initialize must run before Update, Draw or Deactivate, since those use the body it creates.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using TestChamber.GameObjects;
using TestChamber.Interfaces;
using TestChamber.Levels;

namespace TestChamber
{
    /// <summary>
    /// A wall gun's shot: a small sensor that kills the player and ends on a wall or when its life
    /// runs out. EntityManager pools them.
    /// </summary>
    public class Projectile : IDrawer, IUpdater
    {
        Level level;
        Body body;
        Geom geom;
        Texture2D texture;
        Vector2 origin;
        float life;

        public bool Active { get; private set; }
        public bool Visible { get; set; }
        public bool Enabled { get; set; }

        public Projectile(Level level)
        {
            this.level = level;
        }

        /// <summary>
        /// Makes a fresh body and geom each time, since the simulator is cleared between chambers.
        /// </summary>
        public void Initialize(Vector2 position, Vector2 velocity, float life)
        {
            body = BodyFactory.Instance.CreateCircleBody(level.PhysicsSim, 4f, 1f);
            geom = GeomFactory.Instance.CreateCircleGeom(level.PhysicsSim, body, 4f, 8);
            // As a sensor it reports contacts without pushing the player or bouncing off walls.
            geom.IsSensor = true;
            geom.CollisionCategories = CollisionCategory.Cat3;
            // Only Cat1, the player's category, is listed as a target on this geom's side.
            geom.CollidesWith = CollisionCategory.Cat1;
            geom.OnCollision += new CollisionEventHandler(HandleCollision);
            body.Position = position;
            body.LinearVelocity = velocity;
            body.LinearDragCoefficient = 0f;

            texture = level.Content.Load<Texture2D>("projectile");
            origin = new Vector2(texture.Width / 2, texture.Height / 2);
            this.life = life;
            Active = Visible = Enabled = true;
        }

        bool HandleCollision(Geom g1, Geom g2, ContactList contactList)
        {
            // The handler tells what was hit from the other geom's Tag, which Player sets to
            // itself.
            if (g2.Tag is Player)
            {
                ((Player)g2.Tag).Kill();
                Deactivate();
            }
            else if (g2.Tag is Collidable) Deactivate();
            return true;
        }

        public void Update(GameTime gameTime)
        {
            life -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            // life is in seconds: a shot given 2 lasts about two seconds of game time unless it
            // hits something first.
            if (life <= 0) Deactivate();
        }

        public void Deactivate()
        {
            // Disabling both body and geom stops it moving and colliding; calling this again only
            // repeats the same assignments.
            body.Enabled = false;
            geom.CollisionEnabled = false;
            Active = false;
        }

        public void Draw(SpriteBatch sb)
        {
            sb.Draw(texture, body.Position, null, Color.White, 0f, origin, 1f, SpriteEffects.None, 0f);
        }
    }
}
