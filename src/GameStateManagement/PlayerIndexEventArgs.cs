using System;
using Microsoft.Xna.Framework;

namespace TestChamber.GameStateManagement
{
    /// <summary>
    /// Event args that carry the index of the player who raised the event.
    /// </summary>
    class PlayerIndexEventArgs : EventArgs
    {
        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            PlayerIndex = playerIndex;
        }

        public PlayerIndex PlayerIndex { get; private set; }
    }
}
