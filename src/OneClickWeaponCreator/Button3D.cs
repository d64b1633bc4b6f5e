using UnityEngine;
using RALNEVAN;
using RALNEVAN.Basics;
using RALNEVAN.OneClickWeaponCreator;

namespace RALNEVAN.OneClickWeaponCreator
{
    public class Button3D : GenericButton
    {
        // This string works as a AND conditional, so all the 3D buttons will be contained in a universe that will be requested with
        // this string in the editor
        public string SpecialTag = "NOT_DEFINED";

        protected override void Load()
        {
            base.Load();
        }

        /// <summary>
        /// Fires when the mouse button is released over this button's collider; other buttons, even
        /// with the same name, do not respond.
        /// </summary>
        void ThrowRayAndTestPressedButtons()
        {
            // WeAreTheMainCamera.RealCamera takes priority over Camera.main when it is set.
            Camera activeCamera = Camera.main;
            if (WeAreTheMainCamera.RealCamera)
            {
                activeCamera = WeAreTheMainCamera.RealCamera;
            }
            
            if (!activeCamera)
            {
                return;
            }
            
            if (Input.GetMouseButtonUp(0))
            {
                if (fading>=1)
                {
                    Ray r = activeCamera.ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit = new RaycastHit();
                    if (Physics.Raycast(r, out hit))
                    {							
                        if ((hit.collider.GetComponent<Button3D>()) && gameObject == hit.collider.transform.gameObject)
                        {
                            DoWhenDetected();
                            DoPression();
                        }
                    }
                }
            }
        }

        void Update()
        {
            UpdatePression();
            UpdateExtended();
            ThrowRayAndTestPressedButtons();
        }
    }
}
