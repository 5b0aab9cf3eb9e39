/*
 * Shows a loading progress value as whole-percent text, and does nothing when no text object is
 * assigned.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public class TransitionScreen : MonoBehaviour {
	[SerializeField]
	private Text _progressText;

	public void UpdateProgress(float percentCompleted)
	{
		if (_progressText == null)
		{
			return;
		}
		// Progress below 1 shows no text at all.
		if (percentCompleted < 1f)
		{
			_progressText.text = string.Empty;
		}
		else
		{
			// The cast truncates, so 99.9 shows as 99%.
			_progressText.text = (((int)percentCompleted).ToString() + "%");
		}
	}
}
