/*
 * Tweens the object in a straight line to the destination with cubic ease-in-out, after
 * _tweenDelay and over _tweenDuration, then calls onTweenEnds.
 */
using UnityEngine;
using System;

public class HiddenObjectTrail : BezierBaseTrail
{
	#region Private fields
	[SerializeField]
	private float _tweenDelay;

	[SerializeField]
	private float _tweenDuration;
	#endregion
	
	public void Init(Vector3 destination, Action onTweenEnds = null)
	{
		_destination = destination;
		ConstructPath();

		// The move targets the destination directly, so no Bézier path is involved; ConstructPath
		// builds nothing here.
		LeanTween.move(gameObject, destination, _tweenDuration).setEase(LeanTweenType.easeInOutCubic).setOnComplete(onTweenEnds).setDelay(_tweenDelay);
	}
	
	#region Overridden methods
	protected override void ConstructPath()
	{
		
	}
	#endregion
}
