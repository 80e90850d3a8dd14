/*
 * Runs one static callback, shared by every instance, whenever a state carrying this behaviour is
 * entered.
 */
using UnityEngine;
using System;

public class CallbackOnEnterState : StateMachineBehaviour {
  public static Action callback;
  override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    if( callback != null )
      callback();
  }
}
