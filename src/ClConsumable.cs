/*
 * Client side of a consumable. It can be used only from the unequipped item button; using it asks
 * the local player to consume this entity and plays the clip that consumableIndex selects.
 */
using UnityEngine;

public class ClConsumable : ClPlaceable
{
  [SerializeField]
  ConsumableIndex consumableIndex;

  public bool ConsumeTest()
  {
    return (ButtonTest() && buttonInfo.type == ButtonType.Unequipped);
  }
  public void ConsumeAction()
  {
    buttonInfo.myPlayer.Consume(entity.index);
    buttonInfo.myPlayer.clPlayer.consumableSource.clip = buttonInfo.gameMan.consumableClips[(int) consumableIndex];
    buttonInfo.myPlayer.clPlayer.consumableSource.Play();
  }
}
