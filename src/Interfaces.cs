using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TestChamber.Interfaces
{
    /// <summary>
    /// Something the EntityManager draws each frame.
    /// </summary>
    public interface IDrawer
    {
        bool Visible { get; set; }
        void Draw(SpriteBatch sb);
    }

    /// <summary>
    /// Something the EntityManager updates each frame and deactivates when the chamber ends.
    /// </summary>
    public interface IUpdater
    {
        bool Enabled { get; set; }
        void Update(GameTime gameTime);
        void Deactivate();
    }
}
