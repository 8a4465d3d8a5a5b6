using UnityEngine;
/// <summary>
/// Keeps this state's animation at real-time speed whatever nonzero Time.timeScale is.
/// </summary>
public class GameAnimationsScript : StateMachineBehaviour
{
	private float timeScale;
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Dividing by timeScale cancels the global slow-down. No speed can undo a timeScale of 0,
		// so the speed then stays 1.
		animator.speed = Time.timeScale == 0 ? 1 : 1/Time.timeScale;
		timeScale = Time.timeScale;
	}
	
	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Speed is recomputed only when timeScale changes mid-state.
		if(timeScale != Time.timeScale)
		{
			animator.speed = Time.timeScale == 0 ? 1 : 1/Time.timeScale;
			timeScale = Time.timeScale;
		}
	}
	
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Restores normal speed so other states are not affected.
		animator.speed = 1;
	}
}
