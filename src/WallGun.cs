/*
 * Wall turret that fires a projectile along its facing every fireRate seconds. A static rectangle
 * body in the level's physics simulation holds its position and rotation. Update counts time,
 * plays a distance-scaled shot sound and takes a projectile from the level's entity manager. Draw
 * renders the sprite at the body's transform.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using TestChamber.Interfaces;
using TestChamber.Graphics;
using TestChamber.Levels;

namespace TestChamber
{
    public class WallGun : IDrawer, IUpdater
    {
        private Level Level;
        private Sprite Sprite;
        private Body Body;
        private Geom Geom;
        /// <summary>
        /// Seconds between shots, compared against the accumulated elapsedTime.
        /// </summary>
        private float fireRate;
        private float elapsedTime;
        private float projectileSpeed;
        private SoundEffect sfx;
        private static string wallGun = "wallGun";
        private static string wallGunSfx = "Sound Effects/wallgun";

        public bool Visible { get; set; }
        public bool Enabled { get; set; }

        public WallGun(Level level, Vector2 position, float rotation, float fireRate, float projectileSpeed)
        {
            Level = level;
            Body = BodyFactory.Instance.CreateRectangleBody(level.PhysicsSim, 16, 11, 1);
            Geom = GeomFactory.Instance.CreateRectangleGeom(level.PhysicsSim, Body, 16, 11, 10);
            // Marking the body static keeps the simulation from moving the gun.
            Body.IsStatic = true;
            Body.Position = position;
            Body.Rotation = rotation;
            Sprite = new Sprite(level.Content.Load<Texture2D>(wallGun), Vector2.One, null);
            sfx = level.Content.Load<SoundEffect>(wallGunSfx);
            this.fireRate = fireRate;
            this.projectileSpeed = projectileSpeed;
        }

        public void Deactivate()
        {
        }

        public void Update(GameTime gameTime)
        {
            elapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
            
            if (elapsedTime >= fireRate)
            {
                CalculateVolume();
                // Resetting to zero rather than subtracting fireRate drops the leftover time, so
                // real intervals run slightly longer than fireRate.
                elapsedTime = 0f;
                Projectile projectile = Level.EntityManager.GetProjectile();
                // The shot direction is the body rotation offset by a quarter turn. The projectile
                // starts 10 units from the centre along it, beyond the 16 by 11 rectangle's
                // half-extents of 8 and 5.5.
                Vector2 dir = Utility.RadiansToVector2(Utility.WrapAngle(Body.Rotation - MathHelper.PiOver2));
                Vector2 pos = Body.Position + dir * 10f;
                projectile.Initialize(pos, dir * projectileSpeed, 1f);
            }
        }

        public void Draw(SpriteBatch sb)
        {
            sb.Draw(Sprite.Texture, Body.Position, Sprite.SourceRectangle, Color.White, Body.Rotation, Sprite.Origin, Sprite.Scale, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// Plays the shot only when the player is within 150 units. Volume falls linearly with
        /// distance and is capped at 0.4. At 120 units it is 1 - 0.8 = 0.2, at 30 units 0.8 is cut
        /// to 0.4, and past 150 units nothing plays.
        /// </summary>
        private void CalculateVolume()
        {
            float distance = (Vector2.Distance(Level.Player.body.Position, this.Body.Position));

            float maxDistance = 150f;

            if (distance <= maxDistance)
            {
                float volume = 1f - (distance / maxDistance);
                if (volume > .4f)
                    volume = .4f;
                sfx.Play(volume,0f,0f);
            }
        }
    }
}
