using System.Collections.Generic;
using UnityEngine;

namespace RALNEVAN.SpecialInput
{
  /// <summary>
  /// Where the on-screen buttons and the engine's own named buttons and axes meet: a button pressed
  /// by either reads as held, and as up in the frame after it is let go.
  /// </summary>
  public static class RALNEVANCrossPlatformInputManager
  {
    static HashSet<string> virtualButtonsHeld = new HashSet<string>();
    static Dictionary<string, int> virtualButtonsReleaseFrame = new Dictionary<string, int>();

    public static void SetButtonDown(string name)
    {
      virtualButtonsHeld.Add(name);
    }

    public static void SetButtonUp(string name)
    {
      if (virtualButtonsHeld.Remove(name))
        virtualButtonsReleaseFrame[name] = Time.frameCount;
    }

    public static bool GetButton(string name)
    {
      return virtualButtonsHeld.Contains(name) || Input.GetButton(name);
    }

    public static bool GetButtonUp(string name)
    {
      int frame;
      if (virtualButtonsReleaseFrame.TryGetValue(name, out frame) && frame + 1 == Time.frameCount)
        return true;
      return Input.GetButtonUp(name);
    }

    public static float GetAxis(string name)
    {
      return Input.GetAxis(name);
    }
  }
}
