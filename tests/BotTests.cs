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
        }
    }

    [Fact]
    public void NeedsFallOverTimeAndFoodRestoresThem()
    {
        using (Play play = new Play())
        {
            play.Carl();
            play.Buy("Food");
            // The HUD's stomach (the server sends whole numbers as they change).
            UnityEngine.UI.Text stomach = Scene.gameMan.UI.HUD.transform.Find("stat" + (int)ShPlayer.StatType.Stomach).GetComponent<UnityEngine.UI.Text>();
            Assert.True(Play.Until(() => stomach.text == "99", 30), "hungry, on the HUD" + play);
            play.Inventory("Food");
            Play.Do("click Consume");
            Assert.True(Play.Until(() => stomach.text == "100"), "fed" + play);
        }
    }
}
