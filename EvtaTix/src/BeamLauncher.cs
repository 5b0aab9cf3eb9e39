/*
 * Animates a beam that extends to a target point, retracts, then destroys its own game object;
 * Init starts the sequence.
 */
using EvtaTix.Constants;
using UnityEngine;

public class BeamLauncher : MonoBehaviour
{
	[SerializeField]
	private Transform _launchTransform;

	[SerializeField]
	private Transform _endTransform;

	private Vector3 _destination;

	public void Init(Vector3 start, Vector3 end)
	{
		_launchTransform.position = start;
		// Both ends start together, so the beam grows from zero length.
		_endTransform.position = start;
		_destination = end;
		Launch();
	}

	private void Launch()
	{
		float time = (_destination - _launchTransform.position).magnitude / Constants.BeamSpeed;
		LeanTween.move(_endTransform.gameObject, _destination, time).setEase(LeanTweenType.easeOutCubic).setOnComplete(OnDestinationReached);
	}

	private void OnDestinationReached()
	{
		// The return takes two thirds of the outbound time: a distance of 6 at a speed of 3 gives
		// 2 seconds out and about 1.33 seconds back.
		float time = 2f * (_destination - _launchTransform.position).magnitude / (3f * Constants.BeamSpeed);
		LeanTween.move(_endTransform.gameObject, _launchTransform.position, time).setEase(LeanTweenType.easeOutCubic).setOnComplete(OnBeamRetracted);
	}

	private void OnBeamRetracted()
	{
		GameObjectExtension.Destroy(base.gameObject);
	}
}
