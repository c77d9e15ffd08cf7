using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Dynamics;

namespace TestChamber
{
    /// <summary>
    /// Follows a body and gives the matrix that puts the camera position at the screen centre.
    /// </summary>
    public class Camera2D
    {
        Vector2 viewSize;
        Vector2 position;
        float limit;

        public Body TrackingBody;

        public Camera2D(Vector2 viewSize, Vector2 position, float limit)
        {
            this.viewSize = viewSize;
            this.limit = limit;
            SetPosition(position);
        }

        public Matrix CameraMatrix
        {
            get { return Matrix.CreateTranslation(-position.X + viewSize.X / 2, -position.Y + viewSize.Y / 2, 0); }
        }

        public void Update()
        {
            SetPosition(TrackingBody.Position);
        }

        /// <summary>
        /// Moves the camera, keeping each coordinate within plus or minus the limit.
        /// </summary>
        public void SetPosition(Vector2 position)
        {
            this.position = Vector2.Clamp(position, new Vector2(-limit), new Vector2(limit));
        }

        public Vector2 WorldToScreen(Vector2 v)
        {
            return Vector2.Transform(v, CameraMatrix);
        }
    }
}
