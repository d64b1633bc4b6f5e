using UnityEngine;
using System.Collections.Generic;
using RALNEVAN.FTS;

namespace RALNEVAN.Generic
{
  /// <summary>
  /// Copies of one traffic vehicle prefab shared by the paths linked to it: each linked path adds
  /// pathVehicledensity copies, handed out to the linked paths only.
  /// </summary>
  public class GenericTrafficVehiclePool
  {
    public GenericTrafficVehicle basePrefab;

    private List<TrafficVehiclePath> linkedTrafficVehiclePathList = new List<TrafficVehiclePath>();

    private List<GenericTrafficVehicle> trafficVehicleList = new List<GenericTrafficVehicle>();

    public GenericTrafficVehiclePool(GenericTrafficVehicle prefab)
    {
      basePrefab = prefab;
    }

    public void AddLinkedTrafficVehiclePath(TrafficVehiclePath path)
    {
      linkedTrafficVehiclePathList.Add(path);

      //the copies wait hidden until a path takes them
      for (int i = 0; i < path.pathVehicledensity; i++)
      {
        GenericTrafficVehicle newTrafficVehicle = Object.Instantiate(basePrefab);
        newTrafficVehicle.gameObject.SetActive(false);
        trafficVehicleList.Add(newTrafficVehicle);
      }
    }

    public GenericTrafficVehicle GetFreeGenericTrafficVehiclePool(TrafficVehiclePath path, bool showDebug)
    {
      if (!linkedTrafficVehiclePathList.Contains(path))
        return null;

      for (int i = 0; i < trafficVehicleList.Count; i++)
      {
        if (trafficVehicleList[i].linkedPath == null)
        {
          trafficVehicleList[i].linkedPath = path;
          trafficVehicleList[i].gameObject.SetActive(true);

          if (showDebug)
            Debug.Log(trafficVehicleList[i].name + " taken by " + path.name);

          return trafficVehicleList[i];
        }
      }

      if (showDebug)
        Debug.Log("No free " + basePrefab.name + " for " + path.name);

      return null;
    }
  }
}
