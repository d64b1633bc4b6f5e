/*
 * Loads scenes through HudScene and SceneManager and checks the HUD, pause menu, on-screen
 * buttons, post-process effects, scene connector and parent lookups by reading back texts, fades,
 * active flags, time scale and the list of loaded scenes. Most tests begin with HudScene.Begin,
 * load a scene, then advance time with EngineHost.Step or Run before each assertion. Input enters
 * through WeaponsScene.Press and PressKey or HudScene.Click. GenericSceneConfiguration.PAUSE_MODE
 * and the controller's sensitivities are static, so they are kept across the scene reloads inside
 * one test.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;
using RALNEVAN.OneClickWeaponCreator;
using RALNEVAN.SpecialInput;
using RALNEVAN.Characters.FirstPerson;
using Example;
using Xunit;

namespace Tests
{
  public class HudTests
  {
    /// <summary>
    /// Running a second after loading lets the scene settle before a test reads it; the level
    /// returned is the one HudScene holds as current.
    /// </summary>
    static HudScene.Level Level()
    {
      HudScene.Begin();
      SceneManager.LoadScene("Level");
      EngineHost.Run(1f);
      return HudScene.Current;
    }

    static Text Text(string name) { return HudScene.Find<Text>(name); }

    [Fact]
    public void Hud_FollowsThePlayer_BlinksMessages_FadesMissionTexts()
    {
      HudScene.Level l = Level();
      Assert.Equal("100", Text("LifeText").text);
      Assert.Equal("30/30", Text("BulletText").text);
      // The life text changes only after a step: a 10-point attack turns 100 into 90.
      l.player.ReceiveAttack(10f, "test");
      EngineHost.Step();
      Assert.Equal("90", Text("LifeText").text);

      l.hud.ShowBasicMessage("HELLO", 1f);
      int shown = 0;
      for (int i = 0; i < 100; i++) { EngineHost.Step(); if (Text("BasicMessage").enabled) shown++; }
      Assert.InRange(shown, 20, 30); // a quarter second in each half second, for 1 s
      // After 100 steps the 1 s message time is over and the text stays off.
      Assert.False(Text("BasicMessage").enabled);

      Text mission = Text("MissionMinimalInformationText");
      // At 0.1 s the text is half faded in; by 0.6 s its alpha has reached 1 and stays there. By
      // 1.6 s, past the 1 s it is shown for, the object is switched off.
      l.hud.ShowMissionMinimalInformationText("Go", 1f);
      EngineHost.Run(0.1f);
      Assert.True(mission.gameObject.activeSelf);
      Assert.InRange(mission.color.a, 0.3f, 0.5f); // 4 per second
      EngineHost.Run(0.5f);
      Assert.Equal(1f, mission.color.a);
      EngineHost.Run(1f);
      Assert.False(mission.gameObject.activeSelf);
    }

    [Fact]
    public void Hud_HidesCrosshairWhileAiming_ShowsBulletTime_ReloadsAfterDeath()
    {
      HudScene.Level l = Level();
      // Aiming hides the crosshair. With CrosshairAllowed false it stays hidden after the second
      // Aim press, and it comes back one step after CrosshairAllowed is set true again.
      WeaponsScene.Press("Aim");
      Assert.False(HudScene.Find<GenericCrosshair>("MainCrosshair").gameObject.activeSelf);
      l.hud.CrosshairAllowed = false;
      EngineHost.Run(0.6f);
      WeaponsScene.Press("Aim");
      Assert.False(HudScene.Find<GenericCrosshair>("MainCrosshair").gameObject.activeSelf);
      l.hud.CrosshairAllowed = true;
      EngineHost.Step();
      Assert.True(HudScene.Find<GenericCrosshair>("MainCrosshair").gameObject.activeSelf);

      // Q switches bullet time on for a second and then off. The BulletTimeIdentifier fade then
      // mirrors the remaining power on a 0 to 1 scale, for example 80 power gives 0.8, and some
      // power has been used.
      WeaponsScene.PressKey(KeyCode.Q);
      EngineHost.Run(1f);
      WeaponsScene.PressKey(KeyCode.Q);
      Assert.Equal(l.player.GetBulletTimePower() / 100f, HudScene.Find<Fadeable>("BulletTimeIdentifier").GetFading(), 3);
      Assert.True(l.player.GetBulletTimePower() < 100f);

      // With an automatic reload 1 s after death, a 1000-point attack has not reloaded by 0.8 s
      // but has loaded "Level" a second time by 1.4 s.
      l.player.autoReloadSceneOnDead = true;
      l.player.timeBeforeAutoReloadSceneOnDead = 1f;
      EngineHost.Step();
      l.player.ReceiveAttack(1000f, "test");
      EngineHost.Run(0.8f);
      Assert.Single(HudScene.Loaded);
      EngineHost.Run(0.6f);
      Assert.Equal(new[] { "Level", "Level" }, HudScene.Loaded);
    }

    [Fact]
    public void PauseMenu_PausesResumesReloads_AndSavesSensitivity()
    {
      HudScene.Level l = Level();
      // Escape enters pause at once: the options menu exists and the time scale is 0.
      // ContinueToGame undoes both after one step.
      WeaponsScene.PressKey(KeyCode.Escape);
      Assert.True(GenericSceneConfiguration.PAUSE_MODE);
      Assert.NotNull(GameObject.Find("OptionsMenu"));
      Assert.Equal(0f, Time.timeScale);
      WeaponsScene.Press("ContinueToGame");
      EngineHost.Step();
      Assert.False(GenericSceneConfiguration.PAUSE_MODE);
      Assert.Null(GameObject.Find("OptionsMenu"));
      Assert.Equal(1f, Time.timeScale);

      // The on-screen ContinueToGame resumes once faded in, in a second pause as in the first.
      for (int pause = 0; pause < 2; pause++)
      {
        // The 0.6 s wait lets the on-screen button fade in before the click; 0.06 s later, pause
        // has ended and time runs at scale 1.
        WeaponsScene.PressKey(KeyCode.Escape);
        EngineHost.Run(0.6f);
        Assert.Equal(0f, Time.timeScale);
        HudScene.ClickButton("ContinueToGame");
        EngineHost.Run(0.06f);
        Assert.False(GenericSceneConfiguration.PAUSE_MODE);
        Assert.Equal(1f, Time.timeScale);
      }

      // Without a SceneConnector a second Escape only leaves pause.
      WeaponsScene.Press("Pause");
      // After pause is entered through the Pause button, Escape only leaves it, and Loaded still
      // holds one entry. R afterwards reloads the level, giving two.
      WeaponsScene.PressKey(KeyCode.Escape);
      Assert.False(GenericSceneConfiguration.PAUSE_MODE);
      Assert.Single(HudScene.Loaded);
      WeaponsScene.PressKey(KeyCode.R);
      Assert.Equal(2, HudScene.Loaded.Count);

      // The reload made new HUD objects, so the current level is fetched again before its slider
      // is used.
      l = HudScene.Current;
      EngineHost.Run(0.2f);
      // A slider value of 7 reaches the controller's static Y sensitivity after a step and is also
      // saved. With the Singleton cleared, a new ConfigSaver reads 7 back from storage, while X
      // sensitivity keeps 2.
      l.hud.YSensitibitySlider.value = 7f;
      EngineHost.Step();
      Assert.Equal(7f, RALNEVANFirstPersonController.YSENSITIBITY);
      ConfigSaver.Singleton = null;
      Assert.Equal(7f, new ConfigSaver().parameters.actualYSensitibity);
      Assert.Equal(2f, ConfigSaver.Singleton.parameters.actualXSensitibity);
    }

    [Fact]
    public void Buttons_PressTheirVirtualButtons_OnlyOnceFadedInAndUnderThePointer()
    {
      HudScene.Begin();
      SceneManager.LoadScene("Level");
      HudScene.Level l = HudScene.Current;
      // The point at 90% across and 20% up is expected to lie on the Action button.
      float x = 0.9f * Screen.width, y = 0.2f * Screen.height;
      HudScene.Click(x, y, 0.2f); // still fading in
      EngineHost.Run(0.1f);
      // A click made while the button fades in neither presses Action nor fires, so all 30 bullets
      // remain.
      Assert.False(RALNEVANCrossPlatformInputManager.GetButton("Action"));
      Assert.Equal(30, l.player.GetActualWeaponActualBullets());

      EngineHost.Run(1f);
      HudScene.Click(Screen.width - 10, y, 0.2f); // right of the button
      EngineHost.Step();
      Assert.Equal(30, l.player.GetActualWeaponActualBullets());

      // A point 4% of the screen right of and below the first one still hits the button. A 0.4 s
      // press holds Action and fires at once. The button is released one step later, and
      // GetButtonUp reports the release on the step after that.
      HudScene.Click(x + 0.04f * Screen.width, y - 0.04f * Screen.height, 0.4f);
      Assert.True(RALNEVANCrossPlatformInputManager.GetButton("Action"));
      Assert.True(l.player.GetActualWeaponActualBullets() < 30);
      EngineHost.Step();
      Assert.False(RALNEVANCrossPlatformInputManager.GetButton("Action"));
      EngineHost.Step();
      Assert.True(RALNEVANCrossPlatformInputManager.GetButtonUp("Action"));

      // A click at the screen centre turns bullet time on within 0.06 s.
      HudScene.Click(Screen.width / 2f, Screen.height / 2f, 0.1f);
      EngineHost.Run(0.06f);
      Assert.True(l.player.GetBulletTimeEnabled());

      // Without WeAreTheMainCamera, Camera.main sees it.
      Object.DestroyImmediate(l.camera.gameObject);
      // Naming it MainCamera lets the stub's Camera.main pick it once the level camera is gone;
      // from there the same centre click is expected to leave bullet time off.
      Camera main = new GameObject("MainCamera", typeof(Camera)).GetComponent<Camera>();
      main.transform.position = new Vector3(20, 1.6f, 0);
      HudScene.Click(Screen.width / 2f, Screen.height / 2f, 0.1f);
      EngineHost.Run(0.06f);
      Assert.False(l.player.GetBulletTimeEnabled());
    }

    [Fact]
    public void CartoonImage2D_ShowsFading_AndPlaysScaleFromRangeXToYToOne()
    {
      HudScene.Begin();
      CartoonImage2D c = new GameObject("C", typeof(RectTransform), typeof(Image), typeof(CartoonImage2D)).GetComponent<CartoonImage2D>();
      c.transform.localScale = new Vector3(2, 2, 1);
      c.scaleAnimation = true;
      // The fading reaches the Image alpha after one step. The base localScale of 2 doubles every
      // animation factor, so 0.5 and 1.5 show as about 1 and 3.
      c.SetFading(0.25f);
      EngineHost.Step();
      Assert.Equal(0.25f, c.GetImageComponent().color.a);
      Assert.Equal(2f, c.transform.localScale.x, 3); // at rest at the end: 1 times the base scale
      c.RestartScaleAnimation();
      float min = 9, max = 0;
      // The 30 steps cover the whole animation, which must end back at 1 times the base scale.
      for (int i = 0; i < 30; i++) { EngineHost.Step(); min = Mathf.Min(min, c.transform.localScale.x); max = Mathf.Max(max, c.transform.localScale.x); }
      Assert.InRange(min, 1f, 1.2f);  // 0.5 x 2
      Assert.InRange(max, 2.8f, 3.1f); // 1.5 x 2
      Assert.Equal(2f, c.transform.localScale.x, 3);
    }

    [Fact]
    public void PostProcessHandler_SwitchesEffectsOnce_SkipsMissing_BlurFollowsPause()
    {
      HudScene.Begin();
      SceneManager.LoadScene("Level");
      // Grayscale is switched on once: turning GrayScale false later leaves it on, while
      // PAUSE_MODE adds Blur after one step.
      HudScene.Current.config.GrayScale = true;
      HudScene.Current.config.SSAO = true; // not on the camera: skipped
      EngineHost.Step();
      Camera cam = HudScene.Current.camera;
      Assert.Equal("DepthOfField BloomOptimized Grayscale", HudScene.EffectsOn(cam));
      HudScene.Current.config.GrayScale = false;
      GenericSceneConfiguration.PAUSE_MODE = true;
      EngineHost.Step();
      Assert.Equal("DepthOfField BloomOptimized Grayscale Blur", HudScene.EffectsOn(cam));
    }

    [Fact]
    public void SceneConnector_LoadsBehindTheLoadingScreen_ClearsModesAtTheMenu()
    {
      HudScene.Begin();
      // Loading Boot shows the loading background. At 0.4 s only Boot is loaded and the background
      // alpha is 0.8. By 0.6 s Menu is the active scene, and by 1.2 s the background is switched
      // off.
      SceneManager.LoadScene("Boot");
      Fadeable bg = GameObject.Find("LoadingBG").GetComponent<Fadeable>();
      EngineHost.Run(0.4f);
      Assert.Equal(new[] { "Boot" }, HudScene.Loaded);
      Assert.Equal(0.8f, bg.GetComponent<Image>().color.a, 3);
      EngineHost.Run(0.2f);
      Assert.Equal("Menu", SceneManager.GetActiveScene().name);
      EngineHost.Run(0.6f);
      Assert.False(bg.gameObject.activeSelf);

      SceneConnector c = SceneConnector.Singleton;
      // Index 2 lands on Level within 1.2 s, and GoToActualLevel loads it again, so Loaded gains a
      // second "Level".
      c.GoToLevelByIndex(2);
      EngineHost.Run(1.2f);
      Assert.Equal("Level", SceneManager.GetActiveScene().name);
      c.GoToActualLevel();
      EngineHost.Run(1.2f);
      Assert.Equal(new[] { "Boot", "Menu", "Level", "Level" }, HudScene.Loaded);
      // Going to the menu clears both SHOP_MODE and the PAUSE_MODE that Escape has just set.
      GenericSceneConfiguration.SHOP_MODE = true;
      WeaponsScene.PressKey(KeyCode.Escape);
      c.GoToMenu();
      EngineHost.Run(1.2f);
      Assert.Equal("Menu", SceneManager.GetActiveScene().name);
      Assert.False(GenericSceneConfiguration.PAUSE_MODE || GenericSceneConfiguration.SHOP_MODE);
      // Here the reload needs no wait: Boot, Menu, Level, Level, Menu and this Menu make six
      // loads.
      SceneConnector.JustReloadActualScene();
      Assert.Equal(6, HudScene.Loaded.Count);
    }

    [Fact]
    public void BasicFunctions_DifficultyNeedsASceneConnector_ParentLookupsMayBeNull()
    {
      HudScene.Level l = Level();
      // With no SceneConnector the multiplier is 1 even on hard. Once one is built and has
      // stepped, hard gives 4, medium 2 and easy 1.
      GenericSceneConfiguration.DIFFICULTY_MODE = GenericSceneConfiguration.Difficulty.hard;
      Assert.Equal(1f, BasicFunctions.GetDifficultyMultiplier());
      HudScene.BuildConnector();
      EngineHost.Step();
      Assert.Equal(4f, BasicFunctions.GetDifficultyMultiplier());
      GenericSceneConfiguration.DIFFICULTY_MODE = GenericSceneConfiguration.Difficulty.medium;
      Assert.Equal(2f, BasicFunctions.GetDifficultyMultiplier());
      GenericSceneConfiguration.DIFFICULTY_MODE = GenericSceneConfiguration.Difficulty.easy;
      Assert.Equal(1f, BasicFunctions.GetDifficultyMultiplier());

      // GetParentMainCharacter finds the player from a child part or from the player's own
      // transform, and gives null for the level camera. GetParentGenericEnemyBase finds nothing
      // from the child until an enemy base is added on the player object.
      Transform aim = WeaponsScene.Part(l.player, "PlayerAim");
      Assert.Same(l.player, BasicFunctions.GetParentMainCharacter(aim));
      Assert.Same(l.player, BasicFunctions.GetParentMainCharacter(l.player.transform));
      Assert.Null(BasicFunctions.GetParentMainCharacter(l.camera.transform));
      Assert.Null(BasicFunctions.GetParentGenericEnemyBase(aim));
      RALNEVAN.Generic.GenericEnemyBase enemy = l.player.gameObject.AddComponent<RALNEVAN.Generic.GenericEnemyBase>();
      Assert.Same(enemy, BasicFunctions.GetParentGenericEnemyBase(aim));
    }
  }
}
