/*
 * Builds a three-scene game (Boot, Menu, Level) whose objects are made inside the host's
 * SceneLoaded callback, then scripts keys, clicks and touches against the HUD, pause menu,
 * on-screen buttons, a cartoon image, camera effects, the scene connector and BasicFunctions,
 * printing what each yields. Begin must come first: it resets the host and the project statics and
 * installs the callback, after which each SceneManager.LoadScene rebuilds Boot's connector or a
 * new Level whose handles are stored in Current. Because Current is replaced on every Level load,
 * Run re-reads it after each reload. Click, ClickButton and Touches turn screen fractions or
 * pixels into mouse and touch input that the Button2D, Button3D and joystick components read. The
 * player, Press, PressKey and Part come from WeaponsScene through the static using.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;
using RALNEVAN.OneClickWeaponCreator;
using RALNEVAN.SpecialInput;
using RALNEVAN.Characters.FirstPerson;
using static Example.WeaponsScene;

namespace Example
{
  /// <summary>
  /// The HUD scene: build list Boot (a SceneConnector with its LoadingBG), Menu (empty) and Level (a
  /// MainHUD with every child it looks up, the weapons scene's player, a camera with the image effects,
  /// a PostProcessHandler, on-screen Button2Ds "Action", "ContinueToGame" and "BackToMenu", and a
  /// Button3D "BulletTime").
  /// </summary>
  public static class HudScene
  {
    public class Level
    {
      /// <summary>
      /// Handles to what BuildLevel made, kept so Run can drive and inspect the level.
      /// </summary>
      public MainHUD hud; public MainCharacter player; public Camera camera;
      public GenericSceneConfiguration config; public Button2D action; public CartoonImage2D cartoon;
    }

    /// <summary>
    /// Replaced on each load of "Level"; a Level held in a local goes stale after a reload.
    /// </summary>
    public static Level Current;
    /// <summary>
    /// Scene names in load order since the last Begin; L() prints them to show when reloads
    /// happened.
    /// </summary>
    public static List<string> Loaded = new List<string>();

    static GameObject Child(Transform parent, string name, params System.Type[] types)
    {
      // The constructor adds the listed components; SetParent with false keeps the child's local
      // transform values.
      GameObject go = new GameObject(name, types);
      go.transform.SetParent(parent, false);
      return go;
    }

    // A fresh start: engine and project statics reset, settings in a new folder, loads build the scenes.
    public static void Begin()
    {
      EngineHost.Reset();
      // The list is static and would still hold players from an earlier level or run.
      MainCharacter.MainCharacterList.Clear();
      // These flags are statics that EngineHost.Reset does not clear.
      GenericSceneConfiguration.PAUSE_MODE = GenericSceneConfiguration.SHOP_MODE = false;
      GenericSceneConfiguration.DIFFICULTY_MODE = GenericSceneConfiguration.Difficulty.easy;
      ConfigSaver.Singleton = null;
      // Both sensitivities start at 2, so the later X slider change to 5 shows up in the
      // controller.
      RALNEVANFirstPersonController.XSENSITIBITY = RALNEVANFirstPersonController.YSENSITIBITY = 2f;
      // A new temporary folder each time, so settings saved in one run are not read back in the
      // next.
      Application.persistentDataPath = System.IO.Directory.CreateTempSubdirectory("hud").FullName;
      Loaded.Clear();
      // Build indices are Boot 0, Menu 1, Level 2, which is why GoToLevelByIndex(2) loads Level.
      EngineHost.SceneNames = new[] { "Boot", "Menu", "Level" };
      // Menu matches neither branch, so it loads as an empty scene.
      EngineHost.SceneLoaded = s =>
      {
        Loaded.Add(s.name);
        if (s.name == "Boot") BuildConnector();
        if (s.name == "Level") Current = BuildLevel();
      };
    }

    public static SceneConnector BuildConnector()
    {
      GameObject go = new GameObject("SceneConnector");
      // The Fadeable on LoadingBG is the loading fade Run samples after loading Boot.
      Child(go.transform, "LoadingBG", typeof(Image), typeof(Fadeable));
      return go.AddComponent<SceneConnector>();
    }

    // MainHUD with every child it finds by name, made before its Awake looks them up; the OptionsMenu's
    // on-screen ContinueToGame and BackToMenu at 0.3, 0.6 and 0.3, 0.4 of the screen.
    public static MainHUD BuildHUD()
    {
      Transform t = new GameObject("MainHUD", typeof(Canvas)).transform;
      Child(t, "MainCrosshair", typeof(Image), typeof(GenericCrosshair));
      foreach (string n in new[] { "StrokeBG", "BlackBG", "BulletTimeIdentifier" })
        Child(t, n, typeof(Image), typeof(Fadeable));
      foreach (string n in new[] { "LifeText", "BulletText", "BasicMessage", "SecondaryMessage" })
        Child(t, n, typeof(Text));
      Transform options = Child(t, "OptionsMenu", typeof(Canvas)).transform;
      // The options canvas starts hidden until the game is paused.
      options.GetComponent<Canvas>().enabled = false;
      string[] menuButtons = { "ContinueToGame", "BackToMenu" };
      for (int i = 0; i < menuButtons.Length; i++)
      {
        Transform button = Child(options, menuButtons[i], typeof(Image), typeof(Button2D)).transform;
        button.position = new Vector3(0.3f, 0.6f - 0.2f * i, 0);
        // Scale is a fraction of the screen: 0.2 wide and 0.1 high; ClickButton multiplies the
        // position by the screen size to hit the middle.
        button.localScale = new Vector3(0.2f, 0.1f, 1);
      }
      // Action is nested under PlayerButtons, where BuildLevel finds it with
      // GetComponentInChildren.
      Child(Child(t, "PlayerButtons").transform, "Action", typeof(Image), typeof(Button2D));
      Child(t, "CarButtons");
      Child(t, "AirButtons");
      foreach (string n in new[] { "XSensitibitySlider", "YSensitibitySlider" })
        Child(t, n, typeof(Slider)).GetComponent<Slider>().maxValue = 10;
      Transform missions = Child(t, "MissionsContainer").transform;
      missions.localPosition = new Vector3(0, -1000, 0);
      Child(missions, "MissionDescriptionText", typeof(Text), typeof(NormalMaterial));
      Child(missions, "MissionDescriptionBG", typeof(RawImage), typeof(NormalMaterial));
      Child(missions, "MissionStartingButton", typeof(Image), typeof(NormalMaterial));
      Child(missions, "MissionMinimalInformationText", typeof(Text), typeof(NormalMaterial));
      Child(missions, "MisisionSpecificInformationText", typeof(Text), typeof(NormalMaterial));
      Child(Child(t, "ScoresContainer").transform, "ScoreText", typeof(Text));
      return t.gameObject.AddComponent<MainHUD>();
    }

    /// <summary>
    /// The level: player at the origin; the effects camera (no ScreenSpaceAmbientOcclusion; DOF and
    /// bloom configured on) 20 to the right, looking +z at the Button3D box 5 ahead, at the centre of
    /// the screen; the Action Button2D at 0.9, 0.2 of the screen, a tenth of it wide and high.
    /// </summary>
    public static Level BuildLevel()
    {
      Level l = new Level();
      l.config = new GameObject("SceneConfiguration").AddComponent<GenericSceneConfiguration>();
      l.config.DOFEnabled = l.config.FastBloom = true;
      // A 1-high box centred at y = -0.5 puts the ground's top at y = 0.
      BoxCollider ground = new GameObject("Ground").AddComponent<BoxCollider>();
      ground.size = new Vector3(200, 1, 200);
      ground.center = new Vector3(0, -0.5f, 0);
      l.player = BuildPlayer("Player", Vector3.zero, 0);
      l.camera = new GameObject("MainCamera", typeof(Camera), typeof(WeAreTheMainCamera), typeof(DepthOfField),
        typeof(EdgeDetection), typeof(SepiaTone), typeof(BloomOptimized), typeof(NoiseAndGrain), typeof(Grayscale),
        typeof(Blur)).GetComponent<Camera>();
      // The camera sits at eye height 1.6, 20 to the side, and the Button3D below is 5 straight
      // ahead of it, so the box appears at the screen centre where Run clicks for bullet time.
      l.camera.transform.position = new Vector3(20, 1.6f, 0);
      new GameObject("PostProcessHandler", typeof(PostProcessHandler));
      new GameObject("BulletTime", typeof(BoxCollider), typeof(Button3D)).transform.position = new Vector3(20, 1.6f, 5);
      l.hud = BuildHUD();
      // The only Button2D under PlayerButtons is Action.
      l.action = l.hud.PlayerButtons.GetComponentInChildren<Button2D>();
      // Run presses Action by clicking 0.9 * Screen.width, 0.2 * Screen.height, matching this
      // position.
      l.action.transform.position = new Vector3(0.9f, 0.2f, 0);
      l.action.transform.localScale = new Vector3(0.1f, 0.1f, 1);
      l.cartoon = new GameObject("Cartoon", typeof(RectTransform), typeof(Image), typeof(CartoonImage2D)).GetComponent<CartoonImage2D>();
      l.cartoon.scaleAnimation = true;
      return l;
    }

    // The mouse held at x, y for `seconds`, then let go (the release is seen in the next frame).
    public static void Click(float x, float y, float seconds)
    {
      Input.mousePosition = new Vector3(x, y, 0); Input.SetMouseButton(0, true); EngineHost.Run(seconds); Input.SetMouseButton(0, false);
    }

    // A short click on the middle of the on-screen button of that name.
    public static void ClickButton(string name)
    {
      Vector3 p = GameObject.Find(name).transform.position;
      Click(p.x * Screen.width, p.y * Screen.height, 0.1f);
    }

    /// <summary>
    /// An on-screen button of that name (a Button2D at 0.85, 0.2 of the screen, a tenth of it wide and
    /// high) and the joystick at pixel 200, 200. Returns a finger (fingerId 0) on the button.
    /// </summary>
    public static Touch OnScreenControls(string button)
    {
      // The object's name is the button name that reads back through GetButton, as with "AirAccel"
      // in the helicopter scene.
      Transform t = new GameObject(button, typeof(Button2D)).transform;
      t.position = new Vector3(0.85f, 0.2f, 0);
      t.localScale = new Vector3(0.1f, 0.1f, 1);
      OnScreenJoystick();
      // The finger lands on the button's centre in pixels: on a 1000 x 500 screen, at 850, 100.
      return new Touch { fingerId = 0, position = new Vector2(0.85f * Screen.width, 0.2f * Screen.height) };
    }

    // The on-screen joystick, at pixel 200, 200.
    public static void OnScreenJoystick()
    {
      // Unlike the Button2D fractions, this position is taken as pixels.
      new GameObject("Joystick", typeof(RALNEVANNewJoystick)).transform.position = new Vector3(200, 200, 0);
    }

    // The fingers on the screen; as on a touch screen, the mouse is held at the first while any is down.
    public static void Touches(params Touch[] touches)
    {
      Input.SetTouches(touches);
      // The mouse stays down while any finger is down and goes up with the last one.
      Input.SetMouseButton(0, touches.Length > 0);
      if (touches.Length > 0)
        Input.mousePosition = new Vector3(touches[0].position.x, touches[0].position.y, 0);
    }

    /// <summary>
    /// Looks the child up by name under the current level's HUD, so it needs a Level loaded first.
    /// </summary>
    public static T Find<T>(string name) where T : Component { return BasicFunctions.GetTransformInChildsByName(Current.hud.transform, name).GetComponent<T>(); }

    public static string EffectsOn(Camera c)
    {
      List<string> on = new List<string>();
      foreach (MonoBehaviour m in c.GetComponents<MonoBehaviour>())
        if (m.GetType().Namespace == typeof(Blur).Namespace && m.enabled) on.Add(m.GetType().Name);
      return string.Join(" ", on);
    }

    static string L() { return " loaded [" + string.Join(" ", Loaded) + "]"; }
    static string State()
    {
      // options is true whenever GameObject.Find returns an object named OptionsMenu.
      return "pause " + GenericSceneConfiguration.PAUSE_MODE + ", options " + (GameObject.Find("OptionsMenu") != null)
        + ", timeScale " + Time.timeScale + "," + L();
    }

    static void Say(string s) { System.Console.WriteLine(s); }

    public static void Run()
    {
      Begin();
      SceneManager.LoadScene("Level");
      Level l = Current;
      EngineHost.Run(1f);
      Text ammo = Find<Text>("BulletText"), mission = Find<Text>("MissionDescriptionText");
      GameObject crosshair = Find<GenericCrosshair>("MainCrosshair").gameObject;
      Say("1. HUD: life " + Find<Text>("LifeText").text + ", ammo " + ammo.text);
      // Action is held 0.5 s through the input layer, then one more step lets the ammo text catch
      // up.
      Input.SetButton("Action", true); EngineHost.Run(0.5f); Input.SetButton("Action", false); EngineHost.Step();
      Say("   after shooting: ammo " + ammo.text);
      l.hud.ShowBasicMessage("HELLO", 1f);
      int shown = 0;
      // Counts, over 75 frames, how many show the BasicMessage text enabled for the 1 s message.
      for (int i = 0; i < 75; i++) { EngineHost.Step(); if (Find<Text>("BasicMessage").enabled) shown++; }
      Say("   BasicMessage HELLO (1 s) shown in " + shown + " of 75 frames");
      l.hud.ShowMissionDescriptionText("Find the box", 1f);
      EngineHost.Run(0.5f);
      // The mission text is sampled at 0.5 s and again at 1.5 s, before and after its 1 s duration
      // ends.
      Say("   mission text at 0.5 s: alpha " + mission.color.a + ", active " + mission.gameObject.activeSelf);
      EngineHost.Run(1f);
      Say("   mission text at 1.5 s: alpha " + mission.color.a + ", active " + mission.gameObject.activeSelf);
      // Aim is pressed twice; each print shows AimEnabled and the crosshair after that press.
      Press("Aim"); EngineHost.Run(0.5f);
      Say("   aiming " + l.player.AimEnabled + ": crosshair " + crosshair.activeSelf);
      Press("Aim");
      Say("   aiming " + l.player.AimEnabled + ": crosshair " + crosshair.activeSelf);
      // Q is held for 1 s while the bullet time power and bar are read, then pressed again.
      PressKey(KeyCode.Q); EngineHost.Run(1f);
      Say("   bullet time power " + l.player.GetBulletTimePower() + ": bar " + Find<Fadeable>("BulletTimeIdentifier").GetFading());
      PressKey(KeyCode.Q);
      l.player.autoReloadSceneOnDead = true;
      // A 1 s reload delay; the prints at 0.9 s and 1.2 s after the fatal attack fall on either
      // side of it.
      l.player.timeBeforeAutoReloadSceneOnDead = 1f;
      EngineHost.Step();
      l.player.ReceiveAttack(1000f, "HudScene");
      EngineHost.Run(0.9f);
      Say("   dead " + l.player.GetDeadState() + ", 0.9 s later" + L());
      EngineHost.Run(0.3f);
      Say("   1.2 s later" + L());

      // The reload built a new Level, so the handles are taken again.
      l = Current;
      EngineHost.Run(0.5f);
      PressKey(KeyCode.Escape); EngineHost.Step();
      Say("2. Pause: Escape -> " + State());
      PressKey(KeyCode.Return); EngineHost.Step();
      Say("   Return -> " + State());
      Press("Pause"); EngineHost.Step();
      string paused = State();
      // This press goes through the input layer; the loop below uses the on-screen button instead.
      Press("ContinueToGame"); EngineHost.Step();
      Say("   Pause -> " + paused + "; ContinueToGame -> " + State());
      for (int i = 1; i <= 2; i++)
      {
        // The pause and on-screen resume are done twice to show the second pause behaves like the
        // first.
        PressKey(KeyCode.Escape); EngineHost.Run(0.6f);
        paused = State();
        ClickButton("ContinueToGame"); EngineHost.Run(0.06f);
        Say("   Escape -> " + paused + "; on-screen ContinueToGame (pause " + i + ") -> " + State());
      }
      // Two Escapes with no frame between them.
      PressKey(KeyCode.Escape); PressKey(KeyCode.Escape);
      Say("   Escape, Escape -> " + State());
      PressKey(KeyCode.R);
      Say("   R -> " + State());
      // R may have reloaded the level, so Current is read again.
      l = Current;
      EngineHost.Run(0.2f);
      l.hud.XSensitibitySlider.value = 5f;
      EngineHost.Step();
      // Clearing the singleton makes the new ConfigSaver read from the settings file rather than
      // memory.
      ConfigSaver.Singleton = null;
      Say("   X slider 5 -> controller X " + RALNEVANFirstPersonController.XSENSITIBITY + ", a new ConfigSaver reads "
        + new ConfigSaver().parameters.actualXSensitibity);

      EngineHost.Run(0.5f);
      string before = l.player.GetActualWeaponActualBullets() + " -> ";
      // Clicks the Action button's pixel centre and holds it 0.3 s.
      Click(0.9f * Screen.width, 0.2f * Screen.height, 0.3f);
      Say("3. Buttons: Action held 0.3 s -> GetButton " + RALNEVANCrossPlatformInputManager.GetButton("Action")
        + ", bullets " + before + l.player.GetActualWeaponActualBullets());
      // The release is seen a frame later, so GetButton and GetButtonUp are read after this.
      EngineHost.Run(0.04f);
      Say("   let go -> GetButton " + RALNEVANCrossPlatformInputManager.GetButton("Action") + ", GetButtonUp "
        + RALNEVANCrossPlatformInputManager.GetButtonUp("Action"));
      // A click far from the Action button, to show bullets stay the same.
      Click(100, 600, 0.3f); EngineHost.Step();
      Say("   pointer outside -> bullets " + l.player.GetActualWeaponActualBullets());
      // The screen centre is where the Button3D box appears, so releasing over it fires
      // BulletTime.
      Click(Screen.width / 2f, Screen.height / 2f, 0.1f); EngineHost.Run(0.06f);
      Say("   Button3D BulletTime released over -> bullet time " + l.player.GetBulletTimeEnabled() + ", timeScale " + Time.timeScale);
      Click(Screen.width / 2f, Screen.height / 2f, 0.1f); EngineHost.Run(0.06f);
      OnScreenJoystick();
      Touch onAction = new Touch { fingerId = 0, position = new Vector2(0.9f * Screen.width, 0.2f * Screen.height) };
      float z = l.player.transform.position.z;
      before = l.player.GetActualWeaponActualBullets() + " -> ";
      // Finger 1 is 100 px above the joystick at pixel 200, 200, pushing it up while finger 0
      // holds Action; forward movement is measured along z.
      Touches(onAction, new Touch { fingerId = 1, position = new Vector2(200, 300) });
      EngineHost.Run(0.5f);
      Say("   a finger on Action, another pushes the joystick up 0.5 s -> GetButton Action " + RALNEVANCrossPlatformInputManager.GetButton("Action")
        + ", bullets " + before + l.player.GetActualWeaponActualBullets() + ", forward " + (l.player.transform.position.z - z).ToString("0.00"));
      z = l.player.transform.position.z;
      // Only the Action finger remains, so the joystick should drop to rest.
      Touches(onAction);
      EngineHost.Run(0.5f);
      Say("   joystick finger lifted -> joystick " + RALNEVANNewJoystick.Singleton.JoystickInput + ", GetButton Action "
        + RALNEVANCrossPlatformInputManager.GetButton("Action") + ", forward " + (l.player.transform.position.z - z).ToString("0.00"));
      Touches(); EngineHost.Run(0.06f);

      // Fades the image to 0.3, restarts its scale animation, then samples the x scale every 0.1 s
      // for 0.6 s.
      l.cartoon.SetFading(0.3f);
      l.cartoon.RestartScaleAnimation();
      string scales = "";
      for (int i = 0; i < 6; i++) { EngineHost.Run(0.1f); scales += " " + l.cartoon.transform.localScale.x.ToString("0.00"); }
      Say("4. CartoonImage2D: alpha " + l.cartoon.GetImageComponent().color.a + ", scale every 0.1 s:" + scales);

      Say("5. Effects on (DOF, bloom configured; no SSAO): " + EffectsOn(l.camera));
      // GrayScale is switched on in the configuration after the level was built, then the game is
      // paused to see whether the camera picks it up.
      l.config.GrayScale = true;
      PressKey(KeyCode.Escape);
      Say("   GrayScale configured later, paused: " + EffectsOn(l.camera));
      PressKey(KeyCode.Return);

      // A second Begin clears statics and the loaded list; loading Boot then builds the connector.
      Begin();
      SceneManager.LoadScene("Boot");
      Fadeable bg = GameObject.Find("LoadingBG").GetComponent<Fadeable>();
      // Samples the loading fade and the loaded scenes at 0.3, 0.6, 0.9 and 1.2 s.
      for (int i = 1; i <= 4; i++) { EngineHost.Run(0.3f); Say((i == 1 ? "6. SceneConnector: at " : "   at ") + (0.3f * i).ToString("0.0") + " s loading " + bg.GetFading().ToString("0.0") + "," + L()); }
      SceneConnector c = SceneConnector.Singleton;
      c.GoToLevelByIndex(2); EngineHost.Run(1.2f);
      Say("   GoToLevelByIndex(2) -> " + State());
      PressKey(KeyCode.Escape); PressKey(KeyCode.Escape); EngineHost.Run(1.2f);
      Say("   Escape, Escape -> " + State());
      c.GoToLevelByIndex(2); EngineHost.Run(1.2f);
      PressKey(KeyCode.Escape); EngineHost.Run(0.6f); ClickButton("BackToMenu"); EngineHost.Run(1.2f);
      Say("   GoToLevelByIndex(2), Escape, on-screen BackToMenu -> " + State());
      c.GoToLevelByIndex(2); EngineHost.Run(1.2f);
      c.GoToActualLevel(); EngineHost.Run(1.2f);
      Say("   GoToLevelByIndex(2), GoToActualLevel ->" + L());
      // Shop mode is set before pausing and going to the menu, to show whether the flag survives.
      GenericSceneConfiguration.SHOP_MODE = true;
      PressKey(KeyCode.Escape); c.GoToMenu(); EngineHost.Run(1.2f);
      Say("   shop, pause, GoToMenu -> shop " + GenericSceneConfiguration.SHOP_MODE + ", " + State());
      SceneConnector.JustReloadActualScene();
      Say("   JustReloadActualScene ->" + L());

      string m = "";
      for (int d = 0; d < 3; d++)
      {
        // Casting 0, 1 and 2 walks the first three Difficulty values in declaration order.
        GenericSceneConfiguration.DIFFICULTY_MODE = (GenericSceneConfiguration.Difficulty)d;
        m += " " + GenericSceneConfiguration.DIFFICULTY_MODE + " " + BasicFunctions.GetDifficultyMultiplier();
      }
      // With the connector destroyed, the multiplier is read again to show its value when no
      // SceneConnector exists.
      Object.Destroy(c.gameObject);
      Say("7. BasicFunctions: difficulty" + m + "; without SceneConnector " + BasicFunctions.GetDifficultyMultiplier());
      SceneManager.LoadScene("Level");
      Transform aim = Part(Current.player, "PlayerAim");
      // Walks up the parents from the player's aim part; from the camera, which is not under the
      // player, no MainCharacter is expected.
      Say("   up from PlayerAim: MainCharacter " + BasicFunctions.GetParentMainCharacter(aim).name + ", enemy base "
        + (BasicFunctions.GetParentGenericEnemyBase(aim) == null) + " null; from the camera: MainCharacter "
        + (BasicFunctions.GetParentMainCharacter(Current.camera.transform) == null) + " null");
    }
  }
}
