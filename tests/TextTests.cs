/*
 * Exercises the text and number displays by building them on bare GameObjects after Harness.Start
 * and reading back the laid-out images. ImageText and SpriteText are checked for glyph positions,
 * alignment, line breaks, wrapping, sprite inserts, pooling and visibility. ImageNum and ScoreUI
 * are checked for digit padding, cutting and small digits. The panels and death pop-up are driven
 * through harness commands.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The text and number displays, on input made here; the scene's font8 has 8x8 glyphs.
public class TextTests {
    /// <summary>
    /// Starts a game first so GameGod.inst.font8 exists, then lays out msg once.
    /// </summary>
    static ImageText Text(string msg, float tracking = 0, ImageText.AlignHoriz align = ImageText.AlignHoriz.LEFT) {
        Harness.Start();
        var text = new GameObject("text").AddComponent<ImageText>();
        text.fontList = GameGod.inst.font8;
        text.tracking = tracking;
        text.alignHoriz = align;
        text.SetText(msg);
        return text;
    }

    /// <summary>
    /// Skips null entries, so "ab c" yields three x positions for four characters.
    /// </summary>
    static float[] Xs(ImageText text, int line = 0) {
        return text.lines[line].Where(i => i != null).Select(i => i.transform.localPosition.x).ToArray();
    }

    [Fact]
    public void GlyphsAreLaidOutWithTrackingBetweenThemAndNoneAfterASpace() {
        var text = Text("ab c", 2);
        // Left edges step 10 from a to b, 8 wide plus 2 tracking, but only 4 from b to c across
        // the space; c ends at 2 + 8 = 10, 30 past the start at -20.
        Assert.Equal(new float[] { -20, -10, 2 }, Xs(text));
        Assert.Equal(30, text.lineWidths[0]);
        Assert.Equal(new Vector3(6, 0), text.endOfLine);
        text.alignHoriz = ImageText.AlignHoriz.RIGHT;
        text.UpdateText();
        // Right alignment shifts every glyph by 18; centring below shifts them by 9, half as much.
        Assert.Equal(new float[] { -2, 8, 20 }, Xs(text));
        text.alignHoriz = ImageText.AlignHoriz.CENTER;
        text.UpdateText();
        Assert.Equal(new float[] { -11, -1, 11 }, Xs(text));
    }

    [Fact]
    public void LinesBreakOnNewlinesAndWrapAtTheWidthLessTheBorder() {
        var text = Text("a\nb|c\rd");
        Assert.Equal(new[] { "a", "b", "c", "d" }, text.textLines);
        // \n, | and \r each start a new line, and each line sits 8 lower than the one before.
        Assert.Equal(new float[] { 4, -4, -12, -20 }, text.lines.Select(l => l[0].transform.localPosition.y));
        text.wordWrap = true;
        text.border = 4;
        text.SetText("aaa bbbb cccccc");
        // The widest line, ccccc, is 40, so the sixth c spills to a line of its own; trailing
        // spaces add nothing to widths 24 and 32.
        Assert.Equal(new[] { "aaa ", "bbbb ", "ccccc", "c" }, text.textLines);
        Assert.Equal(new float[] { 24, 32, 40, 8 }, text.lineWidths);
    }

    [Fact]
    public void SpriteInsertsTakeTheirSlotAndBadIndicesAreDropped() {
        var text = Text(string.Empty);
        text.spriteInserts = new[] { Sprite.Create("coin", 12, 12) };
        text.color = new Color(1, 0, 0);
        // ~0~ inserts sprite 0 as the second image, while ~5~ is past the one insert and leaves no
        // image, giving a, coin, b, c.
        text.SetText("a~0~b~5~c");
        Assert.Equal(4, text.lines[0].Count);
        Assert.Equal("coin", text.lines[0][1].sprite.name);
        Assert.Equal(Color.white, text.lines[0][1].color);
        Assert.Equal(new Color(1, 0, 0), text.lines[0][0].color);
        // The 12 high insert raises the line height above the 8 pixel glyphs and stays white while
        // glyphs take the text colour.
        Assert.Equal(12, text.lineHeights[0]);
    }

    [Fact]
    public void ImagesAreReusedThroughThePoolAndHiddenBySetVisible() {
        var text = Text("abc");
        text.SetText("xy");
        text.SetText("defg");
        // Texts of 3, 2 and 4 glyphs leave only four images, so children are reused rather than
        // added.
        Assert.Equal(4, text.GetComponentsInChildren<Image>().Length);
        text.SetVisible(false);
        Assert.All(text.lines[0], i => Assert.False(i.enabled));
        text.SetText("abcdefghij");
        // Text set while hidden stays hidden until SetVisible(true).
        Assert.All(text.lines[0], i => Assert.False(i.enabled));
        text.SetVisible(true);
        Assert.All(text.lines[0], i => Assert.True(i.enabled));
    }

    [Fact]
    public void EachTextDrawsWithItsOwnFont() {
        var host = Harness.Arena();
        host.Command("z");
        var death = Harness.Open<DeathPopUp>();
        Assert.Equal(16, death.title.lines[0][0].sprite.rect.width);
        // The title draws 16 wide glyphs and the message 8 wide, so each text keeps its own font
        // list.
        Assert.Equal(8, death.msg.lines[0][0].sprite.rect.width);
        var text = new GameObject("text").AddComponent<ImageText>();
        text.fontList = new GameObject("currency").AddComponent<FontList>();
        text.fontList.sprites = Enumerable.Range(0, 56).Select(i => Sprite.Create("glyph" + i, 8, 8)).ToArray();
        text.SetText("9£$€");
        // In a 56 sprite list, 9 maps to sprite 37 and £, $, € to the last three.
        Assert.Equal(new[] { "glyph37", "glyph53", "glyph54", "glyph55" }, text.lines[0].Select(i => i.sprite.name));
    }

    [Fact]
    public void PanelsShowTheirNumbersThroughImageText() {
        var host = Harness.Arena();
        Harness.Place(3, 4, Tile.ID.WALL);
        host.Command("d");
        // After one d move the score reads 10 padded to seven digits, the multiplier 2 and the
        // timer 59.
        Assert.Equal("0000010", GameGod.inst.scorePanel.text.msg);
        Assert.Equal("x02", GameGod.inst.multiplierPanel.text.msg);
        Assert.Equal("59", GameGod.inst.timerPanel.text.msg);
        host.Command("wait 5");
        Assert.Equal(1, GameGod.inst.multiplierPanel.text.transform.localScale.x, 5);
        GameGod.inst.multiplierPanel.Add();
        Harness.Frames(5);
        // Five frames after Add the multiplier text is scaled to 1.25; after wait 5 it had settled
        // at 1.
        Assert.Equal(1.25f, GameGod.inst.multiplierPanel.text.transform.localScale.x, 5);
    }

    [Fact]
    public void SpriteTextLaysOutTheResourcesFontAndWraps() {
        Harness.Start();
        var text = new GameObject("text").AddComponent<SpriteText>();
        text.wordWrap = true;
        text.tracking = 1;
        text.SetText("ab cdefgh");
        Assert.Equal(new[] { "ab ", "cdefg", "h" }, text.textLines);
        // a to b steps 9, an 8 pixel glyph plus tracking 1, and wrapping splits cdefgh after five
        // glyphs.
        Assert.Equal(new float[] { -20, -11 }, text.lines[0].Where(s => s != null).Select(s => s.transform.localPosition.x));
        Assert.Equal("font-small-chunk-8x8_0", text.lines[0][0].sprite.name);
        text.SetVisible(false);
        Assert.All(text.lines[1], s => Assert.False(s.enabled));
        text.SetText("abcdefghij");
        Assert.All(text.lines.SelectMany(l => l), s => Assert.False(s.enabled));
    }

    [Fact]
    public void ImageNumPadsToItsDigitCountWithTheResourcesDigits() {
        Harness.Start();
        var num = new GameObject("num").AddComponent<ImageNum>();
        num.SetValue(7);
        Assert.Equal(new[] { "numbers_0", "numbers_7" }, num.numbers.Select(i => i.sprite.name));
        // 7 shows as 07, two digits placed at -9 and 9; -5 below shows 00.
        Assert.Equal(new float[] { -9, 9 }, num.numbers.Select(i => i.transform.localPosition.x));
        num.SetValue(-5);
        Assert.Equal(new[] { "numbers_0", "numbers_0" }, num.numbers.Select(i => i.sprite.name));
        num.SetVisible(false);
        Assert.All(num.numbers, i => Assert.False(i.enabled));
    }

    [Fact]
    public void ScoreUIPadsCutsAndSwitchesToSmallDigits() {
        Harness.Start();
        var obj = new GameObject("score");
        var ui = obj.AddComponent<ScoreUI>();
        ui.sprites = Enumerable.Range(0, 10).Select(i => Sprite.Create("big" + i, 8, 8)).ToArray();
        ui.smallSprites = Enumerable.Range(0, 10).Select(i => Sprite.Create("small" + i, 4, 4)).ToArray();
        ui.minDigits = 2;
        ui.maxDigits = 3;
        ui.InitDigits();
        ui.value = 5;
        Assert.Equal(new[] { "big0", "big5" }, ui.numbers.Take(2).Select(i => i.sprite.name));
        // minDigits 2 pads 5 to 05, and the third of maxDigits 3 images is disabled.
        Assert.False(ui.numbers[2].enabled);
        var symbol = ui.symbol = new GameObject("symbol", obj.transform).AddComponent<Image>();
        symbol.rectTransform.sizeDelta = new Vector2(6, 6);
        ui.smallDigits = 3;
        ui.value = 1234;
        Assert.Equal(new[] { "small1", "small2", "small3" }, ui.numbers.Select(i => i.sprite.name));
        // 1234 reaches smallDigits and is cut to its first three digits in the small set; the 6
        // wide symbol sits at -9, left of digits stepping 6 from -2.
        Assert.Equal(new float[] { -9, -2, 4 }, new[] { symbol.transform.localPosition.x, ui.numbers[0].transform.localPosition.x, ui.numbers[1].transform.localPosition.x });
        ui.alpha = 0.5f;
        Assert.All(ui.numbers, i => Assert.Equal(0.5f, i.color.a));
        ui.visible = false;
        Assert.False(symbol.enabled || ui.numbers.Any(i => i.enabled));
        ui.value = 5;
        ui.visible = true;
        Assert.Equal(2, ui.numbers.Count(i => i.enabled));
        Assert.Equal(new[] { "big0", "big5" }, ui.numbers.Take(2).Select(i => i.sprite.name));
        ui.SetImage(Sprite.Create("star", 8, 8));
        Assert.Equal("star", ui.numbers[0].sprite.name);
        // SetImage puts the sprite in the first image and hides the rest.
        Assert.True(ui.numbers[0].enabled && !ui.numbers[1].enabled);
    }
}
