/*
 * Shows an integer as a row of digit Images, one child object per digit, using sprites loaded once
 * into a static array shared by every instance. Awake replaces all children with fresh digit
 * objects and then draws the stored value. Because of ExecuteInEditMode, this also runs in the
 * editor.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[ExecuteInEditMode]
public class ImageNum : MonoBehaviour {

  public const float CHAR_WIDTH = 18;
  public int value = 0;
  public int digits = 2;
  public int tracking = 0;
  public bool editorRefresh = false;
  [HideInInspector]
  public Image [] numbers;

  public static bool initialised = false;
  public static Sprite [] numberSprites;

  /// <summary>
  /// Runs lazily on the first SetValue. SetValue indexes the array by digit value, so element i
  /// must be the sprite for digit i.
  /// </summary>
  static void Init() {
    initialised = true;
    numberSprites = Resources.LoadAll<Sprite>("Textures/numbers");
  }

  void Awake () { 
    InitDigits();
    SetValue( value ); 
  }

  public int CurrentDigits() {
    // Counts characters of the stored value, for example 305 gives 3, and a negative value also
    // counts its minus sign.
    return (string.Empty + value).Length;
  }

  public void InitDigits() {
    List<GameObject> oldChildren = new List<GameObject>();

    foreach(Transform child in transform)  
      oldChildren.Add(child.gameObject);

    // Children are gathered first and destroyed afterwards, so the transform is not altered while
    // it is being iterated. DestroyImmediate also works in edit mode.
    oldChildren.ForEach(child => DestroyImmediate(child));

    numbers = new Image[digits];
    GameObject temp;
    Transform parent = transform;
    for (int i = 0; i < digits; i++) {
      temp = new GameObject("digit");
      temp.transform.parent = parent;
      numbers[i] = temp.AddComponent<Image>();
    }
  }
  public void SetValue(int value) {
    // Draws nothing unless the sheet holds exactly ten digit sprites.
    if( !initialised ) Init();
    if( digits == 0 || numberSprites.Length != 10 ) {
      return;
    }
    // The sheet has no minus sign, so negative values are clamped to 0, as ScoreUI does.
    if( value < 0 ) value = 0;
    this.value = value;
    string asString = string.Empty + value;
    while(asString.Length < digits) asString = "0" + asString;
    // Too many digits are cut from the right, as ScoreUI does.
    if( asString.Length > digits ) asString = asString.Substring(0, digits);
    // With digits 2 and CHAR_WIDTH 18, the first digit sits at x = -2*18*0.25 = -9 and the second
    // at 9.
    Vector3 pos = new Vector3( -digits * CHAR_WIDTH * 0.25f,0 );

    for(int c = 0;c < asString.Length;++c) {
      // The characters '0' to '9' give 0 to 9, which are used directly as sprite indices.
      int digit = (int)System.Char.GetNumericValue(asString[c]);

      Image image = numbers[c];
      image.sprite = numberSprites[digit];
      image.rectTransform.sizeDelta = new Vector2(image.sprite.bounds.size.x,image.sprite.bounds.size.y);
      image.gameObject.transform.localPosition = pos;
      pos.x += CHAR_WIDTH;
    }
  }

  public void SetVisible(bool value) {
    for(int i=0;i<numbers.Length;++i) numbers[i].enabled = value;
  }

}
