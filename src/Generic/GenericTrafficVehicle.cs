using UnityEngine;
using RALNEVAN.FTS;

namespace RALNEVAN.Generic
{
  /// <summary>
  /// A traffic vehicle prefab; its pool copies it and hands the copies to the paths.
  /// </summary>
  public class GenericTrafficVehicle : MonoBehaviour
  {
    //The path that holds this vehicle, null while it is free in its pool
    [HideInInspector]
    public TrafficVehiclePath linkedPath;
  }
}
