/*
 * Builds a first-person shooter scene out of bare GameObjects and puts MainCharacter, its weapons,
 * AI, HUD and character switching through six numbered checks, printing what each shows.
 * BuildPrefabs makes five weapon prefabs and three projectile prefabs, and BuildPlayer assembles a
 * character with every child found by name. Build adds the scene's handler objects, ground, target
 * boxes, enemy, partner, a second player and the HUD. Run drives everything with host input
 * helpers and direct calls, and each step builds on the state the step before it left: selected
 * weapon, life, position and the enemy's place ahead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RALNEVAN.Generic;
using RALNEVAN.OneClickWeaponCreator;
using RALNEVAN.Characters.FirstPerson;

namespace Example
{
  /// <summary>
  /// The weapons scene: a first-person player with every part MainCharacter looks up, weapons of
  /// several types, bullet/grenade/missile prefabs, particles and decals, an enemy with a third-person
  /// model, a partner, a second player for switching, and boxes to shoot at.
  /// </summary>
  public static class WeaponsScene
  {
    /// <summary>
    /// Prefabs shared by every character; weapons keeps BuildPrefabs' order, and Run picks by
    /// index: 2 launcher, 3 bazooka, 4 pistol.
    /// </summary>
    public class Prefabs
    {
      public List<GenericWeapon> weapons = new List<GenericWeapon>(); // rifle, machinegun, grenade launcher, bazooka, pistol
      public GameObject bullet, grenade, misil;
    }

    /// <summary>
    /// player2 is the character C switches to; only player and player2 go into
    /// MainCharactersHandler's list.
    /// </summary>
    public class World
    {
      public MainCharacter player, player2, enemy, partner;
      public MainCharactersHandler handler;
      public GameObject metalBox, plainBox;
      public Prefabs prefabs;
    }

    /// <summary>
    /// Components are passed to the GameObject constructor; SetParent with worldPositionStays false
    /// makes localPosition relative to the parent.
    /// </summary>
    static GameObject Child(Transform parent, string name, Vector3 localPosition, params System.Type[] types)
    {
      GameObject go = new GameObject(name, types);
      go.transform.SetParent(parent, false);
      go.transform.localPosition = localPosition;
      return go;
    }

    /// <summary>
    /// weaponName is the name upper-cased, e.g. RIFLE, which WeaponName and Ammo print. LaunchZone
    /// sits 1 ahead of the weapon's origin. RecoilSpeed 2 and aimFOV 20 are the same for all five
    /// weapons, and Run compares the aimed camera's field of view with 20.
    /// </summary>
    static GenericWeapon Weapon(string name, GenericWeapon.WeaponType type, int maxBullets, float damage, float minTime, bool recoil)
    {
      GameObject go = new GameObject(name);
      GenericWeapon w = go.AddComponent<GenericWeapon>();
      w.weaponType = type;
      w.weaponName = name.ToUpper();
      w.MaxBullets = maxBullets;
      w.Damage = damage;
      w.ShootMinTime = minTime;
      w.RecoilEnabled = recoil;
      w.RecoilSpeed = 2.0f;
      w.aimFOV = 20.0f;
      w.shootSound = new AudioClip();
      w.LaunchZone = Child(go.transform, "LaunchZone", new Vector3(0, 0, 1)).transform;
      EngineHost.MakePrefab(go);
      return w;
    }

    /// <summary>
    /// A bare root with the given components, registered with the host as a prefab.
    /// </summary>
    static GameObject Prefab(string name, params System.Type[] types)
    {
      GameObject go = new GameObject(name, types);
      EngineHost.MakePrefab(go);
      return go;
    }

    public static Prefabs BuildPrefabs()
    {
      Prefabs p = new Prefabs();
      p.weapons.Add(Weapon("Rifle", GenericWeapon.WeaponType.rifle, 30, 25, 0.3f, true));
      p.weapons.Add(Weapon("Machinegun", GenericWeapon.WeaponType.machinegun, 100, 10, 0.1f, false));
      p.weapons.Add(Weapon("Launcher", GenericWeapon.WeaponType.grenadeLauncher, 5, 20, 0.5f, true));
      p.weapons.Add(Weapon("Bazooka", GenericWeapon.WeaponType.bazooka, 3, 50, 1.0f, false));
      p.weapons.Add(Weapon("Pistol", GenericWeapon.WeaponType.basicGun, 12, 5, 0.4f, true));
      p.bullet = Prefab("PhyBullet", typeof(GenericPhyBullet));
      p.grenade = Prefab("PhyGrenade", typeof(GenericPhyGrenade));
      p.misil = Prefab("PhyMisil", typeof(GenericPhyMisil));
      return p;
    }

    /// <summary>
    /// A MainCharacter with every child it looks up by name, standing (feet on y = 0) at position and
    /// facing yaw. `weapons` null gives it all of the prefabs' weapons. A third-person character also
    /// gets a ThirdPersonCharacter child (Animator, Model, a ragdoll Hips).
    /// </summary>
    public static MainCharacter BuildPlayer(string name, Vector3 position, float yaw, Prefabs prefabs = null,
      GenericMainCharacter.cAIType ai = GenericMainCharacter.cAIType.noAI, bool thirdPerson = false, List<GenericWeapon> weapons = null)
    {
      // A null prefabs builds a fresh set, so a character built alone still has weapons and
      // projectiles; Build passes its own set so every character shares it.
      prefabs = prefabs ?? BuildPrefabs();
      GameObject root = new GameObject(name);
      // The root sits 1 above position, and the 2 high body box is centred on it, so the box's
      // bottom is at position.y.
      root.transform.position = position + Vector3.up;
      root.transform.rotation = Quaternion.Euler(0, yaw, 0);
      Transform t = root.transform;
      Child(t, "CharacterRigidBody", Vector3.zero, typeof(BoxCollider)).GetComponent<BoxCollider>().size = new Vector3(0.8f, 2, 0.8f);
      // The camera sits 0.6 above the root's centre, 1.6 over the feet, with a field of view of 40
      // at build time.
      Transform cam = Child(t, "FirstPersonCamera", new Vector3(0, 0.6f, 0), typeof(Camera), typeof(AudioSource)).transform;
      cam.GetComponent<Camera>().fieldOfView = 40;
      // WeapongLight is the light Run counts as the muzzle flash; Spotlight is the light Run reads
      // around its E presses.
      Child(cam, "WeapongLight", Vector3.zero, typeof(Light));
      Child(cam, "Spotlight", Vector3.zero, typeof(Light));
      Transform aim = Child(Child(cam, "PlayerContainer", Vector3.zero).transform, "PlayerAim", Vector3.zero).transform;
      GameObject mesh = Child(aim, "MainMesh", new Vector3(0, -0.3f, 0), typeof(Animation));
      Animation anim = mesh.GetComponent<Animation>();
      // Shoot clips are 0.1 s long except BazookaShoot at 1 s; All and the Guard clips are 1 s.
      // Each clip is registered as Weapon_ plus its key.
      foreach (string clip in new[] { "All", "RifleGuard", "RifleShoot", "MachinegunGuard", "MachinegunShoot", "BazookaGuard", "BazookaShoot" })
        anim.AddClip(new AnimationClip { length = clip.EndsWith("Shoot") && clip != "BazookaShoot" ? 0.1f : 1.0f }, "Weapon_" + clip);
      Transform m = mesh.transform;
      Child(m, "HandsOK", Vector3.zero, typeof(MeshRenderer));
      Child(m, "Bullet", Vector3.zero);
      Child(m, "Box001", Vector3.zero);
      string[] bases = { "Rifle", "MachineGun", "Bazooka" };
      // The Rifle, MachineGun and Bazooka bases get a skinned renderer with an empty mesh and a
      // <base>Type_Container child; the BasicGun and ShotGun bases get only a MeshFilter.
      foreach (string b in bases)
      {
        GameObject wb = Child(m, "WeaponBase_" + b, Vector3.zero, typeof(SkinnedMeshRenderer));
        wb.GetComponent<SkinnedMeshRenderer>().sharedMesh = new Mesh();
        Child(wb.transform, b + "Type_Container", Vector3.zero);
      }
      Child(m, "WeaponBase_BasicGun", Vector3.zero, typeof(MeshFilter));
      Child(m, "WeaponBase_ShotGun", Vector3.zero, typeof(MeshFilter));
      // ThirdPersonCharacter sits 1 below the root, at the feet; its Hips, with a Rigidbody and
      // collider, is the part Run reads as the ragdoll.
      if (thirdPerson)
      {
        GameObject tpc = Child(t, "ThirdPersonCharacter", Vector3.down, typeof(Animator));
        Child(tpc.transform, "Model", Vector3.zero, typeof(SkinnedMeshRenderer));
        Child(tpc.transform, "Hips", Vector3.up, typeof(Rigidbody), typeof(BoxCollider));
      }
      // The root is active, so each AddComponent runs that component's Awake at once, and every
      // child above already exists by then. The fields below are assigned after MainCharacter's
      // Awake.
      root.AddComponent<CharacterController>();
      root.AddComponent<RALNEVANFirstPersonController>();
      MainCharacter c = root.AddComponent<MainCharacter>();
      c.AIType = ai;
      // AI is on exactly when a type other than noAI is given.
      c.AIEnabled = ai != GenericMainCharacter.cAIType.noAI;
      // Copied into a new list, so characters built from the same prefabs.weapons do not share one
      // list object.
      c.weaponPrefabList = new List<GenericWeapon>(weapons ?? prefabs.weapons);
      c.genericBullet = prefabs.bullet;
      c.genericGrenade = prefabs.grenade;
      c.genericMisil = prefabs.misil;
      c.HitReceivedSoundList.Add(new AudioClip());
      c.sound_weDead = new AudioClip();
      return c;
    }

    /// <summary>
    /// A collider only, with no renderer, sized around its centre at position.
    /// </summary>
    static GameObject Box(string name, Vector3 position, Vector3 size)
    {
      GameObject box = new GameObject(name, typeof(BoxCollider));
      box.transform.position = position;
      box.GetComponent<BoxCollider>().size = size;
      return box;
    }

    /// <summary>
    /// The whole scene. The player stands at the origin facing +z, the enemy 20 ahead facing it (out
    /// of its detection range), the partner behind; the metal-marked box is 8 to the left, the plain
    /// box 8 to the right. The enemy's body is marked blood.
    /// </summary>
    public static World Build(bool night = false)
    {
      World w = new World();
      w.prefabs = BuildPrefabs();
      // NightScene comes from the night argument; Run's last check builds with true and reads the
      // spotlight.
      new GameObject("SceneConfiguration", typeof(GenericSceneConfiguration)).GetComponent<GenericSceneConfiguration>().NightScene = night;
      ParticleHandler particles = new GameObject("ParticleHandler", typeof(ParticleHandler)).GetComponent<ParticleHandler>();
      particles.sparkParticle = Prefab("Spark");
      particles.bloodParticle = Prefab("Blood");
      new GameObject("DecalHandler", typeof(DecalHandler)).GetComponent<DecalHandler>().decalPrefab = Prefab("Decal");
      // Ground 200 by 200 with its top face at y = 0.
      Box("Ground", new Vector3(0, -0.5f, 0), new Vector3(200, 1, 200));
      // Both boxes are 2 on a side and centred at y 1. Only the metal one gets a
      // DecalAndParticleType, so Run can compare what a hit on each leaves behind.
      w.metalBox = Box("MetalBox", new Vector3(-8, 1, 0), new Vector3(2, 2, 2));
      w.metalBox.AddComponent<DecalAndParticleType>().particleType = DecalAndParticleType.ParticleType.metal;
      w.plainBox = Box("PlainBox", new Vector3(8, 1, 0), new Vector3(2, 2, 2));

      w.player = BuildPlayer("Player", Vector3.zero, 0, w.prefabs);
      w.player2 = BuildPlayer("Player2", new Vector3(0, 0, -40), 0, w.prefabs);
      // The enemy is third-person and carries only the pistol, prefabs.weapons[4]; yaw 180 turns
      // it to face the player.
      w.enemy = BuildPlayer("Enemy", new Vector3(0, 0, 20), 180, w.prefabs, GenericMainCharacter.cAIType.enemy, true,
        new List<GenericWeapon> { w.prefabs.weapons[4] });
      // The blood marking goes on the enemy's CharacterRigidBody child, its body box.
      Part(w.enemy, "CharacterRigidBody").gameObject
        .AddComponent<DecalAndParticleType>().particleType = DecalAndParticleType.ParticleType.blood;
      w.partner = BuildPlayer("Partner", new Vector3(4, 0, -2), 0, w.prefabs, GenericMainCharacter.cAIType.partner, false,
        new List<GenericWeapon> { w.prefabs.weapons[4] });
      // Only the two players are listed, and they are the pair C switches between.
      w.handler = new GameObject("MainCharactersHandler").AddComponent<MainCharactersHandler>();
      w.handler.MainCharactersList.Add(w.player);
      w.handler.MainCharactersList.Add(w.player2);
      HudScene.BuildHUD();
      return w;
    }

    public static string WeaponName(MainCharacter c) { return c.weaponList[c.selectedWeapon].weaponName; }

    public static string Ammo(MainCharacter c)
    {
      List<string> all = new List<string>();
      // Every weapon's name and ActualBullets, in weaponList order, joined by commas.
      foreach (GenericWeapon w in c.weaponList) all.Add(w.weaponName + " " + w.ActualBullets);
      return string.Join(", ", all);
    }

    public static int Count(string container)
    {
      GameObject go = GameObject.Find(container);
      // A container not found counts as 0; Run reads _PARTICLES and _DECALS this way.
      return go ? go.transform.childCount : 0;
    }

    // Host input: a named button or key held for one frame (or `seconds`), then let go for one.
    public static void Press(string button) { Hold(button, 0.02f); }
    /// <summary>
    /// Key down for one Step, then up for one.
    /// </summary>
    public static void PressKey(KeyCode key) { Input.SetKey(key, true); EngineHost.Step(); Input.SetKey(key, false); EngineHost.Step(); }
    /// <summary>
    /// Held for Run(seconds), then released for one Step; Press uses 0.02 s, a single frame.
    /// </summary>
    public static void Hold(string button, float seconds) { Input.SetButton(button, true); EngineHost.Run(seconds); Input.SetButton(button, false); EngineHost.Step(); }

    public static void Face(MainCharacter c, float yaw) { c.transform.rotation = Quaternion.Euler(0, yaw, 0); }

    /// <summary>
    /// Turns the character's view up (positive) or down by about `degrees` with one frame of mouse.
    /// </summary>
    public static void Pitch(float degrees)
    {
      // Mouse Y is set for exactly one Step and cleared right after, so the turn happens only
      // once.
      Input.SetAxis("Mouse Y", degrees / RALNEVANFirstPersonController.YSENSITIBITY);
      EngineHost.Step();
      Input.SetAxis("Mouse Y", 0);
    }

    /// <summary>
    /// Finds a descendant by name; Run uses it for character parts and HUD texts alike.
    /// </summary>
    public static Transform Part(Component c, string name) { return RALNEVAN.Basics.BasicFunctions.GetTransformInChildsByName(c.transform, name); }

    static void Say(string s) { System.Console.WriteLine(s); }

    /// <summary>
    /// A text of the HUD (HudScene.BuildHUD's MainHUD); Message() is the last basic message shown.
    /// </summary>
    public static string Hud(string name) { return Part(MainHUD.Singleton, name).GetComponent<Text>().text; }
    public static string Message() { return Hud("BasicMessage"); }

    static string Layer(Animator a, int layer)
    {
      // Returns the first of these five state names the layer is in, or "-" for any other state.
      foreach (string s in new[] { "IdleNormal", "WalkForwardNormal", "RunForwardNormal", "PistolArmed", "ReceiveHit" })
        if (a.GetCurrentAnimatorStateInfo(layer).IsName(s)) return s;
      return "-";
    }

    static string AI(MainCharacter c)
    {
      Transform target = c.actualAITarget;
      // The distance is 0 when there is no target; the agent speed comes from the character's
      // NavMeshAgent.
      return string.Format("{0}: target {1} at {2:0.0}, agent speed {3}, life {4}, ammo {5}", c.name, target ? target.name : "none",
        target ? Vector3.Distance(c.transform.position, target.position) : 0, c.GetComponent<UnityEngine.AI.NavMeshAgent>().speed,
        c.GetLife(), c.GetActualWeaponActualBullets());
    }

    public static void Run()
    {
      EngineHost.Reset();
      World w = Build();
      MainCharacter p = w.player;
      EngineHost.Run(1.0f);
      Transform mesh = Part(p, "MainMesh");
      Light flash = Part(p, "WeapongLight").GetComponent<Light>();
      Camera camera = p.GetComponentInChildren<Camera>();

      Say("== 1 Shooting: " + WeaponName(p) + " " + p.GetActualWeaponActualBullets() + ", enemy life " + w.enemy.GetLife());
      // Facing +z, the shot goes toward the enemy 20 ahead.
      Press("Action");
      EngineHost.Run(0.2f);
      Say("at the enemy: ammo " + p.GetActualWeaponActualBullets() + ", enemy life " + w.enemy.GetLife() + ", blood particles " + Count("_PARTICLES"));
      EngineHost.Run(0.6f);
      // Yaw −90 faces −x, toward the metal box at x −8; yaw 90 later faces the plain box at +8.
      Face(p, -90);
      Press("Action");
      EngineHost.Step();
      // Counts are read one frame after the shot and again 0.6 s later, to see whether the
      // particles are cleared.
      string marked = "at the metal box: particles " + Count("_PARTICLES") + ", decals " + Count("_DECALS");
      EngineHost.Run(0.6f);
      Say(marked + "; 0.6 s later particles " + Count("_PARTICLES"));
      Face(p, 90);
      Press("Action");
      EngineHost.Step();
      Say("at the plain box: particles " + Count("_PARTICLES") + ", decals " + Count("_DECALS"));
      int ammo = p.GetActualWeaponActualBullets();
      Input.SetButton("Action", true);
      int flashes = 0; float recoil = 0;
      // 50 frames, 1 s of held fire: counts the frames with the flash light on, and tracks the
      // lowest local z of the weapon mesh (which starts at 0) as the recoil.
      for (int i = 0; i < 50; i++)
      {
        EngineHost.Step();
        if (flash.enabled) flashes++;
        recoil = Mathf.Min(recoil, mesh.localPosition.z);
      }
      Input.SetButton("Action", false);
      EngineHost.Step();
      Say("Action held 1 s: " + (ammo - p.GetActualWeaponActualBullets()) + " shots (ShootMinTime 0.3 s), light lit " + flashes
        + " frames, recoil back to z " + recoil.ToString("0.00") + ", decals " + Count("_DECALS"));
      Face(p, 0);

      Say("== 2 Weapons");
      string shown = "ChangeWeapon:";
      // One press per weapon in the list, collecting the message each press shows.
      for (int i = 0; i < p.weaponList.Count; i++)
      {
        Press("ChangeWeapon");
        shown += " " + Message();
      }
      Say(shown);
      EngineHost.Run(1.0f);
      // The rifle is left one round; 0.3 s of fire empties it, and the message and the selection
      // show what follows.
      p.weaponList[0].ActualBullets = 1;
      Hold("Action", 0.3f);
      Say("rifle emptied: " + Message() + " now " + WeaponName(p) + " | " + Ammo(p));
      // Every weapon emptied, to show which weapon stays selected then.
      foreach (GenericWeapon wp in p.weaponList) wp.ActualBullets = 0;
      Hold("Action", 0.3f);
      Say("none has ammo: " + Message() + " keeps " + WeaponName(p));
      p.ReloadAKTypeWeapons();
      // Each call shows its own message, so the first is saved before the next call replaces it.
      string reloaded = Message();
      p.AddANewMisilToBazookaTypeWeapons();
      Say(reloaded + " " + Message() + " " + Ammo(p));
      p.ReloadAllWeapons();
      // Index 3 is the bazooka in BuildPrefabs' order, reselected with its current bullets.
      p.SetSelectedWeapon(3, p.weaponList[3].ActualBullets);
      EngineHost.Run(1.0f);
      w.enemy.SetLife(100);
      float lifeBefore = w.enemy.GetLife();
      Input.SetButton("Action", true);
      float launched = -1;
      // 40 frames, 0.8 s; launched is the time of the first frame in which a GenericPhyMisil
      // exists, i × 0.02, or −1 if none appears.
      for (int i = 1; i <= 40; i++)
      {
        EngineHost.Step();
        if (launched < 0 && Object.FindObjectsOfType<GenericPhyMisil>().Length > 0) launched = i * 0.02f;
      }
      Input.SetButton("Action", false);
      EngineHost.Run(1.0f);
      Say("bazooka: missile out " + launched.ToString("0.00") + " s into the shot (pool of " + GenericPhyMisil.MAX_MISIL_NUMBER + "), ammo "
        + p.GetActualWeaponActualBullets() + ", enemy life " + lifeBefore + " -> " + w.enemy.GetLife());
      // Index 2 is the grenade launcher; Pitch(20) raises the view before firing, and Pitch(−20)
      // afterwards levels it again.
      p.SetSelectedWeapon(2, p.weaponList[2].ActualBullets);
      EngineHost.Run(1.0f);
      Pitch(20);
      lifeBefore = w.enemy.GetLife();
      Hold("Action", 0.2f);
      EngineHost.Run(2.0f);
      Say("grenade launcher, 20 deg up: ammo " + p.GetActualWeaponActualBullets() + ", enemy life " + lifeBefore + " -> " + w.enemy.GetLife());
      Pitch(-20);
      // Aim is read 0.6 s after the first press; the second press toggles back, and the view is
      // read 0.3 s later.
      Press("Aim");
      EngineHost.Run(0.6f);
      float aimed = camera.fieldOfView;
      Press("Aim");
      EngineHost.Run(0.3f);
      Say("Aim: field of view " + aimed + " (aimFOV 20); Aim again: " + camera.fieldOfView + " (defaultFov " + p.defaultFov + ")");

      Say("== 3 Life");
      // Two attacks before any Step, to see how attacks within one frame combine.
      p.ReceiveAttack(10, "scene");
      p.ReceiveAttack(10, "scene");
      EngineHost.Step();
      Say("two attacks in one frame: life " + p.GetLife() + ", camera shake " + Part(p, "PlayerContainer").localPosition.z.ToString("0.000")
        + ", HUD flash " + Part(MainHUD.Singleton, "StrokeBG").GetComponent<Fadeable>().GetFading().ToString("0.00"));
      EngineHost.Run(0.6f);
      p.ReceiveAttack(10, "scene");
      Say("0.6 s later one more: life " + p.GetLife());
      EngineHost.Run(0.6f);
      // 1000 damage kills; Action is then held 1 s, and the bullet difference counts the shots
      // fired while dead.
      p.ReceiveAttack(1000, "scene");
      ammo = p.GetActualWeaponActualBullets();
      Hold("Action", 1.0f);
      Say("dead " + p.GetDeadState() + ": camera y " + camera.transform.localPosition.y.ToString("0.00") + ", roll " + Mathf.DeltaAngle(0, camera.transform.localEulerAngles.z).ToString("0")
        + ", weapon y " + mesh.localPosition.y.ToString("0.0") + ", shots while dead " + (ammo - p.GetActualWeaponActualBullets()));
      // Camera height and roll are sampled 0.25 s and 1 s after Resurrect.
      p.Resurrect("scene");
      EngineHost.Run(0.25f);
      string rising = ", 0.25 s in: camera y " + camera.transform.localPosition.y.ToString("0.00") + ", roll " + Mathf.DeltaAngle(0, camera.transform.localEulerAngles.z).ToString("0");
      EngineHost.Run(0.75f);
      string alive = "Resurrect: life " + p.GetLife() + rising + ", 1 s in: camera y " + camera.transform.localPosition.y.ToString("0.00");
      p.SetLife(30);
      p.AddLife(100);
      Say(alive + "; AddLife(100) from 30: life " + p.GetLife());
      // Dropped from height 40 with 4 s to land; the print shows whether the fall kills.
      p.transform.position = new Vector3(0, 40, 0);
      EngineHost.Run(4.0f);
      Say("fell from 40: dead " + p.GetDeadState() + ", life " + p.GetLife());
      p.Resurrect("scene");
      p.transform.position = new Vector3(5, 1, 5);
      p.ReposionatePlayerToBase("scene");
      Say("ReposionatePlayerToBase: at " + p.transform.position);
      EngineHost.Run(1.0f);

      Say("== 4 Bullet time and spotlight");
      // Q down for one frame, then samples at 1, 4.5, 13.5 and 16.5 s after it, the waits adding
      // up.
      PressKey(KeyCode.Q);
      foreach (float seconds in new[] { 1.0f, 3.5f, 9.0f, 3.0f })
      {
        EngineHost.Run(seconds);
        Say("after " + seconds + " s more: time scale " + Time.timeScale + ", power " + p.GetBulletTimePower().ToString("0"));
      }
      Light spot = Part(p, "Spotlight").GetComponent<Light>();
      string spots = "spotlight " + spot.enabled;
      // E pressed twice; the spotlight state is recorded before, after one press and after two.
      PressKey(KeyCode.E);
      spots += ", E: " + spot.enabled;
      PressKey(KeyCode.E);
      Say(spots + ", E: " + spot.enabled + " | HUD life " + Hud("LifeText") + ", bullets " + Hud("BulletText"));

      Say("== 5 AI");
      // The enemy moves to z 12.5, nearer than its start at 20, and both it and the player get
      // full life.
      w.enemy.transform.position = new Vector3(0, 1, 12.5f);
      w.enemy.SetLife(100);
      p.SetLife(100);
      Animator animator = w.enemy.GetComponentInChildren<Animator>();
      // Six samples 0.5 s apart, 3 s in all, of the enemy's and the partner's AI.
      for (int i = 0; i < 6; i++)
      {
        EngineHost.Run(0.5f);
        Say(AI(w.enemy) + ", animator " + Layer(animator, 0) + "/" + Layer(animator, 1) + " | " + AI(w.partner));
      }
      w.enemy.SetLife(20);
      EngineHost.Run(1.0f);
      Say("enemy life 20, scared: " + AI(w.enemy) + ", animator " + Layer(animator, 0));
      // Read 0.5 s after death: the enemy's Animator and its Hips ragdoll.
      w.enemy.GoToDeadState("scene");
      EngineHost.Run(0.5f);
      Say("enemy dead " + w.enemy.GetDeadState() + ": animator on " + animator.enabled + ", ragdoll kinematic "
        + Part(w.enemy, "Hips").GetComponent<Rigidbody>().isKinematic + " | " + AI(w.partner));

      Say("== 6 Switching");
      // The player gets distinct values (weapon 1 with 42 bullets, life 70, position (3, 1, 3)),
      // so the switch back can show whether they were kept.
      p.SetSelectedWeapon(1, 42);
      p.SetLife(70);
      p.transform.position = new Vector3(3, 1, 3);
      EngineHost.Step();
      PressKey(KeyCode.C);
      Say("C: Player active " + p.gameObject.activeSelf + ", Player2 active " + w.player2.gameObject.activeSelf + " at " + w.player2.transform.position
        + " with " + WeaponName(w.player2) + " " + w.player2.GetActualWeaponActualBullets() + ", life " + w.player2.GetLife());
      // player2 takes 20 damage and fires for 0.5 s before C switches back.
      w.player2.ReceiveAttack(20, "scene");
      Hold("Action", 0.5f);
      PressKey(KeyCode.C);
      Say("C: Player active " + p.gameObject.activeSelf + " with " + WeaponName(p) + " " + p.GetActualWeaponActualBullets() + ", life " + p.GetLife());
      // player2 is destroyed, then after one Step the static MainCharacterList count and the
      // Singleton are read.
      Object.Destroy(w.player2.gameObject);
      EngineHost.Step();
      Say("Player2 destroyed: characters left " + MainCharacter.MainCharacterList.Count + ", Singleton " + MainCharacter.Singleton.name);

      // A fresh night scene; the spotlight is read after one Step.
      EngineHost.Reset();
      w = Build(true);
      EngineHost.Step();
      Say("night scene: spotlight " + Part(w.player, "Spotlight").GetComponent<Light>().enabled);
    }
  }
}
