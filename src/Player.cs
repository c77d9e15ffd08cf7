/*
 * Steers the player's ball by applying force from the stick and keys together, turning its facing
 * gradually toward the push and firing a boost impulse along that facing. Update counts down the
 * boost cooldown and records the trail that DrawPath renders. LoadContent builds a new physics
 * body for each chamber, and Kill ends the chamber through the level's state.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using TestChamber.GameStateManagement;
using TestChamber.Levels;

namespace TestChamber.GameObjects
{
    /// <summary>
    /// The ball the player steers: a dynamic circle pushed by the stick or keys, with a boost.
    /// Lives and score last the whole game; LoadContent puts it back at each chamber's start.
    /// </summary>
    public class Player
    {
        public enum PlayerState { Alive, Dead }

        const float radius = 16f;
        const float moveForce = 1800f;      // with drag 4 and mass 1: top speed about 450 px/s
        const float drag = 4f;
        const float boostImpulse = 400f;
        const float boostCoolDown = 1f;     // seconds
        const float pathSpacing = 8f;       // pixels between path dots
        /// <summary>
        /// Once the trail holds 300 dots the oldest is dropped, so at 8-pixel spacing it covers
        /// roughly the last 2400 pixels travelled.
        /// </summary>
        const int maxPathPoints = 300;

        Level level;
        Geom geom;
        Texture2D shadow, dot;
        Vector2 shadowOrigin;
        float boostTimer;
        List<Vector2> path = new List<Vector2>();

        public Body body;
        public PlayerState State;
        public int Lives;
        public int Score { get; set; }
        public string ScoreString;
        public string LivesString;
        public Texture2D Texture;
        public Vector2 origin;
        public float orientation;
        public bool showActionButton;
        public List<Color> GateKeys = new List<Color>();

        public Player(Level level)
        {
            this.level = level;
            // Hardcore starts with no spare lives; every other mode starts with three.
            Lives = GlobalShare.GameType == GameType.Hardcore ? 0 : 3;
            Score = 0;
            UpdateStrings();
        }

        public void LoadContent(Vector2 spawn)
        {
            // Each call makes a new body and geom in the level's simulator, with mass 1 and the
            // circle approximated by 12 vertices.
            body = BodyFactory.Instance.CreateCircleBody(level.PhysicsSim, radius, 1f);
            geom = GeomFactory.Instance.CreateCircleGeom(level.PhysicsSim, body, radius, 12);
            // Tagging the geom with this Player is how hazards such as Projectile recognise it in
            // their collision handlers and call Kill.
            geom.Tag = this;
            geom.CollisionCategories = CollisionCategory.Cat1;
            body.Position = spawn;
            body.LinearDragCoefficient = drag;

            State = PlayerState.Alive;
            GateKeys.Clear();
            path.Clear();
            boostTimer = 0;
            showActionButton = true;
            UpdateStrings();

            Texture = level.Content.Load<Texture2D>("player");
            shadow = level.Content.Load<Texture2D>("player_shadow");
            dot = level.Content.Load<Texture2D>("whitePixel");
            origin = new Vector2(Texture.Width / 2, Texture.Height / 2);
            shadowOrigin = new Vector2(shadow.Width / 2, shadow.Height / 2);
        }

        public void HandleInput(InputState input)
        {
            // Reads only the controlling player's input slots, so ControllingPlayer must have a
            // value here.
            int i = (int)level.GamePlayScreen.ControllingPlayer.Value;
            KeyboardState keys = input.CurrentKeyboardStates[i];
            KeyboardState lastKeys = input.LastKeyboardStates[i];
            GamePadState pad = input.CurrentGamePadStates[i];
            GamePadState lastPad = input.LastGamePadStates[i];

            // The stick's Y points up; the screen's points down.
            Vector2 dir = new Vector2(pad.ThumbSticks.Left.X, -pad.ThumbSticks.Left.Y);
            if (keys.IsKeyDown(Keys.Left) || keys.IsKeyDown(Keys.A)) dir.X -= 1;
            if (keys.IsKeyDown(Keys.Right) || keys.IsKeyDown(Keys.D)) dir.X += 1;
            if (keys.IsKeyDown(Keys.Up) || keys.IsKeyDown(Keys.W)) dir.Y -= 1;
            if (keys.IsKeyDown(Keys.Down) || keys.IsKeyDown(Keys.S)) dir.Y += 1;
            // Keys add to the stick, so the sum can exceed length one: A plus W gives (-1, -1),
            // which becomes about (-0.71, -0.71), while a half-tilted stick keeps half strength.
            if (dir.LengthSquared() > 1) dir.Normalize();

            if (dir != Vector2.Zero)
            {
                body.ApplyForce(dir * moveForce);
                float target = (float)Math.Atan2(dir.Y, dir.X);
                // Moves a quarter of the way along the shorter arc: from 3.0 toward -3.0 the
                // wrapped gap is about 0.28, giving about 3.07 instead of swinging back.
                orientation = MathHelper.WrapAngle(orientation + MathHelper.WrapAngle(target - orientation) * .25f);
            }

            // Edge-triggered: a button counts only on the frame it goes from up to down, so
            // holding it fires one boost.
            bool boost = (pad.Buttons.A == ButtonState.Pressed && lastPad.Buttons.A == ButtonState.Released)
                || (keys.IsKeyDown(Keys.Space) && lastKeys.IsKeyUp(Keys.Space))
                || (keys.IsKeyDown(Keys.LeftControl) && lastKeys.IsKeyUp(Keys.LeftControl))
                || (keys.IsKeyDown(Keys.RightControl) && lastKeys.IsKeyUp(Keys.RightControl));

            if (boost && boostTimer <= 0)
            {
                // The impulse follows the ball's facing, not the current input, and with mass 1
                // adds about 400 px/s in that direction.
                body.ApplyImpulse(new Vector2((float)Math.Cos(orientation), (float)Math.Sin(orientation)) * boostImpulse);
                boostTimer = boostCoolDown;
                showActionButton = false;
            }
        }

        public void Update(GameTime gameTime)
        {
            if (boostTimer > 0) boostTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Recomputed every frame from the timer, so the prompt reappears the frame the
            // one-second cooldown runs out.
            showActionButton = boostTimer <= 0;

            // A dot is added only after the ball has moved at least 8 pixels from the last one, so
            // standing still adds none.
            if (path.Count == 0 || Vector2.Distance(path[path.Count - 1], body.Position) >= pathSpacing)
            {
                path.Add(body.Position);
                if (path.Count > maxPathPoints) path.RemoveAt(0);
            }
        }

        /// <summary>
        /// Called where Lives can change (and at each chamber's start, after the tally), not every
        /// frame, so play makes no garbage strings.
        /// </summary>
        void UpdateStrings()
        {
            // The HUD draws the "x" before the count itself.
            LivesString = Lives.ToString();
            ScoreString = Score.ToString();
        }

        /// <summary>
        /// Counts only while alive, so several hazards touching at once cost one life.
        /// </summary>
        public void Kill()
        {
            if (State != PlayerState.Alive) return;
            State = PlayerState.Dead;
            level.State = LevelState.Dead;
            if (GlobalShare.GameType == GameType.Standard || GlobalShare.GameType == GameType.Hardcore) Lives -= 1;
            UpdateStrings();
            body.LinearVelocity = Vector2.Zero;
        }

        public void Draw(SpriteBatch sb)
        {
            sb.Draw(shadow, body.Position, null, Color.White, orientation, shadowOrigin, 1f, SpriteEffects.None, 0);
            sb.Draw(Texture, body.Position, null, Color.White, orientation, origin, 1f, SpriteEffects.None, 0);
        }

        public void DrawPath(SpriteBatch sb)
        {
            // Each trail point becomes a 3x3 dot: a one-pixel texture scaled by 3 about its
            // centre, drawn black at 30 percent.
            foreach (Vector2 p in path)
                sb.Draw(dot, p, null, Color.Black * .3f, 0, new Vector2(.5f, .5f), 3f, SpriteEffects.None, 0);
        }
    }
}
