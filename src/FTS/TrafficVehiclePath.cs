using UnityEngine;
using System.Collections.Generic;
using RALNEVAN.Basics;
using RALNEVAN.Generic;

namespace RALNEVAN.FTS
{
  /// <summary>
  /// Builds the path's point lists from its direct children at Start, registers each prefab with a
  /// pool shared by every path, then adds and builds a spline.
  /// </summary>
  public class TrafficVehiclePath : MonoBehaviour
  {
  
    //Show advanced options, required due to some instructions and code warnings due to the lack of implementation	
    public bool seeExperimentalOptions = false;

    //If we want to instantiate only one car per TrafficVehiclePathPoint it will not work,	it is desabled because it is bugged when enabled.
    private static int PATH_INDEX = 0;
    
    public int                        pathVehicledensity        = 4;

    //Determine if the path is closed or not
    public bool                       closedPath                = true; 

    //Determines if cars are able to go backwards
    public bool                       bidirectional             = false;
    
    public float                      CarsSpeedMultiplier       = 1;

    ///If we recalculate the pivot of the complete path by using the center of the child objects	or it will be on the center of the collider
    public bool                       recalculatePathPivotUsingChildPoints = true; 

    //Prefabs we are going to use for the traffic
    public List<GenericTrafficVehicle>  TrafficVehiclePrefabList = new List<GenericTrafficVehicle>();     
    
    //We will copy the same configuration based on this prefab and create our pool
    private static List<GenericTrafficVehiclePool> GenericTrafficVehiclePoolList = new List<GenericTrafficVehiclePool>(); 

    //Used when we create custom curves, otherwise the traffic will be a bit confuse	
    public bool useStepSplinePoints = false; 
    public int subStepPointsNumber  = 40;

    //If we show points or not
    public bool showDebugStepPoints = false;

    //Determines the quality of the interplacion points
    public float splinePrecission   = 1f; 
    
    //Normal points
    [HideInInspector]
    public List<TrafficVehiclePathPoint> NormalTrafficVehiclePathPointList  = new List<TrafficVehiclePathPoint>();     
    //Special points
    [HideInInspector]
    public List<TrafficVehiclePathPoint> SpecialTrafficVehiclePathPointList = new List<TrafficVehiclePathPoint>();     

    public bool                           useTrafficRoadComponent      = false;     

    private TrafficPathSpline             TrafficPathSpline;

    private void Start()
    {
      // Static, so it counts every path started in the scene; each destroyed path takes one off.
      PATH_INDEX++;

      if (TrafficVehiclePrefabList.Count <= 0)
        Debug.Log("WARNING: There are no traffic vehicle prefabs in this path");

      // Only direct children are scanned; a point nested deeper is neither listed nor linked to
      // this path.
      foreach (Transform child in transform)
      {
        if (child.GetComponent<TrafficVehiclePathPoint>())
        {
          if (child.GetComponent<TrafficVehiclePathPoint>().type == TrafficVehiclePathPoint.cType.normal)
            NormalTrafficVehiclePathPointList.Add(child.GetComponent<TrafficVehiclePathPoint>());

          else if (child.GetComponent<TrafficVehiclePathPoint>().type == TrafficVehiclePathPoint.cType.special)
            SpecialTrafficVehiclePathPointList.Add(child.GetComponent<TrafficVehiclePathPoint>());

          // Every point child gets this path as its owner, whether normal or special.
          child.GetComponent<TrafficVehiclePathPoint>().linkedPath = this;
        }
        else
        {
          Debug.Log("WARNING: " + child.name + " is not a TrafficVehiclePathPoint but it's inside a TrafficVehiclePath " + name);
        }
      }

      if (TrafficVehiclePrefabList.Count > 0)
      {
        //instantiate traffic on this point.
        for (int i = 0; i < TrafficVehiclePrefabList.Count; i++)
        {
          if (TrafficVehiclePrefabList[i])
          {
            bool alreadyExist = false;

            //maybe we have this kind of traffic vehicle into our pool... so we can just use that
            for (int ii = 0; ii < GenericTrafficVehiclePoolList.Count; ii++)
            {
              // The pool list is static, so a prefab already pooled by another path is reused and
              // this path is added to its links instead of getting a second pool.
              if (GenericTrafficVehiclePoolList[ii].basePrefab.Equals(TrafficVehiclePrefabList[i]))
              {
                alreadyExist = true;
                GenericTrafficVehiclePoolList[ii].AddLinkedTrafficVehiclePath(this);
                break;
              }
            }

            if (!alreadyExist)//otherwise we will create it
            {
              GenericTrafficVehiclePool newGenericTrafficVehiclePool = new GenericTrafficVehiclePool(TrafficVehiclePrefabList[i]);

              newGenericTrafficVehiclePool.AddLinkedTrafficVehiclePath(this);

              GenericTrafficVehiclePoolList.Add(newGenericTrafficVehiclePool);
            }
          }
        }
      }
      else
        Debug.Log("WARNING: There are no traffic vehicle prefab list for this TrafficVehiclePath " + name);

      // The spline component is added at runtime, so CreatePathSpline before Start does nothing
      // because the reference is still null.
      TrafficPathSpline = gameObject.AddComponent<TrafficPathSpline>();

      CreatePathSpline(true);
    }

    public void CreatePathSpline(bool firstTime)
    {
      // Only the normal points feed the spline; special points are kept apart in their own list.
      if ( TrafficPathSpline && TrafficPathSpline.Create(firstTime, this, pathVehicledensity, NormalTrafficVehiclePathPointList, "TrafficVehiclePath -> start"))
      {

      }
    }

    /// <summary>
    /// Starts at a far-away sentinel so the first call always finds a different centroid and moves
    /// the pivot.
    /// </summary>
    Vector3 lastCentroid = BasicDefines.TOO_FAR_POSITION;
    public void CalculateCentroid() //if this has never centroid calculated to avoid double center recalculation
    {
      List<Transform> childrenList = new List<Transform>();

      foreach (Transform child in transform)
      {
        if (child.GetComponent<TrafficVehiclePathPoint>())
          childrenList.Add(child);
      }

      Vector3 newCentroid = BasicFunctions.GetCentroid( childrenList); 

      // Exact Vector3 comparison, so any tiny move of a point re-centres the whole path.
      if (!newCentroid.Equals(lastCentroid)) //the path moved
      {
        lastCentroid = newCentroid;

        //move each one of the children
        for (int i = 0; i < childrenList.Count; i++)
          childrenList[i].parent = null;

        transform.position = newCentroid;

        for (int i = 0; i < childrenList.Count; i++)
          childrenList[i].parent = transform;
      }
    }

    private void OnDestroy()
    {
      // The shared pools are cleared only when the last path is destroyed.
      PATH_INDEX--;
      
      //something like clear the pool static value
      if (PATH_INDEX <= 0)
      {
        PATH_INDEX = 0;
        GenericTrafficVehiclePoolList.Clear(); 
      }
    }

    /// <summary>
    /// Fisher-Yates shuffle done in place; the same list is returned. With 3 pools, i=0 swaps with
    /// index 0..2, i=1 with 1..2, i=2 with itself.
    /// </summary>
    public static List<GenericTrafficVehiclePool> ShuffleGenericTrafficVehiclePoolList(List<GenericTrafficVehiclePool> aList)
    {
      System.Random rnd = new System.Random();

      GenericTrafficVehiclePool buffer;
      int size = aList.Count;

      for (int i = 0; i < size; i++)
      {
        // NextDouble is below 1, so randomIndex stays between i and size-1.
        int randomIndex = i + (int)(rnd.NextDouble() * (size - i));
        buffer = aList[randomIndex];
        aList[randomIndex] = aList[i];
        aList[i] = buffer;
      }

      return aList;
    }

    public GenericTrafficVehicle GetFreeGenericTrafficVehiclePool(bool showDebug) //find a GenericTrafficVehicle free
    {      
      // Shuffling first spreads requests over the pools instead of always draining the first pool
      // with a free vehicle.
      GenericTrafficVehiclePoolList = ShuffleGenericTrafficVehiclePoolList(GenericTrafficVehiclePoolList);

      for (int i = 0; i < GenericTrafficVehiclePoolList.Count; i++)
      {
        GenericTrafficVehicle actualGenericTrafficVehicle;

        actualGenericTrafficVehicle = GenericTrafficVehiclePoolList[i].GetFreeGenericTrafficVehiclePool(this, showDebug);

        if (actualGenericTrafficVehicle)
          return actualGenericTrafficVehicle;
      }

      // Null when every pool reports no free vehicle, or when there are no pools.
      return null;
    }

    // Update is called once per frame
    void Update()
    {      
    }
  }
}
