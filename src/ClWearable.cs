/*
 * Client buttons for wearables. Put On appears for unequipped items and sends this entity's index.
 * Take Off appears for equipped ones and sends the null wearable of the same type.
 */
using UnityEngine;

public class ClWearable : ClItem
{
  [SerializeField]
  protected ShWearable wearable;

  public bool PutOnTest()
  {
    return (ButtonTest() && buttonInfo.type == ButtonType.Unequipped);
  }
  public bool TakeOffTest()
  {
    return (ButtonTest() && buttonInfo.type == ButtonType.Equipped);
  }

  public void PutOnAction()
  {
    buttonInfo.myPlayer.clPlayer.SendWearable(entity.index);
  }
  public void TakeOffAction()
  {
    buttonInfo.myPlayer.clPlayer.SendWearable(buttonInfo.gameMan.nullWearable[(int) wearable.type].index);
  }
}
