using UnityEngine;
using RALNEVAN.SpecialInput;

namespace RALNEVAN.OneClickWeaponCreator
{
    /// <summary>
    /// Base of the on-screen buttons. The button fades in each time it is shown, and presses count
    /// once fading reaches 1. A press reaches RALNEVANCrossPlatformInputManager under the object's
    /// name: held while the pointer stays on it with the button held, up when let go.
    /// </summary>
    public class GenericButton : MonoBehaviour
    {
        const float FADING_SPEED = 2f;
        // Button2D detects at most every 0.1 s, so a press is kept this long between detections.
        const float DETECTION_HOLD_TIME = 0.25f;

        protected float fading = 0f;
        bool pressed = false;
        float detectionTimer = 0f;

        void OnEnable()
        {
            Load();
        }

        // A button that is hidden or destroyed while pressed is let go.
        void OnDisable()
        {
            if (pressed)
            {
                pressed = false;
                RALNEVANCrossPlatformInputManager.SetButtonUp(name);
            }
        }

        protected virtual void Load()
        {
            fading = 0f;
        }

        // Unscaled, so buttons still appear while the game is paused (timeScale 0).
        protected void UpdateExtended()
        {
            fading = Mathf.Min(1f, fading + FADING_SPEED * Time.unscaledDeltaTime);
        }

        protected void UpdatePression()
        {
            detectionTimer -= Time.deltaTime;
            if (pressed && (detectionTimer <= 0f || !Input.GetMouseButton(0)))
            {
                pressed = false;
                RALNEVANCrossPlatformInputManager.SetButtonUp(name);
            }
        }

        protected void DoWhenDetected()
        {
            detectionTimer = DETECTION_HOLD_TIME;
        }

        protected void DoPression()
        {
            if (!pressed)
            {
                pressed = true;
                RALNEVANCrossPlatformInputManager.SetButtonDown(name);
            }
        }
    }
}
