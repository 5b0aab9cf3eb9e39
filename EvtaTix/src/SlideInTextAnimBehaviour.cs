/*
 * Forwards each entry into and exit from the animator state it is attached to as an AnimatorEvent
 * raised on the shared Events instance. Each event carries the animator, state info and layer
 * index.
 */
using UnityEngine;

public class SlideInTextAnimBehaviour : StateMachineBehaviour {
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)	{	
		Events.Instance.Raise (new AnimatorEvent { 
			Event = AnimatorEvent.EventType.STATE_ENTER,
			SourceAnimator = animator,
			SourceStateInfo = stateInfo,
			SourceLayerIndex = layerIndex
		 });
		 
		// The base call runs after the event is raised, so listeners see the enter before any base
		// handling.
		base.OnStateEnter(animator, stateInfo, layerIndex);
	}
	
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)	{	
		Events.Instance.Raise (new AnimatorEvent { 
			Event = AnimatorEvent.EventType.STATE_EXIT,
			SourceAnimator = animator,
			SourceStateInfo = stateInfo,
			SourceLayerIndex = layerIndex
		 });
		 
		base.OnStateExit(animator, stateInfo, layerIndex);
	}
}
