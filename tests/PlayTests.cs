/*
 * Each test builds the arena with Harness.Arena, places tiles or actors on grid cells, then drives
 * play in one of two ways: holding keys through Input while stepping Engine.Frame, or sending host
 * commands. It then reads the results back from the shared gg and map. The frame-stepping tests
 * follow a turn through PLAYER_MOVE and ENEMY_MOVE back to IDLE, while the command tests check
 * only the settled result of each turn. Scores and multipliers live in static panels and
 * PlayerPrefs, so every expected number counts from the state that Arena leaves.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Harness;

// A run played through GameGod as the example's scene joins it; the player starts at (2,4).
public class PlayTests {

    [Fact]
    public void AWalkEasesThePlayerThenTheEnemiesThenTakesATurn() {
        Harness.Arena();
        // With the multiplier raised to 3, the test can show that a plain walk ends the chain: it
        // drops back to 1 and "multi-end" plays.
        gg.multiplierPanel.SetValue(3);
        Input.SetKey(KeyCode.D, true);
        // One frame with D held starts the move. The logical position becomes (3,4) at once, while
        // the sprite catches up over the following frames.
        Engine.Frame();
        Input.SetKey(KeyCode.D, false);
        Assert.Equal(GameGod.State.PLAYER_MOVE, gg.state);
        Assert.Equal(new Pos(3, 4), map.player.pos);
        // After three frames the sprite's x has reached the screen position of (3,4). One more
        // frame passes control to ENEMY_MOVE, and three more return the game to IDLE.
        Harness.Frames(3);
        Assert.Equal(Tile.ScreenVec(new Pos(3, 4)).x, map.player.transform.localPosition.x);
        Harness.Frames(1);
        Assert.Equal(GameGod.State.ENEMY_MOVE, gg.state);
        Harness.Frames(3);
        Assert.Equal(GameGod.State.IDLE, gg.state);
        // One completed turn takes 60 down to 59 on the timer and moves turnCount from 1 to 2.
        Assert.Equal(59, gg.timerPanel.value);
        Assert.Equal(2, gg.turnCount);
        Assert.Equal(1, MultiplierPanel.value.n);
        Assert.Contains("multi-end", Harness.Sounds());
        Assert.Equal(2, ((ScoreGfx)gg.gfxs.Single(g => g is ScoreGfx)).digits.Count);
    }

    [Fact]
    public void BreakingAWallScoresTenTimesTheMultiplier() {
        var host = Harness.Arena();
        gg.multiplierPanel.SetValue(3);
        // Breaking the wall scores 10 × the multiplier of 3 = 30. The multiplier then rises to 4,
        // and 4 is saved as the best multiplier.
        Harness.Place(3, 4, Tile.ID.WALL);
        host.Command("d");
        Assert.Equal(30, ScorePanel.score.n);
        Assert.False(map.tiles.ContainsKey(new Pos(3, 4)));
        // An attack does not move the player, and by the time Command returns the sprite is back
        // at the screen position of (2,4).
        Assert.Equal(new Pos(2, 4), map.player.pos);
        Assert.Equal(Tile.ScreenVec(new Pos(2, 4)), map.player.transform.localPosition);
        Assert.Equal(4, MultiplierPanel.value.n);
        Assert.Equal(4, PlayerPrefs.GetInt("bestMultiplier"));
        Assert.Contains("wall-die", Harness.Sounds());
        Assert.True(gg.gfxs.OfType<DebrisGfx>().Count() >= 4);
        Assert.Contains(gg.gfxs, g => g is ScoreGfx);
    }

    [Fact]
    public void KillingAMonsterScoresItsOwnPoints() {
        var host = Harness.Arena();
        // The scout is worth 50 at multiplier 1, unlike the flat 10 for a wall.
        Harness.Place(3, 4, Tile.ID.SCOUT, Tile.Dir.UP);
        host.Command("d");
        Assert.Equal(50, ScorePanel.score.n);
        Assert.False(map.occupied.ContainsKey(new Pos(3, 4)));
    }

    [Fact]
    public void AHumpSkipsTheEnemiesAndASecondOneTheSameWayDoesNothing() {
        Harness.Arena();
        Harness.Place(3, 4, Tile.ID.INDESTRUCTIBLE);
        // With repeat on and D held against an indestructible block, the player bumps (HUMP) after
        // one frame. Five frames later everything is idle, turnCount is still 1 and the timer is
        // still 60, so the bump cost no turn, and the held key did not bump a second time.
        Settings.repeatMoveOn = true;
        Input.SetKey(KeyCode.D, true);
        Harness.Frames(1);
        Assert.Equal(Actor.State.HUMP, map.player.state);
        Harness.Frames(5);
        Assert.Equal(GameGod.State.IDLE, gg.state);
        Assert.Equal(Actor.State.IDLE, map.player.state);
        Assert.Equal(1, gg.turnCount);
        Assert.Equal(60, gg.timerPanel.value);
        Assert.True(map.tiles.ContainsKey(new Pos(3, 4)));
    }

    [Fact]
    public void TwoAttacksArmTheDashWhichSlidesAndStrikes() {
        var host = Harness.Arena();
        // Breaking a wall at (3,4) twice in a row, placing it again in between, arms the dash. A
        // charge animation plays on the player, and exactly one sound whose name starts with
        // "charge" is heard.
        Harness.Place(3, 4, Tile.ID.WALL);
        host.Command("d");
        Harness.Place(3, 4, Tile.ID.WALL);
        host.Command("d");
        Assert.True(map.player.dash);
        Assert.Equal("chargeRightHat", map.player.anim.name);
        Assert.Equal("charge", map.player.chargeAnim.name);
        var sounds = Harness.Sounds();
        Assert.Single(sounds.Split(' '), s => s.StartsWith("charge"));
        Assert.True(map.player.dashDir[Tile.Dir.RIGHT] && map.player.dashDir[Tile.Dir.UP]);
        Assert.True(map.player.dashUIs.Count > 10);
        // The dash slides right from (2,4) through empty cells, stops at (8,4) next to the wall at
        // (9,4) and breaks it. dashCount ends at 1 and the dash is disarmed.
        Harness.Place(9, 4, Tile.ID.WALL);
        host.Command("d");
        Assert.Equal(new Pos(8, 4), map.player.pos);
        Assert.False(map.tiles.ContainsKey(new Pos(9, 4)));
        Assert.Equal(1, map.player.dashCount);
        Assert.False(map.player.dash);
    }

    [Fact]
    public void AWalkDropsTheCharge() {
        var host = Harness.Arena();
        // The charge is set directly here; a single walk to (2,5) clears it to 0.
        map.player.dashCount = 1;
        host.Command("s");
        Assert.Equal(new Pos(2, 5), map.player.pos);
        Assert.Equal(0, map.player.dashCount);
        Assert.False(map.player.dash);
    }

    [Fact]
    public void APotionGivesTwoChargesAndADashOntoOneRearms() {
        var host = Harness.Arena();
        // Picking up the potion at (3,4) leaves dashCount at 3 with the dash armed.
        Harness.Place(3, 4, Tile.ID.POTION);
        host.Command("d");
        Assert.Equal(3, map.player.dashCount);
        Assert.True(map.player.dash);
        Harness.Place(6, 4, Tile.ID.POTION);
        // Sounds is read here so that the later "charge" check concerns the dash onto the second
        // potion.
        Harness.Sounds();
        // The dash stops at (5,4), next to the potion at (6,4), and the dash is armed again.
        host.Command("d");
        Assert.Equal(new Pos(5, 4), map.player.pos);
        Assert.True(map.player.dash);
        Assert.Contains("charge", Harness.Sounds());
    }

    [Fact]
    public void PeonsChaseByThePathMap() {
        var host = Harness.Arena();
        // The peon starts on the player's row; after one turn of following the path map toward the
        // player's new cell (2,5), its DistTo is 6.
        var peon = (Actor)Harness.Place(8, 4, Tile.ID.PEON);
        host.Command("s");
        Assert.Equal(6, peon.pos.DistTo(map.player.pos));
    }

    [Fact]
    public void APeon3SplitsIntoPeonsThatDodgeOnceFirst() {
        var host = Harness.Arena();
        // One frame passes before D is pressed, then five frames play the strike and the split.
        // The three peons stand on the cells around (3,4) other than the player's side, and each
        // starts in DODGE.
        Harness.Place(3, 4, Tile.ID.PEON3);
        Harness.Frames(1);
        Input.SetKey(KeyCode.D, true);
        Harness.Frames(5);
        Input.SetKey(KeyCode.D, false);
        var peons = map.actors.Where(a => a.id == Tile.ID.PEON && a.active).ToList();
        // Sorting by x and then y makes the comparison independent of the order of map.actors.
        Assert.Equal(new[] { new Pos(3, 3), new Pos(3, 5), new Pos(4, 4) }, peons.Select(a => a.pos).OrderBy(p => p.x).ThenBy(p => p.y));
        Assert.All(peons, a => Assert.Equal(Actor.State.DODGE, a.state));
        host.Command("wait 5");
        Assert.Equal(1000, ScorePanel.score.n);
        Assert.All(peons, a => Assert.False(a.spawned));
    }

    [Fact]
    public void ScoutsPatrolAndTurnBackAtWalls() {
        var host = Harness.Arena();
        // Trace: the scout at (6,2) facing right moves to (7,2). Next turn the wall at (8,2) is
        // ahead, so it turns LEFT and stays put. The turn after that it advances to (6,2).
        var scout = (Actor)Harness.Place(6, 2, Tile.ID.SCOUT, Tile.Dir.RIGHT);
        Harness.Place(8, 2, Tile.ID.WALL);
        host.Command("s");
        Assert.Equal(new Pos(7, 2), scout.pos);
        host.Command("w");
        Assert.Equal(Tile.Dir.LEFT, scout.dir);
        Assert.Equal(new Pos(7, 2), scout.pos);
        host.Command("s");
        Assert.Equal(new Pos(6, 2), scout.pos);
    }

    [Fact]
    public void SpikesTurnAQuarterAtATimeThenAdvance() {
        var host = Harness.Arena();
        // The spike at (2,8) faces DOWN. It spends one turn turning to RIGHT and a second turn
        // turning to UP, staying at (2,8), and only on the third turn advances to (2,7).
        var spike = (Actor)Harness.Place(2, 8, Tile.ID.SPIKE, Tile.Dir.DOWN);
        host.Command("d");
        Assert.Equal(Tile.Dir.RIGHT, spike.dir);
        Assert.Equal(new Pos(2, 8), spike.pos);
        host.Command("a");
        Assert.Equal(Tile.Dir.UP, spike.dir);
        host.Command("d");
        Assert.Equal(new Pos(2, 7), spike.pos);
    }

    [Fact]
    public void DodgersSlideAwayWhenStruck() {
        var host = Harness.Arena();
        // When struck, the dodger is not killed: it ends on a cell one step from (3,4), and the
        // strike scores 5.
        Harness.Place(3, 4, Tile.ID.DODGER);
        host.Command("d");
        Assert.False(map.occupied.ContainsKey(new Pos(3, 4)));
        Assert.Single(map.occupied.Values, a => a.id == Tile.ID.DODGER && a.pos.DistTo(new Pos(3, 4)) == 1);
        Assert.Equal(5, ScorePanel.score.n);
    }

    [Fact]
    public void GolemsStopOneCellShortOfThePlayer() {
        var host = Harness.Arena();
        // The wall at (2,3) turns each "w" into an attack, so the player stays at (2,4). The golem
        // closes to (3,4), holds there on the second turn, and the player keeps the hat.
        var golem = (Actor)Harness.Place(4, 4, Tile.ID.GOLEM);
        Harness.Place(2, 3, Tile.ID.WALL);
        host.Command("w");
        Assert.Equal(new Pos(3, 4), golem.pos);
        Harness.Place(2, 3, Tile.ID.WALL);
        host.Command("w");
        Assert.Equal(new Pos(3, 4), golem.pos);
        Assert.True(map.player.hat);
    }

    [Fact]
    public void ATribbleBitingAWallLaysAnEggThatHatchesTwoTurnsLater() {
        var host = Harness.Arena();
        // The player walks up with "w" while the tribble bites the wall at (5,4): the wall is
        // removed, the tribble steps onto (5,4), and a harmless tribble egg stays at (6,4).
        var tribble = (Actor)Harness.Place(6, 4, Tile.ID.TRIBBLE);
        Harness.Place(5, 4, Tile.ID.WALL);
        host.Command("w");
        Assert.Equal(new Pos(5, 4), tribble.pos);
        Assert.False(map.tiles.ContainsKey(new Pos(5, 4)));
        var egg = map.occupied[new Pos(6, 4)];
        Assert.Equal(Tile.ID.TRIBBLE, egg.id);
        Assert.True(egg.harmless);
        // The egg is still harmless after one more turn and hatches after the second, switching to
        // the tribbleHatch animation.
        host.Command("s");
        Assert.True(egg.harmless);
        host.Command("w");
        Assert.False(egg.harmless);
        Assert.Equal("tribbleHatch", egg.anim.name);
    }

    [Fact]
    public void BombWallsBlastTheirThreeOtherNeighbours() {
        var host = Harness.Arena();
        // The bomb wall at (3,4) has walls on its three other neighbours. Breaking it clears every
        // tile, the four destroyed tiles give 40 points, and the player keeps the hat.
        Harness.Place(3, 4, Tile.ID.BOMB_WALL);
        foreach (var p in new[] { new Pos(4, 4), new Pos(3, 3), new Pos(3, 5) }) Harness.Place(p.x, p.y, Tile.ID.WALL);
        host.Command("d");
        Assert.Empty(map.tiles);
        Assert.Equal(40, ScorePanel.score.n);
        Assert.True(map.player.hat);
        Assert.Contains("blast", Harness.Sounds());
    }

    [Fact]
    public void ASquareOfBombWallsBlastsOnceEach() {
        var host = Harness.Arena();
        // In a square of bomb walls each one is a neighbour of two others. A score of 40 for the
        // four tiles shows that a chain blast counts each wall once.
        foreach (var p in new[] { new Pos(3, 4), new Pos(4, 4), new Pos(4, 3), new Pos(3, 3) }) Harness.Place(p.x, p.y, Tile.ID.BOMB_WALL);
        host.Command("d");
        Assert.Empty(map.tiles);
        Assert.Equal(40, ScorePanel.score.n);
    }

    [Fact]
    public void AWalledInPeon3LeavesOnePeonOnItsSquare() {
        var host = Harness.Arena();
        // With indestructible blocks on the other three sides there is no room to split, so a
        // single active PEON remains on (3,4). The second strike kills it without moving the
        // player.
        Harness.Place(3, 4, Tile.ID.PEON3);
        foreach (var p in new[] { new Pos(4, 4), new Pos(3, 3), new Pos(3, 5) }) Harness.Place(p.x, p.y, Tile.ID.INDESTRUCTIBLE);
        host.Command("d");
        var peon = map.occupied[new Pos(3, 4)];
        Assert.Equal(Tile.ID.PEON, peon.id);
        Assert.True(peon.active);
        host.Command("d");
        Assert.Equal(new Pos(2, 4), map.player.pos);
        Assert.False(peon.active);
    }

    [Fact]
    public void TheChaseTieBreakTurnsWithTheGamesTurn() {
        Harness.Arena();
        var peon = (Actor)Harness.Place(4, 2, Tile.ID.PEON, Tile.Dir.UP);
        // The path map is filled toward the player alone. From (4,2), stepping left and stepping
        // down are equally good.
        map.FillPath(new System.Collections.Generic.List<Tile>() { map.player });
        // The Select is lazy: each element sets gg.turnCount and only then calls Chase when
        // Distinct enumerates it. Turns 0 to 3 together yield exactly DOWN and LEFT, which shows
        // the tie-break alternates with the turn.
        var chosen = Enumerable.Range(0, 4).Select(turn => { gg.turnCount = turn; return peon.Chase(); });
        Assert.Equal(new[] { Tile.Dir.DOWN, Tile.Dir.LEFT }, chosen.Distinct().OrderBy(d => d));
    }

    [Fact]
    public void AnEnemyStrikeKnocksOffTheHatThenKills() {
        var host = Harness.Arena();
        // Sign-in happens before the death so the final score is posted.
        ServiceCtrl.SignIn(null, true);
        // The peon below the player strikes during the first turn: the hat comes off but the
        // player survives. The second strike kills.
        Harness.Place(2, 5, Tile.ID.PEON);
        Harness.Place(3, 4, Tile.ID.WALL);
        host.Command("d");
        Assert.False(map.player.hat);
        Assert.True(map.player.active);
        Assert.Equal("preChargeRight", map.player.anim.name);
        Harness.Place(3, 4, Tile.ID.WALL);
        host.Command("d");
        Assert.False(map.player.active);
        var death = Harness.Open<DeathPopUp>();
        Assert.Equal("dead", death.title.text);
        // Two wall breaks score 10×1 + 10×2 = 30. This beats the stored best, so the message says
        // new best and pads the score to seven digits.
        Assert.Equal("new  best!\n\nscore  0000030", death.msg.text);
        Assert.Equal(30, PlayerPrefs.GetInt("bestScore"));
        Assert.Equal(new long[] { 30 }, Social.boards[""]);
    }

    [Fact]
    public void DangerMarkersShowWhereAMoveWouldHurt() {
        Harness.Arena();
        Harness.Place(4, 4, Tile.ID.PEON);
        Harness.Place(2, 2, Tile.ID.SPIKE, Tile.Dir.DOWN);
        Harness.Place(1, 3, Tile.ID.SPIKE, Tile.Dir.LEFT);
        // Prepare sets the danger markers. The move right leads next to the peon and the move up
        // leads in front of the downward spike, so both show "idle". The moves left and down stay
        // hidden.
        map.player.Prepare();
        Assert.Equal("idle", map.player.danger[Tile.Dir.RIGHT].name);
        Assert.Equal("idle", map.player.danger[Tile.Dir.UP].name);
        Assert.Equal("hide", map.player.danger[Tile.Dir.LEFT].name);
        Assert.Equal("hide", map.player.danger[Tile.Dir.DOWN].name);
    }

    [Fact]
    public void TheCameraScrollsAndNewChunksAreBuilt() {
        var host = Harness.Arena();
        // Twenty steps right take the player from x 2 to 22, and "wait 30" lets the camera settle.
        // Afterwards left and x both sit at 17, seven chunks exist, the plan's right edge matches
        // the map's right edge, and no floor remains left of map.x.
        for (int i = 0; i < 20; i++) host.Command("d");
        host.Command("wait 30");
        Assert.Equal(new Pos(22, 4), map.player.pos);
        Assert.Equal(17, map.left);
        Assert.Equal(17, map.x);
        Assert.Equal(7, map.chunkCount);
        Assert.Equal(map.planRect.x + map.planRect.width, map.x + map.width);
        Assert.DoesNotContain(map.floor.Keys, p => p.x < map.x);
    }

    [Fact]
    public void SpritesOnScreenAreDepthSortedAndLeaveTheSortWhenScrolledOff() {
        var host = Harness.Arena();
        var wall = Harness.Place(2, 5, Tile.ID.WALL);
        // A loose sprite is created at the screen position of (2,3) so the test can watch it leave
        // the depth sort once it scrolls off.
        var mark = gg.CreateSpriteObj(Lib.inst.blank, Tile.ScreenVec(new Pos(2, 3)), "fx").GetComponent<DepthSorter>();
        host.Command("wait 1");
        Assert.All(map.floor.Values.Where(f => f.pos.x < map.left + map.camTileWidth), f => Assert.Contains(f.depthSorter, DepthSorter.list));
        // The wall at (2,5) sits lower on screen than the player at (2,4), so its sortingOrder
        // must be higher.
        Assert.True(wall.renderer.sortingOrder > map.player.renderer.sortingOrder);
        for (int i = 0; i < 10; i++) host.Command("d");
        Assert.DoesNotContain(mark, DepthSorter.list);
        Assert.Contains(map.player.depthSorter, DepthSorter.list);
    }

    [Fact]
    public void TheTimerRunningOutKillsThePlayer() {
        var host = Harness.Arena();
        // With 1 left on the timer, the player survives one turn and dies on the next with the
        // "time out" title.
        gg.timerPanel.value = 1;
        host.Command("s");
        Assert.True(map.player.active);
        host.Command("w");
        Assert.False(map.player.active);
        Assert.Equal("time out", Harness.Open<DeathPopUp>().title.text);
    }

    [Fact]
    public void DebugKeysResetFailAndTakeScreenshots() {
        var host = Harness.Arena();
        ScorePanel.bestScore.n = 42;
        host.Command("s");
        // "r" resets the run: turnCount goes back to 1 and the player returns to the start cell.
        // "z" then forces a death, which shows the stored best of 42 against a score of 0.
        host.Command("r");
        Assert.Equal(1, gg.turnCount);
        Assert.Equal(new Pos(2, 4), map.player.pos);
        host.Command("z");
        Assert.Equal("best  0000042\n\nscore  0000000", Harness.Open<DeathPopUp>().msg.text);
        // The temp directory becomes the working directory and the screenshot counter is set to 0,
        // so two "p" presses write screenshot0.png and screenshot1.png there.
        var dir = Directory.CreateTempSubdirectory().FullName;
        Directory.SetCurrentDirectory(dir);
        GameGod.screenshot = 0;
        host.Command("p");
        host.Command("p");
        Assert.True(File.Exists(Path.Combine(dir, "screenshot0.png")) && File.Exists(Path.Combine(dir, "screenshot1.png")));
    }
}
