/*
 * Runs the game's turn loop. Each fixed update steps through IDLE (read player input), PLAYER_MOVE
 * (play the move, then pave paths and have every enemy decide) and ENEMY_MOVE (run enemies for
 * Tile.MOVE_FRAMES frames, then advance the timer or kill the player). After the state step it
 * ticks effects, character anims, camera, scrolling and queued sound. Start sets the static
 * references in Gfx, Tile, Map, Anim and PopUp before NewGame builds the map. Sprite objects are
 * drawn from and returned to a small pool, and the DepthSorter list is kept in step with them.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameGod : MonoBehaviour
{
    // scene entry point
    public static GameGod inst;

    public enum State {
        IDLE,
        PLAYER_MOVE,
        ENEMY_MOVE,
        RESET
    }
        
    // objects and data on game level
    public static Stack<SpriteRenderer> spritePool = new Stack<SpriteRenderer>();

    // mouse hide
    int mouseHideCount;
    /// <summary>
    /// Counted in rendered frames without mouse movement, since UpdateMouseHide runs from Update.
    /// </summary>
    public const int MOUSE_HIDE_DELAY = 30;

    // public inspector objects
    public TimerPanel timerPanel;
    public ScorePanel scorePanel;
    public MultiplierPanel multiplierPanel;
    public OptionsButton settingsButton;
    public FontList font8;
    public FontList font16;
    public Camera cam;
    public bool debugging;

    // public static options
    public static bool DEBUG_TILES = false;
    /// <summary>
    /// While true, FixedUpdate does nothing until R is held.
    /// </summary>
    public static bool halt = false;

    // runtime objects
    [HideInInspector] public CamGod camGod;
    [HideInInspector] public Map map;
    /// <summary>
    /// anchor parents level objects and is emptied by NewGame. Pooled renderers are parented to
    /// poolAnchor instead, so that clearing skips them.
    /// </summary>
    [HideInInspector] public GameObject poolAnchor, anchor;

    /// <summary>
    /// Frames left in the current ENEMY_MOVE phase; set to Tile.MOVE_FRAMES when enemies are told to
    /// decide.
    /// </summary>
    int count;

    // public runtime data
    [HideInInspector] public State state;
    [HideInInspector] public int turnCount;
    bool keyPressed;

    int timeUnits;
    
    [HideInInspector] public List<Gfx> gfxs;
    [HideInInspector] public int frameCount;
    [HideInInspector] public Vector2 center;

    /// <summary>
    /// Records each renderer name passed to DestroySpriteObj since the last NewGame, to log repeat
    /// destructions. CreateSpriteObj renames every object with a running counter, so a repeat means
    /// the same object was destroyed twice.
    /// </summary>
    Dictionary<string, bool> destructLog;

    // debuggers
    public static VectorLayer debug;

    public static int screenshot = 0;
    public static int spriteCount = 0;

    // screen const
    public static float SCREEN_HEIGHT;
    public static float SCREEN_WIDTH;

    public static float MOVE_TICK;
    /// <summary>
    /// These are the steps passed to Anim.Tick while idle and while moving. Start sets both to 1.
    /// </summary>
    public static float FRAME_TICK;

    /// <summary>
    /// Destroyed renderers are kept for reuse only while the pool holds fewer than this. Any others
    /// are destroyed outright.
    /// </summary>
    public const int POOL_SIZE = 2;
 

    void Start() {
        inst = this;

        InitGame.Go();

        mouseHideCount = MOUSE_HIDE_DELAY;
        Gfx.gg = this;
        Tile.gg = this;
        Map.gg = this;
        Anim.gg = this;
        PopUp.gg = this;

        poolAnchor = new GameObject("pool");
        anchor = new GameObject("anchor");

        MOVE_TICK = 1f;
        FRAME_TICK = 1f;

        // must be at end of startup
        NewGame(State.IDLE);
    }

    // public methods

    // new map started - full rebuild
    public void NewGame(State launchState) {
        // destroy all child gos
        var children = anchor.GetComponentsInChildren<Transform>();
        // GetComponentsInChildren includes the anchor itself, which is skipped so only its
        // descendants are destroyed.
        foreach (var child in children) {
            if (child != anchor.transform)
            Destroy(child.gameObject);
        }

        anchor.transform.localPosition = new Vector3();

        // destructLog is reset here, so repeat-destruct logging covers only the current game.
        destructLog = new Dictionary<string, bool>();

        // new graphical FX
        gfxs = new List<Gfx>();

        // recreate cam
        camGod = new CamGod(cam);

        // new map entities
        map = new Map();

        // The camera target is set from the new map, and SkipPan then places the camera there at
        // once instead of panning.
        map.UpdateCamTarget();
        camGod.SkipPan();

        // reset panels
        scorePanel.Reset();
        timerPanel.Reset();
        multiplierPanel.Reset();

        turnCount = 1;
        frameCount = 0;
        state = launchState;

        map.player.Prepare();
    }

    //
    // primary update method
    //
    void FixedUpdate() {
        if (halt) {
            if (Input.GetKey(KeyCode.R)) {
                halt = false;
            } else {
                return;
            }
        }

        switch (state) {
            // animate hero
            case State.IDLE:
                // The state stays IDLE until CheckInput takes the player out of Actor.State.IDLE.
                map.player.CheckInput();

                // if player went anywhere, or attacked, advance game state
                if (map.player.state != Actor.State.IDLE) {
                    // cancel multiplier on non-attack move
                    if (map.player.state == Actor.State.WALK || map.player.state == Actor.State.DASH || map.player.state == Actor.State.DASH_HIT) {
                        // don't display 1x multis
                        if (MultiplierPanel.value.n > 1) {
                            // A dash places the cancel marker at the player's current position. A
                            // walk or a dash hit places it on the tile the player left.
                            AddMultiCancel(
                                map.player.state == Actor.State.DASH
                                    ? map.player.pos
                                    : map.player.prevPos
                            );
                        }
                        // Any walk or dash resets the multiplier, including one still at 1x.
                        multiplierPanel.Reset();
                    }

                    // increase combo counter where player killed actor
                    else if (map.player.state == Actor.State.ATTACK) {
                        multiplierPanel.Add();
                        SoundGod.PlaySfx("multi", 0.3f);
                    }

                    // One turn of input leads to a move, so the next frame runs PLAYER_MOVE.
                    state = State.PLAYER_MOVE;
                }
                break;

        
            case State.PLAYER_MOVE:
                map.player.Main();
                
                // wait until it finishes - trigger moves & decisions for enemies
                if (map.player.state == Actor.State.IDLE) {
                    // don't let enemy actors move if we were hump trapped
                    if (map.player.prevState == Actor.State.HUMP) {
                        // When the move that just ended followed a HUMP state, enemies skip their
                        // turn and the player is prepared for the next input at once.
                        state = State.IDLE;
                        map.player.Prepare(); // prepare next player turn right away
                    }
                    // enemy actors move next
                    else {
                        // pave playing field before queueing new monsters
                        List<Tile> origin = new List<Tile>();
                        // FillPath is seeded with the player as its only origin before any enemy
                        // decides.
                        origin.Add(map.player);
                        map.FillPath(origin);

                        // tell all enemies to decide what to do
                        for (var i = map.actors.Count - 1; i > -1; i--) {
                            map.actors[i].Decide();
                        }

                        // enemies move for a fixed number of frames
                        state = State.ENEMY_MOVE;
                        // The enemy phase lasts exactly this many fixed updates.
                        count = Tile.MOVE_FRAMES;
                    }
                }

                // Ratchet runs on every PLAYER_MOVE frame, including the one that hands over to
                // the enemies.
                map.Ratchet();
                break;

            // monsters act next
            case State.ENEMY_MOVE:
                // count is decremented before it is checked, so with MOVE_FRAMES of 8 the phase
                // ends on its eighth frame.
                count--;

                // The list is walked from the end so RemoveAt doesn't skip the next actor.
                // Inactive actors are removed here instead of being run.
                for (var i = map.actors.Count - 1; i > -1; i--) {
                    var actor = map.actors[i];
                    if (actor.active) {
                        actor.Main();
                    } else {
                        map.actors.RemoveAt(i);
                    }
                }

                if (count == 0) {
                    state = State.IDLE;

                    // turn advances only after everyone moves
                    if (timerPanel.value > 0) {
                        // A turn is used only while time remains. At zero the player is hit
                        // instead, and turnCount does not advance.
                        timerPanel.Turn();
                        turnCount++;
                    }

                    // if there is no time left, and the player is active - kill them
                    else if (map.player.active) {
                        map.player.Hit(Tile.Dir.NONE, true);
                    }

                    // The player is checked after enemies have moved and after any timeout hit. A
                    // dead player triggers Fail, otherwise the next turn is prepared.
                    if (!map.player.active) {
                        Fail();
                    } else {
                        map.player.Prepare();
                    }
                }
                break;

            default:
                break;
        }

        // update and remove frame gfxs
        for (var i = gfxs.Count - 1; i > -1; i--) {
            // Effects run on every fixed update whatever the state. One that goes inactive during
            // Main is killed and removed on the following update.
            var gfx = gfxs[i];
            if (gfx.active) {
                gfx.Main();
            } else {
                gfx.Kill();
                gfxs.RemoveAt(i);
            }
        }

        // ANIM ALL CHARS
        var sweep = (state == State.IDLE ? FRAME_TICK : MOVE_TICK);

        // player first
        if (map.player.active) {
            // The player's anim is ticked on its own. Anims in map.anims are pruned in the loop
            // below once inactive.
            map.player.anim.Tick(sweep);
        }

        for (var i = map.anims.Count - 1; i > -1; i--) {
            if (map.anims[i].active) {
                map.anims[i].Tick(sweep);
            } else {
                map.anims.RemoveAt(i);
            }
        }

        // RatchetScroll reads camGod.real after camGod.Main has run this frame.
        camGod.Main();
        RatchetScroll();

        SoundGod.PlayQueue();

        // R - reset (debug)
        if (Input.GetKeyDown(KeyCode.R)) {
            // While halted, holding R clears halt, and the frame on which R is pressed also
            // restarts the game here.
            TryAgain();
        }

        // Z - die (debug)
        if (Input.GetKeyDown(KeyCode.Z)) {
            Fail();
        }

        if (Input.GetKeyDown(KeyCode.P)) {
            // The counter increments on each capture, so the files are named screenshot0.png,
            // screenshot1.png and so on.
            ScreenCapture.CaptureScreenshot("screenshot" + screenshot++ + ".png");
        }

        // open settings
        if (Input.GetKeyDown(KeyCode.Escape)) {
            // open options when none
            if (Settings.inst == null) {
                // Options open only when PopUp.inst has no children, so they never stack on
                // another popup.
                if (PopUp.inst.transform.childCount == 0) {
                    PopUp.Create(PopUp.inst.optionsFab);
                    SoundGod.PlayButton();
                }

            // close open options
            } else {
                // Closing plays the slide-out animation instead of destroying the options popup
                // directly.
                Settings.inst.animator.SetTrigger("slide-out");
                SoundGod.PlayButton();
            }
        }

        frameCount++;
    }

    void Update() {
        UpdateMouseHide();
        // Depth sorting runs once per rendered frame, separate from the fixed-step game logic.
        DepthSorter.Sort();
    }

    //
    // public util
    //

    // spawn obj
    public GameObject CreatePrefabAt(GameObject prefab, Pos p) {
        var obj = Instantiate(prefab, new Vector3(), Quaternion.identity);
        obj.transform.parent = anchor.transform;

        // The position is set after parenting, so the screen vector is relative to anchor.
        obj.transform.localPosition = Tile.ScreenVec(p);

        return obj;
    }

    // create obj with sprite renderer, not prefab (too frequent with debris)
    public SpriteRenderer CreateSpriteObj(Sprite sprite, Vector3 v, string layer, string name = "sprite", Transform parent = null, bool depthSorted = true) {
        SpriteRenderer renderer;
        DepthSorter ds = null;
        GameObject go;
        Transform transform;

        // The counter suffix keeps names unique, which destructLog depends on.
        name = name + "-sc" + spriteCount;
        spriteCount++;

        // A pooled renderer is re-enabled and its colour, rotation and scale are reset, since the
        // previous user may have changed them.
        if (spritePool.Count > 0) {
            renderer = spritePool.Pop();
            renderer.enabled = true;
            renderer.color = Gfx.SHOW_COL;
            

            go = renderer.gameObject;
            transform = go.transform;
            transform.localRotation = Quaternion.identity;
            transform.localScale = new Vector3(1, 1, 1);
            
            // A reused object may still carry a DepthSorter. When sorting is wanted it is
            // reactivated, or added if missing, and put on DepthSorter.list; otherwise it is
            // destroyed.
            ds = go.GetComponent<DepthSorter>();
            
            // add back if destroyed
            if (depthSorted) {
                if (ds == null) {
                    ds = go.AddComponent<DepthSorter>();
                } else {
                    ds.active = true;
                }

                // add to list
                DepthSorter.list.Add(ds);
                ds.onList = true;
            } else {
                if (ds != null) {
                    Destroy(ds);
                }
            }

            renderer.name = name;
        } else {
            go = new GameObject(name);
            transform = go.transform;
            renderer = go.AddComponent<SpriteRenderer>();

            if (depthSorted) {
                ds = go.AddComponent<DepthSorter>();
            }
        }
        
        // always set layer
        renderer.sortingLayerName = layer;

        // parent if param - setting this changes local set
        if (parent == null) {
            transform.parent = anchor.transform;
        } else {
            transform.parent = parent;
        }

        // This is set after parenting, so v is local to the chosen parent.
        transform.localPosition = v;

        // supply sprite if necessary
        renderer.sprite = sprite;

        if (depthSorted) {
            // Callers read DepthSorter.last right after this call to get the sorter just attached,
            // as CreateDebris does.
            DepthSorter.last = ds;
        }

        return renderer;
    }

    public void DestroySpriteObj(SpriteRenderer renderer, DepthSorter ds = null, bool pool = true) {
        // A repeated name is only logged; the destruction still goes ahead.
        if (destructLog.ContainsKey(renderer.name)) {
            Debug.Log("Repeat destruct: " + renderer.name);
        }
        destructLog[renderer.name] = true;

        // The DepthSorter is deactivated and taken off the list only when the caller passes it in.
        if (ds != null) {
            ds.active = false;

            // remove from list
            if (ds.onList) {
                DepthSorter.list.Remove(ds);
                ds.onList = false;
            }
        }

        // An object goes to the pool only when pool is true and the pool has room. Pooled objects
        // stay alive but hidden until CreateSpriteObj pops them.
        if (pool && spritePool.Count < POOL_SIZE) {
            // hide renderer
            renderer.enabled = false;

            // donate to pool (will parent later)
            renderer.gameObject.transform.parent = poolAnchor.transform;

            // save
            spritePool.Push(renderer);
        }

        // not added to pool, destroy
        else {
            // sanity check
            var hadDS = renderer.gameObject.GetComponent<DepthSorter>();
            // Destroying an object that carries a DepthSorter without passing it in pauses the
            // editor via Debug.Break.
            if (hadDS != null && ds == null) {
                Debug.Log("DS not declared: " + renderer.name);
                Debug.Break();
            }

            Destroy(renderer.gameObject);
        }
    }

    public void Fail() {
        // The best score is reported before the death popup is created.
        ServiceCtrl.ReportScore(ScorePanel.bestScore.n);

        PopUp.Create(PopUp.inst.deathFab, 70);
    }

    public void TryAgain() {
        NewGame(GameGod.State.IDLE);
    }

    public void RatchetScroll() {
        // Floors the camera's left edge plus 1.6 units, converted to map columns by Map.INV_SCALE.
        var ratchet = Mathf.FloorToInt((camGod.real.x - CamGod.HALF_WIDTH + 1.6f) * Map.INV_SCALE);

        // set 1x left
        if (map.x < ratchet) {
            // DestroyLeft is called at most once per fixed update.
            map.DestroyLeft();

            // update player dash targets
            if (map.player.dashUIs.Count > 0) {
                // Existing dash markers are cleared and rebuilt after the left edge changes.
                map.player.ClearDashUI();
                map.player.SetDashUI();
            }
        }
    }

    public void CreateDebris(Tile.ID id, Pos p, int total) {
        if (! Settings.debrisOn) {
            return;
        }

        List<Sprite> items = null;

        // IDs not listed leave items null, so nothing spawns. WALL and GOLEM share wall debris,
        // and STAR and SPIKE share spike debris.
        switch(id) {
            case Tile.ID.WALL:
                items = Lib.inst.wallDebris;
                break;

            case Tile.ID.STAR:
                items = Lib.inst.spikeDebris;
                break;

            case Tile.ID.GOLEM:
                items = Lib.inst.wallDebris;
                break;

            case Tile.ID.PEON:
            case Tile.ID.PEON3:
            case Tile.ID.TRIBBLE:
            case Tile.ID.SCOUT:
                items = Lib.inst.monsterDebris;
                break;

            case Tile.ID.PLAYER:
                items = Lib.inst.playerDebris;
                break;

            case Tile.ID.POTION:
                items = Lib.inst.potionDebris;
                break;

            case Tile.ID.SPIKE:
                items = Lib.inst.spikeDebris;
                break;

            case Tile.ID.HAT:
                items = Lib.inst.hatDebris;
                break;
        }
            
        if (items != null) {
            CreateDebris(items, p, total);
        }
    }

    // create 1x1 floaty bits that drift as faded
    public void CreateDebris(List<Sprite> items, Pos p, int total) {
        // This check repeats here because this overload can be called directly with a sprite list.
        if (! Settings.debrisOn) {
            return;
        }

        for (var i = 0; i < total; i++) {
            var pos = Tile.ScreenVec(p);

            // Each piece takes a random sprite from items, starts at the tile's screen position
            // and is parented to anchor.
            var renderer = CreateSpriteObj(items[Rng.GetInt(items.Count)], pos, "fx", "debris", anchor.transform);

            // x and y speeds come from Rng.GetFloat(-2, 2) and z from Rng.GetFloat(2, 4), so each
            // piece drifts differently.
            var gfx = new DebrisGfx(renderer, DepthSorter.last, new Vector3(pos.x, pos.y), new Vector3(Rng.GetFloat(-2, 2), Rng.GetFloat(-2, 2), Rng.GetFloat(2, 4)), new Vector3(3, 3, 3));
            // Debris renderers go back through the sprite pool when the effect ends.
            gfx.killMethod = Gfx.KillMethod.LEVEL_SPRITE_POOL;

            gfxs.Add(gfx);
        }
    }

    public void AddScore(int value, Pos p) {
        // The panel gets the value times the multiplier, so 10 at 3x adds 30, while the popup is
        // given the raw value and the multiplier separately.
        scorePanel.AddScore(value * MultiplierPanel.value.n);
        if (Settings.scoreFxOn) {
            gfxs.Add(new ScoreGfx(value, MultiplierPanel.value.n, p));
        }
    }

    public void AddMultiCancel(Pos p) {
        if (Settings.scoreFxOn) {
            // The popup shows one less than the current multiplier value, with 0 as its
            // multiplier; at 4x it shows 3.
            gfxs.Add(new ScoreGfx(MultiplierPanel.value.n - 1, 0, p));
        }
        SoundGod.PlaySfx("multi-end", 0.5f);
    }

    /// <summary>
    /// The box is half-open: the left and bottom edges count as on screen, the right and top edges
    /// don't, and border widens every side.
    /// </summary>
    public bool OnScreen(float x, float y, float border = 0f) {
        return 
            x >= camGod.real.x - CamGod.HALF_WIDTH - border && 
            x < camGod.real.x + CamGod.HALF_WIDTH + border &&
            y >= camGod.real.y - CamGod.HALF_HEIGHT - border &&
            y < camGod.real.y + CamGod.HALF_HEIGHT + border;
    }

    // hide mouse while not in use
    void UpdateMouseHide() {
        var axisX = Input.GetAxis("Mouse X");
        var axisY = Input.GetAxis("Mouse Y");

        // mouse is still or doesn't exist
        if (axisX == 0 && axisY == 0) {
            // After MOUSE_HIDE_DELAY still frames the cursor is hidden. Any movement resets the
            // count and shows it again.
            if (mouseHideCount > 0) {
                mouseHideCount--;
            } else if (Cursor.visible) {
                Cursor.visible = false;
            }

        // mouse moved
        } else {
            // reset counter
            mouseHideCount = MOUSE_HIDE_DELAY;

            // show cursor
            if (! Cursor.visible) {
                Cursor.visible = true;
            }
        }
    }
}
