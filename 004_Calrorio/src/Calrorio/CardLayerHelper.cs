/*
 * Clears can_flip when its animator state is entered, and sets it along with flip_finished once
 * the layer 0 state has passed normalized time 1 outside a transition.
 */
using UnityEngine;

namespace Calrorio
{
    public class CardLayerHelper : StateMachineBehaviour
    {
        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.SetBool("can_flip", false);
        }

        override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // flipping animation has to play through at least once
            if (animator.GetBool("can_flip"))
                return;
            // Layer 0 is checked whatever layerIndex the state reports.
            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 1.0f && !animator.IsInTransition(0))
            {
                animator.SetBool("can_flip", true);
                if (!animator.GetBool("flip_finished"))
                    animator.SetBool("flip_finished", true);
            }
        }
    }
}
