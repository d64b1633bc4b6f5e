/*
 * Builds missions 0, 1, 2 and -1 with MissionsScene in a fresh save folder, then checks which
 * missions are offered, what finishing one pays, and what reaches the savegame and mission files.
 * Frames runs two engine steps after each change. Offered counts a mission only when it is
 * enabled, its object is active and its minimap indicator is active. Some tests construct
 * SavegamesHandler or MissionDiskSaver directly, or write the files by hand, to check what is read
 * back from disk.
 */
using System.IO;
using UnityEngine;
using RALNEVAN.OneClickMissionCreator;
using RALNEVAN.RFPSMP2;
using Example;
using Xunit;

namespace Tests
{
  public class MissionsTests
  {
    /// <summary>
    /// The reset and the new save folder come before Build, so no objects or files from an earlier
    /// test are read back; the two frames let the missions settle on what to offer.
    /// </summary>
    static MissionsScene.Built Begin()
    {
      EngineHost.Reset();
      MissionsScene.NewSaveFolder();
      MissionsScene.Built b = MissionsScene.Build(0, 1, 2, -1);
      Frames();
      return b;
    }

    static void Frames() { EngineHost.Step(); EngineHost.Step(); }

    static bool Offered(GenericMission m)
    {
      return m.missionEnabled && m.gameObject.activeSelf && m.GetComponent<MiniMapIndicator>().isActive;
    }

    [Fact]
    public void OffersOnlyTheLowestToDoAndNoneWhileOneRuns()
    {
      // Only mission 0, the lowest still to do, is offered. Missions 1 and 2 are inactive, and -1
      // stays active but is not enabled.
      MissionsScene.Built b = Begin();
      Assert.True(Offered(b.Mission(0)));
      Assert.False(b.Mission(1).gameObject.activeSelf || b.Mission(2).gameObject.activeSelf);
      Assert.False(b.Mission(-1).missionEnabled);
      Assert.True(b.Mission(-1).gameObject.activeSelf);

      // While mission 0 runs it is disabled but kept active, and no other mission is offered.
      b.Mission(0).StartMission();
      Frames();
      Assert.True(b.handler.GetActualMissionWorking());
      Assert.False(b.Mission(0).missionEnabled);
      Assert.True(b.Mission(0).gameObject.activeSelf);
      Assert.False(b.Mission(1).gameObject.activeSelf || b.Mission(2).gameObject.activeSelf);
    }

    [Fact]
    public void FinishingPaysSavesAndOffersTheNextOneAndResetStops()
    {
      MissionsScene.Built b = Begin();
      b.Mission(0).StartMission();
      Frames();
      // Finishing mission 0 pays 100 (shown as "100$"), marks it done (0) both in the list and in
      // the first line of the missions file, hides it and offers mission 1.
      b.Mission(0).FinishMission();
      Frames();
      Assert.Equal(100, SavegamesHandler.Singleton.parameters.playerMoney);
      Assert.Equal("100$", b.score.text);
      Assert.Equal(0, MissionDiskSaver.Singleton.listOfMissionsToBeDone[0]);
      Assert.Equal("0", File.ReadAllLines(MissionsScene.MissionsPath)[0]);
      Assert.True(Offered(b.Mission(1)));
      Assert.False(b.Mission(0).gameObject.activeSelf);

      b.Mission(1).StartMission();
      Frames();
      // Reset on the handler stops the running mission and offers it again.
      b.handler.Reset();
      Frames();
      Assert.False(b.Mission(1).GetActualMissionWorking());
      Assert.True(Offered(b.Mission(1)));
    }

    [Fact]
    public void OnlyAnOfferedMissionStartsAndOnlyARunningOneFinishes()
    {
      MissionsScene.Built b = Begin();
      // Mission 2 is not offered, so starting and finishing it change nothing: no mission runs, no
      // money is paid and mission 0 is still offered.
      b.Mission(2).StartMission();
      b.Mission(2).FinishMission();
      Frames();
      Assert.False(b.handler.GetActualMissionWorking());
      Assert.Equal(0, SavegamesHandler.Singleton.parameters.playerMoney);
      Assert.True(Offered(b.Mission(0)));
    }

    [Fact]
    public void MissionOfIndexMinusOneIsPaidButKeepsNoSavedState()
    {
      MissionsScene.Built b = Begin();
      // Enabled by hand, mission -1 can start, and while it runs mission 0 is withdrawn. It pays
      // 50 but leaves no done mark in the list, so mission 0 is offered again.
      b.Mission(-1).missionEnabled = true;
      b.Mission(-1).StartMission();
      Frames();
      Assert.True(b.handler.GetActualMissionWorking());
      Assert.False(b.Mission(0).missionEnabled);
      b.Mission(-1).FinishMission();
      Frames();
      Assert.Equal("50$", b.score.text);
      Assert.DoesNotContain(0, MissionDiskSaver.Singleton.listOfMissionsToBeDone);
      Assert.True(Offered(b.Mission(0)));
    }

    [Fact]
    public void SavegameIsReadBackMadeWhenMissingAndANonNumberReadsZero()
    {
      EngineHost.Reset();
      string dir = MissionsScene.NewSaveFolder();
      // Without a savegame, LoadIfNotExists writes a default ____SaveGames.dat of 18 lines.
      SavegamesHandler.LoadIfNotExists();
      Assert.True(File.Exists(Path.Combine(dir, "____SaveGames.dat")));
      Assert.Equal(18, File.ReadAllLines(MissionsScene.SavegamePath).Length);

      ConfigurationType p = SavegamesHandler.Singleton.parameters;
      p.playerMoney = 250;
      p.listOfItemsToUnlock[0] = 0;
      p.listOfItemsToUnlock[4] = 1;
      p.lastLoadedScene = "City";
      p.lastLoadedStartingPoint = 2;
      SavegamesHandler.Singleton.SaveConfig();
      p = new SavegamesHandler().parameters;
      Assert.Equal(250, p.playerMoney);
      Assert.Equal(new[] { 1, 1, 1, 1, 0 }, p.listOfItemsToUnlock);
      Assert.Equal("City", p.lastLoadedScene);
      Assert.Equal(2, p.lastLoadedStartingPoint);

      // From a two-line file, the non-number "lots" reads as 0 money and "7" as the distance
      // record, and the file is then rewritten to the full 18 lines.
      File.WriteAllLines(MissionsScene.SavegamePath, new[] { "lots", "7" });
      p = new SavegamesHandler().parameters;
      Assert.Equal(0, p.playerMoney);
      Assert.Equal(7, p.distanceRecord);
      Assert.Equal(18, File.ReadAllLines(MissionsScene.SavegamePath).Length);
    }

    [Fact]
    public void MissionStatesSurviveARestartAndBadLinesReadAsToDo()
    {
      // Finishing with no frames in between still reaches disk. After Reset and ClearStatics, a
      // new build reads "100$" and mission 0 as done, and offers mission 1.
      MissionsScene.Built b = Begin();
      b.Mission(0).StartMission();
      b.Mission(0).FinishMission();
      EngineHost.Reset();
      MissionsScene.ClearStatics();
      b = MissionsScene.Build(0, 1, 2, -1);
      Frames();
      Assert.Equal("100$", b.score.text);
      Assert.Equal(0, MissionDiskSaver.Singleton.listOfMissionsToBeDone[0]);
      Assert.True(Offered(b.Mission(1)));

      // The non-number "x" and the missing lines all read as to do (1), and the file is rewritten
      // to MAX_MISSIONS lines.
      File.WriteAllLines(MissionsScene.MissionsPath, new[] { "0", "x" });
      MissionDiskSaver s = new MissionDiskSaver();
      Assert.Equal(new[] { 0, 1, 1 }, s.listOfMissionsToBeDone.GetRange(0, 3));
      Assert.Equal(MissionDiskSaver.MAX_MISSIONS, File.ReadAllLines(MissionsScene.MissionsPath).Length);
    }

    [Fact]
    public void ReloadMissionsSetsAllToDoAndMoneyToZeroInBothFiles()
    {
      MissionsScene.Built b = Begin();
      b.Mission(0).StartMission();
      b.Mission(0).FinishMission();
      Frames();
      // Holding ReloadMissions for one step sets the money to 0 and every mission to do, in both
      // files: the savegame's first line becomes 0 and the missions file's first line becomes 1.
      Input.SetButton("ReloadMissions", true);
      EngineHost.Step();
      Input.SetButton("ReloadMissions", false);
      Frames();
      Assert.Equal("0$", b.score.text);
      Assert.True(Offered(b.Mission(0)));
      Assert.Equal("0", File.ReadAllLines(MissionsScene.SavegamePath)[0]);
      Assert.Equal("1", File.ReadAllLines(MissionsScene.MissionsPath)[0]);
    }
  }
}
