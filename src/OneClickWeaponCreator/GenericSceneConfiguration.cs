using UnityEngine;

namespace RALNEVAN.OneClickWeaponCreator
{
	/// <summary>
	/// Per-scene settings (night, image effects) and the game-wide pause, shop and difficulty modes.
	/// </summary>
	public class GenericSceneConfiguration : MonoBehaviour
	{
		public static GenericSceneConfiguration Singleton = null;

		public static bool PAUSE_MODE = false;
		public static bool SHOP_MODE = false;

		public enum Difficulty { easy, medium, hard }
		public static Difficulty DIFFICULTY_MODE = Difficulty.easy;

		public bool NightScene = false;

		public bool DOFEnabled = false;
		public bool EdgeDetect = false;
		public bool SSAO = false;
		public bool SepiaTone = false;
		public bool FastBloom = false;
		public bool NoiseAndGrain = false;
		public bool GrayScale = false;

		void Awake()
		{
			Singleton = this;
		}
	}
}
