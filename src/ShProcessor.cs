using UnityEngine;

public class ShProcessor : MonoBehaviour
{
	[SerializeField]
	protected ShEntity entity;

	[SerializeField]
	private ShInventoryItem[] input;

	[SerializeField]
	private ShInventoryItem[] output;

	/// <summary>
	/// All inputs are checked before any are taken, so a shortfall leaves the player's inventory
	/// unchanged.
	/// </summary>
	public void Process(ShPlayer player)
	{
		ShInventoryItem[] array = input;
		foreach (ShInventoryItem shInventoryItem in array)
		{
			if (player.playerInventory.MyItemCount(shInventoryItem.item.index) < shInventoryItem.count)
			{
				entity.svEntity.SendToEntity(player, Channel.Unsequenced, ClPacket.GameMessage, "Don't have enough " + shInventoryItem.item.itemName);
				return;
			}
		}
		array = input;
		foreach (ShInventoryItem shInventoryItem2 in array)
		{
			// Inputs are removed before outputs are added, so an item in both ends at the net
			// change.
			player.playerInventory.TransferItem(DeltaInv.RemoveFromMe, shInventoryItem2.item.index, shInventoryItem2.count, true);
		}
		array = output;
		foreach (ShInventoryItem shInventoryItem3 in array)
		{
			player.playerInventory.TransferItem(DeltaInv.AddToMe, shInventoryItem3.item.index, shInventoryItem3.count, true);
		}
	}
}
