/*
 * Holds an item, a count and a non-serialized currentValue. Only the three-argument constructor
 * sets currentValue; the one-argument constructor also leaves count at 0.
 */
using System;

[Serializable]
public sealed class ShInventoryItem
{
	public ShItem item;

	public int count;

	[NonSerialized]
	public int currentValue;

	public ShInventoryItem(ShItem item, int count, int currentValue)
	{
		this.item = item;
		this.count = count;
		this.currentValue = currentValue;
	}

	public ShInventoryItem(ShItem item, int count)
	{
		this.item = item;
		this.count = count;
		currentValue = 0;
	}

	public ShInventoryItem(ShItem item)
	{
		this.item = item;
		count = 0;
		currentValue = 0;
	}
}
