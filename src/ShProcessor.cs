/*
 * Exchanges a player's input items for output items. Every input count is checked first, so a
 * shortfall sends a message naming the first missing item and changes nothing. Otherwise all
 * inputs are removed, then all outputs are added, each through TransferItem with dispatch true.
 */
using UnityEngine;

public class ShProcessor : MonoBehaviour
{
	[SerializeField]
	protected ShEntity entity;

	[SerializeField]
	private ShInventoryItem[] input;

	[SerializeField]
	private ShInventoryItem[] output;

	public void Process(ShPlayer player)
	{
		foreach (ShInventoryItem inputItem in input)
		{
			if (player.playerInventory.MyItemCount(inputItem.item.index) < inputItem.count)
			{
				entity.svEntity.SendToEntity(player, Channel.Unsequenced, ClPacket.GameMessage, "Don't have enough " + inputItem.item.itemName);
				return;
			}
		}
		foreach (ShInventoryItem inputItem in input)
		{
			player.playerInventory.TransferItem(DeltaInv.RemoveFromMe, inputItem.item.index, inputItem.count, true);
		}
		foreach (ShInventoryItem outputItem in output)
		{
			player.playerInventory.TransferItem(DeltaInv.AddToMe, outputItem.item.index, outputItem.count, true);
		}
	}
}
