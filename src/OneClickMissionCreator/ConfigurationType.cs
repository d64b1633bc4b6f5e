using System.Collections.Generic;

namespace RALNEVAN.OneClickMissionCreator
{
/// <summary>
/// What SavegamesHandler keeps in the savegame file, one value a line in this order.
/// </summary>
[System.Serializable]
public class ConfigurationType
{
public int playerMoney;
public int distanceRecord;
public int placeHolder_1;
public int placeHolder_2;
public int placeHolder_3;
public int placeHolder_4;
public int placeHolder_5;
public int placeHolder_6;
public int placeHolder_7;
public int placeHolder_8;
public int placeHolder_9;
// ReadConfig sets [0]..[4], so five entries.
public List<int> listOfItemsToUnlock = new List<int>{ 0, 0, 0, 0, 0 };
public string lastLoadedScene;
public int lastLoadedStartingPoint;
}
}
