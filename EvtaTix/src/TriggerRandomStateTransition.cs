/*
 * Sets a named integer animator parameter to a random index when its state is entered and resets
 * it to -1 on exit.
 */
using EvtaTix.Utilities;
using UnityEngine;

public class TriggerRandomStateTransition : StateMachineBehaviour {
	public int _numOutTransitionStates;
	public string _triggerName;
	
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if(_numOutTransitionStates > 0 && _triggerName != null) {
			// Uses the RandomNumberManager singleton when one exists. Otherwise
			// UnityEngine.Random.Range is used, whose integer form excludes the upper bound, so a
			// count of 3 yields 0, 1 or 2.
			if(SingletonGameObject<RandomNumberManager>.Exists) {
				animator.SetInteger(_triggerName, SingletonGameObject<RandomNumberManager>.Instance.Range(0, _numOutTransitionStates, false));
			} else {
				animator.SetInteger(_triggerName, Random.Range(0, _numOutTransitionStates));
			}
		} else {
			DebugLog.LogError("Unable to execute a random trigger.");
		}
	}
	
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if(_triggerName != null) {
			// -1 lies outside every index the enter step can choose.
			animator.SetInteger(_triggerName, -1);
		}
	}
}
