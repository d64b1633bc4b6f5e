using UnityEngine;

namespace RALNEVAN.Generic
{
  /// <summary>
  /// Placed at the bottom of a vehicle: it is on the ground while a collider lies just below it.
  /// </summary>
  public class IsGroundedDetector : MonoBehaviour
  {
    const float GROUND_DISTANCE = 0.5f;

    public bool IsOnGrounded
    {
      get
      {
        return Physics.Raycast(transform.position, Vector3.down, GROUND_DISTANCE);
      }
    }
  }
}
