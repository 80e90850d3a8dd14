using UnityEngine;

/// <summary>
/// The options pop-up: each option flips a static flag and saves it to PlayerPrefs; Init loads them.
/// inst is the open pop-up, and GameGod slides it out through animator.
/// </summary>
public class Settings : MonoBehaviour {

    public static Settings inst;

    public static bool soundOn = true;
    public static bool screenShakeOn = true;
    public static bool debrisOn = true;
    public static bool scoreFxOn = true;
    public static bool repeatMoveOn = false;

    public Animator animator;

    public static void Init () {
        soundOn = PlayerPrefs.GetInt("soundOn", 1) == 1;
        screenShakeOn = PlayerPrefs.GetInt("screenShakeOn", 1) == 1;
        debrisOn = PlayerPrefs.GetInt("debrisOn", 1) == 1;
        scoreFxOn = PlayerPrefs.GetInt("scoreFxOn", 1) == 1;
        repeatMoveOn = PlayerPrefs.GetInt("repeatMoveOn", 0) == 1;
    }

    void Awake () {
        inst = this;
    }

    public void OnClickSound () {
        Flip("soundOn", ref soundOn);
    }

    public void OnClickScreenShake () {
        Flip("screenShakeOn", ref screenShakeOn);
    }

    public void OnClickDebris () {
        Flip("debrisOn", ref debrisOn);
    }

    public void OnClickScoreFx () {
        Flip("scoreFxOn", ref scoreFxOn);
    }

    public void OnClickRepeatMove () {
        Flip("repeatMoveOn", ref repeatMoveOn);
    }

    private void Flip (string key, ref bool value) {
        value = !value;

        PlayerPrefs.SetInt(key, value ? 1 : 0);

        SoundGod.PlayButton();
    }
}
