using UnityEngine;

/// <summary>
/// Turns left in the run; GameGod kills the player when a turn ends at 0.
/// </summary>
public class TimerPanel : MonoBehaviour {

    public ImageText text;

    public int value;

    public void Reset () {
        value = InitGame.TIME_UNIT;

        SetText(value);
    }

    public void Turn () {
        value--;

        SetText(value);
    }

    public void SetText (int n) {
        text.SetText(string.Empty + n);
    }
}
