/*
 * Static configuration for the weapon creator: asset folder prefixes and caps on saved stages and
 * weapons. The derived paths concatenate MAIN_PATH during type initialization, so it must stay
 * declared first.
 */
using RALNEVAN.OneClickWeaponCreator;

namespace RALNEVAN.OneClickWeaponCreator
{
	public class BasicDefines
	{
		public static string VERSION = "1.1.9.7";

		public static string MAIN_PATH = "Assets/RALNEVAN/[SYSTEMS] OneClickWeaponCreator/";
		public static string EDITOR_BUTTONS_PATH = MAIN_PATH + "Media/Basic/Textures/Editor/";
		public static string EDITOR_WEAPONS_OPTIONS_BUTTONS_PATH = MAIN_PATH + "Media/Basic/Textures/Editor/Weapons/";
		public static string EDITOR_WEAPONS_OPTIONS_PREFABS_PATH = MAIN_PATH + "Media/Prefabs/Editor/Weapons/";
		public static int MAX_SAVED_STAGES = 100;
		public static int MAX_SAVED_WEAPONS = 100;
	}
}
