/*
 * Forwards Unity pointer-down and pointer-up events on this object to optional parameterless
 * callbacks, skipping whichever is unset.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class ButtonEvents : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
  public delegate void Call();
  public Call onDown;
  public Call onUp;
  public void OnPointerDown (PointerEventData p)
  {
    if( onDown != null ) onDown();
  }
  public void OnPointerUp (PointerEventData p)
  {
    if( onUp != null ) onUp();
  }
}
