/*
 * Runs the mission flow and keeps the savegame file. `MissionHandler` loads the savegame and
 * mission-progress singletons in `Awake` and collects every `GenericMission` sorted by index. Each
 * frame it can reset all progress on the "ReloadMissions" button, shows the player's money on the
 * HUD and decides which missions are enabled and which objects stay active. `SavegamesHandler`
 * keeps one value per line in a text file under `persistentDataPath`. It reads the fields in a
 * fixed order, forces the first unlock flags and writes the result straight back.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using RALNEVAN.RFPSMP2;
using RALNEVAN.SpecialInput;
using RALNEVAN.Basics;
using RALNEVAN.OneClickWeaponCreator;

namespace RALNEVAN.OneClickMissionCreator
{
public class MissionHandler : MonoBehaviour
{
/// <summary>
/// Assigned in `Awake`, so if several instances exist the last one to wake is the one used.
/// </summary>
public static MissionHandler Singleton = null; 

public Sprite genericEnemiesIndicator;

//private
GenericMission actualEnabledMission;
/// <summary>
/// Built once in `Awake` and sorted by ascending index, so `Update` offers lower indices first when
/// picking missions to enable.
/// </summary>
List<GenericMission> missionList = new List<GenericMission>();
/// <summary>
/// Limits how many missions one `Update` pass may enable; with 1, only the first eligible mission
/// by index is enabled.
/// </summary>
int maxMissionsAtTheSameTime = 1;

void Awake()
{
Singleton = this;
SavegamesHandler.LoadIfNotExists();
MissionDiskSaver.LoadIfNotExists();
// `FindObjectsOfType` returns only active objects, so missions must be active at `Awake`; ones
// that `Update` later deactivates stay in the list because it is never rebuilt.
missionList = (UnityEngine.Object.FindObjectsOfType(typeof(GenericMission)) as GenericMission[]).OrderBy(x => x.index).ToList();
}

public void IncreasePlayerMoney(int t)
{
SavegamesHandler.LoadIfNotExists();
// Changes the money in memory only; it reaches disk the next time `SaveConfig` runs.
SavegamesHandler.Singleton.parameters.playerMoney +=t;
}

public void PlayMissionStartedSound()
{
}

public void PlayMissionCompletedSound()
{
}

public void PlayGetMoneySoundSound()
{
}

/// <summary>
/// Clearing the reference makes `GetActualMissionWorking` return false, which lets `Update` enable
/// the next eligible mission.
/// </summary>
public void Reset()
{
if(actualEnabledMission)
actualEnabledMission.Reset();
actualEnabledMission = null;
}

public void SetActualEnabledMission(GenericMission m)
{
actualEnabledMission = m;
}

public bool GetActualMissionWorking()
{
if(actualEnabledMission)
return actualEnabledMission.GetActualMissionWorking();
return false;
}

void Update()
{
// All per-frame work waits until the mission-progress singleton exists, since the enable check
// indexes its list.
if(MissionDiskSaver.Singleton!=null){

if(RALNEVANCrossPlatformInputManager.GetButtonUp("ReloadMissions")){
Debug.Log ("ReloadMissions");
// Setting every entry to 1 marks each mission as to-do again, which is the value the enable check
// below requires.
for(int i=0;i<MissionDiskSaver.Singleton.listOfMissionsToBeDone.Count;i++){
MissionDiskSaver.Singleton.listOfMissionsToBeDone[i]=1;	
}
MissionDiskSaver.Singleton.SaveConfig();
SavegamesHandler.Singleton.parameters.playerMoney=0;
SavegamesHandler.Singleton.SaveConfig();
}

SavegamesHandler.LoadIfNotExists();

if(MainHUD.Singleton){
// For example, 250 money shows as "250$".
MainHUD.Singleton.SetScoreText(SavegamesHandler.Singleton.parameters.playerMoney.ToString()+"$");		
}


int enabledMissionCounter = 0;
bool actualMissionIsWorking = GetActualMissionWorking();

// Kept so the current mission's object stays active even after it stops being enabled.
GenericMission actualMission = null;
if(actualEnabledMission)
actualMission = actualEnabledMission;







// Requires a `MiniMapIndicator` on every mission; its visibility follows the mission's
// `VisibleInMap` each frame.
for(int i=0;i<missionList.Count;i++)
missionList[i].GetComponent<MiniMapIndicator >().isActive =missionList[i].VisibleInMap;

// Always false here, so the logging block only runs if this is changed.
bool debugMissionState=false; 

for(int i=0;i<missionList.Count;i++){
		   GenericMission m = missionList[i];
		   
		   if(debugMissionState){
		   Debug.Log("------------------------------------------------------------------");
		   Debug.Log("actualMission: "+m.index);
		   Debug.Log("actualMissionIsWorking: "+actualMissionIsWorking);
		   Debug.Log("GetToDoMission: "+m.GetToDoMission());
		   Debug.Log("enabledMissionCounter: "+maxMissionsAtTheSameTime);
		   Debug.Log("saveState: "+MissionDiskSaver.Singleton.listOfMissionsToBeDone[m.index]);
		   }
		   // Missions with index -1 are skipped and their active state is left as it is; any other
		   // index must be a valid position in `listOfMissionsToBeDone`.
		   if(m.index!=-1){
	   	   // Example: no mission is working, and missions 0, 1 and 2 are all to-do with saved
	   	   // state 1. Mission 0 is enabled and the counter becomes 1, so 1 and 2 fail the cap and
	   	   // are disabled. While a mission is working, every mission is disabled and only the
	   	   // current one stays active.
	   	   if(!actualMissionIsWorking && missionList[i].GetToDoMission() && (
		   enabledMissionCounter<maxMissionsAtTheSameTime) && MissionDiskSaver.Singleton.listOfMissionsToBeDone[m.index]==1)
		      {
			  missionList[i].missionEnabled=true;
			  missionList[i].gameObject.SetActive(true);
			  enabledMissionCounter++;
			  }
		   else{
			missionList[i].missionEnabled=false;
			// Matched by index, not by reference.
			if(actualMission && missionList[i].index==actualMission.index)
			missionList[i].gameObject.SetActive(true);
			else missionList[i].gameObject.SetActive(false);
			}
		   }
	   }///end for
	   
	   
}///end if 
	
}///end fn

}///end class

 

}///end namespace



namespace RALNEVAN.OneClickMissionCreator
{
/// <summary>
/// Not a component: the constructor registers the singleton and reads the file at once, so creating
/// an instance reads from and writes to disk; it is normally created through `LoadIfNotExists`.
/// </summary>
[System.Serializable]
public class SavegamesHandler
{
public static SavegamesHandler Singleton= null;
public ConfigurationType parameters;
string configFileName;

public SavegamesHandler()
{
Singleton=this;
configFileName="____SaveGames.dat";		
parameters = new ConfigurationType();
ReadConfig();
}

/// <summary>
/// The read order must match `SaveConfig` line for line. Missing or bad lines fall back to 0, an
/// empty string or -1, so a fresh empty file yields those defaults.
/// </summary>
public void ReadConfig()
{
StreamReader file;
file = new StreamReader(GetConfigFilePath());
parameters.playerMoney =ReadParameter(file,0);
parameters.distanceRecord =ReadParameter(file,0);
parameters.placeHolder_1 =ReadParameter(file,0);
parameters.placeHolder_2 =ReadParameter(file,0);
parameters.placeHolder_3 =ReadParameter(file,0);
parameters.placeHolder_4 =ReadParameter(file,0);
parameters.placeHolder_5 =ReadParameter(file,0);
parameters.placeHolder_6 =ReadParameter(file,0);
parameters.placeHolder_7 =ReadParameter(file,0);
parameters.placeHolder_8 =ReadParameter(file,0);
parameters.placeHolder_9 =ReadParameter(file,0);
// The number of unlock entries read is the count the list already has after construction, not a
// count stored in the file.
for(int k=0;k<parameters.listOfItemsToUnlock.Count;k++)
parameters.listOfItemsToUnlock[k] =ReadParameter(file,0);

parameters.lastLoadedScene=ReadParameter(file,string.Empty);
parameters.lastLoadedStartingPoint =ReadParameter(file,-1);


file.Close();

// These overwrite whatever was stored for the first five entries, so the list must hold at least
// five.
parameters.listOfItemsToUnlock[0]=1;
parameters.listOfItemsToUnlock[1]=1;
parameters.listOfItemsToUnlock[2]=1;
parameters.listOfItemsToUnlock[3]=1;
parameters.listOfItemsToUnlock[4]=0;

// Writes the normalized values back right away.
SaveConfig();
}


public void SaveConfig()
{
try
{
// Creating the writer truncates the file before the new lines are written.
StreamWriter file = new StreamWriter(GetConfigFilePath());
file.WriteLine (parameters.playerMoney);	
file.WriteLine (parameters.distanceRecord);
file.WriteLine (parameters.placeHolder_1);	
file.WriteLine (parameters.placeHolder_2);	
file.WriteLine (parameters.placeHolder_3);	
file.WriteLine (parameters.placeHolder_4);	
file.WriteLine (parameters.placeHolder_5);	
file.WriteLine (parameters.placeHolder_6);	
file.WriteLine (parameters.placeHolder_7);	
file.WriteLine (parameters.placeHolder_8);	
file.WriteLine (parameters.placeHolder_9);	
for(int k=0;k<parameters.listOfItemsToUnlock.Count;k++)
file.WriteLine (parameters.listOfItemsToUnlock[k]);
file.WriteLine(parameters.lastLoadedScene);
file.WriteLine(parameters.lastLoadedStartingPoint);
file.Close();
}
catch(System.Exception e)
{
// Write failures are only logged; the in-memory values stay as they were.
Debug.Log("Warning: writing savegame is impossible, "+e);
}
}

public static void LoadIfNotExists()
{
if(Singleton==null)
Singleton = new SavegamesHandler();
}


string GetConfigFilePath()
{
string filePath;
string changeablePath;

changeablePath = Application.dataPath+"/RALNEVAN/[____SAVE]/Config/";
filePath = changeablePath+configFileName;

// This line decides the path, overriding the one built above: the file lies in
// persistentDataPath.
filePath = Application.persistentDataPath+"/"+configFileName;

// Runs on every path lookup, so the reader in `ReadConfig` always finds a file, empty on first
// run.
CreateFileIfNotExists(filePath);

return filePath;
}

void CreateFileIfNotExists(string filePath)
{
// Opening a missing file throws, and the catch then creates it. Any other read failure also
// reaches the catch, where the writer leaves the file empty.
try{
StreamReader file;
file = new StreamReader(filePath);
file.Read();
file.Close();
}
catch(System.Exception e){ 
Debug.Log("Create file in "+filePath);
StreamWriter file = new StreamWriter(filePath);
file.Close();
}
}

string ReadParameter(StreamReader reader, string def)
{
try
{
// `ReadLine` returns null at end of file, which gives `def`.
return reader.ReadLine() ?? def;
}
catch(System.Exception e)
{
return def;
}
}

/// <summary>
/// For example, "42" returns 42, while "abc" or end of file returns `def`.
/// </summary>
int ReadParameter(StreamReader reader, int def)
{
try
{
int res = 0;
// A missing or non-numeric line gives def.
if(!int.TryParse(reader.ReadLine(),out res))
return def;
return res;
}
catch(System.Exception e)
{
return def;
}
}


}///end class
}///end namespace
