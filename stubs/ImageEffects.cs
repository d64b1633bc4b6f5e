// Stand-in for the engine's camera image effects (Standard Assets, UnityStandardAssets.ImageEffects):
// plain MonoBehaviours with nothing in them, found on a camera by type name and switched on or off.
namespace UnityStandardAssets.ImageEffects
{
  public class DepthOfField : UnityEngine.MonoBehaviour { }
  public class EdgeDetection : UnityEngine.MonoBehaviour { }
  public class ScreenSpaceAmbientOcclusion : UnityEngine.MonoBehaviour { }
  public class SepiaTone : UnityEngine.MonoBehaviour { }
  public class BloomOptimized : UnityEngine.MonoBehaviour { }
  public class NoiseAndGrain : UnityEngine.MonoBehaviour { }
  public class Grayscale : UnityEngine.MonoBehaviour { }
  public class Blur : UnityEngine.MonoBehaviour { }
}
