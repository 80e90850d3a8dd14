/*
 * Shows the shared multiplier as "x" plus a value padded to two digits, and keeps a best value
 * saved in PlayerPrefs under "bestMultiplier". Init must run first, since both values are static.
 * Add also starts a scale pulse: Update steps t down by 0.1 each frame until it reaches 0.
 */
using UnityEngine;

public class MultiplierPanel : MonoBehaviour {

    public ImageText text;

    public static HideInt value;
    public static HideInt bestValue;

    private float t = 0f;
    private const float T_STEP = 0.1f;

    public const int DIGITS = 2;

    public static void Init () {
        value = new HideInt(1);
        bestValue = new HideInt(PlayerPrefs.GetInt("bestMultiplier", 1));
    }

    void Update () {
        if (t > 0f) {
            t -= T_STEP;

            float _scale = (float)Easing.Nope(t, 1, 0.25f, 1);

            text.transform.localScale = new Vector3(_scale, _scale, _scale);
        }
    }

    public void Add () {
        value.n += 1;

        UpdateBest();

        t = 1f;

        SetText(value.n);
    }

    private void UpdateBest () {
        if (value.n > bestValue.n) {
            bestValue.n = value.n;

            // save best
            PlayerPrefs.SetInt("bestMultiplier", bestValue.n);
        }
    }

    public void Reset () {
        value.n = 1;

        SetText(value.n);
    }

    public void SetValue (int n) {
        value.n = n;

        SetText(n);
    }

    public void SetText (int n) {
        string str = string.Empty + n;

        while (str.Length < DIGITS) str = "0" + str;

        // Example: 3 becomes "x03"; values of two or more digits are not padded.
        text.SetText("x" + str);
    }
}
