/// <summary>
/// How the letters of a celebration word are laid out; stored by number in the celebration data.
/// </summary>
public enum LetterLayoutType
{
	STAIRCASE,
	SkewLeft,
	SkewRight,
	Alternating,
	AntiAlternating,
	Jitter,
	Wave,
	Curved,
}
