/*
 * Grid actor that picks an action each turn and then plays it out frame by frame. Decide reads the
 * map's distance tables through Chase or Patrol. Move turns a step in a direction into a State,
 * and it already updates the occupancy map through Relocate. SetState then applies that State's
 * effects (hits, stuns, eggs, pushes) and attaches an EaseGfx animation. Main advances that
 * animation each frame and returns to IDLE when it ends. Position changes in this class go through
 * Relocate or Kill, which keep the key in map.occupied in step with pos.
 */
using UnityEngine;

public class Actor : Tile {
    public
        enum State {
            IDLE, WALK, ATTACK, HUMP, ROTATE, TURN_AROUND, HUMP_HIT, PUSH, PUSHED, DASH,
                DASH_ATTACK, DASH_HIT, DODGE, EGG
        }
    public
        enum Team { PLAYER, ENEMY }
    /// <summary>
    /// The current action. Main reads it to drive the animation; Decide and SetState write it.
    /// </summary>
    public State state;
    /// <summary>
    /// Target of the last Move, Patrol or dash. It is an Actor for enemies, a plain Tile for walls
    /// and pickups, and null when nothing was struck.
    /// </summary>
    public Tile victim;
    public Actor buddy;
    /// <summary>
    /// prevState and prevDir record the last SetState call, so a second HUMP in the same direction
    /// is dropped without any animation.
    /// </summary>
    public State prevState;
    public Tile.Dir prevDir;
    public Pos prevPos;
    public Team team;
    /// <summary>
    /// Turns left to skip. Decide takes one off per turn and idles instead of acting.
    /// </summary>
    public
        int stunLock;
    /// <summary>
    /// When set, the player's frontal bump cannot turn into HUMP_HIT. Eggs and eating tribbles set
    /// it, and hatching clears it.
    /// </summary>
    public
        bool harmless;
    public
        bool spawned;
    /// <summary>
    /// Holds the gg.turnCount of the last time this actor was pushed, so Push moves it at most once
    /// per turn.
    /// </summary>
    public
        int pushCount;
    public
        bool dash;
    public
        bool ignoreWalls;
    public int turnCount;
    public const int DECIDE_LIMIT = 12; // Number of tiles ahead of cursor to Decide
    public Quaternion prevRotation;
    public const int GHOSTS = 3;

    /// <summary>
    /// Frames left in a ROTATE. SetState sets it to 3 and Main counts it down to 0.
    /// </summary>
    protected int count;

    public Actor(Pos p, ID id) : base(p, id)
    {
        active = true;
        team = Team.ENEMY;
        // tribbles eat walls, so they chase through them
        ignoreWalls = id == ID.TRIBBLE;
        // The constructor registers the actor in both the occupancy map and the actor list before
        // any turn logic runs.
        map.occupied[pos] = this;
        map.actors.Add(this);
    }

    public virtual void Main()
    {
        switch (state) {
        case State.IDLE:
        case State.TURN_AROUND:
            break;
        // With count going 2, 1, 0, the interpolation factor is 1/3, 2/3, then 1, after which the
        // rotation snaps exactly to the facing.
        case State.ROTATE:
            count--;
            float s = ((3 - count) / 3.0f);
            gameObject.transform.localRotation = Quaternion.Slerp(prevRotation, Tile.DIR_ROTATION[dir], s);
            if (count == 0) {
                state = State.IDLE;
                gameObject.transform.localRotation = Tile.DIR_ROTATION[dir];
            }
            break;
        case State.PUSH:
            // A pusher also steps its victim's animation, so both move together. The victim is set
            // IDLE once its own gfx finishes.
            if (victim.active) {
                (victim as Actor).Main();
                if (!victim.gfx.active)
                    (victim as Actor).state = Actor.State.IDLE;
            }
            goto default;
        // When the gfx ends after a HUMP_HIT or DASH_HIT, the actor calls Hit on itself in its own
        // direction. Those states are what Move returns when the player runs into a dangerous
        // enemy's front.
        default:
            if (gfx.active) {
                gfx.Main();
            } else {
                if (state == State.HUMP_HIT || state == State.DASH_HIT)
                    Hit(dir, false);
                state = State.IDLE;
            }
            break;
        }
    }

    /// <summary>
    /// Resolves a one-tile step toward dir into a State. On a free square it calls Relocate
    /// immediately, so pos is already the destination when SetState animates. Order of checks:
    /// opposing actor, then blocking tile, then dash, then plain walk. Leaving the map gives HUMP.
    /// </summary>
    public virtual State Move(Tile.Dir dir,
                bool push = false)
    {
        var v = pos.Dir(dir,
                        1);
        victim = null;
        if (map.Contains(v)) {
            /* enemy? */
            if (map.occupied.ContainsKey(v)) {
                Actor other = map.occupied[v];
                if (other.team != team) {
                    victim = other;
                    // Because && binds tighter than ||, a STAR always qualifies. A SPIKE or
                    // TRIBBLE qualifies only when the player moves against its facing, i.e. hits
                    // it head on.
                    if (id == ID.PLAYER &&
                        (victim.id == ID.STAR ||
                        (victim.id == ID.SPIKE ||
                        victim.id == ID.TRIBBLE) &&
                        dir == Tile.FLIP_DIR[victim.dir])) {
                        if (!(victim as Actor).harmless)
                            return State.HUMP_HIT;
                    }
                    // Push-type enemies turn contact with an opponent into a shove instead of a
                    // strike.
                    if (id == ID.PUSH_SPIKE || id == ID.PUSH_STAR)
                        return State.PUSH;
                    return State.ATTACK;
                }
            }
            // Same-team actors fall through to here, so a friend ahead does not block the step.
            if (map.tiles.ContainsKey(v)) {
                Tile cell = map.tiles[v];
                switch (cell.id) {
                case ID.WALL:
                case ID.BOMB_WALL:
                case ID.GEM_WALL:
                case ID.POTION:
                case ID.DODGER:
                    victim = cell;
                    // A tribble facing a breakable tile eats it and lays an egg instead of
                    // striking.
                    if (id == ID.TRIBBLE)
                        return State.EGG;
                    return State.ATTACK;
                // A TRIBBLE tile does not block, so movement carries on.
                case ID.TRIBBLE:
                    break;
                case ID.INDESTRUCTIBLE:
                    return State.HUMP;
                }
            }
            // Push is true only when another actor is shoving this one, so being pushed never
            // triggers a dash.
            if (dash && !push) {
                Pos dest;
                dest = map.DashDest(pos,
                        dir);
                var tile = dest.Dir(dir,
                        1);
                // Relocate runs before the check of the square beyond, so DASH animates from
                // prevPos to dest. A dash that meets nothing still returns DASH_ATTACK, with
                // victim left null.
                Relocate(dest);
                if (map.occupied.ContainsKey(tile)) {
                    Actor other = map.occupied[tile];
                    if (other.team != team) {
                        victim = other;
                        if (id == ID.PLAYER &&
                            (victim.id == ID.STAR ||
                            (victim.id == ID.SPIKE ||
                            victim.id == ID.TRIBBLE) &&
                            dir == Tile.FLIP_DIR[victim.dir])) {
                            if (!(victim as Actor).harmless)
                                return State.DASH_HIT;
                        }
                        return State.DASH_ATTACK;
                    }
                    // Only a same-team actor beyond the dash end yields plain DASH.
                    return State.DASH;
                }
                if (map.tiles.ContainsKey(tile)) {
                    victim = map.tiles[tile];
                    return State.DASH_ATTACK;
                }
                return State.DASH_ATTACK;
            }
            Relocate(v);
            if (push)
                return State.PUSHED;
            return State.WALK;
        }
        return State.HUMP;
    }

    /// <summary>
    /// Applies an action's side effects and builds its animation. gfx is cleared first; DASH
    /// variants and DODGE build their own, and every other active case gets one EaseGfx toward dest
    /// at the end.
    /// </summary>
    public virtual void SetState(State action, Tile.Dir dir = Tile.Dir.NONE)
    {
        state = action;
        Vector3 dest = ScreenVec();
        int frames = 0;
        EaseGfx.Ease ease = null;
        gfx = null;
        switch (action) {
        case State.ATTACK:
            dest = ScreenVec(pos.Dir(dir, 1));
            ease = Easing.Nope;
            frames = MOVE_FRAMES;
            // Case sharing means this runs for ATTACK, HUMP_HIT and HUMP. Only ATTACK hits the
            // victim, HUMP_HIT stuns an Actor victim, and HUMP only plays the bump.
            if (state == State.ATTACK) {
                victim.Hit(dir, false);
            } else if (state == State.HUMP_HIT && victim is Actor) {
                (victim as Actor).Stun();
            }
            // Against a player that is already inactive, the lunge goes halfway and lasts a single
            // frame.
            if (victim == map.player && !map.player.active) {
                dest = (ScreenVec(pos) + dest)
                    / 2;
                ease = Easing.Linear;
                frames = 1;
            }
            break;
        case State.DASH:
            ease = Easing.Linear;
            // The first leg takes one frame per tile moved, e.g. a 4-tile dash slides for 4
            // frames. The chained next gfx then bumps toward the tile ahead over MOVE_FRAMES.
            frames = pos.DistTo(prevPos);
            gfx = new EaseGfx(renderer, dest, ease, frames);
            ease = Easing.Nope;
            frames = MOVE_FRAMES;
            gfx.next = new EaseGfx(renderer, dest, ScreenVec(pos.Dir(dir,
                            1)), ease, MOVE_FRAMES);
            break;
        case State.DASH_ATTACK:
            goto case State.DASH;
        case State.DASH_HIT:
            goto case State.DASH;
        case State.DODGE:
            ease = Easing.Linear;
            frames = MOVE_FRAMES;
            // The sprite is placed one tile along dir and eases back to the actor's own square.
            gfx = new EaseGfx(renderer, ScreenVec(pos.Dir(dir, 1)),
                    ScreenVec(pos), ease, MOVE_FRAMES);
            transform.localPosition = ScreenVec(pos.Dir(dir, 1));
            break;
        case State.EGG:
            dest = ScreenVec(pos.Dir(dir, 1));
            ease = Easing.Linear;
            frames = MOVE_FRAMES;
            // The tribble breaks the tile and moves into it. The Actor from GetTile at the square
            // it left becomes the egg. Both are stunned two turns and made harmless, and Decide
            // clears harmless and plays the hatch scene when the stun runs out.
            victim.Hit(dir, false);
            var prev = pos;
            Relocate(pos.Dir(dir, 1));
            var egg = GetTile(prev, Tile.ID.TRIBBLE) as Actor;
            egg.anim.SetScene("tribbleEgg");
            egg.Stun(2);
            egg.harmless = true;
            egg.dir = dir;
            egg.transform.localRotation = egg.anim.rotation =
                    DIR_ROTATION[dir];
            Stun(2);
            harmless = true;
            anim.SetScene("tribbleEat");
            transform.localRotation = anim.rotation = DIR_ROTATION[dir];
            SoundGod.PlayDistSfx("eat", pos, 0.3f);
            break;
        case State.HUMP_HIT:
            goto case State.ATTACK;
        case State.HUMP:
            // Prevents repeated bumps into the same obstacle. The early return also skips
            // prevState, prevDir and Animate.
            if (prevState == State.HUMP && prevDir == dir) {
                state = State.IDLE;
                return;
            }
            goto case State.ATTACK;
        case State.PUSH:
            // When Push fails because the victim was already pushed this turn, nothing animates.
            if (Push()) {
                ease = Easing.Linear;
                frames = MOVE_FRAMES;
                dest = ScreenVec();
            } else
                state = State.IDLE;
            break;
        case State.PUSHED:
            goto case State.WALK;
        case State.WALK:
            ease = Easing.Linear;
            frames = MOVE_FRAMES;
            break;
        case State.ROTATE:
            // Sets up the three-frame slerp from the current rotation that Main carries out.
            count = 3;
            prevRotation = gameObject.transform.localRotation;
            break;
        case State.TURN_AROUND:

        case State.IDLE:
            break;
        }
        // An actor killed during its own action, e.g. by a push, ends idle and gets no new gfx.
        if (!active)
            state = State.IDLE;
        else if (gfx == null)
            gfx = new EaseGfx(renderer, dest, ease, frames);
        prevState = state;
        prevDir = dir;
        Animate();
    }

    public virtual void Animate()
    {
    }

    /// <summary>
    /// Chooses and starts this turn's action. Stun and distance checks come first, then a behaviour
    /// keyed by id. Ids with no case leave state unchanged.
    /// </summary>
    public virtual void Decide()
    {
        if (!active)
            return;
        // stunned
        if (stunLock > 0) {
            // Each Decide call takes one stun turn off. With Stun(2) the actor idles for two
            // turns.
            stunLock--;
            // hatch
            if (id == ID.TRIBBLE && stunLock == 0) {
                harmless = false;
                anim.SetScene("tribbleHatch");
                transform.localRotation = anim.rotation = DIR_ROTATION[dir];
            }
            state = State.IDLE;
            return;
        }
        // too far
        if (pos.x > map.x + DECIDE_LIMIT) {
            state = State.IDLE;
            return;
        }
        switch (id) {
        // scout
        case ID.SCOUT:
            SetState(Patrol(),
                    dir);
            return;

        // chase
        case ID.PEON3:
            goto case ID.PEON;
        case ID.STAR:
            goto case ID.PEON;
        case ID.PUSH_STAR:
            goto case ID.PEON;
        case ID.PEON:
            // A freshly spawned chaser dodges once, using the DODGER logic, before it starts
            // chasing.
            if (spawned) {
                spawned = false;
                goto case ID.DODGER;
            } else {
                dir = Chase();
                if (dir != Dir.NONE) {
                    SetState(Move(dir, false),
                            dir);
                    break;
                }
                state = State.IDLE;
                return;
            }

        // chase, too close to player
        case ID.GOLEM:
            goto case ID.BOMB_GOLEM;
        case ID.BOMB_GOLEM:
            dir = Chase();
            // Golems stop when at distance 1 from the player rather than stepping into it.
            if (dir != Dir.NONE &&
                    pos.DistTo(map.player.pos) != 1) {
                SetState(Move(dir, false),
                        dir);
                break;
            }
            state = State.IDLE;
            return;

        // dodge
        case ID.DODGER:
            if (dir != Dir.NONE) {
                SetState(State.DODGE,
                        dir);
                // The direction is cleared after one dodge, so the dodge does not repeat until dir
                // is set again.
                dir = Tile.Dir.NONE;
                return;
            }
            state = State.IDLE;
            break;
        // chase to attack
        case ID.SPIKE:
            goto case ID.PUSH_SPIKE;
        case ID.PUSH_SPIKE:
            goto case ID.TRIBBLE;
        case ID.TRIBBLE:
            var d = Chase();
            if (d == Dir.NONE) {
                state = State.IDLE;
                return;
            }
            // These ids spend a whole turn turning to face the new direction and only move on a
            // later turn. That makes their facing visible before they advance.
            if (d != dir) {
                RotateToDir(ref dir,
                        d);
                SetState(State.ROTATE,
                        Dir.NONE);
            } else
                SetState(Move(dir,
                                false),
                        dir);
            break;
        }
    }

    /// <summary>
    /// Walks straight along dir. The map edge, any tile, or a same-team actor makes it reverse and
    /// mirror for this turn. An opposing actor ahead is attacked.
    /// </summary>
    public virtual State Patrol()
    {
        var v = pos.Dir(dir,
                1);
        if (!map.Contains(v) ||
                map.tiles.ContainsKey(v) ||
                (map.occupied.ContainsKey(v) &&
                 map.occupied[v].team == team)) {
            dir = Tile.FLIP_DIR[dir];
            SetMirror();
            return State.TURN_AROUND;
        }
        if (map.occupied.ContainsKey(v)) {
            victim = map.occupied[v];
            return State.ATTACK;
        }
        Relocate(v);
        return State.WALK;
    }

    /// <summary>
    /// Picks the neighbour with the smallest value in map.path, or in pathThruWall for
    /// wall-ignoring actors. A tie goes to the current facing, then to the first in the rotated
    /// order. Squares held by teammates are skipped, and NONE means no usable neighbour.
    /// </summary>
    public virtual Tile.Dir Chase()
    {
        var w = int.MaxValue;
        Tile.Dir dir = Tile.Dir.NONE;
        for (int i = 0; i < Tile.DIRS.Length; i++) {
            // Offsetting the start by the game's turnCount rotates the tie-break order from turn
            // to turn.
            var j = Tile.DIRS[(gg.turnCount + i) % Tile.DIRS.Length];
            var v = pos.Dir(j,
                    1);
            if (map.Contains(v)) {
                if (map.path.ContainsKey(v) ||
                        (ignoreWalls &&
                         map.pathThruWall.ContainsKey(v))) {
                    if (!map.occupied.ContainsKey(v) ||
                            map.occupied[v].team != team) {
                        // finds the shortest path
                        int x = this.ignoreWalls ? map.pathThruWall[v] : map.path[v];
                        // The strict < keeps the first minimum found. The equality branch lets the
                        // current facing win ties, which avoids needless turning.
                        if (x < w || (x == w && j == this.dir)) {
                            w = x;
                            dir = j;
                        }
                    }
                }
            }
        }
        return dir;
    }

    /// <summary>
    /// Mirror of Chase: it picks the neighbour with the largest path value. Because w starts at 0,
    /// a neighbour with value 0 is taken only when it lies along the current facing.
    /// </summary>
    public virtual Tile.Dir Flee()
    {
        var w = 0;
        Tile.Dir dir = Tile.Dir.NONE;
        for (int i = 0; i < Tile.DIRS.Length; i++) {
            var j = Tile.DIRS[(gg.turnCount + i) % Tile.DIRS.Length];
            var v = pos.Dir(j,
                    1);
            if (map.Contains(v) && map.path.ContainsKey(v)) {
                if (!map.occupied.ContainsKey(v) ||
                        map.occupied[v].team != team) {
                    int x = map.path[v];
                    if (x > w || (x == w && j == this.dir)) {
                        w = x;
                        dir = j;
                    }
                }
            }
        }
        return dir;
    }

    public virtual Tile.Dir Wander()
    {
        // The random start index gives each free direction a chance to be tried first. The first
        // in-map neighbour with no tile at all is returned.
        var x = Rng.GetInt(Tile.DIRS.Length);
        for (int j = 0; j < Tile.DIRS.Length; j++) {
            var i = Tile.DIRS[(j + x) % Tile.DIRS.Length];
            var v = pos.Dir(i,
                    1);
            if (map.Contains(v)) {
                Tile cell = map.GetTile(v);
                if (cell == null)
                    return i;
            }
        }
        return Tile.Dir.NONE;
    }

    public bool Push()
    {
        var v = victim as Actor;
        var tile = v.pos.Dir(dir,
                1);
        // The guard allows one push per victim per turn. A second push that turn returns false and
        // the pusher goes idle.
        if (v.pushCount != gg.turnCount) {
            // A blocked victim is hit in the push direction and the pusher still advances a tile.
            // Otherwise the victim moves first, so its Relocate removes its old key before the
            // pusher claims that square.
            if (!map.Contains(tile) ||
                    map.tiles.ContainsKey(tile) ||
                    map.occupied.ContainsKey(tile)) {
                v.Hit(dir,
                        true);
                Relocate(pos.Dir(dir,
                                1));
            } else {
                v.SetState(v.Move(dir,
                                true),
                        dir);
                v.pushCount = gg.turnCount;
                Relocate(pos.Dir(dir,
                                1));
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Removes the old key before writing the new one and keeps prevPos for dash frame counts.
    /// </summary>
    public void Relocate(Pos target)
    {
        map.occupied.Remove(pos);
        prevPos = pos;
        pos = target;
        map.occupied[pos] = this;
    }

    /// <summary>
    /// Stuns add up, e.g. Stun(2) on top of 1 remaining leaves 3 turns.
    /// </summary>
    public virtual void Stun(int turns = 1)
    {
        stunLock += turns;
    }

    /// <summary>
    /// creates a ghost sprite that moves from start to dest
    /// </summary>
    /// <param name="start"></param>
    /// <param name="dest"></param>
    /// <param name="frames">number of frames for a ghost to make it from start
    /// to dest</param>
    /// <param name="total">total number of ghosts to spawn</param>
    public void CreateEaseGhost(Vector3 start, Vector3 dest, int frames,
            int total = 1)
    {
        Color col = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        // With total 3, PC is 0.25 and alphas come out 0.25, 0.5, 0.75. Durations are frames times
        // 4, 3, then 2, so fainter ghosts lag further behind.
        float PC = 1.0f / (total + 1); // percent of change in alpha
        col.a = 0;

        while (total-- > 0) {
            col.a += PC;

            EaseGfx gfx = new EaseGfx(gg.CreateSpriteObj(renderer.sprite, start,
                            "Entities", gameObject.name + "-ghost"),
                    dest, Easing.Linear, frames * (total + 2));
            gfx.ds = DepthSorter.last;
            gfx.renderer.color = col;
            gfx.killMethod = Gfx.KillMethod.LEVEL_SPRITE_POOL;
            gg.gfxs.Add(gfx);
        }
    }

    /// <summary>
    /// creates a ghost sprite that moves on a bezier curve
    /// </summary>
    /// <param name="start">starting point</param>
    /// <param name="dest">ending point</param>
    /// <param name="startAnchor">the anchor point for the starting point for
    /// bezier curve</param>
    /// <param name="destAnchor">the anchor point for the ending point for the
    /// bezier curve</param>
    /// <param name="speed">speed of the sprite</param>
    /// <param name="total">total number of sprite ghosts</param>
    public void CreateBezierGhost(Vector3 start, Vector3 dest, Vector3 startAnchor,
            Vector3 destAnchor, float speed, int total = 1)
    {
        Color col = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        // Alpha starts at 1 and falls by PC for each ghost, while speed halves each time. With
        // total 3 and speed s, the ghosts get alphas 0.75, 0.5, 0.25 and speeds s/2, s/4, s/8.
        float PC = 1.0f / (total + 1); // percent of change in alpha

        while (total-- > 0) {
            col.a -= PC;
            speed *= 0.5f;

            BezierGfx gfx = new BezierGfx(start, dest, startAnchor, destAnchor,
                    speed,
                    gg.CreateSpriteObj(renderer.sprite, start,
                        "Entities", gameObject.name + "-ghost"));
            gfx.ds = DepthSorter.last;
            gfx.renderer.color = col;
            gfx.killMethod = Gfx.KillMethod.LEVEL_SPRITE_POOL;
            gg.gfxs.Add(gfx);
        }
    }

    public override void Kill(bool pool)
    {
        base.Kill(pool);
        // Frees the square so later Move and Chase calls no longer see this actor there.
        map.occupied.Remove(pos);
        active = false;
    }
}
