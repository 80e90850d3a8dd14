/*
 * Holds scene references to the canvas, swipe plate, HUD panels and a debug text field, and
 * flushes PlayerPrefs to disk when the application quits.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameUI : MonoBehaviour {
  public static GameGod gg;

  public RectTransform canvasTransform;
  public Image swipePlate;
  public TimerPanel timerPanel;
  public ScorePanel scorePanel;
  public MultiplierPanel multiplierPanel;

  public Text debugInfo;

  private const float PAUSE_BUTTON_INSET = 5;
  // Use this for initialization
  void Start () {
  }

  // Update is called once per frame
  void Update () {
  }

  void OnApplicationQuit () {
    PlayerPrefs.Save();
  }

  public static void CheckpointSave() {
  }
  
  public static void ClearCheckpoint() {
  }
}
