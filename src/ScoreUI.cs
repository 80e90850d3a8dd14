/*
 * Draws a number as a centred row of digit sprites on child Image objects, with an optional symbol
 * image placed to their left. InitDigits rebuilds one child per maxDigits, keeping only the
 * symbol. UpdateDigits picks each digit's sprite and spreads the row out using sprite widths and
 * tracking. Setting value, visible, color or alpha updates the children directly. SetImage shows a
 * single sprite instead until the next UpdateDigits.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[ExecuteInEditMode]
public class ScoreUI : MonoBehaviour {

    /// <summary>
    /// Backing field for value; the setter clamps negatives to 0 and redraws.
    /// </summary>
    public int _value = 0;

    /// <summary>
    /// minDigits pads with leading zeros. maxDigits fixes how many digit images exist and the
    /// longest string shown.
    /// </summary>
    public int minDigits = 1;
    public int maxDigits = 2;

    /// <summary>
    /// Must hold exactly ten sprites, indexed by digit, or UpdateDigits hides every digit.
    /// </summary>
    public Sprite[] sprites;
    public Sprite[] smallSprites;

    public int tracking = 2;

    /// <summary>
    /// When above 0, strings at least this long switch to smallSprites, if that array also holds
    /// exactly ten.
    /// </summary>
    public int smallDigits = 0;

    public Image symbol;

    public bool editorRefresh = false;

    public Vector3 offset;

    private bool _image = false;

    private bool _visible = true;

    [HideInInspector]
    public Image[] numbers;

    private Color _color = new Color(1,1,1);

    private Sprite[] _sprites;

    public void SetSprites (Sprite[] list) {
        sprites = list;
    }

    void Awake () {
        
        InitDigits();

        UpdateDigits();
    }

    public int CurrentDigits () {
        // Decimal length of _value; for example, 120 gives 3.
        return (string.Empty + _value).Length;
    }

    public void InitDigits () {
        List<GameObject> children = new List<GameObject>();
        
        foreach(Transform child in transform) children.Add(child.gameObject);
                
        foreach (GameObject child in children) {
            // Everything but the symbol is destroyed, so after a rebuild the digit children match
            // maxDigits.
            if (symbol == null || symbol.gameObject != child) DestroyImmediate(child);
        }

        numbers = new Image[maxDigits];

        GameObject _digit;
        Transform _t = transform;

        for (int i=0; i<maxDigits; i++) {
            _digit = new GameObject("digit" + i);
            _digit.transform.parent = _t;

            numbers[i] = _digit.AddComponent<Image>();
        }
    }

    public void UpdateDigits () {
        // Needs numbers from InitDigits. When hidden or not set up, every digit is disabled and
        // nothing moves.
        if (maxDigits == 0 || sprites == null || sprites.Length != 10 || !_visible) {
            for (int i=0; i<maxDigits; i++) numbers[i].enabled = false;

            return;
        }

        _image = false;

        string str = string.Empty + value;
        
        while (str.Length < minDigits) str = "0" + str;
        // Extra digits are cut from the right: with maxDigits 2, 123 shows as "12".
        if (str.Length > maxDigits) str = str.Substring(0,maxDigits);

        Image _number = null;

        float _totalWidth = 0f;

        int l = str.Length;

        if (smallDigits > 0 && l >= smallDigits && smallSprites != null && smallSprites.Length == 10) {
            _sprites = smallSprites;
        } else {
            _sprites = sprites;
        }

        for (int i=0; i<maxDigits; i++) {  
            _number = numbers[i];

            if (i<l) {
                _number.enabled = true;
                int _digit = (int)char.GetNumericValue(str[i]);
                _number.sprite = _sprites[_digit];

                _totalWidth += _number.sprite.bounds.size.x;

                _number.rectTransform.sizeDelta = new Vector2(_number.sprite.bounds.size.x, _number.sprite.bounds.size.y);
            } else {
                _number.enabled = false;
            }
                
        }

        // Row width is the digit widths plus one tracking gap between neighbours, plus the symbol
        // and its gap. Example: two digits 6 wide, tracking 2, no symbol: 6+6+2 = 14. The first
        // centre then lands at -7+3 = -4 from offset.
        _totalWidth += tracking * (str.Length - 1);

        if (symbol != null) _totalWidth += symbol.rectTransform.sizeDelta.x + tracking;

        // Starting half the width left of offset centres the whole row on offset.
        Vector3 _pos = new Vector3(-_totalWidth * 0.5f, 0) + offset;

        if (symbol != null) {
            _pos.x += symbol.rectTransform.sizeDelta.x * 0.5f;

            symbol.transform.localPosition = _pos;

            _pos.x += (symbol.rectTransform.sizeDelta.x * 0.5f) + tracking;
        }

        for (int i=0; i<l; i++) {  
            _number = numbers[i];

            _number.color = _color;

            _pos.x += _number.sprite.bounds.size.x * 0.5f;

            _number.gameObject.transform.localPosition = _pos;

            if (i < str.Length - 1) _pos.x += _number.sprite.bounds.size.x * 0.5f + tracking;
                
        }
    }

    /// <summary>
    /// Shows one sprite in the first slot at offset and hides the others. _image makes color and
    /// alpha touch only that slot. The symbol is left as it was.
    /// </summary>
    public void SetImage (Sprite sprite) {
        _image = true;

        Image _number = null;

        for (int i=0; i<maxDigits; i++) {
            _number = numbers[i];

            if (i == 0) {
                _number.enabled = true;
                _number.sprite = sprite;

                _number.rectTransform.sizeDelta = new Vector2(_number.sprite.bounds.size.x, _number.sprite.bounds.size.y);

                _number.transform.localPosition = offset;
            } else {
                _number.enabled = false;
            }
                
        }
    }

    public int value {
        set {
            _value = value;

            if (_value < 0) _value = 0;

            UpdateDigits();
        }

        get {
            return _value;
        }
    }

    public float alpha {
        set {
            // Changes only the stored alpha. It applies at once to the first slot in image mode or
            // to every digit otherwise, and the next UpdateDigits reuses it.
            _color.a = value;

            if (numbers != null && numbers.Length > 0 && numbers[0] != null) {
                if (_image) {
                    numbers[0].color = _color;
                } else {
                    for (int j=0; j<numbers.Length; j++) numbers[j].color = _color;    
                }
 
            }
        }

        get {
            return _color.a;
        }
    }

    public Color color {
        set {
            _color = value;

            if (numbers != null && numbers.Length > 0 && numbers[0] != null) {
                if (_image) {
                    numbers[0].color = _color;
                } else {
                    for (int j=0; j<numbers.Length; j++) numbers[j].color = _color;    
                }
 
            }
        }

        get {
            return _color;
        }
    }

    public bool visible {
        set {
            _visible = value;

            if (symbol != null) symbol.enabled = value;

            // Counts what UpdateDigits shows: padded to minDigits here, cut at maxDigits by the
            // loop.
            int l = CurrentDigits();
            // Example: value 5 with minDigits 2 enables two slots, matching the padded "05".
            if (l < minDigits) l = minDigits;

            for (int i=0; i<maxDigits; i++) {
                if (i<l) {
                    numbers[i].enabled = value;
                } else {
                    numbers[i].enabled = false;
                }
            }

            // The value may have changed while hidden, when UpdateDigits drew nothing.
            if (value && !_image) UpdateDigits();

        }

        get {
            return _visible;
        }
    }
}
