/*
 * Gates activations of a collider-based trigger: subclasses call ActivateTrigger and act only when
 * it returns true, while CurrentState keeps TriggerCollider's enabled flag in step.
 */
using UnityEngine;

public class Trigger : MonoBehaviour {
	public bool TriggerOnce;
	public Collider TriggerCollider;

	private bool Triggered;
	private State _currentState;

	public State CurrentState {
		get { return _currentState; }
		set {
			_currentState = value;
			switch (value) {
				case State.Disabled:
					TriggerCollider.enabled = false;
					break;
				case State.Enabled:
					TriggerCollider.enabled = true;
					break;
			}
		} }

	public virtual bool ActivateTrigger() {
		if (TriggerOnce) {
			if (!Triggered) {
				CurrentState = State.Disabled;
				Triggered = true;
				return true;
			}

			// Repeat calls on a one-shot trigger disable the collider again and report false.
			CurrentState = State.Disabled;
			return false;
		}

		return true;
	}

	public enum State
	{
		Disabled,
		Enabled
	}
}
