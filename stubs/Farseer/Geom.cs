// Stand-in for Farseer Physics 2 (Geom, Vertices, ContactList, CollisionCategory,
// CollisionEventHandler): a convex polygon collision shape fixed to a body.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Dynamics;

namespace FarseerGames.FarseerPhysics.Collisions
{
    /// <summary>
    /// Called for each overlapping pair; returning false cancels the push-out.
    /// </summary>
    public delegate bool CollisionEventHandler(Geom geom1, Geom geom2, ContactList contactList);

    [Flags]
    public enum CollisionCategory
    {
        Cat1 = 1, Cat2 = 1 << 1, Cat3 = 1 << 2, Cat4 = 1 << 3,
        All = int.MaxValue
    }

    public class Vertices : List<Vector2>
    {
        public Vertices()
        {
        }

        public Vertices(Vector2[] vertices) : base(vertices)
        {
        }
    }

    /// <summary>
    /// Handed to collision handlers; the stand-in records no contact points.
    /// </summary>
    public class ContactList
    {
    }

    public class Geom
    {
        public Body Body;
        public object Tag;
        public CollisionCategory CollisionCategories = CollisionCategory.Cat1;
        public CollisionCategory CollidesWith = CollisionCategory.All;
        public CollisionEventHandler OnCollision;
        public bool CollisionEnabled = true;
        /// <summary>
        /// A sensor calls its handlers but is never pushed apart from anything.
        /// </summary>
        public bool IsSensor;

        Vertices localVertices;

        /// <summary>
        /// The vertices are a convex polygon in the body's frame.
        /// </summary>
        internal Geom(Body body, Vertices vertices)
        {
            Body = body;
            localVertices = vertices;
        }

        internal Vector2[] WorldVertices()
        {
            float cos = (float)Math.Cos(Body.Rotation);
            float sin = (float)Math.Sin(Body.Rotation);
            Vector2[] world = new Vector2[localVertices.Count];
            for (int i = 0; i < world.Length; i++)
            {
                Vector2 v = localVertices[i];
                world[i] = Body.Position + new Vector2(v.X * cos - v.Y * sin, v.X * sin + v.Y * cos);
            }
            return world;
        }
    }
}
