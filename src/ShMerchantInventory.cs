/*
 * Lets a merchant's inventory price and list only the items the merchant buys. MerchantBuys checks
 * an item against itemOptions, and the other methods build on it. GetMyItemValue returns 0 for any
 * item the merchant doesn't buy. SerializeShop packs the shop listing into 10-byte records.
 * SendViewerDelta sends viewers the updated price of a held item after each inventory change.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ShMerchantInventory : ShPlayerInventory
{
	public override void SendViewerDelta(byte delta, short itemIndex, int amount, ShPlayer ignorePlayer)
	{
		base.SendViewerDelta (delta, itemIndex, amount, ignorePlayer);

		// Runs only while the merchant still holds the item and buys it. The value is for the
		// whole held count with markup, and it goes to every viewer of player.inventory.
		if (HasItem(itemIndex) && MerchantBuys(itemIndex))
		{
			int count = entity.inventory.MyItemCount(itemIndex);

			ShItem entityToTrade = entity.entityMan.GetEntity<ShItem>(itemIndex);
			int total = entityToTrade.GetValue(count, true);
			
			foreach(ShPlayer viewer in player.inventory.viewers)
			{
				viewer.svPlayer.SendToSelf(Channel.Reliable, ClPacket.UpdateShopValue, itemIndex, total);
			}
		}
	}

	/// <summary>
	/// Record layout, each field in network order: bytes 0–1 hold the short index, bytes 2–5 the
	/// int count, and bytes 6–9 the int value.
	/// </summary>
	byte[] SerializeShopItem(short itemIndex, int count, int value)
	{
		byte[] result = new byte[10];
		
		NetMan.NetworkOrder(BitConverter.GetBytes(itemIndex)).CopyTo(result, 0);
		NetMan.NetworkOrder(BitConverter.GetBytes(count)).CopyTo(result, 2);
		NetMan.NetworkOrder(BitConverter.GetBytes(value)).CopyTo(result, 6);
		
		return result;
	}

	public SizedArray SerializeShop()
	{
		// The buffer is sized for every held item, but only items the merchant buys and money are
		// written. For example, with 3 items of which 2 qualify, the buffer is 30 bytes and the
		// SizedArray length is 20.
		byte[] shopItems = new byte[myItems.Count*10];
		int index=0;
		
		foreach(KeyValuePair<short, ShInventoryItem> kvp in myItems)
		{
			if (MerchantBuys(kvp.Key) || kvp.Key == player.gameMan.money.index)
			{
				SerializeShopItem(kvp.Key, kvp.Value.count, kvp.Value.item.GetValue(kvp.Value.count, true)).CopyTo(shopItems, index);
				index+=10;
			}
		}
		
		return new SizedArray(shopItems, index);
	}

	public bool MerchantBuys(short itemIndex)
	{
		foreach(ItemOption option in itemOptions)
		{
			if (option.option.index == itemIndex)
			{
				return true;
			}
		}

		return false;
	}

	public override int GetMyItemValue (short itemIndex, bool markup)
	{
		if (MerchantBuys(itemIndex))
		{
			return base.GetMyItemValue (itemIndex, markup);
		}

		return 0;
	}
}
