/*
 * Booster kinds; zero is INVALID, so an unset value means none.
 */
namespace EvtaTix.Match.Core
{
	public enum BoosterType
	{
		INVALID = 0,
		SINGLE_BREAKER = 1,
		ROW_BREAKER = 2,
		COLUMN_BREAKER = 3,
		PLUS_BREAKER = 4,
		FREE_SWAP = 5,
		COLOR_BREAKER = 6,
	}
}
