using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class VehicleTests
{
    static readonly Vector3 body = new Vector3(0, 1, 0);

    internal static ShVehicle Car(Vector3 place)
    {
        return Scene.gameMan.clNetMan.entities.OfType<ShVehicle>().FirstOrDefault(v => Vector3.Distance(v.GetPosition(), place) < 2);
    }

    /// <summary>Dave crouches (his view at the car's height) and holds the key down until he gets there (as carl sees him).</summary>
    static void Move(Child other, string key, Func<bool> there, Play play)
    {
        other.Send("key LeftControl down");
        other.Send("key " + key + " down");
        Assert.True(Play.Until(there, 30), "dave walked" + play);
        other.Send("key " + key + " up");
    }

    /// <summary>Dave picks the action of what he faces (a menu of something else is closed and he looks again).</summary>
    static void DaveUses(Child other, string action, Play play)
    {
        Assert.True(Play.Until(() =>
        {
            other.Send("key Mouse2 tap");
            if (other.Shows("Button " + action, 2))
                return true;
            other.Send("key Escape tap");
            return false;
        }), action + play);
        other.Send("click " + action);
    }

    [Fact]
    public void CarlDrivesTheCarToDaveWhoRidesAlongAndCarlGetsOut()
    {
        using (Play play = new Play())
        {
            Child other = play.Both();
            ShPlayer carl = Scene.gameMan.clNetMan.myPlayer, dave = Play.Player("dave");
            ShVehicle car = Car(new Vector3(-30, 0, -30));
            play.WalkTo(new Vector3(-24, 0, -30), 1);
            play.Use(car.GetPosition() + body, "Drive");
            Assert.True(Play.Until(() => car.GetDriver() == carl && carl.curVehicle == car), "carl drives" + play);
            // Up the road (out of dave's reach before) and braked just ahead of his line.
            Play.Do("key W down");
            Assert.True(Play.Until(() => car.GetPosition().z > -10), "driven" + play);
            Play.Do("key W up");
            Play.Do("key S down");
            Assert.True(Play.Until(() => car.positionRB.velocity.z < 0.1f), "braked" + play);
            Play.Do("key S up");
            Move(other, "A", () => dave.GetPosition().x < car.GetPosition().x + 0.5f, play);
            DaveUses(other, "Ride", play);
            Assert.True(Play.Until(() => dave.curVehicle == car && dave.seat == 1), "dave rides" + play);
            play.Use(car.GetPosition() + body, "Get Out");
            Assert.True(Play.Until(() => !carl.curVehicle && !car.GetDriver() && car.positionRB.velocity.magnitude < 0.01f), "carl out" + play);
        }
    }

    [Fact]
    public void DaveBuysAndLocksACarCarlStealsWrecksAndRepairsItAndItIsFreedAndReturns()
    {
        using (Play play = new Play())
        {
            Child other = play.Both();
            ShPlayer carl = Scene.gameMan.clNetMan.myPlayer, dave = Play.Player("dave");
            Vector3 place = new Vector3(-40, 0, 0);
            ShVehicle car = Car(place);
            Assert.Equal(VehicleState.ForSale, car.state);
            // Carl steps out of dave's way west, along the spawn points.
            play.WalkTo(carl.GetPosition() + new Vector3(0, 0, 8), 1);
            Move(other, "A", () => dave.GetPosition().x < -39.5f, play);
            DaveUses(other, "Buy", play);
            Assert.True(Play.Until(() => car.owner == dave && car.state == VehicleState.Locked), "dave's car" + play);
            DaveUses(other, "Unlock", play);
            Assert.True(Play.Until(() => car.state == VehicleState.Unlocked), "unlocked" + play);
            DaveUses(other, "Lock", play);
            Assert.True(Play.Until(() => car.state == VehicleState.Locked), "locked" + play);
            Move(other, "A", () => dave.GetPosition().x < -44, play);
            DaveUses(other, "Inventory", play);
            Assert.True(other.Shows("400"), "dave paid" + play);
            other.Send("key Escape tap");

            play.Buy("Lockpick", "Toolkit");
            play.WalkTo(place + new Vector3(3.5f, 0, 0), 0.5f);
            // Fists wreck it, ten at a blow.
            Assert.True(Play.Until(() => { Play.Aim(car.GetPosition() + new Vector3(2, 1.5f, 0)); Play.Do("key Mouse0 tap"); return car.IsDead(); }, 60), "wrecked" + play);
            play.Use(car.GetPosition() + body, "Repair");
            Assert.True(Play.Until(() => !car.IsDead() && carl.inventory.MyItemCount(Scene.gameMan.toolkit.index) == 0), "repaired" + play);
            Play.Aim(car.GetPosition() + body);
            Play.Do("key Mouse2 tap");
            Assert.True(Play.Until(() => Play.Shows("Steal")) && !Play.Shows("Drive"), "a locked car" + play);
            Play.Do("click Steal");
            Assert.True(Play.Until(() => car.GetDriver() == carl && carl.offenses.Any(o => o.GetCrimeIndex() == CrimeIndex.GrandTheftAuto)), "stolen" + play);
            Play.Do("key W down");
            Assert.True(Play.Until(() => car.GetPosition().z > 3), "driven" + play);
            Play.Do("key W up");
            Play.Do("key S down");
            Assert.True(Play.Until(() => car.positionRB.velocity.z < 0.1f), "braked" + play);
            Play.Do("key S up");
            play.Use(car.GetPosition() + body, "Get Out");
            Assert.True(Play.Until(() => !carl.curVehicle), "out" + play);

            other.Send("quit");
            Assert.True(Play.Until(() => !car.owner && car.state == VehicleState.Unlocked), "freed" + play);
            Play.Do("key Escape tap");
            Play.Do("click Disconnect");
            // The server looks for abandoned cars every three seconds.
            float time = Time.time;
            Play.Until(() => Time.time > time + 4);
            play.Login(false);
            Assert.True(Play.Until(() => Car(place) && Car(place).state == VehicleState.ForSale), "back for sale" + play);
        }
    }

    [Fact]
    public void DaveSwitchesThePoliceCarsSirenOnAndOffForEveryone()
    {
        using (Play play = new Play())
        {
            Child other = play.Both();
            ShPlayer dave = Play.Player("dave");
            ShEmergencyVehicle police = (ShEmergencyVehicle)Car(new Vector3(-40, 0, -30));
            Move(other, "S", () => dave.GetPosition().z < -40, play);
            Move(other, "A", () => dave.GetPosition().x < -39.5f, play);
            DaveUses(other, "Drive", play);
            Assert.True(Play.Until(() => police.GetDriver() == dave), "dave drives" + play);
            // From the driver's seat he looks down at the car.
            other.Send("axis \"Mouse Y\" -30");
            // On carl's client the siren's light shows only while the siren runs.
            Light light = police.transform.Find("Siren").GetComponentInChildren<Light>(true);
            Assert.False(light.enabled, "light off" + play);
            DaveUses(other, "Siren On", play);
            Assert.True(Play.Until(() => police.siren && light.enabled), "siren on" + play);
            DaveUses(other, "Siren Off", play);
            Assert.True(Play.Until(() => !police.siren && !light.enabled), "siren off" + play);
        }
    }

    [Fact]
    public void ACarDrivingByThePoliceCarsSirenPullsOver()
    {
        using (Play play = new Play())
        {
            ShPlayer carl = play.Carl();
            ShEmergencyVehicle police = (ShEmergencyVehicle)Car(new Vector3(-40, 0, -30));
            play.WalkTo(new Vector3(-40, 0, -21), 1);
            play.Use(police.GetPosition() + body, "Drive");
            Assert.True(Play.Until(() => carl.curVehicle), "carl drives" + play);
            // He stops facing the traffic (one way, east along z = -96) north of the bots' path (z = -80), clear of the
            // intersection: the siren's ray (50 m) meets cars only, and the car's nose stands 20 m from the cars' sides (closer,
            // a car bumped the parked one across the lane, where it jammed the traffic). A bot walking into the car (9 m long)
            // would be hurt by carl: its nose stays 5 m clear of the path.
            play.Drive(new Vector3(-50, 0, -70), 1, 90);
            Assert.True(police.GetPosition().z > -71.5f && police.GetPosition().z < -68, "parked" + play);
            // He waits for a car driving up the lane 10 to 30 m off, none standing in front of him (a car that stands
            // there when the siren starts gives way without moving), then, from the driver's seat, looks straight down at
            // the car for the siren.
            float x = police.GetPosition().x;
            Assert.True(Play.Until(() =>
            {
                (ShVehicle car, float from)[] lane = Scene.gameMan.clNetMan.entities.OfType<ShVehicle>()
                    .Where(v => v != police && v.GetDriver() && Mathf.Abs(v.GetPosition().z + 95) < 2).Select(v => (v, v.GetPosition().x)).ToArray();
                float time = Time.time;
                Play.Until(() => Time.time > time + 0.5f);
                return lane.All(c => Mathf.Abs(c.car.GetPosition().x - x) > 8)
                    && lane.Any(c => c.car.GetPosition().x - c.from > 1.5f && x - c.car.GetPosition().x is > 10 and < 30);
            }, 120), "a car coming" + play);
            play.Use(carl.originT.position + Vector3.down * 2, "Siren On");
            // A car driving by in front of the siren pulls over: it steers right, south off its lane.
            Assert.True(Play.Until(() => Scene.gameMan.clNetMan.entities.OfType<ShVehicle>().Any(v => v != police && v.GetDriver()
                && Mathf.Abs(v.GetPosition().x - police.GetPosition().x) < 25 && v.GetPosition().z < -100), 120), "a car pulls over" + play);
        }
    }
}
