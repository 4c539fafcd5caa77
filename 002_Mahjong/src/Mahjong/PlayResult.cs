using System;

namespace Mahjong
{
    /// <summary>
    /// The outcome of a play; 0 means no result (the play was not made).
    /// </summary>
    [Flags]
    public enum PlayResult
    {
        ValidMove = 1,
        Won = 2,
        TileNotFound = 4,
        DifferentTypes = 8
    }
}
