using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TestChamber.Interfaces;
using TestChamber.Levels;

namespace TestChamber
{
    /// <summary>
    /// Holds a chamber's walls, obstacles and pooled projectiles, and updates and draws them.
    /// </summary>
    public class EntityManager
    {
        Level level;
        List<Projectile> projectiles = new List<Projectile>();

        public List<IDrawer> Drawables = new List<IDrawer>();
        public List<IUpdater> Updateables = new List<IUpdater>();

        public EntityManager(Level level)
        {
            this.level = level;
        }

        /// <summary>
        /// Drops what the last chamber left and loads this chamber's walls and obstacles.
        /// </summary>
        public void LoadContent()
        {
            DeactiveUpdateables();
            Drawables.Clear();
            Updateables.Clear();
            projectiles.Clear();

            Collidable.Simulator = level.PhysicsSim;
            Loader.LoadCollidables(level);
            Loader.LoadObstacles(level);
        }

        public void Update(GameTime gameTime)
        {
            // Index loops, because the lists can change while they are walked.
            for (int i = 0; i < Updateables.Count; i++)
                Updateables[i].Update(gameTime);
            for (int i = 0; i < projectiles.Count; i++)
                if (projectiles[i].Active)
                    projectiles[i].Update(gameTime);
        }

        public void Draw(GameTime gameTime, SpriteBatch sb)
        {
            for (int i = 0; i < Drawables.Count; i++)
                Drawables[i].Draw(sb);
            for (int i = 0; i < projectiles.Count; i++)
                if (projectiles[i].Active)
                    projectiles[i].Draw(sb);
        }

        public void DeactiveUpdateables()
        {
            foreach (IUpdater u in Updateables)
                u.Deactivate();
        }

        /// <summary>
        /// Gives an idle projectile from the pool, or a new one added to it.
        /// </summary>
        public Projectile GetProjectile()
        {
            foreach (Projectile p in projectiles)
                if (!p.Active)
                    return p;
            Projectile projectile = new Projectile(level);
            projectiles.Add(projectile);
            return projectile;
        }
    }
}
