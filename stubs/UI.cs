// Stand-in for the engine (UnityEngine.UI and Canvas): UI components as plain state (nothing is drawn).
namespace UnityEngine
{
	public class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }
	}

	public class Image : Graphic { }

	public class RawImage : Graphic { }

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Slider : MonoBehaviour
	{
		public float minValue = 0f, maxValue = 1f;
		float v;
		public float value { get { return v; } set { v = Mathf.Clamp(value, minValue, maxValue); } }
	}
}
