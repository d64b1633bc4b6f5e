using UnityEngine;

namespace RALNEVAN.Generic
{
  /// <summary>
  /// Base of every point of a route (TrafficVehiclePathPoint).
  /// </summary>
  public class GenericPathPoint : MonoBehaviour
  {
  }
}
