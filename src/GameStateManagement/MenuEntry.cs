using System;
using Microsoft.Xna.Framework;

namespace TestChamber.GameStateManagement
{
    /// <summary>
    /// One entry in a MenuScreen. MenuScreen does the drawing; the entry holds the text and
    /// raises Selected.
    /// </summary>
    class MenuEntry
    {
        public string Text;

        public event EventHandler<PlayerIndexEventArgs> Selected;

        public MenuEntry(string text)
        {
            Text = text;
        }

        protected internal virtual void OnSelectEntry(PlayerIndex playerIndex)
        {
            if (Selected != null)
                Selected(this, new PlayerIndexEventArgs(playerIndex));
        }

        public virtual void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
        }
    }
}
