/*
 * Builds the game's objects in code and returns a Scene holding GameGod, GameUI and the pop-up
 * root, which Host reads. Reflection fills every public Sprite or List<Sprite> field of Lib with
 * blank sprites named after the field. Each name in SOUNDS becomes a one-sample clip, and Panel
 * gives each panel a text child. The transition, death, options and debug-number prefabs are built
 * as templates, which stay inert until cloned. Only the instructions pop-up is added live under
 * the pop-up root, so it is open from the first frame. Later steps read earlier ones, as when
 * GameUI takes GameGod's panels, so the order matters.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds in code what the game's scene holds (no scene files): the camera, Lib with blank
/// placeholder art and silent sounds, the fonts, GameGod with its panels, GameUI, the pop-up root
/// with its prefabs, and the instructions pop-up open as a first-time player sees it.
/// </summary>
public class Scene {
    /// <summary>
    /// lib.audio gets one clip per name, in this order.
    /// </summary>
    public static string[] SOUNDS = {
        "button", "multi", "multi-end", "charge", "bump", "hat-hit", "death", "step", "eat", "blast",
        "potion-die", "gem", "scout-die", "spike-die", "tribble-die", "peon-die", "peon3-die",
        "golem-die", "star-die", "wall-die1", "wall-die2", "wall-die3", "wall-die4"
    };

    public GameGod gameGod;
    public GameUI gameUI;
    public PopUp popUp;

    public static Scene Build() {
        var scene = new Scene();

        // a 3:2 screen, so CamGod.WIDTH is 240
        Screen.width = 480;
        Screen.height = 320;
        var camObj = new GameObject("Main Camera");
        // The MainCamera tag lets Camera.main find this camera; the engine's culling step reads
        // the view through Camera.main.
        camObj.tag = "MainCamera";
        var cam = camObj.AddComponent<Camera>();

        var lib = new GameObject("Lib").AddComponent<Lib>();
        // Only fields of these two types are filled. Each List<Sprite> gets 10 blank 16 by 16
        // sprites named after the field plus an index, and each Sprite gets one 16 by 16 blank;
        // other fields stay as they are.
        foreach (var field in typeof(Lib).GetFields()) {
            if (field.FieldType == typeof(List<Sprite>)) {
                field.SetValue(lib, Blanks(field.Name, 10, 16, 16));
            } else if (field.FieldType == typeof(Sprite)) {
                field.SetValue(lib, Sprite.Create(field.Name, 16, 16));
            }
        }
        // Replaces the 10 generic blanks the loop gave this field with 9 by 11 digits,
        // scoreDigits0 to scoreDigits9.
        lib.scoreDigits = Blanks("scoreDigits", 10, 9, 11);
        // Each clip has 1 sample, 1 channel and 44100 Hz and is not streamed, so it is silent and
        // ends at once.
        lib.audio = SOUNDS.Select(name => AudioClip.Create(name, 1, 1, 44100, false)).ToList();

        var font8 = new GameObject("font8").AddComponent<FontList>();
        // 53 glyph sprites per font: 8 by 8 for font8, 16 by 16 for font16.
        font8.sprites = Blanks("font8-", 53, 8, 8).ToArray();
        var font16 = new GameObject("font16").AddComponent<FontList>();
        font16.sprites = Blanks("font16-", 53, 16, 16).ToArray();

        var gg = scene.gameGod = new GameObject("GameGod").AddComponent<GameGod>();
        gg.cam = cam;
        gg.font8 = font8;
        gg.font16 = font16;
        // GameGod's panels are made first, because GameUI below takes the same objects instead of
        // making its own.
        gg.timerPanel = Panel<TimerPanel>("timer", font8);
        gg.scorePanel = Panel<ScorePanel>("score", font8);
        gg.multiplierPanel = Panel<MultiplierPanel>("multiplier", font8);
        gg.settingsButton = new GameObject("settingsButton").AddComponent<OptionsButton>();

        var ui = scene.gameUI = new GameObject("GameUI").AddComponent<GameUI>();
        ui.timerPanel = gg.timerPanel;
        ui.scorePanel = gg.scorePanel;
        ui.multiplierPanel = gg.multiplierPanel;
        // The plate is a child of GameUI; Host.Swipe reaches it through ui.swipePlate.gameObject.
        var plate = new GameObject("swipePlate", ui.transform);
        ui.swipePlate = plate.AddComponent<Image>();
        // SwipePlate sits on the same object as the Image, where Host.Swipe finds its pointer
        // handlers with GetComponent.
        plate.AddComponent<SwipePlate>();

        var popUp = scene.popUp = new GameObject("PopUp").AddComponent<PopUp>();

        // The third argument makes this a template, so its components do not wake until it is
        // cloned.
        var transition = new GameObject("transition", null, true);
        var fade = transition.AddComponent<Animator>();
        fade.AddState("in", null);
        fade.AddState("change-over", null, new CallbackOnEnterState());
        fade.AddState("out", null);
        fade.AddState("end", null, new DestroyOnEnterState());
        popUp.transitionFab = transition;

        var death = new GameObject("death", null, true);
        var deathPopUp = death.AddComponent<DeathPopUp>();
        deathPopUp.title = new GameObject("title", death.transform).AddComponent<ImageText>();
        deathPopUp.msg = new GameObject("msg", death.transform).AddComponent<ImageText>();
        popUp.deathFab = death;

        var options = new GameObject("options", null, true);
        var settings = options.AddComponent<Settings>();
        settings.animator = options.AddComponent<Animator>();
        settings.animator.AddState("slide-in", null);
        settings.animator.AddState("shown", null);
        settings.animator.AddState("slide-out", "slide-out");
        settings.animator.AddState("gone", null, new DestroyOnEnterState());
        // The login button is a child of the options template, so it comes with each clone; Host
        // finds it under the pop-up root only while options is open.
        var login = new GameObject("login", options.transform).AddComponent<LoginButton>();
        login.off = new GameObject("off", login.transform).AddComponent<Image>();
        login.text = new GameObject("text", login.transform).AddComponent<Text>();
        popUp.optionsFab = options;

        var debugNum = new GameObject("debugNum", null, true);
        debugNum.AddComponent<SpriteText>();
        lib.debugNumPrefab = debugNum;

        // Not a template, so it wakes now, and Host's "play" click finds it before any other
        // pop-up exists.
        new GameObject("instructions", popUp.transform).AddComponent<Instructions>();

        return scene;
    }

    /// <summary>
    /// Each name gets an index appended: Blanks("font8-", 53, 8, 8) gives font8-0 to font8-52.
    /// </summary>
    static List<Sprite> Blanks(string name, int count, float width, float height) {
        return Enumerable.Range(0, count).Select(i => Sprite.Create(name + i, width, height)).ToList();
    }

    /// <summary>
    /// T must have a public field named text that an ImageText fits; the label is a child object
    /// named text that uses the given font.
    /// </summary>
    static T Panel<T>(string name, FontList font) where T : MonoBehaviour, new() {
        var panel = new GameObject(name).AddComponent<T>();
        var text = new GameObject("text", panel.transform).AddComponent<ImageText>();
        text.fontList = font;
        typeof(T).GetField("text").SetValue(panel, text);
        return panel;
    }
}
