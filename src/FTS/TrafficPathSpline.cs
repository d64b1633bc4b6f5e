using UnityEngine;
using System.Collections.Generic;
using RALNEVAN.Generic;

namespace RALNEVAN.FTS
{
  /// <summary>
  /// The path's curve: a Catmull-Rom spline through its normal points, kept as world step points.
  /// The first build takes the path's vehicles and spaces them along it; later builds (a point was
  /// moved) put them back on the new curve at the same share of its length.
  /// </summary>
  public class TrafficPathSpline : MonoBehaviour
  {
    //Step points of the curve in world space; on a closed path the last one is the first again
    [HideInInspector]
    public List<Vector3> stepPointList = new List<Vector3>();

    //Length of the curve from its start up to each step point
    private List<float> stepDistanceList = new List<float>();

    //The path's vehicles and where each one stands, as a share (0..1) of the curve's length
    [HideInInspector]
    public List<GenericTrafficVehicle> trafficVehicleList = new List<GenericTrafficVehicle>();
    private List<float> trafficVehicleShareList = new List<float>();

    public bool Create(bool firstTime, TrafficVehiclePath path, int density, List<TrafficVehiclePathPoint> points, string zone)
    {
      if (path.recalculatePathPivotUsingChildPoints)
        path.CalculateCentroid();

      if (points.Count < 2)
      {
        Debug.Log("WARNING: " + path.name + " needs at least two normal points to build its spline (" + zone + ")");
        return false;
      }

      CreateStepPoints(path, points);

      if (firstTime)
      {
        for (int i = 0; i < density; i++)
        {
          GenericTrafficVehicle vehicle = path.GetFreeGenericTrafficVehiclePool(path.showDebugStepPoints);

          if (!vehicle)
          {
            Debug.Log("WARNING: only " + i + " of " + density + " free traffic vehicles for " + path.name);
            break;
          }

          trafficVehicleList.Add(vehicle);
          trafficVehicleShareList.Add((float)i / density);
        }
      }

      float length = stepDistanceList[stepDistanceList.Count - 1];

      for (int i = 0; i < trafficVehicleList.Count; i++)
        PlaceOnCurve(trafficVehicleList[i].transform, trafficVehicleShareList[i] * length);

      return true;
    }

    private void CreateStepPoints(TrafficVehiclePath path, List<TrafficVehiclePathPoint> points)
    {
      stepPointList.Clear();

      int segments = path.closedPath ? points.Count : points.Count - 1;

      for (int s = 0; s < segments; s++)
      {
        Vector3 p0 = GetPointPosition(points, s - 1, path.closedPath);
        Vector3 p1 = GetPointPosition(points, s, path.closedPath);
        Vector3 p2 = GetPointPosition(points, s + 1, path.closedPath);
        Vector3 p3 = GetPointPosition(points, s + 2, path.closedPath);

        //splinePrecission step points per unit of the segment's length, one at least
        int steps = Mathf.Max(1, Mathf.CeilToInt(Vector3.Distance(p1, p2) * path.splinePrecission));

        for (int k = 0; k < steps; k++)
          stepPointList.Add(CatmullRom(p0, p1, p2, p3, (float)k / steps));
      }

      stepPointList.Add(GetPointPosition(points, segments, path.closedPath));

      CalculateDistances();

      //custom curves: the same curve again as subStepPointsNumber steps of equal length
      if (path.useStepSplinePoints)
      {
        float length = stepDistanceList[stepDistanceList.Count - 1];
        List<Vector3> equalStepPointList = new List<Vector3>();

        for (int k = 0; k <= path.subStepPointsNumber; k++)
          equalStepPointList.Add(GetCurvePosition(length * k / path.subStepPointsNumber));

        stepPointList = equalStepPointList;

        CalculateDistances();
      }

      if (path.showDebugStepPoints)
      {
        for (int i = 0; i < stepPointList.Count - 1; i++)
          Debug.DrawLine(stepPointList[i], stepPointList[i + 1], Color.yellow);
      }
    }

    private void CalculateDistances()
    {
      stepDistanceList.Clear();
      stepDistanceList.Add(0);

      for (int i = 1; i < stepPointList.Count; i++)
        stepDistanceList.Add(stepDistanceList[i - 1] + Vector3.Distance(stepPointList[i - 1], stepPointList[i]));
    }

    //A closed path wraps around its points, an open one repeats its end points
    private static Vector3 GetPointPosition(List<TrafficVehiclePathPoint> points, int index, bool closedPath)
    {
      if (closedPath)
        index = (index % points.Count + points.Count) % points.Count;
      else
        index = Mathf.Clamp(index, 0, points.Count - 1);

      return points[index].transform.position;
    }

    private static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
      return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t * t + (3f * p1 - p0 - 3f * p2 + p3) * t * t * t);
    }

    //The step segment that holds this distance along the curve
    private int GetSegmentIndex(float distance)
    {
      int i = 1;

      while (i < stepDistanceList.Count - 1 && stepDistanceList[i] < distance)
        i++;

      return i;
    }

    private Vector3 GetCurvePosition(float distance)
    {
      int i = GetSegmentIndex(distance);
      float segmentLength = stepDistanceList[i] - stepDistanceList[i - 1];

      if (segmentLength <= 0)
        return stepPointList[i];

      return Vector3.Lerp(stepPointList[i - 1], stepPointList[i], (distance - stepDistanceList[i - 1]) / segmentLength);
    }

    private void PlaceOnCurve(Transform vehicle, float distance)
    {
      int i = GetSegmentIndex(distance);

      vehicle.position = GetCurvePosition(distance);

      if (stepPointList[i] != stepPointList[i - 1])
        vehicle.rotation = Quaternion.LookRotation(stepPointList[i] - stepPointList[i - 1]);
    }
  }
}
