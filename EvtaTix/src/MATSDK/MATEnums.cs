/*
 * Ad targeting gender, with zero as UNKNOWN, and top or bottom banner placement.
 */
namespace MATSDK
{
	public enum MATAdGender
	{
		UNKNOWN = 0,
		MALE = 1,
		FEMALE = 2,
	}
    public enum MATBannerPosition
	{
		BOTTOM_CENTER = 0,
		TOP_CENTER = 1,
	}

}
