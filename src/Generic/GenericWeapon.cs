using UnityEngine;
using RALNEVAN.OneClickWeaponCreator;

namespace RALNEVAN.Generic
{
  /// <summary>
  /// A weapon prefab: its type, aim pose, ammo, damage and rhythm, and the LaunchZone its shots
  /// leave from. A new instance starts with a full load.
  /// </summary>
  public class GenericWeapon : MonoBehaviour
  {
    public enum WeaponType { basicGun, shotgun, rifle, grenadeLauncher, noWeapon, machinegun, bazooka }
    public WeaponType weaponType = WeaponType.rifle;
    public string weaponName = "RIFLE";

    public Vector3 aimOffset = Vector3.zero;
    public Vector3 aimRotation = Vector3.zero;
    public float aimFOV = 20.0f;

    public int MaxBullets = 30;
    public int BulletsPerShoot = 1;
    public float Damage = 10.0f;
    public float Dispersion = 0.0f;
    public bool RecoilEnabled = true;
    public float RecoilSpeed = 1.0f;
    public float ShootMinTime = 0.1f;
    public float ShootSpeed = 1.0f;
    public Transform LaunchZone;
    public AudioClip shootSound;

    int actualBullets;

    public int ActualBullets
    {
      get { return actualBullets; }
      set { actualBullets = value; }
    }

    void Awake()
    {
      actualBullets = MaxBullets;
    }

    /// <summary>
    /// The shot's sound, played on the shooter's own audio source.
    /// </summary>
    public void NewShoot(MainCharacter shooter)
    {
      RALNEVAN.Basics.BasicFunctions.PlaySound(shooter.GetComponentInChildren<AudioSource>(true), shootSound, 1.0f);
    }

    public void Reload()
    {
      actualBullets = MaxBullets;
    }

    public void ReloadOne()
    {
      actualBullets = Mathf.Min(actualBullets + 1, MaxBullets);
    }

    public bool GetWeNeedAmmo()
    {
      return actualBullets <= 0;
    }

    public void DecreaseActualWeaponActualBullets(string zone)
    {
      if (actualBullets > 0)
        actualBullets--;
    }
  }
}
