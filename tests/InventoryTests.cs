/*
 * Exercises the inventory menus through clicks on row labels and action buttons, on carl's client
 * with Play.Do and on dave's with Child.Send. Click and the two Equipment helpers hold the shared
 * steps: open a row's action menu and press an action, or open the equipment menu by looking up
 * and using. The facts then move items and money between carl, dave, briefcases, the shop, NPC
 * buyers, trades and the ATM, and check the inventory counts and the text on screen. Amounts are
 * entered with a type Amount command before pressing Okay or a menu button.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class InventoryTests
{
    /// <summary>
    /// Maps an item name to the item index of its prefab's ShItem, the key the inventory counts
    /// use.
    /// </summary>
    static short Index(string item)
    {
        return Scene.Prefab(item).GetComponent<ShItem>().index;
    }

    /// <summary>Clicks the row (on dave's client, or carl's for null) until its action menu offers the action, then the action.</summary>
    static void Click(Child other, string row, string action)
    {
        // The row is clicked again on each poll, since one click may not have opened its menu yet;
        // on carl's side any shown text counts, on dave's the action must be listed as a button.
        Assert.True(Play.Until(() =>
        {
            if (other == null)
                Play.Do("click " + row);
            else
                other.Send("click " + row);
            return other == null ? Play.Shows(action) : other.Shows("Button " + action, 1);
        }), row + ": " + action);
        // The action itself is clicked only once, after the loop has seen it offered.
        if (other == null)
            Play.Do("click " + action);
        else
            other.Send("click " + action);
    }

    /// <summary>Looking up at the sky, Use offers carl's own actions: Inventory opens the equipment menu.</summary>
    static void Equipment(Play play)
    {
        // A Mouse Y of 30 turns the view up and 0 stops it, before Use aims 100 units above carl's
        // origin.
        Play.Do("axis \"Mouse Y\" 30");
        Play.Do("axis \"Mouse Y\" 0");
        play.Use(Scene.gameMan.clNetMan.myPlayer.originT.position + Vector3.up * 100, "Inventory");
    }

    /// <summary>The same on dave's client.</summary>
    static void Equipment(Child other, Play play)
    {
        other.Send("axis \"Mouse Y\" 30");
        // wait is no verb of ConsoleDevice, so dave's client answers it with the help line, and
        // seeing Commands: shows that it has run the axis line sent before.
        other.Send("wait");
        Assert.True(other.Printed("Commands:"), "dave looks up" + play);
        other.Send("axis \"Mouse Y\" 0");
        other.Send("key Mouse2 tap");
        Assert.True(other.Shows("Button Inventory"), "dave's own actions" + play);
        other.Send("click Inventory");
        Assert.True(other.Shows("Button Drop Inventory"), "dave's equipment" + play);
    }

    [Fact]
    public void EquipmentBindsUnbindsConsumesAndTheOtherPutsOnTakesOffAndDropsABriefcase()
    {
        using (Play play = new Play())
        {
            Child other = play.Both();
            ShPlayer carl = Scene.gameMan.clNetMan.myPlayer, dave = Play.Player("dave");
            // The first worn item shown in the inventory; its type, as an int, picks the matching
            // slot in curWearables and nullWearable.
            ShWearable worn = dave.curWearables.First(w => w.clItem.showInventory);
            int type = (int)worn.type;
            Equipment(other, play);
            // A worn row is matched by its full label with the weight, while Put On below uses the
            // bare name, which Matches accepts as any one text of the row.
            Click(other, worn.itemName + " | 0.5 kg", "Take Off");
            // Taking the item off leaves that slot holding the nullWearable of its type.
            Assert.True(Play.Until(() => dave.curWearables[type].index == Scene.gameMan.nullWearable[type].index), "taken off" + play);
            Click(other, worn.itemName, "Put On");
            Assert.True(Play.Until(() => dave.curWearables[type].index == worn.index), "put on" + play);
            // Drop Inventory leaves a briefcase that dave's Give All fills with his money before
            // he closes the view.
            other.Send("click Drop Inventory");
            Click(other, "Money", "Give All");
            other.Send("click Close");
            // Dave steps away from carl, so that the briefcase, not dave, stands between them.
            string away = Vector3.Dot(dave.GetRotation() * Vector3.forward, carl.GetPosition() - dave.GetPosition()) > 0 ? "S" : "W";
            other.Send("key " + away + " down");
            Assert.True(Play.Until(() => Scene.gameMan.clNetMan.entities.Any(e => e.name.StartsWith("Briefcase") && Vector3.Distance(dave.GetPosition(), e.GetPosition()) > 3)), "dave steps away" + play);
            other.Send("key " + away + " up");
            ShEntity briefcase = Scene.gameMan.clNetMan.entities.First(e => e.name.StartsWith("Briefcase"));
            play.WalkTo(briefcase.GetPosition(), 4.5f);
            play.Use(briefcase.GetPosition() + new Vector3(0, 0.3f, 0), "View");
            // Carl must be viewing that very briefcase, and it must hold dave's 1000.
            Assert.True(Play.Until(() => carl.otherEntity == briefcase && briefcase.inventory.MyMoneyCount() == 1000), "dave's money in the briefcase" + play);
            Play.Do("click Close");

            play.Buy("Food");
            Equipment(play);
            // The Key 2 action binds the food to equipable index 1.
            Click(null, "Food", "Key 2");
            Assert.True(Play.Until(() => carl.clPlayer.equipable[1].index == Index("Food")), "bound" + play);
            // Unbinding puts the hands back into that key slot.
            Click(null, "Food | 0.3 kg", "Unbind");
            Assert.True(Play.Until(() => carl.clPlayer.equipable[1].index == Scene.gameMan.hands.index), "unbound" + play);
            // The stat0 text is read as energy; it must first drop from 100, with a bound of 30,
            // so that eating has something to restore.
            UnityEngine.UI.Text energy = UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>().First(t => t.name == "stat0");
            Assert.True(Play.Until(() => energy.text != "100", 30), "tired" + play);
            Click(null, "Food", "Consume");
            // Eating must restore the stat to 100 and use up the only food carl bought.
            Assert.True(Play.Until(() => energy.text == "100" && carl.playerInventory.MyItemCount(Index("Food")) == 0), "ate" + play);
        }
    }

    [Fact]
    public void ABriefcaseTakesAndGivesOneAllOrXAWorldItemIsCollectedAndRespawnsAndAProcessorProcesses()
    {
        using (Play play = new Play())
        {
            Child other = play.Both();
            ShPlayer carl = Scene.gameMan.clNetMan.myPlayer;
            play.Buy("Seed", "Ammo");
            short ammo = Index("Ammo");
            int bought = carl.playerInventory.MyItemCount(ammo);
            Equipment(play);
            Assert.True(Play.Until(() => Play.Shows("Drop Inventory")), "equipment" + play);
            Play.Do("click Drop Inventory");
            // The drop opens a ViewMenu on the new briefcase, which becomes carl's otherEntity.
            Assert.True(Play.Until(() => Scene.gameMan.UI.currentMenu is ViewMenu && carl.otherEntity && carl.otherEntity.name.StartsWith("Briefcase")), "the dropped briefcase" + play);
            ShInventory briefcase = carl.otherEntity.inventory;
            Click(null, "Ammo", "Give X");
            Play.Do("type Amount 20");
            Play.Do("click Okay");
            Click(null, "Ammo", "Give 1");
            // Give X of 20 and then Give 1 leave 21 in the briefcase and bought minus 21 with
            // carl.
            Assert.True(Play.Until(() => briefcase.MyItemCount(ammo) == 21 && carl.playerInventory.MyItemCount(ammo) == bought - 21), "given" + play);
            // The full label with the count 21 picks the briefcase's row, while the bare name Ammo
            // would also match carl's own row.
            Click(null, "Ammo | 0.02 kg | 21", "Take 1");
            Assert.True(Play.Until(() => briefcase.MyItemCount(ammo) == 20), "taken" + play);
            Click(null, "Ammo | 0.02 kg | 20", "Take X");
            // A non-numeric amount must move nothing; only the following 5 is taken, leaving 15.
            Play.Do("type Amount many");
            Play.Do("click Okay");
            Click(null, "Ammo | 0.02 kg | 20", "Take X");
            Play.Do("type Amount 5");
            Play.Do("click Okay");
            Assert.True(Play.Until(() => briefcase.MyItemCount(ammo) == 15), "taken 5, not many" + play);
            Click(null, "Ammo | 0.02 kg | 15", "Take All");
            // Take All empties the briefcase and returns carl to his bought count.
            Assert.True(Play.Until(() => briefcase.MyItemCount(ammo) == 0 && carl.playerInventory.MyItemCount(ammo) == bought), "taken all" + play);
            Play.Do("click Close");

            // A Food item lies in the world at this spot; carl collects it from 4 units away.
            Vector3 spot = new Vector3(-20, 0, -12);
            play.WalkTo(spot + new Vector3(0, 0, 4), 1);
            play.Use(spot + new Vector3(0, 0.25f, 0), "Collect");
            Assert.True(Play.Until(() => carl.playerInventory.MyItemCount(Index("Food")) == 1), "collected" + play);
            // Collecting removes the Food entity from the world until it respawns.
            Assert.True(Play.Until(() => !Scene.gameMan.clNetMan.entities.Any(e => e.name.StartsWith("Food"))), "gone" + play);

            play.WalkTo(new Vector3(-20, 0, -20), 5);
            // The processor turns the only seed into one weed.
            play.Use(new Vector3(-20, 1, -20), "Process");
            Assert.True(Play.Until(() => carl.playerInventory.MyItemCount(Index("Seed")) == 0 && carl.playerInventory.MyItemCount(Index("Weed")) == 1), "processed" + play);
            // The food must respawn within 0.1 of its old spot, with a long bound of 90.
            Assert.True(Play.Until(() => Scene.gameMan.clNetMan.entities.Any(e => e.name.StartsWith("Food") && Vector3.Distance(e.GetPosition(), spot) < 0.1f), 90), "respawned" + play);
        }
    }

    [Fact]
    public void TheShopBuysAndSellsAtItsValuesWhichFollowTheStockAndTellsAValue()
    {
        using (Play play = new Play())
        {
            Child other = play.Both();
            ShPlayer carl = Scene.gameMan.clNetMan.myPlayer;
            short food = Index("Food");
            play.WalkTo(new Vector3(20, 0, 20), 2.5f);
            Play.Do("key Mouse2 tap");
            Play.Do("click Shop");
            Assert.True(Play.Until(() => Play.Shows("Gun")), "the shop" + play);
            ShInventory shop = carl.otherEntity.inventory;
            // The shop's stock and current value of food are read before buying to derive the
            // prices expected afterwards.
            int stock = shop.MyItemCount(food), price = shop.myItems[food].currentValue;
            Assert.True(Play.Shows("$" + price), "the price" + play);
            Click(null, "Food", "Buy 1");
            // With a stock of 10, 10 to the power 0.1 is about 1.259 and 15 over it about 11.92,
            // so the shop's new food value must be 12.
            Assert.True(Play.Until(() => shop.MyItemCount(food) == stock - 1 && shop.myItems[food].currentValue == Mathf.CeilToInt(15 / Mathf.Pow(stock, 0.1f))
                && carl.playerInventory.MyMoneyCount() == 1000 - price && shop.MyMoneyCount() == 1000 + price), "bought, the price follows the stock" + play);
            // The sell value uses 10 in place of 15: with a stock of 10, 10 over 1.259 is about
            // 7.94, which rounds up to 8.
            int value = Mathf.CeilToInt(10 / Mathf.Pow(stock, 0.1f));
            Click(null, "Food | 0.3 kg | 1", "Value");
            Assert.True(Play.Until(() => Play.Shows("$" + value)), "value" + play);
            Click(null, "Food | 0.3 kg | 1", "Sell 1");
            // Selling the one food back restores the shop's original price and leaves carl 1000
            // minus the price plus the value.
            Assert.True(Play.Until(() => carl.playerInventory.MyItemCount(food) == 0 && shop.myItems[food].currentValue == price
                && carl.playerInventory.MyMoneyCount() == 1000 - price + value), "sold" + play);
        }
    }

    [Fact]
    public void BothAskingOpensATradeFinalizeAndConfirmsSwapAndClosingCancels()
    {
        using (Play play = new Play())
        {
            Child other = play.Both();
            ShPlayer carl = Scene.gameMan.clNetMan.myPlayer, dave = Play.Player("dave");
            // Carl starts 14 units along dave's forward direction before they turn to face each
            // other.
            play.WalkTo(dave.GetPosition() + dave.GetPositionT().forward * 14, 1);
            play.FaceEachOther(other, 3.5f);
            // The first round finishes a trade; the second stops after the offers, so the Close
            // below cancels it.
            for (int trade = 0; trade < 2; trade++)
            {
                play.Trade(other);
                Assert.True(Play.Until(() => Scene.gameMan.UI.currentMenu is TradeMenu), "trade menu" + play);
                // Confirm waits for the partner to finalize; carl's offer of more money than he holds is refused, and dave
                // sees only the $100 carl gives then.
                Assert.True(other.Shows("Button Confirm Trade (disabled)"), "confirm disabled" + play);
                foreach (string amount in new[] { "5000", "100" })
                {
                    Click(null, "Money", "Give X");
                    Play.Do("type Amount " + amount);
                    Play.Do("click Okay");
                }
                Click(other, "Money", "Give 1");
                // Dave offers 1 and carl 100, the second of his two Give X amounts.
                Assert.True(Play.Until(() => dave.inventory.TradeMoneyCount() == 1 && carl.inventory.TradeMoneyCount() == 100), "offers" + play);
                // The trailing line break makes the row match 100 exactly, not a longer amount
                // that begins with 100.
                Assert.True(other.Shows("Money | 0 kg | 100\n"), "dave sees carl's offer" + play);
                if (trade == 1)
                    break;
                Play.Do("click Finalize Trade");
                Assert.True(other.Shows("Other Finalized"), "finalized" + play);
                other.Send("click ConfirmTrade");
                Assert.True(Play.Until(() => Play.Shows("Other Confirmed")), "confirmed" + play);
                Play.Do("click ConfirmTrade");
                // The swap leaves carl 1000 minus the 100 he gave plus dave's 1, which is 901.
                Assert.True(Play.Until(() => !Scene.gameMan.UI.currentMenu && carl.playerInventory.MyMoneyCount() == 901), "swapped" + play);
            }
            Play.Do("click Close");
            Assert.True(Play.Until(() => carl.playerInventory.MyMoneyCount() == 901 && !Scene.gameMan.UI.currentMenu), "cancelled" + play);
            // ConsoleDevice prints Nothing to click when no interactable button matches, so the
            // loop ends once dave's trade menu has closed too.
            Assert.True(Play.Until(() =>
            {
                other.Send("click Finalize Trade");
                return other.Printed("Nothing to click: Finalize Trade", 1);
            }), "dave's trade closed" + play);
            Equipment(other, play);
            // Dave keeps the first trade's result: 1000 minus 1 plus 100 is 1099.
            Assert.True(other.Shows("Button Money | 0 kg | 1099"), "dave's money back" + play);
        }
    }

    [Fact]
    public void AnNpcBuyerPaysForAnItemOfItsBuyerTypeOrRefuses()
    {
        using (Play play = new Play())
        {
            play.Carl();
            string[] wants = { "What weapons you got?", "I need some food or drugs!", "I'll buy any clothes you got" };
            Vector3[] buyers = { new Vector3(20, 2, 20), new Vector3(-20, 2, 20) };
            Vector3 buyer = buyers[0];
            for (int i = 0; !(Scene.gameMan.UI.currentMenu is TradeMenu); i++)
            {
                // After both buyers have refused, the index starts over from the first buyer.
                if (i == buyers.Length)
                {
                    // Both refuse: a new server start draws their buyer types again (carl was never saved: he registers again).
                    play.RestartServer();
                    play.Login();
                    i = 0;
                }
                play.WalkTo(buyer = buyers[i], 2.5f);
                play.Use(buyer, "Trade");
                // Each buyer either opens a trade within a bound of 5 or answers with the refusal
                // line.
                Assert.True(Play.Until(() => Scene.gameMan.UI.currentMenu is TradeMenu, 5) || Play.Shows("Outta my face!"), "the buyer answers" + play);
            }
            // The shown request picks the buyer type: 0 wants weapons, 1 food or drugs, 2 clothes,
            // which indexes the item lists below.
            int type = Array.FindIndex(wants, Play.Shows);
            Play.Do("click Close");
            // Carl may hold random food and wear random clothes (and the shop's click would find his own row): he sells those, or buys.
            ShPlayer carl = Scene.gameMan.clNetMan.myPlayer;
            string[] items = new[] { new[] { "Gun" }, new[] { "Food", "Weed" }, new[] { "Hat", "Glasses", "Shirt", "Backpack", "Vest", "Pants", "Shoes", "Gloves" } }[type];
            string item = items.FirstOrDefault(c => carl.inventory.MyItemCount(Index(c)) > 0);
            if (item == null)
                play.Buy(item = items[0]);
            play.WalkTo(buyer, 2.5f);
            play.Use(buyer, "Trade");
            Assert.True(Play.Until(() => Scene.gameMan.UI.currentMenu is TradeMenu), "trading again" + play);
            // Money and the item count are taken once the trade is open, so the sale is measured
            // from here.
            int money = carl.playerInventory.MyMoneyCount(), count = carl.inventory.MyItemCount(Index(item));
            Click(null, item, "Give 1");
            Assert.True(Play.Until(() => carl.inventory.TradeItemCount(Index(item)) == 1), "offered" + play);
            Play.Do("click Finalize Trade");
            // The sale must end the trade, take one item and raise carl's money.
            Assert.True(Play.Until(() => !Scene.gameMan.UI.currentMenu && carl.inventory.MyItemCount(Index(item)) == count - 1
                && carl.playerInventory.MyMoneyCount() > money), "sold " + item + play);
        }
    }

    [Fact]
    public void TheAtmDepositsAndWithdrawsButNotMoreThanThereIsNorForAWantedPlayer()
    {
        using (Play play = new Play())
        {
            Child other = play.Both();
            ShPlayer carl = Scene.gameMan.clNetMan.myPlayer, dave = Play.Player("dave");
            Vector3 atm = new Vector3(20, 2, -20);
            play.WalkTo(atm, 4);
            play.Use(atm, "ATM");
            // At the ATM the bank shows $0 and the wallet $1000.
            Assert.True(Play.Until(() => Play.Shows("$0") && Play.Shows("$1000")), "atm" + play);
            // The 1300 deposit exceeds the 1000 carried and must be refused; the 300 one leaves
            // $700 in the wallet and $300 in the bank.
            foreach (string command in new[] { "type Amount 1300", "click Deposit", "type Amount 300", "click Deposit" })
                Play.Do(command);
            Assert.True(Play.Until(() => carl.playerInventory.MyMoneyCount() == 700 && Play.Shows("$300") && Play.Shows("$700")), "deposit" + play);
            // The 500 withdrawal exceeds the 300 banked and must be refused; the 100 one leaves
            // $800 in the wallet and $200 in the bank.
            foreach (string command in new[] { "type Amount 500", "click Withdraw", "type Amount 100", "click Withdraw" })
                Play.Do(command);
            Assert.True(Play.Until(() => carl.playerInventory.MyMoneyCount() == 800 && Play.Shows("$200") && Play.Shows("$800")), "withdraw" + play);
            Play.Do("click Close");

            // A punch on dave makes carl wanted before he returns to the ATM.
            play.Hit(dave, () => carl.wantedLevel > 0, "a punch makes carl wanted");
            play.WalkTo(atm, 4);
            play.Use(atm, "ATM");
            Assert.True(Play.Until(() => Play.Shows("Account Locked")), "locked" + play);
            // A wanted player sees only the lock message, with no Deposit button.
            Assert.False(Play.Shows("Deposit"));
        }
    }
}
