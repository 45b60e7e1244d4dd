/*
 * Plays two building scenarios through the game client and checks the world state directly:
 * entering and leaving a building across a fresh login, and a bomb on a locked door. Each fact
 * opens a Play, moves carl by walking, using points and console commands, and polls conditions
 * with Play.Until, adding the Play's text to each failure message. Inside bundles the facts that
 * together mean carl is inside: a place set, his position at the interior spawn, only the interior
 * space active, and dave hidden.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BuildingTests
{
    /// <summary>Carl is inside the building: at the exit's spawn, the client showing the interior only (dave outdoors hidden).</summary>
    static bool Inside(ShPlayer carl, ShPlayer dave)
    {
        // The interior spawn lies far from the street at x 1000, so being within 1 unit of it only
        // holds after the move inside, never for carl standing at the door near (40, 0, 30).
        return carl.currentPlace && Vector3.Distance(carl.GetPosition(), new Vector3(1000, 0, -9)) < 1
            && Scene.gameMan.spaces[1].gameObject.activeSelf && !Scene.gameMan.spaces[0].gameObject.activeSelf && !dave.gameObject.activeInHierarchy;
    }

    [Fact]
    public void EnterPutsCarlInsideTheBuildingEvenAfterALoginAndExitBringsHimOut()
    {
        using (Play play = new Play())
        {
            Child other = play.Both();
            ShPlayer carl = Scene.gameMan.clNetMan.myPlayer, dave = Play.Player("dave");
            play.WalkTo(new Vector3(40, 0, 30), 4);
            play.Use(new Vector3(40, 3, 30), "Enter");
            Assert.True(Play.Until(() => Inside(carl, dave)), "inside" + play);
            // The session is left through the Escape menu's Disconnect and a new login follows;
            // carl must come back inside the building, not on the street.
            Play.Do("key Escape tap");
            Play.Do("click Disconnect");
            play.Login(false);
            // Both players are looked up again after the login, and the Inside lambda reads these
            // variables, so it then checks the new references.
            carl = Scene.gameMan.clNetMan.myPlayer;
            dave = Play.Player("dave");
            Assert.True(Play.Until(() => Inside(carl, dave)), "inside after a login" + play);
            // The Exit is used three units behind the interior spawn and must put carl back on the
            // street at (40, 0, 53), with the spaces swapped back and dave shown again.
            play.Use(new Vector3(1000, 2, -12), "Exit");
            Assert.True(Play.Until(() => !carl.currentPlace && Vector3.Distance(carl.GetPosition(), new Vector3(40, 0, 53)) < 1
                && Scene.gameMan.spaces[0].gameObject.activeSelf && !Scene.gameMan.spaces[1].gameObject.activeSelf && dave.gameObject.activeInHierarchy), "outside" + play);
        }
    }

    [Fact]
    public void APlantedBombBlowsTheDoorOpenAndItRelocks()
    {
        using (Play play = new Play())
        {
            ShPlayer carl = play.Carl();
            // The first door in the client's entity list is taken as the one the bomb is planted
            // on, and it must start out locked.
            ShDoor door = Scene.gameMan.clNetMan.entities.OfType<ShDoor>().First();
            Assert.Equal(DoorState.Locked, door.doorState);
            play.Buy("Bomb");
            play.WalkTo(new Vector3(0, 0, 30), 3);
            play.Use(new Vector3(0, 2.5f, 30), "Plant Bomb");
            // While the door is Bombing, carl must have a Demolition offense, no bomb left in his
            // inventory and the countdown, which starts with 00:00:0, on screen.
            Assert.True(Play.Until(() => door.doorState == DoorState.Bombing && carl.offenses.Any(o => o.GetCrimeIndex() == CrimeIndex.Demolition)
                && carl.inventory.MyItemCount(Scene.gameMan.bomb.index) == 0 && Play.Shows("00:00:0")), "bomb planted, its timer" + play);
            // The blast both opens the door and kills carl, who planted it from 3 units away.
            Assert.True(Play.Until(() => door.doorState == DoorState.Open && carl.IsDead()), "blown open, carl killed" + play);
            // Relocking takes longer than the other steps, so Until is given a larger bound of
            // 150.
            Assert.True(Play.Until(() => door.doorState == DoorState.Locked, 150), "relocked" + play);
        }
    }
}
