/*
 * A traffic path point that, in Awake, gathers its linked normal point and its non-null linked
 * special points into one candidate list and sums their probability weights. GetRandomPathPoint
 * then picks one of those candidates by weighted roulette. Start registers the point with
 * TrafficVehicleHandler.Singleton. After a short grace period, Update watches for the point being
 * moved and asks linkedPath, which the owning TrafficVehiclePath sets in its Start, to rebuild its
 * spline.
 */
using UnityEngine;
using System.Collections.Generic;
using RALNEVAN.Generic;

namespace RALNEVAN.FTS
{
  public class TrafficVehiclePathPoint : GenericPathPoint
  {
    public int index;

    public cType type = cType.normal;   

    //If this is a special point we will need to link this point with a standard one
    public TrafficVehiclePathPoint LinkedNormalPathPoint; 
    //We can overwrite the bidirectional settings of the whole path
    public TrafficVehiclePathPoint LinkedNormalPathPointReverse; 

    //Special points linked to this Gameobject
    public List<TrafficVehiclePathPoint> LinkedSpecialTrafficVehiclePathPointList     = new List<TrafficVehiclePathPoint>();

    /// <summary>
    /// Candidates for GetRandomPathPoint: the normal link first, then the specials. It is built
    /// only in Awake, so later edits to the public links are not picked up.
    /// </summary>
    private List<TrafficVehiclePathPoint> LinkedTotalTrafficVehiclePathPointList      = new List<TrafficVehiclePathPoint>(); 

    //Traffic Vehicle path
    public TrafficVehiclePath linkedPath; 

    public bool debug;

    /// <summary>
    /// Sum of the candidates' probability values, used as the exclusive upper bound of the roll.
    /// </summary>
    private int totalProbability = 0;
    public int probability = 100;
    
    public int trafficVehicleNumberPerPoint = 1;

    private bool isEmpty = true; //If there is any linked TrafficVehicle, we will check it time to time

    /// <summary>
    /// Seconds before moves trigger a spline rebuild. basePosition is not refreshed during this
    /// time, so a move made then triggers one rebuild as soon as the time runs out.
    /// </summary>
    private float timeBeforeAllowChanges = 2;

    public GenericTrafficVehicle linkedGenericTrafficVehicle;

    void Awake()
    {
      basePosition = transform.position;

      if (LinkedNormalPathPoint)
        LinkedTotalTrafficVehiclePathPointList.Add(LinkedNormalPathPoint);

      for (int i = 0; i < LinkedSpecialTrafficVehiclePathPointList.Count; i++)
      {
        if (LinkedSpecialTrafficVehiclePathPointList[i])
          LinkedTotalTrafficVehiclePathPointList.Add(LinkedSpecialTrafficVehiclePathPointList[i]);
      }

      for (int i = 0; i < LinkedTotalTrafficVehiclePathPointList.Count; i++)
      {
        totalProbability += LinkedTotalTrafficVehiclePathPointList[i].probability;
      }

      if (GetComponent<Renderer>())
        GetComponent<Renderer>().enabled = false;

      if (!GetComponent<Rigidbody>())
      {
        Rigidbody newRigidbody = gameObject.AddComponent<Rigidbody>();
        newRigidbody.isKinematic = true;
      }
    }

    void Start()
    {
      if (TrafficVehicleHandler.Singleton)
        TrafficVehicleHandler.Singleton.TrafficVehiclePathPointList.Add(this);
      else
        Debug.Log("Warning: There is no TrafficVehicleHandler in the scene!");
    }

    public bool IsEmpty
    {
      get { return isEmpty; }
      set { isEmpty = value; }
    }

    Vector3 basePosition = Vector3.zero;
    void Update()
    {
      if (basePosition != transform.position && timeBeforeAllowChanges <= 0) //an editor change
      {
        basePosition = transform.position;

        // Passing false marks this as a rebuild rather than the first creation done in
        // TrafficVehiclePath.Start.
        linkedPath.CreatePathSpline(false); //to force a recalculation
      }

      timeBeforeAllowChanges -= Time.deltaTime;
    }

    public TrafficVehiclePathPoint GetRandomPathPoint()
    {
      if (LinkedTotalTrafficVehiclePathPointList.Count > 0)
      {
        // The integer Random.Range excludes its max. With weights 100 and 50, the total is 150:
        // rolls 0–99 pick the first candidate and 100–149 pick the second.
        int randomValue = Random.Range(0, totalProbability);

        int actualSum = 0;

        // Fallback when no running sum exceeds the roll. For example, if every weight is 0,
        // Random.Range(0, 0) gives 0, 0 < 0 never holds, and the first candidate is returned.
        int finalIndex = 0;

        for (int i = 0; i < LinkedTotalTrafficVehiclePathPointList.Count; i++)
        {
          actualSum += LinkedTotalTrafficVehiclePathPointList[i].probability;

          if (randomValue < actualSum)
          {
            finalIndex = i;
            break;
          }
        }

        return LinkedTotalTrafficVehiclePathPointList[finalIndex];
      }

      return null;
    }
    
    public enum cType {normal = 0, special = 1};
  }
}
