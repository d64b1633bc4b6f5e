using UnityEngine;

namespace RALNEVAN.Generic
{
  /// <summary>
  /// Marks the root of an enemy (found upwards from any of its parts by
  /// BasicFunctions.GetParentGenericEnemyBase).
  /// </summary>
  public class GenericEnemyBase : MonoBehaviour
  {
  }
}
