/*
 * Spawns short-lived hit effects. AddParticle picks an effect from the struck collider's particle
 * type: sparks for metal, blood for blood, nothing for the other types. Each clone is parented
 * under a "_PARTICLES" container made in Awake and destroyed after 0.5 s.
 */
namespace RALNEVAN.OneClickWeaponCreator{
using UnityEngine;

public class ParticleHandler : MonoBehaviour{
	public static ParticleHandler Singleton = null;
	
	public GameObject sparkParticle;
	public GameObject bloodParticle;
	
	GameObject particleContainer;
	
	// Use this for initialization
	void Awake (){
		Singleton = this;
		// Each handler instance creates its own container; Singleton points at the last one to
		// wake.
		particleContainer = new GameObject("_PARTICLES");
	}
	
	public void AddParticle(RaycastHit hit){
		if( hit.collider && hit.collider.gameObject ){
			switch( DecalAndParticleType.GetParticleType(hit.collider) ){
			case DecalAndParticleType.ParticleType.noParticle: break;
			// Spawning goes through Singleton rather than this, so effects land in the registered
			// handler's container.
			case DecalAndParticleType.ParticleType.metal: Singleton.NewSpark(hit.point, hit.normal); break;
			case DecalAndParticleType.ParticleType.wood: break;
			case DecalAndParticleType.ParticleType.ground: break;
			case DecalAndParticleType.ParticleType.blood: Singleton.NewBlood(hit.point, hit.normal); break;
			}
		}
	}
	
	public void NewSpark(Vector3 hitPoint, Vector3 hitNormal){
		// With no prefab assigned, nothing is spawned.
		if( sparkParticle ){
			// Each axis is jittered by up to ±0.15 so repeated hits on one spot scatter.
			Vector3 offset = new Vector3( 0.15f * Random.Range(-1f,1f), 0.15f * Random.Range(-1f,1f), 0.15f * Random.Range(-1f,1f) );
			// FromToRotation turns the prefab's up axis to face along the surface normal.
			GameObject particleCloned = Instantiate( sparkParticle, hitPoint + offset, Quaternion.FromToRotation( Vector3.up, hitNormal ) );
			particleCloned.transform.parent = particleContainer.transform;
			Destroy(particleCloned, 0.5f);
		}
	}
	
	public void NewBlood(Vector3 hitPoint, Vector3 hitNormal){
		if( bloodParticle ){
			GameObject particleCloned = Instantiate( bloodParticle, hitPoint, Quaternion.FromToRotation( Vector3.up, hitNormal ) );
			particleCloned.transform.parent = particleContainer.transform;
			Destroy(particleCloned, 0.5f);
		}
	}
}
}
