using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class CombatTests
{
    static ShPlayer Player(string name)
    {
        return Scene.gameMan.clNetMan.entities.OfType<ShPlayer>().FirstOrDefault(p => p.username == name);
    }

    /// <summary>Carl and dave on one server, dave's server info closed.</summary>
    static Child Both(Play play)
    {
        play.Master();
        play.Server();
        play.Client();
        Assert.True(Play.Until(() => Play.Shows("v1.0")), "title" + play);
        foreach (string command in new[] { "click Multiplayer", "click Localhost", "click Register", "type Username carl", "type Password secret", "click Confirm" })
            Play.Do(command);
        Assert.True(Play.Until(() => Play.Shows("Welcome to Server")), "carl in game" + play);
        Play.Do("click Close");
        Child other = play.OtherClient("other");
        Assert.True(other.Shows("Singleplayer"), "other client's title" + play);
        foreach (string command in new[] { "click Multiplayer", "click Localhost", "click Register", "type Username dave", "type Password secret", "click Confirm" })
            other.Send(command);
        Assert.True(other.Shows("Welcome to Server"), "dave in game" + play);
        other.Send("click Close");
        Assert.True(Play.Until(() => Player("dave") && Player("dave").gameObject.activeSelf), "dave on carl's client" + play);
        return other;
    }

    /// <summary>Carl turns (the mouse: 3 degrees a unit) to face the point and walks up to it.</summary>
    static void Face(Vector3 target)
    {
        ShPlayer carl = Scene.gameMan.clNetMan.myPlayer;
        Vector3 to = target - carl.GetPosition();
        float turn = Mathf.DeltaAngle(carl.GetRotation().eulerAngles.y, Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg);
        Play.Do("axis \"Mouse X\" " + (turn / 3f).ToString(System.Globalization.CultureInfo.InvariantCulture));
        Play.Do("axis \"Mouse X\" 0");
    }

    static void WalkTo(Play play, Vector3 target, float distance)
    {
        ShPlayer carl = Scene.gameMan.clNetMan.myPlayer;
        Face(target);
        Play.Do("key W down");
        Assert.True(Play.Until(() => Vector3.Distance(carl.GetPosition(), new Vector3(target.x, carl.GetPosition().y, target.z)) < distance), "walked" + play);
        Play.Do("key W up");
    }

    /// <summary>Carl buys one of each item (all the ammo) at the merchant.</summary>
    static void Buy(Play play, params string[] items)
    {
        WalkTo(play, new Vector3(20, 0, 20), 2.5f);
        Play.Do("key Mouse2 tap");
        Play.Do("click Shop");
        Assert.True(Play.Until(() => Play.Shows("Gun")), "the shop" + play);
        foreach (string item in items)
        {
            Play.Do("click " + item);
            Play.Do(item == "Ammo" ? "click Buy All" : "click Buy 1");
        }
        ShPlayer carl = Scene.gameMan.clNetMan.myPlayer;
        Assert.True(Play.Until(() => carl.inventory.MyItemCount(Scene.Prefab(items[0]).GetComponent<ShItem>().index) == 1), "bought" + play);
        Play.Do("key Escape tap");
    }

    /// <summary>Looking up at the sky, Use offers carl's own actions: the inventory, where the item is bound to the key and taken.</summary>
    static void Take(Play play, string item, int key)
    {
        Play.Do("axis \"Mouse Y\" 30");
        Play.Do("axis \"Mouse Y\" 0");
        Play.Do("key Mouse2 tap");
        Assert.True(Play.Until(() => Play.Shows("Inventory")), "own actions" + play);
        Play.Do("click Inventory");
        Assert.True(Play.Until(() => Play.Shows(item)), "inventory" + play);
        Play.Do("click " + item);
        Assert.True(Play.Until(() => Play.Shows("Key " + key)), "row actions" + play);
        Play.Do("click Key " + key);
        Play.Do("key Escape tap");
        Play.Do("key Alpha" + key + " tap");
        Assert.True(Play.Until(() => Scene.gameMan.clNetMan.myPlayer.curEquipable.name.StartsWith(item) && !Scene.gameMan.clNetMan.myPlayer.switching), item + " in hand" + play);
    }

    static void BuyGun(Play play)
    {
        Buy(play, "Gun", "Ammo");
        Take(play, "Gun", 1);
    }

    /// <summary>Carl turns his view (the mouse: 3 degrees a unit) to the point.</summary>
    static void Aim(Vector3 point)
    {
        Transform origin = Scene.gameMan.clNetMan.myPlayer.originT;
        Face(point);
        Vector3 to = point - origin.position;
        float pitch = Mathf.Atan2(to.y, new Vector2(to.x, to.z).magnitude) * Mathf.Rad2Deg - Mathf.Asin(origin.forward.y) * Mathf.Rad2Deg;
        Play.Do("axis \"Mouse Y\" " + (pitch / 3f).ToString(System.Globalization.CultureInfo.InvariantCulture));
        Play.Do("axis \"Mouse Y\" 0");
        // The server throws and places along the view it last heard of.
        float time = Time.time;
        Play.Until(() => Time.time > time + 0.3f);
    }

    [Fact]
    public void ItemKeysTakeTheBoundGunTheHandsAndSurrenderAndTheOtherClientSeesIt()
    {
        using (Play play = new Play())
        {
            Child other = Both(play);
            ShPlayer carl = Scene.gameMan.clNetMan.myPlayer, dave = Player("dave");
            other.Send("key Alpha6 tap");
            Assert.True(Play.Until(() => dave.IsSurrendered()), "dave surrenders on carl's screen" + play);
            other.Send("key Alpha5 tap");
            Assert.True(Play.Until(() => dave.curEquipable.index == Scene.gameMan.hands.index), "dave's hands" + play);

            BuyGun(play);
            Assert.True(Play.Until(() => carl.curEquipable is ShGun && Play.Shows("12/")), "gun in hand, clip on the HUD" + play);
        }
    }

    [Fact]
    public void AGunHitHurtsTheOtherPlayerTwiceOnTheHeadIsArmedAssaultAndReloadAndZoomWork()
    {
        using (Play play = new Play())
        {
            Child other = Both(play);
            ShPlayer carl = Scene.gameMan.clNetMan.myPlayer, dave = Player("dave");
            BuyGun(play);
            Assert.True(Play.Until(() => carl.curEquipable is ShGun));
            ShGun gun = (ShGun)carl.curEquipable;
            short ammo = gun.ammoItem.index;
            int bought = carl.inventory.MyItemCount(ammo);

            WalkTo(play, dave.GetPosition(), 6);
            Aim(dave.GetPosition() + new Vector3(0, 1.5f, 0));
            Play.Do("key Mouse0 tap");
            Assert.True(Play.Until(() => dave.health < 100), "a body hit" + play);
            float body = 100 - dave.health;
            Assert.True(Play.Until(() => carl.offenses.Any(o => o.GetCrimeIndex() == CrimeIndex.ArmedAssault) && Play.Shows("Committed Crime: Armed Assault")), "armed assault" + play);
            Assert.Equal(11, gun.currentClip);
            Assert.Equal(bought - 1, carl.inventory.MyItemCount(ammo));

            float time = Time.time;
            Play.Until(() => Time.time > time + 0.5f);
            Aim(dave.GetPosition() + new Vector3(0, 3.3f, 0));
            Play.Do("key Mouse0 tap");
            Assert.True(Play.Until(() => dave.health < 100 - body), "a head hit" + play);
            Assert.Equal(3 * body, 100 - dave.health, 0.01f);

            Play.Do("key R tap");
            Assert.True(Play.Until(() => gun.currentClip == 12), "reloaded" + play);
            Assert.Equal(bought - 2, carl.inventory.MyItemCount(ammo));
            Assert.True(Play.Until(() => Play.Shows("12/" + (bought - 14))), bought + "HUD" + play);

            Play.Do("key Mouse1 down");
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
            Child other = Both(play);
            ShPlayer carl = Scene.gameMan.clNetMan.myPlayer, dave = Player("dave");
            BuyGun(play);
            WalkTo(play, dave.GetPosition(), 6);
            while (!dave.IsDead())
            {
                Aim(dave.GetPosition() + new Vector3(0, 3.3f, 0));
                float time = Time.time, health = dave.health;
                Play.Do("key Mouse0 tap");
                Assert.True(Play.Until(() => Time.time > time + 0.5f && (dave.IsDead() || dave.health < health)), "hit" + play);
            }
            Assert.True(Play.Until(() => Scene.gameMan.clNetMan.entities.Any(e => e.name.StartsWith("Briefcase"))), "a briefcase" + play);
            Assert.True(other.Shows("carl murdered dave") && other.Shows("00:00:0"), "dave's respawn timer" + play);
            Assert.True(Play.Until(() => !dave.IsDead() && dave.health == 100, 20), "dave respawns" + play);
            Assert.Equal(-8, dave.GetPosition().z, 0.5f);
        }
    }

    [Fact]
    public void AGrenadeHurtsAFlashbangFlashesACrateIsPlacedWhereAimedAndASeedGrows()
    {
        using (Play play = new Play())
        {
            Child other = Both(play);
            ShPlayer carl = Scene.gameMan.clNetMan.myPlayer, dave = Player("dave");
            Buy(play, "Grenade", "Flashbang", "Crate Kit", "Seed");
            WalkTo(play, dave.GetPosition(), 10);
            Take(play, "Grenade", 1);
            Aim(dave.GetPosition());
            Play.Do("key Mouse0 tap");
            Assert.True(Play.Until(() => Scene.gameMan.clNetMan.entities.Any(e => e.name.StartsWith("GrenadeThrown"))), "the grenade flies" + play);
            Assert.True(Play.Until(() => dave.health < 100 && !Scene.gameMan.clNetMan.entities.Any(e => e.name.StartsWith("GrenadeThrown"))), "the explosion hurts dave" + play);

            Take(play, "Flashbang", 2);
            Vector3 spot = carl.GetPosition() + carl.GetPositionT().forward * 4;
            Aim(spot);
            Play.Do("key Mouse0 tap");
            Assert.True(Play.Until(() => Scene.gameMan.clNetMan.entities.Any(e => e.name.StartsWith("FlashbangThrown"))), "the flashbang flies" + play);
            Assert.True(Play.Until(() => carl.effects[EffectIndex.Flashed].active), "carl is flashed" + play);
            Assert.True(Play.Until(() => !carl.effects[EffectIndex.Flashed].active), "the flash wears off" + play);

            Take(play, "Crate Kit", 3);
            Aim(spot);
            Play.Do("key Mouse0 tap");
            Assert.True(Play.Until(() => Scene.gameMan.clNetMan.entities.Any(e => e.name.StartsWith("Crate") && Vector3.Distance(e.GetPosition(), spot) < 0.5f)), "a crate where aimed" + play);

            Take(play, "Seed", 4);
            Aim(spot + carl.GetPositionT().right * 3);
            Play.Do("key Mouse0 tap");
            Assert.True(Play.Until(() => carl.inventory.MyItemCount(Scene.Prefab("Seed").GetComponent<ShItem>().index) == 0), "planted" + play);
            float planted = Time.time;
            Assert.True(Play.Until(() => Scene.gameMan.clNetMan.entities.Any(e => e.name.StartsWith("Weed")), 30), "the weed grows" + play);
            Assert.True(Time.time > planted + 19, "after its grow time");
        }
    }
}
