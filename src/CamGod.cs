/*
 * Smooths one camera toward a target position, adds a back-and-forth screen shake that dies away,
 * and gives static helpers that place or size UI and sprites against the visible area. Init must
 * run before the static helpers, since it sets the orthographic size and fills corners, WIDTH,
 * HEIGHT and the half sizes from Camera.main and the screen's aspect. Each frame a caller runs
 * either Main, which pans and shakes, or MainJustShakes; both write whole-unit positions and then
 * step the shake once.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CamGod
{
	public enum Corner { TR, TL, BR, BL }
	public enum Edge { T, R, B, L }

	// you may have to change this to other than default for nonstandard devices (say gaming PC versus 3DS)
	public static Vector2 ROOT_SIZE = new Vector2(240,160);
	// orthographic size is half the screen's height so divide my 2 !
	public const float ORTHOGRAPHIC_DEFAULT = 80f;
	public const float DAMPING = 0.96f;
	public const float INTERPOLATION = 0.15f;
	/// <summary>
	/// Unrounded pan position that Main moves toward target; the transform gets this plus the shake
	/// offset, floored or rounded.
	/// </summary>
	public Vector3 real;
	public Vector3 target;
	public bool lockX;
	public bool lockY;
	public Camera cam;
	/// <summary>
	/// Current shake displacement per axis in whole units, with zero meaning no shake; the shakeDir
	/// fields keep each axis's starting sign so UpdateShakes knows which swing to shrink.
	/// </summary>
	Vector3 shakeOffset;
	int shakeDirX,shakeDirY;
	static bool initialised = false;
	static float ratioCoef;
	/// <summary>
	/// Filled by Init; each value is that corner's offset from the camera centre in world units.
	/// </summary>
	public static Dictionary<Corner, Vector2> corners;
	public static float WIDTH,HEIGHT;// camera resolution
	public static float HALF_WIDTH,HALF_HEIGHT;// used when we need width/height often, so rather than /2 every time lets keep this cached
	public static float pixelRatio; // safari vs 6s

	public CamGod (Camera cam)
	{
		this.cam = cam;
	}
	
	/// <summary>
	/// A repeat call only resets the orthographic size, so corners, WIDTH and HEIGHT keep the
	/// screen shape seen by the first call, and lookAtRegister stays null until the first call.
	/// </summary>
	public static void Init ()
	{ 
		// needed on iOS apparently
		if (initialised) { SetCameraOrthographic (); return; }
		initialised = true;
		
		// creating the orthographic needed for Mobile-2d cameras
		SetCameraOrthographic ();
			
		// we use this to sort out where each corner of the screen is
		corners = new Dictionary<Corner, Vector2> ();
		// Half height is the orthographic size and half width is that times width over height, so
		// at 960x640 with size 80 TR is (120, 80), giving WIDTH 240 and HEIGHT 160.
		corners.Add (Corner.TR, new Vector2 ( Camera.main.orthographicSize * Screen.width / Screen.height,  Camera.main.orthographicSize));
		corners.Add (Corner.TL, new Vector2 (-Camera.main.orthographicSize * Screen.width / Screen.height,  Camera.main.orthographicSize));
		corners.Add (Corner.BR, new Vector2 ( Camera.main.orthographicSize * Screen.width / Screen.height, -Camera.main.orthographicSize));
		corners.Add (Corner.BL, new Vector2 (-Camera.main.orthographicSize * Screen.width / Screen.height, -Camera.main.orthographicSize));
		WIDTH  = (corners[Corner.TR] - corners[Corner.TL]).x;
		HEIGHT = (corners[Corner.TR] - corners[Corner.BR]).y;
		HALF_WIDTH = WIDTH * 0.5f;
		HALF_HEIGHT = HEIGHT * 0.5f;

		lookAtRegister = new Dictionary<string, int> ();
		
		Debug.Log("cam init : " + WIDTH+ " " +HEIGHT+ " " +InitGame.platform);
	}
	
	public static void SetCameraOrthographic ()
	{
		// Half of ROOT_SIZE.y, so with the default 160 the camera shows 160 world units of height
		// whatever the screen's pixel height.
		Camera.main.orthographicSize = ROOT_SIZE.y/2;
	}

	public void setTarget (Vector3 v)
	{
		target = v;
	}

	/// <summary>
	/// Jumps straight to target with no easing, rounding rather than flooring and leaving out the
	/// shake offset.
	/// </summary>
	public void SkipPan ()
	{
		real = target;
		cam.transform.localPosition = new Vector3 (Mathf.RoundToInt (real.x), Mathf.RoundToInt (real.y), cam.transform.localPosition.z);
	}

	public void Main ()
	{		
		// Each call closes 15% of the remaining gap, so going from 0 toward 100, real reads 15,
		// 27.75, 38.59 and never quite arrives; Floor keeps the drawn position on whole units.
		Vector3 v = (target - real) * INTERPOLATION;
		real = real + v;
		Vector3 v2 = real + shakeOffset;
		cam.transform.localPosition = new Vector3 (Mathf.Floor (v2.x), Mathf.Floor (v2.y), cam.transform.localPosition.z);
		// The shake steps after the position is written, so a fresh Shake shows at full size for
		// one frame before its first flip.
		UpdateShakes();
	}
	
	/// <summary>
	/// Leaves real where it is, so the camera moves only by the shake.
	/// </summary>
	public void MainJustShakes ()
	{
		// across iOS/Android we also need the screen shake, so apply it independently of the target (so that it can shake the UI layer too
		Vector3 v2 = real + shakeOffset;
		// use round to keep pixel perfection
		cam.transform.localPosition = new Vector3 (Mathf.Round (v2.x), Mathf.Round (v2.y), cam.transform.localPosition.z);
		UpdateShakes ();
	}
	
	public void Shake (int x, int y)
	{
		if (!Settings.screenShakeOn) {
			return;
		}
		// An axis is replaced only when the new magnitude is larger than the current offset, so a
		// weaker shake during a stronger one does nothing on that axis, and a zero argument never
		// replaces.
		if (Mathf.Abs (x) > Mathf.Abs (shakeOffset.x)) { 
			shakeOffset.x = x;
			shakeDirX = x>0?1:-1;
		} if (Mathf.Abs (y) > Mathf.Abs (shakeOffset.y)) { 
			shakeOffset.y = y;
			shakeDirY = y>0?1:-1;
		}
	}
	
	public void ShakeDir (Tile.Dir dir, int strength)
	{
		if (!Settings.screenShakeOn)
			return;
		switch (dir) {
			// NONE falls through to UP, so both shake by -strength on y.
			case Tile.Dir.NONE:
			case Tile.Dir.UP:
				Shake (0, -strength);
				break;
			case Tile.Dir.RIGHT:
				Shake (strength, 0);
				break;
			case Tile.Dir.DOWN:
				Shake (0, strength);
				break;
			case Tile.Dir.LEFT:
				Shake (-strength, 0);
				break;
		}
	}
	
	public void ShakeDist (Pos a, Pos b, int distMax, int strength)
	{
		if (!Settings.screenShakeOn)
			return;
		// Vertical only: strength is scaled by the factor DistToModifier gives for the two
		// positions and distMax, then cut toward zero by the int cast.
		Shake (0, (int)(a.DistToModifier (b, distMax) * strength));
	}

	/// <summary>
	/// Each call flips the sign of every nonzero axis, and when the flip brings it back to its
	/// starting sign the magnitude drops by one. A Shake(0, 3) offset runs 3, -3, 2, -2, 1, -1, 0,
	/// so a strength of n reaches zero after 2n calls.
	/// </summary>
	public void UpdateShakes ()
	{		
		// this make shakeOffset get closer and closer to 0 offset, until it is zero
		if (shakeOffset.y != 0) {
			shakeOffset.y = -shakeOffset.y;
			// if just turned positive from negative, kill the !
			if (shakeDirY == 1 && shakeOffset.y > 0)
				shakeOffset.y--;
			if (shakeDirY == -1 && shakeOffset.y < 0)
				shakeOffset.y++;
		}
		
		if (shakeOffset.x != 0) {
			shakeOffset.x = -shakeOffset.x;
			// if just turned positive from negative, kill the !
			if (shakeDirX == 1 && shakeOffset.x > 0)
				shakeOffset.x--;
			if (shakeDirX == -1 && shakeOffset.x < 0)
				shakeOffset.x++;
		}			
	}
	
	/// <summary>
	/// Treats localPosition as the rect's centre: subtracting half the scaled size plus offset
	/// leaves the edges offset units inside the corner. With HALF_WIDTH 120, width 40, scale 1 and
	/// offset 5, TR gives x = 120 - (20 + 5) = 95.
	/// </summary>
	public static void TuckToCorner (RectTransform rectTransform, Corner c, float offset = 5)
	{
		float scaleX = rectTransform.transform.localScale.x;
		float scaleY = rectTransform.transform.localScale.y;

		switch (c) {
		case Corner.TR:
			rectTransform.localPosition	= new Vector3 (HALF_WIDTH - (rectTransform.sizeDelta.x*scaleX* 0.5f + offset), HALF_HEIGHT - (rectTransform.sizeDelta.y*scaleY* 0.5f + offset), rectTransform.localPosition.z);
			break;
		case Corner.TL:
			rectTransform.localPosition	= new Vector3 (-HALF_WIDTH + (rectTransform.sizeDelta.x*scaleX* 0.5f + offset), HALF_HEIGHT - (rectTransform.sizeDelta.y*scaleY* 0.5f + offset), rectTransform.localPosition.z);
			break;
		case Corner.BR:
			rectTransform.localPosition	= new Vector3 (HALF_WIDTH - (rectTransform.sizeDelta.x*scaleX* 0.5f + offset), -HALF_HEIGHT + (rectTransform.sizeDelta.y*scaleY* 0.5f + offset), rectTransform.localPosition.z);
			break;
		case Corner.BL:
			rectTransform.localPosition	= new Vector3 (-HALF_WIDTH + (rectTransform.sizeDelta.x*scaleX* 0.5f + offset), -HALF_HEIGHT + (rectTransform.sizeDelta.y*scaleY* 0.5f + offset), rectTransform.localPosition.z);
			break;
		}
	}
	
	/// <summary>
	/// Moves the object's own origin offset units in from the corner, with no allowance for its
	/// size.
	/// </summary>
	public static void TuckToCorner (GameObject item, Corner c, float offset = 5)
	{
		switch (c) {
		case Corner.TR:
			item.transform.localPosition		= new Vector3 (HALF_WIDTH - offset, HALF_HEIGHT - offset, item.transform.localPosition.z);
			break;
		case Corner.TL:
			item.transform.localPosition		= new Vector3 (-HALF_WIDTH + offset, HALF_HEIGHT - offset, item.transform.localPosition.z);
			break;
		case Corner.BR:
			item.transform.localPosition	    = new Vector3 (HALF_WIDTH - offset, -HALF_HEIGHT + offset, item.transform.localPosition.z);
			break;
		case Corner.BL:
			item.transform.localPosition			= new Vector3 (-HALF_WIDTH + offset, -HALF_HEIGHT + offset, item.transform.localPosition.z);
			break;
		}
	}
	
	/// <summary>
	/// Same inset as TuckToCorner but on one edge, with the other axis centred at 0; here sizeDelta
	/// is used without localScale.
	/// </summary>
	public static void TuckToEdge (RectTransform rectTransform, Edge e, float offset = 5)
	{
		switch (e) {
		case Edge.T:
			rectTransform.localPosition	= new Vector3 (0, HALF_HEIGHT - (rectTransform.sizeDelta.y* 0.5f + offset), rectTransform.localPosition.z);
			break;
		case Edge.R:
			rectTransform.localPosition	= new Vector3 (HALF_WIDTH - (rectTransform.sizeDelta.x* 0.5f + offset), 0, rectTransform.localPosition.z);
			break;
		case Edge.B:
			rectTransform.localPosition	= new Vector3 (0, -HALF_HEIGHT + (rectTransform.sizeDelta.y* 0.5f + offset), rectTransform.localPosition.z);
			break;
		case Edge.L:
			rectTransform.localPosition	= new Vector3 (-HALF_WIDTH + (rectTransform.sizeDelta.x* 0.5f + offset), 0, rectTransform.localPosition.z);
			break;
		}
	}
	
	public static void TuckToEdge (GameObject item, Edge e, float offset = 5)
	{
		switch (e) {
		case Edge.T:
			item.transform.localPosition		= new Vector3 (0, HALF_HEIGHT - offset, item.transform.localPosition.z);
			break;
		case Edge.R:
			item.transform.localPosition		= new Vector3 (HALF_WIDTH - offset, 0, item.transform.localPosition.z);
			break;
		case Edge.B:
			item.transform.localPosition	    = new Vector3 (0, -HALF_HEIGHT + offset, item.transform.localPosition.z);
			break;
		case Edge.L:
			item.transform.localPosition		= new Vector3 (-HALF_WIDTH + offset, 0, item.transform.localPosition.z);
			break;
		}
	}
	
	/// <summary>
	/// Sets the rect to the camera's WIDTH by HEIGHT in world units, with padding added once to
	/// each axis.
	/// </summary>
	public static void FitCameraSize (Image target, float padding = 0)
	{
		target.rectTransform.sizeDelta = new Vector2 (WIDTH + padding, HEIGHT + padding);
	}
	
	public static void FitCameraSize (GameObject target, float padding = 0)
	{
		target.GetComponent<RectTransform> ().sizeDelta= new Vector2 (WIDTH + padding, HEIGHT+ padding);
	}
	
	public static void FitCameraSize (SpriteRenderer r, float padding = 0)
	{
		// bounds.extents is half the sprite's size, so x becomes the scale per unit of width; for
		// a sprite 16 units wide and WIDTH 240 the scale is 240 / 16 = 15.
		float x = 1/(r.sprite.bounds.extents.x * 2);
		x *= WIDTH + padding;
		float y = 1/(r.sprite.bounds.extents.y * 2);
		y *= HEIGHT + padding;
		r.transform.localScale = new Vector3 (x, y);
	}
	
	/// <summary>
	/// Created empty by Init and null until then.
	/// </summary>
	public static Dictionary<string, int> lookAtRegister;
}
