using UnityEngine;

/// <summary>
/// Falling leaf that sways on a sine curve and settles on the ground.
/// </summary>
public class LeafDebrisGfx : Gfx
{
	public const float DAMPING = 0.9f;
	public const float GRAVITY = 0.025f;
	public const int DELAY = 90;
	public const int FLICKER_DELAY = 15;
	public const float FADE_DEPTH = 32f;
	public const float FADE_STEP = 1f/FADE_DEPTH;
	// external
	public float r;
	public float rStep;
	public bool killOffScreen;
	// internal
	public Vector3 speed;
	public float gravity;
	public float damping;
	public Pos p;
	public bool landed; // boards ?
	public int count;
	public Color showCol;
	public static float sin;
	
	public LeafDebrisGfx (SpriteRenderer renderer, DepthSorter ds, Vector3 v)
	{
		active = true;
		this.renderer = renderer;
		this.ds = ds;
		gameObject = renderer.gameObject;
		transform = renderer.transform;
		this.v = v;
		r = Rng.GetFloat (1f);
		rStep = Rng.GetFloat (-0.25f, 0.25f);
		// Each leaf falls between 0.025 and 0.0375 per frame squared.
		gravity = GRAVITY + 0.0125f * Rng.GetFloat (1f);
		damping = DAMPING;
		speed.x = Rng.GetFloat (-gravity, gravity);
		count = DELAY;
		showCol = SHOW_COL;
		killOffScreen = true;
		killMethod = KillMethod.LEVEL_SPRITE_POOL;
		// Starts hidden; the first Main sets its alpha.
		renderer.color = HIDE_COL;
	}
	
	public static Rect tile = new Rect (0, 0, Map.SCALE, Map.SCALE);
	
	// internal
	public static float vx, vy, avx, avy, cx, cy;
	public static Tile.Dir dir;

	public override void Main ()
	{
		// hmm i could separate this to onesided applications
		speed.x *= damping; 
		speed.y *= damping;
		speed.z = (damping * speed.z) + gravity; 

		r += rStep;
		sin = Mathf.Sin (r);
		// Sway gives up to six times gravity of sideways push.
		speed.x += sin * gravity * 6;
		speed.z += Mathf.Abs (sin) * gravity;
				
		v = v + speed;// step down speed

		// to be made pixel perfect, finish a curve ?
		p.x = Mathf.FloorToInt (v.x/Map.SCALE);
		p.y = Mathf.FloorToInt (v.y/Map.SCALE);
		
		// to be made pixel perfect, finish a curve ?
		// easy enough to do - this is done for z to keep smooth motion ?
		if (v.z > 0 && v.z < 3.2f) // remember we start off going up in air in both places
		{
			v.z = 0;
			landed = true;
			gravity = 0;
			// Gravity off and strong damping stop it almost at once.
			damping = 0.1f;
		}
		
		// to be made pixel perfect, finish a curve ?
		// easy enough to do - this is done for z to keep smooth motion ?
		objPos.x = Mathf.Floor (v.x);
		// Flipped by the map's height in pixels, as DebrisGfx flips its collision rows.
		objPos.y = Mathf.Floor (gg.map.scaledHeight - (v.y + v.z));
		objPos.z = transform.localPosition.z;
		transform.localPosition = objPos;

		// remember that the actual position is up beyond the render as we are tricking depth sort into placing z axis onscreen
		ds.zPos = Tile.OBJ_Z - v.z;
		
		if(killOffScreen)
		{
			// did we land ?
			if(v.z > FADE_DEPTH || gg.OnScreen (objPos.x, objPos.y, 16f) == false)
			{
				active = false;		
				return;
			}
		}
		
		if (count > 0)
		{
			count--;
			showCol = renderer.color;
			
			// fade in
			if (v.z > 0) {
				showCol.a = 1f - (v.z * FADE_STEP);
			} else {
				showCol.a = 1f;
			}
			// fade out
			if (count <= FLICKER_DELAY) {
				if ((count & 1) != 1) {
					showCol.a = 0f;
				}
				if (count == 0) {
					active = false;
				}
			}
			
			renderer.color = showCol;
		}
	}
}
