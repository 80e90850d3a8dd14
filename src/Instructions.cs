/*
 * On play, queues a screen transition whose callback destroys this object, and plays a button
 * sound.
 */
using System.Collections.Generic;
using UnityEngine;

public class Instructions : MonoBehaviour {

    public List<Animator> anims;

    public void OnClickPlay () {
        PopUp.Transition(()=>{
            Debug.Log("Instructions fade out.");
            Destroy(gameObject);
        });

        SoundGod.PlayButton();
    }
	
}
