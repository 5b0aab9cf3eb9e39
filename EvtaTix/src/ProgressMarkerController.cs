using UnityEngine;

/// <summary>
/// The player's marker on the map, shown at an offset above the marker it stands on. Offset
/// triggers along the map tween the offset and play the marker's animation states.
/// </summary>
public class ProgressMarkerController : SingletonGameObject<ProgressMarkerController>
{
	[SerializeField] private Animator _animator;
	[SerializeField] private Vector3 _progressMarkerOffset;

	public Vector3 ProgressMarkerOffset { get { return _progressMarkerOffset; } }

	public Vector3 OriginalOffset { get; private set; }

	void Awake()
	{
		OriginalOffset = _progressMarkerOffset;
	}

	public void TweenOffset(Vector3 offset)
	{
		_progressMarkerOffset = offset;
		transform.localPosition = offset;
	}

	public void TriggerPlayerMarkerState(int layer, string state)
	{
		_animator.Play(state, layer);
	}
}
