/*
 * Enums naming a level's game mode, its board layout and, for scrolling boards, which scrolling
 * type applies.
 */
using UnityEngine;

namespace EvtaTix.Match.Core
{
	public enum GameMode
    {
        /// <summary>
        /// None is zero, so an unset GameMode reads as no mode.
        /// </summary>
        None = 0,
        Generic = 1,
        Collection = 2,
        ClearBehindBoard = 3,
        FindBehindBoard = 4,
    }
    public enum GameBoardType
    {
        SingleBoard = 0,
        ScrollingBoard = 1,
        MultipleBoards = 2, // Not currently supported.
    }
	public enum ScrollingBoardType
	{
		ObjectiveTriggered = 0,
		CollectibleFollowing = 1,
	}
}
