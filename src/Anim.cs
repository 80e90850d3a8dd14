/*
 * Plays frame-based sprite animations on one SpriteRenderer. Named AnimScene entries hold sprite
 * arrays plus optional per-frame scale and rotation (Trans), and SetScene switches between them.
 * Each Tick first runs down any start or hide delay, then draws the current sprite and transform
 * and advances a float frame counter by the step passed in. When a scene runs past its end it
 * holds, jumps to its segue, loops or deactivates, and can return its sprite object through the
 * static GameGod reference. GameGod sets that reference at startup, and its anim loop drops anims
 * whose active flag has gone false.
 */
using System.Collections.Generic;
using UnityEngine;

public class Anim {
    /// <summary>
    /// Used only to destroy the sprite object when destroyOnFinish is set. GameGod.Start assigns
    /// it, so it must run before any such anim finishes.
    /// </summary>
    public static GameGod gg;

    public static Vector3 defaultScale = new Vector3(1, 1, 1);
    public static Quaternion defaultRotation = Quaternion.identity;

    public bool active; // false to prune

    /// <summary>
    /// Tick truncates this to pick the sprite, so a step of 0.5 shows each frame for two ticks.
    /// </summary>
    public float frame; // float lets us adjust sweep without glitching advancer

    //
    // anim frame sprites, target sprite-obj no root container, target transform
    //

    // renderer-based anim
    public SpriteRenderer renderer;
    public DepthSorter depthSorter;
    public Transform transform;
    /// <summary>
    /// While set, its scale and rotation replace the scene's per-frame transforms on every tick
    /// until the next SetScene.
    /// </summary>
    public Trans overrideTrans;

    //
    // current frames, scale, rotation
    //
    public AnimScene scene;
    /// <summary>
    /// SetScene applies this rotation only when the scene has neither an override nor per-frame
    /// transforms.
    /// </summary>
    public Quaternion rotation;

    //
    // init and default scene names
    //
    public string name;
    public string tag;
    /// <summary>
    /// Counted down by the step on each Tick. With a step of 1, a delay of 3 skips three ticks
    /// before frame zero is drawn.
    /// </summary>
    public float sceneDelay;
    public bool destroyOnFinish;
    public bool destroyAnimOnFinish;
    /// <summary>
    /// While this is positive the renderer's alpha is held at zero. The tick on which it reaches
    /// zero restores full opacity and draws the frame.
    /// </summary>
    public float hideDelay;

    public Dictionary<string, AnimScene> scenes;

    public const float STEPS = 30f;
    public const float INV_STEPS = 1f/STEPS;

    // pass in root or child object as renderer, optionally with a starting scene
    public Anim(SpriteRenderer renderer, DepthSorter depthSorter = null, Dictionary<string, AnimScene> scenes = null, string sceneSet = null) {
        // mark active - inactive anims get removed from queue
        this.active = true;
        this.renderer = renderer;
        this.depthSorter = depthSorter;
        this.scenes = scenes;

        rotation = Anim.defaultRotation;
        // Scale and rotation are written to the renderer's own transform, so passing a child
        // renderer leaves its parent untouched.
        transform = renderer.transform;
        
        // A starting scene is applied only when a dictionary is supplied. With no dictionary an
        // empty one is created and sceneSet is ignored.
        if (scenes == null) {
            this.scenes = new Dictionary<string, AnimScene>();
        } else if (sceneSet != null) {
            SetScene(sceneSet);
        }
    }

    public void AddScene(string name, AnimScene scene) {
        scenes[name] = scene;
    }

    /// <summary>
    /// Both keys then refer to the same AnimScene instance, so changing it through one key affects
    /// the other.
    /// </summary>
    public void AddNewSceneKey(string newKey, string oldKey) {
        scenes[newKey] = scenes[oldKey];
    }

    public void SetScene(string name, bool supersede = false, string tag = "", Trans overrideTrans = null) {
        // Asking for the current scene again does nothing unless supersede is set, so repeated
        // calls don't restart it from frame zero. An inactive anim never changes scene.
        if (! active || (! supersede && name == this.name)) {
            return; // already set
        }
            
        if (! scenes.ContainsKey(name)) {
            Debug.Log("no scene named: " + name);
        }

        this.overrideTrans = overrideTrans;

        scene = scenes[name];
        this.name = name;

        // An explicit tag replaces the scene's default tag.
        if (tag == string.Empty) {
            this.tag = scene.tag;
        } else {
            this.tag = tag;
        }

        // Every scene change restarts at frame zero and draws that frame at once, so the new
        // sprite appears before the next Tick.
        frame = 0f;

        var intFrame = (int)frame;

        var spriteFrame = scene.frames[intFrame];
        // A null sprite entry leaves the previous sprite showing.
        if (spriteFrame != null) {
            renderer.sprite = spriteFrame;
        }

        if (overrideTrans != null) {
            transform.localScale = overrideTrans.localScale;
            transform.localRotation = overrideTrans.localRotation;
        } else if (scene.transFrames != null) {
            // Only keyed frames change the transform. If frame zero has no entry, the scale and
            // rotation from the previous scene stay in place.
            if (scene.transFrames.ContainsKey(intFrame)) {
                var trans = scene.transFrames[intFrame];

                transform.localScale = trans.localScale;
                transform.localRotation = trans.localRotation;
            }
        } else {
            // A scene with no per-frame transforms resets to unit scale and the anim's rotation.
            transform.localScale = Anim.defaultScale;
            transform.localRotation = rotation;
        }
    }

    // tell monster or ret thing to wait before starting anims
    public void DelayScene(int delay, string name, bool supersede = false, string tag = "", Trans overrideTrans = null) {
        // The sprite is blanked after SetScene has drawn frame zero, so nothing shows until the
        // delay has run out.
        SetScene(name, supersede, tag, overrideTrans);
        this.renderer.sprite = Lib.inst.blank;
        this.sceneDelay = delay;
    }

    public void Tick(float step) {
        // startup delay
        if (sceneDelay > 0) {
            // This returns without advancing frame, so the scene starts from frame zero once the
            // delay is over.
            sceneDelay -= step;
            return;
        }

        if (hideDelay > 0) {
            hideDelay -= step;
            if (hideDelay <= 0) {
                renderer.color = new Color(1, 1, 1, 1);
            } else {
                // display nothing
                renderer.color = new Color(1, 1, 1, 0);
                return;
            }
        }

        // check scene finish
        if (frame >= scene.frames.Length) {
            // Here frame has passed the last index. A scene with one frame just holds: it returns
            // on every tick and never deactivates.
            if (scene.frames.Length <= 1) {
                // stop singles in view
                return;
            // has segue?
            } else if (scene.segue != null) {
                // The segue starts at frame zero and keeps the current tag and override.
                SetScene(scene.segue, false, this.tag, this.overrideTrans);

            // loop
            } else if (scene.loop) {
                // Subtracting rather than zeroing carries the fraction over. With 4 frames and
                // frame 4.5, play resumes at 0.5.
                frame -= scene.frames.Length;

            // deactvate
            } else {
                // A scene that neither segues nor loops freezes on its last drawn sprite unless a
                // destroy flag ends the anim. destroyOnFinish also hands the renderer to
                // GameGod.DestroySpriteObj.
                if (destroyOnFinish) {
                    gg.DestroySpriteObj(renderer, depthSorter);
                    this.active = false;
                } else if (destroyAnimOnFinish) {
                    this.active = false;
                }
                
                return;
            }
        }

        var spriteFrame = scene.frames[(int)frame];
        if (spriteFrame != null) {
            // display if non-null
            renderer.sprite = spriteFrame;
        }

        // override takes precedence over scene trans
        if (overrideTrans != null) {
            transform.localScale = overrideTrans.localScale;
            transform.localRotation = overrideTrans.localRotation;
        } else if (scene.transFrames != null && scene.transFrames.ContainsKey((int)frame)) {
            // Here, as in SetScene, only keyed frames change scale and rotation.
            var trans = scene.transFrames[(int)frame];
            transform.localScale = trans.localScale;
            transform.localRotation = trans.localRotation;
        }

        // The step is added after drawing, so each tick draws the frame reached on the previous
        // tick.
        frame += step;
    }
}

/// <summary>
/// Holds a local rotation and scale for an anim's transform. The parameterless form gives identity
/// rotation and unit scale.
/// </summary>
public class Trans
{
	public Quaternion localRotation;
	public Vector3 localScale;

    public Trans(Quaternion q, Vector3 v) {
        localRotation = q;
        localScale = v;
    }

    public Trans() :
        this(Quaternion.identity, new Vector3(1, 1, 1))
    {
    }
}

//
// collection of anim frames to create an animation
//
public class AnimScene {
    /// <summary>
    /// Played in order. A null entry keeps the previous sprite on screen.
    /// </summary>
    public Sprite[] frames;
    /// <summary>
    /// Keyed by frame index. Only the listed frames change scale and rotation.
    /// </summary>
    public Dictionary<int, Trans> transFrames;
    public bool loop;
    /// <summary>
    /// Anim.Tick checks this before loop, so a scene with a segue never loops.
    /// </summary>
    public string segue; // next default anim
    public string tag;

    public AnimScene(
        Sprite[] frames,
        bool loop = true,
        Dictionary<int, Trans> transFrames = null,
        string segue = null, string tag = ""
    ) {
        this.frames = frames;
        this.loop = loop;
        this.transFrames = transFrames;
        this.segue = segue;
        this.tag = tag;
    }

    // allow lists to be passed in
    public AnimScene(List<Sprite> frames,
        bool loop = true,
        Dictionary<int, Trans> transFrames = null,
        string segue = null, string tag = ""
    ) : this(frames.ToArray(), loop, transFrames, segue, tag)
    {
    }

    // alow non-array single frame
    public AnimScene(Sprite frame,
        bool loop = true,
        Dictionary<int, Trans> transFrames = null,
        string segue = null, string tag = ""
    ) : this(new Sprite[] {frame}, loop, transFrames, segue, tag)
    {
    }
}
