using UnityEngine;

/// <summary>
/// Used to terminate the sequence if any of the listed features is disabled.
/// </summary>
public class CheckFeatureGates : SequenceItem {
	[SerializeField]
	private FeatureGates.FeatureType[] _checkFeatureGates;

	protected override void Enable() {
		// An empty list passes straight through. The first disabled feature ends the sequence
		// without checking the rest.
		int count = _checkFeatureGates.Length;
		for (int i = 0; i < count; i++) {
			if (SingletonGameObject<GameManager>.Instance.FeatureGates.IsFeatureDisabled (_checkFeatureGates [i])) {
                Events.Instance.Raise(new SequenceEvent() {
					Event = SequenceEvent.EventType.SEQUENCE_TERMINATE,
                    SequenceIdentifier = SequenceId
				});
				return;
			}
		}
		StopSequenceItem ();
		return;
	}

	protected override void Disable() {

	}
}
