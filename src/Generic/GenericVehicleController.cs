using UnityEngine;

namespace RALNEVAN.Generic
{
  /// <summary>
  /// Base of the drivable vehicles (helicopter, motorbike): which kind it is, and the Awake the
  /// concrete controllers extend.
  /// </summary>
  public class GenericVehicleController : MonoBehaviour
  {
    public enum cVehicleControllerType { copter, motorbike }
    public cVehicleControllerType VehicleControllerType;

    void Awake()
    {
      AwakeExtended();
    }

    protected virtual void AwakeExtended()
    {
    }

    /// <summary>
    /// Whether a following camera may update this frame.
    /// </summary>
    public virtual bool GetCameraUpdateAllowed()
    {
      return true;
    }
  }
}
