/*
 * Moves a sprite along a cubic Bezier curve from start to dest, shaped by two anchor points, once
 * per Main call. Optional start and end delays hold the sprite at the start of the curve before it
 * moves and at its end before it deactivates. x and y are floored to whole units, and z keeps the
 * object's current depth.
 */
using UnityEngine;

public class BezierGfx : Gfx {

    public int startCount, endCount;

    public float t;
    public Vector3 start, dest, startAnchor, destAnchor;
    public float speed;

    public BezierGfx(Vector3 start, Vector3 dest, Vector3 startAnchor, Vector3 destAnchor, float speed, SpriteRenderer renderer, int startDelay = 0, int endDelay = 0) : base() {

        this.start = start;
        this.dest = dest;
        this.startAnchor = startAnchor;
        this.destAnchor = destAnchor;
        this.speed = speed;
        this.renderer = renderer;
        this.gameObject = renderer.gameObject;

        t = 0;
        active = true;

        this.startCount = startDelay;
        this.endCount = endDelay;

        // position start asap
        this.gameObject.transform.localPosition = start;
    }

    public override void Main() {
        if (this.startCount > 0) {
            this.startCount--;
            return;
        }

        // speed is the fraction of the curve covered per call, so 0.1 reaches dest in about ten
        // calls. t is then clamped to 1, and endCount further calls pass before the effect
        // deactivates.
        t += speed;
        if (t > 1) {
            t = 1;
            if (endCount > 0) {
                this.endCount--;
            } else {
                active = false;
            }
        }

        vec = CalculateBezierPoint(start, startAnchor, destAnchor, dest, t);

        Gfx.objPos.x = Mathf.Floor(vec.x);
        Gfx.objPos.y = Mathf.Floor(vec.y);
        Gfx.objPos.z = gameObject.transform.localPosition.z;

        gameObject.transform.localPosition = Gfx.objPos;
    }

    /// <summary>
    /// This is the cubic Bernstein form. t=0 gives p0, t=1 gives p3, and t=0.5 gives (p0 + 3·p1 +
    /// 3·p2 + p3)/8.
    /// </summary>
    public static Vector3 CalculateBezierPoint(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t) {
        float u = 1 - t;
        float tt = t * t;
        float uu = u * u;
        float uuu = uu * u;
        float ttt = tt * t;

        Vector3 p = uuu * p0; //first term 
        p += 3 * uu * t * p1; //second term 
        p += 3 * u * tt * p2; //third term 
        p += ttt * p3; //fourth term 

        return p;
    }
}
