using UnityEngine;

/// <summary>
/// On leaving this animation state, sets both detection switches to turn again.
/// </summary>
public class replace_depart : StateMachineBehaviour
{
    // OnStateExit is called when a transition ends and the state machine finishes evaluating this state
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        GameObject.Find("Detection_start").GetComponent<InterrupteurSas>().tourner = true;
        GameObject.Find("Detection").GetComponent<InterrupteurSas>().tourner = true;
    }
}
