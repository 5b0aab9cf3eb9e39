using UnityEngine;

namespace EvtaTix.Enumerations
{
	public enum AudioIdentifier
	{
		INVALID_AUDIO_ID = 0,

		// Each map will need a unique ID:
		// 1-49
		MAP_MUSIC_01 = 1,

		/// <summary>
		/// Map-scene ID sitting in the 1-49 map range.
		/// </summary>
		BUILDABLE_COMPLETION_M_PIECE = 2, // used when there is a sound effect that plays after a buildable is completed on the map. In that case the separte specific SFX should not be played.

		// Each board will need a unique ID also
		// 50-199
		BOARD_SCENE_MUSIC_01 = 50,
		/// <summary>
		/// The value 52 is not used.
		/// </summary>
		BOARD_SCENE_MUSIC_02 = 51,
		BOARD_SCENE_MUSIC_04 = 53,
		END_GAME_VICTORY_M_PIECE = 54,
		OUT_OF_MOVES_M_PIECE = 55,
		ACCEPT_DEFEAT_M_PIECE = 56,
		LEVEL_FAIL_M_PIECE = 57,
		LEVEL_WIN_M_PIECE = 58,
		// These are sound effects always played when the corresponding UI object is clicked:
		// 100-199
		TAP_BUTTON = 100,
		POPUP_OPEN = 101,
		POPUP_CLOSE = 102,
		COUNTDOWN_TICK = 103,
		SOCIAL_PANEL_OPEN = 104,
		SOCIAL_PANEL_CLOSE = 105,
		WIN_STAR_ELEMENT_CAR = 106,
		WIN_STAR_ELEMENT_TRAIN = 107,
		WIN_STAR_ELEMENT_PLANE = 108,


		// These are board play sounds:
		// 200-299
		NO_MATCH = 200,
		BONUS_PIECE_CREATED = 201,
		BONUS_PIECE_BREAK = 202,
		MATCH3 = 203,
		UNCOVER_TICKET = 204,
		MOVE_TO_GOALS_TWEEN = 205,
		MOVE_TO_GOALS_END = 206,
		/// <summary>
		/// The three values are consecutive, so the nth sound in the series is MATCH_SERIES_01 plus
		/// n, for n from 0 to 2.
		/// </summary>
		MATCH_SERIES_01 = 207,		/// 207-209 - Match series - 3rd piece match, 4th piece match, 5th+ piece match
		MATCH_SERIES_02 = 208,
		MATCH_SERIES_03 = 209,
		TICKET = 210,
		CAMERA_FLASH = 211,
		ROCKET_LAUNCH = 212,
		PIECES_LANDING = 213,
		COLOR_WHEEL_GLOW = 214,
		COLOR_WHEEL_EXPLOSION = 215,
		SHUFFLING = 216,
		PIECE_BREAK = 217,
		/// <summary>
		/// The values 218 and 219 are not used.
		/// </summary>
		COLLECT_BLOCKER_SUITCASE = 220,
		COLLECT_SOUVENIER = 221,
		FIND_HIDDEN_PIECE = 222,
		MATCH_4_HORIZONTAL = 223,
		MATCH_4_VERTICAL = 224,
		MATCH_T = 225,
		ROCKET_MOVE_TO_GOALS_TWEEN = 226,
		GLASS_BREAKING = 227,
		MATCH55_ROCKET_THROB_LOOP = 228,
		MATCH55_SEQUENCE = 229,
		MATCH56_GOLD_ROCKET_LANDS = 230,
		MATCH56_ROCKETS_BURST_OUT = 231,
		MATCH56_ROCKETS_CROSS_LR = 232,
		MATCH56_ROCKETS_SPREAD_OUT = 233,
		MATCH56_GOLD_ROCKET_THROB_LOOP = 234,
		MATCH56_GOLD_ROCKET_THROB_2_LOOP = 235,
		MATCH66_BLASTOFF = 236,
		MATCH66_SECOND_BLASTOFF = 237,
		EXPLOSION_BURST_OUT = 238,
		ROCKET_EXPLODES = 239,
		ALL_BOARD_PIECES_FALLING = 240,

		// These are sound effects for board interactions:
		// 250-299
		BLOCKER_CAGE_BREAK = 250,
		BLOCKER_OBJECT_CREATOR_BREAK = 251, 
		BLOCKER_MAP_BREAK = 252,

		// These are sound effect played for specific board events:
		// 300-399
		
		GOAL_ACHIEVED = 303,
		WIN_GAME_1 = 306,	// achieved first three score thresholds
		WIN_GAME_2 = 307,	// achieved second and thrid score thresholds
		WIN_GAME_3 = 308,	// achieved third score threshold
		BOOSTER_SINGLE = 309,
		BOOSTER_ROW = 310,
		BOOSTER_COLUMN = 311,
		BOOSTER_PLUS = 312,
		BOOSTER_SWAP = 313,
		BOOSTER_COLOR = 314,

		// These are VO sound effects:
		// 500-599
		VO_START_ID = 500,
		VO_ON_TRACK 			= 500,
		VO_ANCHORS_AWEIGH 		= 501,
		VO_WHEELS_UP 			= 502,
		VO_RIDING_HIGH 			= 503,
		VO_NON_STOP 			= 504,
		VO_AYE_AYE_CAPTAIN 		= 505,
		VO_ALL_ABOARD 			= 506,
		VO_HERE_WE_GO 			= 507,
		VO_FIRST_CLASS 			= 520,
		VO_NICE_WHEELS 			= 521,
		VO_SMOOTH_SAILING 		= 522,
		VO_FULL_STEAM_AHEAD 	= 523,
		VO_PEDAL_TO_THE_METAL 	= 524,
		VO_PICTURE_PERFECT 		= 540,
		VO_THATS_THE_TICKET 	= 541,
		VO_TOP_FLIGHT 			= 542,
		VO_BLAST_OFF 			= 543,
		VO_BON_VOYAGE 			= 560,
		VO_TRAVEL_BLAST 		= 561,
		VO_ITS_THE_END_OF_THE_LINE 		= 570,
		VO_HOUSTON_WEVE_GOT_A_PROBLEM	= 571,
		VO_OH_NO_YOURE_SUNK 			= 574,
		VO_CAUTION_STRONG_WINDS			= 580,
		VO_END_ID = 699,


		// These are sound effect for general Map Scene events:
		AMBIENT_MAP_LOOP = 700,
	};
}
