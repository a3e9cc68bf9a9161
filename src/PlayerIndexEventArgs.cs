using System;
using Microsoft.Xna.Framework;

namespace Puzzle_Pandemonium
{
    /// <summary>
    /// Tells a menu event's handler which player raised it.
    /// </summary>
    public class PlayerIndexEventArgs : EventArgs
    {
        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            PlayerIndex = playerIndex;
        }

        public PlayerIndex PlayerIndex { get; private set; }
    }
}
