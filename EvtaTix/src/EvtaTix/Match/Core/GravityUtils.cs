namespace EvtaTix.Match.Core
{
    /// <summary>
    /// utils for handling the gravity in the game.
    /// </summary>
    public static class GravityUtils
    {
        /// <summary>
        /// Returns the offset row based on the gravity direction
        /// </summary>
        public static int OffsetRow(Gravity g)
        {
            // These must match OffsetRow(ToSide(g)): Down and Bottom are both -1, and Up and Top
            // are both 1. Left, Right and unlisted values give 0.
            switch (g)
            {
                case Gravity.Down:
                    return -1;
                case Gravity.Up:
                    return 1;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// returns which offset row will return a position on the given side.
        /// </summary>
        /// <param name="side">the side of the position to be checked.</param>
        public static int OffsetRow(Side side)
        {
            switch (side)
            {
                // Diagonal sides move in both directions. For example, TopLeft gives row +1 and
                // column -1.
                case Side.Top:
                case Side.TopRight:
                case Side.TopLeft:
                    return 1;
                case Side.Bottom:
                case Side.BottomRight:
                case Side.BottomLeft:
                    return -1;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// returns the offset column based on the gravity direction
        /// </summary>
        public static int OffsetCol(Gravity g)
        {
            // This must match OffsetCol(ToSide(g)) in the same way. Up, Down and unlisted values
            // give 0.
            switch (g)
            {
                case Gravity.Left:
                    return -1;
                case Gravity.Right:
                    return 1;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// returns which offset column will return a position on the given side.
        /// </summary>
        /// <param name="side">the side of the position to be checked.</param>
        public static int OffsetCol(Side side)
        {
            switch (side)
            {
                case Side.Left:
                case Side.TopLeft:
                case Side.BottomLeft:
                    return -1;
                case Side.Right:
                case Side.BottomRight:
                case Side.TopRight:
                    return 1;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Keep this mapping in step with the offset methods so gravity and side offsets agree.
        /// </summary>
        public static Side ToSide(Gravity g)
        {
            switch (g)
            {
                case Gravity.Up:
                    return Side.Top;
                case Gravity.Left:
                    return Side.Left;
                case Gravity.Right:
                    return Side.Right;
                // Down and any unlisted value both map to Bottom.
                default:
                    return Side.Bottom;
            }
        }

        public static Gravity OppositeSide(Gravity side)
        {

            switch (side)
            {
                case Gravity.Left:
                    return Gravity.Right;
                case Gravity.Right:
                    return Gravity.Left;
                case Gravity.Up:
                    return Gravity.Down;
                case Gravity.Down:
                    return Gravity.Up;
                // Any unlisted value maps to Left.
                default:
                    return Gravity.Left;
            }

        }

        public static Side OppositeSide(Side side)
        {

            switch (side)
            {
                case Side.Left:
                    return Side.Right;
                case Side.Right:
                    return Side.Left;
                case Side.Bottom:
                    return Side.Top;
                case Side.Top:
                    return Side.Bottom;
                // Diagonal sides are not listed and fall through to Left.
                default:
                    return Side.Left;
            }

        }
    }
}
