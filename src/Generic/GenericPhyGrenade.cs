using UnityEngine;
using RALNEVAN.OneClickWeaponCreator;

namespace RALNEVAN.Generic
{
  /// <summary>
  /// A pooled grenade: thrown from its weapon's LaunchZone, it falls under gravity and explodes where
  /// it first hits something, or when its fuse runs out, hurting every character near; then it goes
  /// idle.
  /// </summary>
  public class GenericPhyGrenade : MonoBehaviour
  {
    public const float THROW_SPEED = 15.0f;
    public const float FUSE_TIME = 3.0f;
    public const float EXPLOSION_RADIUS = 4.0f;

    [HideInInspector] public Transform creator;

    GenericWeapon weapon;
    Vector3 velocity;
    float fuse;

    public void LaunchGrenade(MainCharacter shooter, GenericWeapon weapon)
    {
      this.weapon = weapon;
      transform.position = weapon.LaunchZone.position;
      transform.rotation = weapon.LaunchZone.rotation;
      velocity = THROW_SPEED * weapon.LaunchZone.forward;
      fuse = FUSE_TIME;
    }

    void Update()
    {
      velocity += Physics.gravity * Time.deltaTime;
      Vector3 step = velocity * Time.deltaTime;
      RaycastHit hit;
      fuse -= Time.deltaTime;
      if (Physics.Raycast(transform.position, step, out hit, step.magnitude))
      {
        transform.position = hit.point;
        fuse = 0.0f;
      }else{
        transform.position += step;
      }
      if (fuse <= 0.0f)
      {
        Explode(transform.position, weapon.Damage, "GenericPhyGrenade");
        gameObject.SetActive(false);
      }
    }

    /// <summary>
    /// Every living, active character within EXPLOSION_RADIUS of the point takes the damage.
    /// </summary>
    public static void Explode(Vector3 point, float damage, string zone)
    {
      foreach (MainCharacter character in MainCharacter.MainCharacterList)
      {
        if (character.gameObject.activeInHierarchy && Vector3.Distance(character.transform.position, point) <= EXPLOSION_RADIUS)
          character.ReceiveAttack(damage, zone);
      }
    }
  }
}
