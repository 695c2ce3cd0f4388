/*
 * Sets the Animator's Move parameter to -1 whenever the attached state exits.
 */
using UnityEngine;

public class TutorState : StateMachineBehaviour
{

    override public void OnStateExit( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
    {
        animator.SetInteger( "Move", -1 );
    }
}
