/*
 * Represents one cell of the grid map: its position, kind, facing and flags, plus the sprite
 * objects that draw it. The static gg and map are shared by every tile and must be assigned before
 * any tile is built. InitDirRotation must also run first, because SetID and Hit read DIR_ROTATION.
 * GetTile chooses between Tile and Actor, and the constructor calls SetID to build the sprite and
 * animation for the kind. Hit then decides what a strike does: it spawns debris, adds score, plays
 * sound, removes the tile, turns it into another kind or spawns replacements. Kill removes the
 * tile from map.tiles and hands its renderers back through gg.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Tile
{
    /// <summary>
    /// Shared by every tile; the constructor path uses both through GetRenderer and SetID, so a
    /// null here fails on the first tile created.
    /// </summary>
    public static GameGod gg;
    public static Map map;

    public bool active;
    public Pos pos;
    public ID id;
    public Dir dir;
    /// <summary>
    /// Set when the kind is chosen in SetID: spikes, tribbles and push-spikes get dangerDir, while
    /// stars and push-stars get dangerMove.
    /// </summary>
    public int pathCount;
    public int dist;
    public int distThruWall;
    public bool dangerDir;
    public bool dangerMove;

    /// <summary>
    /// False only for potion, indestructible and bomb-wall kinds; SetID recomputes it on every
    /// call.
    /// </summary>
    public bool canDigThru;


    //-------------------------
    // Objects and Animation

    public Gfx gfx;
    public GameObject gameObject;
    public SpriteRenderer renderer;
    public Transform transform;
    public Anim anim;
    public DepthSorter depthSorter;
    public SpriteText debugNum;

    /// <summary>
    /// Parallel to spareDepthSorters: entry i of each list belongs to the same sprite, and
    /// KillSpareRenders walks both by the same index.
    /// </summary>
    public List<SpriteRenderer> spareRenders;
    public List<DepthSorter> spareDepthSorters;

    public const int MOVE_FRAMES = 3;

    public const float DEPTH_SORT_Z = 0.001f;

    /// <summary>
    /// Filled by InitDirRotation, not by a field initializer, so it stays null until that method
    /// runs.
    /// </summary>
    public static Dictionary<Dir, Quaternion> DIR_ROTATION;

    /// <summary>
    /// pos is stored before SetID because GetRenderer places the sprite with ScreenVec(), which
    /// reads pos.
    /// </summary>
    public Tile(Pos p, ID id)
    {
        pos = p;
        SetID(id);
    }

    /// <summary>
    /// Only key presence in IS_ACTOR matters. Kinds listed there become Actor instances, so later
    /// casts such as `as Actor` in Hit succeed for them; every other kind is a plain Tile.
    /// </summary>
    public static Tile GetTile(Pos p, ID id)
    {
        if (IS_ACTOR.ContainsKey(id))
        {
            return new Actor(p, id);
        }
        return new Tile(p, id);
    }

    /// <summary>
    /// Builds the visuals for a kind and sets its flags. GetRenderer must run before anything that
    /// touches transform, gameObject, renderer or depthSorter, and the id field is written only at
    /// the end.
    /// </summary>
    public void SetID(ID id)
    {
        canDigThru = !(id == ID.POTION ||
                   id == ID.INDESTRUCTIBLE ||
                   id == ID.BOMB_WALL);

        // Picks a wall sprite index from map progress. The progress term is capped at walls.Count
        // - 3, and a random offset from Rng.GetInt(3) is added. For example, with 10 wall sprites
        // and a progress of 20, the cap gives 7 before the offset. This value is computed for
        // every kind, but only the wall-backed kinds use it.
        int chunk = map.chunkCount - map.chunkCountStart;
        chunk = (Mathf.Min(chunk, Lib.inst.walls.Count - 3)) + (Rng.GetInt(3));

        switch (id)
        {
            case ID.FLOOR:
                // Floors pass FLOOR_LAYER both as the object name and as the layer.
                GetRenderer(Rng.Pick(Lib.inst.floors), FLOOR_LAYER, FLOOR_LAYER);
                break;
            case ID.INDESTRUCTIBLE:
                GetRenderer(Lib.inst.indestructibleWall, "indestructible");
                break;
            case ID.WALL:
                GetRenderer(Lib.inst.walls[chunk], "wall");
                break;
            case ID.POTION:
                GetRenderer(Lib.inst.potions[0], "potion");
                break;
            case ID.SPIKE:
                GetRenderer(Lib.inst.spike[0], "spike");
                // dir must be set before the rotation line, since the rotation is looked up from
                // DIR_ROTATION[dir].
                dir = Dir.LEFT;
                dangerDir = true;
                anim = map.AddAnim(renderer, depthSorter, Lib.inst.monsterScenes, "spike");
                transform.localRotation = DIR_ROTATION[dir];
                break;
            case ID.TRIBBLE:
                GetRenderer(Lib.inst.tribble[0], "tribble");
                anim = map.AddAnim(renderer, depthSorter, Lib.inst.monsterScenes, "tribble");
                dangerDir = true;
                dir = Dir.LEFT;
                transform.localRotation = DIR_ROTATION[dir];
                break;
            case ID.PEON:
                GetRenderer(Lib.inst.peon[0], "peon");
                anim = map.AddAnim(renderer, depthSorter, Lib.inst.monsterScenes, "peon");
                break;
            case ID.PEON3:
                GetRenderer(Lib.inst.peon3[0], "peon3");
                anim = map.AddAnim(renderer, depthSorter, Lib.inst.monsterScenes, "peon3");
                break;
            case ID.GOLEM:
                GetRenderer(Lib.inst.golem[0], "golem");
                anim = map.AddAnim(renderer, depthSorter, Lib.inst.monsterScenes, "golem");
                break;
            case ID.BOMB_GOLEM:
                GetRenderer(Lib.inst.bombGolem[0], "bombGolem");
                anim = map.AddAnim(renderer, depthSorter, Lib.inst.monsterScenes, "bombGolem");
                break;
            case ID.SCOUT:
                // Scouts face a random one of the four directions. The animation scene follows the
                // axis, and SetMirror flips the sprite to match the exact direction.
                dir = Rng.Pick(DIRS);
                GetRenderer(Lib.inst.blank, "scout");
                if (dir == Dir.UP || dir == Dir.DOWN)
                {
                    anim = map.AddAnim(renderer, depthSorter, Lib.inst.monsterScenes, "scout-vert");
                }
                else
                {
                    anim = map.AddAnim(renderer, depthSorter, Lib.inst.monsterScenes, "scout-horiz");
                }
                SetMirror();
                break;
            case ID.DODGER:
                GetRenderer(Rng.Pick(Lib.inst.dodger), "dodger");
                break;
            case ID.PLAYER:
                GetRenderer(Lib.inst.playerIdle[0], "player");
                break;
            case ID.GEM_WALL:
                GetRenderer(Lib.inst.gemWall, "gem-wall");
                // WallBehind parents a wall sprite under gameObject, so it must come after
                // GetRenderer. It replaces spareRenders and does not add to them.
                WallBehind(chunk);
                break;
            case ID.BOMB_WALL:
                GetRenderer(Lib.inst.bombWall, "bomb-wall");
                WallBehind(chunk);
                break;
            case ID.PUSH_SPIKE:
                GetRenderer(Lib.inst.spike[0], "push-spike");
                anim = map.AddAnim(renderer, depthSorter, Lib.inst.monsterScenes, "pushSpike");
                dir = Rng.Pick(DIRS);
                transform.localRotation = DIR_ROTATION[dir];
                dangerDir = true;
                WallBehind(chunk);
                break;
            case ID.STAR:
                GetRenderer(Lib.inst.spike[0], "star");
                anim = map.AddAnim(renderer, depthSorter, Lib.inst.monsterScenes, "star");
                dangerMove = true;
                break;
            case ID.PUSH_STAR:
                GetRenderer(Lib.inst.spike[0], "push-star");
                anim = map.AddAnim(renderer, depthSorter, Lib.inst.monsterScenes, "pushStar");
                WallBehind(chunk);
                dangerMove = true;
                break;
            case ID.NONE:
                Debug.Log("set id to NONE - old code path, fix this.");
                Debug.Break();
                Kill(true);
                break;
        }
        this.id = id;
    }

    /// <summary>
    /// Creates one wall sprite as a child of this tile at a small z offset and records its sorter.
    /// Hit relies on this for PUSH_SPIKE and PUSH_STAR, where it calls KillSpareRenders without a
    /// null check.
    /// </summary>
    public void WallBehind(int wallN)
    {
        spareRenders = new List<SpriteRenderer>() { gg.CreateSpriteObj(
                                                     Lib.inst.walls[wallN],
                                                     new Vector3(
                                                        0f, 0f, 0.0005f),
                                                     TILE_LAYER,
                                                     "wall-behind",
                                                     gameObject.transform,
                                                     true) };
        // DepthSorter.last is read straight after the create call so that it pairs with the sorter
        // that call left there. Creating another sprite in between would pair the wrong one.
        spareDepthSorters = new List<DepthSorter>() { DepthSorter.last };
    }

    /// <summary>
    /// Creates the main sprite at this cell's centre and caches its GameObject, Transform and
    /// sorter. The caching order matters: depthSorter must be read before any other sprite is
    /// created.
    /// </summary>
    public virtual void GetRenderer(Sprite sprite, string name, string layer = TILE_LAYER)
    {
        renderer = gg.CreateSpriteObj(sprite, ScreenVec(), layer, name);
        gameObject = renderer.gameObject;
        transform = gameObject.transform;
        depthSorter = DepthSorter.last;
    }

    /// <summary>
    /// Every hit spawns a strike effect at pos, whatever the kind. Kinds with no case here, such as
    /// FLOOR, PLAYER and HAT, get only that effect. sfx stays empty unless a case sets it, and an
    /// empty sfx means no sound is played at the end. WallDieSfx plays on its own, so gem, blast
    /// and similar hits can play two sounds.
    /// </summary>
    public virtual void Hit(Dir d, bool death = false)
    {
        map.TempAnim(ScreenVec(pos), "strike", Lib.inst.blastScenes, "strike", 0, true, 0f, FX_LAYER);
        string sfx = string.Empty;
        float volume = 1f;
        switch (id)
        {
            case ID.WALL:
                gg.CreateDebris(id, pos, 4);
                gg.AddScore(10, pos);
                WallDieSfx();
                Kill();
                break;
            case ID.POTION:
                gg.CreateDebris(Lib.inst.potionJuiceDebris, pos, 6);
                gg.CreateDebris(id, pos, 4);
                // The dash bonus and the quaffed flag apply only while the player is active; score
                // and removal happen either way.
                if (map.player.active)
                {
                    map.player.dashCount += 2;
                    map.player.quaffed = true;
                }
                gg.AddScore(0, pos);
                sfx = "potion-die";
                volume = 0.2f;
                Kill(true);
                break;
            case ID.GEM_WALL:
                gg.CreateDebris(ID.WALL, pos, 4);
                gg.AddScore(500, pos);
                sfx = "gem";
                WallDieSfx();
                volume = 0.25f;
                Kill();
                break;
            case ID.SCOUT:
                gg.CreateDebris(id, pos, 4);
                gg.AddScore(50, pos);
                sfx = "scout-die";
                volume = 0.7f;
                Kill();
                break;
            case ID.SPIKE:
                gg.CreateDebris(id, pos, 4);
                gg.AddScore(150, pos);
                sfx = "spike-die";
                volume = 0.25f;
                Kill();
                break;
            case ID.TRIBBLE:
                gg.CreateDebris(id, pos, 4);
                gg.AddScore(300, pos);
                sfx = "tribble-die";
                volume = 0.4f;
                Kill();
                break;
            case ID.PEON:
                gg.CreateDebris(id, pos, 4);
                gg.AddScore(100, pos);
                sfx = "peon-die";
                volume = 0.25f;
                Kill();
                break;
            case ID.PEON3:
                gg.CreateDebris(id, pos, 4 * 3);
                gg.AddScore(1000, pos);
                sfx = "peon3-die";
                volume = 0.25f;

                // d is the direction of the strike, and FLIP_DIR[d] is its reverse, which is
                // passed on to EmptyNeighbours.
                var list = map.EmptyNeighbours(pos, FLIP_DIR[d]);
                // Kill runs before the spawns, so in the no-room case it frees the square in
                // map.occupied that the new peon then takes.
                Kill(true);

                if (list.Count > 0)
                {
                    foreach (Pos n in list)
                    {
                        // Each split peon faces back toward the dead tile. Its transform starts at
                        // the dead tile's screen position rather than its own cell.
                        var t = GetTile(n, ID.PEON);
                        var a = t as Actor;
                        a.spawned = true;
                        a.dir = n.DirTo(pos);
                        t.transform.localPosition = this.ScreenVec();
                    }
                }
                else
                {
                    var t = GetTile(pos, ID.PEON);
                    var a = t as Actor;
                    a.spawned = true;
                }
                break;
            case ID.GOLEM:
                gg.CreateDebris(id, pos, 4);
                gg.AddScore(20, pos);
                sfx = "golem-die";
                volume = 0.4f;
                Kill();
                break;
            case ID.STAR:
                gg.CreateDebris(id, pos, 4);
                gg.AddScore(2000, pos);
                sfx = "star-die";
                volume = 0.4f;
                Kill();
                break;
            // Not removed: the wall backing is stripped and the tile becomes a STAR in place, so
            // it scores 1000 now and goes through the STAR case (2000) on a later hit. dangerMove
            // is already true from SetID.
            case ID.PUSH_STAR:
                gg.CreateDebris(ID.WALL, pos, 4);
                gg.AddScore(1000, pos);
                KillSpareRenders();
                anim.SetScene("star");
                WallDieSfx();
                id = ID.STAR;
                break;
            case ID.DODGER:
                gg.CreateDebris(ID.WALL, pos, 3);
                gg.AddScore(5, pos);
                WallDieSfx();
                // Wander picks a direction for an Actor. If it returns a real direction, a new
                // dodger is made in the adjacent cell, facing back and drawn from the old spot,
                // and then this one is killed, so the dodger appears to hop away.
                d = (this as Actor).Wander();
                if (d != Dir.NONE)
                {
                    var t = GetTile(pos.Dir(d), ID.DODGER);
                    t.dir = FLIP_DIR[d];
                    t.transform.localPosition = this.ScreenVec();
                }
                Kill();
                break;
            // Like PUSH_STAR, this becomes a SPIKE in place. The rotation is reapplied from the
            // dir chosen at creation, and dangerDir is already set.
            case ID.PUSH_SPIKE:
                gg.CreateDebris(ID.WALL, pos, 4);
                gg.AddScore(200, pos);
                KillSpareRenders();
                anim.SetScene("spike");
                WallDieSfx();
                transform.localRotation = DIR_ROTATION[dir];
                id = ID.SPIKE;
                break;
            case ID.BOMB_WALL:
                gg.CreateDebris(ID.WALL, pos, 4);
                gg.AddScore(10, pos);
                // Kill removes this tile from map.tiles before Blast runs, so a lookup at pos
                // during the blast no longer returns it.
                Kill();
                map.Blast(pos, d);
                sfx = "blast";
                volume = 0.5f;
                WallDieSfx();
                break;
            case ID.BOMB_GOLEM:
                gg.CreateDebris(ID.WALL, pos, 4);
                gg.AddScore(20, pos);
                Kill();
                map.Blast(pos, d);
                sfx = "blast";
                volume = 0.5f;
                WallDieSfx();
                break;
            // Nothing is destroyed: only a bump sound and a zero score call at pos.
            case ID.INDESTRUCTIBLE:
                gg.AddScore(0, pos);
                sfx = "bump";
                volume = 0.5f;
                break;
        }
        if (sfx != string.Empty)
        {
            SoundGod.PlayDistSfx(sfx, pos, volume);
        }
    }

    public void WallDieSfx()
    {
        // The appended number, from Rng.GetInt1(4), selects one of several numbered wall-break
        // sound variants.
        SoundGod.PlayDistSfx("wall-die" + Rng.GetInt1(4), pos, 0.5f);
    }

    public void GetGfxTilePos(out int x, out int y)
    {
        // Turns the rendered position back into grid cells (16 units per tile, y flipped by the
        // map's pixel height as in ScreenVec). This reads the live transform, which may be partway
        // through a move, rather than pos.
        x = Mathf.FloorToInt(gameObject.transform.localPosition.x / Map.SCALE);
        y = Mathf.FloorToInt((map.scaledHeight - gameObject.transform.localPosition.y) / Map.SCALE);
    }

    /// <summary>
    /// Returns the neighbour one step in dir, or null when map.tiles has no entry there, whether
    /// the cell is empty or off the map.
    /// </summary>
    public Tile Next(Dir dir)
    {
        Tile t = null;
        map.tiles.TryGetValue(pos.Dir(dir), out t);
        return t;
    }

    public Tile Next(int i)
    {
        Tile t = null;
        map.tiles.TryGetValue(pos.Dir(dir), out t);
        return t;
    }

    /// <summary>
    /// Each step is guarded, so a second Kill on the same tile does nothing harmful: renderer,
    /// depthSorter, spareRenders and debugNum are nulled after release. The map entry at pos is
    /// removed whichever tile it holds. The anim is only deactivated, not removed. pool is
    /// forwarded to DestroySpriteObj.
    /// </summary>
    public virtual void Kill(bool pool = true)
    {
        if (map.tiles.ContainsKey(pos))
        {
            map.tiles.Remove(pos);
        }
        if (debugNum != null)
        {
            RemoveDebugNum();
        }
        if (spareRenders != null)
        {
            KillSpareRenders();
        }
        if (anim != null) { anim.active = false; }
        if (renderer != null)
        {
            gg.DestroySpriteObj(renderer, depthSorter, pool);
            renderer = null;
            depthSorter = null;
        }
    }

    /// <summary>
    /// Requires spareRenders to be non-null. It releases renderers from last to first, then nulls
    /// both lists so that Kill's null check skips them afterwards.
    /// </summary>
    public void KillSpareRenders(bool pool = true)
    {
        for (int i = spareRenders.Count - 1; i > -1; --i)
        {
            gg.DestroySpriteObj(spareRenders[i], spareDepthSorters[i], pool);
        }
        spareRenders = null;
        spareDepthSorters = null;
    }

    /// <summary>
    /// UP and LEFT keep normal scale, DOWN flips the y axis, and RIGHT flips the x axis. NONE
    /// leaves the current scale as it is.
    /// </summary>
    public void SetMirror()
    {
        switch (dir)
        {
            case Dir.NONE:
                break;
            case Dir.UP:
            case Dir.LEFT:
                gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
                break;
            case Dir.DOWN:
                gameObject.transform.localScale = new Vector3(1f, -1f, 1f);
                break;
            case Dir.RIGHT:
                gameObject.transform.localScale = new Vector3(-1f, 1f, 1f);
                break;
        }
    }

    public void AddDebugNum()
    {
        var obj = gg.CreatePrefabAt(Lib.inst.debugNumPrefab, pos);
        // Pulls the number slightly toward negative z from the position CreatePrefabAt gave it.
        obj.transform.localPosition += new Vector3(0f, 0f, -0.0005f);
        debugNum = obj.GetComponent<SpriteText>();
    }

    public void RemoveDebugNum()
    {
        GameObject.Destroy(debugNum.gameObject);
        debugNum = null;
    }

    public override string ToString()
    {
        return pos + " " + id;
    }

    /// <summary>
    /// Centre of the cell in world units, with y flipped so that row 0 is at the top. For example,
    /// if SCALE were 16 and scaledHeight 160, pos (2,3) gives x = 2.5*16 = 40 and y = 160 - 3.5*16
    /// = 104.
    /// </summary>
    public Vector3 ScreenVec()
    {
        return new Vector3((pos.x + 0.5f) * Map.SCALE, map.scaledHeight - (pos.y + 0.5f) * Map.SCALE, 0f);
    }

    public static Vector3 ScreenVec(Pos pos)
    {
        return new Vector3((pos.x + 0.5f) * Map.SCALE, map.scaledHeight - (pos.y + 0.5f) * Map.SCALE, 0f);
    }

    /// <summary>
    /// Single bits, so directions can be OR-ed into masks. ALL_DIRS is 1|2|4|8 = 15.
    /// </summary>
    [FlagsAttribute] public enum Dir { NONE = 0, UP = (1 << 0), RIGHT = (1 << 1), DOWN = (1 << 2), LEFT = (1 << 3) }

    /// <summary>
    /// DIRS omits NONE, so Rng.Pick(DIRS) always yields a real direction. DIRS_NONE adds NONE last.
    /// </summary>
    public static Dir[] DIRS = { Dir.UP, Dir.RIGHT, Dir.DOWN, Dir.LEFT };
    public static Dir[] DIRS_NONE = { Dir.UP, Dir.RIGHT, Dir.DOWN, Dir.LEFT, Dir.NONE };
    public static Dir ALL_DIRS = Dir.UP | Dir.RIGHT | Dir.DOWN | Dir.LEFT;

    //-------------------------
    // Dir Functions

    public static Dictionary<Dir, Dir> FLIP_DIR = new Dictionary<Dir, Dir> {
                                                { Dir.UP, Dir.DOWN },
                                                { Dir.RIGHT, Dir.LEFT },
                                                { Dir.DOWN, Dir.UP },
                                                { Dir.LEFT, Dir.RIGHT },
                                                { Dir.NONE, Dir.NONE },
    };

    /// <summary>
    /// One quarter-turn clockwise: UP to RIGHT to DOWN to LEFT to UP.
    /// </summary>
    public static Dictionary<Dir, Dir> DIR_RIGHT = new Dictionary<Dir, Dir> {
                                                 { Dir.UP,    Dir.RIGHT },
                                                 { Dir.RIGHT, Dir.DOWN },
                                                 { Dir.DOWN,  Dir.LEFT },
                                                 { Dir.LEFT,  Dir.UP },
                                                 { Dir.NONE,  Dir.NONE },
    };

    /// <summary>
    /// One quarter-turn counter-clockwise, the inverse of DIR_RIGHT.
    /// </summary>
    public static Dictionary<Dir, Dir> DIR_LEFT = new Dictionary<Dir, Dir> {
                                                { Dir.UP,    Dir.LEFT },
                                                { Dir.RIGHT, Dir.UP },
                                                { Dir.DOWN,  Dir.RIGHT },
                                                { Dir.LEFT,  Dir.DOWN },
                                                { Dir.NONE,  Dir.NONE },
    };

    /// <summary>
    /// Steps dir toward target but never reverses it in one call. When target is opposite, dir
    /// turns a quarter instead: UP with target DOWN becomes LEFT, and a second call then gives
    /// DOWN. NONE or any combined value is left unchanged.
    /// </summary>
    public static void RotateToDir(ref Dir dir, Dir target)
    {
        switch (dir)
        {
            case Dir.UP:
                if (target == Dir.DOWN)
                {
                    dir = Dir.LEFT;
                }
                else
                {
                    dir = target;
                }
                break;
            case Dir.RIGHT:
                if (target == Dir.LEFT)
                {
                    dir = Dir.DOWN;
                }
                else
                {
                    dir = target;
                }
                break;
            case Dir.DOWN:
                if (target == Dir.UP)
                {
                    dir = Dir.RIGHT;
                }
                else
                {
                    dir = target;
                }
                break;
            case Dir.LEFT:
                if (target == Dir.RIGHT)
                {
                    dir = Dir.UP;
                }
                else
                {
                    dir = target;
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Rotations about z: UP and NONE are identity, RIGHT is -90 degrees, DOWN 180 and LEFT 90.
    /// quat is reused between entries; each eulerAngles assignment replaces the whole rotation, and
    /// the dictionary stores a copy of the struct.
    /// </summary>
    public static void InitDirRotation()
    {
        DIR_ROTATION = new Dictionary<Dir, Quaternion>();
        Vector3 rotVec = new Vector3();
        DIR_ROTATION[Dir.UP] = DIR_ROTATION[Dir.NONE] = Quaternion.identity;
        Quaternion quat;

        rotVec.z = -90f;
        quat = Quaternion.identity;
        quat.eulerAngles = rotVec;
        DIR_ROTATION[Dir.RIGHT] = quat;

        rotVec.z = 180f;
        quat.eulerAngles = rotVec;
        DIR_ROTATION[Dir.DOWN] = quat;

        rotVec.z = 90f;
        quat.eulerAngles = rotVec;
        DIR_ROTATION[Dir.LEFT] = quat;
    }

    /// <summary>
    /// Index order matches DIRS, and INT_TO_DIR is its exact inverse, with NONE stored as -1.
    /// </summary>
    public static Dictionary<Dir, int> DIR_TO_INT = new Dictionary<Dir, int> {
                                                  { Dir.UP, 0 },
                                                  { Dir.RIGHT, 1 },
                                                  { Dir.DOWN, 2 },
                                                  { Dir.LEFT, 3 },
                                                  { Dir.NONE, -1 },
    };

    public static Dictionary<int, Dir> INT_TO_DIR = new Dictionary<int, Dir> {
                                                  {-1, Dir.NONE },
                                                  { 0, Dir.UP },
                                                  { 1, Dir.RIGHT },
                                                  { 2, Dir.DOWN },
                                                  { 3, Dir.LEFT }
    };

    public static Dictionary<Dir, string> DIR_TO_STRING = new Dictionary<Dir, string> {
                                                        { Dir.UP,    "Up" },
                                                        { Dir.RIGHT, "Right" },
                                                        { Dir.DOWN,  "Down" },
                                                        { Dir.LEFT,  "Left" },
                                                        { Dir.NONE,  "none" }
    };

    /// <summary>
    /// Has no NONE key, so a lookup with NONE throws. These are world-space steps: because
    /// ScreenVec flips y, a +y step moves toward a smaller grid row.
    /// </summary>
    public static Dictionary<Dir, Vector3> DIR_TO_STEP = new Dictionary<Dir, Vector3>
	{
		{ Dir.UP    , Vector3.up },
		{ Dir.RIGHT , Vector3.right },
		{ Dir.DOWN  , Vector3.down },
		{ Dir.LEFT      , Vector3.left },
	};

    /// <summary>
    /// Every value is true; callers here test only ContainsKey. Floors, walls, potions and HAT are
    /// not listed, so they stay plain Tiles.
    /// </summary>
    public static Dictionary<ID, bool> IS_ACTOR = new Dictionary<ID, bool> {
                                                { ID.PLAYER,     true },
                                                { ID.SPIKE,      true },
                                                { ID.PUSH_SPIKE, true },
                                                { ID.PEON,       true },
                                                { ID.PEON3,      true },
                                                { ID.SCOUT,      true },
                                                { ID.DODGER,     true },
                                                { ID.TRIBBLE,    true },
                                                { ID.STAR,       true },
                                                { ID.PUSH_STAR,  true },
                                                { ID.GOLEM,      true },
                                                { ID.BOMB_GOLEM, true }
    };


    /// <summary>
    /// NONE is the first member and so equals default(ID).
    /// </summary>
    public enum ID {
        NONE,
        FLOOR,
        INDESTRUCTIBLE,
        WALL,
        PLAYER,
        GEM_WALL,
        BOMB_WALL,
        SPIKE,
        HAT,
        PUSH_SPIKE,
        PEON,
        SCOUT,
        DODGER,
        TRIBBLE,
        POTION,
        GOLEM,
        BOMB_GOLEM,
        STAR,
        PUSH_STAR,
        PEON3
    }

    //-------------------------
    // Depth sorting

    public const float FLAT_Z = 2f;
    /// <summary>
    /// Fixed z depth values for the different kinds of drawn content.
    /// </summary>
    public const float SURFACE_Z = 2.5f;
    public const float TELE_TARGET_Z = 2.75f;
    public const float DANGER_Z = 3f;
    public const float ARROW_Z = 3.5f;
    public const float SHADOW_Z = 15.1f;
    public const float WALL_SHADOW_Z = 0.6f;
    public const float DUST_Z = 15.5f;
    public const float COIN_Z = 15.6f;
    public const float OBJ_Z = 15.7f;
    public const float HOVER_Z = 15.8f;
    public const float FX_Z = 15.9f;

    //-------------------------
    // Layer

    public const string FLOOR_LAYER = "floor";

    /// <summary>
    /// TILE_LAYER is GetRenderer's default layer; floors use FLOOR_LAYER, and the strike effect in
    /// Hit uses FX_LAYER.
    /// </summary>
    public const string TILE_LAYER = "tile";
    public const string FX_LAYER = "fx";
    public const string UI_LAYER = "ui";

}
