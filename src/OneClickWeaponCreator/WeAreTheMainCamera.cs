using UnityEngine;

namespace RALNEVAN.OneClickWeaponCreator
{
    /// <summary>
    /// Put on the camera that really renders the game; Button3D and PostProcessHandler prefer it
    /// to Camera.main.
    /// </summary>
    public class WeAreTheMainCamera : MonoBehaviour
    {
        public static Camera RealCamera = null;

        void Awake()
        {
            RealCamera = GetComponent<Camera>();
        }
    }
}
