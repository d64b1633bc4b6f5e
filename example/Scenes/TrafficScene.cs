/*
 * Builds two traffic paths from bare GameObjects and drives TrafficVehiclePath,
 * TrafficVehiclePathPoint and TrafficPathSpline through set-up, vehicle pooling, weighted route
 * choice, point moves, pivot placement and teardown, printing what each step shows. Build creates
 * the paths inactive, adds points as children, links them, and only then activates both. Run steps
 * the host and reads state through public lists, using reflection for the private static pool
 * list. DistanceToCurve measures positions against the spline's step points and CountPicks tallies
 * route picks, so the printed numbers can be checked by eye.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using RALNEVAN.FTS;
using RALNEVAN.Generic;

namespace Example
{
  /// <summary>
  /// Traffic: two paths, a shared vehicle prefab, route choice, a moved point and the path pivot.
  /// </summary>
  public static class TrafficScene
  {
    /// <summary>
    /// Handles Run needs: both paths, both prefabs, and every point by name.
    /// </summary>
    public class Traffic
    {
      public TrafficVehiclePath mainRoad, sideRoad;
      public GenericTrafficVehicle carPrefab, busPrefab;
      // mainRoad's points A0..A3 (normal) and exit (special); sideRoad's B0..B2 (normal)
      public Dictionary<string, TrafficVehiclePathPoint> points = new Dictionary<string, TrafficVehiclePathPoint>();
    }

    /// <summary>
    /// The two paths start inactive so the point links are set before the points' Awake; the
    /// first Step starts them. mainRoad: closed square, 3 vehicles of car and bus, an exit point
    /// and a child that is no point. sideRoad: open, 2 cars (the car prefab is shared).
    /// A1 leads to A2 (probability 100) or to the exit (50); the exit leads to B0; B2 leads nowhere.
    /// </summary>
    public static Traffic Build(bool withHandler = true)
    {
      Traffic t = new Traffic();

      // Run's last step calls Build(false) to show each point's warning when no
      // TrafficVehicleHandler exists.
      if (withHandler)
        new GameObject("TrafficVehicleHandler").AddComponent<TrafficVehicleHandler>();

      // The Car prefab goes on both paths' lists, so both paths use one shared prefab.
      t.carPrefab = Prefab("Car");
      t.busPrefab = Prefab("Bus");

      // MainRoad's own transform starts at (100, 0, 100), away from its points, so Run's pivot
      // print can show whether Start moved it.
      t.mainRoad = Path("MainRoad", new Vector3(100, 0, 100), true, 3, t.carPrefab, t.busPrefab);
      Point(t, t.mainRoad, "A0", new Vector3(0, 0, 0));
      Point(t, t.mainRoad, "A1", new Vector3(20, 0, 0));
      Point(t, t.mainRoad, "A2", new Vector3(20, 0, 20));
      Point(t, t.mainRoad, "A3", new Vector3(0, 0, 20));
      // Exit is the only special point; its type is set after Point returns, while the path is
      // still inactive.
      Point(t, t.mainRoad, "Exit", new Vector3(30, 0, -10)).type = TrafficVehiclePathPoint.cType.special;
      // A plain child with no point component, mixed in among MainRoad's point children.
      new GameObject("Sign").transform.parent = t.mainRoad.transform;

      t.sideRoad = Path("SideRoad", Vector3.zero, false, 2, t.carPrefab);
      Point(t, t.sideRoad, "B0", new Vector3(40, 0, 0));
      Point(t, t.sideRoad, "B1", new Vector3(50, 0, 10));
      Point(t, t.sideRoad, "B2", new Vector3(60, 0, 0));

      // Only Exit's probability is set here; A1's route to A2 uses whatever probability A2 already
      // carries.
      t.points["Exit"].probability = 50;
      // A1 gets two ways on: A2 as its normal link and Exit in its special list. Exit then
      // continues on SideRoad at B0, joining the two paths.
      t.points["A1"].LinkedNormalPathPoint = t.points["A2"];
      t.points["A1"].LinkedSpecialTrafficVehiclePathPointList.Add(t.points["Exit"]);
      t.points["Exit"].LinkedNormalPathPoint = t.points["B0"];

      // Activating only now means the points' Awake and the paths' start-up see the links and
      // types set above.
      t.mainRoad.gameObject.SetActive(true);
      t.sideRoad.gameObject.SetActive(true);
      return t;
    }

    /// <summary>
    /// A root with a GenericTrafficVehicle, registered with the host as a prefab for the paths'
    /// vehicle lists.
    /// </summary>
    static GenericTrafficVehicle Prefab(string name)
    {
      GameObject go = new GameObject(name);
      GenericTrafficVehicle vehicle = go.AddComponent<GenericTrafficVehicle>();
      EngineHost.MakePrefab(go);
      return vehicle;
    }

    /// <summary>
    /// An inactive path with its closed flag, vehicle density and prefab list; params lets SideRoad
    /// pass only the car.
    /// </summary>
    static TrafficVehiclePath Path(string name, Vector3 position, bool closed, int density, params GenericTrafficVehicle[] prefabs)
    {
      GameObject go = new GameObject(name);
      go.SetActive(false);
      go.transform.position = position;
      TrafficVehiclePath path = go.AddComponent<TrafficVehiclePath>();
      path.closedPath = closed;
      path.pathVehicledensity = density;
      path.TrafficVehiclePrefabList.AddRange(prefabs);
      return path;
    }

    // Point at a world position, under its (still inactive) path
    static TrafficVehiclePathPoint Point(Traffic t, TrafficVehiclePath path, string name, Vector3 position)
    {
      GameObject go = new GameObject(name);
      // Parent first, then world position, so the coordinates passed are world ones whatever the
      // path's position: under MainRoad at (100, 0, 100), A1 still sits at (20, 0, 0).
      go.transform.parent = path.transform;
      go.transform.position = position;
      // Registers the point under its name; a repeated name would replace the earlier entry.
      return t.points[name] = go.AddComponent<TrafficVehiclePathPoint>();
    }

    /// <summary>The shared static pool list of TrafficVehiclePath (private in the project).</summary>
    public static IList Pools()
    {
      // GetValue(null) because the field is static; the cast needs the field's list to implement
      // IList.
      return (IList)typeof(TrafficVehiclePath).GetField("GenericTrafficVehiclePoolList", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
    }

    public static List<GenericTrafficVehicle> Vehicles(TrafficVehiclePath path)
    {
      // The vehicle list lives on the path's TrafficPathSpline, not on the path component.
      return path.GetComponent<TrafficPathSpline>().trafficVehicleList;
    }

    /// <summary>Distance from p to the nearest segment of the path's curve.</summary>
    public static float DistanceToCurve(TrafficVehiclePath path, Vector3 p)
    {
      List<Vector3> steps = path.GetComponent<TrafficPathSpline>().stepPointList;
      float best = float.MaxValue;
      // Treats each consecutive pair of step points as a straight segment; with fewer than two
      // steps the loop never runs and float.MaxValue is returned.
      for (int i = 1; i < steps.Count; i++)
      {
        Vector3 a = steps[i - 1], ab = steps[i] - a;
        // k is p's projection along ab as a fraction, clamped to the segment, and a zero-length
        // segment uses its start. With a = (0,0,0) and b = (10,0,0), p = (5,0,3) gives k 0.5 and
        // distance 3, while p = (−2,0,0) clamps to k 0 and gives 2.
        float k = ab.sqrMagnitude > 0 ? Mathf.Clamp01(Vector3.Dot(p - a, ab) / ab.sqrMagnitude) : 0;
        best = Mathf.Min(best, Vector3.Distance(p, a + ab * k));
      }
      return best;
    }

    /// <summary>How many times each point comes out of point.GetRandomPathPoint() in `times` picks.</summary>
    public static Dictionary<string, int> CountPicks(TrafficVehiclePathPoint point, int times)
    {
      Dictionary<string, int> counts = new Dictionary<string, int>();
      for (int i = 0; i < times; i++)
      {
        TrafficVehiclePathPoint next = point.GetRandomPathPoint();
        // A null pick is counted under "null", so an unlinked point shows up in the tally instead
        // of throwing.
        string key = next ? next.name : "null";
        counts[key] = counts.TryGetValue(key, out int n) ? n + 1 : 1;
      }
      return counts;
    }

    static void Print(string text)
    {
      System.Console.WriteLine(text);
    }

    static void PrintVehicles(TrafficVehiclePath path)
    {
      foreach (GenericTrafficVehicle v in Vehicles(path))
        Print("    " + v.name + " at " + v.transform.position + ", off the curve by " + DistanceToCurve(path, v.transform.position).ToString("F3"));
    }

    public static void Run()
    {
      EngineHost.Reset();
      Traffic t = Build();

      Print("1. Path set-up (first frame: the paths' Start)");
      Vector3 pivotBefore = t.mainRoad.transform.position;
      // The first Step runs the paths' Start; the pivot is sampled before and after it.
      EngineHost.Step();
      Vector3 pivotAfterStart = t.mainRoad.transform.position;
      Print("  MainRoad: " + t.mainRoad.NormalTrafficVehiclePathPointList.Count + " normal, " + t.mainRoad.SpecialTrafficVehiclePathPointList.Count + " special points; SideRoad: " + t.sideRoad.NormalTrafficVehiclePathPointList.Count + " normal");
      Print("  Exit's path: " + t.points["Exit"].linkedPath.name + ", B1's path: " + t.points["B1"].linkedPath.name);
      Print("  pools: " + Pools().Count + " (Car shared by both paths, Bus)");
      Print("  MainRoad vehicles (" + Vehicles(t.mainRoad).Count + "):");
      PrintVehicles(t.mainRoad);
      Print("  SideRoad vehicles (" + Vehicles(t.sideRoad).Count + "):");
      PrintVehicles(t.sideRoad);

      Print("2. Free vehicles");
      int handed = 0;
      // Counts how many more vehicles MainRoad hands out; the loop ends only at the first null.
      while (t.mainRoad.GetFreeGenericTrafficVehiclePool(false))
        handed++;
      // SideRoad is asked once, after MainRoad has run dry, to show whether it still gets a
      // vehicle.
      Print("  MainRoad got " + handed + " more free vehicles, then null; SideRoad then gets " + (t.sideRoad.GetFreeGenericTrafficVehiclePool(false) ? "one" : "null"));

      Print("3. Route choice");
      Print("  points registered in TrafficVehicleHandler: " + TrafficVehicleHandler.Singleton.TrafficVehiclePathPointList.Count);
      // 3000 picks from A1, which chooses between A2 and Exit.
      foreach (KeyValuePair<string, int> pick in CountPicks(t.points["A1"], 3000))
        Print("  A1 -> " + pick.Key + ": " + pick.Value + " of 3000");
      // Exit's pick is printed by name, with no null check, so this line expects its link to B0;
      // B2 has no link and prints null.
      Print("  Exit -> " + t.points["Exit"].GetRandomPathPoint().name + ", B2 (no link) -> " + (t.points["B2"].GetRandomPathPoint() == null ? "null" : "?"));

      Print("4. Moved point");
      // A 1 m move inside the first 2 s, then one Step; the curve is measured against A2 to see
      // whether it was rebuilt.
      t.points["A2"].transform.position += new Vector3(0, 0, 1);
      EngineHost.Step();
      Print("  A2 moved within the first 2 s: A2 off the curve by " + DistanceToCurve(t.mainRoad, t.points["A2"].transform.position).ToString("F2") + " (no rebuild)");
      EngineHost.Run(2);
      // After 2 s have passed, a 10 m move to compare with the early one.
      t.points["A2"].transform.position += new Vector3(0, 0, 10);
      EngineHost.Step();
      Print("  A2 moved to " + t.points["A2"].transform.position + " after 2 s: A2 off the curve by " + DistanceToCurve(t.mainRoad, t.points["A2"].transform.position).ToString("F2"));
      PrintVehicles(t.mainRoad);

      Print("5. Pivot");
      // For the five points Build places, the centroid is (14, 0, 6): x = (0+20+20+0+30)/5, z =
      // (0+0+20+20−10)/5. A0 is printed to show the points keep their world positions.
      Print("  MainRoad pivot (centroid of its 5 points): " + pivotBefore + " before Start, " + pivotAfterStart + " after it, " + t.mainRoad.transform.position + " after A2 moved; A0 still at " + t.points["A0"].transform.position);

      // Destroying the paths one at a time and counting the pools shows when the shared static
      // list empties.
      Object.Destroy(t.sideRoad.gameObject);
      Print("  SideRoad destroyed: pools " + Pools().Count);
      Object.Destroy(t.mainRoad.gameObject);
      Print("  MainRoad destroyed too: pools " + Pools().Count);

      // A fresh host with no TrafficVehicleHandler; the next Step runs the points' Start.
      EngineHost.Reset();
      Build(false);
      Print("  Without a TrafficVehicleHandler each point warns at its Start:");
      EngineHost.Step();
    }
  }
}
