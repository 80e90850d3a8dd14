using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Touch plate behind the game: a drag (pointer down, then up) gives the direction of its longer
/// axis in swipe, which Player.CheckInput reads; one swipe makes one move.
/// </summary>
public class SwipePlate : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

    public static Tile.Dir swipe = Tile.Dir.NONE;

    Vector2 downPos;
    bool stepped;

    public void OnPointerDown (PointerEventData p) {
        downPos = p.position;
    }

    public void OnPointerUp (PointerEventData p) {
        Vector2 d = p.position - downPos;

        // screen y grows upward
        if (Mathf.Abs(d.x) > Mathf.Abs(d.y)) {
            swipe = d.x > 0 ? Tile.Dir.RIGHT : Tile.Dir.LEFT;
        } else if (d.y != 0) {
            swipe = d.y > 0 ? Tile.Dir.UP : Tile.Dir.DOWN;
        }
        stepped = false;
    }

    // pointer events come in Update, after the frame's fixed steps
    void FixedUpdate () {
        stepped = true;
    }

    // the swipe has been read by a fixed step's input check
    void LateUpdate () {
        if (stepped) {
            swipe = Tile.Dir.NONE;
        }
    }
}
