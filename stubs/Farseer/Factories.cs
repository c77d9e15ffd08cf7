// Stand-in for Farseer Physics 2 (BodyFactory, GeomFactory): make bodies and geoms and add them
// to the simulator.
using System;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;

namespace FarseerGames.FarseerPhysics.Factories
{
    public class BodyFactory
    {
        public static readonly BodyFactory Instance = new BodyFactory();

        public Body CreatePolygonBody(PhysicsSimulator sim, Vertices vertices, float mass)
        {
            return CreateBody(sim, mass);
        }

        public Body CreateRectangleBody(PhysicsSimulator sim, float width, float height, float mass)
        {
            return CreateBody(sim, mass);
        }

        public Body CreateCircleBody(PhysicsSimulator sim, float radius, float mass)
        {
            return CreateBody(sim, mass);
        }

        /// <summary>
        /// The three public body methods pass only the mass on here, and their shape arguments go
        /// unused. Farseer also uses the shape to derive the body's moment of inertia, while this
        /// stub body has no rotational inertia at all.
        /// </summary>
        static Body CreateBody(PhysicsSimulator sim, float mass)
        {
            Body body = new Body();
            body.Mass = mass;
            sim.Bodies.Add(body);
            return body;
        }
    }

    /// <summary>
    /// The collision grid size of Farseer's narrow phase is accepted and ignored.
    /// </summary>
    public class GeomFactory
    {
        public static readonly GeomFactory Instance = new GeomFactory();

        public Geom CreatePolygonGeom(PhysicsSimulator sim, Body body, Vertices vertices, float collisionGridSize)
        {
            return CreateGeom(sim, body, new Vertices(vertices.ToArray()));
        }

        public Geom CreateRectangleGeom(PhysicsSimulator sim, Body body, float width, float height)
        {
            float x = width / 2, y = height / 2;
            return CreateGeom(sim, body, new Vertices(new Vector2[] { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) }));
        }

        public Geom CreateRectangleGeom(PhysicsSimulator sim, Body body, float width, float height, float collisionGridSize)
        {
            return CreateRectangleGeom(sim, body, width, height);
        }

        /// <summary>
        /// The circle is a regular polygon with the given number of edges.
        /// </summary>
        public Geom CreateCircleGeom(PhysicsSimulator sim, Body body, float radius, int edges)
        {
            Vertices vertices = new Vertices();
            for (int i = 0; i < edges; i++)
            {
                double angle = MathHelper.TwoPi * i / edges;
                vertices.Add(new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * radius);
            }
            return CreateGeom(sim, body, vertices);
        }

        static Geom CreateGeom(PhysicsSimulator sim, Body body, Vertices vertices)
        {
            Geom geom = new Geom(body, vertices);
            sim.Geoms.Add(geom);
            return geom;
        }
    }
}
