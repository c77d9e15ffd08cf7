using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TestChamber.Graphics;

namespace TestChamber.GameStateManagement
{
    /// <summary>
    /// Base class for screens that contain a menu of options. The user can
    /// move up and down to select an entry, or cancel to back out of the screen.
    /// </summary>
    internal abstract class MenuScreen : GameScreen
    {
        /// <summary>
        /// Gets the list of menu entries, so derived classes can add
        /// or change the menu contents.
        /// </summary>
        protected IList<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }

        #region Vars

        /// <summary>
        /// Only Draw checks HideText. HandleInput still acts on input while the text is hidden.
        /// </summary>
        public bool HideText = false;
        internal bool PlayAcceptSound = true;
        private Vector2 backPosition = new Vector2(120, 600);
        private string back = "back";
        internal bool ShowBack = false;
        private bool mouseOverBack = false;
        private Texture2D bButton;
        private string menuTitle;
     
        private float itemSpacing = 10;
      
        private List<MenuEntry> menuEntries = new List<MenuEntry>();
      
        internal int selectedEntry = 0;
        private Vector2 basePosition;
       
        private Vector2 lastItemChangeMousePos = new Vector2();

        public float Scale = 1;

        /// <summary>
        /// In this class Locked changes colours only. Input is still handled.
        /// </summary>
        public bool Locked = false;

        #endregion
        #region Initialization

        /// <summary>
        /// Constructor. Pass in null for the title to omit the title,
        /// </summary>
        public MenuScreen(string menuTitle, Vector2? position)
        {
            this.menuTitle = menuTitle;
            // Passing null for position places the menu at (100, 150).
            if (position.HasValue)
                this.basePosition = position.Value;
            else
                this.basePosition = new Vector2(100, 150);

            // Off time is zero, so ExitScreen gives no fade-out.
            TransitionOnTime = TimeSpan.FromSeconds(0.4);
            TransitionOffTime = TimeSpan.FromSeconds(0);
        }

        /// <summary>
        /// Load graphics content for the menu.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            bButton = ScreenManager.Content.Load<Texture2D>("ButtonImages/xboxControllerButtonB");
        }

        /// <summary>
        /// Returns -1 when the cursor is over no entry. The edges of the box count as inside.
        /// </summary>
        private int GetIndexMouseOver(InputState input)
        {
            Vector2 mousePos = new Vector2(input.CurrentMouseState.X, input.CurrentMouseState.Y);
            for (int i = 0; i < menuEntries.Count; i++)
            {
                // Width and height are scaled by Scale, the same as in Draw, so the hit box covers
                // the drawn text.
                Vector2 size = ScreenManager.Font.MeasureString(menuEntries[i].Text) * Scale;

                // This hit box must match the layout in Draw. Entry i's top is basePosition.Y + i
                // * (itemSpacing + LineSpacing) * Scale. For example, with Scale 1, spacing 10,
                // LineSpacing 40 and base Y 150, entry 2 spans from y 250.
                Rectangle center = new Rectangle
                    ((int)basePosition.X, (int)basePosition.Y + (int)(i * (itemSpacing * Scale + ScreenManager.Font.LineSpacing * Scale)),
                        (int)size.X, (int)size.Y);

                if (mousePos.X >= center.X && mousePos.X <= center.Right && mousePos.Y >= center.Y && mousePos.Y <= center.Bottom)
                    return i;
            }

            return -1;
        }

        private bool MouseOverBack(InputState input)
        {
            Vector2 mousePos = new Vector2(input.CurrentMouseState.X, input.CurrentMouseState.Y);
            // The back label is measured unscaled because Draw renders it at the default scale,
            // not at Scale.
            Vector2 size = ScreenManager.Font.MeasureString(back);
            Rectangle center = new Rectangle((int)backPosition.X, (int)backPosition.Y, (int)size.X, (int)size.Y);

            if (mousePos.X >= center.X && mousePos.X <= center.Right && mousePos.Y >= center.Y && mousePos.Y <= center.Bottom)
                return true;
            else
                return false;
        }

        #endregion
        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            Vector2 mousePos = new Vector2(input.CurrentMouseState.X, input.CurrentMouseState.Y);

            // check mouse collision
            int mouseIndex = GetIndexMouseOver(input);
            bool mouseValid = false;

            // mouse input
            if (mouseIndex > -1 && GlobalShare.Game.IsActive)
            {
                mouseValid = true;
               
                // The mouse takes over the selection only after it has moved since the last
                // up/down change. Without the position check, a cursor resting on another entry
                // would snap the selection back on the very next frame after a keyboard or
                // controller move.
                if (mouseIndex != selectedEntry && lastItemChangeMousePos != mousePos)
                {
                    selectedEntry = mouseIndex;
                    ScreenManager.sfxItemChange.Play(0.3f, 0, 0);
                }
            }

            // A click means pressed this frame and released last frame, so holding the button
            // selects only once. The return stops the keyboard or controller select below from
            // firing a second selection in the same frame.
            if (mouseValid && input.CurrentMouseState.LeftButton == ButtonState.Pressed && input.LastMouseState.LeftButton == ButtonState.Released)
            {
                if (PlayAcceptSound)
                    ScreenManager.sfxItemAccept.Play(0.45f, 0, 0);
                OnSelectEntry(selectedEntry, GlobalShare.ControllingPlayer);
                return;
            }
            else
            {
                // back mouse input
                if (ShowBack && MouseOverBack(input))
                {
                    // The hover sound plays only when the cursor first enters the back label, not
                    // on every frame it stays there.
                    if(!mouseOverBack)
                        ScreenManager.sfxItemChange.Play(0.3f, 0, 0);
                    mouseOverBack = true;
                    if (input.CurrentMouseState.LeftButton == ButtonState.Pressed && input.LastMouseState.LeftButton == ButtonState.Released)
                    {
                        OnCancel(GlobalShare.ControllingPlayer);
                        return;
                    }
                }
                else
                    mouseOverBack = false;
            }

            // Move to the previous menu entry?
            if (menuEntries.Count > 0)
            {
                if (input.IsMenuUp(ControllingPlayer))
                {
                    ScreenManager.sfxItemChange.Play(0.3f, 0, 0);
                    selectedEntry--;

                    lastItemChangeMousePos = mousePos;

                    // Up from the first entry wraps to the last entry, and down from the last
                    // wraps to the first.
                    if (selectedEntry < 0)
                        selectedEntry = menuEntries.Count - 1;
                }

                if (input.IsMenuDown(ControllingPlayer))
                {
                    ScreenManager.sfxItemChange.Play(0.3f, 0, 0);
                    selectedEntry++;
                    lastItemChangeMousePos = mousePos;

                    if (selectedEntry >= menuEntries.Count)
                        selectedEntry = 0;
                }
            }

            PlayerIndex playerIndex;

            // Accept or cancel the menu? We pass in our ControllingPlayer, which may
            // either be null (to accept input from any player) or a specific index.
            // If we pass a null controlling player, the InputState helper returns to
            // us which player actually provided the input. We pass that through to
            // OnSelectEntry and OnCancel, so they can tell which player triggered them.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                if (PlayAcceptSound)
                    ScreenManager.sfxItemAccept.Play(0.45f, 0, 0);

                OnSelectEntry(selectedEntry, playerIndex);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                // Cancel exits only when the back button is shown. Menus without it ignore the
                // cancel input.
                if (ShowBack)
                    OnCancel(playerIndex);
            }

        }


        /// <summary>
        /// Handler for when the user has chosen a menu entry.
        /// </summary>
        protected virtual void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            // This indexes with selectedEntry, not entryIndex. Every call in this class passes
            // selectedEntry, so the two agree, but selectedEntry must be a valid index at that
            // point.
            if(menuEntries != null && menuEntries.Count > 0)
                menuEntries[selectedEntry].OnSelectEntry(playerIndex);
        }


        /// <summary>
        /// Handler for when the user has cancelled the menu.
        /// </summary>
        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            ScreenManager.sfxItemCancel.Play(0.45f, 0, 0);
            ExitScreen();
        }


        /// <summary>
        /// Helper overload makes it easy to use OnCancel as a MenuEntry event handler.
        /// </summary>
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            OnCancel(e.PlayerIndex);
        }


        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Update each nested MenuEntry object.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                // Entries are highlighted only while this screen is active, so a covered menu
                // shows no selection.
                bool isSelected = IsActive && (i == selectedEntry);

                menuEntries[i].Update(this, isSelected, gameTime);
            }
        }

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (HideText)
                return;

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            Vector2 position = basePosition;
            spriteBatch.Begin();

            // wave ranges from 0 to 2 and repeats about every 1.05 s (2π/6). Dividing by π gives
            // sine in the range 0 to about 0.64, so the Lerp never reaches full Blue.
            float wave = (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 6) + 1;

            float sine = wave / (float)Math.PI;

            // Draw each menu entry in turn.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                Color color = new Color(0,0,0);
                if (Locked)
                    color = new Color(0.6f,0.6f,0.6f) * ((TransitionAlpha / 255f) * 0.2f);
                float fontScale = Scale;

                // When the menu selection changes, entries gradually fade between
                // their selected and deselected appearance, rather than instantly
                // popping to the new state.
                if (IsActive && (i == selectedEntry))
                {
                    if(Locked)
                        color = new Color(240, 65, 39, TransitionAlpha);
                    else
                        color = Color.Lerp(TestChamber.Graphics.ColorHelper.DarkBlue, TestChamber.Graphics.ColorHelper.Blue, sine);
                }

                Vector2 origin = new Vector2(0, ScreenManager.Font.LineSpacing / 2);
                Vector2 size = ScreenManager.Font.MeasureString(menuEntries[i].Text);

                spriteBatch.DrawString(ScreenManager.Font, menuEntries[i].Text, position, color,
                                       0, Vector2.Zero, fontScale, SpriteEffects.None, 0);

                
                position.Y += itemSpacing * fontScale + ScreenManager.Font.LineSpacing * Scale;
            }

            if (ShowBack)
            {
                int bOffset = 0;
                Color backColor = Color.Black;

                if (mouseOverBack)
                    backColor = Color.Lerp(TestChamber.Graphics.ColorHelper.DarkBlue, TestChamber.Graphics.ColorHelper.Blue, sine);

                spriteBatch.DrawString(ScreenManager.Font, back, new Vector2(backPosition.X + bOffset, backPosition.Y), backColor); 
            }
            spriteBatch.End();
        }
    }
}
