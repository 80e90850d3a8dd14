using UnityEngine;

/// <summary>
/// Bouncing debris: x and y are screen pixels (y counting up), z is height, with negative z
/// meaning above the ground.
/// </summary>
public class DebrisGfx : Gfx
{
	public const float BOUNCE = 0.9f; // z velocity coefficient
	public const float DAMPING = 0.98f;
	public const float GRAVITY = 0.5f;
	public const int DELAY = 30;
	public const int FLICKER_DELAY = 15;
	public const float FADE_DEPTH = 32f;
	public const float FADE_STEP = 1f/FADE_DEPTH;
	public bool killOffScreen;
	// internal
	public Vector3 speed;
	public Vector3 size; // half size !
	public float damping;
	public int count;
	public Pos p;
	public Color showCol;
	
	public DebrisGfx (SpriteRenderer renderer, DepthSorter ds, Vector3 v, Vector3 speed, Vector3 size)
	{
		this.renderer = renderer;
		this.ds = ds;
		gameObject = renderer.gameObject;
		transform = renderer.transform;
		this.v = v;
		this.speed = speed;
		this.size = size;
		damping = DAMPING;
		active = true;
		count = DELAY;
		showCol = SHOW_COL;
		killOffScreen = true;
		killMethod = KillMethod.LEVEL_SPRITE_POOL;
	} 
	
	public static Rect tileRect = new Rect (0, 0, Map.SCALE, Map.SCALE);
	
	// internal
	public static float vx, vy, avx, avy, cx, cy;
	public static Tile.Dir dir;

	public override void Main ()
	{
		// hmm i could separate this to onesided applications
		speed.x *= damping; 
		speed.y *= damping;
		// Gravity pulls z toward positive, which is the ground side.
		speed.z = (DAMPING*speed.z) + GRAVITY; 
		v = v + speed;// step down speed

		// pixel perfect 3 in 1 iso tile collisions
		int xs = Mathf.FloorToInt((v.x-size.x)*Map.INV_SCALE);
		int ys = Mathf.FloorToInt((v.y-size.y)*Map.INV_SCALE);
		int xe = Mathf.FloorToInt((v.x+size.x)*Map.INV_SCALE);
		int ye = Mathf.FloorToInt((v.y+size.y)*Map.INV_SCALE);
		
		// x walks tile columns and y walks tile rows of the screen, which counts up from the
		// bottom; p takes the map row, which counts down from the top.
		for (int x = xs; x <= xe; x++)
		{for (int y = ys; y <= ye; y++)
			{
				p.x = x; p.y = gg.map.height - 1 - y;
				tileRect.x = x*Map.SCALE;
				tileRect.y = y*Map.SCALE;
				if (gg.map.ContainsTile(p)==false)
					continue;
				
				if (v.x-size.x >= tileRect.x+tileRect.width)
					continue;
				if (v.x+size.x <= tileRect.x)
					continue;
				if (v.y-size.y >= tileRect.y+tileRect.height)
					continue;
				if (v.y+size.y <= tileRect.y)
					continue;
				
				cx = tileRect.x + tileRect.width*0.5f;
				cy = tileRect.y + tileRect.height*0.5f;
				vx = v.x - cx;
				vy = v.y - cy;
				avx = Mathf.Abs (vx);
				avy = Mathf.Abs (vy);
				
				// Picks the tile face nearest the debris centre. Exactly diagonal offsets match no
				// case and keep dir from the previous collision, since dir is static.
				if (v.x > cx && v.y > cy && avy<avx)
				{dir = Tile.Dir.RIGHT;}
				if (v.x > cx && v.y > cy && avy>avx)
				{dir = Tile.Dir.DOWN;}
				if (v.x < cx && v.y > cy && avy>avx)
				{dir = Tile.Dir.DOWN;}
				if (v.x < cx && v.y > cy && avy<avx)
				{dir = Tile.Dir.LEFT;}
				if (v.x < cx && v.y < cy && avy<avx)
				{dir = Tile.Dir.LEFT;}
				if (v.x < cx && v.y < cy && avy>avx)
				{dir = Tile.Dir.UP;}
				if (v.x > cx && v.y < cy && avy>avx)
				{dir = Tile.Dir.UP;}
				if (v.x > cx && v.y < cy && avy<avx)
				{dir = Tile.Dir.RIGHT;}
				
				if (v.y == cy && v.x > cx)
				{dir = Tile.Dir.RIGHT;}
				if (v.x == cx && v.y > cy)
				{dir = Tile.Dir.DOWN;}
				if (v.y == cy && v.x < cx)
				{dir = Tile.Dir.LEFT;}
				if (v.x == cx && v.y < cy)
				{dir = Tile.Dir.UP;}
	   
				// Push the box out against that face and reverse the matching speed.
				switch (dir)
				{
				case Tile.Dir.UP:
					v.y = tileRect.y-size.y;
					speed.y *= -1;
					break;
				case Tile.Dir.RIGHT:
					v.x = tileRect.x+tileRect.width+size.x;
					speed.x *= -1;
					break;
				case Tile.Dir.DOWN:
					v.y = tileRect.y+tileRect.height+size.y;
					speed.y *= -1;
					break;
				case Tile.Dir.LEFT:
					v.x = tileRect.x-size.x;
					speed.x *= -1;
					break;
				}
			}
		}
		
		// to be made pixel perfect, finish a curve ?
		p.x = Mathf.FloorToInt (v.x*Map.INV_SCALE);
		p.y = Mathf.FloorToInt (v.y*Map.INV_SCALE);
		
		// to be made pixel perfect, finish a curve ?
		// easy enough to do - this is done for z to keep smooth motion ?
		if (v.z > 0)
		{
			v.z = 0;
			// flip it, bounce, still with gravity as friction
			speed.z = -speed.z * BOUNCE;
		}
		
		// to be made pixel perfect, finish a curve ?
		// easy enough to do - this is done for z to keep smooth motion ?
		objPos.x = Mathf.Floor (v.x);
		// Height is drawn as an upward screen shift.
		objPos.y = Mathf.Floor (v.y-v.z);
		objPos.z = transform.localPosition.z; 
		transform.localPosition = objPos;

		ds.zPos = Tile.OBJ_Z - v.z;
		
		if (killOffScreen && gg.OnScreen (objPos.x, objPos.y, 16f) == false) {
			active = false;
			return;
		}
		
		// After DELAY frames counting down, the last FLICKER_DELAY frames blink on odd counts and
		// the object deactivates at zero.
		if (count > 0) {
			count--;
			showCol = renderer.color;
			if (v.z > 0) {
				showCol.a = 1f - (v.z * FADE_STEP);
			} else {
				showCol.a = 1f;
			}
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
