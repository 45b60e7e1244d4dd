/*
 * Runs the client side of a UnityEngine.Networking transport connection. ConnectToServer opens a
 * host and waits synchronously for the connect event, then hands off to the ClientLoop coroutine.
 * ClientLoop dispatches each data packet by its first byte through the handler table filled in
 * UpdateHandlers. Each handler reads its fields from the shared reader in wire order, usually
 * looks the target up by a short id, and forwards the values to client-side entity, player or UI
 * code. SendToServer writes a packet byte plus serialized arguments back to the server. The host
 * field doubles as the connected flag: ReloadGame sets it to -1, which ends both receive loops and
 * turns sending into a no-op.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Security.Cryptography;
/*
ClientNetworking class with packet receiving and handling
*/
public class ClNetMan : NetMan
{

    /// <summary>
    /// Many handlers below dereference this without a null check (AddCrime, SetAdmin, trade, shop
    /// and inventory packets), so it must be assigned before any of those packets arrive.
    /// NonSerialized keeps Unity from saving it with the component.
    /// </summary>
    [NonSerialized]
    public ShPlayer myPlayer;
    [NonSerialized]
    public short myID;
    //Dictionary holding packets and actions
    private Dictionary<byte, Action<NetworkReader>> handler = new Dictionary<byte, Action<NetworkReader>>();

    /// <summary>
    /// Dictionary.Add throws ArgumentException on a repeated key, so every ClPacket value
    /// registered here must be distinct and this method must run at most once per instance. A
    /// packet byte not registered here is silently skipped by ClientLoop.
    /// </summary>
    protected override void UpdateHandlers() // Registers the client packet handlers
    {
        
        handler.Add(ClPacket.VoiceChat, VoiceChat);
        handler.Add(ClPacket.UpdateTime, UpdateTime);
        handler.Add(ClPacket.AddEntity, AddEntity);
        handler.Add(ClPacket.DestroyEntity, DestroyEntity);
        handler.Add(ClPacket.DeactivateEntity, DeactivateEntity);
        handler.Add(ClPacket.ActivateEntity, ActivateEntity);
        handler.Add(ClPacket.SetDoor, SetDoor);
        handler.Add(ClPacket.UpdateSmooth, UpdateSmooth);
        handler.Add(ClPacket.GetJob, GetJob);
        handler.Add(ClPacket.LoseJob, LoseJob);
        handler.Add(ClPacket.GameMessage, GameMessage);
        handler.Add(ClPacket.TransferItem, TransferItem);
        handler.Add(ClPacket.View, View);
        handler.Add(ClPacket.Searching, Searching);
        handler.Add(ClPacket.Shopping, Shopping);
        handler.Add(ClPacket.ShowTradeInventory, ShowTradeInventory);
        handler.Add(ClPacket.ShowSearchedInventory, ShowSearchedInventory);
        handler.Add(ClPacket.SetEquipable, SetEquipable);
        handler.Add(ClPacket.SetWearable, SetWearable);
        handler.Add(ClPacket.OtherConfirmed, OtherConfirmed);
        handler.Add(ClPacket.SelfFinalized, SelfFinalized);
        handler.Add(ClPacket.OtherFinalized, OtherFinalized);
        handler.Add(ClPacket.FinishTrade, FinishTrade);
        handler.Add(ClPacket.UpdateShopValue, UpdateShopValue);
        handler.Add(ClPacket.Fire, Fire);
        handler.Add(ClPacket.EnterVehicle, EnterVehicle);
        handler.Add(ClPacket.ExitVehicle, ExitVehicle);
        handler.Add(ClPacket.VehicleState, VehicleState);
        handler.Add(ClPacket.Owner, Owner);
        handler.Add(ClPacket.UpdateHealth, UpdateHealth);
        handler.Add(ClPacket.HandsUp, HandsUp);
        handler.Add(ClPacket.ShowCrimes, ShowCrimes);
        handler.Add(ClPacket.DestroyMenu, DestroyMenu);
        handler.Add(ClPacket.ClearCrimes, ClearCrimes);
        handler.Add(ClPacket.AddCrime, AddCrime);
        handler.Add(ClPacket.SetAdmin, SetAdmin);
        handler.Add(ClPacket.Spawn, Spawn);
        handler.Add(ClPacket.Effect, Effect);
        handler.Add(ClPacket.UpdateHard, UpdateHard);
        handler.Add(ClPacket.Jail, Jail);
        handler.Add(ClPacket.ShowATMMenu, ShowATMMenu);
        handler.Add(ClPacket.UpdateBalance, UpdateBalance);
        handler.Add(ClPacket.GlobalChatMessage, GlobalChatMessage);
        handler.Add(ClPacket.LocalChatMessage, LocalChatMessage);
        handler.Add(ClPacket.Reload, Reload);
        handler.Add(ClPacket.Timer, Timer);
        handler.Add(ClPacket.StopTimer, StopTimer);
        handler.Add(ClPacket.Repair, Repair);
        handler.Add(ClPacket.SetSiren, SetSiren);
        handler.Add(ClPacket.FailPassword, FailPassword);
        handler.Add(ClPacket.ServerInfo, ServerInfo);
        handler.Add(ClPacket.JailScores, JailScores);
        handler.Add(ClPacket.Jump, Jump);
        handler.Add(ClPacket.Stance, Stance);
        handler.Add(ClPacket.EnterPlace, EnterPlace);
        handler.Add(ClPacket.ExitPlace, ExitPlace);
        handler.Add(ClPacket.SerializedItems, SerializedItems);
        handler.Add(ClPacket.SerializedWearables, SerializedWearables);
        handler.Add(ClPacket.SerializedOffenses, SerializedOffenses);
        handler.Add(ClPacket.Timescale, Timescale);
        handler.Add(ClPacket.StartVote, StartVote);
        handler.Add(ClPacket.VoteUpdate, VoteUpdate);
        handler.Add(ClPacket.StartMission, StartMission);
        handler.Add(ClPacket.EndMission, EndMission);
        handler.Add(ClPacket.CounterUpdate, CounterUpdate);
        handler.Add(ClPacket.Reset, Reset);
        handler.Add(ClPacket.Stat, Stat);
        handler.Add(ClPacket.Murder, Murder);
    }

    /// <summary>
    /// C# evaluates arguments left to right, so the wire layout is entity id (short), position
    /// (Vector3), rotation (Quaternion). If the id doesn't resolve, the remaining bytes stay
    /// unread, which is harmless because ClientLoop rewinds the reader before every packet.
    /// </summary>
    private void UpdateSmooth(NetworkReader reader)
    {
        ShPhysical entity = FindByID<ShPhysical>(reader.ReadInt16());
        if(entity)
            entity.clPhysical.UpdateLatestState(reader.ReadVector3(), reader.ReadQuaternion());
    }

    /// <summary>
    /// Same layout as UpdateSmooth, but the state goes through ResetTransformAndStates with a fixed
    /// true flag instead of UpdateLatestState.
    /// </summary>
    private void UpdateHard(NetworkReader reader)
    {
        ShPhysical entity = FindByID<ShPhysical>(reader.ReadInt16());
        if(entity)
            entity.clPhysical.ResetTransformAndStates(reader.ReadVector3(), reader.ReadQuaternion(), true);
    }

    /// <summary>
    /// The layout is prefab index, then the new entity's id, then whatever ClEntityData consumes.
    /// The call order PreInitialize, ClEntityData, Initialize must follow the byte order, because
    /// the reader is sequential. An index outside EntityMan's array yields null, and the packet is
    /// dropped.
    /// </summary>
    private void AddEntity(NetworkReader reader)
    {
        ShEntity prefab = gameMan.entityMan.GetEntity(reader.ReadInt16());
        if (!prefab)
            return;
        ShEntity spawned = Instantiate(prefab.gameObject).GetComponent<ShEntity>();
        spawned.PreInitialize(gameMan, reader.ReadInt16(), this);
        spawned.clEntity.ClEntityData(reader);
        spawned.Initialize();
    }

    /// <summary>
    /// Reads two floats and then an int, in that order.
    /// </summary>
    private void UpdateTime(NetworkReader reader)
    {
        gameMan.world.ClUpdateTime(reader.ReadSingle(), reader.ReadSingle(), reader.ReadInt32());
    }

    private void DestroyEntity(NetworkReader reader)
    {
        ShEntity entity = FindByID(reader.ReadInt16());
        if (entity)
            entity.Destroy();
    }

    private void ActivateEntity(NetworkReader reader)
    {
        ShEntity entity = FindByID(reader.ReadInt16());
        if (entity)
            entity.clEntity.ClActivateEntity(reader);
    }

    private void DeactivateEntity(NetworkReader reader)
    {
        ShEntity entity = FindByID(reader.ReadInt16());
        if (entity)
            entity.clEntity.ClDeactivateEntity();
    }

    private void AddCrime(NetworkReader reader)
    {
        myPlayer.AddCrime(reader.ReadByte());
    }

    /// <summary>
    /// The packet has no payload, so receiving it is enough to set the flag; nothing in this class
    /// clears it.
    /// </summary>
    private void SetAdmin(NetworkReader reader)
    {
        myPlayer.admin = true;
    }

    private void Jump(NetworkReader reader)
    {
        ShPlayer player = FindByID<ShPlayer>(reader.ReadInt16());
        if (player)
            player.clPlayer.ClJump();
    }

    /// <summary>
    /// The coroutine runs on the target player's own MonoBehaviour, so Unity stops it if that
    /// player's GameObject is destroyed or deactivated.
    /// </summary>
    private void Stance(NetworkReader reader)
    {
        ShPlayer player = FindByID<ShPlayer>(reader.ReadInt16());
        if (player)
            player.StartCoroutine(player.clPlayer.ClSetStance(reader.ReadByte()));
    }

    private void EnterPlace(NetworkReader reader)
    {
        ShPlace place = FindByID<ShPlace>(reader.ReadInt16());
        myPlayer.EnterPlace(place);
    }

    private void ExitPlace(NetworkReader reader)
    {
        myPlayer.ExitPlace();
    }

    /// <summary>
    /// Each of the three Serialized* packets carries one length-prefixed byte array that the local
    /// player deserializes.
    /// </summary>
    private void SerializedItems(NetworkReader reader)
    {
        myPlayer.inventory.DeserializeMyItems(reader.ReadBytesAndSize());
    }

    private void SerializedWearables(NetworkReader reader)
    {
        myPlayer.DeserializeWearables(reader.ReadBytesAndSize());
    }

    private void SerializedOffenses(NetworkReader reader)
    {
        myPlayer.DeserializeOffenses(reader.ReadBytesAndSize());
    }

    private void Timescale(NetworkReader reader)
    {
        gameMan.SetTimescale(reader.ReadSingle());
    }

    private void StartVote(NetworkReader reader)
    {
        gameMan.UI.ShowMissionVoteMenu(reader.ReadByte());
    }

    /// <summary>
    /// If no vote menu is open, the short is never read and the update is dropped.
    /// </summary>
    private void VoteUpdate(NetworkReader reader)
    {
        if (gameMan.UI.missionVote)
        {
            gameMan.UI.missionVote.UpdateResult(reader.ReadInt16());
        }
    }

    private void StartMission(NetworkReader reader)
    {
        gameMan.SetMission(reader.ReadByte());
    }

    private void EndMission(NetworkReader reader)
    {
        gameMan.currentMission = null;
    }

    private void CounterUpdate(NetworkReader reader)
    {
        gameMan.UI.UpdateCounter(reader.ReadInt16());
    }

    /// <summary>
    /// The layout is id, position, rotation, then a place byte that the entity resolves itself
    /// through FindPlace. Spawn below uses the same layout.
    /// </summary>
    private void Reset(NetworkReader reader)
    {
        ShEntity entity = FindByID<ShEntity>(reader.ReadInt16());
        if (entity)
            entity.Reset(reader.ReadVector3(), reader.ReadQuaternion(), entity.FindPlace(reader.ReadByte()));
    }

    private void Stat(NetworkReader reader)
    {
        gameMan.UI.HUD.UpdateStat(reader.ReadByte(), reader.ReadSingle());
    }

    private void Murder(NetworkReader reader)
    {
        ShPlayer killer = FindByID<ShPlayer>(reader.ReadInt16());
        if (killer)
        {
            // The victim id is read only if the killer exists; the message is shown only when both
            // are found.
            ShPlayer victim = FindByID<ShPlayer>(reader.ReadInt16());
            if (victim)
            {
                gameMan.UI.ShowGameMessage(killer.username + " murdered " + victim.username);
            }
        }
    }

    private void SetPlace(NetworkReader reader)
    {
        myPlayer.currentPlace = FindByID<ShPlace>(reader.ReadInt16());
    }

    private void VoiceChat(NetworkReader reader)
    {
        ShPlayer player = FindByID<ShPlayer>(reader.ReadInt16());
        if (player)
            player.clPlayer.ClVoiceChat(reader.ReadBytesAndSize());
    }

    private void Effect(NetworkReader reader)
    {
        myPlayer.StartEffect(reader.ReadByte());
    }

    /// <summary>
    /// Offenses are deserialized onto the looked-up player before the menu opens, so the menu shows
    /// the list that just arrived.
    /// </summary>
    private void ShowCrimes(NetworkReader reader)
    {
        ShPlayer player = FindByID<ShPlayer>(reader.ReadInt16());
        if (player)
        {
            player.DeserializeOffenses(reader.ReadBytesAndSize());
            gameMan.UI.ShowCrimeMenu(player);
        }
    }

    private void ClearCrimes(NetworkReader reader)
    {
        ShPlayer player = FindByID<ShPlayer>(reader.ReadInt16());
        if (player)
            player.ClearCrimes();
    }

    /// <summary>
    /// After the player id come a short and a byte, passed to ClEnterVehicle in that order.
    /// </summary>
    private void EnterVehicle(NetworkReader reader)
    {
        ShPlayer player = FindByID<ShPlayer>(reader.ReadInt16());
        if (player)
            player.clPlayer.ClEnterVehicle(reader.ReadInt16(), reader.ReadByte());
    }

    private void ExitVehicle(NetworkReader reader)
    {
        ShPlayer player = FindByID<ShPlayer>(reader.ReadInt16());
        if (player)
            player.clPlayer.ClExitVehicle();
    }

    private void FinishTrade(NetworkReader reader)
    {
        myPlayer.clPlayer.ClFinishTrade(reader.ReadBoolean());
    }


    private void Fire(NetworkReader reader)
    {
        ShPlayer player = FindByID<ShPlayer>(reader.ReadInt16());        
        if (player)
        {
                player.Fire();
        }
    }


    private void GameMessage(NetworkReader reader)
        {
            gameMan.UI.ShowGameMessage(reader.ReadString());
        }

    private void GetJob(NetworkReader reader)
    {
        myPlayer.clPlayer.ClGetJob();
    }

    private void LoseJob(NetworkReader reader)
    {
        myPlayer.clPlayer.ClLoseJob();
    }

    /// <summary>
    /// Whatever the lookup returns is stored on the local player before the message is shown.
    /// </summary>
    private void HandsUp(NetworkReader reader)
    {
        myPlayer.otherEntity = FindByID(reader.ReadInt16());
        gameMan.UI.ShowGameMessage("Hands up!");
    }

    /// <summary>
    /// OtherConfirmed and OtherFinalized both unlock the trade buttons and differ only in the flag
    /// passed; SelfFinalized locks them.
    /// </summary>
    private void OtherConfirmed(NetworkReader reader)
    {
        myPlayer.clPlayer.ClUnlockButtons(true);
    }


    private void OtherFinalized(NetworkReader reader)
    {
        myPlayer.clPlayer.ClUnlockButtons(false);
    }

    private void SelfFinalized(NetworkReader reader)
    {
        myPlayer.clPlayer.ClLockButtons();
    }

    /// <summary>
    /// Searching, Shopping and View share one layout: a short followed by a length-prefixed byte
    /// array, both forwarded to the local player's client component.
    /// </summary>
    private void Searching(NetworkReader reader)
    {
        myPlayer.clPlayer.ClSearching(reader.ReadInt16(), reader.ReadBytesAndSize());
    }

    private void SetDoor(NetworkReader reader)
    {
        ShDoor door = FindByID<ShDoor>(reader.ReadInt16());
        if (door)
            door.clientDoor.ClSetDoor(reader.ReadByte(), true);
    }

    private void SetEquipable(NetworkReader reader)
    {
        ShPlayer player = FindByID<ShPlayer>(reader.ReadInt16());
        if (player)
            player.clPlayer.ClSetEquipable(reader.ReadInt16());
    }

    private void SetWearable(NetworkReader reader)
    {
        ShPlayer player = FindByID<ShPlayer>(reader.ReadInt16());
        if (player)
            player.SetWearable(reader.ReadInt16());

    }
    private void Shopping(NetworkReader reader)
    {
        myPlayer.clPlayer.ClShopping(reader.ReadInt16(), reader.ReadBytesAndSize());
    }

    private void ShowSearchedInventory(NetworkReader reader)
    {
        myPlayer.clPlayer.ClShowSearchedInventory();
    }

    private void ShowTradeInventory(NetworkReader reader)
    {
        myPlayer.clPlayer.ClShowTradeInventory(reader.ReadInt16());
    }

    private void Spawn(NetworkReader reader)
    {
        ShEntity entity = FindByID<ShEntity>(reader.ReadInt16());
        if (entity)
            entity.Spawn(reader.ReadVector3(), reader.ReadQuaternion(), entity.FindPlace(reader.ReadByte()));
    }

    private void DestroyMenu(NetworkReader reader)
    {
        gameMan.UI.DestroyCurrentMenu();
    }

    /// <summary>
    /// The fields are a byte, a short and an int, read in that order; the trailing true is a fixed
    /// argument and isn't read from the packet.
    /// </summary>
    private void TransferItem(NetworkReader reader)
    {
        myPlayer.playerInventory.TransferItem(reader.ReadByte(), reader.ReadInt16(), reader.ReadInt32(), true);
    }

    /// <summary>
    /// The id is looked up as ShMovable, so any movable entity can receive a health update, not
    /// only players.
    /// </summary>
    private void UpdateHealth(NetworkReader reader)
    {
        ShMovable movable = FindByID<ShMovable>(reader.ReadInt16());
        if (movable)
            movable.clMovable.ClUpdateHealth(reader.ReadSingle(), false);
    }

    private void UpdateShopValue(NetworkReader reader)
    {
        myPlayer.clPlayer.ClUpdateShopValue(reader.ReadInt16(), reader.ReadInt32());
    }

    private void VehicleState(NetworkReader reader)
    {
        ShVehicle vehicle = FindByID<ShVehicle>(reader.ReadInt16());
        if (vehicle)
            vehicle.clVehicle.ClVehicleState(reader.ReadByte());
    }
    /// <summary>
    /// The owner id is read only when the vehicle is found; its lookup result is assigned directly.
    /// </summary>
    private void Owner(NetworkReader reader)
    {
        ShVehicle vehicle = FindByID<ShVehicle>(reader.ReadInt16());
        if (vehicle)
            vehicle.owner = FindByID<ShPlayer>(reader.ReadInt16());        
    }

    private void View(NetworkReader reader)
    {
        myPlayer.clPlayer.ClView(reader.ReadInt16(), reader.ReadBytesAndSize());
    }

    private void Jail(NetworkReader reader)
    {
        myPlayer.clPlayer.ClSendToJail(reader.ReadSingle());
    }

    private void ShowATMMenu(NetworkReader reader)
    {
        myPlayer.clPlayer.ClShowATMMenu(reader.ReadInt32());
    }

    /// <summary>
    /// The as-cast gives null unless the current menu is an ATMMenu; in that case the balance int
    /// is left unread and discarded.
    /// </summary>
    private void UpdateBalance(NetworkReader reader)
    {
        ATMMenu atm;
        if (atm = (gameMan.UI.currentMenu as ATMMenu))
        {
            atm.UpdateBalance(reader.ReadInt32());
        }
    }

    /// <summary>
    /// The chat text is read only after the writer id resolves; messages from unknown ids are
    /// dropped.
    /// </summary>
    private void GlobalChatMessage(NetworkReader reader)
    {
        ShPlayer writer;
        if(writer = FindByID<ShPlayer>(reader.ReadInt16()))
        {
            gameMan.UI.ShowChatMessage(writer, reader.ReadString());
        }
    }

    private void LocalChatMessage(NetworkReader reader)
    {
        ShPlayer player = FindByID<ShPlayer>(reader.ReadInt16());
        if (player)
            player.clPlayer.ClLocalChatMessage(reader.ReadString());
    }

    /// <summary>
    /// The reload starts only if the player exists and currently holds a ShGun; any other equipable
    /// makes the as-cast null.
    /// </summary>
    private void Reload(NetworkReader reader)
    {
        ShPlayer player = FindByID<ShPlayer>(reader.ReadInt16());
        if (!player)
            return;
        ShGun gun = (player.curEquipable as ShGun);
        if (gun)
        {
            gun.ReloadStart();
        }
    }

    private void Timer(NetworkReader reader)
    {
        gameMan.UI.ShowTimer(reader.ReadSingle());
    }

    private void StopTimer(NetworkReader reader)
    {
        gameMan.UI.DestroyTimer();
    }

    private void Repair(NetworkReader reader)
    {
        ShVehicle vehicle = FindByID<ShVehicle>(reader.ReadInt16());
        if (vehicle)
            vehicle.Repair();
    }

    private void SetSiren(NetworkReader reader)
    {
        ShEmergencyVehicle vehicle = FindByID<ShEmergencyVehicle>(reader.ReadInt16());
        if (vehicle)
            vehicle.clEmergencyVehicle.SetSiren(reader.ReadBoolean());
    }

    private void FailPassword(NetworkReader reader)
    {
        gameMan.UI.FailPassword();
    }

    private void ServerInfo(NetworkReader reader)
    {
        gameMan.UI.ShowServerInfoMenu(reader.ReadString());
    }

    /// <summary>
    /// Two bytes follow the jail id and go to SetScores in order.
    /// </summary>
    private void JailScores(NetworkReader reader)
    {
        ShJail jail = FindByID<ShJail>(reader.ReadInt16());
        if (jail)
            jail.clJail.SetScores(reader.ReadByte(), reader.ReadByte());
    }
    //-----------------------------------------------------------
    //Custom non-packet methods

    
    public void ReloadGame()
    {
        // Because of the host check, repeated calls do nothing after the first, so only one call
        // shuts the transport down and loads build scene 0. host is set to -1 first, so both
        // receive loops stop and SendToServer returns early from then on.
        if (host >= 0)
        {
            host = -1;
            NetworkTransport.Shutdown();
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        }
    }

    public void DisconnectSelf()
    {
        // rConnection is the connection id last written by ReceiveFromHost. Teardown happens
        // through ReloadGame whatever rError holds.
        NetworkTransport.Disconnect(host, rConnection, out rError);
        ReloadGame();
    }

    /// <summary>
    /// Blocks the calling frame. After Connect succeeds, it polls ReceiveFromHost in a tight loop,
    /// passing over Nothing events, until a ConnectEvent, a DisconnectEvent or an error arrives.
    /// Every failure path, including a failed Connect, falls through to ReloadGame.
    /// </summary>
    public void ConnectToServer(string address)
    {
        //Connect to the server
        InitializeNetwork();
        host = StartHost(1, 0);
        int conn = NetworkTransport.Connect(host, address, gameMan.serverPort, 0, out rError);
        //Check connection
        if (rError == 0 && conn != 0)
        {

            while (host >= 0)
            {
                //Receive data event after connecting
                rData = NetworkTransport.ReceiveFromHost(host, out rConnection, out rChannel, buffer, buffer.Length, out rDataSize, out rError);
                //Check to see if connection worked
                if (rError != 0 || rData == NetworkEventType.DisconnectEvent)
                {
                    //Error or disconnect
                    Debug.Log("Connection Error: " + rError);
                    break;
                }
                else if (rData == NetworkEventType.ConnectEvent)
                {
                    //Connected
                    gameMan.InitializeClient();
                    gameMan.UI.ShowLoginMenu();
                    gameMan.mainCamera.InitializeGame();
                    // The SvNetMan component on this GameObject is destroyed before ClientLoop
                    // starts. Returning here skips the ReloadGame call at the end.
                    Destroy(GetComponent<SvNetMan>());
                    StartCoroutine(ClientLoop());
                    return;
                }


            }
        }
        //Reset to title
        ReloadGame();
    }

    /// <summary>
    /// Drains every pending event within one frame and yields only on a Nothing event, so a burst
    /// of packets is fully handled before the next frame. Event types not listed in the switch are
    /// ignored, and polling continues.
    /// </summary>
    IEnumerator ClientLoop()
    {
        while (host >= 0)
        {
            rData = NetworkTransport.ReceiveFromHost(host, out rConnection, out rChannel, buffer, buffer.Length, out rDataSize, out rError);
            if (rError != 0)
            {
                Debug.Log("Receiving Error: " + rError);
                ReloadGame();
                yield break;
            }
            switch (rData)
            {
                case NetworkEventType.DataEvent:
                    // Rewinding means each packet is read from its first byte, and bytes a
                    // previous handler left unread never carry over. For example, a packet whose
                    // first byte is ClPacket.Jump goes to Jump, which then reads the player id
                    // that follows.
                    reader.SeekZero();
                    byte packet = reader.ReadByte();
                    Action<NetworkReader> action;
                    if (handler.TryGetValue(packet, out action))
                    {
                        action.Invoke(reader);
                    }
                    break;
                case NetworkEventType.DisconnectEvent:
                    ReloadGame();
                    yield break;
                case NetworkEventType.Nothing:
                    // This is the only point where the loop gives control back to Unity, once per
                    // empty queue.
                    yield return null;
                    break;
            }

        }
    }

    /// <summary>
    /// Functional method for sending data packets to the server
    /// </summary>
    /// <param name="channel">Channel ID</param>
    /// <param name="packet">Enumerated packet to specify how to handle data</param>
    /// <param name="args">Different objects to be serialized and written onto packet</param>
    public void SendToServer(int channel, byte packet, params System.Object[] args)
    {
        //Do not attempt to send packets to server if there is no host or connection
        if (host < 0)
            return;
        // The wire layout is the packet byte followed by each argument in order, serialized by
        // WriteObject. Only writer.Position bytes, exactly what was just written, are sent.
        writer.SeekZero();
        writer.Write(packet);
        foreach (System.Object value in args)
        {
            WriteObject(value);
        }
        // A false return or a nonzero rError is treated as fatal: the title scene is reloaded.
        if (!NetworkTransport.Send(host, 1, channel, buffer, (int)writer.Position, out rError) || rError != 0)
        {
            Debug.Log("Sending Error: " + rError);

            ReloadGame();
        }

    }

    public System.Collections.IEnumerator ConnectLocalHostDelay()
    {
        // WaitForSecondsRealtime ignores Time.timeScale, so the three-second delay holds even
        // after Timescale packets have changed it.
        yield return new WaitForSecondsRealtime(3f);
        ConnectToServer(gameMan.localHost);
    }

}
