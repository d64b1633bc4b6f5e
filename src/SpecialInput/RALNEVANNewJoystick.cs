using UnityEngine;

namespace RALNEVAN.SpecialInput
{
  /// <summary>
  /// On-screen joystick: a pointer pressed within radius pixels of its centre drags it, giving
  /// JoystickInput (each axis -1..1) until it is let go. A touch is followed by its fingerId, so
  /// other fingers elsewhere do not move it; the mouse counts only when there are no touches.
  /// </summary>
  public class RALNEVANNewJoystick : MonoBehaviour
  {
    public static RALNEVANNewJoystick Singleton;

    public float radius = 100.0f;

    const int MOUSE = -1;

    Vector2 joystickInput = Vector2.zero;
    bool held;
    int heldFinger = MOUSE;

    public Vector2 JoystickInput
    {
      get
      {
        return joystickInput;
      }
    }

    void Awake()
    {
      Singleton = this;
    }

    void Update()
    {
      bool found = false;
      Vector2 offset = Vector2.zero;
      if (Input.touchCount > 0)
      {
        for (int k = 0; k < Input.touchCount && !found; k++)
        {
          Touch touch = Input.GetTouch(k);
          offset = (touch.position - (Vector2)transform.position) / radius;
          found = held ? touch.fingerId == heldFinger : offset.magnitude <= 1.0f;
          if (found)
            heldFinger = touch.fingerId;
        }
      }
      else if (Input.GetMouseButton(0))
      {
        offset = ((Vector2)Input.mousePosition - (Vector2)transform.position) / radius;
        found = held ? heldFinger == MOUSE : offset.magnitude <= 1.0f;
        if (found)
          heldFinger = MOUSE;
      }
      held = found;

      if (held)
        joystickInput = new Vector2(Mathf.Clamp(offset.x, -1.0f, 1.0f), Mathf.Clamp(offset.y, -1.0f, 1.0f));
      else
        joystickInput = Vector2.zero;
    }
  }
}
