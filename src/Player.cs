/*
 * Runs the player actor, which GameGod drives instead of the map's actor list. Each turn
 * CheckInput turns keys or a swipe into one cardinal move through Move and SetState, Animate picks
 * the scene for the resulting state and updates the dash charge, and Main plays the gfx chain,
 * applying hits and returning to IDLE. Prepare then redraws the idle or charge pose, the dash path
 * preview and the danger markers. dashCount, dash and quaffed carry the charge between these
 * calls, and dashDir lets the dash preview hide danger markers in the same direction.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Player : Actor {
    /// <summary>
    /// Bit flags; LoadKeys and the swipe are ORed in, so pressing two directions at once gives a
    /// combined value that does not move.
    /// </summary>
    public Tile.Dir input;
    public bool hat;
    public Tile.Dir facing;
    /// <summary>
    /// Appended to every scene name; "Hat" while the hat is worn, empty once it is knocked off.
    /// </summary>
    public string suffix;
    /// <summary>
    /// Rises by one per ATTACK; at 2 or more, dash is set and the charge pose is shown.
    /// </summary>
    public int dashCount;
    /// <summary>
    /// Set outside this class; Animate clears it on every call, so it only affects the DASH_ATTACK
    /// that follows in Main.
    /// </summary>
    public bool quaffed;
    public Anim chargeAnim, swipePromptAnim;
    public const int DASH_DELAY = 2;
    public const int PROMPT_DELAY = 90;
    public bool firstMove;
    public List<SpriteRenderer> dashUIs;
    public List<DepthSorter> dashUIsDs;
    public Dictionary<Tile.Dir, Anim> danger;
    public Dictionary<Tile.Dir, bool> dashDir;
    public static int total;

    public Player(Pos p) : base(p, ID.PLAYER){
        team = Team.PLAYER;
        // GameGod runs the player itself
        Tile.map.actors.Remove(this);
        hat = true;
        suffix = "Hat";
        facing = Tile.Dir.RIGHT;
        anim = new Anim(renderer, depthSorter, Lib.inst.playerScenes, "idleRightHat");
        chargeAnim = Tile.map.AddAnim(Tile.gg.CreateSpriteObj(Lib.inst.blank, new Vector3(), "fx", "charge", transform), DepthSorter.last, Lib.inst.playerScenes, "hide");
        swipePromptAnim = Tile.map.AddAnim(Tile.gg.CreateSpriteObj(Lib.inst.blank, new Vector3(), "ui", "swipePrompt", transform), DepthSorter.last, Lib.inst.playerScenes, "swipePrompt");
        danger = new Dictionary<Tile.Dir, Anim>();
        dashDir = new Dictionary<Tile.Dir, bool>();
        for (int i = 0; i < Tile.DIRS_NONE.Length; i++){
            // One marker per direction, placed and shown or hidden by SetDanger.
            danger[Tile.DIRS_NONE[i]] = Tile.map.AddAnim(Tile.gg.CreateSpriteObj(Lib.inst.blank, ScreenVec(), "fx", "danger"), DepthSorter.last, Lib.inst.dangerScenes, "hide");
            // False means no dash preview is drawn that way, so a danger marker may show there.
            dashDir[Tile.DIRS_NONE[i]] = false;
        }
        dashUIs = new List<SpriteRenderer>();
        dashUIsDs = new List<DepthSorter>();
    }

    public override void Main(){
        switch (state){
            case State.IDLE:
            break;
            default:
                // Runs only when the current gfx step has finished: either it moves to the next
                // step and applies its effect, or it ends the move.
                if (!gfx.active){
                    if (gfx.next != null){
                        gfx=gfx.next;
                        switch (state){
                            case State.DASH_ATTACK:
                            // On a dash attack with quaffed set, dashCount gets 2, so the player
                            // is at once ready to dash again.
                            if (victim != null){
                                victim.Hit(dir);
                            } else {
                                SoundGod.PlayDistSfx("bump", pos);
                            }
                            if (quaffed){
                                dashCount+=2;
                                if (!dash){
                                    ChargeSfx();
                                }
                                dash = true;
                            }
                            Tile.gg.multiplierPanel.Add();
                            SoundGod.PlaySfx("multi", .3f);
                            goto case State.DASH;
                            case State.DASH_HIT:
                            // A dash that hits an actor stuns it for one turn, then plays the same
                            // landing scene as a plain dash.
                            if (victim is Actor){
                                (victim as Actor).Stun(1);
                            }
                            goto case State.DASH;
                            case State.DASH:
                            anim.SetScene("hit" + Tile.DIR_TO_STRING[dir] + suffix);
                            Tile.gg.camGod.ShakeDir(dir,4);
                            break;
                        }
                    } else {                        
                        // At the end of the gfx chain, a hump or dash that ended in a hit turns
                        // that hit on the player in the move direction.
                        if (state==State.HUMP_HIT || state==State.DASH_HIT){
                            Hit(dir);
                        }
                        state = State.IDLE;
                    }
                } else {
                    gfx.Main();
                }
            break;
        }
    }

    public void ChargeSfx(){
        SoundGod.PlaySfx("charge", 1);
    }
    /// <summary>
    /// Called while idle; the pose follows dashCount: 0 is idle, 1 is pre-charge, and 2 or more is
    /// charge with the charge effect.
    /// </summary>
    public void Prepare(){
        if (dashCount >= 2){
            anim.SetScene("charge" + Tile.DIR_TO_STRING[facing] + suffix);
            chargeAnim.SetScene("charge");
        } else if (dashCount == 1){
            anim.SetScene("preCharge" + Tile.DIR_TO_STRING[facing] + suffix);
        } else {
            anim.SetScene("idle" + Tile.DIR_TO_STRING[facing] + suffix);
        }
        // Old preview sprites are removed first, so SetDashUI never stacks a second set.
        if (dashUIs.Count > 0){
            ClearDashUI();
        }
        if (dash){
            SetDashUI();
        }
        // Comes after SetDashUI so that dashDir is current when markers are filtered.
        SetDanger();
    }


    public override void Hit(Tile.Dir dir, bool death = false){
        // A dead player ignores further hits.
        if (!active){
            return;
        }
        Tile.map.TempAnim(Tile.ScreenVec(pos),"strike", Lib.inst.blastScenes,"strike",0,true, 0,"fx");
        // The hat takes one hit unless the hit is a death. Clearing suffix makes every later scene
        // name use the hatless frames.
        if (hat && !death){
            Tile.gg.CreateDebris(Tile.ID.HAT, pos, 6);
            anim.SetScene("idle"+Tile.DIR_TO_STRING[facing]);
            hat = false;
            suffix = string.Empty;
            SoundGod.PlaySfx("hat-hit", .3f);
        } else {            
            anim.SetScene("hide");
            Tile.gg.CreateDebris(id, pos, 16);
            active = false;
            SoundGod.PlaySfx("death",.3f);
        }

        Debug.Log("hit player");
    }

    public void CheckInput(){
        if (!active){
            return;
        }
        // Kept so that, with repeat moves off, holding the same direction moves only once: a
        // second read of the same nonzero input returns early.
        Tile.Dir prevInput = input;
        input = Tile.Dir.NONE;
        LoadKeys();
        input |= SwipePlate.swipe;
        if (!Settings.repeatMoveOn && input != Tile.Dir.NONE && input == prevInput){
            return;
        }
        // Only a single cardinal flag moves the player; NONE and combined directions fall through.
        if (input == Tile.Dir.LEFT || input == Tile.Dir.RIGHT || input == Tile.Dir.UP || input == Tile.Dir.DOWN){
            dir = input;
            SetState(Move(dir),dir);
            if (!firstMove){
                firstMove = true;
                swipePromptAnim.SetScene("hide");
                swipePromptAnim.active = false;
            }
        } else if (prevState == State.HUMP){
            prevState=State.IDLE;
        }
        // Checked after the move because Move can kill the player.
        if (!active){
            Tile.gg.Fail();
        }
    }
    public override void Animate(){
        // facing changes only when dir is FLIP_DIR of the current facing; any other direction
        // leaves it as it was.
        if (dir == Tile.FLIP_DIR[facing]){
            facing=Tile.FLIP_DIR[facing];
        }
        if (state != State.IDLE && dashUIs.Count > 0){
            ClearDashUI();
        }
        SetDanger(false);
        chargeAnim.SetScene("hide");
        switch (state){
            case State.IDLE:
                
            break;
            // Example: two attacks in a row give dashCount 1 then 2; on the second, dash turns
            // true and the charge sound plays once.
            case State.ATTACK:
                dashCount++;
                if (dashCount >= 2){
                    if (!dash){
                        ChargeSfx();
                    }
                    dash = true;
                }
                anim.SetScene("hit" + Tile.DIR_TO_STRING[dir] + suffix);
                Tile.gg.camGod.ShakeDir(dir,3);
            break;
            case State.DASH:
                dashCount = 0;
                dash = false;
                anim.SetScene("fly" + Tile.DIR_TO_STRING[dir] + suffix);
            break;
            // A dash that lands an attack keeps one charge, so a single later attack arms the next
            // dash.
            case State.DASH_ATTACK:
                dashCount = 1;
                dash = false;
                anim.SetScene("fly" + Tile.DIR_TO_STRING[dir] + suffix);
            break;
            // PUSHED, HUMP and IDLE keep the charge; WALK, DASH_HIT, HUMP_HIT and any state not
            // listed reset it through default.
            case State.PUSHED:
                anim.SetScene("walk" + Tile.DIR_TO_STRING[facing] + suffix);
            break;
            case State.WALK:
                anim.SetScene("walk" + Tile.DIR_TO_STRING[facing] + suffix);
                SoundGod.PlaySfx("step",.5f);
            goto default;            
            case State.DASH_HIT:
                anim.SetScene("fly" + Tile.DIR_TO_STRING[facing] + suffix);
            goto default;
            case State.HUMP_HIT:                
                anim.SetScene("idle" + Tile.DIR_TO_STRING[facing] + suffix);
                Tile.gg.camGod.ShakeDir(dir,3);
            goto default;
            case State.HUMP:                
                anim.SetScene("idle" + Tile.DIR_TO_STRING[facing] + suffix);
            break;
            default:
                dashCount = 0;
                dash = false;
            break;
        }

        quaffed = false;
    }
    public void LoadKeys(){
        float x = Input.GetAxisRaw("Horizontal");
        float y = Input.GetAxisRaw("Vertical");
        if (x < 0){
            input|=Tile.Dir.LEFT;
        }
        if (x > 0){
            input|=Tile.Dir.RIGHT;
        }
        if (y < 0){
            input |= Tile.Dir.DOWN;
        }
        if (y > 0){
            input |= Tile.Dir.UP;
        }
    }
    /// <summary>
    /// Also resets dashDir for each cardinal direction, so SetDanger may show markers there again.
    /// </summary>
    public void ClearDashUI(){
        for (int i = 0; i < dashUIs.Count; i++){
            Tile.gg.DestroySpriteObj(dashUIs[i],dashUIsDs[i],true);
        }
        dashUIs.Clear();
        dashUIsDs.Clear();
        for (int i = 0; i < Tile.DIRS.Length; i++){
            dashDir[Tile.DIRS[i]] = false;
        }
    }
    /// <summary>
    /// Markers are moved to their cells even when hidden. A marker flashes when that cell holds a
    /// tile and idles when it is empty. For any non-cardinal entry, Pos.Dir gives the player's own
    /// cell.
    /// </summary>
    public void SetDanger(bool show=true){
        for (int i = 0; i < Tile.DIRS_NONE.Length; i++){
            Tile.Dir d = Tile.DIRS_NONE[i];
            Pos p = pos.Dir(d);
            Anim danger = this.danger[d];
            danger.transform.position = Tile.ScreenVec(p);
            Tile t = Tile.map.GetTile(p);
            // Skipped in directions where a dash preview is drawn.
            if (show && Tile.map.Contains(p) && !dashDir[d] && Tile.map.Danger(p,d)){
                this.danger[d].SetScene(t!=null ? "flash" : "idle");
            } else {
                this.danger[d].SetScene("hide");
            }
        }
    }
    /// <summary>
    /// Walks from the next cell in each cardinal direction through empty, unoccupied cells inside
    /// the map, up to 200 cells, and places one sprite per cell.
    /// </summary>
    public void SetDashUI(){
        Sprite uiGraphic = null;
        SpriteRenderer maxUI = null;
        for (int di = 0; di < Tile.DIRS.Length; di++){
            Tile.Dir d = Tile.DIRS[di];            
            Pos start = pos.Dir(d);
            Pos p = start;
            int c = 0;
            while (Tile.map.Contains(p) && !Tile.map.tiles.ContainsKey(p) && !Tile.map.occupied.ContainsKey(p)  && c++ < 200){                
                Pos next = p.Dir(d);
                // The last free cell before the map edge, an indestructible tile or any other tile
                // shows hit or hurt according to DashSafe; other cells show a step. Example:
                // player at (3,5) facing RIGHT, (4,5) and (5,5) free and a tile at (6,5): (4,5) is
                // a step, (5,5) is hit or hurt, and the walk stops at (6,5) with c=2.
                if (!Tile.map.Contains(next) || (Tile.map.tiles.ContainsKey(next) && Tile.map.tiles[next].id == Tile.ID.INDESTRUCTIBLE)){
                    uiGraphic = Tile.map.DashSafe(p,d) ? Lib.inst.dashUIHit : Lib.inst.dashUIHurt;
                } else {
                    Tile t = Tile.map.GetTile(next);
                    if (t != null){
                        uiGraphic = Tile.map.DashSafe(p,d) ? Lib.inst.dashUIHit : Lib.inst.dashUIHurt;
                    } else {
                        uiGraphic = Lib.inst.dashUIStep;
                    }
                }
                SpriteRenderer ui = Tile.gg.CreateSpriteObj(uiGraphic,Tile.ScreenVec(p), "dashui", "dashui",null,true);
                ui.transform.localRotation = Tile.DIR_ROTATION[d];                
                dashUIs.Add(ui);
                dashUIsDs.Add(DepthSorter.last);
                if (p.x == Tile.map.camRightTile){
                    maxUI = ui;
                }
                p = next;
            }
            // True only if at least one preview sprite was placed.
            dashDir[d]=c>0;
            if (maxUI != null && p.x > Tile.map.camRightTile){                
                maxUI.sprite = uiGraphic == Lib.inst.dashUIHurt ? Lib.inst.dashUIStepHurt : uiGraphic;
                maxUI = null;
            }
        }
    }
    public override void Kill(bool pool){
        // Frees the preview sprites and turns off the charge effect and danger markers before the
        // base actor is removed.
        ClearDashUI();
        chargeAnim.active=false;
        for (int i = 0; i < Tile.DIRS_NONE.Length; i++){
            danger[Tile.DIRS_NONE[i]].active = false;
        }
        base.Kill(pool);
    }
}
