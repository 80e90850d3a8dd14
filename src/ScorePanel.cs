/*
 * Holds the shared score and a best score saved in PlayerPrefs under "bestScore", and shows the
 * score through an ImageText padded with zeros to seven digits. Init must run first, since both
 * values are static. SetScore and AddScore update the best at once; Reset leaves it alone.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScorePanel : MonoBehaviour {

    public ImageText text;
    
    public static HideInt score;
    public static HideInt bestScore;

    public const int DIGITS = 7;

    public static void Init () {
        score = new HideInt(0);
        bestScore = new HideInt(PlayerPrefs.GetInt("bestScore", 0));
    }

    public void Reset () {
        score.n = 0;

        SetScoreText(0);
    }

    public void SetScore (int n) {
        score.n = n;

        UpdateBest();

        SetScoreText(n);
    }

    public void AddScore (int n) {
        score.n += n;

        UpdateBest();

        SetScoreText(score.n);
    }

    private void UpdateBest () {
        if (score.n > bestScore.n) {
            bestScore.n = score.n;

            // save best
            PlayerPrefs.SetInt("bestScore", bestScore.n);
        }
    }

    public void SetScoreText (int n) {
        string str = string.Empty + n;

        while (str.Length < DIGITS) str = "0" + str;

        text.SetText(str);
    }

    public void SetVisible (bool value) {
        text.SetVisible(value);
    }
}
