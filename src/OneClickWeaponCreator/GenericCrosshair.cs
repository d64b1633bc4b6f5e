using UnityEngine;

namespace RALNEVAN.OneClickWeaponCreator
{
    /// <summary>
    /// Marks the HUD's crosshair; MainHUD shows and hides its object.
    /// </summary>
    public class GenericCrosshair : MonoBehaviour
    {
    }
}
