/*
 * Tests the first-person weapon and character system of WeaponsScene: shooting and the marks it
 * leaves, weapon changes and ammo, explosive weapons, aiming, life and death, falls, bullet time,
 * enemy AI and swapping between two players. Start resets the host, clears pause and shop mode,
 * builds the scene, at night if asked, and runs it for one second by default so the characters
 * finish starting before the test acts. Particles lists the children of _PARTICLES by name.
 * WeaponsScene helpers press or hold named buttons and read back the last message, the weapon name
 * and the ammo, so most checks compare those strings and counts.
 */
using System.Collections.Generic;
using UnityEngine;
using RALNEVAN.Generic;
using RALNEVAN.OneClickWeaponCreator;
using Example;
using Xunit;

namespace Tests
{
  public class WeaponsTests
  {
    static WeaponsScene.World Start(bool night = false, float seconds = 1.0f)
    {
      EngineHost.Reset();
      // Both flags are static and shared across tests, so they are cleared on every start.
      GenericSceneConfiguration.PAUSE_MODE = GenericSceneConfiguration.SHOP_MODE = false;
      WeaponsScene.World w = WeaponsScene.Build(night);
      EngineHost.Run(seconds);
      return w;
    }

    static List<string> Particles()
    {
      List<string> names = new List<string>();
      foreach (Transform t in GameObject.Find("_PARTICLES").transform) names.Add(t.name);
      return names;
    }

    [Fact]
    public void ShootingFiresBulletsThatHurtAndMarkWhatTheyHit()
    {
      WeaponsScene.World w = Start();
      MainCharacter p = w.player;
      // One press spends one of 30 rounds and takes 25 from the enemy's 100 life, leaving one
      // blood particle that is gone 0.6 s later.
      WeaponsScene.Press("Action");
      EngineHost.Run(0.2f);
      Assert.Equal(29, p.GetActualWeaponActualBullets());
      Assert.Equal(75, w.enemy.GetLife());
      Assert.Equal(new[] { "Blood(Clone)" }, Particles());
      EngineHost.Run(0.6f);
      Assert.Empty(Particles());

      // Facing -90 the shot makes a spark but no decal; facing 90 it makes a spark and exactly one
      // decal.
      WeaponsScene.Face(p, -90);
      WeaponsScene.Press("Action");
      EngineHost.Step();
      Assert.Equal(new[] { "Spark(Clone)" }, Particles());
      Assert.Equal(0, WeaponsScene.Count("_DECALS"));
      EngineHost.Run(0.6f);
      WeaponsScene.Face(p, 90);
      WeaponsScene.Press("Action");
      EngineHost.Step();
      Assert.Equal(new[] { "Spark(Clone)" }, Particles());
      Assert.Equal(1, WeaponsScene.Count("_DECALS"));

      Transform mesh = WeaponsScene.Part(p, "MainMesh");
      Light flash = WeaponsScene.Part(p, "WeapongLight").GetComponent<Light>();
      // Holding Action for 50 frames (1 s at 0.02 s) fires 2 to 4 shots under the 0.3 s minimum;
      // the flash is counted in each frame it is lit, and recoil records the lowest local z of the
      // mesh.
      int ammo = p.GetActualWeaponActualBullets(), lit = 0;
      float recoil = 0;
      Input.SetButton("Action", true);
      for (int i = 0; i < 50; i++)
      {
        EngineHost.Step();
        if (flash.enabled) lit++;
        recoil = Mathf.Min(recoil, mesh.localPosition.z);
      }
      // ShootMinTime 0.3 s: at most one shot at once and one per 0.3 s after it.
      Assert.InRange(ammo - p.GetActualWeaponActualBullets(), 2, 4);
      Assert.InRange(lit, 2, 12);
      Assert.True(recoil < -0.1f);
    }

    [Fact]
    public void OnlyMetalAndBloodMarksMakeParticlesAndMarkedSurfacesGetNoDecal()
    {
      WeaponsScene.World w = Start();
      DecalAndParticleType mark = w.metalBox.GetComponent<DecalAndParticleType>();
      // A made-up hit on the metal box goes to CatchBulletHit once for each mark type; only metal
      // and blood leave a particle, and the marked box gets no decal for any of them.
      RaycastHit hit = new RaycastHit { collider = w.metalBox.GetComponent<BoxCollider>(), point = new Vector3(-7, 1, 0), normal = Vector3.right };
      List<string> made = new List<string>();
      foreach (DecalAndParticleType.ParticleType type in new[] { DecalAndParticleType.ParticleType.noParticle, DecalAndParticleType.ParticleType.metal,
        DecalAndParticleType.ParticleType.wood, DecalAndParticleType.ParticleType.ground, DecalAndParticleType.ParticleType.blood })
      {
        mark.particleType = type;
        w.player.CatchBulletHit(hit);
      }
      Assert.Equal(new[] { "Spark(Clone)", "Blood(Clone)" }, Particles());
      Assert.Equal(0, WeaponsScene.Count("_DECALS"));
    }

    [Fact]
    public void ChangeWeaponCyclesAndEmptyWeaponsGiveWayToOnesWithAmmo()
    {
      WeaponsScene.World w = Start();
      MainCharacter p = w.player;
      List<string> names = new List<string>();
      // Five presses starting from the rifle visit each weapon once and return to it, with a
      // message naming each choice.
      for (int i = 0; i < 5; i++)
      {
        WeaponsScene.Press("ChangeWeapon");
        names.Add(WeaponsScene.Message());
      }
      Assert.Equal(new[] { "MACHINEGUN SELECTED!", "LAUNCHER SELECTED!", "BAZOOKA SELECTED!", "PISTOL SELECTED!", "RIFLE SELECTED!" }, names);
      EngineHost.Run(1.0f);

      // Firing the rifle's last round leaves it empty, so the selection moves on to the machine
      // gun, the next weapon with ammo, and the ammo warning appears.
      p.weaponList[0].ActualBullets = 1;
      WeaponsScene.Hold("Action", 0.3f);
      Assert.Equal("MACHINEGUN", WeaponsScene.WeaponName(p));
      Assert.Equal("YOU NEED AMMO!", WeaponsScene.Message());
      Assert.Equal(0, p.weaponList[0].ActualBullets);

      // With every weapon empty there is nothing to switch to, so the machine gun stays selected
      // while the warning shows again.
      foreach (GenericWeapon weapon in p.weaponList) weapon.ActualBullets = 0;
      p.AddLife(0); // another message first, so the next one shows anew
      WeaponsScene.Hold("Action", 0.3f);
      Assert.Equal("YOU NEED AMMO!", WeaponsScene.Message());
      Assert.Equal("MACHINEGUN", WeaponsScene.WeaponName(p));

      // Each reload fills only its own type: the AK and shotgun reloads leave just the rifle at
      // 30, then the others give 100, 5 and 12, and one added missile makes the bazooka 1.
      p.ReloadAKTypeWeapons();
      p.ReloadShotGunTypeWeapons();
      Assert.Equal("RIFLE 30, MACHINEGUN 0, LAUNCHER 0, BAZOOKA 0, PISTOL 0", WeaponsScene.Ammo(p));
      p.ReloadMachineGunTypeWeapons();
      p.ReloadGrenadeLauncherTypeWeapons();
      p.ReloadBasicGunTypeWeapons();
      p.AddANewMisilToBazookaTypeWeapons();
      Assert.Equal("RIFLE 30, MACHINEGUN 100, LAUNCHER 5, BAZOOKA 1, PISTOL 12", WeaponsScene.Ammo(p));
      // Starting from 1, a bazooka reload plus one more missile ends at 3.
      p.ReloadBazookaTypeWeapons();
      p.AddANewMisilToBazookaTypeWeapons();
      Assert.Equal(3, p.weaponList[3].ActualBullets);
    }

    [Fact]
    public void BazookaAndGrenadeLauncherHurtCharactersNearTheirExplosion()
    {
      WeaponsScene.World w = Start();
      MainCharacter p = w.player;
      // Selects the bazooka, index 3, with 3 rounds.
      p.SetSelectedWeapon(3, 3);
      EngineHost.Run(1.0f);
      Input.SetButton("Action", true);
      float launched = -1;
      // Steps are counted at 0.02 s until a missile exists, which must happen 0.35 to 0.45 s after
      // Action is held; _MISILS then holds MAX_MISIL_NUMBER objects.
      for (int i = 1; i <= 40 && launched < 0; i++)
      {
        EngineHost.Step();
        if (Object.FindObjectsOfType<GenericPhyMisil>().Length > 0) launched = i * 0.02f;
      }
      Input.SetButton("Action", false);
      Assert.InRange(launched, 0.35f, 0.45f);
      Assert.Equal(GenericPhyMisil.MAX_MISIL_NUMBER, WeaponsScene.Count("_MISILS"));
      EngineHost.Run(1.0f);
      // After the blast the enemy is at 50, the bazooka has 2 rounds left and no missile remains.
      Assert.Equal(50, w.enemy.GetLife());
      Assert.Equal(2, p.GetActualWeaponActualBullets());
      Assert.Empty(Object.FindObjectsOfType<GenericPhyMisil>());

      // With the launcher and 5 grenades, the first shot leaves the enemy at 50; after pitching
      // the view by 20, the second takes off 20 more.
      p.SetSelectedWeapon(2, 5);
      EngineHost.Run(1.0f);
      WeaponsScene.Hold("Action", 0.2f);
      EngineHost.Run(2.0f);
      Assert.Equal(4, p.GetActualWeaponActualBullets());
      Assert.Equal(50, w.enemy.GetLife());
      WeaponsScene.Pitch(20);
      WeaponsScene.Hold("Action", 0.2f);
      EngineHost.Run(2.0f);
      Assert.Equal(30, w.enemy.GetLife());
    }

    [Fact]
    public void AimNarrowsTheFieldOfViewUntilToggledBack()
    {
      WeaponsScene.World w = Start();
      Camera camera = w.player.GetComponentInChildren<Camera>();
      WeaponsScene.Press("Aim");
      EngineHost.Run(0.2f);
      Assert.Equal(20, camera.fieldOfView);
      // A second Aim press 0.2 s after the first leaves the view at 20; after 0.4 s more, the next
      // press restores 40.
      WeaponsScene.Press("Aim");
      EngineHost.Run(0.2f);
      Assert.Equal(20, camera.fieldOfView);
      EngineHost.Run(0.4f);
      WeaponsScene.Press("Aim");
      EngineHost.Run(0.2f);
      Assert.Equal(40, camera.fieldOfView);
    }

    [Fact]
    public void LifeDeathAndResurrection()
    {
      WeaponsScene.World w = Start();
      MainCharacter p = w.player;
      Transform container = WeaponsScene.Part(p, "PlayerContainer");
      Transform camera = WeaponsScene.Part(p, "FirstPersonCamera");
      // Two 10-point attacks in the same frame take off only 10; the container shakes and is back
      // at zero 0.6 s later.
      p.ReceiveAttack(10, "test");
      p.ReceiveAttack(10, "test");
      Assert.Equal(90, p.GetLife());
      EngineHost.Step();
      Assert.NotEqual(Vector3.zero, container.localPosition);
      EngineHost.Run(0.6f);
      Assert.Equal(Vector3.zero, container.localPosition);

      // After a lethal attack, holding Action fires nothing, the camera drops to 0.6 - 1.61 and
      // rolls 80 degrees, and the main mesh sits at -4.3.
      p.ReceiveAttack(1000, "test");
      Assert.True(p.GetDeadState());
      int ammo = p.GetActualWeaponActualBullets();
      WeaponsScene.Hold("Action", 1.0f);
      Assert.Equal(ammo, p.GetActualWeaponActualBullets());
      Assert.Equal(0.6f - 1.61f, camera.localPosition.y, 3);
      Assert.Equal(80, Mathf.Abs(Mathf.DeltaAngle(0, camera.localEulerAngles.z)), 1);
      Assert.Equal(-4.3f, WeaponsScene.Part(p, "MainMesh").localPosition.y, 3);

      // Resurrection gives 100 life; 0.25 s later the camera is still between its dead and
      // standing poses, and by 1.25 s it is back at 0.6 and firing works again.
      p.Resurrect("test");
      Assert.Equal(100, p.GetLife());
      EngineHost.Run(0.25f);
      Assert.InRange(camera.localPosition.y, 0.6f - 1.61f, 0.5f);
      Assert.InRange(Mathf.Abs(Mathf.DeltaAngle(0, camera.localEulerAngles.z)), 10, 70);
      EngineHost.Run(1.0f);
      Assert.Equal(0.6f, camera.localPosition.y, 3);
      WeaponsScene.Press("Action");
      Assert.Equal(ammo - 1, p.GetActualWeaponActualBullets());
      // AddLife stops at 100, so 30 plus 100 gives 100.
      p.SetLife(30);
      p.AddLife(100);
      Assert.Equal(100, p.GetLife());

      // The enemy still takes 10 from an attack when its hit sound list is empty.
      w.enemy.HitReceivedSoundList.Clear();
      w.enemy.ReceiveAttack(10, "test");
      Assert.Equal(90, w.enemy.GetLife());
    }

    [Fact]
    public void OnlyAFallOfMoreThanTwoSecondsKills()
    {
      WeaponsScene.World w = Start();
      MainCharacter p = w.player;
      // A drop from 6 lasts under two seconds and does no harm; one from 40 lasts longer and
      // kills, with the body ending at y 1.
      p.transform.position = new Vector3(0, 6, 0);
      EngineHost.Run(2.0f);
      Assert.False(p.GetDeadState());
      Assert.Equal(100, p.GetLife());
      p.transform.position = new Vector3(0, 40, 0);
      EngineHost.Run(4.0f);
      Assert.True(p.GetDeadState());
      Assert.Equal(1, p.transform.position.y, 3);
    }

    [Fact]
    public void RepositioningWaitsForTheFirstSecond()
    {
      // Only 0.5 s has run, so the first reposition call changes nothing; after 0.6 s more the
      // call moves the player to (0, 1, 0).
      WeaponsScene.World w = Start(false, 0.5f);
      MainCharacter p = w.player;
      p.transform.position = new Vector3(5, 1, 5);
      p.ReposionatePlayerToBase("test");
      Assert.Equal(new Vector3(5, 1, 5), p.transform.position);
      EngineHost.Run(0.6f);
      p.ReposionatePlayerToBase("test");
      Assert.Equal(new Vector3(0, 1, 0), p.transform.position);
    }

    [Fact]
    public void BulletTimeDrainsAndRechargesAndSpotlightToggles()
    {
      WeaponsScene.World w = Start();
      MainCharacter p = w.player;
      // Q starts bullet time at half speed. After 1 s the power is between 70 and 76, and by 4.5 s
      // it has run out with time back at 1. It stays at 0 for the next 8 s, then recharges to
      // between 20 and 32 within 2 s.
      WeaponsScene.PressKey(KeyCode.Q);
      EngineHost.Run(1.0f);
      Assert.Equal(0.5f, Time.timeScale);
      Assert.InRange(p.GetBulletTimePower(), 70, 76);
      EngineHost.Run(3.5f);
      Assert.Equal(1, Time.timeScale);
      Assert.Equal(0, p.GetBulletTimePower());
      EngineHost.Run(8.0f);
      Assert.Equal(0, p.GetBulletTimePower());
      EngineHost.Run(2.0f);
      Assert.InRange(p.GetBulletTimePower(), 20, 32);

      Light spot = WeaponsScene.Part(p, "Spotlight").GetComponent<Light>();
      Assert.False(spot.enabled);
      // Each E press toggles the spotlight, and a night scene starts with it already on.
      WeaponsScene.PressKey(KeyCode.E);
      Assert.True(spot.enabled);
      WeaponsScene.PressKey(KeyCode.E);
      Assert.False(spot.enabled);

      w = Start(true, 0.1f);
      Assert.True(WeaponsScene.Part(w.player, "Spotlight").GetComponent<Light>().enabled);
    }

    [Fact]
    public void EnemyChasesStopsShootsFleesAndFallsAsARagdoll()
    {
      WeaponsScene.World w = Start();
      MainCharacter e = w.enemy;
      UnityEngine.AI.NavMeshAgent agent = e.GetComponent<UnityEngine.AI.NavMeshAgent>();
      Animator animator = e.GetComponentInChildren<Animator>();
      // Set 12.5 away, over 150 frames the enemy uses agent speeds 4, 2 and 0 and all three leg
      // states, ends 5 to 6 from its target and fires at least one of its 12 rounds.
      e.transform.position = new Vector3(0, 1, 12.5f);
      HashSet<float> speeds = new HashSet<float>();
      HashSet<string> legs = new HashSet<string>();
      for (int i = 0; i < 150; i++)
      {
        EngineHost.Step();
        speeds.Add(agent.speed);
        foreach (string state in new[] { "IdleNormal", "WalkForwardNormal", "RunForwardNormal" })
          if (animator.GetCurrentAnimatorStateInfo(0).IsName(state)) legs.Add(state);
      }
      Assert.Equal(new HashSet<float> { 4, 2, 0 }, speeds);
      Assert.Equal(new HashSet<string> { "IdleNormal", "WalkForwardNormal", "RunForwardNormal" }, legs);
      Assert.InRange(Vector3.Distance(e.transform.position, e.actualAITarget.position), 5, 6);
      Assert.True(e.weaponList[0].ActualBullets < 12);
      Assert.Same(e.transform, w.partner.actualAITarget);
      // The partner keeps the enemy as its target after player2 is destroyed, and the first player
      // stays the Singleton.
      Object.Destroy(w.player2.gameObject);
      EngineHost.Step();
      Assert.Same(e.transform, w.partner.actualAITarget);
      Assert.Same(w.player, MainCharacter.Singleton);

      // Once the player is dead, the enemy's target becomes the partner.
      w.player.GoToDeadState("test");
      EngineHost.Step();
      Assert.Same(w.partner.transform, e.actualAITarget);

      // At 20 life the enemy moves at speed 4 for a second, covering about 4 and ending farther
      // from the partner.
      e.SetLife(20);
      Vector3 start = e.transform.position;
      float distance = Vector3.Distance(start, w.partner.transform.position);
      EngineHost.Run(1.0f);
      Assert.Equal(4, agent.speed);
      Assert.InRange(Vector3.Distance(e.transform.position, start), 3.5f, 4.5f);
      Assert.True(Vector3.Distance(e.transform.position, w.partner.transform.position) > distance);

      // On death the animator is turned off and the Hips body becomes physical; one step later the
      // partner no longer has a target.
      e.GoToDeadState("test");
      EngineHost.Step();
      Assert.False(animator.enabled);
      Assert.False(WeaponsScene.Part(e, "Hips").GetComponent<Rigidbody>().isKinematic);
      EngineHost.Step();
      Assert.Null(w.partner.actualAITarget);
    }

    [Fact]
    public void SwitchingCarriesWeaponAmmoAndLife()
    {
      WeaponsScene.World w = Start();
      MainCharacter p = w.player, p2 = w.player2;
      // Machine gun with 42 rounds and 70 life: C hides the first player and brings in player2 at
      // the same place with that weapon, ammo and life, as the new Singleton.
      p.SetSelectedWeapon(1, 42);
      p.SetLife(70);
      p.transform.position = new Vector3(3, 1, 3);
      EngineHost.Step();
      WeaponsScene.PressKey(KeyCode.C);
      Assert.False(p.gameObject.activeSelf);
      Assert.True(p2.gameObject.activeSelf);
      Assert.Same(p2, MainCharacter.Singleton);
      Assert.Equal(new Vector3(3, 1, 3), p2.transform.position);
      Assert.Equal("MACHINEGUN 42 70", WeaponsScene.WeaponName(p2) + " " + p2.GetActualWeaponActualBullets() + " " + p2.GetLife());

      // C does nothing while player2 is dead; after resurrection at 50 life, C switches back and
      // the first player takes that 50.
      p2.ReceiveAttack(20, "test");
      p2.GoToDeadState("test");
      WeaponsScene.PressKey(KeyCode.C);
      Assert.True(p2.gameObject.activeSelf);
      p2.Resurrect("test");
      p2.SetLife(50);
      WeaponsScene.PressKey(KeyCode.C);
      Assert.True(p.gameObject.activeSelf);
      Assert.Equal(50, p.GetLife());
    }
  }
}
