/*
 * Keeps a player's item counts in line with a trade or search partner (player.otherEntity) and
 * with anyone viewing either inventory. TransferItem applies one move, then on the server sends it
 * to the player's own client, to this inventory's viewers, and in inverted form to a partner
 * player and the partner's viewers. On a client it refreshes the inventory UI. AddToMyItems and
 * RemoveFromMyItems rebuild the carried weight and the ammo stats of the equipped usable after
 * every change.
 */
using System.Linq;
using UnityEngine;

public class ShPlayerInventory : ShInventory
{
    public ShPlayer player;

    [System.NonSerialized]
    public float weight;

    [System.NonSerialized]
    public float weightLimit = 100f;

    protected override void SetRandomItems()
    {
        base.SetRandomItems();

        // With no stored player data, the starting wearables are set on top of the random items.
        if (player.svPlayer.playerData == null)
        {
            player.svPlayer.SetInitialWearables();
        }
    }

    /// <summary>
    /// Maps a transfer to how the same move looks from the other party's side. A result of Null
    /// means the other party gets no message (checked below).
    /// </summary>
    public byte GetInverse(byte deltaType)
    {
        switch (deltaType)
        {
            case DeltaInv.MeToOther:
                return DeltaInv.OtherToMe;
            case DeltaInv.OtherToMe:
                return DeltaInv.MeToOther;
            case DeltaInv.MeToTrade:
                return DeltaInv.OtherToTrade;
            case DeltaInv.TradeToMe:
                return DeltaInv.TradeToOther;
            case DeltaInv.StealFromOther:
                return DeltaInv.MeToTrade;
            default:
                return DeltaInv.Null;
        }
    }

    /// <summary>
    /// The value comes from ShItem.GetValue, given how many of the item this inventory holds.
    /// </summary>
    public virtual int GetMyItemValue(short itemIndex, bool markup)
    {
        return entity.entityMan.GetEntity<ShItem>(itemIndex).GetValue(MyItemCount(itemIndex), markup);
    }

    public int GetOtherItemValue(short itemIndex, bool markup)
    {
        // Same as GetMyItemValue, but counts the item in the partner's inventory, so
        // player.otherEntity must be set.
        return entity.entityMan.GetEntity<ShItem>(itemIndex).GetValue(player.otherEntity.inventory.MyItemCount(itemIndex), markup);
    }

    public int GetTotalItemValue(short itemIndex, bool markup)
    {
        return GetMyItemValue(itemIndex, markup) + GetOtherItemValue(itemIndex, markup);
    }

    public void SendSelfTransfer(byte deltaType, short itemIndex, int amount)
    {
        player.svPlayer.SendToSelf(Channel.Reliable, ClPacket.TransferItem, deltaType, itemIndex, amount);
    }

    public void RemoveIllegalItems()
    {
        // The keys are copied to an array first, because removing entries while enumerating the
        // dictionary itself would throw. Each illegal item is removed in full.
        short[] indexes = myItems.Keys.ToArray();

        foreach (short index in indexes.Where(index => myItems[index].item.illegal))
        {
            RemoveFromMyItems(index, myItems[index].count);
        }
    }

    public void RemoveUnwornItems()
    {
        // The values are snapshotted so removal can run during the loop. Anything that is not a
        // wearable, or is a wearable that is not the one currently worn in its slot, is removed in
        // full.
        ShInventoryItem[] items = myItems.Values.ToArray();

        foreach (ShInventoryItem item in items)
        {
            ShWearable wearable = item.item as ShWearable;

            if (!wearable || (player.curWearables[(int)wearable.type].index != wearable.index))
            {
                RemoveFromMyItems(item.item.index, myItems[item.item.index].count);
            }
        }
    }

    public override void TransferItem(byte deltaType, short itemIndex, int amount, bool dispatch)
    {
        // Zero or negative amounts return here, before any dispatch, so nobody is notified.
        if (amount <= 0)
        {
            return;
        }

        switch (deltaType)
        {
            case DeltaInv.MeToOther:
                // Only allow transfer if I have the requested item amount
                if (MyItemCount(itemIndex) >= amount)
                {
                    RemoveFromMyItems(itemIndex, amount);
                    player.otherEntity.inventory.AddToMyItems(itemIndex, amount);
                }
                else
                {
                    Debug.Log("MeToOther: Item count mismatch");
                    return;
                }
                break;

            case DeltaInv.OtherToMe:
                // Only allow transfer if the other entity has the requested item amount
                if (player.otherEntity.inventory.MyItemCount(itemIndex) >= amount)
                {
                    player.otherEntity.inventory.RemoveFromMyItems(itemIndex, amount);
                    AddToMyItems(itemIndex, amount);
                }
                else
                {
                    Debug.Log("OtherToMe: Item count mismatch");
                    return;
                }
                break;

            case DeltaInv.MeToTrade:
                // Only allow transfer if I have the requested item amount
                if (MyItemCount(itemIndex) >= amount)
                {
                    RemoveFromMyItems(itemIndex, amount);
                    AddToTradeItems(itemIndex, amount);
                }
                else
                {
                    Debug.Log("MeToTrade: Item count mismatch");
                    return;
                }
                break;

            case DeltaInv.TradeToMe:
                // Only allow transfer if I have the requested item amount in my trade items
                if (TradeItemCount(itemIndex) >= amount)
                {
                    RemoveFromTradeItems(itemIndex, amount);
                    AddToMyItems(itemIndex, amount);
                }
                else
                {
                    Debug.Log("TradeToMe: Item count mismatch");
                    return;
                }
                break;

            // The Add/Remove cases skip the count checks the transfer cases make, and go straight
            // to the inventories.
            case DeltaInv.AddToMe:
                AddToMyItems(itemIndex, amount);
                break;

            case DeltaInv.RemoveFromMe:
                RemoveFromMyItems(itemIndex, amount);
                break;

            case DeltaInv.AddToOther:
                player.otherEntity.inventory.AddToMyItems(itemIndex, amount);
                break;

            case DeltaInv.RemoveFromOther:
                player.otherEntity.inventory.RemoveFromMyItems(itemIndex, amount);
                break;

            case DeltaInv.StealFromOther:
                if (player.otherEntity.inventory.MyItemCount(itemIndex) >= amount)
                {
                    // Only the server records a crime. The condition reduces to "no job, or item
                    // not illegal", so a player with a job who takes an illegal item commits no
                    // robbery. The items still move on both sides.
                    if (player.gameMan.isServer)
                    {
                        ShItem item = player.gameMan.entityMan.GetEntity<ShItem>(itemIndex);

                        if (!player.hasJob || (player.hasJob && !item.illegal))
                        {
                            player.svPlayer.CommitCrime(CrimeIndex.Robbery);
                        }
                    }

                    player.otherEntity.inventory.RemoveFromMyItems(itemIndex, amount);
                    AddToMyItems(itemIndex, amount);
                }
                else
                {
                    return;
                }
                break;

            case DeltaInv.OtherToTrade:
                // On the server the partner's item leaves their inventory and enters their trade
                // items. A client only adds it to the trade items.
                if (player.gameMan.isServer)
                {
                    player.otherEntity.inventory.RemoveFromMyItems(itemIndex, amount);
                }
                player.otherEntity.inventory.AddToTradeItems(itemIndex, amount);
                break;

            case DeltaInv.TradeToOther:
                // The mirror of OtherToTrade: both sides remove from the partner's trade items,
                // but only the server returns the item to the partner's inventory.
                player.otherEntity.inventory.RemoveFromTradeItems(itemIndex, amount);
                if (player.gameMan.isServer)
                {
                    player.otherEntity.inventory.AddToMyItems(itemIndex, amount);
                }
                break;

            default:
                Debug.Log("Unhandled Transfer");
                break;
        }

        // Dispatch messages to viewers
        if (player.gameMan.isServer)
        {
            if (viewers.Count > 0)
            {
                // Observers of this inventory get the viewer form of the delta. Passing null as
                // the last argument, where the partner path passes the player, marks the sender.
                SendViewerDelta(GetViewerDelta(deltaType), itemIndex, amount, null);
            }

            if (dispatch)
            {
                // A server-side player has no remote client to notify. Otherwise the same delta
                // goes back to the owner when dispatch is set.
                if (player.svPlayer.IsServerside() == false)
                {
                    SendSelfTransfer(deltaType, itemIndex, amount);
                }
            }

            // Dispatch messages to trade target
            if (player.otherEntity)
            {
                // For example, MeToOther here becomes OtherToMe for the partner. Types that map to
                // Null send the partner no self message.
                byte otherDelta = GetInverse(deltaType);

                ShPlayer playerTrade = player.otherEntity as ShPlayer;
                if (playerTrade && otherDelta != DeltaInv.Null)
                {
                    if (playerTrade.svPlayer.IsServerside() == false)
                    {
                        playerTrade.playerInventory.SendSelfTransfer(otherDelta, itemIndex, amount);
                    }
                }

                // Dispatch messages to trade target's viewers
                if (player.otherEntity.inventory.viewers.Count > 0)
                {
                    // The partner's observers get the viewer form of the inverse delta. When that
                    // is Null, nothing is sent.
                    otherDelta = GetViewerDelta(otherDelta);

                    if (otherDelta != DeltaInv.Null)
                    {
                        player.otherEntity.inventory.SendViewerDelta(otherDelta, itemIndex, amount, player);
                    }
                }
            }
        }
        else
        {
            // On a client, the move only refreshes the UI for that item. The counts were already
            // changed by the case above.
            player.clPlayer.UI.RefreshInventory(player.gameMan.entityMan.GetEntity(itemIndex));
        }
    }

    public int AmmoCount(ShUsable usable)
    {
        if (usable.ammoItem)
        {
            return MyItemCount(usable.ammoItem.index);
        }

        // Usables with no ammo item count as one, so HaveAmmo is always true for them.
        return 1;
    }

    public bool HaveAmmo(ShUsable item)
    {
        return AmmoCount(item) > 0;
    }

    private void CheckSharedEquipment(short itemIndex, int delta)
    {
        // Example: items of weight 2 ×3 and 0.5 ×4 give 6 + 2 = 8.
        weight = 0f;

        foreach (ShInventoryItem item in myItems.Values)
        {
            weight += item.item.weight * item.count;
        }

        // Only the local main client updates the open inventory menu's weight text.
        if (player.IsClientMain())
        {
            InventoryMenu menu = player.clPlayer.UI.currentMenu as InventoryMenu;

            if (menu)
            {
                menu.UpdateWeightText();
            }
        }

        ShUsable equipItem = player.curEquipable as ShUsable;

        // The signed delta reaches the equipped usable only when the changed item is its ammo:
        // positive on add, negative on remove.
        if (equipItem && equipItem.ammoItem && (equipItem.ammoItem.index == itemIndex))
        {
            equipItem.UpdateStats(delta);
        }
    }

    public override void AddToMyItems(short itemIndex, int amount)
    {
        base.AddToMyItems(itemIndex, amount);

        // The server updates weight and ammo without an on-screen message. The main client also
        // shows the gained amount.
        if (player.gameMan.isServer)
        {
            // Don't show message for inputs since can be abused to infinitely material harvest

            CheckSharedEquipment(itemIndex, amount);
        }
        else if (player.clPlayer.isMain)
        {
            player.gameMan.UI.ShowInventoryMessage(player.gameMan.entityMan.GetEntity<ShItem>(itemIndex), amount);

            CheckSharedEquipment(itemIndex, amount);
        }
    }

    public override void RemoveFromMyItems(short itemIndex, int amount)
    {
        base.RemoveFromMyItems(itemIndex, amount);

        if (player.gameMan.isServer)
        {
            // The server first checks equipment for the item that was removed, then recomputes
            // weight and ammo with the negative delta.
            player.svPlayer.CheckServerEquipment(itemIndex);

            CheckSharedEquipment(itemIndex, -amount);
        }
        else if (player.clPlayer.isMain)
        {
            // Client equipment is checked before the weight update and the message showing the
            // negative amount.
            player.clPlayer.CheckClientEquipment();

            CheckSharedEquipment(itemIndex, -amount);

            player.gameMan.UI.ShowInventoryMessage(player.gameMan.entityMan.GetEntity<ShItem>(itemIndex), -amount);
        }
    }

    public override void RestockAmount(float amount)
    {
        // Dead players are not restocked. After a restock, the body, legs and feet wearables are
        // retried.
        if (player.IsDead())
        {
            return;
        }

        base.RestockAmount(amount);

        player.svPlayer.TryWearables(WearableType.Body);
        player.svPlayer.TryWearables(WearableType.Legs);
        player.svPlayer.TryWearables(WearableType.Feet);
    }
}
