using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CrimeTests
{
    static readonly Vector3 employer = new Vector3(-20, 2, 20), head = new Vector3(0, 3.3f, 0), car = new Vector3(-40, 1.5f, -27), round = new Vector3(-30, 0, -6), jail = new Vector3(-60, 0, 55);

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

    /// <summary>Carl places cuffed dave in the police car, drives him to the jail, takes him out there and jails him.</summary>
    static void Jail(Play play, ShPlayer carl, ShPlayer dave)
    {
        // Carl must have sat in the police car to place dave in it. He goes by way of a point north of the processor,
        // which may stand in the straight way.
        play.WalkTo(round, 2);
        play.WalkTo(car + new Vector3(0, 0, 6), 1);
        play.Use(car, "Drive");
        Assert.True(Play.Until(() => carl.curVehicle), "in the police car" + play);
        play.Use(car, "Get Out");
        Assert.True(Play.Until(() => !carl.curVehicle), "out" + play);
        // Out on the car's left (west): around it, not through it.
        play.WalkTo(car + new Vector3(-6, 0, 6), 1);
        play.StepUpTo(dave, 3.3f);
        play.Use(dave.GetPosition() + head, "Place In Car");
        Assert.True(Play.Until(() => dave.curVehicle), "placed in the car" + play);
        play.WalkTo(round, 2);
        play.WalkTo(car + new Vector3(0, 0, 6), 1);
        play.Use(car, "Drive");
        Assert.True(Play.Until(() => carl.curVehicle), "driving" + play);
        ShVehicle police = carl.curVehicle;
        play.Drive(jail + new Vector3(0, 0, -25), 8, 120);
        play.Use(police.GetPosition() + Vector3.up, "Get Out");
        Assert.True(Play.Until(() => !carl.curVehicle), "out" + play);
        // Carl, standing still, aims at seated dave's head above the car's roof, again should he miss it.
        Play.Until(() => carl.positionRB.velocity.magnitude < 0.1f, 3);
        Vector3 seat = dave.GetPosition(), last = seat;
        Assert.True(Play.Until(() =>
        {
            Play.Aim(dave.originT.position);
            Play.Do("key Mouse2 tap");
            if (Play.Until(() => Play.Shows("Remove From Car"), 2))
                return true;
            Play.Do("key Escape tap");
            return false;
        }), "Remove From Car" + play);
        Play.Do("click Remove From Car");
        // Carl's copy of dave steps out beside the car: carl waits until it stands still.
        float since = Time.time;
        Assert.True(Play.Until(() =>
        {
            if (dave.GetPosition() != last)
                (last, since) = (dave.GetPosition(), Time.time);
            return last != seat && Time.time > since + 1;
        }), "removed" + play);
        play.Use(dave.GetPosition() + head, "Jail");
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
            // Dave holds carl up; then he surrenders by himself, so his client first learns of the robber from the rob.
            play.FaceEachOther(other, 3f);
            other.Send("key Mouse2 tap");
            Assert.True(other.Shows("Button Hands Up"), "dave's actions" + play);
            other.Send("click Hands Up");
            Assert.True(other.Shows("Committed Crime: Robbery"), "robbery" + play);
            Assert.True(Play.Until(() => Play.Shows("Hands up!")), "carl told" + play);
            other.Send("key Alpha6 tap");
            Assert.True(Play.Until(() => dave.IsSurrendered()), "surrendered" + play);
            play.Use(dave.GetPosition() + head, "Rob");
            Assert.True(Play.Until(() => carl.otherEntity == dave && Play.Shows("Close")), "dave's items" + play);
            int money = carl.playerInventory.MyMoneyCount();
            // Dave's money row: carl's own shows less after shopping.
            Play.Do("click 1000");
            Play.Do("click Take All");
            Assert.True(Play.Until(() => carl.playerInventory.MyMoneyCount() == money + 1000), "robbed" + play);
            // Dave's client takes the loss and plays on: it gets carl's chat after the robbery.
            Assert.True(other.Shows("-1000 Money"), "dave's loss" + play);
            Play.Do("click Close");
            foreach (string command in new[] { "key T tap", "type Message thanks", "key Return tap" })
                Play.Do(command);
            Assert.True(other.Shows("carl: thanks"), "dave plays on" + play);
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
            // Jailed for the contraband and the intoxication (90 s), dave is freed when his time is up.
            Jail(play, carl, dave);
            Assert.True(other.Shows("00:01:"), "jailed" + play);
            Assert.True(Play.Until(() => Vector3.Distance(dave.GetPosition(), jail) > 30, 120), "freed" + play);
        }
    }

    [Fact]
    public void AJailedPlayerGetsTheRewardForGoalsKeepsHisTimeAcrossAServerRestartAndBreaksOut()
    {
        using (Play play = new Play())
        {
            Child other = play.Both();
            ShPlayer carl = Scene.gameMan.clNetMan.myPlayer, dave = Play.Player("dave");
            Arrest(play, other, carl, dave);
            int money = carl.playerInventory.MyMoneyCount();
            Jail(play, carl, dave);
            Assert.True(other.Shows("00:02:1") && Play.Until(() => carl.playerInventory.MyMoneyCount() == money + 70), "jailed, half the fine paid" + play);
            // Carl walks the ball into the black goal, going round north of it and of dave, until white has scored three
            // times: dave, jailed and white, gets the reward. A bot walking by may play with the ball too.
            Text score = Scene.gameMan.jail.transform.Find("Scores").Find("WhiteScore").GetComponent<Text>();
            bool scored = false;
            Assert.True(Play.Until(() =>
            {
                foreach (Vector3 at in new[] { new Vector3(-9, 0, 10), new Vector3(-9, 0, 0), new Vector3(9, 0, 0) })
                    play.WalkTo(jail + at, 1);
                scored |= Play.Until(() => score.text != "0", 3);
                return other.Shows("150 Money", 1);
            }, 240) && scored, "the reward" + play);
            // Dave leaves, the server restarts, and dave logs in again: he is still in jail, his time running on.
            other.Send("key Escape tap");
            Assert.True(other.Shows("Button Disconnect"), "dave's pause menu" + play);
            other.Send("click Disconnect");
            Assert.True(other.Shows("Singleplayer"), "dave left" + play);
            play.RestartServer();
            foreach (string command in new[] { "click Multiplayer", "click Localhost", "type Username dave", "type Password secret", "click Confirm" })
                other.Send(command);
            Assert.True(other.Shows("Welcome to Server"), "dave back" + play);
            other.Send("click Close");
            Assert.True(other.Shows("00:0"), "still jailed" + play);
            other.Send("key S down");
            Assert.True(other.Shows("Committed Crime: Prison Break"), "prison break" + play);
            other.Send("key S up");
            Assert.False(other.Shows("00:0", 2), "timer stopped" + play);
        }
    }
}
