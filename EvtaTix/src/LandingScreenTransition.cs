using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sizes the default hint image of the transition screen to fill the screen.
/// </summary>
public class LandingScreenTransition : MonoBehaviour
{
	[SerializeField]
	private Image _image;

	public void SizeImage()
	{
		_image.rectTransform.sizeDelta = new Vector2(Screen.width, Screen.height);
		_image.transform.localPosition = Vector3.zero;
	}
}
