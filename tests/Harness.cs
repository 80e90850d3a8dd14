using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example's scene as a new run would: the engine and the game's statics forgotten,
/// PlayerPrefs in a file of the test's own.
/// </summary>
public static class Harness {
    public static StringWriter output;

    public static GameGod gg { get { return GameGod.inst; } }
    public static Map map { get { return GameGod.inst.map; } }

    public static Host Start(bool debugging = false, string prefs = null) {
        Engine.Reset();
        InitGame.initialized = false;
        GameGod.spritePool.Clear();
        DepthSorter.list.Clear();
        SwipePlate.swipe = Tile.Dir.NONE;
        Social.boards.Clear();
        ServiceCtrl.SignOut();
        ServiceCtrl.signInCallback = null;
        PlayerPrefs.path = prefs ?? Path.Combine(Path.GetTempPath(), "prefs-" + System.Guid.NewGuid() + ".txt");
        var scene = Scene.Build();
        scene.gameGod.debugging = debugging;
        output = new StringWriter();
        System.Console.SetOut(output);
        var host = new Host(scene, output);
        host.Start();
        return host;
    }

    /// <summary>A started game with the instructions closed and every tile and enemy gone.</summary>
    public static Host Arena() {
        var host = Start();
        host.Command("click play");
        var map = GameGod.inst.map;
        foreach (var actor in map.actors.ToList()) actor.Kill(true);
        foreach (var tile in map.tiles.Values.ToList()) tile.Kill();
        map.actors.Clear();
        map.player.Prepare();
        Sounds();
        return host;
    }

    public static Tile Place(int x, int y, Tile.ID id, Tile.Dir dir = Tile.Dir.NONE) {
        var map = GameGod.inst.map;
        var p = new Pos(x, y);
        var t = Tile.GetTile(p, id);
        if (!(t is Actor)) map.tiles[p] = t;
        if (dir != Tile.Dir.NONE) t.dir = dir;
        return t;
    }

    /// <summary>What was played since the last call: the host's status lines, then what is left.</summary>
    public static string Sounds() {
        var shown = output.ToString().Split('\n').Where(l => l.Contains("| sounds: ")).Select(l => l.Substring(l.IndexOf("| sounds: ") + 10).Trim());
        var played = string.Join(" ", shown.Concat(SoundGod.channels.SelectMany(c => c.played)));
        foreach (var channel in SoundGod.channels) channel.played.Clear();
        output.GetStringBuilder().Clear();
        return played;
    }

    public static T Open<T>() {
        return PopUp.inst.GetComponentsInChildren<T>().FirstOrDefault();
    }

    public static void Frames(int n) {
        for (int i = 0; i < n; i++) Engine.Frame();
    }
}
