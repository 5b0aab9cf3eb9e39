/*
 * Sequence event: an EventType kind plus many payload fields for input blocking, board
 * restriction, 3D fly-throughs, marker refreshes and custom move hints. Every field is settable,
 * so raisers use object initializers, and unset fields keep their defaults (0, false, null, empty
 * bounds).
 */
using System;
using System.Collections.Generic;
using EvtaTix.Match.Core;
using UnityEngine;
using UnityEngine.Events;

public class SequenceEvent : GameEvent
{
    /// <summary>
    /// Members take implicit values by position, so inserting or reordering one changes the number
    /// of every later member.
    /// </summary>
    public enum EventType
    {
        SELECT_SEQUENCE,
        QUEUE_SELECT_SEQUENCE_POST_LOAD,
        SEQUENCE_BEGIN,
        SEQUENCE_END,
        SEQUENCE_TERMINATE,
        SEQUENCE_ITEM_START,
        SEQUENCE_ITEM_STOP,
        SEQUENCE_ITEM_BLOCK_INPUT,
        SEQUENCE_ITEM_UNBLOCK_INPUT,
        SEQUENCE_ITEM_BLOCK_MAPMARKER_INPUT,
        SEQUENCE_ITEM_UNBLOCK_MAPMARKER_INPUT,
        SEQUENCE_ITEM_RESTRICT_BOARD_INPUT,
        SEQUENCE_ITEM_UNRESTRICT_BOARD_INPUT,
        SEQUENCE_ITEM_FLY_3D_SCENE,
        SEQUENCE_ITEM_REFRESH_MAP_MARKER,
        SEQUENCE_ITEM_SET_CUSTOM_MOVE_HINT,
        SEQUENCE_ITEM_CLEAR_CUSTOM_MOVE_HINT,
        SEQUENCE_ITEM_PREPARATION_STATE_PAUSE,
        SEQUENCE_ITEM_PREPARATION_STATE_UNPAUSE,
        SEQUENCE_ITEM_DISABLE_BACK_BUTTON,
        SEQUENCE_ITEM_ENABLE_BACK_BUTTON,
        SEQUENCE_ITEM_MAP_CONTROLLER_TRANS_COMPLETE,
    };

    /// <summary>
    /// Every member has an explicit value, so numbers stay fixed if members move; NONE_SEQUENCE is
    /// 0, the enum's default value.
    /// </summary>
    public enum PrefabEnum
    {
        NONE_SEQUENCE = 0,
        SEQUENCE_FIRST_TIME_3DMAP_101 = 1,
        SEQUENCE_101_01 = 2,
        SEQUENCE_SINGLE_BOOSTER_3DMAP = 3,
        SEQUENCE_ROW_BOOSTER_3DMAP = 4,
        SEQUENCE_COLUMN_BOOSTER_3DMAP = 5,
        SEQUENCE_PLUS_BOOSTER_3DMAP = 6,
        SEQUENCE_SWAP_BOOSTER_3DMAP = 7,
        SEQUENCE_COLOR_BOOSTER_3DMAP = 8,
        SEQUENCE_SINGLE_BOOSTER_USAGE = 9,
        SEQUENCE_ROW_BOOSTER_USAGE = 10,
        SEQUENCE_COLUMN_BOOSTER_USAGE = 11,
        SEQUENCE_PLUS_BOOSTER_USAGE = 12,
        SEQUENCE_SWAP_BOOSTER_USAGE = 13,
        SEQUENCE_COLOR_BOOSTER_USAGE = 14,
        SEQUENCE_BALLOON_BUILDABLE_3DMAP = 15,
        SEQUENCE_POST_BALLOON_BUILDABLE_3DMAP = 16,
        SEQUENCE_REGION_END_PORTAL_3DMAP = 17,
        SEQUENCE_QUEST_HUD_3DMAP = 18,
        SEQUENCE_SCRAPBOOK_HUD_3DMAP = 19,
        SEQUENCE_VANITY_BUILDABLE_HUD_3DMAP = 20,
        SEQUENCE_PRESENT_CURRENCY_3DMAP = 21,
        SEQUENCE_108_01 = 22,
        SEQUENCE_111_01 = 23,
        SEQUENCE_114_01 = 24,
        SEQUENCE_CLUB_HUD_3DMAP = 25,
        SEQUENCE_CLUB_JOIN_3DMAP = 26,
        SEQUENCE_CLUB_MESSAGE_LIST_3DMAP = 27,
        SEQUENCE_CLUB_MEMBER_LIST_3DMAP = 28,
        SEQUENCE_VENICE_BUILDABLE_CAFE_3DMAP = 29,
        SEQUENCE_CLUB_EVENT_3DMAP = 30,
        SEQUENCE_TRAVEL_TICKETS_3DMAP = 31,
        SEQUENCE_EVENT_PROGRESS_INFO_3DMAP = 32,
        SEQUENCE_INSTRUCT_REPLAY_EVENT_3DMAP = 33,
        SEQUENCE_VENICE_BUILDABLE_CAFE_3DMAP_1 = 34,
        SEQUENCE_VENICE_BUILDABLE_CAFE_3DMAP_2 = 35,
        SEQUENCE_CLUB_JOIN_FAILED_3DMAP = 36,

        // "B" variant of tutorial puzzles
        SEQUENCE_101_01_B = 1002,
        SEQUENCE_102_01_B = 1003,
        SEQUENCE_103_01_B = 1004,
        SEQUENCE_104_01_B = 1005,
        SEQUENCE_105_01_B = 1006,

        /// <summary>
        /// Where a B member has a base member above, its value is that base plus 1000:
        /// SEQUENCE_101_01 is 2 and its B is 1002, and 15 here becomes 1015.
        /// </summary>
        SEQUENCE_BALLOON_BUILDABLE_3DMAP_B = 1015,

        /// <summary>
        /// 999 lies outside both the 0 to 36 range and the 1002 to 1015 block, so it clashes with
        /// neither.
        /// </summary>
        SEQUENCE_AUTO_PLAY = 999,
    };

    public EventType Event { get; set; }

    /// <summary>
    /// Plain int, so it accepts any number; storing an enum value here requires an explicit cast.
    /// </summary>
    public int SequenceIdentifier { get; set; }

    public SequenceItem SequenceItem { get; set; }

    public bool PersistSequenceAcrossLoads { get; set; }

    /// <summary>
    /// Bounds is a struct, so when unset it is a zero-size box at the origin, not null.
    /// </summary>
    public Bounds RestrictedBounds { get; set; }

    /// <summary>
    /// The begin and end markers are references and stay null unless set.
    /// </summary>
    public MapMarker Fly3DBeginMarker { get; set; }

    public MapMarker Fly3DEndMarker { get; set; }

    public float Fly3DDuration { get; set; }

    public bool MoveProgressMarker { get; set; }

    public int RefreshMarkerID { get; set; }

    /// <summary>
    /// Each of the three hint lists is set on its own and is null until assigned.
    /// </summary>
    public List<BoardBaseObject> CustomHintMoversList { get; set; }

    public List<Gravity> CustomHintMoveSidesList { get; set; }

    public List<BoardBaseObject> CustomHintReceiversList { get; set; }

    public bool HighlightHintMovers { get; set; }

    public bool HighlightHintReceivers { get; set; }

    /// <summary>
    /// Null unless a raiser assigns an Action.
    /// </summary>
    public Action callback { get; set; }
}
