/*
 * Runs one playable chamber. A Level owns its own content manager, physics simulator, player,
 * entities, camera, HUD and score screen, and moves them through a LevelState machine. The
 * constructor builds the long-lived parts once. LoadContent resets the per-run timers and rebuilds
 * the camera and HUD, so the same Level is reused for each chamber and must be loaded before
 * Update or Draw. Update, HandleInput and Draw each branch on State, so a new state needs handling
 * in all three. StartScoring hands control to the ScoreScreen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using TestChamber.GameObjects;
using TestChamber.GameStateManagement;
using TestChamber.Graphics;

namespace TestChamber.Levels
{
    public class Level
    {
        public bool Debug = false;
        public GameplayScreen GamePlayScreen { get; set; }
        public PhysicsSimulator PhysicsSim { get; set; }
        public ContentManager Content { get; set; }

        public string Name;
        public string DisplayName;

        public int Index;
        public int Length;                  // Seconds
        /// <summary>
        /// Counts up only while Playing or Dead and is reset only by LoadContent. The score screen
        /// shows it as the completion time.
        /// </summary>
        public float ElapsedTime;
        /// <summary>
        /// Counts down from Length. AddTime caps it at 120, running out kills the player, and the
        /// score screen drains what is left into points.
        /// </summary>
        public float RemainingTime;

        /// <summary>
        /// Seconds spent in the Dead state before the chamber restarts or the game ends.
        /// </summary>
        private const float deathWaitTime = 1.2f;
        private float deathElapsedTime;

        public bool Paused;
        public bool AllowQuit;

        public bool WonGame;
        /// <summary>
        /// Keeps the one-off game-over work to a single frame even though the GameOver branch runs
        /// every frame.
        /// </summary>
        public bool processedGameOver;
        public Camera2D Camera;
        public HUD Hud;
        public LevelState State;
        private ScoreScreen ScoreScreen;
        public EntityManager EntityManager { get; set; }
        public Player Player;
        private Texture2D endPadTexture, startPadTexture, vignette;
        private SoundEffect sfxLevelFinish;
        public EndPad endPad;
        public Rectangle startPad;

        private const string chamber = "Chamber ";
        public string ScoreKey = string.Empty;
        private const string doubleAught = "00";

        GameTime GametimeEmpty = new GameTime();

        /// <summary>
        /// The content manager is rooted at "Content" and belongs to this level, so UnloadContent
        /// frees only what this level and its score screen loaded. Physics is created with a zero
        /// gravity vector.
        /// </summary>
        public Level(GameplayScreen gamePlayScreen)
        {
            GamePlayScreen = gamePlayScreen;
            Content = new ContentManager(gamePlayScreen.ScreenManager.Game.Services, "Content");
            ScoreScreen = new ScoreScreen(this);
            PhysicsSim = new PhysicsSimulator(Vector2.Zero);
            Player = new Player(this);
            EntityManager = new EntityManager(this);
        }

        public void LoadContent(string name, int index)
        {
            State = LevelState.Loading;
            ElapsedTime = 0;
            deathElapsedTime = 0;
            // Clears bodies left from the previous chamber before the loaders below add new ones.
            PhysicsSim.Clear();

            processedGameOver = false;
            Paused = false;

            Name = name;
            Index = index;
            // The "00" format pads to two digits: index 0 gives "Chamber 01", and index 11 gives
            // "Chamber 12".
            DisplayName = chamber + (index + 1).ToString(doubleAught);
            Length = Loader.LoadLength(name);

            endPad = Loader.LoadEndPad(this);
            startPad = Loader.LoadStartPad(this);

            ScoreScreen.LoadContent();
            Layers.LoadContent(this);
            EntityManager.LoadContent();
            // The player spawns at the center of the start pad. The camera is later snapped to the
            // same point so the first frame does not pan.
            Player.LoadContent(new Vector2(startPad.Center.X, startPad.Center.Y));

            Camera = new Camera2D(new Vector2(1280, 720), new Vector2(0, 0), 8000);
            Camera.TrackingBody = Player.body;

            startPadTexture = Content.Load<Texture2D>("pad");
            endPadTexture = Content.Load<Texture2D>("pad");
            vignette = Content.Load<Texture2D>("shadowmask");
            sfxLevelFinish = Content.Load<SoundEffect>("Sound Effects/level_complete");

            Hud = new HUD(this);

            Camera.SetPosition(new Vector2(startPad.Center.X, startPad.Center.Y));            
            RemainingTime = Length;
            // CurrentLevel is one-based, while Index is zero-based.
            GlobalShare.CurrentLevel = index + 1;
            GlobalShare.Ghettoblaster.Play();
        }

        internal void UnloadContent()
        {
            Content.Unload();
        }

        internal void Start()
        {
            State = LevelState.Playing;
        }

        /// <summary>
        /// The cap applies even above the level's starting Length. For example, 115 s plus 10 s
        /// gives 120, not 125.
        /// </summary>
        public void AddTime(float time)
        {
            RemainingTime += time;
            if (RemainingTime > 120f) RemainingTime = 120f;
        }

        /// <summary>
        /// Kids mode skips the tally and advances straight away. State is still set to ScoreScreen
        /// first.
        /// </summary>
        public void StartScoring()
        {
            sfxLevelFinish.Play(.8f, 0, 0);
            State = LevelState.ScoreScreen;
            if (GlobalShare.GameType != GameType.Kids) ScoreScreen.Init();
            else
            {
                GamePlayScreen.NextLevel();
            }
        }

        public void Update(GameTime gameTime)
        {
            if (State == LevelState.Loading)
            {
                // While loading, the screen is asked to fade in on every frame until something
                // outside this method changes State.
                GamePlayScreen.DoFadeIn();
            }

            else if (State == LevelState.Dead)
            {
                deathElapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (deathElapsedTime >= deathWaitTime)
                {
                    if (GlobalShare.GameType != GameType.Kids) // Kids dont die
                    {
                        // The level restarts while Lives is 0 or more. Only when Lives has dropped
                        // to -1 does the game end.
                        if (Player.Lives > -1) GamePlayScreen.RestartLevel();
                        else
                        {
                            State = LevelState.GameOver;
                        }
                    }
                    else
                    { 
                        GamePlayScreen.RestartLevel();
                    }
                }
            }

            else if (State == LevelState.GameOver)
            {
                if (!processedGameOver)
                {
                    processedGameOver = true;
                    GlobalShare.Ghettoblaster.FadeOut(1f);
                    EntityManager.DeactiveUpdateables();
                    if (GlobalShare.GameType != GameType.Kids)
                    {
                        // When the score qualifies, the high-score screen is added before the
                        // name-input screen.
                        NameInputScreen newScreen = new NameInputScreen(Player.Score, DisplayName);
                        if (Highscores.IsNewHighScore(Player.Score))
                            GlobalShare.ScreenManager.AddScreen(new NewHighScoreScreen(Player.Score), GlobalShare.ControllingPlayer);
                        GlobalShare.ScreenManager.AddScreen(newScreen, GlobalShare.ControllingPlayer);
                    }

                }
                // The death timer is not reset on entering GameOver, so it starts at 1.2 s or
                // more. Quitting is therefore allowed about 0.8 s after game over, at 2 s in
                // total.
                deathElapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (deathElapsedTime >= 2) AllowQuit = true;              
            }

            // Update physics
            if (State == LevelState.Playing || State == LevelState.Dead)
            {
                // Time also runs during the Dead pause, so entities and physics keep moving while
                // the death wait plays out.
                ElapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                RemainingTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;


                if (RemainingTime <= 0)
                {
                    // Clamped so the score screen never converts a negative remainder.
                    RemainingTime = 0;
                    Player.Kill();
                }

			   Hud.Update(gameTime);
               // Milliseconds is the whole-millisecond part of the frame time, so a 16.67 ms frame
               // steps physics by 0.016 s.
               PhysicsSim.Update(gameTime.ElapsedGameTime.Milliseconds * 0.001f);
               EntityManager.Update(gameTime);
               // The player is updated only while Playing, so a dead player stays frozen while the
               // world keeps moving.
               if (State == LevelState.Playing) Player.Update(gameTime);
               Camera.Update();          
			}
            else if (State == LevelState.ScoreScreen)
            {
                // During scoring, physics and entities stop and only the tally and HUD advance.
                ScoreScreen.Update(gameTime);
                Hud.Update(gameTime);
            }
        }

        public void HandleInput(InputState input)
        {
            // ControllingPlayer must have a value, because it indexes the per-player input arrays.
            GamePadState currentGamePadState = input.CurrentGamePadStates[(int)GamePlayScreen.ControllingPlayer.Value];
            GamePadState lastGamePadState = input.LastGamePadStates[(int)GamePlayScreen.ControllingPlayer.Value];


            KeyboardState keyboardState = input.CurrentKeyboardStates[(int)GamePlayScreen.ControllingPlayer.Value];
            KeyboardState lastKeyboardState = input.LastKeyboardStates[(int)GamePlayScreen.ControllingPlayer.Value];

            if (State == LevelState.Waiting)
            {
                // Each check is edge-triggered (up or released last frame, down now), so holding
                // A, either Ctrl or Space does not fire again.
                if (currentGamePadState.Buttons.A == ButtonState.Pressed && lastGamePadState.Buttons.A == ButtonState.Released
                  || (lastKeyboardState.IsKeyUp(Keys.RightControl) && keyboardState.IsKeyDown(Keys.RightControl))
                  || (lastKeyboardState.IsKeyUp(Keys.LeftControl) && keyboardState.IsKeyDown(Keys.LeftControl))
                  || (lastKeyboardState.IsKeyUp(Keys.Space) && keyboardState.IsKeyDown(Keys.Space))
              )
                {
                    GlobalShare.ScreenManager.sfxItemAccept.Play(.4f, 0, 0);
                    State = LevelState.Playing;
                }
            }
            else if (State == LevelState.Playing)
            {
                Player.HandleInput(input);
            }
            else if (State == LevelState.ScoreScreen)
            {
                ScoreScreen.HandleInput(input);
            }
            else if (State == LevelState.GameOver)
            {
                // Input is ignored until the post-game-over delay in Update has set AllowQuit.
                if (!AllowQuit) return;
                if (currentGamePadState.Buttons.A == ButtonState.Pressed && lastGamePadState.Buttons.A == ButtonState.Released
                   || (lastKeyboardState.IsKeyUp(Keys.RightControl) && keyboardState.IsKeyDown(Keys.RightControl))
                   || (lastKeyboardState.IsKeyUp(Keys.LeftControl) && keyboardState.IsKeyDown(Keys.LeftControl))
                   || (lastKeyboardState.IsKeyUp(Keys.Space) && keyboardState.IsKeyDown(Keys.Space))
	            )
                {

                    GamePlayScreen.ExitScreen();
                    GamePlayScreen.ScreenManager.AddScreen(new BackgroundScreen(), null);
                    GamePlayScreen.ScreenManager.AddScreen(new MainMenuScreen(), null);
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // The world is drawn when paused, in FadingOut, or in Dead, Playing, ScoreScreen,
            // Waiting or FadingIn. It is skipped when unpaused in any other state, such as Loading
            // or GameOver.
            if (!(!Paused 
                && State != LevelState.Dead    
                && State != LevelState.Playing
                && State != LevelState.ScoreScreen
                && State != LevelState.Waiting
                && State != LevelState.FadingIn
               )
                || State == LevelState.FadingOut)
            {
                GlobalShare.GraphicsDevice.Clear(Color.Fuchsia);
                // The camera matrix puts this batch in world coordinates. Immediate mode draws
                // each sprite in call order.
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null, Camera.CameraMatrix);                
                Layers.Draw(spriteBatch);
                spriteBatch.Draw(startPadTexture, startPad, new Color(40, 40, 40));
                spriteBatch.Draw(endPadTexture, endPad.rect, ColorHelper.Red);
                
                Player.DrawPath(spriteBatch);
                // A dead player is drawn beneath the entities and a living one above them, which
                // is why there are two conditional calls.
                if (Player.State == TestChamber.GameObjects.Player.PlayerState.Dead) Player.Draw(spriteBatch);
                EntityManager.Draw(gameTime, spriteBatch);
                if (Player.State == TestChamber.GameObjects.Player.PlayerState.Alive) Player.Draw(spriteBatch);   
                spriteBatch.End();
            }

            // This second batch has no camera matrix, so the vignette, score screen and HUD stay
            // fixed to the screen.
            spriteBatch.Begin();           
            // One vignette texture is placed at the four 640x360 quadrant origins of the 1280x720
            // view and mirrored each time to frame the screen symmetrically.
            spriteBatch.Draw(vignette, Vector2.Zero, null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
            spriteBatch.Draw(vignette, new Vector2(640, 0), null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.FlipHorizontally, 1);
            spriteBatch.Draw(vignette, new Vector2(0, 360), null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.FlipVertically, 1);
            spriteBatch.Draw(vignette, new Vector2(640, 360), null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically, 1);

            if (State == LevelState.ScoreScreen) ScoreScreen.Draw(spriteBatch);               
            // The HUD is hidden while Dead, Waiting, Loading or GameOver. GameOver draws its own
            // HUD view below.
            if (State != LevelState.Dead 
                && State != LevelState.Waiting
                && State != LevelState.Loading
                && State != LevelState.GameOver) Hud.Draw(spriteBatch);
            if (State == LevelState.GameOver) Hud.DrawGameOver(spriteBatch);
            spriteBatch.End();
        }
    }
}
