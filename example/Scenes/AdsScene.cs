using System.Collections.Generic;
using UnityEngine;
using RALNEVAN.OneClickAdvertising;

namespace Example
{
  /// <summary>
  /// Ads: the scene is AdversitingHandler's caller. It updates the handler once a frame
  /// and, standing in for the ad network, ends each video that is showing.
  /// </summary>
  public static class AdsScene
  {
    /// <summary>A fresh handler with these settings (its statics survive EngineHost.Reset).</summary>
    public static AdversitingHandler Build(bool advertisingEnabled = true, float period = 180)
    {
      BasicDefines.ADVERTISING_ENABLED = advertisingEnabled;
      BasicDefines.TIME_PERIOD_TO_SHOW_ADVERTISING = period;
      AdversitingHandler.Singleton = null;
      AdversitingHandler.LoadIfNotExists("AdsScene");
      return AdversitingHandler.Singleton;
    }

    /// <summary>
    /// Steps `seconds` of frames, calling ads.Update() in each; a video that hides the interfaces
    /// is closed at once (paid). Returns the times at which videos were shown.
    /// </summary>
    public static List<float> RunAutomatic(AdversitingHandler ads, float seconds, float dt = 0.1f)
    {
      List<float> shown = new List<float>();
      for (float t = 0; t < seconds; t += dt)
      {
        EngineHost.Step(dt);
        ads.Update();
        if (!ads.weCanSeeVideosNow)
        {
          shown.Add(Time.time);
          ads.DoOnClosed();
        }
      }
      return shown;
    }

    static void Print(string text)
    {
      System.Console.WriteLine(text);
    }

    static string Times(List<float> times)
    {
      List<string> list = new List<string>();
      foreach (float t in times)
        list.Add(t.ToString("F1", System.Globalization.CultureInfo.InvariantCulture) + " s");
      return string.Join(", ", list);
    }

    static string State(AdversitingHandler ads)
    {
      return "interfaces visible " + ads.weCanSeeVideosNow + ", money " + ads.actualPlayerMoney + ", left videos " + ads.leftVideosToSee;
    }

    public static void Run()
    {
      EngineHost.Reset();
      Print("1. Automatic videos over 400 s");
      AdversitingHandler ads = Build(true, 180);
      Print("  period 180 s: videos at " + Times(RunAutomatic(ads, 400)) + "; " + State(ads));
      EngineHost.Reset();
      ads = Build(true, -1);
      Print("  period -1 s: videos at " + Times(RunAutomatic(ads, 400)) + "; " + State(ads));

      Print("2. Rewarded and plain videos, ads enabled");
      ads = Build(true, 180);
      ads.ShowVideo(true, "shop: closed");
      Print("  ShowVideo(true): " + State(ads));
      ads.DoOnClosed();
      Print("  DoOnClosed: " + State(ads));
      ads.ShowVideo(true, "shop: failed");
      Print("  ShowVideo(true): " + State(ads));
      ads.DoOnFail();
      Print("  DoOnFail: " + State(ads));
      ads.leftVideosToSee = 2;
      Print("  left videos set to 2");
      for (int i = 0; i < 3; i++)
      {
        ads.ShowVideo(false, "menu");
        Print("  ShowVideo(false): " + State(ads));
      }

      Print("3. Ads switched off");
      ads = Build(false, 180);
      ads.leftVideosToSee = 3;
      ads.ShowVideo(true, "shop");
      Print("  left videos 3, ShowVideo(true): " + State(ads));
      Build(true, 180);
    }
  }
}
