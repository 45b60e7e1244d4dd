/*
 * Drives carl's client, and in most facts dave's as well through the Child returned by Both, to
 * check weapons and throwables end to end. Keys sent as console commands fire, reload, zoom and
 * switch items, while the assertions read player state, the HUD text and the client's entity list.
 * The shooting facts share BuyGun, then close in on dave with StepUpTo and aim at a computed point
 * before tapping Mouse0. Every check polls with Play.Until and appends the Play to its message.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class CombatTests
{
    /// <summary>
    /// Buys a gun with ammo and takes the gun; the callers then wait until carl's curEquipable is
    /// an ShGun before relying on it.
    /// </summary>
    static void BuyGun(Play play)
    {
        play.Buy("Gun", "Ammo");
        play.Take("Gun", 1);
    }

    [Fact]
    public void ItemKeysTakeTheBoundGunTheHandsAndSurrenderAndTheOtherClientSeesIt()
    {
        using (Play play = new Play())
        {
            Child other = play.Both();
            ShPlayer carl = Scene.gameMan.clNetMan.myPlayer, dave = Play.Player("dave");
            // Dave's client sends the keys, while the assertions read dave's state in carl's
            // process, so they pass only once the change has reached the other client.
            other.Send("key Alpha6 tap");
            Assert.True(Play.Until(() => dave.IsSurrendered()), "dave surrenders on carl's screen" + play);
            other.Send("key Alpha5 tap");
            Assert.True(Play.Until(() => dave.curEquipable.index == Scene.gameMan.hands.index), "dave's hands" + play);

            BuyGun(play);
            // The HUD shows the clip as 12/ followed by the spare count, so a full clip is checked
            // without knowing how much ammo was bought.
            Assert.True(Play.Until(() => carl.curEquipable is ShGun && Play.Shows("12/")), "gun in hand, clip on the HUD" + play);
        }
    }

    [Fact]
    public void AGunHitHurtsTheOtherPlayerTwiceOnTheHeadIsArmedAssaultAndReloadAndZoomWork()
    {
        using (Play play = new Play())
        {
            Child other = play.Both();
            ShPlayer carl = Scene.gameMan.clNetMan.myPlayer, dave = Play.Player("dave");
            BuyGun(play);
            Assert.True(Play.Until(() => carl.curEquipable is ShGun));
            ShGun gun = (ShGun)carl.curEquipable;
            // The ammo index and the count right after buying are kept to follow the rounds used
            // through the fight.
            short ammo = gun.ammoItem.index;
            int bought = carl.inventory.MyItemCount(ammo);

            play.StepUpTo(dave, 6);
            // A point 1.5 above dave's position aims at the body; the second shot below aims 3.3
            // above it, at the head.
            Play.Aim(dave.GetPosition() + new Vector3(0, 1.5f, 0));
            Play.Do("key Mouse0 tap");
            Assert.True(Play.Until(() => dave.health < 100), "a body hit" + play);
            float body = 100 - dave.health;
            Assert.True(Play.Until(() => carl.offenses.Any(o => o.GetCrimeIndex() == CrimeIndex.ArmedAssault) && Play.Shows("Committed Crime: Armed Assault")), "armed assault" + play);
            // One shot takes the clip from 12 to 11 and the inventory's ammo count down by one as
            // well, so loaded rounds count as held ammo.
            Assert.Equal(11, gun.currentClip);
            Assert.Equal(bought - 1, carl.inventory.MyItemCount(ammo));

            // The hit may knock dave down for a while.
            Assert.True(Play.Until(() => dave.GetStance() == StanceIndex.Stand), "dave stands" + play);
            Play.Aim(dave.GetPosition() + new Vector3(0, 3.3f, 0));
            Play.Do("key Mouse0 tap");
            Assert.True(Play.Until(() => dave.health < 100 - body), "a head hit" + play);
            // The head shot must do twice the body damage: with a body hit of 20, health goes 100
            // to 80, then 40, and 100 minus 40 is 60, three times 20.
            Assert.Equal(3 * body, 100 - dave.health, 0.01f);

            Play.Do("key R tap");
            Assert.True(Play.Until(() => gun.currentClip == 12), "reloaded" + play);
            Assert.Equal(bought - 2, carl.inventory.MyItemCount(ammo));
            // After two shots carl holds bought minus 2 rounds, 12 of them in the clip, so the
            // HUD's spare count is bought minus 14; with 24 bought it reads 12/10.
            Assert.True(Play.Until(() => Play.Shows("12/" + (bought - 14))), bought + "HUD" + play);

            Play.Do("key Mouse1 down");
            // Holding Mouse1 must bring the field of view below the camera's default divided by
            // 1.9, and releasing it must restore exactly the default.
            Assert.True(Play.Until(() => Scene.gameMan.mainCamera.worldCamera.fieldOfView < Scene.gameMan.mainCamera.defaultFOV / 1.9f), "zoomed" + play);
            Play.Do("key Mouse1 up");
            Assert.True(Play.Until(() => Scene.gameMan.mainCamera.worldCamera.fieldOfView == Scene.gameMan.mainCamera.defaultFOV), "zoom released" + play);
        }
    }

    [Fact]
    public void AKilledPlayerDropsABriefcaseAndRespawnsWithFullHealth()
    {
        using (Play play = new Play())
        {
            Child other = play.Both();
            ShPlayer carl = Scene.gameMan.clNetMan.myPlayer, dave = Play.Player("dave");
            BuyGun(play);
            play.StepUpTo(dave, 6);
            play.Kill(dave);
            // The dropped briefcase is found in the client's entity list by its name prefix.
            Assert.True(Play.Until(() => Scene.gameMan.clNetMan.entities.Any(e => e.name.StartsWith("Briefcase"))), "a briefcase" + play);
            // Dave's own client must show who killed him and the respawn countdown.
            Assert.True(other.Shows("carl murdered dave") && other.Shows("00:00:0"), "dave's respawn timer" + play);
            Assert.True(Play.Until(() => !dave.IsDead() && dave.health == 100, 20), "dave respawns" + play);
            // Dave comes back at the respawn point, z -8, within half a unit.
            Assert.Equal(-8, dave.GetPosition().z, 0.5f);
        }
    }

    [Fact]
    public void AGrenadeHurtsAFlashbangFlashesACrateIsPlacedWhereAimedAndASeedGrows()
    {
        using (Play play = new Play())
        {
            Child other = play.Both();
            ShPlayer carl = Scene.gameMan.clNetMan.myPlayer, dave = Play.Player("dave");
            play.Buy("Grenade", "Flashbang", "Crate Kit", "Seed");
            play.StepUpTo(dave, 10);
            play.Take("Grenade", 1);
            Play.Aim(dave.GetPosition());
            Play.Do("key Mouse0 tap");
            Assert.True(Play.Until(() => Scene.gameMan.clNetMan.entities.Any(e => e.name.StartsWith("GrenadeThrown"))), "the grenade flies" + play);
            // The thrown grenade vanishing from the entity list together with dave losing health
            // marks the explosion.
            Assert.True(Play.Until(() => dave.health < 100 && !Scene.gameMan.clNetMan.entities.Any(e => e.name.StartsWith("GrenadeThrown"))), "the explosion hurts dave" + play);

            play.Take("Flashbang", 2);
            // The spot four units ahead of carl serves three items: the flashbang landing there
            // flashes carl himself, the crate is placed on it, and the seed goes three units to
            // its right.
            Vector3 spot = carl.GetPosition() + carl.GetPositionT().forward * 4;
            Play.Aim(spot);
            Play.Do("key Mouse0 tap");
            Assert.True(Play.Until(() => Scene.gameMan.clNetMan.entities.Any(e => e.name.StartsWith("FlashbangThrown"))), "the flashbang flies" + play);
            Assert.True(Play.Until(() => carl.effects[EffectIndex.Flashed].active), "carl is flashed" + play);
            Assert.True(Play.Until(() => !carl.effects[EffectIndex.Flashed].active), "the flash wears off" + play);

            play.Take("Crate Kit", 3);
            Play.Aim(spot);
            Play.Do("key Mouse0 tap");
            Assert.True(Play.Until(() => Scene.gameMan.clNetMan.entities.Any(e => e.name.StartsWith("Crate") && Vector3.Distance(e.GetPosition(), spot) < 0.5f)), "a crate where aimed" + play);

            play.Take("Seed", 4);
            Play.Aim(spot + carl.GetPositionT().right * 3);
            Play.Do("key Mouse0 tap");
            Assert.True(Play.Until(() => carl.inventory.MyItemCount(Scene.Prefab("Seed").GetComponent<ShItem>().index) == 0), "planted" + play);
            float planted = Time.time;
            Assert.True(Play.Until(() => Scene.gameMan.clNetMan.entities.Any(e => e.name.StartsWith("Weed")), 30), "the weed grows" + play);
            // Until is given 30 for the growth, and Time.time must then be more than 19 past
            // planting, so the weed cannot have appeared at once.
            Assert.True(Time.time > planted + 19, "after its grow time");
        }
    }
}
