/*
 * A launch through ThrowMisil sets the missile's state, and Update then advances it each frame by
 * casting a ray over that frame's path. On a hit or a timeout it explodes through
 * GenericPhyGrenade.Explode and clears isWorking, so GetIsWorking reports it as free.
 */
using UnityEngine;
using RALNEVAN.OneClickWeaponCreator;

namespace RALNEVAN.Generic
{
  /// <summary>
  /// A pooled missile: flies straight on until it hits something (or for MAX_FLIGHT_TIME), explodes
  /// there hurting every character near, and is free again.
  /// </summary>
  public class GenericPhyMisil : MonoBehaviour
  {
    public const int MAX_MISIL_NUMBER = 4;
    public const float SPEED = 30.0f;
    public const float MAX_FLIGHT_TIME = 5.0f;

    [HideInInspector] public Transform creator;

    GenericWeapon weapon;
    Vector3 direction;
    float flightTime;
    /// <summary>
    /// True from ThrowMisil until the explosion.
    /// </summary>
    bool isWorking = false;

    public bool GetIsWorking()
    {
      return isWorking;
    }

    public void ThrowMisil(MainCharacter shooter, GenericWeapon weapon, Vector3 position, Quaternion rotation, Vector3 forward)
    {
      this.weapon = weapon;
      transform.position = position;
      transform.rotation = rotation;
      // Normalized so that each frame covers SPEED·deltaTime, for example 0.5 units at 60 fps.
      direction = forward.normalized;
      flightTime = MAX_FLIGHT_TIME;
      isWorking = true;
    }

    void Update()
    {
      float step = SPEED * Time.deltaTime;
      RaycastHit hit;
      flightTime -= Time.deltaTime;
      if (Physics.Raycast(transform.position, direction, out hit, step))
      {
        transform.position = hit.point;
        // Zeroing the timer makes the explosion happen at the hit point in this same frame.
        flightTime = 0.0f;
      }else{
        transform.position += direction * step;
      }
      if (flightTime <= 0.0f)
      {
        GenericPhyGrenade.Explode(transform.position, weapon.Damage, "GenericPhyMisil");
        isWorking = false;
        gameObject.SetActive(false);
      }
    }
  }
}
