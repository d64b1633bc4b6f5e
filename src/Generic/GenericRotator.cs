using UnityEngine;

namespace RALNEVAN.Generic
{
  /// <summary>
  /// Spins its transform around its local up axis, faster the higher multipler is (a rotor).
  /// </summary>
  public class GenericRotator : MonoBehaviour
  {
    const float DEGREES_PER_SECOND = 100.0f;

    public float multipler;

    void Update()
    {
      transform.Rotate(0, multipler * DEGREES_PER_SECOND * Time.deltaTime, 0);
    }
  }
}
