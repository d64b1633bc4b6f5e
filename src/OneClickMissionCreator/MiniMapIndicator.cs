using UnityEngine;

namespace RALNEVAN.RFPSMP2
{
/// <summary>
/// Marks its object on the mini map; MissionHandler turns it on and off every frame.
/// </summary>
public class MiniMapIndicator : MonoBehaviour
{
public bool isActive;
}
}
