/*
 * An Animator state behaviour that fires the dance trigger Tom selected at startup each time its
 * state is entered. With the empty default, nothing is fired.
 */
using UnityEngine;

public class TomStateMachine : StateMachineBehaviour
{

	public int numberOfVariations;
	public string theDanceTrigger = string.Empty;

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{

		if (theDanceTrigger != string.Empty) {
			animator.SetTrigger (theDanceTrigger);
		}

	}


	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
	}
	
	override public void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
	{
	}
}
