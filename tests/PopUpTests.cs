/*
 * Drives pop-ups, the options panel, sign-in, swipes and sound through host commands such as
 * click, esc, space, swipe and z. It then checks the PopUp container, Settings, the prefs file and
 * SoundGod. Tests that pass a prefs path to Harness.Start reuse one file across Engine.Quit and a
 * fresh start to check what persists.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Harness;

// Pop-ups, options, sign-in, swipe and sound, through the scene as the example joins it.
public class PopUpTests {

    [Fact]
    public void PlayOnTheDeathPopUpStartsANewGameThroughTheTransition() {
        // One wall break sets the best to 10 before the forced death. Pressing space to play again
        // resets the score, multiplier and timer but keeps that best, and leaves no pop-up or
        // queued transition.
        var host = Harness.Arena();
        Harness.Place(3, 4, Tile.ID.WALL);
        host.Command("d");
        host.Command("z");
        Assert.NotNull(Harness.Open<DeathPopUp>());
        host.Command("space");
        Assert.Null(Harness.Open<DeathPopUp>());
        Assert.Equal(0, PopUp.inst.transform.childCount);
        Assert.Empty(PopUp.inst.transitionQueue);
        Assert.Equal(0, ScorePanel.score.n);
        Assert.Equal(1, MultiplierPanel.value.n);
        Assert.Equal(10, ScorePanel.bestScore.n);
        Assert.Equal(60, gg.timerPanel.value);
    }

    [Fact]
    public void PlayClosesTheInstructions() {
        var host = Harness.Start();
        host.Command("click play");
        Assert.Equal(0, PopUp.inst.transform.childCount);
        Assert.Contains("Instructions fade out.", Harness.output.ToString());
    }

    [Fact]
    public void EscapeOpensAndClosesTheOptionsOnlyWhenNoOtherPopUpIsOpen() {
        var host = Harness.Start();
        // Esc does nothing while the instructions are open. After play it toggles the options, and
        // closing them leaves no pop-up children.
        host.Command("esc");
        Assert.True(Settings.inst == null);
        host.Command("click play");
        host.Command("esc");
        Assert.False(Settings.inst == null);
        host.Command("esc");
        Assert.True(Settings.inst == null);
        Assert.Equal(0, PopUp.inst.transform.childCount);
        host.Command("esc");
        Assert.False(Settings.inst == null);
    }

    [Fact]
    public void OptionsTakeEffectAndAreKeptForTheNextRun() {
        var prefs = Path.GetTempFileName();
        var host = Harness.Start(prefs: prefs);
        host.Command("click play");
        host.Command("esc");
        // Sound, shake, debris and score effects are turned off, and repeat is turned on.
        foreach (var option in new[] { "sound", "shake", "debris", "scorefx", "repeat" }) host.Command("click " + option);
        host.Command("esc");
        Harness.Sounds();
        // Every actor is killed so that no enemy adds sounds, effects or score to the wall break.
        foreach (var actor in map.actors.ToList()) actor.Kill(true);
        Harness.Place(3, 4, Tile.ID.WALL);
        host.Command("d");
        Assert.Equal(10, ScorePanel.score.n);
        Assert.Equal("", Harness.Sounds().Trim());
        Assert.Empty(SoundGod.queue);
        Assert.DoesNotContain(gg.gfxs, g => g is DebrisGfx || g is ScoreGfx);
        // With shake off, the camera's x must match the real camera position to zero decimal
        // places.
        Assert.Equal(gg.camGod.real.x, gg.cam.transform.localPosition.x, 0);

        // With repeat on, holding S for 30 frames walks from (2,4) to (2,7).
        Input.SetKey(KeyCode.S, true);
        Harness.Frames(30);
        Input.SetKey(KeyCode.S, false);
        Assert.Equal(new Pos(2, 7), map.player.pos);

        Engine.Quit();
        host = Harness.Start(prefs: prefs);
        Assert.False(Settings.soundOn || Settings.screenShakeOn || Settings.debrisOn || Settings.scoreFxOn);
        Assert.True(Settings.repeatMoveOn);
    }

    [Fact]
    public void TheSoundOptionClicksOnlyWhenItTurnsSoundOn() {
        var host = Harness.Start();
        host.Command("click play");
        host.Command("esc");
        Harness.Sounds();
        // The first click turns sound off and is silent. The second turns it back on and plays
        // "button".
        host.Command("click sound");
        Assert.DoesNotContain("button", Harness.Sounds());
        host.Command("click sound");
        Assert.Contains("button", Harness.Sounds());
    }

    [Fact]
    public void ARepeatedKeyMovesOnceWhileRepeatIsOff() {
        Harness.Arena();
        // Without repeat, 30 frames of a held S give a single step.
        Input.SetKey(KeyCode.S, true);
        Harness.Frames(30);
        Assert.Equal(new Pos(2, 5), map.player.pos);
    }

    [Fact]
    public void SigningInReportsTheSavedBestAndTheLeaderboardShowsIt() {
        var prefs = Path.GetTempFileName();
        // The prefs file starts with a best of 120. Signing in posts it, the forced death posts
        // the best again, and after signing out nothing more is posted.
        File.WriteAllText(prefs, "bestScore=120\n");
        var host = Harness.Start(prefs: prefs);
        host.Command("click play");
        host.Command("esc");
        var login = Harness.Open<LoginButton>();
        Assert.Equal(" google play log in", login.text.text);
        Assert.True(login.off.enabled);
        host.Command("click login");
        Assert.Equal(" google play log out", login.text.text);
        Assert.Equal(new long[] { 120 }, Social.boards[""]);
        host.Command("z");
        Assert.Equal(new long[] { 120, 120 }, Social.boards[""]);
        host.Command("click scores");
        Assert.Contains("1. 120", Harness.output.ToString());
        host.Command("click login");
        Assert.False(ServiceCtrl.SignedIn());
        Assert.Equal(" google play log in", login.text.text);
        host.Command("z");
        Assert.Equal(new long[] { 120, 120 }, Social.boards[""]);
    }

    [Fact]
    public void ASwipeMovesThePlayerOnceAndHidesThePrompt() {
        var host = Harness.Arena();
        Assert.Equal("swipePrompt", map.player.swipePromptAnim.name);
        // "wait 10" gives the swipe prompt time to hide. A second swipe still moves one cell.
        host.Command("swipe down");
        host.Command("wait 10");
        Assert.Equal(new Pos(2, 5), map.player.pos);
        Assert.Equal("hide", map.player.swipePromptAnim.name);
        Assert.False(map.player.swipePromptAnim.active);
        host.Command("swipe right");
        Assert.Equal(new Pos(3, 5), map.player.pos);
    }

    [Fact]
    public void SoundsPlayOnceAFrameAtTheLastVolumeAndFadeWithDistance() {
        Harness.Arena();
        // Two "step" sounds in one frame collapse into one at the last volume, 0.7. The distance
        // sounds come out at 0.75 for (4,4) and 0 for (10,4).
        SoundGod.PlaySfx("step", 0.2f);
        SoundGod.PlaySfx("step", 0.7f);
        SoundGod.PlayDistSfx("bump", new Pos(4, 4));
        SoundGod.PlayDistSfx("gem", new Pos(10, 4));
        SoundGod.PlayQueue();
        Assert.Equal("step@0.7 bump@0.75 gem@0", Harness.Sounds());
        SoundGod.PlayButton();
        // Channel 3 keeps the clip, the loop flag and pitch 2, while the heard volume is 0.5.
        SoundGod.PlaySound("death", 3, 0.5f, 2f, true);
        Assert.Equal("button@1 death@0.5", Harness.Sounds());
        Assert.Equal("death", SoundGod.channels[3].clip.name);
        Assert.True(SoundGod.channels[3].loop && SoundGod.channels[3].pitch == 2f);
    }
}
