/*
 * Flings a sprite with damped ground velocity while a separate height offset bounces under
 * gravity, for a set number of Main calls. During the last calls the renderer flickers, and the
 * effect deactivates when the count reaches zero. z follows the ground y, not the bounce height.
 */
using UnityEngine;

public class BounceGfx : Gfx {
    public float bounce;
    public float gravity;
    public Vector3 speed;
    public Vector3 damping;
    public int count;

    float bounceY;

    public BounceGfx(SpriteRenderer renderer, Vector3 pos, Vector3 speed, Vector3 damping, float bounce, float gravity, int delay) : base() {
        this.renderer = renderer;
        this.gameObject = renderer.gameObject;

        this.vec = pos;
        this.speed = speed;
        this.bounce = bounce;
        this.gravity = gravity;
        this.damping = damping;

        this.count = delay;
        this.active = true;

        Gfx.objPos = new Vector3();
        bounceY = 0f;
    }

    public override void Main() {
        this.count--;

        // flicker before end
        if (count < 10) {
            // Odd counts hide the renderer, so it blinks on alternate calls.
            renderer.enabled = (count & 1) == 0;
        }

        if (this.count == 0) {
            this.active = false;
        }

        speed.x *= damping.x;
        speed.y *= damping.y;

        vec += speed;

        bounce *= damping.y;
        // The vertical speed is damped, then gravity is added, and the result moves the height
        // offset. If the height drops below zero it is clamped to ground and the speed is
        // reversed.
        bounce += gravity;
        bounceY += bounce;
        if (bounceY < 0) {
            bounceY = 0;
            bounce = -bounce;
        }
        

        Gfx.objPos.x = Mathf.Floor(vec.x);
        Gfx.objPos.y = Mathf.Floor(vec.y + bounceY);
        Gfx.objPos.z = vec.y * 0.001f;

        gameObject.transform.localPosition = Gfx.objPos;
        
    }
} // class
