/*
 * Tests for the game's animation, effects, camera, depth sorting, vector drawing, grid types, map
 * queries, tiles and buttons, run on the stub engine. Most tests start a scene through Harness,
 * usually Arena for an empty map, then build the object under test directly. They step it by hand
 * with Tick, Main or Engine.Frame and compare what the stubs record: sprite names, transforms,
 * colours, sorting orders and GL vertices. The Pos and Oblong tests need no scene. Because the
 * game and engine keep static lists such as GameGod.spritePool and DepthSorter.list, the tests
 * rely on Harness resetting them and on runs not being parallel.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Harness;

// Animation, effects, camera, depth sort, debug view, grid helpers and buttons, on input made here.
public class PartsTests {

    /// <summary>
    /// Makes n blank 16×16 sprites named name plus index, so Play's output reads as "l0", "l1" and
    /// so on.
    /// </summary>
    static Sprite[] Frames(string name, int n) {
        return Enumerable.Range(0, n).Select(i => Sprite.Create(name + i, 16, 16)).ToArray();
    }

    /// <summary>
    /// Advances the animation one tick at a time and records the sprite shown after each tick,
    /// giving one name per frame.
    /// </summary>
    static List<string> Play(Anim anim, int ticks) {
        var shown = new List<string>();
        for (int i = 0; i < ticks; i++) {
            anim.Tick(1);
            shown.Add(anim.renderer.sprite.name);
        }
        return shown;
    }

    [Fact]
    public void AnimLoopsSeguesHoldsAndDestroysOnFinish() {
        Harness.Arena();
        var scenes = new Dictionary<string, AnimScene>() {
            {"loop", new AnimScene(Frames("l", 2), true)},
            {"once", new AnimScene(Frames("o", 2), false, segue: "loop")},
            {"hold", new AnimScene(Sprite.Create("h", 16, 16), false)},
            {"end", new AnimScene(Frames("e", 2), false)}
        };
        // "once" plays o0, o1 and then segues to "loop", which repeats l0, l1. Five ticks show the
        // segue and the first wrap back to l0.
        var anim = map.TempAnim(new Vector3(), "test", scenes, "once");
        Assert.Equal(new[] { "o0", "o1", "l0", "l1", "l0" }, Play(anim, 5));
        // A scene key can alias another scene, so "again" shows the single-sprite "hold" scene,
        // which holds its frame and keeps the animation active.
        anim.AddNewSceneKey("again", "hold");
        anim.SetScene("again");
        Assert.Equal(new[] { "h", "h" }, Play(anim, 2));
        Assert.True(anim.active);
        // The delay of 2 shows "blank" for two ticks before "end" starts. After the non-looping
        // "end" finishes, one more tick deactivates the animation and returns its renderer to the
        // sprite pool.
        anim.DelayScene(2, "end");
        anim.hideDelay = 1;
        Assert.Equal(new[] { "blank", "blank", "e0", "e1" }, Play(anim, 4));
        Assert.Equal(1f, anim.renderer.color.a);
        anim.Tick(1);
        Assert.False(anim.active);
        Assert.Contains(anim.renderer, GameGod.spritePool);
    }

    [Fact]
    public void AnimOverrideTransformsWinOverTheScenes() {
        Harness.Arena();
        var turned = new Trans(Quaternion.Euler(0, 0, 90), new Vector3(2, 2, 2));
        var anim = map.TempAnim(new Vector3(), "test", new Dictionary<string, AnimScene>() {{"plain", new AnimScene(Frames("p", 2))}}, "plain");
        // The flip scene carries a transform for frame 0, and the first assert shows it is applied
        // by SetScene itself, before any tick.
        anim.AddScene("flip", new AnimScene(Frames("f", 2), true, new Dictionary<int, Trans>() {{0, Lib.flipHoriz}}));
        anim.SetScene("flip");
        Assert.Equal(Lib.flipHoriz.localRotation, anim.transform.localRotation);
        // The override transform passed here replaces the scene's own frame transforms, giving
        // scale 2 and a 90 degree turn about z after one tick.
        anim.SetScene("flip", true, "", turned);
        anim.Tick(1);
        Assert.Equal(new Vector3(2, 2, 2), anim.transform.localScale);
        Assert.Equal(90f, anim.transform.localRotation.eulerAngles.z, 3);
    }

    [Fact]
    public void EaseGfxReachesItsDestinationOnWholePixels() {
        Harness.Arena();
        var r = gg.CreateSpriteObj(Lib.inst.blank, new Vector3(), "fx");
        // Four linear steps toward (30, 10) make the first step (7.5, 2.5). The asserted (8, 2) is
        // that value with halves rounded to the even number, as Mathf.Round does.
        var ease = new EaseGfx(r, new Vector3(30, 10), Easing.Linear, 4);
        ease.Main();
        Assert.Equal(new Vector3(8, 2), r.transform.localPosition);
        ease.Main(); ease.Main(); ease.Main();
        Assert.False(ease.active);
        Assert.Equal(new Vector3(30, 10), r.transform.localPosition);
        // Finish jumps straight to the new destination without stepping through the ease.
        ease.SetMove(new Vector3(0, 0), Easing.QuadEaseOut, 10);
        ease.Finish();
        Assert.Equal(new Vector3(0, 0), r.transform.localPosition);
        // This EaseGfx is built without a renderer and only gets a game object afterwards. Two of
        // its two steps still land exactly on (16, 8).
        var unplaced = new EaseGfx(new Vector3(16, 8), Easing.Linear, 2);
        unplaced.gameObject = r.gameObject;
        unplaced.Main(); unplaced.Main();
        Assert.Equal(new Vector3(16, 8), r.transform.localPosition);
    }

    [Fact]
    public void DebrisBouncesOffTilesAndFlickersOut() {
        Harness.Arena();
        // The wall sits one tile right of the debris start, and the debris moves right, so it has
        // to hit the wall. The assert on speed.x checks that it bounced.
        Harness.Place(4, 2, Tile.ID.WALL);
        var start = Tile.ScreenVec(new Pos(3, 2));
        var r = gg.CreateSpriteObj(Lib.inst.blank, start, "fx");
        var debris = new DebrisGfx(r, DepthSorter.last, start, new Vector3(2, 0, 0), new Vector3(3, 3, 3));
        var alphas = new List<float>();
        int frames = 0;
        // The loop runs until the debris ends itself. The asserts check that this takes exactly
        // DebrisGfx.DELAY frames, that the alpha alternates 1, 0, 1, 0 from 16 frames before the
        // end, and that it finishes at 0.
        while (debris.active) {
            debris.Main();
            alphas.Add(r.color.a);
            frames++;
        }
        Assert.True(debris.speed.x < 0);
        Assert.True(debris.v.x <= 61);
        Assert.Equal(DebrisGfx.DELAY, frames);
        Assert.Equal(new float[] { 1, 0, 1, 0 }, alphas.Skip(DebrisGfx.DELAY - 16).Take(4));
        Assert.Equal(0, alphas.Last());
    }

    [Fact]
    public void ScoreGfxSpellsValueAndMultiplierAndRisesOneTile() {
        Harness.Arena();
        // A value of 120 with multiplier 3 is spelt as digits 1, 2, 0, then the X sign and 3. The
        // value digits are white, the multiplier yellow, and the first digit sits 16 units left of
        // the centre.
        var score = new ScoreGfx(120, 3, new Pos(3, 4));
        Assert.Equal(new[] { "scoreDigits1", "scoreDigits2", "scoreDigits0", "scoreMultiX", "scoreDigits3" }, score.digits.Select(d => d.sprite.name));
        Assert.Equal(-16, score.digits[0].transform.localPosition.x);
        Assert.Equal(ScoreGfx.WHITE, score.digits[2].color);
        Assert.Equal(ScoreGfx.YELLOW, score.digits[4].color);
        // Twenty updates finish the rise. The object ends exactly one tile higher, at row 3
        // instead of row 4.
        for (int i = 0; i < 20; i++) score.Main();
        Assert.False(score.active);
        Assert.Equal(Tile.ScreenVec(new Pos(3, 3)), score.gameObject.transform.localPosition);
        // With multiplier 0 the value is not shown. The X comes first and is followed by a grey
        // digit.
        var cancel = new ScoreGfx(2, 0, new Pos(3, 4));
        Assert.Equal("scoreMultiX", cancel.digits[0].sprite.name);
        Assert.Equal(ScoreGfx.GREY, cancel.digits[1].color);
        var old = new OldScoreGfx(55, new Pos(3, 4), true);
        Assert.Equal(new[] { "scoreMultiX", "scoreDigits5", "scoreDigits5" }, old.digits.Select(d => d.sprite.name));
        Assert.Equal(new Color(0.8f, 0, 0, 1), old.digits[0].color);
        // Kill(true) destroys the object, but the destruction only shows after the next engine
        // frame.
        score.Kill(true);
        Engine.Frame();
        Assert.True(score.gameObject == null);
    }

    [Fact]
    public void BezierGfxWaitsFollowsItsCurveAndHoldsAtTheEnd() {
        Harness.Arena();
        var r = gg.CreateSpriteObj(Lib.inst.blank, new Vector3(), "fx");
        // After the renderer, the 2 delays the start by two updates, which is why the first two
        // calls leave the sprite at the origin. The third call is at t = 0.5. Taking the points in
        // the order start, end, control, control, the cubic curve gives 0.125·(0,0) + 0.375·(0,16)
        // + 0.375·(32,16) + 0.125·(32,0) = (16, 12).
        var bezier = new BezierGfx(new Vector3(), new Vector3(32, 0), new Vector3(0, 16), new Vector3(32, 16), 0.5f, r, 2, 1);
        bezier.Main(); bezier.Main();
        Assert.Equal(new Vector3(), r.transform.localPosition);
        bezier.Main();
        Assert.Equal(new Vector3(16, 12), r.transform.localPosition);
        // The curve reaches t = 1 on the fourth call. The effect stays active through the fifth
        // and stops on the sixth, holding the end point (32, 0).
        bezier.Main(); bezier.Main();
        Assert.True(bezier.active);
        bezier.Main();
        Assert.False(bezier.active);
        Assert.Equal(new Vector3(32, 0), r.transform.localPosition);
    }

    [Fact]
    public void GhostsFadeInTurn() {
        Harness.Arena();
        var player = map.player;
        // Three eased ghosts get alphas of 1/4, 2/4 and 3/4 and step counts of 8, 6 and 4, so the
        // later, more opaque ghosts arrive sooner.
        player.CreateEaseGhost(new Vector3(), new Vector3(16, 0), 2, 3);
        Assert.Equal(new[] { 0.25f, 0.5f, 0.75f }, gg.gfxs.Select(g => g.renderer.color.a));
        Assert.Equal(new float[] { 8, 6, 4 }, gg.gfxs.Select(g => ((EaseGfx)g).steps));
        var ghosts = gg.gfxs.ToList();
        gg.gfxs.Clear();
        // Two bezier ghosts fade the other way: alphas 2/3 and 1/3, with speeds 0.5 and 0.25.
        player.CreateBezierGhost(new Vector3(), new Vector3(16, 0), new Vector3(), new Vector3(), 1, 2);
        Assert.Equal(2 / 3f, gg.gfxs[0].renderer.color.a, 5);
        Assert.Equal(1 / 3f, gg.gfxs[1].renderer.color.a, 5);
        Assert.Equal(new[] { 0.5f, 0.25f }, gg.gfxs.Select(g => ((BezierGfx)g).speed));
        ghosts.AddRange(gg.gfxs);
        var sorters = ghosts.Select(g => g.renderer.GetComponent<DepthSorter>()).ToList();
        // Killing every ghost must unregister each ghost's depth sorter. It must also not print
        // the "DS not declared" message, which the assert checks by searching the captured console
        // output.
        foreach (var ghost in ghosts) ghost.Kill();
        Assert.DoesNotContain("DS not declared", Harness.output.ToString());
        Assert.Empty(DepthSorter.list.Intersect(sorters));
    }

    [Fact]
    public void BounceAndLeafDebrisStayAboveGroundAndEnd() {
        Harness.Arena();
        var r = gg.CreateSpriteObj(Lib.inst.blank, new Vector3(), "fx");
        // The ground line is the starting height of 50. Every one of the 20 frames is checked to
        // stay at or above it, and the renderer must still be enabled once the bounce ends.
        var bounce = new BounceGfx(r, new Vector3(50, 50), new Vector3(2, 0), new Vector3(0.9f, 0.9f), 3, -1, 20);
        for (int i = 0; i < 20; i++) {
            bounce.Main();
            Assert.True(r.transform.localPosition.y >= 50);
        }
        Assert.False(bounce.active);
        Assert.True(r.enabled);
        // Seeding the random generator keeps the leaf's random motion the same on every run.
        Rng.Init(1);
        var leaf = new LeafDebrisGfx(gg.CreateSpriteObj(Lib.inst.blank, new Vector3(), "fx"), DepthSorter.last, new Vector3(120, 60, -20));
        Assert.Equal(0, leaf.renderer.color.a);
        int frames = 0;
        // The loop stops at DELAY frames or when the leaf ends, whichever comes first. Counting
        // exactly DELAY frames shows the leaf lasts its full time.
        for (; frames < LeafDebrisGfx.DELAY && leaf.active; frames++) leaf.Main();
        Assert.Equal(LeafDebrisGfx.DELAY, frames);
        Assert.False(leaf.active);
    }

    [Fact]
    public void GfxKillsByItsMethodPlacesAndFades() {
        Harness.Arena();
        var pooled = new Gfx(gg.CreateSpriteObj(Lib.inst.blank, new Vector3(), "fx"));
        pooled.killMethod = Gfx.KillMethod.LEVEL_SPRITE_POOL;
        pooled.ds = DepthSorter.last;
        pooled.Kill();
        Assert.Contains(pooled.renderer, GameGod.spritePool);
        var destroyed = new Gfx(gg.CreateSpriteObj(Lib.inst.blank, new Vector3(), "fx"));
        // Positions are rounded to whole units, 3.4 to 3 and 5.6 to 6, while z is kept as given.
        destroyed.SetPosition(3.4f, 5.6f, 1);
        Assert.Equal(new Vector3(3, 6, 1), destroyed.transform.localPosition);
        destroyed.SetPosFromMap(10, 2, map);
        Assert.Equal(7, destroyed.v.y);
        Assert.Equal(7, destroyed.transform.localPosition.y);
        // The two fades add up to -1.2 from full alpha. The asserted 0 shows the result is clamped
        // at zero rather than going negative.
        destroyed.FadeAlpha(-0.4f);
        destroyed.FadeAlpha(-0.8f);
        Assert.Equal(0, destroyed.renderer.color.a);
        // Without a kill method set, Kill destroys the object. As with ScoreGfx, it only reads as
        // null after a frame.
        destroyed.Kill();
        Engine.Frame();
        Assert.True(destroyed.gameObject == null);
    }

    [Fact]
    public void TheCameraEasesJumpsAndShakesAsItsCommentsSay() {
        Harness.Arena();
        var cam = new CamGod(gg.cam);
        // One update covers 15 of the 100 units to the target. SkipPan then jumps the rest of the
        // way at once.
        cam.setTarget(new Vector3(100, 0));
        cam.Main();
        Assert.Equal(15, cam.real.x, 3);
        cam.SkipPan();
        Assert.Equal(100, gg.cam.transform.localPosition.x);
        // The second, weaker shake does not replace the first: the trace starts at 4 and then
        // swings -4, 3, -3 and so on down to 0, one unit less every two frames.
        cam.Shake(0, 4);
        cam.Shake(0, 2);
        var ys = new List<float>();
        for (int i = 0; i < 9; i++) {
            cam.Main();
            ys.Add(gg.cam.transform.localPosition.y);
        }
        Assert.Equal(new float[] { 4, -4, 3, -3, 2, -2, 1, -1, 0 }, ys);
        // A shake of 8 from two tiles away within a range of 8 yields 6, which equals 8 × (1 −
        // 2/8).
        cam.ShakeDist(new Pos(0, 0), new Pos(2, 0), 8, 8);
        cam.Main();
        Assert.Equal(6, gg.cam.transform.localPosition.y);
        // A shake toward LEFT of 3 pushes the camera from x = 100 to 97.
        cam.ShakeDir(Tile.Dir.LEFT, 3);
        cam.Main();
        Assert.Equal(97, gg.cam.transform.localPosition.x);
    }

    [Fact]
    public void InterfaceObjectsTuckToCornersAndEdgesAndFitTheCamera() {
        Harness.Start();
        var image = new GameObject("panel").AddComponent<Image>();
        // The panel is 20 by 10 at scale 2, so it covers 40 by 20 on screen. The tuck positions
        // below depend on that scaled size.
        image.rectTransform.sizeDelta = new Vector2(20, 10);
        image.transform.localScale = new Vector3(2, 2, 1);
        CamGod.TuckToCorner(image.rectTransform, CamGod.Corner.TR);
        Assert.Equal(new Vector3(95, 65), image.transform.localPosition);
        CamGod.TuckToEdge(image.rectTransform, CamGod.Edge.B);
        Assert.Equal(new Vector3(0, -70), image.transform.localPosition);
        CamGod.TuckToCorner(image.gameObject, CamGod.Corner.BL);
        Assert.Equal(new Vector3(-115, -75), image.transform.localPosition);
        CamGod.TuckToEdge(image.gameObject, CamGod.Edge.R, 10);
        Assert.Equal(new Vector3(110, 0), image.transform.localPosition);
        // The camera view is 240 by 160, as the sprite case shows: a 16-unit sprite scaled by 15
        // and 10. Here the expected size is that view plus 4 in each direction, 244 by 164.
        CamGod.FitCameraSize(image, 4);
        Assert.Equal(new Vector2(244, 164), image.rectTransform.sizeDelta);
        var sprite = new GameObject("back").AddComponent<SpriteRenderer>();
        sprite.sprite = Sprite.Create("back", 16, 16);
        CamGod.FitCameraSize(sprite);
        Assert.Equal(new Vector3(15, 10), sprite.transform.localScale);
    }

    [Fact]
    public void DepthSortPutsLowerSpritesInFrontAndDropsDestroyedOnes() {
        Harness.Arena();
        var high = gg.CreateSpriteObj(Lib.inst.blank, new Vector3(0, 30), "tile");
        var low = gg.CreateSpriteObj(Lib.inst.blank, new Vector3(0, 10), "tile");
        var lifted = gg.CreateSpriteObj(Lib.inst.blank, new Vector3(0, 20), "tile");
        // This sprite lies between the other two in y. Raising its zPos is what moves it in front
        // of the lowest sprite.
        lifted.GetComponent<DepthSorter>().zPos = 15;
        var gone = gg.CreateSpriteObj(Lib.inst.blank, new Vector3(0, 0), "tile");
        // The list is rebuilt by hand so it holds just these four sorters, in a known order.
        DepthSorter.list.Clear();
        foreach (var r in new[] { high, low, lifted, gone }) DepthSorter.list.Add(r.GetComponent<DepthSorter>());
        var goneSorter = gone.GetComponent<DepthSorter>();
        Object.Destroy(gone.gameObject);
        // Two frames run after Destroy before the list is checked for the destroyed sorter and the
        // sorting orders are compared.
        Engine.Frame();
        Engine.Frame();
        Assert.DoesNotContain(goneSorter, DepthSorter.list);
        Assert.True(high.sortingOrder < low.sortingOrder && low.sortingOrder < lifted.sortingOrder);
    }

    [Fact]
    public void TheMousePointerHidesWhenStillAndShowsWhenMoved() {
        Harness.Start();
        // One frame with mouse movement shows the pointer. After that, the pointer must stay
        // visible for exactly MOUSE_HIDE_DELAY still frames and hide on the next one.
        Input.axes["Mouse X"] = 1;
        Engine.Frame();
        Input.axes["Mouse X"] = 0;
        Harness.Frames(GameGod.MOUSE_HIDE_DELAY);
        Assert.True(Cursor.visible);
        Engine.Frame();
        Assert.False(Cursor.visible);
        Input.axes["Mouse X"] = 1;
        Engine.Frame();
        Assert.True(Cursor.visible);
    }

    [Fact]
    public void VectorLayerDrawsAfterTheCameraAndKeepsPermanentJobs() {
        Harness.Start();
        var layer = gg.cam.gameObject.AddComponent<VectorLayer>();
        // One frame runs before clearing GL.vertices, so the counts below hold only what the next
        // frame draws.
        Engine.Frame();
        GL.vertices.Clear();
        layer.Line(new Vector3(0, 0), new Vector3(10, 0), Color.green);
        layer.Line(new Vector3(0, 0), new Vector3(0, 10), Color.green, 2);
        layer.Rectangle(new Rect(0, 0, 4, 4), Color.yellow, 1, true);
        Engine.Frame();
        // The plain line gives 2 vertices, the line of width 2 gives 4, and the rectangle gives 8.
        Assert.Equal(2 + 4 + 8, GL.vertices.Count);
        Assert.Equal(new Vector3(-2, 0), GL.vertices[2]);
        GL.vertices.Clear();
        // After clearing, another frame draws only the rectangle's 8 vertices. The rectangle,
        // passed true as its last argument, is kept, while both lines are drawn once.
        Engine.Frame();
        Assert.Equal(new Vector3(4, 4), GL.vertices[4]);
        Assert.Equal(8, GL.vertices.Count);
    }

    [Fact]
    public void PosMovesParsesAndMeasures() {
        var p = new Pos(2, 3);
        // UP lowers y, so two steps up from (2, 3) reach (2, 1).
        Assert.Equal(new Pos(2, 1), p.Dir(Tile.Dir.UP, 2));
        Assert.Equal(p, p.Dir(Tile.Dir.NONE));
        p.Step(Tile.Dir.LEFT, 2);
        Assert.Equal(new Pos(0, 3), p);
        // DirTo gives a direction only along a straight row or column. The diagonal (1, 4) gives
        // NONE.
        Assert.Equal(Tile.Dir.DOWN, p.DirTo(new Pos(0, 9)));
        Assert.Equal(Tile.Dir.NONE, p.DirTo(new Pos(1, 4)));
        Assert.Equal(new Pos(-4, 12), Pos.Deserialize("(-4,12)"));
        Assert.Equal(new[] { new Pos(1, 2), new Pos(3, 2) }, Pos.ParsePath("[1,2]>[3,2]"));
        Assert.Equal(2, Pos.ParsePathDist("[1,2]>[3,2]>[9,9]"));
        // From (0, 3), neighbours come clockwise starting straight up, since y grows downward: up,
        // up-right, right, down-right, down, down-left, left, up-left. The point itself comes
        // last.
        Assert.Equal(new[] { new Pos(0, 2), new Pos(1, 2), new Pos(1, 3), new Pos(1, 4), new Pos(0, 4), new Pos(-1, 4), new Pos(-1, 3), new Pos(-1, 2), p }, p.GetNeighbours(true, true));
        // Distance 1 in a range of 4 gives 1 − 1/4 = 0.75. Distance 9 is past the range and gives
        // 0.
        Assert.Equal(0.75f, p.DistToModifier(new Pos(1, 3), 4));
        Assert.Equal(0, p.DistToModifier(new Pos(9, 3), 4));
        Assert.Equal(new Pos(2, 8), (p + new Pos(1, 1)) * 2);
        Assert.Equal(new Pos(-1, 2), p - new Pos(1, 1));
    }

    [Fact]
    public void OblongMovesClampsAndTestsItsHalfOpenEdges() {
        var o = new Oblong(0, 0, 4, 3);
        // The clamp limits x to width − 1 = 3 and y to at least 0. This matches Contains, which
        // counts (3, 2) as inside but x = 4 as outside.
        Assert.Equal(new Pos(3, 0), o.Clamp(new Pos(7, -2)));
        Assert.True(o.Contains(3, 2));
        Assert.False(o.Contains(new Pos(4, 2)));
        // Oblongs that only touch at x = 4 do not intersect. Overlapping by one cell at (3, 2)
        // does.
        Assert.False(o.Intersects(new Oblong(4, 0, 2, 2)));
        Assert.True(o.Intersects(new Oblong(3, 2, 2, 2)));
        // The expected (6, 6) is the target (5, 5) plus 1 on each axis.
        o.MoveTo(new Pos(5, 5), 1);
        Assert.Equal("(6,6,4,3)", o.ToString());
    }

    [Fact]
    public void MapQueriesFindTilesActorsAndRoom() {
        Harness.Arena();
        foreach (var x in new[] { 5, 6, 7 }) Harness.Place(x, 1, Tile.ID.WALL);
        Harness.Place(6, 2, Tile.ID.PEON);
        Harness.Place(6, 3, Tile.ID.PEON);
        Harness.Place(2, 3, Tile.ID.INDESTRUCTIBLE);
        Assert.Equal(Tile.ID.PEON, map.GetTile(new Pos(6, 2)).id);
        Assert.Equal(3, map.GetTiles(new Pos(6, 1), Tile.ID.WALL).Count);
        Assert.Equal(2, map.GetActors(new Pos(6, 2), Tile.ID.PEON).Count);
        // (2, 3), above (2, 4), holds the indestructible tile and is left out. The remaining
        // neighbours come in the order right, down, left.
        Assert.Equal(new[] { new Pos(3, 4), new Pos(2, 5), new Pos(1, 4) }, map.EmptyNeighbours(new Pos(2, 4)));
        Assert.True(map.ContainsTile(new Pos(6, 3)) && !map.ContainsTile(new Pos(6, 4)));
        Assert.Equal(new Rect(0, 0, 84, 18), map.GetRect(2));
        Assert.True(map.Danger(new Pos(6, 4), Tile.Dir.RIGHT));
        Assert.False(map.Danger(new Pos(5, 1), Tile.Dir.RIGHT));
        Assert.True(map.DashSafe(new Pos(5, 3), Tile.Dir.RIGHT));
        Assert.False(map.DashSafe(new Pos(5, 3), Tile.Dir.UP));
        // The blast upward from (6, 2) removes only the wall straight above at (6, 1). It leaves
        // (5, 1) and the peon at (6, 3) in place.
        map.Blast(new Pos(6, 2), Tile.Dir.UP);
        Assert.False(map.tiles.ContainsKey(new Pos(6, 1)));
        Assert.True(map.tiles.ContainsKey(new Pos(5, 1)));
        Assert.True(map.occupied.ContainsKey(new Pos(6, 3)));
    }

    [Fact]
    public void TilesFindTheirNeighbourMirrorAndTurn() {
        Harness.Arena();
        var wall = Harness.Place(4, 4, Tile.ID.WALL);
        var scout = Harness.Place(3, 4, Tile.ID.SCOUT, Tile.Dir.RIGHT);
        Assert.Same(wall, scout.Next(Tile.Dir.RIGHT));
        Assert.Same(wall, scout.Next(7));
        Assert.Null(scout.Next(Tile.Dir.UP));
        wall.GetGfxTilePos(out int x, out int y);
        Assert.Equal((4, 4), (x, y));
        scout.SetMirror();
        // Facing RIGHT mirrors the sprite on x, and facing DOWN mirrors it on y.
        Assert.Equal(new Vector3(-1, 1, 1), scout.transform.localScale);
        scout.dir = Tile.Dir.DOWN;
        scout.SetMirror();
        Assert.Equal(new Vector3(1, -1, 1), scout.transform.localScale);
        var dir = Tile.Dir.UP;
        // Turning from UP toward the opposite DOWN moves only a quarter turn, to LEFT. From LEFT,
        // UP is one quarter turn away and is reached in one call. NONE never turns.
        Tile.RotateToDir(ref dir, Tile.Dir.DOWN);
        Assert.Equal(Tile.Dir.LEFT, dir);
        Tile.RotateToDir(ref dir, Tile.Dir.UP);
        Assert.Equal(Tile.Dir.UP, dir);
        dir = Tile.Dir.NONE;
        Tile.RotateToDir(ref dir, Tile.Dir.UP);
        Assert.Equal(Tile.Dir.NONE, dir);
    }

    [Fact]
    public void ButtonEventsForwardThePointerAndGameUISavesOnQuit() {
        var prefs = Path.GetTempFileName();
        Harness.Start(prefs: prefs);
        var button = new GameObject("button").AddComponent<ButtonEvents>();
        var calls = new List<string>();
        // This is called before any handler is set and must neither throw nor record anything.
        // Only the calls after onDown and onUp are assigned appear in the list.
        button.OnPointerDown(new UnityEngine.EventSystems.PointerEventData());
        button.onDown = () => calls.Add("down");
        button.onUp = () => calls.Add("up");
        button.OnPointerDown(new UnityEngine.EventSystems.PointerEventData());
        button.OnPointerUp(new UnityEngine.EventSystems.PointerEventData());
        Assert.Equal(new[] { "down", "up" }, calls);
        PlayerPrefs.SetInt("bestScore", 99);
        // Quitting must save PlayerPrefs into the test's own prefs file, which is then read back.
        Engine.Quit();
        Assert.Contains("bestScore=99", File.ReadAllText(prefs));
    }
}
