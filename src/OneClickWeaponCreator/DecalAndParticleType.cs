using UnityEngine;

namespace RALNEVAN.OneClickWeaponCreator
{
	/// <summary>
	/// Marks a surface with the kind of particle a bullet makes on it (ParticleHandler); a marked
	/// surface gets no decal.
	/// </summary>
	public class DecalAndParticleType : MonoBehaviour
	{
		public enum ParticleType { noParticle, metal, wood, ground, blood }
		public ParticleType particleType = ParticleType.metal;

		/// <summary>
		/// The type marked on the collider's object, or noParticle when it carries no mark.
		/// </summary>
		public static ParticleType GetParticleType(Collider c)
		{
			DecalAndParticleType mark = c.gameObject.GetComponent<DecalAndParticleType>();
			if (mark)
			{
				return mark.particleType;
			}
			return ParticleType.noParticle;
		}
	}
}
