using System.Collections.Generic;
using UnityEngine;

namespace RALNEVAN.Basics
{
  /// <summary>
  /// Shared helpers of the packages: child lookups, sounds, containers and ragdoll switching.
  /// </summary>
  public static class BasicFunctions
  {
    /// <summary>
    /// The descendant of that name at any depth, or null.
    /// </summary>
    public static Transform GetTransformInChildsByName(Transform t, string name)
    {
      foreach (Transform child in t)
      {
        if (child.name == name)
          return child;
        Transform found = GetTransformInChildsByName(child, name);
        if (found)
          return found;
      }
      return null;
    }

    public static GameObject GetGameObjectInChildsByName(Transform t, string name)
    {
      Transform found = GetTransformInChildsByName(t, name);
      return found ? found.gameObject : null;
    }

    public static Vector3 GetCentroid(List<Transform> list)
    {
      Vector3 sum = Vector3.zero;
      foreach (Transform t in list)
        sum += t.position;
      return list.Count > 0 ? sum / list.Count : sum;
    }

    public static void PlaySound(AudioSource source, AudioClip clip, float volume)
    {
      if (source && clip)
        source.PlayOneShot(clip, volume);
    }

    /// <summary>
    /// The GameObject of that name, made when missing.
    /// </summary>
    public static GameObject CreateContainerIfNotExists(string name)
    {
      GameObject container = GameObject.Find(name);
      if (!container)
        container = new GameObject(name);
      return container;
    }

    /// <summary>
    /// Ragdoll on: the rigidbodies under t are moved by physics and their colliders collide.
    /// </summary>
    public static void ActivateChildsRigidBody(Transform t)
    {
      SetChildsRigidBodyState(t, true);
    }

    /// <summary>
    /// Ragdoll off: the rigidbodies under t follow their parents and their colliders are off.
    /// </summary>
    public static void DeactivateChildsRigidBody(Transform t)
    {
      SetChildsRigidBodyState(t, false);
    }

    static void SetChildsRigidBodyState(Transform t, bool active)
    {
      foreach (Rigidbody body in t.GetComponentsInChildren<Rigidbody>(true))
      {
        if (body.transform == t)
          continue;
        body.isKinematic = !active;
        Collider collider = body.GetComponent<Collider>();
        if (collider)
          collider.enabled = active;
      }
    }
  }

  public static class BasicDefines
  {
    public static Vector3 TOO_FAR_POSITION = new Vector3(999999, 999999, 999999);
  }

  /// <summary>
  /// Receives the animation events of a third-person model.
  /// </summary>
  public class AnimatedModelEventReceiver : MonoBehaviour
  {
  }
}
