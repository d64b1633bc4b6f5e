/*
 * Checks the traffic path system in the scene TrafficScene builds: two paths, MainRoad and
 * SideRoad, their path points, the shared vehicle pools, route choice and when a curve is rebuilt.
 * Most tests go through Started, which resets the host, builds the scene and runs one step so the
 * components set up before anything is checked. Tests that must change settings, or read positions
 * before that first step, call Reset and Build themselves. TrafficScene helpers give vehicle
 * lists, pools, pick counts and the distance from a point to a path's curve, which the assertions
 * compare with a 0.01 tolerance.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using Example;
using RALNEVAN.FTS;
using RALNEVAN.Generic;

namespace Tests
{
  public class TrafficTests
  {
    static TrafficScene.Traffic Started()
    {
      // Reset comes first so nothing from an earlier test is left in the shared scene; the Step is
      // when paths list their points, fill the pools and place vehicles.
      EngineHost.Reset();
      TrafficScene.Traffic t = TrafficScene.Build();
      EngineHost.Step();
      return t;
    }

    /// <summary>
    /// Fails with the vehicle's name when any vehicle on the path is 0.01 or more from that path's
    /// curve.
    /// </summary>
    static void AllOnCurve(TrafficVehiclePath path)
    {
      foreach (GenericTrafficVehicle v in TrafficScene.Vehicles(path))
        Assert.True(TrafficScene.DistanceToCurve(path, v.transform.position) < 0.01f, v.name + " is off the curve");
    }

    [Fact]
    public void PathSetUp_ListsPoints_SharesThePrefabPool_AndSetsDensityVehiclesOnTheCurve()
    {
      TrafficScene.Traffic t = Started();

      // MainRoad has four normal points A0 to A3, and Exit is kept apart as its only special point
      // while still linking back to MainRoad.
      Assert.Equal(4, t.mainRoad.NormalTrafficVehiclePathPointList.Count);
      Assert.Equal(new[] { t.points["Exit"] }, t.mainRoad.SpecialTrafficVehiclePathPointList);
      Assert.Equal(3, t.sideRoad.NormalTrafficVehiclePathPointList.Count);
      Assert.Same(t.mainRoad, t.points["Exit"].linkedPath);
      Assert.Same(t.sideRoad, t.points["B2"].linkedPath);
      // Both paths draw on the same Car and Bus pools, so there are two pools rather than a set
      // per path.
      Assert.Equal(2, TrafficScene.Pools().Count);

      Assert.Equal(3, TrafficScene.Vehicles(t.mainRoad).Count);
      Assert.Equal(2, TrafficScene.Vehicles(t.sideRoad).Count);
      AllOnCurve(t.mainRoad);
      AllOnCurve(t.sideRoad);
      foreach (GenericTrafficVehicle v in TrafficScene.Vehicles(t.sideRoad))
      {
        Assert.StartsWith("Car", v.name);
        Assert.Same(t.sideRoad, v.linkedPath);
      }
      // the curve goes through every normal point
      foreach (TrafficVehiclePathPoint p in t.mainRoad.NormalTrafficVehiclePathPointList)
        Assert.True(TrafficScene.DistanceToCurve(t.mainRoad, p.transform.position) < 0.01f);
    }

    [Fact]
    public void FreeVehicles_AreHandedOutUntilEveryPoolIsDrained_ThenNull()
    {
      TrafficScene.Traffic t = Started();

      // Car pool: 3 (MainRoad) + 2 (SideRoad), Bus pool: 3; 5 are already on the curves.
      List<GenericTrafficVehicle> handed = new List<GenericTrafficVehicle>();
      GenericTrafficVehicle v;
      // Only MainRoad is asked, until the first null. With 8 pooled vehicles and 5 already placed,
      // 3 are left; once they are out SideRoad also gets null, so the pools are shared.
      while ((v = t.mainRoad.GetFreeGenericTrafficVehiclePool(false)) != null)
        handed.Add(v);

      Assert.Equal(3, handed.Count);
      Assert.All(handed, h => Assert.Same(t.mainRoad, h.linkedPath));
      Assert.Null(t.sideRoad.GetFreeGenericTrafficVehiclePool(false));
    }

    [Fact]
    public void RouteChoice_FollowsTheProbabilities_NullWithoutLink_AndPointsRegister()
    {
      TrafficScene.Traffic t = Started();

      // A2 has probability 100, Exit 50: two picks in three go to A2.
      Dictionary<string, int> counts = TrafficScene.CountPicks(t.points["A1"], 3000);
      Assert.Equal(2, counts.Count);
      Assert.InRange(counts["A2"], 1850, 2150);
      Assert.InRange(counts["Exit"], 850, 1150);
      // Exit has one link, so it always picks B0; B2 has no link and returns null.
      Assert.Same(t.points["B0"], t.points["Exit"].GetRandomPathPoint());
      Assert.Null(t.points["B2"].GetRandomPathPoint());

      // 4 normal points and 1 special point on MainRoad, plus 3 on SideRoad, make the 8 registered
      // points.
      Assert.Equal(8, TrafficVehicleHandler.Singleton.TrafficVehiclePathPointList.Count);
    }

    [Fact]
    public void WithoutHandler_EveryPointWarns_AndAChildThatIsNoPointIsWarnedOf()
    {
      EngineHost.Reset();
      // Build(false) leaves the handler out, and console output is captured around the single Step
      // so the warnings logged as the points start can be counted.
      TrafficScene.Build(false);
      StringWriter log = new StringWriter();
      TextWriter console = System.Console.Out;
      System.Console.SetOut(log);
      // finally restores the console even if Step throws, so later tests still write to it.
      try { EngineHost.Step(); }
      finally { System.Console.SetOut(console); }

      string text = log.ToString();
      // Splitting on the message and subtracting one counts how often it appears: once per point,
      // 8 in all.
      Assert.Equal(8, text.Split("There is no TrafficVehicleHandler in the scene!").Length - 1);
      Assert.Contains("Sign is not a TrafficVehiclePathPoint", text);
    }

    [Fact]
    public void MovedPoint_RebuildsTheCurveOnlyAfterTwoSeconds_WithTheVehiclesOnIt()
    {
      TrafficScene.Traffic t = Started();
      Transform a2 = t.points["A2"].transform;

      // This move comes within two seconds of the start, so the curve is not rebuilt and A2 stays
      // about 5 away from it.
      a2.position += new Vector3(0, 0, 5);
      EngineHost.Step();
      Assert.True(TrafficScene.DistanceToCurve(t.mainRoad, a2.position) > 4);

      // Once two seconds have passed, the next move rebuilds the curve through A2's new position
      // and puts the three vehicles back on it.
      EngineHost.Run(2);
      a2.position += new Vector3(0, 0, 5);
      EngineHost.Step();
      Assert.True(TrafficScene.DistanceToCurve(t.mainRoad, a2.position) < 0.01f);
      Assert.Equal(3, TrafficScene.Vehicles(t.mainRoad).Count);
      AllOnCurve(t.mainRoad);
    }

    [Fact]
    public void Pivot_MovesToTheCentroidKeepingPointPositions_AndDestroyingTheLastPathClearsThePools()
    {
      EngineHost.Reset();
      TrafficScene.Traffic t = TrafficScene.Build();
      // A0's world position is read before the first Step, which is when the path's pivot moves.
      Vector3 a0 = t.points["A0"].transform.position;
      // The pivot goes to the mean of the five points: x (0+20+20+0+30)/5 = 14, z (0+0+20+20-10)/5
      // = 6, while each point keeps its world position.
      EngineHost.Step();

      // A0 (0,0,0), A1 (20,0,0), A2 (20,0,20), A3 (0,0,20), Exit (30,0,-10)
      Assert.Equal(new Vector3(14, 0, 6), t.mainRoad.transform.position);
      Assert.Equal(a0, t.points["A0"].transform.position);

      // Destroying SideRoad keeps the pools because MainRoad still uses them; they are emptied
      // only when the last path is gone.
      Object.Destroy(t.sideRoad.gameObject);
      Assert.Equal(2, TrafficScene.Pools().Count);
      Object.Destroy(t.mainRoad.gameObject);
      Assert.Empty(TrafficScene.Pools());
    }

    [Fact]
    public void StepSplinePoints_ResampleTheCurveInEqualSteps()
    {
      EngineHost.Reset();
      TrafficScene.Traffic t = TrafficScene.Build();
      // Set before the first Step so the spline is sampled in steps when it is first built.
      t.mainRoad.useStepSplinePoints = true;
      t.mainRoad.subStepPointsNumber = 10;
      EngineHost.Step();

      List<Vector3> steps = t.mainRoad.GetComponent<TrafficPathSpline>().stepPointList;
      // 10 sub-steps give 11 samples, and the last one equals the first because the curve closes
      // on itself.
      Assert.Equal(11, steps.Count);
      Assert.Equal(steps[0], steps[10]);
      // Each later step length must be within 10% of the first.
      float first = Vector3.Distance(steps[0], steps[1]);
      for (int i = 2; i < steps.Count; i++)
        Assert.InRange(Vector3.Distance(steps[i - 1], steps[i]), first * 0.9f, first * 1.1f);
    }
  }
}
