using UnityEngine;

namespace EvtaTix.Match.Core
{
    // Direction order is used for stripped pieces.
    // To get next Direction from 'Left', simply add 1 for the next one in order.
    // i.e. Left => Right, Right => Up.
    public enum Direction
    {
        /// <summary>
        /// Null is 0, so Left starts the ordered run at 1. DownRight is the last member, so adding
        /// 1 to it gives 13, which has no name.
        /// </summary>
        Null,
        Left,
        Right,
        Up,
        Down,
        LeftDown,
        LeftUp,
        RightDown,
        RightUp,
        UpLeft,
        UpRight,
        DownLeft,
        DownRight,
    };

    // Both Board and pieces uses this for animating their direction of 
    // falling. Together with Direction, it will make it sneak into
    // diagnoal direction (LeftDown for example), to produce 'Arc'
    public enum Gravity
    {
        /// <summary>
        /// Down is 0, so an unset gravity falls downward.
        /// </summary>
        Down,
        Left,
        Right,
        Up, // antigravity
    }

    public enum Side
    {
        /// <summary>
        /// Null is 0 and is the value of an unset side.
        /// </summary>
        Null,
        Top,
        Bottom,
        Right,
        Left,
        TopRight,
        TopLeft,
        BottomRight,
        BottomLeft,
    }
}
