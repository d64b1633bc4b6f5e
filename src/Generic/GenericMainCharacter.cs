using UnityEngine;

namespace RALNEVAN.Generic
{
  /// <summary>
  /// Base of everything the player or the AI can control: characters on foot and vehicles.
  /// </summary>
  public class GenericMainCharacter : MonoBehaviour
  {
    public enum cControllableType { land, air }
    public cControllableType controllableType = cControllableType.land;

    public enum cAIType { noAI, partner, enemy }
    public cAIType AIType = cAIType.noAI;

    public bool AIEnabled = false;

    void Update()
    {
      UpdateExtended();
    }

    protected virtual void UpdateExtended()
    {
    }

    public virtual bool GetHaveRecenltyShooteed()
    {
      return false;
    }
  }
}
