using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BotTests
{
    static ShMovable[] Bots(ShPlayer carl)
    {
        return Scene.gameMan.clNetMan.entities.OfType<ShMovable>()
            .Where(e => e != carl && e.isActiveAndEnabled && (e is ShVehicle ? ((ShVehicle)e).GetDriver() : ((ShPlayer)e).username != "" && !((ShPlayer)e).curVehicle && e.name.StartsWith("Player")))
            .ToArray();
    }

    /// <summary>
    /// Carl walks to the bots' path and waits there, up to 600 s, until done. Should he be killed there, he respawns,
    /// redoes what his death undid (ready) and walks back.
    /// </summary>
    static bool AmongTheBots(Play play, ShPlayer carl, System.Action ready, System.Func<bool> done)
    {
        for (System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < 600;)
        {
            Play.Until(() => !carl.IsDead(), 30);
            ready();
            play.WalkTo(new Vector3(-60, 0, -60), 3, null, 40);
            if (Play.Until(() => done() || carl.IsDead(), 600 - (float)clock.Elapsed.TotalSeconds) && !carl.IsDead())
                return true;
        }
        return false;
    }

    [Fact]
    public void BotsAndTrafficAppearAroundThePlayerAndMoveAlongTheWaypoints()
    {
        using (Play play = new Play())
        {
            ShPlayer carl = play.Carl();
            Assert.True(Play.Until(() => Bots(carl).OfType<ShPlayer>().Any() && Bots(carl).OfType<ShVehicle>().Any()), "bots and cars around carl" + play);
            Dictionary<ShMovable, Vector3> start = Bots(carl).ToDictionary(b => b, b => b.GetPosition());
            Assert.True(Play.Until(() => start.Any(b => b.Key is ShPlayer && Vector3.Distance(b.Key.GetPosition(), b.Value) > 2)), "the bots walk" + play);
            Assert.True(Play.Until(() => start.Any(b => b.Key is ShVehicle && Vector3.Distance(b.Key.GetPosition(), b.Value) > 2)), "the cars drive" + play);
            // Where the south-east corner nodes lie on the high-x edge of his range, and on no other edge, carl standing
            // still sees bots or cars come in there anew.
            play.WalkTo(new Vector3(40, 0, -70), 3, null, 40);
            HashSet<ShMovable> shown = new HashSet<ShMovable>(Bots(carl));
            Assert.True(Play.Until(() =>
            {
                ShMovable[] bots = Bots(carl);
                bool spawned = bots.Any(b => !shown.Contains(b) && new[] { new Vector3(80, 0, -80), new Vector3(96, 0, -96) }
                    .Any(node => Vector3.Distance(Vector3.Scale(b.GetPosition(), new Vector3(1, 0, 1)), node) < 4));
                shown = new HashSet<ShMovable>(bots);
                return spawned;
            }, 60), "bots and cars spawn on the high-x edge" + play);
        }
    }

    [Fact]
    public void NeedsFallOverTimeFoodRestoresThemAndADrugIntoxicates()
    {
        using (Play play = new Play())
        {
            ShPlayer carl = play.Carl();
            play.Buy("Food", "Seed");
            // The HUD's stomach (the server sends whole numbers as they change).
            UnityEngine.UI.Text stomach = Scene.gameMan.UI.HUD.transform.Find("stat" + (int)ShPlayer.StatType.Stomach).GetComponent<UnityEngine.UI.Text>();
            Assert.True(Play.Until(() => stomach.text == "99", 30), "hungry, on the HUD" + play);
            play.Inventory("Food");
            Play.Do("click Consume");
            Assert.True(Play.Until(() => stomach.text == "100"), "fed" + play);
            Play.Do("click Close");
            play.WalkTo(new Vector3(-20, 0, -20), 5);
            play.Use(new Vector3(-20, 1, -20), "Process");
            play.Inventory("Weed");
            Play.Do("click Consume");
            Assert.True(Play.Until(() => carl.effects[EffectIndex.Intoxicated].active), "intoxicated" + play);
        }
    }

    [Fact]
    public void AnAttackedEmployerFightsBackAndReturnsToItsPlace()
    {
        using (Play play = new Play())
        {
            ShPlayer carl = play.Carl();
            Vector3 origin = new Vector3(-20, 0, 20);
            ShPlayer employer = Scene.gameMan.clNetMan.entities.OfType<ShPlayer>().First(p => p.name.StartsWith("Employer"));
            play.WalkTo(origin, 2.5f);
            play.Hit(employer, () => carl.health < 100, "the employer hits back");
            // Carl goes into the building, out of the employer's reach: it walks back to its place. On the way or at the door
            // it may knock him down (he gets up, closes any menu the aim opened, and tries again), or beat him to death,
            // which ends the fight as well.
            Vector3 door = new Vector3(40, 0, 30);
            Assert.True(Play.Until(() =>
            {
                if (carl.IsDead() || carl.GetStance() != StanceIndex.Stand)
                    return carl.IsDead();
                if (Scene.gameMan.UI.currentActionMenu)
                    Play.Do("key Escape tap");
                else if (Vector3.Distance(carl.GetPosition(), door) > 4)
                    play.WalkTo(door, 4, carl.IsDead, 40);
                else
                {
                    Play.Aim(door + new Vector3(0, 3, 0));
                    Play.Aim(door + new Vector3(0, 3, 0));
                    Play.Do("key Mouse2 tap");
                    if (Play.Until(() => Play.Shows("Enter") || carl.IsDead(), 3) && !carl.IsDead())
                    {
                        Play.Do("click Enter");
                        return Play.Until(() => carl.IsDead() || carl.currentPlace && carl.GetPosition().x > 900);
                    }
                }
                return false;
            }, 120), "inside" + play);
            Assert.True(Vector3.Distance(employer.GetPosition(), origin) > 2, "the employer followed" + play);
            if (carl.IsDead())
                Assert.True(Play.Until(() => !carl.IsDead(), 30), "respawned" + play);
            else
            {
                Assert.True(Play.Until(() => Scene.gameMan.clNetMan.entities.OfType<ShExit>().Any(e => e.isActiveAndEnabled)), "the exit" + play);
                play.Use(new Vector3(1000, 2, -12), "Exit");
                Assert.True(Play.Until(() => !carl.currentPlace), "outside" + play);
            }
            play.WalkTo(origin, 10);
            Assert.True(Play.Until(() => Vector3.Distance(employer.GetPosition(), origin) < 2, 60), "back in its place" + play);
        }
    }

    [Fact]
    public void ACriminalBotHoldsUpABot()
    {
        using (Play play = new Play())
        {
            ShPlayer carl = play.Carl();
            // Near the bots' path a criminal bot holds one of them up: its hands go up. One bot in ten spawns a criminal, which
            // tries every 15 to 60 s, half the time, and a police victim does not give in: it may take minutes.
            play.WalkTo(new Vector3(-60, 0, -60), 3, null, 40);
            Assert.True(Play.Until(() => Bots(carl).OfType<ShPlayer>().Any(b => b.IsSurrendered()), 900), "hands up" + play);
        }
    }

    [Fact]
    public void APoliceBotArrestsAWantedPlayer()
    {
        using (Play play = new Play())
        {
            play.Both();
            ShPlayer carl = Scene.gameMan.clNetMan.myPlayer;
            // Wanted for assault (level 1, on record for 700 s), carl draws more police among the bots near their path;
            // one that sees him comes with handcuffs. A respawn clears his offenses: he assaults dave again.
            Assert.True(AmongTheBots(play, carl, () => play.Hit(Play.Player("dave"), () => carl.wantedLevel == 1, "assault"), carl.IsHandcuffed), "arrested" + play);
            Assert.True(Play.Until(() => Play.Shows("You've been arrested")), "told" + play);
        }
    }

    [Fact]
    public void ABotOutOfEveryPlayersRangeIsDespawnedAndSpawnsAgainFromThePool()
    {
        using (Play play = new Play())
        {
            ShPlayer carl = play.Carl();
            // Of the bots' spawn points only the south-west corner is in carl's range here: a bot seen again on his
            // client first shows up there, as a spawn from the pool, once it has walked out of his range.
            Vector3 corner = new Vector3(-80, 0, -80);
            Dictionary<short, Vector3> seen = new Dictionary<short, Vector3>();
            HashSet<short> left = new HashSet<short>();
            // Should carl be killed there, he respawns in the middle: the watch starts again once he is back.
            Assert.True(AmongTheBots(play, carl, () => { seen.Clear(); left.Clear(); }, () =>
            {
                ShPlayer[] bots = Bots(carl).OfType<ShPlayer>().ToArray();
                // Gone from the edge of his range (x or z = 64), not fallen near him.
                left.UnionWith(seen.Where(b => !bots.Any(o => o.ID == b.Key) && Mathf.Max(b.Value.x, b.Value.z) > 40).Select(b => b.Key));
                ShPlayer[] back = bots.Where(b => left.Remove(b.ID)).ToArray();
                seen = bots.ToDictionary(b => b.ID, b => b.GetPosition());
                return back.Any(b => Vector3.Distance(b.GetPosition(), corner) < 3);
            }), "a bot back from the pool" + play);
        }
    }

    [Fact]
    public void ABotStuckOnACarAcrossItsPathBacksOff()
    {
        using (Play play = new Play())
        {
            ShPlayer carl = play.Carl();
            ShVehicle car = VehicleTests.Car(new Vector3(-30, 0, -30));
            play.WalkTo(new Vector3(-24, 0, -30), 1);
            play.Use(car.GetPosition() + Vector3.up, "Drive");
            Assert.True(Play.Until(() => carl.curVehicle == car), "carl drives" + play);
            // Carl leaves it heading west across the bots' path (north and south along x = -80): a car does not slide sideways.
            play.Drive(new Vector3(-84, 0, -30), 4, 90);
            play.Use(car.GetPosition() + Vector3.up, "Get Out");
            Assert.True(Play.Until(() => !carl.curVehicle), "carl out" + play);
            play.WalkTo(new Vector3(-60, 0, -30), 2);
            // A bot walking into its side stands stuck, and backs off for a second (over half a meter in half a second, against
            // its facing).
            Dictionary<ShPlayer, Vector3> before = new Dictionary<ShPlayer, Vector3>();
            float next = 0;
            Assert.True(Play.Until(() =>
            {
                if (Time.time < next)
                    return false;
                next = Time.time + 0.5f;
                ShPlayer[] near = Bots(carl).OfType<ShPlayer>().Where(b => Vector3.Distance(b.GetPosition(), car.GetPosition()) < 8).ToArray();
                bool backs = near.Any(b => before.ContainsKey(b) && Vector3.Dot(b.GetPosition() - before[b], b.GetRotationT().forward) < -0.6f);
                before = near.ToDictionary(b => b, b => b.GetPosition());
                return backs;
            }, 600), "a bot backs off" + play);
        }
    }
}
