using System;
using UnityEngine;

/// <summary>
/// The board's side of a celebration word: the word tells it when it has finished showing.
/// </summary>
public class GameBoardAnimator : MonoBehaviour
{
	public event Action TextFinished;

	public void FinishText()
	{
		if (TextFinished != null)
		{
			TextFinished();
		}
	}
}
