/*
 * Holds a labelled sprite array. An editor context-menu command sorts it in place by sprite name,
 * using culture-sensitive string comparison.
 */
using UnityEngine;
using UnityEngine.UI;

public class FontList : MonoBehaviour {

  public string label;

  public Sprite[] sprites;

  [ContextMenu("Sort Frames by Name")]
  private void DoSortFrames()
  {
      System.Array.Sort( sprites, delegate( Sprite a, Sprite b) { return a.name.CompareTo(b.name); });

      Debug.Log(gameObject.name + ".sprites have been sorted alphabetically.");
  }
}
