using UnityEngine;

/// <summary>
/// Base for per-frame visual effects; gg must be assigned before any subclass runs.
/// </summary>
public class Gfx
{
	public static GameGod gg;
	public static Color SHOW_COL = new Color (1, 1, 1, 1);
	public static Color HIDE_COL = new Color (1, 1, 1, 0);
	public enum KillMethod : int { NONE, LEVEL_SPRITE_POOL, DESTROY_OBJ }
	public bool active;
	public GameObject gameObject;
	public SpriteRenderer renderer;
	public Vector3 vec;
	public KillMethod killMethod;
	
	public Transform transform;
	public Animator animator;
	public Vector3 v;
	// when Gfx and DepthSorter are separate components this is under the Draw class
	public DepthSorter ds;
	
	/// <summary>
	/// Static scratch vector shared by every Gfx, only valid within one call.
	/// </summary>
	protected static Vector3 objPos;
	public Gfx next;
	public int gfxNum;
	public static int gfxCount;

	public Gfx (SpriteRenderer r = null)
	{
		if(r!=null)
		{
			renderer = r;
			gameObject = r.gameObject;
			transform = r.transform;
		}
		killMethod = KillMethod.DESTROY_OBJ;
		
		gfxNum = ++gfxCount;
	}

	public virtual void Main ()
	{
	}
	
	// usual killmethod in the case of symmetric sprite ltd memory mobiles
	public virtual void Kill (bool pool = true /* set false when killing all at level exit */)
	{
		// NONE does nothing, leaving the object in place.
		switch (killMethod)
		{
		case KillMethod.LEVEL_SPRITE_POOL:			
			gg.DestroySpriteObj (renderer, ds, pool);
			break;
		case KillMethod.DESTROY_OBJ:
			if (ds != null)
				ds.active = false;
			Object.Destroy (gameObject);
			break;
		}
	}

	public void SetPosition (float x, float y, float z = 0f)
	{
		v.x = x;
		v.y = y;
		v.z = z;
		objPos.x = Mathf.Round (x);
		objPos.y = Mathf.Round (y);
		objPos.z = z;
		transform.localPosition = objPos;
	}

	// use different map height to flip our flat map/sprite world into a world where +y is up and -y is down. to be used with MapCreator which is why we have the difference between height and 0 as the new px height
	public void SetPosFromMap(float x, float y, Map map)
	{
		v.x = x;
		v.y = (map.height - y); // flip -y into +y
		objPos.x = Mathf.Round (x);
		objPos.y = Mathf.Round (v.y);
		objPos.z = 0;
		transform.localPosition = objPos;
	}
	
	public void FadeAlpha (float step)
	{
		Color c = renderer.color;
		// Clamped to 0 to 1, so repeated steps saturate.
		float v = c.a + step;
		if (v < 0)
			v = 0;
		if (v > 1)
			v = 1;
		c.a = v;
		renderer.color = c;
	}
}
