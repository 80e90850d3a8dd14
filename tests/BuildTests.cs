using System.Linq;
using UnityEngine;
using Xunit;

// The rules of the classes the build added, that the jobs rest on.
public class BuildTests {
    [Fact]
    public void NopeGoesOutAndComesBack() {
        Assert.Equal(5, Easing.Nope(0, 5, 2, 3), 5);
        Assert.Equal(7, Easing.Nope(1.5, 5, 2, 3), 5);
        Assert.Equal(5, Easing.Nope(3, 5, 2, 3), 5);
        Assert.Equal(9, Easing.QuadEaseOut(4, 1, 8, 4), 5);
        Assert.Equal(5, Easing.Linear(2, 1, 8, 4), 5);
    }

    [Fact]
    public void RngStaysInItsRangesAndRepeatsFromASeed() {
        Rng.Init(7);
        var ints = Enumerable.Range(0, 500).Select(i => Rng.GetInt(4)).ToList();
        var ones = Enumerable.Range(0, 500).Select(i => Rng.GetInt1(4)).ToList();
        var floats = Enumerable.Range(0, 500).Select(i => Rng.GetFloat(-2, 2)).ToList();
        Assert.Equal(new[] { 0, 1, 2, 3 }, ints.Distinct().OrderBy(i => i));
        Assert.Equal(new[] { 1, 2, 3, 4 }, ones.Distinct().OrderBy(i => i));
        Assert.All(floats, f => Assert.InRange(f, -2f, 2f));
        Assert.InRange(Rng.GetFloat(1), 0f, 1f);
        Rng.Init(7);
        Assert.Equal(ints.Take(20), Enumerable.Range(0, 20).Select(i => Rng.GetInt(4)));
    }

    [Fact]
    public void SettingsFlipsAreSavedAndReadBackByInit() {
        Harness.Start();
        var settings = new GameObject("options").AddComponent<Settings>();
        settings.OnClickDebris();
        settings.OnClickRepeatMove();
        Assert.False(Settings.debrisOn);
        Settings.debrisOn = true;
        Settings.repeatMoveOn = false;
        Settings.Init();
        Assert.False(Settings.debrisOn);
        Assert.True(Settings.repeatMoveOn);
        Assert.True(Settings.soundOn);
    }

    [Fact]
    public void SignInRunsTheCallbackAndReportsReachTheBoardOnlyWhileSignedIn() {
        Harness.Start();
        int called = 0;
        ServiceCtrl.signInCallback = () => called++;
        ServiceCtrl.ReportScore(10);
        Assert.False(Social.boards.ContainsKey(""));
        bool result = false;
        ServiceCtrl.SignIn(ok => result = ok, true);
        Assert.True(result && ServiceCtrl.SignedIn());
        Assert.Equal(1, called);
        ServiceCtrl.ReportScore(20);
        ServiceCtrl.SignOut();
        ServiceCtrl.ReportScore(30);
        Assert.Equal(new long[] { 20 }, Social.boards[""]);
    }

    [Fact]
    public void TimerCountsDownFromTheTimeUnit() {
        Harness.Start();
        var timer = GameGod.inst.timerPanel;
        timer.Reset();
        timer.Turn();
        timer.Turn();
        Assert.Equal(InitGame.TIME_UNIT - 2, timer.value);
        Assert.Equal("58", timer.text.msg);
    }
}
