/*
 * Tweens the offset of a ProgressMarkerController that enters or leaves this trigger volume toward
 * a configured target, using LeanTween with quadratic ease-in-out, and sends it the "take_off"
 * marker state.
 */
using UnityEngine;

public class ProgressMarkerOffsetTrigger : MonoBehaviour {
	[Header("On Enter:")]
	public bool OnEnterEnabled;
	public Vector3 OnEnterTargetOffset;
	public float OnEnterDuration;

	[Header("On Exit:")]
	public bool OnExitEnabled;
	public bool UseOriginalOffset;
	public Vector3 OnExitTargetOffset;
	public float OnExitDuration;

	void OnTriggerEnter(Collider other) {
		var cont = other.GetComponent<ProgressMarkerController>();
		if (OnEnterEnabled && cont != null) {
			// Cancelling the object's running tweens first stops an earlier enter or exit tween
			// from writing the offset alongside this one.
			LeanTween.cancel(cont.gameObject, false);
			// LeanTween.value interpolates from the current ProgressMarkerOffset to the target
			// over OnEnterDuration seconds, passing each intermediate Vector3 to cont.TweenOffset.
			LeanTween.value(cont.gameObject, cont.TweenOffset, cont.ProgressMarkerOffset, OnEnterTargetOffset, OnEnterDuration)
				.setEase(LeanTweenType.easeInOutQuad);
			cont.TriggerPlayerMarkerState(0, "take_off");
		}
	}

	void OnTriggerExit(Collider other) {
		var cont = other.GetComponent<ProgressMarkerController>();
		if (OnExitEnabled && cont != null) {
			
			if (UseOriginalOffset)
			{
				// This overwrites the serialized field, so the value persists after this exit; it
				// is read from the singleton instance, not from cont.
				OnExitTargetOffset = SingletonGameObject<ProgressMarkerController>.Instance.OriginalOffset;
			}

			LeanTween.cancel(cont.gameObject, false);
			LeanTween.value(cont.gameObject, cont.TweenOffset, cont.ProgressMarkerOffset, OnExitTargetOffset, OnExitDuration)
				.setEase(LeanTweenType.easeInOutQuad);
			cont.TriggerPlayerMarkerState(0, "take_off");
		}
	}
}
