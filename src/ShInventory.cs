/*
 * Stores an entity's items keyed by item index. myItems is the held stock, tradeItems a separate
 * pile, and defaultItems the snapshot that restocking steers toward. SvInitialize rolls random
 * items and adds initialItems, and for respawnable entities copies the result into defaultItems;
 * OnEnable then restocks every 60 seconds for respawnable server world entities. Changes go
 * through TransferItem, which on the server notifies viewers before editing myItems. The
 * serializers pack each entry as 2 index bytes and 4 count bytes, with shop entries adding 4 bytes
 * of taxed value.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ShInventory : MonoBehaviour
{
	/// <summary>
	/// A single random roll: the items are added when Random.value is below chance, so chance 0.25
	/// adds them about a quarter of the time. The integer Random.Range excludes maxCount, so min 1
	/// and max 3 yields 1 or 2.
	/// </summary>
	[Serializable]
	public class ItemOption
	{
		public ShItem option;

		public float chance;

		public int minCount;

		public int maxCount;
	}

	[SerializeField]
	protected ItemOption[] itemOptions;

	public ShEntity entity;

	[SerializeField]
	private bool destroyEmpty;

	public List<ShInventoryItem> initialItems;

	/// <summary>
	/// Filled only by AddToDefaultItems, so it stays empty for inventories that are not
	/// respawnable.
	/// </summary>
	private Dictionary<short, ShInventoryItem> defaultItems = new Dictionary<short, ShInventoryItem>();

	public Dictionary<short, ShInventoryItem> myItems = new Dictionary<short, ShInventoryItem>();

	[NonSerialized]
	public Dictionary<short, ShInventoryItem> tradeItems = new Dictionary<short, ShInventoryItem>();

	/// <summary>
	/// Players who get TransferItem deltas and, in ClearAllViewers, a DestroyMenu packet.
	/// </summary>
	[NonSerialized]
	public List<ShPlayer> viewers = new List<ShPlayer>();

	/// <summary>
	/// Scratch buffers shared by every deserialize call and overwritten on each read.
	/// </summary>
	protected byte[] shortBytes = new byte[2];

	protected byte[] longBytes = new byte[4];

	/// <summary>
	/// Only runs server-side; adds through entity.inventory with dispatch false, and a count of 0
	/// adds nothing.
	/// </summary>
	protected virtual void SetRandomItems()
	{
		if (!entity.svEntity.IsServerside())
		{
			return;
		}
		foreach (ItemOption itemOption in itemOptions)
		{
			if (UnityEngine.Random.value < itemOption.chance)
			{
				int count = UnityEngine.Random.Range(itemOption.minCount, itemOption.maxCount);
				if (count > 0)
				{
					entity.inventory.TransferItem(DeltaInv.AddToMe, itemOption.option.index, count, false);
				}
			}
		}
	}

	/// <summary>
	/// Maps a transfer type to the delta sent to viewers; Null means viewers are not notified.
	/// </summary>
	public byte GetViewerDelta(byte deltaType)
	{
		// Viewers see this inventory as the other side, so any gain here becomes AddToOther and
		// any loss RemoveFromOther.
		switch (deltaType)
		{
		case DeltaInv.AddToMe:
			return DeltaInv.AddToOther;
		case DeltaInv.RemoveFromMe:
			return DeltaInv.RemoveFromOther;
		case DeltaInv.MeToOther:
			return DeltaInv.RemoveFromOther;
		case DeltaInv.OtherToMe:
			return DeltaInv.AddToOther;
		case DeltaInv.StealFromOther:
			return DeltaInv.AddToOther;
		case DeltaInv.MeToTrade:
			return DeltaInv.RemoveFromOther;
		case DeltaInv.TradeToMe:
			return DeltaInv.AddToOther;
		default:
			return DeltaInv.Null;
		}
	}

	/// <summary>
	/// ignorePlayer skips one viewer; TransferItem passes null, so every viewer is told.
	/// </summary>
	public virtual void SendViewerDelta(byte delta, short itemIndex, int amount, ShPlayer ignorePlayer)
	{
		if (delta == DeltaInv.Null)
		{
			return;
		}
		foreach (ShPlayer viewer in viewers)
		{
			if (viewer != ignorePlayer)
			{
				viewer.svPlayer.SendToSelf(Channel.Reliable, ClPacket.TransferItem, delta, itemIndex, amount);
			}
		}
	}

	/// <summary>
	/// Money is an ordinary item whose index is gameMan.money.index.
	/// </summary>
	public void TransferMoney(byte deltaType, int amount, bool dispatch)
	{
		TransferItem(deltaType, entity.gameMan.money.index, amount, dispatch);
	}

	/// <summary>
	/// Viewers hear of the change before it is applied. Only AddToMe and RemoveFromMe change items.
	/// </summary>
	public virtual void TransferItem(byte deltaType, short itemIndex, int amount, bool dispatch)
	{
		// Clients, and servers with no viewers, skip notification.
		if (entity.gameMan.isServer && viewers.Count > 0)
		{
			SendViewerDelta(GetViewerDelta(deltaType), itemIndex, amount, null);
		}
		// Any other delta type is still announced to viewers above, but only logged here.
		switch (deltaType)
		{
		case DeltaInv.AddToMe:
			AddToMyItems(itemIndex, amount);
			break;
		case DeltaInv.RemoveFromMe:
			RemoveFromMyItems(itemIndex, amount);
			break;
		default:
			UnityEngine.Debug.Log("Unhandled Packet");
			break;
		}
	}

	/// <summary>
	/// Builds new entries instead of sharing them, so later changes to myItems leave the snapshot
	/// alone; currentValue is not copied.
	/// </summary>
	public void AddToDefaultItems()
	{
		foreach (KeyValuePair<short, ShInventoryItem> myItem in myItems)
		{
			defaultItems[myItem.Key] = new ShInventoryItem(myItem.Value.item, myItem.Value.count);
		}
	}

	public IEnumerator RestockItems()
	{
		while (true)
		{
			yield return new WaitForSeconds(60f);
			RestockAmount(0.1f);
		}
	}

	/// <summary>
	/// Moves each count a fraction of the way toward its default, rounding away from zero so any
	/// gap shrinks by at least one. With amount 0.1: holding 3 of a default 10 gives -7,
	/// floor(-0.7) = -1, so 1 is added; holding 15 gives 5, ceil(0.5) = 1, so 1 is removed. An item
	/// with no default, held 7 times, loses ceil(0.7) = 1.
	/// </summary>
	public virtual void RestockAmount(float amount)
	{
		List<short> extraItems = new List<short>();
		// Keys are collected first because removing entries from myItems while enumerating its
		// Keys would throw InvalidOperationException.
		foreach (short key in myItems.Keys)
		{
			if (!defaultItems.ContainsKey(key))
			{
				extraItems.Add(key);
			}
		}
		foreach (short itemIndex in extraItems)
		{
			TransferItem(DeltaInv.RemoveFromMe, itemIndex, Mathf.CeilToInt(MyItemCount(itemIndex) * amount), true);
		}
		foreach (ShInventoryItem defaultItem in defaultItems.Values)
		{
			int difference = MyItemCount(defaultItem.item.index) - DefaultItemCount(defaultItem.item.index);
			if (difference > 0)
			{
				difference = Mathf.CeilToInt(difference * amount);
				TransferItem(DeltaInv.RemoveFromMe, defaultItem.item.index, difference, true);
			}
			else if (difference < 0)
			{
				difference = Mathf.FloorToInt(difference * amount);
				TransferItem(DeltaInv.AddToMe, defaultItem.item.index, -difference, true);
			}
		}
	}

	/// <summary>
	/// Returns the first match in dictionary enumeration order, or null when no held item is a
	/// wearable of that type.
	/// </summary>
	public ShWearable GetWearable(WearableType type)
	{
		foreach (KeyValuePair<short, ShInventoryItem> myItem in myItems)
		{
			ShWearable wearable = myItem.Value.item as ShWearable;
			if (wearable && wearable.type == type)
			{
				return wearable;
			}
		}
		return null;
	}

	/// <summary>
	/// Layout: 2 bytes of index at offset 0, then 4 bytes of count at offset 2, each passed through
	/// NetMan.NetworkOrder.
	/// </summary>
	private byte[] SerializeItem(short itemIndex, int count)
	{
		byte[] itemArray = new byte[6];
		int offset = 0;
		NetMan.NetworkOrder(BitConverter.GetBytes(itemIndex)).CopyTo(itemArray, offset);
		offset += 2;
		NetMan.NetworkOrder(BitConverter.GetBytes(count)).CopyTo(itemArray, offset);
		return itemArray;
	}

	/// <summary>
	/// Reads the 6-byte layout from SerializeItem and resolves the index to an ShItem through
	/// entityMan.
	/// </summary>
	private ShInventoryItem DeserializeItem(byte[] itemArray)
	{
		int offset = 0;
		Array.ConstrainedCopy(itemArray, offset, shortBytes, 0, 2);
		short itemIndex = BitConverter.ToInt16(NetMan.NetworkOrder(shortBytes), 0);
		offset += 2;
		Array.ConstrainedCopy(itemArray, offset, longBytes, 0, 4);
		int count = BitConverter.ToInt32(NetMan.NetworkOrder(longBytes), 0);
		return new ShInventoryItem(entity.entityMan.GetEntity<ShItem>(itemIndex), count);
	}

	/// <summary>
	/// 10-byte layout: index (2 bytes), count (4), then valueWithTax (4), which becomes
	/// currentValue.
	/// </summary>
	private ShInventoryItem DeserializeShopItem(byte[] itemArray)
	{
		int offset = 0;
		Array.ConstrainedCopy(itemArray, offset, shortBytes, 0, 2);
		short itemIndex = BitConverter.ToInt16(NetMan.NetworkOrder(shortBytes), 0);
		offset += 2;
		Array.ConstrainedCopy(itemArray, offset, longBytes, 0, 4);
		int count = BitConverter.ToInt32(NetMan.NetworkOrder(longBytes), 0);
		offset += 4;
		Array.ConstrainedCopy(itemArray, offset, longBytes, 0, 4);
		int valueWithTax = BitConverter.ToInt32(NetMan.NetworkOrder(longBytes), 0);
		return new ShInventoryItem(entity.entityMan.GetEntity<ShItem>(itemIndex), count, valueWithTax);
	}

	/// <summary>
	/// Entries are written back to back, 6 bytes each, in myItems enumeration order.
	/// </summary>
	private byte[] SerializeInventory(Dictionary<short, ShInventoryItem> inventory)
	{
		int itemSize = 6;
		byte[] inventoryArray = new byte[inventory.Count * itemSize];
		int offset = 0;
		foreach (KeyValuePair<short, ShInventoryItem> myItem in myItems)
		{
			SerializeItem(myItem.Key, myItem.Value.count).CopyTo(inventoryArray, offset);
			offset += itemSize;
		}
		return inventoryArray;
	}

	public byte[] SerializeMyItems()
	{
		return SerializeInventory(myItems);
	}

	/// <summary>
	/// Clears first, so a null array leaves the inventory empty. A length that is not a multiple of
	/// 6 makes ConstrainedCopy throw on the last partial entry; repeated indexes add up.
	/// </summary>
	public void DeserializeMyItems(byte[] inventoryArray)
	{
		myItems.Clear();
		if (inventoryArray == null)
		{
			return;
		}
		int itemSize = 6;
		byte[] itemArray = new byte[itemSize];
		int offset = 0;
		while (offset < inventoryArray.Length)
		{
			Array.ConstrainedCopy(inventoryArray, offset, itemArray, 0, itemSize);
			ShInventoryItem inventoryItem = DeserializeItem(itemArray);
			AddToMyItems(inventoryItem.item.index, inventoryItem.count);
			offset += itemSize;
		}
	}

	/// <summary>
	/// Like DeserializeMyItems but with 10-byte entries. A repeated index adds counts while the
	/// later value overwrites currentValue.
	/// </summary>
	public void DeserializeShop(byte[] inventoryArray)
	{
		myItems.Clear();
		if (inventoryArray == null)
		{
			return;
		}
		int itemSize = 10;
		byte[] itemArray = new byte[itemSize];
		int offset = 0;
		while (offset < inventoryArray.Length)
		{
			Array.ConstrainedCopy(inventoryArray, offset, itemArray, 0, itemSize);
			ShInventoryItem shopItem = DeserializeShopItem(itemArray);
			AddToMyItems(shopItem.item.index, shopItem.count);
			myItems[shopItem.item.index].currentValue = shopItem.currentValue;
			offset += itemSize;
		}
	}

	/// <summary>
	/// Adds to an existing entry or creates one; amount is not checked, so 0 creates an entry with
	/// count 0.
	/// </summary>
	protected void AddToInventory(Dictionary<short, ShInventoryItem> inventory, short itemIndex, int amount)
	{
		if (inventory.ContainsKey(itemIndex))
		{
			inventory[itemIndex].count += amount;
		}
		else
		{
			inventory.Add(itemIndex, new ShInventoryItem(entity.entityMan.GetEntity<ShItem>(itemIndex), amount));
		}
	}

	public virtual void AddToMyItems(short itemIndex, int amount)
	{
		AddToInventory(myItems, itemIndex, amount);
	}

	public void AddToTradeItems(short itemIndex, int amount)
	{
		AddToInventory(tradeItems, itemIndex, amount);
	}

	/// <summary>
	/// A missing key is ignored, and an entry is removed once its count reaches 0 or below: 3 minus
	/// 5 removes it instead of storing -2.
	/// </summary>
	private void RemoveFromInventory(Dictionary<short, ShInventoryItem> inventory, short itemIndex, int amount)
	{
		if (inventory.ContainsKey(itemIndex))
		{
			inventory[itemIndex].count -= amount;
			if (inventory[itemIndex].count <= 0)
			{
				inventory.Remove(itemIndex);
			}
		}
	}

	public virtual void RemoveFromMyItems(short itemIndex, int amount)
	{
		RemoveFromInventory(myItems, itemIndex, amount);
	}

	public void RemoveFromTradeItems(short itemIndex, int amount)
	{
		RemoveFromInventory(tradeItems, itemIndex, amount);
	}

	private int ItemCount(Dictionary<short, ShInventoryItem> inventory, short itemIndex)
	{
		if (inventory.ContainsKey(itemIndex))
		{
			return inventory[itemIndex].count;
		}
		return 0;
	}

	/// <summary>
	/// True for any existing entry, including one added with count 0.
	/// </summary>
	public bool HasItem(short itemIndex)
	{
		return myItems.ContainsKey(itemIndex);
	}

	public int MyMoneyCount()
	{
		return MyItemCount(entity.gameMan.money.index);
	}

	public int TradeMoneyCount()
	{
		return TradeItemCount(entity.gameMan.money.index);
	}

	public int MyItemCount(short itemIndex)
	{
		return ItemCount(myItems, itemIndex);
	}

	public int DefaultItemCount(short itemIndex)
	{
		return ItemCount(defaultItems, itemIndex);
	}

	public int TradeItemCount(short itemIndex)
	{
		return ItemCount(tradeItems, itemIndex);
	}

	public void ClearAllViewers()
	{
		foreach (ShPlayer viewer in viewers)
		{
			viewer.svPlayer.SendToSelf(Channel.Reliable, ClPacket.DestroyMenu);
		}
		viewers.Clear();
	}

	/// <summary>
	/// An empty container with destroyEmpty set destroys its entity when its last viewer leaves.
	/// </summary>
	public void RemoveViewer(ShPlayer viewer)
	{
		viewers.Remove(viewer);
		if (viewers.Count == 0 && destroyEmpty && myItems.Count == 0)
		{
			entity.Destroy();
		}
	}

	/// <summary>
	/// Runs on each enable, so every activation by Spawn starts the restock loop when the
	/// conditions hold.
	/// </summary>
	protected void OnEnable()
	{
		if (entity.isWorldEntity && entity.gameMan.isServer && entity.svEntity.respawnable)
		{
			StartCoroutine(RestockItems());
		}
	}

	/// <summary>
	/// defaultItems is captured after the random roll and initialItems, so restocking steers back
	/// to this first result.
	/// </summary>
	public void SvInitialize()
	{
		SetRandomItems();
		foreach (ShInventoryItem initialItem in initialItems)
		{
			TransferItem(DeltaInv.AddToMe, initialItem.item.index, initialItem.count, true);
		}
		if (entity.svEntity.respawnable)
		{
			AddToDefaultItems();
		}
	}
}
