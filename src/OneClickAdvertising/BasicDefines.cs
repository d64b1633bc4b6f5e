using UnityEngine;

namespace RALNEVAN.OneClickAdvertising
{
  /// <summary>
  /// Global ad settings read as static fields by the handler.
  /// </summary>
  public class BasicDefines
  {
    //This variable is useful when we need to update all the minor version of this project on every file... it allows us to know when we are in the code using older version 
    public static string VERSION = "0.0.4.5";

    public static bool ADVERTISING_ENABLED = true;

    //Determines the time period between automatic video ads
    public static float TIME_PERIOD_TO_SHOW_ADVERTISING = 180;
  }
}
