using UnityEngine;

namespace EvtaTix.Match.Core
{
	/// <summary>
	/// Each piece type has a fixed number, so reordering the entries keeps the same numbers.
	/// Booster sits at 1000, well apart from the 0-20 piece range.
	/// </summary>
	public enum BoardPieceType
	{
		// Regular 
		Gem                            = 0,
        // Match 3 are all equivalent to 'Gem' Piece, therefore is not listed here.

		// Match 4
		HMatchFour                    = 1,
		VMatchFour                    = 2,
		
		// Match T, L
		MatchT                        = 3,
		MatchL                        = 4,
		
		// Match 5, 6, 7
		MatchFive                     = 5,
		MatchSix                      = 6,

		// This is the result of combining with a Bonus Piece (created as a result of 'Match5, 6, 7' and detonate another piece
		BonusCombo                    = 7, 

		// Blockers
		MultiLayeredBlocker           = 8,
		MLayeredBehindBoardBlocker    = 9,
		Collectible                   = 10,
		ColorImmovable                = 11,
		TwoByTwoImmovable             = 12,
		ColorWheel                    = 13,
		ObjectCreator                 = 14,
		Cage                          = 15,
		MLayeredBehindBoardBaseBlocker = 16,
		ColorChangingBlocker          = 17,
		FilmCanisterBlocker           = 18,
		DualColorMovable              = 19,
		LighthouseBlocker             = 20,

		//Boosters
		Booster                       = 1000,

	};

	/// <summary>
	/// No values are given, so RandomColor is 0 and NoColor is 8. Adding a colour in the middle
	/// shifts the numbers of every colour after it.
	/// </summary>
	public enum BoardPieceColor
	{
		RandomColor,
		Blue,   //1
		Red,    //2
		Yellow, //3
		Orange, //4
		Green,  //5
		Purple, //6
		Rainbow, //7
		NoColor,
	};
}
