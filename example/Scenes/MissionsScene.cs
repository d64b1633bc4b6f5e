/*
 * Puts missions under a MissionHandler next to a HUD whose ScoreText shows the money, then starts,
 * finishes and resets them across two simulated launches of the game and inspects the two save
 * files. NewSaveFolder points persistentDataPath at a unique temporary folder and clears the
 * singletons; Build makes the missions, then the HUD, then the handler, and each stage steps two
 * frames before Show prints offered, active, on-map and running missions. The restart resets the
 * host and the statics but keeps the same folder, so the second Build reads what the first wrote.
 * The end writes, deletes and corrupts the savegame file to show what SavegamesHandler reads,
 * recreates and parses.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using RALNEVAN.OneClickMissionCreator;
using RALNEVAN.OneClickWeaponCreator;
using RALNEVAN.RFPSMP2;

namespace Example
{
  /// <summary>
  /// Missions of index 0, 1, 2 and -1 under a MissionHandler, a MainHUD whose ScoreText shows the
  /// money, and the two save files (savegame and mission states) in a fresh persistentDataPath.
  /// </summary>
  public static class MissionsScene
  {
    public class Built
    {
      public MissionHandler handler;
      public List<GenericMission> missions = new List<GenericMission>();
      public Text score;
      /// <summary>
      /// List.Find returns the first mission with that index, or null when none has it.
      /// </summary>
      public GenericMission Mission(int index) { return missions.Find(m => m.index == index); }
    }

    /// <summary>A fresh save folder; the project's statics that outlive EngineHost.Reset() are cleared.</summary>
    public static string NewSaveFolder()
    {
      // The "N" format gives 32 hex digits without dashes, so each run gets its own folder.
      string dir = Path.Combine(Path.GetTempPath(), "missions_" + System.Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(dir);
      Application.persistentDataPath = dir;
      ClearStatics();
      return dir;
    }

    /// <summary>What a restart of the game forgets: the loaded saves and the handlers.</summary>
    public static void ClearStatics()
    {
      // These singletons are statics, so they survive EngineHost.Reset and would keep the first
      // launch's loaded data.
      SavegamesHandler.Singleton = null;
      MissionDiskSaver.Singleton = null;
      MissionHandler.Singleton = null;
      MainHUD.Singleton = null;
    }

    static T Make<T>(string name, Transform parent = null) where T : Component
    {
      GameObject go = new GameObject(name);
      // A null parent leaves the object at the root of the scene.
      go.transform.parent = parent;
      return go.AddComponent<T>();
    }

    /// <summary>The objects MainHUD requires, and its optional ScoreText.</summary>
    public static Text BuildHud()
    {
      // Everything MainHUD looks up is made before it is added at the end.
      Make<GenericCrosshair>("MainCrosshair");
      Make<Fadeable>("StrokeBG");
      Make<Fadeable>("BlackBG");
      Make<Text>("LifeText");
      Make<Text>("BulletText");
      GameObject hud = new GameObject("MainHUD");
      Make<Fadeable>("BulletTimeIdentifier", hud.transform);
      Make<Text>("BasicMessage", hud.transform);
      Transform scores = new GameObject("ScoresContainer").transform;
      scores.parent = hud.transform;
      Text score = Make<Text>("ScoreText", scores);
      hud.AddComponent<MainHUD>();
      return score;
    }

    /// <summary>Missions of the given indices (reward 100 per index + 1, 50 for -1), the HUD, then the handler.</summary>
    public static Built Build(params int[] indices)
    {
      Built b = new Built();
      foreach (int i in indices)
      {
        GenericMission m = Make<GenericMission>("Mission " + i);
        m.index = i;
        // Rewards by index: 0 gives 100, 1 gives 200, 2 gives 300 and -1 gives 50.
        m.reward = i == -1 ? 50 : 100 * (i + 1);
        b.missions.Add(m);
      }
      b.score = BuildHud();
      // The handler comes last, after the missions and HUD it works with exist.
      b.handler = Make<MissionHandler>("MissionHandler");
      return b;
    }

    public static string SavegamePath { get { return Application.persistentDataPath + "/____SaveGames.dat"; } }
    public static string MissionsPath { get { return Application.persistentDataPath + "/____Missions.dat"; } }

    /// <summary>The first lines of a file, joined by '|'.</summary>
    public static string FileHead(string path, int lines)
    {
      string[] all = File.ReadAllLines(path);
      // Min guards short files: a 2-line file read with lines = 4 joins both lines and reports "(2
      // lines)".
      return string.Join("|", all, 0, System.Math.Min(lines, all.Length)) + " (" + all.Length + " lines)";
    }

    static void Show(string when, Built b)
    {
      string offered = "", active = "", map = "";
      foreach (GenericMission m in b.missions)
      {
        if (m.missionEnabled) offered += " " + m.index;
        if (m.gameObject.activeSelf) active += " " + m.index;
        if (m.GetComponent<MiniMapIndicator>().isActive) map += " " + m.index;
      }
      System.Console.WriteLine(when + ": ScoreText " + b.score.text + ", offered [" + offered + " ], active [" + active +
        " ], on map [" + map + " ], running " + b.handler.GetActualMissionWorking());
    }

    /// <summary>
    /// Every stage waits these two frames before Show reads the state.
    /// </summary>
    static void Frames() { EngineHost.Step(); EngineHost.Step(); }

    public static void Run()
    {
      EngineHost.Reset();
      string dir = NewSaveFolder();
      System.Console.WriteLine("save folder " + dir);
      Built b = Build(0, 1, 2, -1);
      Frames();
      Show("offer", b);

      // Mission 2 is started before it has been offered, to show whether that is refused.
      b.Mission(2).StartMission();
      Frames();
      Show("start 2 (not offered)", b);
      b.Mission(0).StartMission();
      Frames();
      Show("start 0", b);
      b.Mission(0).FinishMission();
      Frames();
      Show("finish 0", b);
      System.Console.WriteLine("  missions file " + FileHead(MissionsPath, 4));
      System.Console.WriteLine("  savegame file " + FileHead(SavegamePath, 1));
      b.Mission(1).StartMission();
      Frames();
      Show("start 1", b);
      b.handler.Reset();
      Frames();
      Show("handler Reset", b);

      // Restart: a new scene and empty statics read both files again.
      EngineHost.Reset();
      // The save folder is not changed, so the new objects load the first launch's files.
      ClearStatics();
      b = Build(0, 1, 2, -1);
      Frames();
      Show("restart", b);

      // ReloadMissions is held for exactly one frame.
      Input.SetButton("ReloadMissions", true);
      EngineHost.Step();
      Input.SetButton("ReloadMissions", false);
      Frames();
      Show("ReloadMissions", b);
      System.Console.WriteLine("  missions file " + FileHead(MissionsPath, 4));
      System.Console.WriteLine("  savegame file " + FileHead(SavegamePath, 1));

      ConfigurationType p = SavegamesHandler.Singleton.parameters;
      p.playerMoney = 250;
      // Entries 0 and 4 are set, so the unlock list has at least five slots.
      p.listOfItemsToUnlock[0] = 0;
      p.listOfItemsToUnlock[4] = 1;
      p.lastLoadedScene = "City";
      p.lastLoadedStartingPoint = 2;
      SavegamesHandler.Singleton.SaveConfig();
      // A fresh handler reads the values back from the file SaveConfig just wrote.
      p = new SavegamesHandler().parameters;
      System.Console.WriteLine("savegame read back: money " + p.playerMoney + ", unlocks " + string.Join(",", p.listOfItemsToUnlock) +
        ", scene " + p.lastLoadedScene + ", point " + p.lastLoadedStartingPoint);

      File.Delete(SavegamePath);
      // With the file gone, constructing a handler writes a new one, of which 18 lines are
      // printed.
      new SavegamesHandler();
      System.Console.WriteLine("missing savegame made and completed: " + FileHead(SavegamePath, 18));

      // The first line is not a number, to show what the money and the distance record parse to.
      File.WriteAllLines(SavegamePath, new[] { "lots", "7" });
      p = new SavegamesHandler().parameters;
      System.Console.WriteLine("non-number money line: money " + p.playerMoney + ", distanceRecord " + p.distanceRecord);
    }
  }
}
