/*
 * Toggles TargetSprite between SpriteA and SpriteB each time something enters the collider and the
 * base Trigger allows activation.
 */
using UnityEngine;

public class SpriteSwapTrigger : Trigger
{
	public SpriteRenderer TargetSprite;
	public Sprite SpriteA;
	public Sprite SpriteB;
	private SwapState _swapState;

	public override bool ActivateTrigger()
	{
		if (base.ActivateTrigger())
		{
			// _swapState defaults to A, so the first successful activation shows SpriteB.
			if (this._swapState == SwapState.A)
			{
				TargetSprite.sprite = SpriteB;
				this._swapState = SwapState.B;
			}
			else
			{
				TargetSprite.sprite = SpriteA;
				this._swapState = SwapState.A;
			}
			return true;
		}
		return false;
	}
	
	void OnTriggerEnter(Collider other) {
		ActivateTrigger();
	}

	public enum SwapState
	{
		A,
		B
	}
}
