/*
 * Entering the state destroys the animated object itself.
 */
using UnityEngine;

public class DestroyOnEnterState : StateMachineBehaviour {
  override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    GameObject.Destroy(animator.gameObject);
  }
}
