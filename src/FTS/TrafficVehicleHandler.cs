using UnityEngine;
using System.Collections.Generic;

namespace RALNEVAN.FTS
{
  /// <summary>
  /// One per scene: every TrafficVehiclePathPoint registers itself here in its Start.
  /// </summary>
  public class TrafficVehicleHandler : MonoBehaviour
  {
    public static TrafficVehicleHandler Singleton;

    [HideInInspector]
    public List<TrafficVehiclePathPoint> TrafficVehiclePathPointList = new List<TrafficVehiclePathPoint>();

    void Awake()
    {
      Singleton = this;
    }
  }
}
