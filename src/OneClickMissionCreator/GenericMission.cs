using UnityEngine;
using RALNEVAN.RFPSMP2;

namespace RALNEVAN.OneClickMissionCreator
{
/// <summary>
/// A mission of the scene. MissionHandler offers it (missionEnabled) while its index is still to do
/// in MissionDiskSaver; index -1 leaves it out of the handler and of the saved states.
/// StartMission makes an offered mission the running one; FinishMission pays its reward and saves it
/// as done.
/// </summary>
public class GenericMission : MonoBehaviour
{
public int index;
public int reward;
public bool missionEnabled;

bool working;

public bool VisibleInMap{ get{ return missionEnabled || working; } }

void Awake()
{
// Every mission carries the indicator that MissionHandler switches.
if(!GetComponent<MiniMapIndicator>())
gameObject.AddComponent<MiniMapIndicator>();
}

public bool GetToDoMission()
{
return MissionDiskSaver.Singleton.listOfMissionsToBeDone[index]==1;
}

public bool GetActualMissionWorking()
{
return working;
}

public void StartMission()
{
// Only an offered mission starts.
if(!missionEnabled)
return;
working = true;
MissionHandler.Singleton.SetActualEnabledMission(this);
MissionHandler.Singleton.PlayMissionStartedSound();
}

public void FinishMission()
{
if(!working)
return;
working = false;
MissionHandler.Singleton.SetActualEnabledMission(null);
MissionHandler.Singleton.IncreasePlayerMoney(reward);
MissionHandler.Singleton.PlayGetMoneySoundSound();
SavegamesHandler.Singleton.SaveConfig();
if(index!=-1){
MissionDiskSaver.Singleton.listOfMissionsToBeDone[index]=0;
MissionDiskSaver.Singleton.SaveConfig();
}
MissionHandler.Singleton.PlayMissionCompletedSound();
}

public void Reset()
{
working = false;
}

}///end class
}///end namespace
