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
        None = 0,
        Cat1 = 1, Cat2 = 1 << 1, Cat3 = 1 << 2, Cat4 = 1 << 3, Cat5 = 1 << 4, Cat6 = 1 << 5, Cat7 = 1 << 6, Cat8 = 1 << 7,
        Cat9 = 1 << 8, Cat10 = 1 << 9, Cat11 = 1 << 10, Cat12 = 1 << 11, Cat13 = 1 << 12, Cat14 = 1 << 13, Cat15 = 1 << 14,
        Cat16 = 1 << 15, Cat17 = 1 << 16, Cat18 = 1 << 17, Cat19 = 1 << 18, Cat20 = 1 << 19, Cat21 = 1 << 20, Cat22 = 1 << 21,
        Cat23 = 1 << 22, Cat24 = 1 << 23, Cat25 = 1 << 24, Cat26 = 1 << 25, Cat27 = 1 << 26, Cat28 = 1 << 27, Cat29 = 1 << 28,
        Cat30 = 1 << 29, Cat31 = 1 << 30,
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
