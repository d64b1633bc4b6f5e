using UnityEngine;
using System.Collections.Generic;
using System.IO;

namespace RALNEVAN.OneClickMissionCreator
{
/// <summary>
/// Each mission's state, one line per mission index (1 = still to do, 0 = done), in a file beside
/// the savegame. Like SavegamesHandler, a new instance becomes Singleton and loads at once.
/// </summary>
public class MissionDiskSaver
{
public static MissionDiskSaver Singleton = null;
// Mission indices 0 to MAX_MISSIONS-1 have a state.
public const int MAX_MISSIONS = 100;
public List<int> listOfMissionsToBeDone = new List<int>();
string configFileName;

public MissionDiskSaver()
{
Singleton=this;
configFileName="____Missions.dat";
ReadConfig();
}

public void ReadConfig()
{
string filePath = GetConfigFilePath();
string[] lines = File.Exists(filePath) ? File.ReadAllLines(filePath) : new string[0];
// A missing or non-numeric line leaves the mission to do.
for(int k=0;k<MAX_MISSIONS;k++){
int res;
listOfMissionsToBeDone.Add(k<lines.Length && int.TryParse(lines[k],out res) ? res : 1);
}
// Writing back at once makes a missing file, or completes a short one.
SaveConfig();
}

public void SaveConfig()
{
File.WriteAllLines(GetConfigFilePath(),listOfMissionsToBeDone.ConvertAll(x => x.ToString()));
}

public static void LoadIfNotExists()
{
if(Singleton==null)
Singleton = new MissionDiskSaver();
}

string GetConfigFilePath()
{
return Application.persistentDataPath+"/"+configFileName;
}

}///end class
}///end namespace
