using UnityEngine;
using UnityEngine.UI;

namespace RALNEVAN.OneClickWeaponCreator
{
    /// <summary>
    /// A fading value from 0 to 1 shown as the alpha of its object's image or text. It moves in
    /// unscaled time, so a loading screen still fades while the game is paused.
    /// </summary>
    public class Fadeable : MonoBehaviour
    {
        public float fading = 0f;
        public float speed = 1f;

        public void IncrementFading()
        {
            fading = Mathf.Min(1f, fading + speed * Time.unscaledDeltaTime);
        }

        public void DecrementFading()
        {
            fading = Mathf.Max(0f, fading - speed * Time.unscaledDeltaTime);
        }

        public float GetFading()
        {
            return fading;
        }

        public void SetFading(float f)
        {
            fading = f;
        }

        void LateUpdate()
        {
            Graphic graphic = GetComponent<Graphic>();
            if (graphic)
            {
                Color c = graphic.color;
                c.a = fading;
                graphic.color = c;
            }
        }
    }
}
