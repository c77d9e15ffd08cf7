// Stand-in for Farseer Physics 2 (Body): a point mass with position, rotation and velocity.
using System;
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Dynamics
{
    public class Body
    {
        public Vector2 Position;
        /// <summary>
        /// Radians; positive turns clockwise on screen, as SpriteBatch rotation does.
        /// </summary>
        public float Rotation;
        public Vector2 LinearVelocity;
        public float Mass = 1f;
        /// <summary>
        /// A static body never moves by itself; only setting Position moves it.
        /// </summary>
        public bool IsStatic;
        /// <summary>
        /// A disabled body is out of the world: it neither moves nor collides.
        /// </summary>
        public bool Enabled = true;
        public float LinearDragCoefficient = 0.001f;

        Vector2 force;

        public void ApplyForce(Vector2 force)
        {
            this.force += force;
        }

        public void ApplyImpulse(Vector2 impulse)
        {
            LinearVelocity += impulse / Mass;
        }

        internal void Step(Vector2 gravity, float seconds)
        {
            if (Enabled && !IsStatic)
            {
                LinearVelocity += (force / Mass + gravity) * seconds;
                // Drag is a force against the velocity, drag * velocity, capped so it only stops the body.
                LinearVelocity -= LinearVelocity * Math.Min(1f, LinearDragCoefficient * seconds / Mass);
                Position += LinearVelocity * seconds;
            }
            force = Vector2.Zero;
        }
    }
}
