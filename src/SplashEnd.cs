/*
 * When the animator leaves its state, this stops the animator and has the SplashScript on the same
 * object move itself aside.
 */
using UnityEngine;

public class SplashEnd : StateMachineBehaviour {

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
	}
	
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.enabled = false;
		((SplashScript)animator.gameObject.GetComponent<MonoBehaviour>()).move ();
	}
}
