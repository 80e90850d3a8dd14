/*
 * Entering the state destroys the animator's parent object, and the animator with it.
 */
using UnityEngine;
public class DestroyParentOnEnterState : StateMachineBehaviour {
  override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    GameObject.Destroy(animator.transform.parent.gameObject);
  }
}
