using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Carl (this process's client) and dave (another client) playing on one server.</summary>
sealed partial class Play
{
    public static ShPlayer Player(string name)
    {
        return Scene.gameMan.clNetMan.entities.OfType<ShPlayer>().FirstOrDefault(p => p.username == name);
    }

    /// <summary>This client registers (or logs in) as carl and closes the server info.</summary>
    public ShPlayer Login(bool register = true)
    {
        Assert.True(Until(() => Scene.gameMan.UI.currentMenu is MainMenu && Shows("v1.0")), "title" + this);
        Do("click Multiplayer");
        Do("click Localhost");
        if (register)
            Do("click Register");
        foreach (string command in new[] { "type Username carl", "type Password secret", "click Confirm" })
            Do(command);
        Assert.True(Until(() => Shows("Welcome to Server")), "carl in game" + this);
        Do("click Close");
        return Scene.gameMan.clNetMan.myPlayer;
    }

    /// <summary>Carl alone on a new server, its server info closed.</summary>
    public ShPlayer Carl()
    {
        Master();
        Server();
        Client();
        return Login();
    }

    /// <summary>Another client registers as dave (or the name); returns once carl sees him and his server info is closed.</summary>
    public Child Dave(string name = "dave")
    {
        Child other = OtherClient(name);
        Assert.True(other.Shows("Singleplayer"), "other client's title" + this);
        foreach (string command in new[] { "click Multiplayer", "click Localhost", "click Register", "type Username " + name, "type Password secret", "click Confirm" })
            other.Send(command);
        Assert.True(other.Shows("Welcome to Server"), name + " in game" + this);
        other.Send("click Close");
        Assert.True(Until(() => Player(name) && Player(name).gameObject.activeSelf), name + " on carl's client" + this);
        return other;
    }

    /// <summary>Carl walks up to dave, who turns slowly (the mouse) until carl sees him face carl.</summary>
    public void FaceEachOther(Child other, float distance)
    {
        ShPlayer carl = Scene.gameMan.clNetMan.myPlayer, dave = Player("dave");
        StepUpTo(dave, distance);
        Aim(dave.GetPosition() + new Vector3(0, 3.3f, 0));
        Vector3 to = carl.GetPosition() - dave.GetPosition();
        System.Func<float> off = () => Mathf.DeltaAngle(dave.GetRotation().eulerAngles.y, Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg);
        other.Send("axis \"Mouse X\" " + (off() > 0 ? "0.05" : "-0.05"));
        Assert.True(Until(() => Mathf.Abs(off()) < 1), "dave turns" + this);
        other.Send("axis \"Mouse X\" 0");
    }

    /// <summary>Carl, facing dave, asks him to trade, and dave asks back.</summary>
    public void Trade(Child other)
    {
        Aim(Player("dave").GetPosition() + new Vector3(0, 3.3f, 0));
        Do("key Mouse2 tap");
        Do("click Trade");
        Assert.True(other.Shows("carl wants to trade"), "asked" + this);
        other.Send("key Mouse2 tap");
        Assert.True(other.Shows("Button Trade"), "dave's actions" + this);
        other.Send("click Trade");
    }

    /// <summary>Carl walks up to the player, the last 6 m in short steps from standing, and stands 6 s: the other clients' copy
    /// of carl runs on past where he stops at the speed their last update of him gave it, with no drag, until their check every
    /// 5 s puts it back (ClPhysical.Resetter); meanwhile it may bump the player away, and carl steps up again.</summary>
    public void StepUpTo(ShPlayer target, float distance)
    {
        ShPlayer carl = Scene.gameMan.clNetMan.myPlayer;
        float rest = 0;
        Assert.True(Until(() =>
        {
            if (Vector3.Distance(carl.GetPosition(), target.GetPosition()) < distance)
                return Time.time > rest;
            if (Vector3.Distance(carl.GetPosition(), target.GetPosition()) > distance + 6)
                WalkTo(target.GetPosition(), distance + 6);
            Face(target.GetPosition());
            Do("key W down");
            float time = Time.time;
            Until(() => Time.time > time + 0.1f);
            Do("key W up");
            Until(() => carl.positionRB.velocity.magnitude < 0.1f, 3);
            rest = Time.time + 6;
            return false;
        }, 60), "stepped up" + this);
    }

    /// <summary>Carl and dave on one server, dave's server info closed, not on the same spawn point.</summary>
    public Child Both()
    {
        ShPlayer carl = Carl();
        Child other = Dave();
        if (Vector3.Distance(carl.GetPosition(), Player("dave").GetPosition()) < 4)
            WalkTo(carl.GetPosition() + new Vector3(0, 0, 8), 1);
        return other;
    }

    /// <summary>Carl, a gun in hand, shoots the player in the head until he dies.</summary>
    public void Kill(ShPlayer target)
    {
        // A hit may knock him down: his head is at 3.3 m again once he stands. A shot along a view the
        // server has not heard of yet misses: carl aims and shoots again.
        Assert.True(Until(() =>
        {
            if (target.GetStance() != StanceIndex.Stand)
                return false;
            Aim(target.GetPosition() + new Vector3(0, 3.3f, 0));
            float time = Time.time, health = target.health;
            Do("key Mouse0 tap");
            Until(() => Time.time > time + 0.5f && (target.IsDead() || target.health < health), 2);
            return target.IsDead();
        }, 60), "killed" + this);
    }

    /// <summary>Carl steps up to the player, aims at his head and uses what he holds until it is done: a use along a view
    /// the server has not heard of yet misses, and is tried again, as is one at a player a bump has pushed away.</summary>
    public void Hit(ShPlayer target, System.Func<bool> done, string what)
    {
        ShPlayer carl = Scene.gameMan.clNetMan.myPlayer;
        Assert.True(Until(() =>
        {
            if (Vector3.Distance(carl.GetPosition(), target.GetPosition()) > 2.5f)
                StepUpTo(target, 2.5f);
            Aim(target.GetPosition() + new Vector3(0, 3.3f, 0));
            Do("key Mouse0 tap");
            return Until(done, 2);
        }), what + this);
    }

    /// <summary>Stops the dedicated server and starts it again on the same data; returns once it is listed again.</summary>
    public void RestartServer()
    {
        Child master = children.First(c => c.process.StartInfo.FileName.EndsWith("MasterServer"));
        Child server = children.First(c => c.process.StartInfo.Arguments == "-batchmode");
        Assert.True(master.Printed("Server listed"), "listed" + this);
        server.process.Kill(true);
        server.process.WaitForExit();
        children.Remove(server);
        Server(false);
        Assert.True(master.Printed("Server listed"), "listed again" + this);
    }

    /// <summary>Carl aims at the point and picks the action of what he aims at.</summary>
    public void Use(Vector3 point, string action)
    {
        Aim(point);
        Aim(point);
        Do("key Mouse2 tap");
        Assert.True(Until(() => Shows(action)), action + this);
        Do("click " + action);
    }

    /// <summary>Carl turns (the mouse: 3 degrees a unit) to face the point and walks up to it.</summary>
    public static void Face(Vector3 target)
    {
        ShPlayer carl = Scene.gameMan.clNetMan.myPlayer;
        Vector3 to = target - carl.GetPosition();
        float turn = Mathf.DeltaAngle(carl.GetRotation().eulerAngles.y, Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg);
        Do("axis \"Mouse X\" " + (turn / 3f).ToString(System.Globalization.CultureInfo.InvariantCulture));
        Do("axis \"Mouse X\" 0");
    }

    /// <summary>Carl walks up to the target, or until stop says so.</summary>
    public void WalkTo(Vector3 target, float distance, System.Func<bool> stop = null, float seconds = 15)
    {
        ShPlayer carl = Scene.gameMan.clNetMan.myPlayer;
        Do("key W down");
        // Carl faces the target again every second: a bot walking by may push him aside.
        float next = 0;
        Assert.True(Until(() =>
        {
            if (Time.time > next)
            {
                next = Time.time + 1;
                Face(target);
            }
            return Vector3.Distance(carl.GetPosition(), new Vector3(target.x, carl.GetPosition().y, target.z)) < distance || stop != null && stop();
        }, seconds), "walked" + this);
        Do("key W up");
        Until(() => carl.positionRB.velocity.magnitude < 0.1f, 3);
    }

    /// <summary>Carl steers the car he drives toward the target with A and D, and stops within distance of it.
    /// With a bot on foot within 25 m he brakes (S) to 2 m/s, near the target to half its distance, and he stops for one in
    /// his way, up to 15 m ahead and within 3 m of the car's middle line (a bot hit is hurt by carl, a crime, and fights
    /// back; a stream of bots crossing farther off would hold him up without end). The drive ends early should carl be out
    /// of the car.</summary>
    public void Drive(Vector3 target, float distance, float seconds)
    {
        ShPlayer carl = Scene.gameMan.clNetMan.myPlayer;
        ShVehicle car = carl.curVehicle;
        string steer = "";
        // The speed along the car's heading: braking (S) on from a stop would reverse it.
        System.Func<float> forward = () => Vector3.Dot(car.positionRB.velocity, car.GetRotationT().forward);
        Assert.True(Until(() =>
        {
            ShPlayer[] near = Scene.gameMan.clNetMan.entities.OfType<ShPlayer>().Where(p => !p.curVehicle && p != carl && p.isActiveAndEnabled
                && Vector3.Distance(p.GetPosition(), car.GetPosition()) < 25).ToArray();
            bool inWay = near.Select(p => car.GetPositionT().InverseTransformPoint(p.GetPosition())).Any(at => Mathf.Abs(at.x) < 3 && at.z > 0 && at.z < 15);
            Vector3 way = target - car.GetPosition();
            // The last meters are slower, so that the car stops close to the target whatever its speed before.
            float speed = forward(), most = Mathf.Min(inWay ? 0 : near.Length > 0 ? 2 : 7, way.magnitude / 2);
            Do("key W " + (speed < most ? "down" : "up"));
            Do("key S " + (speed > most + 1 ? "down" : "up"));
            float turn = Mathf.DeltaAngle(car.GetRotation().eulerAngles.y, Mathf.Atan2(way.x, way.z) * Mathf.Rad2Deg);
            string key = turn > 5 ? "D" : turn < -5 ? "A" : "";
            if (key != steer)
            {
                Do("key " + (steer == "" ? key + " down" : steer + " up"));
                steer = steer == "" ? key : "";
            }
            return way.magnitude < distance || !carl.curVehicle;
        }, seconds) && carl.curVehicle, "drove" + this);
        if (steer != "")
            Do("key " + steer + " up");
        Do("key W up");
        // Coasting hardly brakes when slow: the car would roll on.
        Do("key S down");
        Until(() => forward() < 0.1f, 10);
        Do("key S up");
    }

    /// <summary>Carl buys one of each item (all the ammo) at the merchant.</summary>
    public void Buy(params string[] items)
    {
        WalkTo(new Vector3(20, 0, 20), 2.5f);
        Do("key Mouse2 tap");
        Do("click Shop");
        Assert.True(Until(() => Shows("Gun")), "the shop" + this);
        ShPlayer carl = Scene.gameMan.clNetMan.myPlayer;
        foreach (string item in items)
        {
            // Each purchase is waited for: the list is filled again as the stock changes.
            string buy = item == "Ammo" ? "Buy All" : "Buy 1";
            Assert.True(Until(() => { Do("click " + item); return Shows(buy); }), item + this);
            Do("click " + buy);
            Assert.True(Until(() => carl.inventory.MyItemCount(Scene.Prefab(item).GetComponent<ShItem>().index) > 0), "bought " + item + this);
        }
        Do("key Escape tap");
    }

    /// <summary>Looking up at the sky, Use offers carl's own actions: the inventory, where the item's row is clicked.</summary>
    public void Inventory(string item)
    {
        Do("axis \"Mouse Y\" 30");
        Do("axis \"Mouse Y\" 0");
        Do("key Mouse2 tap");
        Assert.True(Until(() => Shows("Inventory")), "own actions" + this);
        Do("click Inventory");
        Assert.True(Until(() => Shows(item)), "inventory" + this);
        Do("click " + item);
    }

    /// <summary>Looking up at the sky, Use offers carl's own actions: the inventory, where the item is bound to the key and taken.</summary>
    public void Take(string item, int key)
    {
        Inventory(item);
        Assert.True(Until(() => Shows("Key " + key)), "row actions" + this);
        Do("click Key " + key);
        Do("key Escape tap");
        Do("key Alpha" + key + " tap");
        Assert.True(Until(() => Scene.gameMan.clNetMan.myPlayer.curEquipable.name.StartsWith(item) && !Scene.gameMan.clNetMan.myPlayer.switching), item + " in hand" + this);
    }

    /// <summary>Carl turns his view (the mouse: 3 degrees a unit) to the point.</summary>
    public static void Aim(Vector3 point)
    {
        Transform origin = Scene.gameMan.clNetMan.myPlayer.originT;
        Face(point);
        Vector3 to = point - origin.position;
        float pitch = Mathf.Atan2(to.y, new Vector2(to.x, to.z).magnitude) * Mathf.Rad2Deg - Mathf.Asin(origin.forward.y) * Mathf.Rad2Deg;
        Do("axis \"Mouse Y\" " + (pitch / 3f).ToString(System.Globalization.CultureInfo.InvariantCulture));
        Do("axis \"Mouse Y\" 0");
        // The server throws and places along the view it last heard of.
        float time = Time.time;
        Until(() => Time.time > time + 0.3f);
    }
}
