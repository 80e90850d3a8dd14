/*
 * Drives the game from typed text and prints what it shows. Start prints the legend, runs one
 * frame, settles and prints the view. Each Command does one of four things: it holds a key for one
 * frame, waits a number of frames, queues a pointer drag on the swipe plate, or clicks a pop-up
 * button; it then settles and prints again. Settle keeps running frames while Busy sees the game
 * state, a pending swipe, a due or queued pop-up, or a playing animator, up to SETTLE_LIMIT. Show
 * writes Status, which also empties every sound channel's played list, then one text row per map
 * row across the camera's tile width, with each cell drawn through Cell and CHARS.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Plays Unity's part: runs the scene's frames from typed commands and prints what the game shows
/// as a status line and the part of the map on screen.
/// </summary>
public class Host {
    /// <summary>
    /// Caps how many frames Settle runs while Busy holds, so a game that never turns idle still
    /// returns after 1000 frames plus the one final frame.
    /// </summary>
    public const int SETTLE_LIMIT = 1000;

    /// <summary>
    /// Maps a command's first word to a key held for exactly one frame; the word is lowered first,
    /// so "W" and "Up" work too.
    /// </summary>
    public static Dictionary<string, KeyCode> KEYS = new Dictionary<string, KeyCode>() {
        {"w", KeyCode.W}, {"a", KeyCode.A}, {"s", KeyCode.S}, {"d", KeyCode.D},
        {"up", KeyCode.UpArrow}, {"left", KeyCode.LeftArrow}, {"down", KeyCode.DownArrow}, {"right", KeyCode.RightArrow},
        {"esc", KeyCode.Escape}, {"space", KeyCode.Space}, {"r", KeyCode.R}, {"z", KeyCode.Z}, {"p", KeyCode.P}
    };

    public static string LEGEND = "legend: @ you, x you dead, # wall, X rock, $ gem wall, B bomb wall, ! potion, p peon, P peon3, s scout, " +
        "d dodger, ^ spike, k push-spike, t tribble, e tribble egg, g golem, G bomb golem, * star, + push-star, . floor";

    /// <summary>
    /// Tile ids missing here print as '?'. The player, the egg 'e', floor and off-map blanks are
    /// not looked up here, because Cell picks them before this lookup.
    /// </summary>
    static Dictionary<Tile.ID, char> CHARS = new Dictionary<Tile.ID, char>() {
        {Tile.ID.WALL, '#'}, {Tile.ID.INDESTRUCTIBLE, 'X'}, {Tile.ID.GEM_WALL, '$'}, {Tile.ID.BOMB_WALL, 'B'},
        {Tile.ID.POTION, '!'}, {Tile.ID.PEON, 'p'}, {Tile.ID.PEON3, 'P'}, {Tile.ID.SCOUT, 's'}, {Tile.ID.DODGER, 'd'},
        {Tile.ID.SPIKE, '^'}, {Tile.ID.PUSH_SPIKE, 'k'}, {Tile.ID.TRIBBLE, 't'}, {Tile.ID.GOLEM, 'g'},
        {Tile.ID.BOMB_GOLEM, 'G'}, {Tile.ID.STAR, '*'}, {Tile.ID.PUSH_STAR, '+'}
    };

    public Scene scene;
    TextWriter output;

    public Host(Scene scene, TextWriter output) {
        this.scene = scene;
        this.output = output;
    }

    public void Start() {
        output.WriteLine(LEGEND);
        // One frame runs before Settle, so the scripts built by Scene.Build get their Start calls
        // before Busy reads their state.
        Engine.Frame();
        Settle();
        Show();
    }

    public void Command(string line) {
        // Case and extra spaces are dropped, so "  Wait   3 " splits into "wait" and "3".
        var words = line.Trim().ToLower().Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) {
            return;
        }
        if (KEYS.ContainsKey(words[0])) {
            // The key is released before Settle, so it is down in this one frame only and never
            // repeats into the settling frames.
            Input.SetKey(KEYS[words[0]], true);
            Engine.Frame();
            Input.SetKey(KEYS[words[0]], false);
        } else if (words[0] == "wait" && words.Length == 2 && int.TryParse(words[1], out int frames)) {
            // A count of 0 or less runs no frames here, but Settle below still runs at least one.
            for (int i = 0; i < frames; i++) Engine.Frame();
        } else if (words[0] == "swipe" && words.Length == 2 && Swipe(words[1])) {
            Engine.Frame();
        } else if (words[0] == "click" && words.Length == 2 && Click(words[1])) {
            Engine.Frame();
        } else {
            output.WriteLine("unknown or unavailable command: " + line.Trim());
            // An unknown command runs no frame and prints no map, only the message.
            return;
        }
        Settle();
        Show();
    }

    // runs frames until the game waits for input and any pop-up that is due has opened, then one
    // frame in which the game reads no key, so the next command is a new press
    void Settle() {
        for (int i = 0; i < SETTLE_LIMIT && Busy(); i++) Engine.Frame();
        Engine.Frame();
    }

    bool Busy() {
        var popUp = scene.popUp;
        // Each clause keeps Settle stepping: GameGod is not IDLE, a swipe has not yet been cleared
        // by SwipePlate, a pop-up is delayed or queued, or an animator under the pop-up root is
        // still playing.
        return scene.gameGod.state != GameGod.State.IDLE || SwipePlate.swipe != Tile.Dir.NONE || popUp.delayedPopUp != null || popUp.popUpQueue.Count > 0
            || popUp.GetComponentsInChildren<Animator>().Any(a => a.playing);
    }

    bool Swipe(string direction) {
        // Each step is 60 screen pixels along one axis; SwipePlate uses only the longer axis and
        // its sign, so the size just has to be nonzero.
        var step = new Dictionary<string, Vector2>() {
            {"up", new Vector2(0, 60)}, {"down", new Vector2(0, -60)}, {"left", new Vector2(-60, 0)}, {"right", new Vector2(60, 0)}
        };
        if (!step.ContainsKey(direction)) {
            return false;
        }
        var plate = scene.gameUI.swipePlate.gameObject;
        // The drag starts at the screen centre: (240, 160) on the 480 by 320 screen that Scene
        // builds, so "up" ends at (240, 220).
        var from = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
        // Queued down before up, so the plate records the start before it measures the drag; both
        // handlers run in the next frame's Update phase.
        Engine.pointerEvents.Add(() => plate.GetComponent<IPointerDownHandler>().OnPointerDown(new PointerEventData() { position = from }));
        Engine.pointerEvents.Add(() => plate.GetComponent<IPointerUpHandler>().OnPointerUp(new PointerEventData() { position = from + step[direction] }));
        return true;
    }

    bool Click(string button) {
        // All four lookups run before the switch, and each is null when no object under the pop-up
        // root has that component.
        var death = Open<DeathPopUp>();
        var instructions = Open<Instructions>();
        var settings = Open<Settings>();
        var login = Open<LoginButton>();
        switch (button) {
            case "play":
                // "play" goes to the death pop-up when it and the instructions are both open.
                if (death != null) death.OnClickPlay();
                else if (instructions != null) instructions.OnClickPlay();
                else return false;
                return true;
            case "scores":
                if (death == null) return false;
                death.OnClickScores();
                return true;
            case "login":
                if (login == null) return false;
                login.OnClick();
                return true;
        }
        // Every button left needs the options pop-up; an unknown name also ends here, or below,
        // with false.
        if (settings == null) {
            return false;
        }
        switch (button) {
            case "sound": settings.OnClickSound(); return true;
            case "shake": settings.OnClickScreenShake(); return true;
            case "debris": settings.OnClickDebris(); return true;
            case "scorefx": settings.OnClickScoreFx(); return true;
            case "repeat": settings.OnClickRepeatMove(); return true;
        }
        return false;
    }

    T Open<T>() {
        // Searches the pop-up root's own components and then all its descendants, and takes the
        // first match; gives null when there is none.
        return scene.popUp.GetComponentsInChildren<T>().FirstOrDefault();
    }

    public void Show() {
        output.WriteLine(Status());
        var map = scene.gameGod.map;
        // Rows cover the whole map height, but columns cover only the camTileWidth tiles from
        // map.left, so the print is the strip the camera shows.
        for (int y = 0; y < map.height; y++) {
            var row = new char[map.camTileWidth];
            for (int x = 0; x < map.camTileWidth; x++) row[x] = Cell(map, new Pos(map.left + x, y));
            output.WriteLine(new string(row));
        }
    }

    public string Status() {
        var gg = scene.gameGod;
        var player = gg.map.player;
        // Names come from the root's direct children only, with the "(Clone)" suffix cut, so
        // "death(Clone)" prints as "death".
        var popUps = scene.popUp.transform.Cast<Transform>().Select(t => t.name.Replace("(Clone)", string.Empty));
        // The sounds are copied into a list before the channels are cleared, so each sound appears
        // in one status line only; a second Status call right after lists none.
        var sounds = SoundGod.channels.Where(c => c != null).SelectMany(c => c.played).ToList();
        foreach (var channel in SoundGod.channels) if (channel != null) channel.played.Clear();
        var login = Open<LoginButton>();
        var death = Open<DeathPopUp>();
        // Blank lines in the death message become ", " to keep the status on one line.
        return "turn " + gg.turnCount + " | score " + ScorePanel.score.n + " (best " + ScorePanel.bestScore.n + ")" +
            " | x" + MultiplierPanel.value.n + " | turns left " + gg.timerPanel.value +
            " | hat " + (player.hat ? "on" : "off") + " | dash " + player.dashCount + (player.dash ? " armed" : string.Empty) +
            " | pop-ups: " + string.Join(",", popUps) + (login != null ? " [" + login.text.text.Trim() + "]" : string.Empty) +
            (death != null ? " [" + death.title.text + ": " + death.msg.text.Replace("\n\n", ", ") + "]" : string.Empty) +
            " | sounds: " + string.Join(" ", sounds);
    }

    static char Cell(Map map, Pos p) {
        // The player is drawn over any tile on its cell: '@' while active, 'x' otherwise.
        if (map.player.pos == p) {
            return map.player.active ? '@' : 'x';
        }
        Tile t = map.GetTile(p);
        if (t == null) {
            // An empty cell prints '.' inside the map and a space outside it, where the camera
            // strip runs past the map's edge.
            return map.Contains(p) ? '.' : ' ';
        }
        // A TRIBBLE tile whose Actor harmless flag is set prints as the egg 'e'.
        if (t.id == Tile.ID.TRIBBLE && (t as Actor).harmless) {
            return 'e';
        }
        return CHARS.ContainsKey(t.id) ? CHARS[t.id] : '?';
    }
}
