/*
 * Draws a string as a row of UI Image children, one per glyph sprite taken from a font list, laid
 * out in lines inside the RectTransform's size. UpdateText does the work in order. It builds the
 * character table once and returns the previous glyph images to a pooled stack under a "pool"
 * child. It then splits the lowercased message into lines, on '\n', '\r' or '|' and by word wrap
 * when enabled, and positions every image from the alignment and border settings. A tilde code
 * such as ~3~ places a sprite from spriteInserts inline.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ImageText : MonoBehaviour
{
    protected static Vector3 defaultScale = new Vector3(1f, 1f, 1f);

    public bool initialised = false;

    [HideInInspector]
    public List<List<Image>> lines;

    [HideInInspector]
    public List<float> lineWidths;

    [HideInInspector]
    public List<float> lineHeights;

    [HideInInspector]
    public List<string> textLines;

    [HideInInspector]
    public float lineHeightsTotal;

    [HideInInspector]
    public RectTransform rectTransform;

    /// <summary>
    /// Extra gap between two adjacent glyphs; none is added next to a space or before the first
    /// glyph of a line.
    /// </summary>
    public float tracking = 0f;

    public enum AlignHoriz
    {
        LEFT,
        CENTER,
        RIGHT
    }

    public enum AlignVert
    {
        TOP,
        CENTER,
        BOTTOM
    }

    /// <summary>
    /// Lowercased before lookup, so upper and lower case share sprites.
    /// </summary>
    [Multiline]
    public string msg = "text";

    public float lineSpacing = 8;
    public float whitespaceLength = 4;

    public AlignHoriz alignHoriz;
    public AlignVert alignVert;

    public Color color = Color.white;

    public bool visible = true;

    public bool wordWrap = false;

    /// <summary>
    /// Inset from each edge of the box, applied to the wrap width and to alignment.
    /// </summary>
    public float border = 0f;

    public Sprite[] spriteInserts;

    /// <summary>
    /// Layout box; UpdateText refreshes it from rectTransform.sizeDelta and the gizmos draw it.
    /// </summary>
    private float width = 48;
    private float height = 16;

    public bool editorRefresh = false;

    public FontList fontList;

    /// gets set when layout is updated
    private Vector3 _endOfLine;
    private bool endOfLineSet = false;



    /// <summary>
    /// Images released by the previous layout, reused before any new GameObject is made. Null means
    /// all children are destroyed and the pool is rebuilt.
    /// </summary>
    protected Stack<Image> imagePool;
    protected GameObject imagePoolAnchor;
    protected Sprite[] sprites;
    
    /// <summary>
    /// This text's own table, filled once from its font list the first time it updates.
    /// </summary>
    public Dictionary<char, Sprite> characters;



    private void Awake () {
        rectTransform = GetComponent<RectTransform>();
    }

    private void InitPool () {
        imagePool = new Stack<Image>();

        imagePoolAnchor = new GameObject("pool");
        imagePoolAnchor.transform.parent = this.transform;
    }

    /// <summary>
    /// Maps a-z, 0-9 and punctuation to fixed positions of the font list's sprite array. The array
    /// must therefore hold at least 53 sprites in that order.
    /// </summary>
    private void InitCharacters (Sprite[] _sprites) {
        sprites = _sprites;

        characters = new Dictionary<char, Sprite>();
        
        characters.Add('a', sprites[0]); 
        characters.Add('b', sprites[1]);
        characters.Add('c', sprites[2]);
        characters.Add('d', sprites[3]);
        characters.Add('e', sprites[4]); 
        characters.Add('f', sprites[5]);
        characters.Add('g', sprites[6]);
        characters.Add('h', sprites[7]);
        characters.Add('i', sprites[8]);
        characters.Add('j', sprites[9]);
        characters.Add('k', sprites[10]);
        characters.Add('l', sprites[11]);
        characters.Add('m', sprites[12]);
        characters.Add('n', sprites[13]);
        characters.Add('o', sprites[14]);
        characters.Add('p', sprites[15]);
        characters.Add('q', sprites[16]);
        characters.Add('r', sprites[17]);
        characters.Add('s', sprites[18]);
        characters.Add('t', sprites[19]);
        characters.Add('u', sprites[20]);
        characters.Add('v', sprites[21]);
        characters.Add('w', sprites[22]);
        characters.Add('x', sprites[23]);
        characters.Add('y', sprites[24]);
        characters.Add('z', sprites[25]);

        characters.Add('0', sprites[28]);
        characters.Add('1', sprites[29]);
        characters.Add('2', sprites[30]);
        characters.Add('3', sprites[31]);
        characters.Add('4', sprites[32]);
        characters.Add('5', sprites[33]);
        characters.Add('6', sprites[34]);
        characters.Add('7', sprites[35]);
        characters.Add('8', sprites[36]);
        characters.Add('9', sprites[37]);

        characters.Add('%', sprites[38]);
        characters.Add('?', sprites[39]);
        characters.Add('!', sprites[40]);
        characters.Add('.', sprites[41]);
        characters.Add(',', sprites[42]);
        characters.Add('@', sprites[43]);
        
        characters.Add('\'', sprites[44]);
        characters.Add('"', sprites[45]);
        characters.Add('\\', sprites[46]);
        characters.Add('-', sprites[47]);
        characters.Add('+', sprites[48]);
        characters.Add('(', sprites[49]);
        characters.Add(')', sprites[50]);
        characters.Add('=', sprites[51]);
        characters.Add('/', sprites[52]);

        // A font list with the currency signs holds them after '/'.
        if (sprites.Length > 55) {
            characters['£'] = sprites[53];
            characters['$'] = sprites[54];
            characters['€'] = sprites[55];
        }

        initialised = true;
    }

    void OnDrawGizmosSelected() {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireCube(transform.position, new Vector3(width, height, 0));

        if (border > 0) {
            Gizmos.color = Color.green;
            Gizmos.DrawWireCube(transform.position, new Vector3(width - (border * 2f), height - (border * 2f), 0));
        }
    }

    public void SetText (string str) {
        msg = str;
        UpdateText();
    }

    public string text {
        get {
            return msg;
        }
        set {
            msg = value;
            UpdateText();
        }
    }

    /// <summary>
    /// With no pool, because nothing was laid out yet or DestroySprites ran, hiding destroys all
    /// children. Otherwise each existing glyph is toggled in place, and later layouts give new
    /// glyphs the same flag.
    /// </summary>
    public void SetVisible (bool value) {
        visible = value;

        if (!value && imagePool == null) {
            DestroySprites();
        } else {
            if (lines != null) {
                foreach (List<Image> line in lines) {
                    foreach (Image image in line) {
                        if (image != null) {
                            image.enabled = value;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Children are gathered into a list first so the transform is not changed while it is
    /// enumerated. DestroyImmediate also works in edit mode.
    /// </summary>
    public void DestroySprites () {
        lines = null;
        imagePool = null;
        imagePoolAnchor = null;

        List<GameObject> children = new List<GameObject>();
        
        foreach(Transform child in transform) children.Add(child.gameObject);
                
        children.ForEach(child => DestroyImmediate(child));
    }

    /// <summary>
    /// Returns early without a font list. The first pass walks the text, assigning images and
    /// closing lines with their widths and heights; the second pass turns those into local
    /// positions.
    /// </summary>
    public void UpdateText () {
        if (fontList == null) return;

        if (!initialised) InitCharacters(fontList.sprites);

        if (imagePool == null) {
            DestroySprites();
            InitPool();
        }

        // Images from the previous layout go back to the pool disabled, so glyphs not reused this
        // time stay hidden under the anchor.
        if (lines != null) {
            foreach (List<Image> line in lines) {
                foreach (Image pooled in line) {
                    if (pooled != null) {
                        pooled.enabled = false;
                        pooled.transform.SetParent(imagePoolAnchor.transform);
                        imagePool.Push(pooled);
                    }
                }
            }
        }

        if (rectTransform != null) {
            width = rectTransform.sizeDelta.x;
            height = rectTransform.sizeDelta.y;
        }

        lines = new List<List<Image>>();
        lineWidths = new List<float>();
        lineHeights = new List<float>();
        textLines = new List<string>();
        lineHeightsTotal = 0;

        // line1 is the line being filled, line2 receives the carried word after a wrap, and
        // insertImages collects inline sprites for the final correction.
        List<Image> line1 = new List<Image>();
        List<Image> line2 = new List<Image>();
        List<Image> insertImages = new List<Image>();

        string textLine = string.Empty;

        // lastWordLength is the index in line1 just after the latest space, with 0 meaning no
        // space yet on this line. lineWidthPreLastWord is the width before that space, and
        // lastWordWidth is the width of the word since.
        int lastWordLength = 0;
        float lineWidth = 0;
        float lineHeight = lineSpacing;
        float lineWidthPreLastWord = 0;
        float lastWordWidth = 0;

        string textLine2 = string.Empty;

        char c = ' ';

        Sprite sprite;

        Sprite spriteInsert = null;

        GameObject newChar;
        Image image;

        // make a lowercase version of the string
        string str = msg.ToLower();

        for (int i = 0; i < str.Length; i++) {
            c = str[i];

            // Digits up to the next tilde form the index; a non-digit ends the code without being
            // consumed. Example: in "a~12~b" the digits read "12" and i moves to the closing tilde
            // at 4. Insert 12 is placed in this same iteration, and 'b' comes next.
            if (c == '~' && i < str.Length - 1 && spriteInserts != null) {
                string spriteIndex = string.Empty;

                int k = i+1;

                for (; k < str.Length; k++) {
                    c = str[k];
                    if (c == '~') {
                        k++;
                        break;
                    } else if (c >= '0' && c <= '9') {
                        spriteIndex += c;
                    } else {
                        break;
                    }
                }

                i = k - 1;

                if (spriteIndex != string.Empty) {
                    int n = int.Parse(spriteIndex);
                    // An index past the end of spriteInserts, or an empty code such as "~~", is
                    // skipped with no output.
                    if (n < spriteInserts.Length) {
                        spriteInsert = spriteInserts[n];
                    } else {

                        continue;
                    }
                } else {

                    continue;
                }
            } else if (c == '\n' || c == '\r' || c == '|') {
                // new line
                lines.Add(line1);
                // A break closes the current line as is and resets the per-line counters; the
                // break character takes no width.
                textLines.Add(textLine);
                lineWidths.Add(lineWidth);
                lineHeights.Add(lineHeight);
                lineHeightsTotal += lineHeight;

                lineWidth = 0;
                lineWidthPreLastWord = 0;
                lastWordLength = 0;
                lastWordWidth = 0;
                lineHeight = lineSpacing;

                line1 = new List<Image>();
                textLine = string.Empty;

                continue;
            }

            // spriteInsert is tested too, because c then holds the code's last character, which
            // may have no table entry.
            if (characters.ContainsKey(c) || spriteInsert != null) {
                if (spriteInsert == null) {
                    sprite = characters[c];
                } else {
                    sprite = spriteInsert;
                }

                if (imagePool.Count > 0) {
                    image = imagePool.Pop();
                    newChar = image.gameObject;
                    image.enabled = visible;
                    newChar.name = "char-" + c + string.Empty + i;
                } else {
                    newChar = new GameObject("char-" + c + string.Empty + i);
                    image = newChar.AddComponent<Image>();
                    image.enabled = visible;
                }

                newChar.transform.SetParent(this.transform);

                newChar.transform.localScale = ImageText.defaultScale;
                image.sprite = sprite;

                // Inline sprites are tinted white, so they keep their own colours; text glyphs
                // take color.
                if (sprite == spriteInsert) {
                    image.color = Color.white;
                    insertImages.Add(image);
                } else {
                    image.color = color;
                }
                
                if (sprite.rect.height > lineHeight) lineHeight = sprite.rect.height;

                spriteInsert = null;

                // Tracking is added only when the previous entry is a glyph, so none goes after a
                // space or before the first glyph of a line.
                if (line1.Count > 0 && line1[line1.Count - 1]) {
                    lineWidth += tracking;
                    lastWordWidth += tracking;
                }

                float charWidth = sprite.rect.width;

                lastWordWidth += charWidth;
                lineWidth += charWidth;
                
                line1.Add(image);

                textLine += c;
            } else {
                // what to do with unknown characters
                // probaby instead of making boxes
                // assume a space

                if (line1.Count > 0 && line1[line1.Count - 1]) {
                    // Only the first space after a glyph records the width, so after several
                    // spaces it still marks where the word ended.
                    lineWidthPreLastWord = lineWidth;
                }

                lineWidth += whitespaceLength;

                line1.Add(null);
                textLine += " ";

                lastWordLength = line1.Count;

                lastWordWidth = 0;
            }

            // Example: width 48 and border 4 give an inner width of 40, so the character that
            // pushes lineWidth above 40 triggers the break.
            if (lineWidth > width - (border * 2f) && wordWrap) {
                // end of line & word wrap so...

                if (lastWordLength == 0 && line1[line1.Count-1] != null) {
                    // no space so brute break

                    Image l1 = line1[line1.Count -1];

                    // With no space on the line, the overflowing glyph moves alone to a new line.
                    // Its width and the tracking before it come off the closed line.
                    float l1w = l1.sprite.rect.width;
                    
                    lineWidth -= tracking + l1w;

                    // remove last char
                    line1.Remove(l1);

                    char _endChar = textLine[textLine.Length - 1];

                    textLine = textLine.Substring(0, textLine.Length - 1);


                    lines.Add(line1);
                    textLines.Add(textLine);
                    lineWidths.Add(lineWidth);
                    lineHeights.Add(lineHeight);
                    lineHeightsTotal += lineHeight;

                    lineWidth = l1w;
                    lineHeight = lineSpacing;
                    lineWidthPreLastWord = 0;
                    lastWordLength = 0;
                    lastWordWidth = l1w;

                    line1 = new List<Image>(){l1};
                    textLine = string.Empty + _endChar;
                } else {
                    // split lists
                    line2 = line1.Splice(lastWordLength, line1.Count - lastWordLength);

                    // Each entry of line1 added exactly one character to textLine, so the same
                    // index splits both text and images.
                    textLine2 = textLine.Substring(lastWordLength, textLine.Length - lastWordLength);

                    lines.Add(line1);
                    textLines.Add(textLine.Substring(0, lastWordLength));
                    // Example: with glyphs 5 wide, tracking 0, space 4 and a 16 wide box, "ab c"
                    // reaches 19. "ab " closes at 10, without the space, and "c" carries at 5.
                    lineWidths.Add(lineWidthPreLastWord);
                    lineHeights.Add(lineHeight);
                    lineHeightsTotal += lineHeight;

                    lineWidthPreLastWord = 0;
                    lastWordLength = 0;

                    line1 = line2;
                    textLine = textLine2;

                    lineWidth = lastWordWidth;                    
                }
            }

        }

        // add last line
        lines.Add(line1);
        // The last line is always added, so an empty msg still gives one empty line of height
        // lineSpacing.
        textLines.Add(textLine);
        lineWidths.Add(lineWidth);
        lineHeights.Add(lineHeight);
        lineHeightsTotal += lineHeight;

        // lines built - now render
        Vector3 pos = new Vector3(0f, 0f, -0.01f);
        float xTemp = 0f;
        float yTemp = 0f;
        float xx = 0f;
        float yy = 0f;

        if (alignVert == AlignVert.TOP) {
            yy = Mathf.Round((height * 0.5f) - border);
        } else if (alignVert == AlignVert.CENTER) {
            yy = Mathf.Round(lineHeightsTotal * 0.5f);
        } else if (alignVert == AlignVert.BOTTOM) {
            yy = Mathf.Round(((-height) * 0.5f) + (lineHeightsTotal + border));
        }

        for (int j = 0; j < lines.Count; j++) {

            xTemp = 0;
            lastWordLength = 0;

            // xx is the left edge of the line's content. For an empty line only LEFT sets it;
            // other alignments keep the previous line's value.
            if (lines[j].Count > 0) {
                if (alignHoriz == AlignHoriz.LEFT) {
                    xx = Mathf.Round((-width*0.5f) + border);
                } else if (alignHoriz == AlignHoriz.CENTER) {
                    xx = Mathf.Round(-lineWidths[j] * 0.5f);
                } else if (alignHoriz == AlignHoriz.RIGHT) {
                    xx = Mathf.Round((width*0.5f) - (lineWidths[j] + border));
                }
            } else {
               if (alignHoriz == AlignHoriz.LEFT) xx = Mathf.Round((-width*0.5f) + border);
            }

            yTemp -= lineHeights[j] * 0.5f;

            for (int k = 0; k < lines[j].Count; k++) {
                image = lines[j][k];
                
                if (image != null) {

                    // Mirrors the layout's tracking rule: lastWordLength restarts at 0 each line
                    // and moves past each space, so the first glyph of a line or word gets no gap.
                    if (k > lastWordLength) {
                        xTemp += tracking;
                    }

                    xTemp += (image.sprite.rect.width * 0.5f);

                    pos.x = xx + xTemp;
                    pos.y = yy + yTemp;

                    image.rectTransform.sizeDelta = new Vector2(image.sprite.rect.width, image.sprite.rect.height);
                    image.gameObject.transform.localPosition = pos;

                    xTemp += (image.sprite.rect.width * 0.5f);

                } else {
                    xTemp += whitespaceLength;
                    lastWordLength = k + 1;
                }
            }

            if (j < lines.Count - 1) yTemp -= lineHeights[j] * 0.5f;
        }

        _endOfLine = new Vector3(xx + xTemp, 0f);
        endOfLineSet = true;

        // Each inline sprite is shifted by the centre of its sprite bounds, so a sprite whose
        // pivot is off centre still lines up with the text.
        if (insertImages.Count > 0) {
            foreach(Image insertImage in insertImages) {
                Vector3 _correctionOffset = new Vector3(insertImage.sprite.bounds.min.x + (insertImage.sprite.bounds.size.x * 0.5f), insertImage.sprite.bounds.min.y + (insertImage.sprite.bounds.size.y * 0.5f));

                insertImage.gameObject.transform.localPosition -= _correctionOffset;
            }
        }
    }

    /// gets set when layout is updated
    public Vector3 endOfLine {
        get {
            // Before any layout, estimates from the rect: its left or right edge for those
            // alignments and 0 for center. This needs rectTransform set.
            if (!endOfLineSet) {
                float _x = 0;

                if (alignHoriz == AlignHoriz.LEFT) {
                    _x = Mathf.Round(-rectTransform.sizeDelta.x * 0.5f);
                } else if (alignHoriz == AlignHoriz.RIGHT) {
                    _x = Mathf.Round(rectTransform.sizeDelta.x * 0.5f);
                }

                _endOfLine = new Vector3(_x, 0f);
            }

            Debug.Log("end of Line " + _endOfLine);

            return _endOfLine;
        }
    }

}
