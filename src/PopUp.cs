/*
 * Spawns pop-up prefabs under the scene's instance and runs screen transitions. Transition queues
 * a callback and instantiates the transition prefab. TransitionChangeOver, registered with
 * CallbackOnEnterState in Awake, runs the oldest queued callback, one per call. Create with a
 * delay holds the prefab in delayedPopUp, and FixedUpdate counts the delay down. Later delayed
 * pop-ups wait in popUpQueue.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class PopUp : MonoBehaviour {
    
    public static GameGod gg;
    
    public static PopUp inst;

    public GameObject transitionFab;
    public GameObject deathFab;

    public GameObject optionsFab;

    public Queue<System.Action> transitionQueue;
    public Queue<PopUpDelay> popUpQueue;
    public PopUpDelay delayedPopUp;

    void Awake () {
        inst = this;
        transitionQueue = new Queue<System.Action>();
        popUpQueue = new Queue<PopUpDelay>();

        CallbackOnEnterState.callback = TransitionChangeOver;
    }
    
    public class PopUpDelay {
        public GameObject popUp;
        public int count;

        public PopUpDelay (GameObject popUp, int count) {
            this.popUp = popUp;
            this.count = count;
        }
    }

    public static void Create (GameObject prefab, int delay = 0) {
        if (delay == 0) {
            GameObject.Instantiate( prefab, inst.transform);
        } else {
            PopUpDelay _po = new PopUpDelay(prefab, delay);

            // A delayed pop-up goes straight to delayedPopUp only when nothing is pending, so
            // requests appear in order.
            if (inst.delayedPopUp == null && inst.popUpQueue.Count == 0) {
                inst.delayedPopUp = _po;
            } else {
                inst.popUpQueue.Enqueue(_po);
            }
        }
    }

    public static void Transition (System.Action callback) {
        inst.transitionQueue.Enqueue(callback);

        GameObject.Instantiate(inst.transitionFab, inst.transform);
    }

    public static void TransitionChangeOver () {
        if (inst.transitionQueue.Count == 0) Debug.Log("transition queue empty - something has gone wrong");

        System.Action _callback = inst.transitionQueue.Dequeue();

        _callback();
    }

    private void FixedUpdate () {
        if (delayedPopUp != null) {
            // Example: delay 2 counts down to 0 over two fixed steps and instantiates on the
            // third. The next queued item is taken on the step after.
            if (delayedPopUp.count > 0) {
                delayedPopUp.count --;
            } else {
                GameObject.Instantiate(delayedPopUp.popUp, transform);
                delayedPopUp = null;
            }
        } else {
            if (popUpQueue.Count > 0) {
                delayedPopUp = popUpQueue.Dequeue();
            }
        }
    }

}
