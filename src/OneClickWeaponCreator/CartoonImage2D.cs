/*
 * Drives a UI Image each frame: its alpha follows a fading value, and, when enabled, its scale
 * follows a spline from the low to the high range value and back to 1, multiplied by the scale
 * captured in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using RALNEVAN.Generic;

namespace RALNEVAN.OneClickWeaponCreator
{
	public class CartoonImage2D : MonoBehaviour
	{
		public bool scaleAnimation = false;
		public Vector2 scaleAnimationRange = new Vector2(0.5f, 1.5f);
		public float scaleAnimationSpeed = 2000f;
		Image imageComponent = null;
		GenericSplineFunction scaleSpline = null;
		Vector3 baseScale = Vector3.zero;
		float fading = 1f;

		void Start()
		{
			imageComponent = GetComponent<Image>();
			// Update needs this Image and baseScale, so the component must sit beside an Image.
			baseScale = imageComponent.rectTransform.localScale;
		}

		public Image GetImageComponent()
		{
			return imageComponent;
		}

		/// <summary>
		/// Not clamped, unlike IncrementFading and DecrementFading, which keep fading in 0 to 1.
		/// </summary>
		public void SetFading(float f)
		{
			fading = f;
		}

		public float GetFading()
		{
			return fading;
		}

		public void IncrementFading(float f)
		{
			fading += f;
			if (fading >= 1)
			{
				fading = 1;
			}
		}

		public void DecrementFading(float f)
		{
			fading -= f;
			if (fading <= 0)
			{
				fading = 0;
			}
		}

		void CreateScaleAnimationSpline()
		{
			// Built once, lazily; ForceEnd leaves it at its end, so nothing animates until
			// RestartScaleAnimation replays it.
			if (scaleSpline == null)
			{
				scaleSpline = new GenericSplineFunction();
				scaleSpline.AddPoint(scaleAnimationRange.x * Vector3.one, false);
				scaleSpline.AddPoint(scaleAnimationRange.y * Vector3.one, false);
				scaleSpline.AddPoint(Vector3.one, true);
				scaleSpline.ForceEnd();
			}
		}

		public void RestartScaleAnimation()
		{
			if (scaleAnimation)
			{
				CreateScaleAnimationSpline();
				scaleSpline.Restart();
			}
		}

		void Update()
		{
			Color tmp = imageComponent.color;
			tmp.a = fading;
			imageComponent.color = tmp;
			if (scaleAnimation)
			{
				CreateScaleAnimationSpline();
				scaleSpline.UpdateUntilEnd(scaleAnimationSpeed * Time.deltaTime);
				// Only x and y scale with the spline; z is fixed at 1.
				imageComponent.rectTransform.localScale = new Vector3(scaleSpline.GetActualPoint().x * baseScale.x, scaleSpline.GetActualPoint().y * baseScale.y, 1);
			}
		}
	}
}
