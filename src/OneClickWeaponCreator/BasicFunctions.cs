/*
 * Static helpers for weapon-creator code. Two methods walk up a transform's parent chain to find
 * the owning character or enemy, while the others forward to shared lookups, relay HUD messages
 * and map the difficulty setting to a multiplier.
 */
using UnityEngine;
using RALNEVAN;
using RALNEVAN.Generic;
using RALNEVAN.OneClickWeaponCreator;

namespace RALNEVAN.OneClickWeaponCreator
{
    public class BasicFunctions : MonoBehaviour
    {
        /// <summary>
        /// Checks t itself first, then each parent, returning the nearest MainCharacter or null; t
        /// must not be null.
        /// </summary>
        public static MainCharacter GetParentMainCharacter(Transform t)
        {
            for (Transform p = t.transform; p != null; p = p.parent)
            {
                MainCharacter gp = p.gameObject.GetComponent<MainCharacter>();
                if (gp)
                {
                    return gp;
                }
            }
            return null;
        }

        public static GenericEnemyBase GetParentGenericEnemyBase(Transform t)
        {
            for (Transform p = t.transform; p != null; p = p.parent)
            {
                GenericEnemyBase gp = p.gameObject.GetComponent<GenericEnemyBase>();
                if (gp)
                {
                    return gp;
                }
            }
            return null;
        }

        public static Transform GetTransformInChildsByName(Transform t, string name) { return RALNEVAN.Basics.BasicFunctions.GetTransformInChildsByName(t, name); }
        public static GameObject GetGameObjectInChildsByName(Transform t, string name) { return RALNEVAN.Basics.BasicFunctions.GetGameObjectInChildsByName(t, name); }

        /// <summary>
        /// Does nothing when no MainHUD singleton exists.
        /// </summary>
        public static void ShowBasicMessage(string text, float time)
        {
            if (MainHUD.Singleton)
            {
                MainHUD.Singleton.ShowBasicMessage(text, time);
            }
        }

		//Obtiene si la dificultad core del juego es facil, normal o dificil
		public static float GetDifficultyMultiplier()
		{
			// Stays 1 when no SceneConnector singleton exists or the mode is unmatched; otherwise
			// easy gives 1, medium 2 and hard 4.
			float difficultyMultiplier = 1;
			if (SceneConnector.Singleton)
			{
				switch (GenericSceneConfiguration.DIFFICULTY_MODE)
				{
					case GenericSceneConfiguration.Difficulty.easy:
						difficultyMultiplier = 1;
						break;
					case GenericSceneConfiguration.Difficulty.medium:
						difficultyMultiplier = 2;
						break;
					case GenericSceneConfiguration.Difficulty.hard:
						difficultyMultiplier = 4;
						break;
				}
			}
			return difficultyMultiplier;
		}
	}
}
