using UnityEngine;

public class PlayerQuickAttackBehaviour : StateMachineBehaviour
{
    // OnStateExit is called when a transition ends and the state machine finishes evaluating this state
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Resetting to 0 on exit keeps the animator from re-entering the quick attack that
        // StartAttack triggered by setting 1.
        animator.SetInteger("attackType", 0);
    }
}
