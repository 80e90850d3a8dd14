using UnityEngine;

/// <summary>
/// Moves a GameObject along an easing curve over a fixed number of frames, snapping to whole
/// pixels.
/// </summary>
public class EaseGfx : Gfx
{
	public Vector3 start;
	public Vector3 dest;
	public float t;
	public float steps;
	public Ease ease;
	
	/// <summary>
	/// Standard easing signature: time, start value, change and duration.
	/// </summary>
	public delegate double Ease (double t, double b, double c, double d);
	
	public EaseGfx ()
	{
	}
	
	public EaseGfx (Vector3 dest, Ease ease, int frames)
	{
		// No object yet to start from, so the move starts from vec.
		SetMove (vec, dest, ease, frames);
	}

	public EaseGfx (GameObject gameObject, Vector3 dest, Ease ease, int frames)
	{
		this.gameObject = gameObject;
		SetMove (dest, ease, frames);
		active = true;
	}

	public EaseGfx (SpriteRenderer renderer, Vector3 dest, Ease ease, int frames)
	{
		this.renderer = renderer;
		gameObject = renderer.gameObject;
		SetMove (dest, ease, frames);
		active = true;
	}

	public EaseGfx (Vector3 start, Vector3 dest, Ease ease, int frames)
	{
		SetMove (start, dest, ease, frames);
	}

	public EaseGfx (GameObject gameObject, Vector3 start, Vector3 dest, Ease ease, int frames)
	{
		this.gameObject = gameObject;
		SetMove (start, dest, ease, frames);
		active = true;
	}

	public EaseGfx (SpriteRenderer renderer, Vector3 start, Vector3 dest, Ease ease, int frames)
	{
		this.renderer = renderer;
		gameObject = renderer.gameObject;
		SetMove (start, dest, ease, frames);
		active = true;
	}

	/// <summary>
	/// Starts from the object's current position, so gameObject must be set first.
	/// </summary>
	public void SetMove (Vector3 dest, Ease ease, int frames)
	{
		this.dest = dest;
		this.ease = ease;
		start = vec = gameObject.transform.localPosition; // for translate
		steps = frames;
		t = 0;
	}
	
	public void SetMove (Vector3 start, Vector3 dest, Ease ease, int frames)
	{
		this.start = start;
		this.dest = dest;
		this.ease = ease;
		vec = start; // for translate
		steps = frames;
		t = 0;
	}

	public override void Main ()
	{
		if (UpdateMove())
			active = false;
	}

	public bool UpdateMove ()
	{
		// no active check since we might still be departing before popping in
		if (t >= steps)
			return true;
		t++;
		
		// Axes that do not move are left untouched, so vec keeps its earlier value there.
		if (start.x != dest.x)
			vec.x = (float)ease (t, start.x, (dest.x - start.x), steps); // translate

		if (start.y != dest.y)
			vec.y = (float)ease (t, start.y, (dest.y - start.y), steps); // translate
		
		// got to be careful about not to use the z !
		objPos.x = Mathf.Round (vec.x);
		objPos.y = Mathf.Round (vec.y);
		objPos.z = gameObject.transform.localPosition.z;
		gameObject.transform.localPosition = objPos;
	
		// Returns true on the last frame; zero frames ends at once without moving.
		return t >= steps; // done move - whether or not we ended here ! need to indicate to the gamegod that the sprite is still on the board !
	}

	public void Finish ()
	{
		// Runs one final step so the object lands exactly on dest.
		t = steps - 1;			
		UpdateMove ();
		active = false;
	}
}
