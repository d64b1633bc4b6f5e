using System.Collections.Generic;
using UnityEngine;

namespace RALNEVAN.OneClickWeaponCreator
{
	/// <summary>
	/// Leaves a decal (a copy of decalPrefab) on the surface at each bullet hit, under one "_DECALS"
	/// container; past MAX_DECALS the oldest is removed. The last instance to wake becomes Singleton.
	/// </summary>
	public class DecalHandler : MonoBehaviour
	{
		public const int MAX_DECALS = 50;

		public static DecalHandler Singleton = null;

		public GameObject decalPrefab;

		GameObject decalContainer;
		Queue<GameObject> decals = new Queue<GameObject>();

		void Awake()
		{
			Singleton = this;
			decalContainer = new GameObject("_DECALS");
		}

		public void AddDecal(RaycastHit hit)
		{
			if (decalPrefab)
			{
				// Lifted a little off the surface, facing out of it.
				GameObject decal = Instantiate(decalPrefab, hit.point + 0.01f * hit.normal, Quaternion.LookRotation(-hit.normal));
				decal.transform.parent = decalContainer.transform;
				decals.Enqueue(decal);
				if (decals.Count > MAX_DECALS)
				{
					Destroy(decals.Dequeue());
				}
			}
		}
	}
}
