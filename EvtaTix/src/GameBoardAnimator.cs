using UnityEngine;

/// <summary>
/// The board's side of a celebration word: the word tells it when it has finished showing.
/// </summary>
public class GameBoardAnimator : MonoBehaviour
{
	public bool IsTextFinished { get; private set; }

	public void FinishText()
	{
		IsTextFinished = true;
	}
}
