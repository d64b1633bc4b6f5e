using UnityEngine;

namespace RALNEVAN.SpecialInput
{
  /// <summary>
  /// On-screen joystick: a pointer pressed within radius pixels of its centre drags it, giving
  /// JoystickInput (each axis -1..1) until it is let go.
  /// </summary>
  public class RALNEVANNewJoystick : MonoBehaviour
  {
    public static RALNEVANNewJoystick Singleton;

    public float radius = 100.0f;

    Vector2 joystickInput = Vector2.zero;
    bool held;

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
      bool pointerDown = Input.touchCount > 0 || Input.GetMouseButton(0);
      Vector2 pointer = Input.touchCount > 0 ? Input.GetTouch(0).position : (Vector2)Input.mousePosition;
      Vector2 offset = (pointer - (Vector2)transform.position) / radius;

      if (!pointerDown)
        held = false;
      else if (!held && offset.magnitude <= 1.0f)
        held = true;

      if (held)
        joystickInput = new Vector2(Mathf.Clamp(offset.x, -1.0f, 1.0f), Mathf.Clamp(offset.y, -1.0f, 1.0f));
      else
        joystickInput = Vector2.zero;
    }
  }
}
