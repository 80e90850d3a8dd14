/*
 * Keeps a sign-in toggle in step with ServiceCtrl's signed-in state. Start reads the current
 * state. A click either signs in and updates when the result callback fires, or signs out and
 * updates at once. The off image shows while signed out, and the label is optional.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginButton : MonoBehaviour {

    public static LoginButton inst;

    public Image off;

    public Text text;

    // Use this for initialization
    void Start () {

        SetState(ServiceCtrl.SignedIn());
    }


	void Awake () {
        inst = this;
	}

    public void SetState (bool signedIn = false) {
        if (signedIn) {
            off.enabled = false;

            if (text != null) {
                text.text = " google play log out";
            }
        } else {
            off.enabled = true;

            if (text != null) {
                text.text = " google play log in";
            }
        }
    }

    public void OnClick () {
        if (!ServiceCtrl.SignedIn()) {
            ServiceCtrl.SignIn((bool result)=> {
                SetState(result);
            }, true);
        } else {
            ServiceCtrl.SignOut();
            SetState(false);
        }

        SoundGod.PlayButton();
    }
}
