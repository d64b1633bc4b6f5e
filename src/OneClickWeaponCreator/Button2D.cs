/*
 * Screen-space button that fires while the mouse or a touch is held inside its rectangle. Its
 * transform position is read as a fraction of the screen, and localScale as its size in the same
 * fractions. Each check runs only when the button is active, fully faded in and past its cooldown;
 * the first matching point calls DoWhenDetected and DoPression.
 */
using UnityEngine;
using System.Collections.Generic;
using RALNEVAN.OneClickWeaponCreator;

namespace RALNEVAN.OneClickWeaponCreator
{
    public class Button2D : GenericButton
    {
        //----------------------------------------------------------------------------------------
        public bool debugEnabled;
        
        //----------------------------------------------------------------------------------------

        bool detected = false;
        /// <summary>
        /// Ends true only if the last point tested was inside.
        /// </summary>
        bool mouseIsOver = false;
        Vector2 mousePosition2D = new Vector2();
        Vector2 screenDimensions = new Vector2();
        Vector2 mouseInScreenPosition = new Vector2();
        Vector2 upLeftLimit = new Vector2();
        Vector2 downRightLimit = new Vector2();
        bool buttonActive = true;
        float counterBetweenPressions = 0;
        /// <summary>
        /// Never changed here, so the bounds depend only on localScale.
        /// </summary>
        Vector2 scaleFactor = Vector2.one;
        List<Vector2> totalTouchList = new List<Vector2>();

        protected override void Load()
        {
            base.Load();
        }

        public void Update()
        {
            // Base-class updates run before detection, on every frame.
            UpdateExtended();

            UpdatePression();

            detected = false;
            mouseIsOver = false;

            // Uses GetMouseButton, not a press edge, so holding fires about ten times a second;
            // the cooldown starts even when no point hits.
            if (buttonActive && counterBetweenPressions <= 0 && fading >= 1 && Input.GetMouseButton(0))
            {
                counterBetweenPressions = 0.1f;

                screenDimensions.x = Screen.width;
                screenDimensions.y = Screen.height;

                totalTouchList.Clear();
                //Option of PC
                mousePosition2D = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                // The mouse position is always checked. On touch screens Unity also reports
                // touches as a mouse, so one tap may be listed twice; the first point that hits ends
                // the loop, so it fires once.
                totalTouchList.Add(mousePosition2D);
                //Option of Touch Screen
                for (int k = 0; k < Input.touchCount; k++)
                {
                    totalTouchList.Add(Input.GetTouch(k).position);
                }

                for (int k = 0; k < totalTouchList.Count && !detected; k++)
                {
                    mouseInScreenPosition = totalTouchList[k];
                    mouseIsOver = true;
                    // With position x 0.5, localScale x 0.2 and a 1920-pixel-wide screen, the
                    // bounds run from 768 to 1152.
                    upLeftLimit.x = (transform.position.x - 0.5f * scaleFactor.x * transform.localScale.x) * screenDimensions.x;
                    downRightLimit.x = (transform.position.x + 0.5f * scaleFactor.x * transform.localScale.x) * screenDimensions.x;
                    // Screen y grows upward, so upLeftLimit.y is the top edge and downRightLimit.y
                    // the bottom.
                    upLeftLimit.y = (transform.position.y + 0.5f * scaleFactor.y * transform.localScale.y) * screenDimensions.y;
                    downRightLimit.y = (transform.position.y - 0.5f * scaleFactor.y * transform.localScale.y) * screenDimensions.y;
                    
                    if (mouseInScreenPosition.x < upLeftLimit.x)
                    {
                        if (debugEnabled)
                        {
                            Debug.Log("False here A");
                        }
                        mouseIsOver = false;
                    }
                    if (mouseInScreenPosition.x > downRightLimit.x)
                    {
                        if (debugEnabled)
                        {
                            Debug.Log("False here B");
                        }
                        mouseIsOver = false;
                    }
                    if (mouseInScreenPosition.y < downRightLimit.y)
                    {
                        if (debugEnabled)
                        {
                            Debug.Log("False here C");
                        }
                        mouseIsOver = false;
                    }
                    if (mouseInScreenPosition.y > upLeftLimit.y)
                    {
                        if (debugEnabled)
                        {
                            Debug.Log("False here D");
                        }
                        mouseIsOver = false;
                    }
                    if (mouseIsOver)
                    {
                        detected = true;
                    }

                    if (debugEnabled && Input.GetMouseButton(0))
                    {
                        Debug.Log("--------------------------------------------------------------------------");
                        Debug.Log("upLeftLimit: " + upLeftLimit);
                        Debug.Log("downRightLimit: " + downRightLimit);
                        Debug.Log("mouseInScreenPosition: " + mouseInScreenPosition);
                        Debug.Log("Debug: " + scaleFactor.x * transform.localScale.x * screenDimensions.x);
                        Debug.Log("detected: " + detected);
                    }

                    if (detected)
                    {
                        DoWhenDetected();
                        DoPression();
                    }
                }
                
            }
            // The cooldown counts down every frame on unscaled time, so it also runs out while the
            // game is paused, and is clamped at zero.
            counterBetweenPressions -= Time.unscaledDeltaTime;
            if (counterBetweenPressions <= 0)
            {
                counterBetweenPressions = 0;
            }
        }
    }
}
