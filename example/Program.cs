using System;

namespace Example
{
  /// <summary>
  /// The host's part: builds the scene named on the command line, feeds it input and steps its frames.
  /// </summary>
  public static class Program
  {
    public static int Main(string[] args)
    {
      string scene = args.Length > 0 ? args[0] : "";
      switch (scene)
      {
        case "traffic": TrafficScene.Run(); break;
        case "ads": AdsScene.Run(); break;
        case "helicopter": HelicopterScene.Run(); break;
        case "motorbike": MotorbikeScene.Run(); break;
        case "missions": MissionsScene.Run(); break;
        case "weapons": WeaponsScene.Run(); break;
        case "hud": HudScene.Run(); break;
        default:
          Console.WriteLine("usage: dotnet run --project example -- traffic|ads|helicopter|motorbike|missions|weapons|hud");
          return 1;
      }
      return 0;
    }
  }
}
