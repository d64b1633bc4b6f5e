using UnityEngine;
using RALNEVAN.OneClickWeaponCreator;

namespace RALNEVAN.Generic
{
  /// <summary>
  /// A pooled bullet: flies straight from its weapon's LaunchZone, casting a ray over each frame's
  /// path. What it hits is handed to its shooter (particles, decals), a character other than the
  /// shooter takes the weapon's Damage, and the bullet goes idle until it is shot again.
  /// </summary>
  public class GenericPhyBullet : MonoBehaviour
  {
    public const float SPEED = 150.0f;

    [HideInInspector] public Transform creator;

    MainCharacter shooter;
    GenericWeapon weapon;
    Vector3 direction;
    float lifeTime;

    /// <summary>
    /// Fires it along `rotation`, turned at random by up to `dispersion` degrees each way; it goes
    /// idle after `maxLifeTime` seconds without a hit.
    /// </summary>
    public void ShootBullet(MainCharacter shooter, GenericWeapon weapon, float maxLifeTime, float dispersion, Quaternion rotation)
    {
      this.shooter = shooter;
      this.weapon = weapon;
      lifeTime = maxLifeTime;
      Quaternion deviation = Quaternion.Euler(Random.Range(-dispersion, dispersion), Random.Range(-dispersion, dispersion), 0);
      direction = rotation * deviation * Vector3.forward;
      transform.position = weapon.LaunchZone.position;
      transform.rotation = Quaternion.LookRotation(direction);
    }

    void Update()
    {
      float step = SPEED * Time.deltaTime;
      RaycastHit hit;
      if (Physics.Raycast(transform.position, direction, out hit, step))
      {
        transform.position = hit.point;
        MainCharacter hitCharacter = BasicFunctions.GetParentMainCharacter(hit.collider.transform);
        if (hitCharacter && hitCharacter != shooter)
          hitCharacter.ReceiveAttack(weapon.Damage, "GenericPhyBullet");
        shooter.CatchBulletHit(hit);
        gameObject.SetActive(false);
        return;
      }
      transform.position += direction * step;
      lifeTime -= Time.deltaTime;
      if (lifeTime <= 0.0f)
        gameObject.SetActive(false);
    }
  }
}
