// Stand-in for Farseer Physics 2 (PhysicsSimulator): a small 2D world that moves dynamic bodies and
// resolves overlaps between convex polygon geoms with a separating-axis test.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;

namespace FarseerGames.FarseerPhysics
{
    public class PhysicsSimulator
    {
        internal List<Body> Bodies = new List<Body>();
        internal List<Geom> Geoms = new List<Geom>();
        Vector2 gravity;

        public PhysicsSimulator(Vector2 gravity)
        {
            this.gravity = gravity;
        }

        /// <summary>
        /// Removes every body and geom from the world.
        /// </summary>
        public void Clear()
        {
            Bodies.Clear();
            Geoms.Clear();
        }

        public void Update(float seconds)
        {
            // Copies, because collision handlers may change the world while it is stepped.
            foreach (Body body in Bodies.ToArray())
                body.Step(gravity, seconds);

            Geom[] geoms = Geoms.ToArray();
            for (int i = 0; i < geoms.Length; i++)
                for (int j = i + 1; j < geoms.Length; j++)
                    Collide(geoms[i], geoms[j]);
        }

        static bool CanMeet(Geom a, Geom b)
        {
            return a.CollisionEnabled && b.CollisionEnabled && a.Body.Enabled && b.Body.Enabled &&
                !(a.Body.IsStatic && b.Body.IsStatic) &&
                (a.CollidesWith & b.CollisionCategories) != 0 && (b.CollidesWith & a.CollisionCategories) != 0;
        }

        static void Collide(Geom a, Geom b)
        {
            if (!CanMeet(a, b))
                return;

            Vector2[] va = a.WorldVertices();
            Vector2[] vb = b.WorldVertices();
            Vector2 normal = Vector2.Zero;
            float depth = float.MaxValue;
            if (!FindAxis(va, vb, ref normal, ref depth) || !FindAxis(vb, va, ref normal, ref depth))
                return;

            // The normal points from a to b.
            if (Vector2.Dot(Centre(vb) - Centre(va), normal) < 0)
                normal = -normal;

            ContactList contacts = new ContactList();
            bool resolve = CallHandlers(a, b, contacts);
            resolve &= CallHandlers(b, a, contacts);

            if (!resolve || a.IsSensor || b.IsSensor || !CanMeet(a, b))
                return;

            if (a.Body.IsStatic)
                PushOut(b.Body, normal, depth);
            else if (b.Body.IsStatic)
                PushOut(a.Body, -normal, depth);
            else
            {
                PushOut(b.Body, normal, depth / 2);
                PushOut(a.Body, -normal, depth / 2);
            }
        }

        /// <summary>
        /// Calls every handler on the geom; true only when all of them return true.
        /// </summary>
        static bool CallHandlers(Geom geom, Geom other, ContactList contacts)
        {
            bool result = true;
            if (geom.OnCollision != null)
                foreach (CollisionEventHandler handler in geom.OnCollision.GetInvocationList())
                    result &= handler(geom, other, contacts);
            return result;
        }

        /// <summary>
        /// Moves the body along the normal and removes its velocity against that normal.
        /// </summary>
        static void PushOut(Body body, Vector2 normal, float depth)
        {
            body.Position += normal * depth;
            float into = Vector2.Dot(body.LinearVelocity, normal);
            if (into < 0)
                body.LinearVelocity -= normal * into;
        }

        /// <summary>
        /// Tests the edge normals of polygon p; false when one of them separates p and q, otherwise
        /// keeps the axis of least overlap.
        /// </summary>
        static bool FindAxis(Vector2[] p, Vector2[] q, ref Vector2 normal, ref float depth)
        {
            for (int i = 0; i < p.Length; i++)
            {
                Vector2 edge = p[(i + 1) % p.Length] - p[i];
                Vector2 axis = new Vector2(-edge.Y, edge.X);
                if (axis == Vector2.Zero)
                    continue;
                axis.Normalize();

                float minP, maxP, minQ, maxQ;
                Project(p, axis, out minP, out maxP);
                Project(q, axis, out minQ, out maxQ);
                float overlap = Math.Min(maxP - minQ, maxQ - minP);
                if (overlap <= 0)
                    return false;
                if (overlap < depth)
                {
                    depth = overlap;
                    normal = axis;
                }
            }
            return true;
        }

        static void Project(Vector2[] points, Vector2 axis, out float min, out float max)
        {
            min = float.MaxValue;
            max = float.MinValue;
            foreach (Vector2 point in points)
            {
                float d = Vector2.Dot(point, axis);
                min = Math.Min(min, d);
                max = Math.Max(max, d);
            }
        }

        static Vector2 Centre(Vector2[] points)
        {
            Vector2 sum = Vector2.Zero;
            foreach (Vector2 point in points)
                sum += point;
            return sum / points.Length;
        }
    }
}
