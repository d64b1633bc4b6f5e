using UnityEngine;
using UnityEngine.UI;

namespace RALNEVAN.OneClickWeaponCreator
{
    /// <summary>
    /// A fading value from 0 to 1 shown at once as the alpha of its object's text or image.
    /// </summary>
    public class NormalMaterial : MonoBehaviour
    {
        float fading = 1f;

        public float Fading
        {
            get { return fading; }
            set
            {
                fading = value;
                Color c = GetComponent<Graphic>().color;
                c.a = fading;
                GetComponent<Graphic>().color = c;
            }
        }

        /// <summary>
        /// Moves the fading by step towards 1 or towards 0, clamped.
        /// </summary>
        public void SetFadingByState(bool towardsOne, float step)
        {
            Fading = Mathf.Clamp01(fading + (towardsOne ? step : -step));
        }
    }
}
