/// <summary>
/// The per-letter animation of a celebration word; stored by number in the celebration data.
/// </summary>
public enum LetterAnimations
{
	None,
	SineWave,
}
