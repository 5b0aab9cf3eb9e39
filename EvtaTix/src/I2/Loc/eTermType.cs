/*
 * Kinds of content a localized term can hold, from text to objects.
 */
namespace I2.Loc
{
	public enum eTermType
	{
		Text = 0,
		Font = 1,
		Texture = 2,
		AudioClip = 3,
		GameObject = 4,
		Sprite = 5,
		Material = 6,
		TextMeshPFont = 7,
		Object = 8,
	}
}
