/*
 * Checks that Harness.Start lays out a new game. The map is default width by 9 rows with one floor
 * per cell, and the player is active and hatted. The player is held in occupied but not in actors,
 * with a 60 timer, zero score, multiplier one and the instructions open.
 */
using System.Linq;
using Xunit;

public class StartTests {
    [Fact]
    public void ANewGameBuildsTheMapAndThePlayer() {
        Harness.Start();
        var map = GameGod.inst.map;
        Assert.Equal(Map.DEFAULT_WIDTH, map.width);
        Assert.Equal(9, map.height);
        Assert.Equal(Map.DEFAULT_WIDTH * 9, map.floor.Count);
        Assert.True(map.player.active);
        Assert.True(map.player.hat);
        Assert.Same(map.player, map.occupied[map.player.pos]);
        Assert.DoesNotContain(map.player, map.actors);
        Assert.Equal(60, GameGod.inst.timerPanel.value);
        Assert.Equal(0, ScorePanel.score.n);
        Assert.Equal(1, MultiplierPanel.value.n);
        Assert.NotNull(Harness.Open<Instructions>());
        // Tiles are flattened to position:id strings, so a second Start must rebuild the same
        // layout.
        var layout = map.tiles.Select(t => t.Key + ":" + t.Value.id).ToList();
        Harness.Start();
        Assert.Equal(layout, GameGod.inst.map.tiles.Select(t => t.Key + ":" + t.Value.id));
    }

    [Fact]
    public void DebuggingShowsPathDistancesOnTheFloor() {
        var host = Harness.Start(debugging: true);
        host.Command("click play");
        host.Command("s");
        var map = GameGod.inst.map;
        Assert.Equal("0", map.floor[map.player.pos].debugNum.text);
        Assert.Contains(map.floor.Values, f => f.debugNum.text == "-");
    }
}
