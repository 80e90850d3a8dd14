/*
 * Sets up the game's global systems. Go re-detects the platform and reinitialises the camera on
 * every call, then returns early on later calls, so the remaining setup runs only on the first
 * call.
 */
using UnityEngine;

public class InitGame
{
    public static Vector2 DEFAULT_SIZE = new Vector2(640,480);

    public const int TIME_UNIT = 60;

	public static bool initialized = false;

    public enum Platform { DEFAULT, IOS, ANDROID }
	private static Platform _platform = Platform.DEFAULT;
	public static Platform platform { get { return _platform; } }

	public static void Go( GameObject transitionPrefab=null )
    {
        switch ( Application.platform )
        {
            case RuntimePlatform.Android: _platform = Platform.ANDROID; break;
            case RuntimePlatform.IPhonePlayer: _platform = Platform.IOS; break;
            default: _platform = Platform.DEFAULT; break;
        }

        CamGod.Init();

        if ( initialized ) return;

        initialized = true;

        Settings.Init();

        Rng.Init(0);

        Tile.InitDirRotation();
        
        ScorePanel.Init();

        MultiplierPanel.Init();

        Lib.Init();

        SoundGod.Init(Lib.inst.audio);

        QualitySettings.vSyncCount = 2;
        Application.targetFrameRate = 30;

        // A stored best score above zero is reported through the sign-in callback, so it is sent
        // only once sign-in completes. With no stored score, the callback is left untouched.
        int best = PlayerPrefs.GetInt("bestScore",0);
        if ( best > 0 )
        {
			ServiceCtrl.signInCallback = delegate {
				ServiceCtrl.ReportScore(best,string.Empty);
			};
		}
    }
}
