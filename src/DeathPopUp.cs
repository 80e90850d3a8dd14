/*
 * Builds the end-of-run pop-up text on Start. The title depends on whether the timer reached zero,
 * and scores are zero-padded to ScorePanel.DIGITS. Space or the play button restarts the game
 * inside a PopUp transition and then destroys the pop-up.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeathPopUp : MonoBehaviour{
  public static bool timeOut = false;
  public ImageText title;
  public ImageText msg;

  void Start() {
    title.fontList = GameGod.inst.font16;
    msg.fontList = GameGod.inst.font8;

    if( GameGod.inst.timerPanel.value == 0 )
      title.text = "time out";
    else
      title.text = "dead";

    string alt = string.Empty;

    // Only a strictly lower score shows the old best, so tying the best also reads "new best!".
    if( ScorePanel.score.n < ScorePanel.bestScore.n ) {
      alt += "best  " + ScorePanel.bestScore.n.ToString("D" + ScorePanel.DIGITS);
    } else {
      alt += "new  best!";
    }
    msg.text = alt + "\n\nscore  " + ScorePanel.score.n.ToString("D" + ScorePanel.DIGITS);
  }

  void Update() {
    if( Input.GetKeyDown(KeyCode.Space) )
      OnClickPlay();
  }

  public void OnClickPlay() {
    PopUp.Transition(()=>{
      GameGod.inst.TryAgain();
      Destroy(gameObject);
    });
    SoundGod.PlayButton();
  }

  public void OnClickScores() {
    ServiceCtrl.ShowLeaderboardUI();
    SoundGod.PlayButton();
  }

}
