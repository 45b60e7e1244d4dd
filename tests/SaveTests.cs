/*
 * Checks what the server keeps for a player between sessions: money, position, gun, offenses, job,
 * admin rights and bans. Each test plays carl through Play, leaves through the pause menu and
 * reads his PlayerData file with BinaryFormatter. It then restarts the server, logs in again and
 * compares the live player or the file with what was recorded before leaving.
 */
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

public class SaveTests
{
    /// <summary>
    /// Polls until the file exists and deserializes; read and serialization errors count as not yet
    /// there, since the server may still be writing it. An older file passes at once, so a caller
    /// that needs a new save deletes the file first.
    /// </summary>
    static PlayerData Saved(Play play, string name)
    {
        string path = Path.Combine(play.data, "server", "PlayerData", name + ".dat");
        PlayerData data = null;
        Assert.True(Play.Until(() =>
        {
            try
            {
                using (FileStream file = File.OpenRead(path))
                    data = (PlayerData)new BinaryFormatter().Deserialize(file);
            }
            catch (IOException) { }
            catch (System.Runtime.Serialization.SerializationException) { }
            return data != null;
        }), "saved on leaving" + play);
        return data;
    }

    static void Leave(Play play, string name)
    {
        Play.Do("key Escape tap");
        Play.Do("click Disconnect");
        Saved(play, name);
    }

    [Fact]
    public void APlayersStateIsKeptAcrossADisconnectAndAServerRestart()
    {
        using (Play play = new Play())
        {
            Child other = play.Both();
            ShPlayer carl = Scene.gameMan.clNetMan.myPlayer, dave = Play.Player("dave");
            play.Buy("Gun", "Ammo");
            play.Take("Gun", 1);
            play.WalkTo(new Vector3(20, 0, -20), 3);
            Play.Aim(new Vector3(20, 1, -20));
            Play.Do("key Mouse2 tap");
            Play.Do("click ATM");
            Assert.True(Play.Until(() => Play.Shows("$0")), "the ATM" + play);
            // What is left after the gun and all the merchant's ammo (50 to 100 of it) can be under $100.
            Play.Do("type Amount 50");
            Play.Do("click Deposit");
            Assert.True(Play.Until(() => Play.Shows("$50")), "deposited" + play);
            Play.Do("click Close");
            play.StepUpTo(dave, 6);
            // A shot along a view the server has not heard of yet misses: carl shoots again.
            Assert.True(Play.Until(() =>
            {
                Play.Aim(dave.GetPosition() + new Vector3(0, 1.5f, 0));
                Play.Do("key Mouse0 tap");
                // Each outer attempt re-aims at dave's current position, fires and waits briefly
                // for an offense, so a missed shot is simply repeated.
                return Play.Until(() => carl.offenses.Count > 0, 2);
            }), "an offense" + play);
            // Recorded before leaving and compared after the restart, position within 0.5.
            Vector3 position = carl.GetPosition();
            int money = carl.inventory.MyItemCount(Scene.gameMan.money.index);
            Leave(play, "carl");
            PlayerData first = Saved(play, "carl");
            Assert.Equal("secret", first.password);

            play.RestartServer();
            play.Login(false);
            carl = Scene.gameMan.clNetMan.myPlayer;
            Assert.True(Play.Until(() => carl.curEquipable is ShGun && carl.offenses.Count > 0), "gun in hand, offense" + play);
            Assert.Equal(money, carl.inventory.MyItemCount(Scene.gameMan.money.index));
            Assert.True(Vector3.Distance(position, carl.GetPosition()) < 0.5f, "back where he left" + play);
            // Without this, the second Saved would return the first leave's file at once instead
            // of the new save.
            File.Delete(Path.Combine(play.data, "server", "PlayerData", "carl.dat"));
            Leave(play, "carl");
            PlayerData second = Saved(play, "carl");
            // Bank balance, health, offense count, held item and password are compared as one
            // tuple; items and wearables are then compared element by element.
            Assert.Equal((first.bankBalance, first.health, first.offenses.Length, first.equipableIndex, first.password),
                (second.bankBalance, second.health, second.offenses.Length, second.equipableIndex, second.password));
            Assert.Equal(first.myItems, second.myItems);
            Assert.Equal(first.wearables, second.wearables);
        }
    }

    [Fact]
    public void AJobIsKeptAcrossAServerRestart()
    {
        using (Play play = new Play())
        {
            ShPlayer carl = play.Carl();
            Vector3 employer = new Vector3(-20, 2, 20);
            play.WalkTo(employer, 4);
            play.Use(employer, "Get Job");
            Assert.True(Play.Until(() => carl.hasJob), "police job" + play);
            Leave(play, "carl");
            Assert.True(Saved(play, "carl").hasJob, "saved" + play);
            play.RestartServer();
            play.Login(false);
            Assert.True(Play.Until(() => Scene.gameMan.clNetMan.myPlayer.hasJob), "still police" + play);
        }
    }

    [Fact]
    public void ANewAdminIsAnAdminAtItsNextLoginAndABanOutlastsARestart()
    {
        using (Play play = new Play())
        {
            Child other = play.Both();
            Assert.False(Scene.gameMan.clNetMan.myPlayer.admin);
            Leave(play, "carl");
            // Admins.txt is written while carl is away and the server keeps running, so the admin
            // right is read at his next login without a restart.
            File.WriteAllText(Path.Combine(play.data, "server", "Admins.txt"), "carl\n");
            play.Login(false);
            Assert.True(Play.Until(() => Scene.gameMan.clNetMan.myPlayer.admin), "carl is an admin" + play);
            Play.Do("key Tab tap");
            // The row's label: a bot may be called Dave.
            Play.Do("click " + Play.Player("dave").ID + " | dave");
            Play.Do("click Ban");
            Assert.True(other.Shows("Singleplayer"), "dave is banned" + play);
            // After the restart dave's reconnect must still be refused, so the ban is kept across
            // it.
            play.RestartServer();
            other.Send("click Multiplayer");
            other.Send("click Localhost");
            Assert.True(other.Shows("Singleplayer"), "still refused after a restart" + play);
        }
    }
}
