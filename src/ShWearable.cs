/*
 * Wearable item. When attached, it recalculates armor, hands its skinned mesh to the client actor,
 * removes the first child of its transform, and refreshes the local inventory UI.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShWearable : ShItem
{
  public SkinnedMeshRenderer skinnedMesh;
  public WearableType type;
  public float protection;

  public override void DestroyExtras()
  {
    base.DestroyExtras();
    Animator animator;
    if ((animator = GetComponent<Animator>()))
    {
      Destroy(animator);
    }
    // Every child object of the item is removed as well.
    foreach (Transform child in GetPositionT())
    {
      Destroy(child.gameObject);
    }
  }

  public override void InitializeOnPlayer(ShPlayer player)
  {
    base.InitializeOnPlayer(player);
    player.RecalculateArmor();

    if (skinnedMesh)
    {
      if (gameMan.isClient)
      {
        player.clPlayer.AssignToActor(skinnedMesh);
        if (player.clPlayer.isMain)
        {
          skinnedMesh.updateWhenOffscreen = true;
        }
      }
      Destroy(GetPositionT().GetChild(0).gameObject);
    }

    if (player.IsClientMain())
    {
      gameMan.UI.RefreshInventory();
    }
  }
}
