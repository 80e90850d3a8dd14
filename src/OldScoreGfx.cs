/*
 * Shows a score as a row of digit sprites under one new parent at a tile's screen position,
 * optionally tinted red with a leading X. The parent then eases one tile up over 20 frames. Kill
 * hands each digit back to gg.DestroySpriteObj and destroys the parent.
 */
using UnityEngine;
using System.Collections.Generic;

public class OldScoreGfx : EaseGfx
{
	public List<SpriteRenderer> digits;
	public List<DepthSorter> digitsDs;
	static Ease yp;
	
	public OldScoreGfx (int value, Pos p, bool multiDeath = false)
	{
		gameObject = new GameObject ("score" + value);			
		this.gameObject.transform.parent = Gfx.gg.anchor.transform;
		gameObject.transform.localPosition = Tile.ScreenVec(p);
		active= true;
		
		string v = string.Empty+value;
		float digitWidth = Lib.inst.scoreDigitWidth;
		// Starts the row half its span left of centre, so three digits of width 6 sit at -6, 0, 6;
		// the X shifts the start half a digit further, giving -9 for X and -3, 3, 9.
		Vector3 pos = new Vector3(-(v.Length-1)*digitWidth*0.5f, 0 );

		digits = new List<SpriteRenderer>();
		digitsDs = new List<DepthSorter>();

		if (multiDeath) {
			pos.x -= digitWidth * 0.5f;
			digits.Add(Gfx.gg.CreateSpriteObj (Lib.inst.scoreMultiX, pos, "ui", ("X"), gameObject.transform, true));
			digitsDs.Add (DepthSorter.last);
			pos.x += digitWidth;
		}

		for (int j = 0; j < v.Length; j++) {
			digits.Add (Gfx.gg.CreateSpriteObj (Lib.inst.scoreDigits[int.Parse (string.Empty + v[j])], pos, "ui", "d" + v[j], gameObject.transform, true));
			digitsDs.Add (DepthSorter.last);
			pos.x += digitWidth;
		}

		if (multiDeath) {
			for (int j = 0; j < digits.Count; j++) {
				digits [j].color = new Color (0.8f, 0, 0, 1);
			}
		}
		
		// SetMove without a start reads the parent's current localPosition, so it must follow the
		// positioning above.
		SetMove (Tile.ScreenVec(p.Dir(Tile.Dir.UP, 1)), Easing.QuadEaseOut, 20);
	}
		
	public override void Main ()
	{
		if (UpdateMove())
			active = false;
	}
	
	public override void Kill (bool pool)
	{
		for (int i=digits.Count-1;i>-1;i--)
		{			
			Gfx.gg.DestroySpriteObj (digits[i], digitsDs[i], pool);
		}
		Object.Destroy (gameObject);
	}
}
