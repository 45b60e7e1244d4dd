using System.Linq;
using UnityEngine;
using Xunit;

public class CrimeTests
{
    static readonly Vector3 employer = new Vector3(-20, 2, 20), head = new Vector3(0, 3.3f, 0);

    /// <summary>Carl takes the police job; dave, faced by carl, hits him (assault) and carl handcuffs him.</summary>
    static void Arrest(Play play, Child other, ShPlayer carl, ShPlayer dave)
    {
        play.WalkTo(employer, 4f);
        play.Use(employer, "Get Job");
        Assert.True(Play.Until(() => carl.hasJob && carl.inventory.MyItemCount(Scene.gameMan.handcuffs.index) == 3), "police items" + play);
        play.WalkTo(dave.GetPosition() + dave.GetPositionT().forward * 6, 1);
        Assert.True(Play.Until(() =>
        {
            // Out of a punch's reach (a bump may push dave away), the two face each other again.
            if (Vector3.Distance(carl.GetPosition(), dave.GetPosition()) > 2.8f)
                play.FaceEachOther(other, 2.5f);
            other.Send("key Mouse0 tap");
            return other.Shows("Committed Crime: Assault", 2);
        }), "dave's assault" + play);
        // Dave's punch may have knocked carl down: he cannot look up until he stands.
        Assert.True(Play.Until(() => carl.GetStance() == StanceIndex.Stand), "carl stands" + play);
        play.Take("Handcuffs", 1);
        play.Hit(dave, dave.IsArrested, "cuffed");
        Assert.True(other.Shows("You've been arrested"), "dave's arrest" + play);
    }

    [Fact]
    public void AnAssaultIsACrimeWithAWantedStarAndTheCrimeMenuShowsItsDetails()
    {
        using (Play play = new Play())
        {
            Child other = play.Both();
            ShPlayer carl = Scene.gameMan.clNetMan.myPlayer, dave = Play.Player("dave");
            play.Hit(dave, () => carl.wantedLevel > 0, "a punch");
            Assert.True(Play.Until(() => carl.offenses.Any(o => o.GetCrimeIndex() == CrimeIndex.Assault) && Play.Shows("Committed Crime: Assault")), "assault" + play);
            Assert.True(Play.Until(() => carl.wantedLevel == 1 && Play.Shows("*")), "a wanted star" + play);
            Play.Do("axis \"Mouse Y\" 30");
            Play.Do("axis \"Mouse Y\" 0");
            Play.Do("key Mouse2 tap");
            Play.Do("click Crimes");
            Assert.True(Play.Until(() => Play.Shows("$140") && Play.Shows("00:02:20")), "crime menu" + play);
            Play.Do("click Assault");
            Play.Do("click View Details");
            Assert.True(Play.Until(() => Play.Shows("Expires in 00:11:")), "details" + play);
        }
    }

    [Fact]
    public void TheEmployerGivesAndTakesThePoliceJobAndASeriousCrimeLosesIt()
    {
        using (Play play = new Play())
        {
            Child other = play.Both();
            ShPlayer carl = Scene.gameMan.clNetMan.myPlayer, dave = Play.Player("dave");
            play.WalkTo(employer, 4f);
            play.Use(employer, "Get Job");
            Assert.True(Play.Until(() => carl.hasJob && carl.inventory.MyItemCount(Scene.gameMan.handcuffs.index) == 3), "job" + play);
            Assert.Equal(198, carl.playerInventory.MyMoneyCount());
            play.Use(employer, "Quit Job");
            Assert.True(Play.Until(() => !carl.hasJob), "quit" + play);
            play.Use(employer, "Get Job");
            Assert.True(Play.Until(() => carl.hasJob), "job again" + play);
            play.Hit(dave, () => !carl.hasJob && carl.offenses.Count == 1, "lost the job");
        }
    }

    [Fact]
    public void PoliceCuffRestrainDrugTestSearchTicketAndFree()
    {
        using (Play play = new Play())
        {
            Child other = play.Both();
            ShPlayer carl = Scene.gameMan.clNetMan.myPlayer, dave = Play.Player("dave");
            Arrest(play, other, carl, dave);
            play.Use(dave.GetPosition() + head, "Restrain");
            Assert.True(Play.Until(() => dave.IsRestrained()), "restrained" + play);
            play.Use(dave.GetPosition() + head, "Unrestrain");
            Assert.True(Play.Until(() => dave.IsArrested()), "unrestrained" + play);
            play.Use(dave.GetPosition() + head, "Drug Test");
            Assert.True(Play.Until(() => Play.Shows("Test Negative")), "drug test" + play);
            play.Use(dave.GetPosition() + head, "Search");
            Assert.True(Play.Until(() => carl.otherEntity == dave && Play.Shows("Close")), "searching" + play);
            Assert.True(other.Shows("Close"), "dave's searched inventory" + play);
            Play.Do("click Close");
            play.StepUpTo(dave, 3);
            play.Use(dave.GetPosition() + head, "Crimes");
            Assert.True(Play.Until(() => Play.Shows("$140")), "dave's crimes" + play);
            Play.Do("click Offer Ticket");
            Assert.True(Play.Until(() => carl.playerInventory.MyMoneyCount() == 198 + 140), "fine paid" + play);
            Assert.True(other.Shows("Your crimes are cleared"), "cleared" + play);
            play.Use(dave.GetPosition() + head, "Free");
            Assert.True(Play.Until(() => !dave.IsHandcuffed() && carl.inventory.MyItemCount(Scene.gameMan.handcuffs.index) == 3), "freed" + play);
        }
    }

    [Fact]
    public void HandsUpIsRobberyAndTheRobberTakesTheVictimsItems()
    {
        using (Play play = new Play())
        {
            Child other = play.Both();
            ShPlayer carl = Scene.gameMan.clNetMan.myPlayer, dave = Play.Player("dave");
            play.Buy("Food");
            play.StepUpTo(dave, 3f);
            play.Use(dave.GetPosition() + head, "Hands Up");
            Assert.True(Play.Until(() => carl.offenses.Any(o => o.GetCrimeIndex() == CrimeIndex.Robbery)), "robbery" + play);
            Assert.True(other.Shows("Hands up!"), "dave told" + play);
            other.Send("key Alpha6 tap");
            Assert.True(Play.Until(() => dave.IsSurrendered()), "surrendered" + play);
            play.Use(dave.GetPosition() + head, "Rob");
            Assert.True(Play.Until(() => carl.otherEntity == dave && Play.Shows("Close")), "dave's items" + play);
            int money = carl.playerInventory.MyMoneyCount();
            // Dave's money row: carl's own shows less after shopping.
            Play.Do("click 1000");
            Play.Do("click Take All");
            Assert.True(Play.Until(() => carl.playerInventory.MyMoneyCount() == money + 1000), "robbed" + play);
        }
    }

    [Fact]
    public void SearchFindsContrabandAndADrugTestFindsWeed()
    {
        using (Play play = new Play())
        {
            Child other = play.Both();
            ShPlayer carl = Scene.gameMan.clNetMan.myPlayer, dave = Play.Player("dave");
            play.WalkTo(employer, 4f);
            play.Use(employer, "Get Job");
            play.Buy("Seed", "Lockpick");
            Assert.True(Play.Until(() => carl.hasJob), "job" + play);
            play.WalkTo(new Vector3(-20, 0, -20), 5);
            play.Use(new Vector3(-20, 1, -20), "Process");
            // Carl gives dave weed and a lockpick.
            play.WalkTo(dave.GetPosition() + dave.GetPositionT().forward * 6, 1);
            play.FaceEachOther(other, 3.5f);
            play.Trade(other);
            foreach (string item in new[] { "Weed", "Lockpick" })
            {
                Assert.True(Play.Until(() => Scene.gameMan.UI.currentMenu is TradeMenu && Play.Shows(item)), item + play);
                Play.Do("click " + item);
                Play.Do("click Give 1");
            }
            Play.Do("click Finalize Trade");
            Assert.True(other.Shows("Other Finalized"), "finalized" + play);
            other.Send("click ConfirmTrade");
            Assert.True(Play.Until(() => Play.Shows("Other Confirmed")), "confirmed" + play);
            Play.Do("click ConfirmTrade");
            Assert.True(Play.Until(() => !Scene.gameMan.UI.currentMenu), "traded" + play);
            // Dave looks up for his own actions and smokes the weed.
            other.Send("axis \"Mouse Y\" 30");
            float time = Time.time;
            Play.Until(() => Time.time > time + 0.5f);
            foreach (string[] step in new[] { new[] { "key Mouse2 tap", "Inventory" }, new[] { "click Inventory", "Weed |" }, new[] { "click Weed", "Consume" } })
            {
                other.Send(step[0]);
                Assert.True(other.Shows("Button " + step[1]), step[1] + play);
            }
            other.Send("click Consume");
            other.Send("key Escape tap");
            play.Take("Handcuffs", 1);
            play.Hit(dave, dave.IsArrested, "cuffed");
            play.Use(dave.GetPosition() + head, "Search");
            Assert.True(Play.Until(() => Play.Shows("Illegal Contraband Found") && Play.Shows("Close")), "contraband" + play);
            Assert.True(other.Shows("Committed Crime: Illegal Contraband"), "dave's crime" + play);
            Play.Do("click Close");
            play.Use(dave.GetPosition() + head, "Drug Test");
            Assert.True(Play.Until(() => Play.Shows("Test Positive: Intoxicated")), "drug test" + play);
        }
    }
}
