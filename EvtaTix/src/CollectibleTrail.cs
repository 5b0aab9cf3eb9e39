/*
 * Moves the object along two cubic Bézier legs with LeanTween: first from its position at Init
 * time to a centre point, then, after an optional pause, from the centre to the destination, and
 * then it calls the completion action. ConstructPath builds both legs before the first tween
 * starts.
 */
using UnityEngine;
using System;
using System.Collections;

public class CollectibleTrail : BezierBaseTrail
{
	#region Private fields
	[SerializeField]
	private float _centerDelay;

	[SerializeField]
	private float _scaleUpDuration;

	[SerializeField]
	private float _scaleDownDuration;

	private LTBezierPath _path1;

	private LTBezierPath _path2;

	private Vector3 _center;

	private Action _onComplete;
	#endregion

	/// <summary>
	/// onTweenEnds may be null; it is kept until the second leg ends.
	/// </summary>
	public void Init(Vector3 destination, Vector3 center, Action onTweenEnds = null)
	{
		_destination = destination;
		_center = center;
		_onComplete = onTweenEnds;
		ConstructPath();

		// The first leg runs for _scaleUpDuration and the second for _scaleDownDuration.
		LeanTween.move(gameObject, _path1, _scaleUpDuration).setEase(LeanTweenType.easeOutSine).setOnComplete(OnFirstPathEnds);
	}
	
	#region Overridden methods	
	protected override void ConstructPath()
	{
		float curvature = 2f;
		Vector3 controlPoint0 = transform.position + new Vector3(curvature, 0);
		Vector3 controlPoint1 = _center + new Vector3(0, -curvature);
		// LeanTween orders each segment as start, end control, start control, end. So this leg
		// leaves the start heading toward +x and reaches the centre from 2 units below.
		_path1 = new LTBezierPath(new Vector3[] { transform.position, controlPoint1, controlPoint0, _center });

		controlPoint0 = _center + new Vector3(0, curvature);
		controlPoint1 = _destination + new Vector3(-curvature, 0);
		// The second leg leaves the centre heading up and reaches the destination from 2 units to
		// the left.
		_path2 = new LTBezierPath(new Vector3[] { _center, controlPoint1, controlPoint0, _destination });
	}
	#endregion
	
	#region Private methods	
	private void OnFirstPathEnds()
	{
		StartCoroutine(StartSecondPathAfterWait());
	}
	#endregion
	
	#region Coroutines
	private IEnumerator StartSecondPathAfterWait()
	{
		// With a delay of zero or less, the second leg starts in the same frame the first leg
		// finishes.
		if (_centerDelay > 0)
		{
			yield return new WaitForSeconds(_centerDelay);
		}

		LeanTween.move(gameObject, _path2, _scaleDownDuration).setEase(LeanTweenType.easeOutSine).setOnComplete(_onComplete);
	}
	#endregion
}
