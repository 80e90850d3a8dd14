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
        soundOn = Flip("soundOn", soundOn);
    }

    public void OnClickScreenShake () {
        screenShakeOn = Flip("screenShakeOn", screenShakeOn);
    }

    public void OnClickDebris () {
        debrisOn = Flip("debrisOn", debrisOn);
    }

    public void OnClickScoreFx () {
        scoreFxOn = Flip("scoreFxOn", scoreFxOn);
    }

    public void OnClickRepeatMove () {
        repeatMoveOn = Flip("repeatMoveOn", repeatMoveOn);
    }

    private bool Flip (string key, bool value) {
        value = !value;

        PlayerPrefs.SetInt(key, value ? 1 : 0);

        SoundGod.PlayButton();

        return value;
    }
}
