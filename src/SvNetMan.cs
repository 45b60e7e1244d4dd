using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
/*
ServerNetworking class with packet receiving and handling
*/
public class SvNetMan : NetMan
{
    /// <summary>
    /// Width of one grid cell (Sector) along x and z.
    /// </summary>
    public float sectorSize = 64;
    /// <summary>
    /// The most clients that can be connected at once; also reported to the master server.
    /// </summary>
    public byte maxPlayers = 32;
    /// <summary>
    /// The name the master server lists this server under.
    /// </summary>
    public string serverName = "Server";
    /// <summary>
    /// Seconds before a destroyed respawnable entity (a collected map item) comes back.
    /// </summary>
    public float respawnDelay = 60;

    [NonSerialized]
    public MultiDictionary<Transform, int, int, Sector> sectors = new MultiDictionary<Transform, int, int, Sector>();
    /// <summary>
    /// Sectors that may hold random-spawn entities with no player in range; CheckSectors
    /// despawns those entities.
    /// </summary>
    [NonSerialized]
    public HashSet<Sector> checkSectors = new HashSet<Sector>();
    [NonSerialized]
    public List<ShPlayer> missionPlayers = new List<ShPlayer>();
    [NonSerialized]
    public bool voting;
    [NonSerialized]
    public List<string> admins = new List<string>();
    [NonSerialized]
    public string serverInfoFile;
    [NonSerialized]
    public BinaryFormatter formatter = new BinaryFormatter();

    private string adminsFile;
    private string bansFile;
    private List<string> bannedIPs = new List<string>();
    private short lastID;
    // Connection id of the link to the master server; 0 while there is none.
    private int masterConnection;

    //Dictionary holding the packets handled before the sender has a player
    private Dictionary<byte, Action<NetworkReader>> handler = new Dictionary<byte, Action<NetworkReader>>();
    //Dictionary holding the packets handled by the sender's player
    private Dictionary<byte, Action<SvPlayer, NetworkReader>> playerHandler = new Dictionary<byte, Action<SvPlayer, NetworkReader>>();

    /// <summary>
    /// Dictionary.Add throws on a duplicate key, so this method must not run twice on the same
    /// instance. Every handler reads its fields in the order the client wrote them; C# evaluates
    /// the arguments left to right, and all of them before the call, so nothing is sent (which
    /// would overwrite the shared buffer) before the packet is read.
    /// </summary>
    protected override void UpdateHandlers() // Registers the server packet handlers
    {
        handler.Add(SvPacket.Register, Register);
        handler.Add(SvPacket.Login, Login);

        playerHandler.Add(SvPacket.SetWearable, (player, reader) => player.SvSetWearable(reader.ReadInt16()));
        playerHandler.Add(SvPacket.Fire, (player, reader) => player.SvFire());
        playerHandler.Add(SvPacket.TransferView, (player, reader) => player.SvTransferView(reader.ReadByte(), reader.ReadInt16(), reader.ReadInt32()));
        playerHandler.Add(SvPacket.TransferSearch, (player, reader) => player.SvTransferSearch(reader.ReadByte(), reader.ReadInt16(), reader.ReadInt32()));
        playerHandler.Add(SvPacket.TransferShop, (player, reader) => player.SvTransferShop(reader.ReadByte(), reader.ReadInt16(), reader.ReadInt32()));
        playerHandler.Add(SvPacket.TransferTrade, (player, reader) => player.SvTransferTrade(reader.ReadByte(), reader.ReadInt16(), reader.ReadInt32()));
        playerHandler.Add(SvPacket.View, (player, reader) => player.SvView(reader.ReadInt16()));
        playerHandler.Add(SvPacket.Rob, (player, reader) => player.SvRob(reader.ReadInt16()));
        playerHandler.Add(SvPacket.Collect, (player, reader) => player.SvCollect(reader.ReadInt16()));
        playerHandler.Add(SvPacket.StopInventory, (player, reader) => player.SvStopInventory());
        playerHandler.Add(SvPacket.Drop, (player, reader) => player.SvDrop());
        playerHandler.Add(SvPacket.TradeRequest, (player, reader) => player.SvTradeRequest(reader.ReadInt16()));
        playerHandler.Add(SvPacket.FinalizeTrade, (player, reader) => player.SvFinalizeTrade());
        playerHandler.Add(SvPacket.ConfirmTrade, (player, reader) => player.SvConfirmTrade());
        playerHandler.Add(SvPacket.GetItemValue, (player, reader) => player.SvGetItemValue(reader.ReadInt16()));
        playerHandler.Add(SvPacket.CheckHit, (player, reader) => player.SvCheckHit(reader.ReadQuaternion(), reader.ReadInt16(), reader.ReadByte(), reader.ReadInt32()));
        playerHandler.Add(SvPacket.Reload, (player, reader) => player.SvReload());
        playerHandler.Add(SvPacket.ExitVehicle, (player, reader) => player.SvExitVehicle());
        playerHandler.Add(SvPacket.Drive, (player, reader) => player.SvDrive(reader.ReadInt16()));
        playerHandler.Add(SvPacket.Passenger, (player, reader) => player.SvPassenger(reader.ReadInt16()));
        playerHandler.Add(SvPacket.SetVehicle, (player, reader) => player.SvSetVehicle(reader.ReadInt16(), reader.ReadByte()));
        playerHandler.Add(SvPacket.BuyEntity, (player, reader) => player.SvBuyVehicle(reader.ReadInt16()));
        playerHandler.Add(SvPacket.GetEntityValue, (player, reader) => player.SvGetEntityValue(reader.ReadInt16()));
        playerHandler.Add(SvPacket.StealVehicle, (player, reader) => player.SvStealVehicle(reader.ReadInt16()));
        playerHandler.Add(SvPacket.HandsUp, (player, reader) => player.SvHandsUp(reader.ReadInt16()));
        playerHandler.Add(SvPacket.ShowCrimes, (player, reader) => player.SvShowCrimes(reader.ReadInt16()));
        playerHandler.Add(SvPacket.Search, (player, reader) => player.SvSearch(reader.ReadInt16()));
        playerHandler.Add(SvPacket.Shop, (player, reader) => player.SvShop(reader.ReadInt16()));
        playerHandler.Add(SvPacket.GetJob, (player, reader) => player.SvGetJob(reader.ReadInt16()));
        playerHandler.Add(SvPacket.QuitJob, (player, reader) => player.SvQuitJob(reader.ReadInt16()));
        playerHandler.Add(SvPacket.Restrain, (player, reader) => player.SvRestrain(reader.ReadInt16()));
        playerHandler.Add(SvPacket.Unrestrain, (player, reader) => player.SvUnrestrain(reader.ReadInt16()));
        playerHandler.Add(SvPacket.Free, (player, reader) => player.SvFree(reader.ReadInt16()));
        playerHandler.Add(SvPacket.Ticket, (player, reader) => player.SvTicket(reader.ReadInt16()));
        playerHandler.Add(SvPacket.BombDoor, (player, reader) => player.SvBombDoor(reader.ReadInt16()));
        playerHandler.Add(SvPacket.UpdateInput, (player, reader) => player.SvUpdateInput(reader.ReadSByte(), reader.ReadSByte(), reader.ReadByte()));
        playerHandler.Add(SvPacket.UpdateMovable, (player, reader) => player.SvUpdateMovable(reader.ReadInt16(), reader.ReadVector3(), reader.ReadQuaternion()));
        playerHandler.Add(SvPacket.UpdateRotation, (player, reader) => player.SvUpdateRotation(reader.ReadQuaternion()));
        playerHandler.Add(SvPacket.Jump, (player, reader) => player.SvJump());
        playerHandler.Add(SvPacket.PlaceInCar, (player, reader) => player.SvPlaceInCar(reader.ReadInt16(), reader.ReadInt16()));
        playerHandler.Add(SvPacket.RemoveFromCar, (player, reader) => player.SvRemoveFromCar(reader.ReadInt16()));
        playerHandler.Add(SvPacket.PlaceInJail, (player, reader) => player.SvPlaceInJail(reader.ReadInt16()));
        playerHandler.Add(SvPacket.AccessATM, (player, reader) => player.SvAccessATM(reader.ReadInt16()));
        playerHandler.Add(SvPacket.Deposit, (player, reader) => player.SvDeposit(reader.ReadInt32()));
        playerHandler.Add(SvPacket.Withdraw, (player, reader) => player.SvWithdraw(reader.ReadInt32()));
        playerHandler.Add(SvPacket.LocalMessage, (player, reader) => player.SvLocalChatMessage(reader.ReadString()));
        playerHandler.Add(SvPacket.GlobalMessage, (player, reader) => player.SvGlobalChatMessage(reader.ReadString()));
        playerHandler.Add(SvPacket.Repair, (player, reader) => player.SvRepair(reader.ReadInt16()));
        playerHandler.Add(SvPacket.Process, (player, reader) => player.SvProcess(reader.ReadInt16()));
        playerHandler.Add(SvPacket.SetSiren, (player, reader) => player.SvSetSiren(reader.ReadBoolean()));
        playerHandler.Add(SvPacket.TrySetEquipable, (player, reader) => player.SvTrySetEquipable(reader.ReadInt16()));
        playerHandler.Add(SvPacket.KickPlayer, (player, reader) => player.SvKickPlayer(reader.ReadInt16()));
        playerHandler.Add(SvPacket.BanPlayer, (player, reader) => player.SvBanPlayer(reader.ReadInt16()));
        playerHandler.Add(SvPacket.Consume, (player, reader) => player.SvConsume(reader.ReadInt16()));
        playerHandler.Add(SvPacket.DrugTest, (player, reader) => player.SvDrugTest(reader.ReadInt16()));
        playerHandler.Add(SvPacket.Suicide, (player, reader) => player.SvSuicide());
        playerHandler.Add(SvPacket.Stance, (player, reader) => player.SvSetStance(reader.ReadByte()));
        playerHandler.Add(SvPacket.EnterPlace, (player, reader) => player.SvEnterPlace(reader.ReadInt16()));
        playerHandler.Add(SvPacket.ExitPlace, (player, reader) => player.SvExitPlace(reader.ReadInt16()));
        playerHandler.Add(SvPacket.VoiceChat, (player, reader) => player.SvVoiceChat(reader.ReadBytesAndSize()));
        playerHandler.Add(SvPacket.Timescale, (player, reader) => player.SvTimescale(reader.ReadSingle()));
        playerHandler.Add(SvPacket.StartVote, (player, reader) => player.SvStartVote(reader.ReadByte()));
        playerHandler.Add(SvPacket.VoteYes, (player, reader) => player.SvVoteYes());
    }

    /// <summary>
    /// Read order: version, username, password, then the skin as an index into
    /// gameMan.skinPrefabs. A new account starts at a random spawn point with random clothes of
    /// that skin.
    /// </summary>
    private void Register(NetworkReader reader)
    {
        string version = reader.ReadString();
        string username = reader.ReadString();
        string password = reader.ReadString();
        byte skinIndex = reader.ReadByte();

        if (version != gameMan.version || PlayerOnline(username))
        {
            FailPassword();
            return;
        }

        Transform spawn = gameMan.GetRandomSpawn();
        ShPlayer player = InstantiateEntity(gameMan.skinPrefabs[skinIndex], gameMan.spaces[0], spawn.position, spawn.rotation) as ShPlayer;
        player.username = username;

        // A save under this name means the name is taken by an account.
        if (player.svPlayer.SaveExists())
        {
            Destroy(player.gameObject);
            FailPassword();
            return;
        }

        player.svPlayer.connection = rConnection;
        // The account's password, which Save writes into every save of this player.
        player.svPlayer.password = password;
        player.PreInitialize(gameMan, NewID(), this);
        player.Initialize();
        SendPlayerCount();
    }

    /// <summary>
    /// Read order: version, username, password. The player comes back with the skin, position
    /// and state of its save.
    /// </summary>
    private void Login(NetworkReader reader)
    {
        string version = reader.ReadString();
        string username = reader.ReadString();
        string password = reader.ReadString();
        // The same path SvPlayer.GetSavePath gives for a player with this username.
        string path = Application.persistentDataPath + "/PlayerData/" + username + ".dat";

        if (version != gameMan.version || PlayerOnline(username) || !File.Exists(path))
        {
            FailPassword();
            return;
        }

        FileStream file = File.OpenRead(path);
        PlayerData playerData = (PlayerData)formatter.Deserialize(file);
        file.Close();

        if (playerData.password != password)
        {
            FailPassword();
            return;
        }

        // The saved rotation is the view's; the body stands upright, turned to its heading.
        ShPlayer player = InstantiateEntity(gameMan.entityMan.GetEntity(playerData.skinEntityIndex).gameObject, gameMan.spaces[0], playerData.position,
            Quaternion.Euler(0, playerData.rotation.eulerAngles.y, 0)) as ShPlayer;
        player.svPlayer.connection = rConnection;
        player.svPlayer.playerData = playerData;
        player.svPlayer.ApplyPrePlayerData();
        player.PreInitialize(gameMan, NewID(), this);
        player.Initialize();
        // After Initialize: it needs the ID and an active object, Spawn would clear the restored
        // offenses, and its packets queue behind the world the new client is sent.
        player.svPlayer.ApplyPostPlayerData();
        SendPlayerCount();
    }

    private void FailPassword()
    {
        SendToConnection(rConnection, Channel.Reliable, ClPacket.FailPassword);
    }

    private bool PlayerOnline(string username)
    {
        foreach (ShEntity entity in entities)
        {
            ShPlayer player = entity as ShPlayer;
            if (player && !player.svPlayer.IsServerside() && player.username == username)
                return true;
        }

        return false;
    }

    //-----------------------------------------------------------
    //Custom non-packet methods

    /// <summary>
    /// Runs last in GameMan.InitializeServer, once every initial entity is registered. The admin
    /// list (Admins.txt, one username a line), the ban list (Bans.txt, one address a line) and
    /// the text sent to each joining player (ServerInfo.txt) live in Application.persistentDataPath
    /// and are made there if missing.
    /// </summary>
    public void StartServerNetwork()
    {
        InitializeNetwork();
        // One connection more than the players, for the link to the master server.
        host = StartHost(maxPlayers + 1, gameMan.serverPort);

        Directory.CreateDirectory(Application.persistentDataPath);
        adminsFile = Application.persistentDataPath + "/Admins.txt";
        bansFile = Application.persistentDataPath + "/Bans.txt";
        serverInfoFile = Application.persistentDataPath + "/ServerInfo.txt";

        if (!File.Exists(adminsFile))
            File.WriteAllText(adminsFile, "");
        if (!File.Exists(bansFile))
            File.WriteAllText(bansFile, "");
        if (!File.Exists(serverInfoFile))
            File.WriteAllText(serverInfoFile, "Welcome to " + serverName);

        UpdateAdmins();
        bannedIPs = new List<string>(File.ReadAllLines(bansFile));

        // A singleplayer server is private, so it is not listed.
        if (!Environment.CommandLine.Contains(gameMan.singleplayerArgument))
        {
            masterConnection = NetworkTransport.Connect(host, gameMan.masterAddress, gameMan.masterPort, 0, out rError);
        }

        StartCoroutine(ServerLoop());
        StartCoroutine(CheckSectors());
    }

    IEnumerator ServerLoop()
    {
        while (host >= 0)
        {
            rData = NetworkTransport.ReceiveFromHost(host, out rConnection, out rChannel, buffer, buffer.Length, out rDataSize, out rError);
            if (rData == NetworkEventType.Nothing)
            {
                // Only the Nothing event yields, so all queued events are drained within a single
                // frame before waiting for the next one.
                yield return null;
            }
            else
            {
                // Each event is handled in a coroutine of its own, which runs to its end at once.
                // An exception in a handler is logged and ends only that one, so one bad packet
                // does not stop the loop.
                StartCoroutine(ServerEvent());
            }
        }
    }

    IEnumerator ServerEvent()
    {
        if (rError != 0)
        {
            Debug.Log("Receiving Error: " + rError);
            // A disconnect still has to be handled; any other event has nothing usable.
            if (rData != NetworkEventType.DisconnectEvent)
                yield break;
        }

        switch (rData)
        {
            case NetworkEventType.ConnectEvent:
                if (rConnection == masterConnection)
                {
                    SendToConnection(masterConnection, Channel.Reliable, MasterPacket.Info, serverName, maxPlayers);
                    SendPlayerCount();
                }
                else if (bannedIPs.Contains(GetAddress(rConnection)))
                {
                    NetworkTransport.Disconnect(host, rConnection, out rError);
                }
                // Otherwise the client is on its login menu and will send Login or Register.
                break;
            case NetworkEventType.DataEvent:
                // The reader is rewound to the start of the shared buffer; the first byte is the
                // packet id and the rest is the handler's payload.
                reader.SeekZero();
                byte packet = reader.ReadByte();
                Action<NetworkReader> action;
                Action<SvPlayer, NetworkReader> playerAction;
                if (handler.TryGetValue(packet, out action))
                {
                    action.Invoke(reader);
                }
                else if (playerHandler.TryGetValue(packet, out playerAction))
                {
                    // Packets from a connection without a player are dropped, like unknown ids.
                    ShPlayer player = FindByConnection<ShPlayer>(rConnection);
                    if (player)
                        playerAction.Invoke(player.svPlayer, reader);
                }
                break;
            case NetworkEventType.DisconnectEvent:
                if (rConnection == masterConnection)
                {
                    Debug.Log("Master server link closed");
                    masterConnection = 0;
                }
                else
                {
                    // Destroy saves the player, and through Disconnect tells the master the new
                    // count.
                    ShPlayer player = FindByConnection<ShPlayer>(rConnection);
                    if (player)
                        player.Destroy();
                }
                break;
        }
        yield break;
    }

    /// <summary>
    /// Functional method for sending data packets to one client (or the master server). Unlike
    /// SvEntity.SendToEntity it never holds a packet back.
    /// </summary>
    /// <param name="connection">Connection ID</param>
    /// <param name="channel">Channel ID</param>
    /// <param name="packet">Enumerated packet to specify how to handle data</param>
    /// <param name="args">Different objects to be serialized and written onto packet</param>
    public void SendToConnection(int connection, int channel, byte packet, params System.Object[] args)
    {
        //Do not attempt to send packets if there is no host
        if (host < 0)
            return;
        writer.SeekZero();
        writer.Write(packet);
        foreach (System.Object value in args)
        {
            WriteObject(value);
        }
        if (!NetworkTransport.Send(host, connection, channel, buffer, (int)writer.Position, out rError) || rError != 0)
        {
            // A failed send is only logged; the server carries on with its other clients.
            Debug.Log("Sending Error: " + rError);
        }
    }

    /// <summary>
    /// SvEntity.Destroy calls this for every entity; only a client's connection (above 0) is
    /// closed. That is the one place every leaving player passes, so the master hears the new
    /// player count from here.
    /// </summary>
    public void Disconnect(int connection)
    {
        if (connection > 0)
        {
            NetworkTransport.Disconnect(host, connection, out rError);
            SendPlayerCount();
        }
    }

    private void SendPlayerCount()
    {
        if (masterConnection == 0)
            return;

        byte count = 0;
        foreach (ShEntity entity in entities)
        {
            if (entity is ShPlayer && !entity.svEntity.IsServerside())
                count++;
        }

        SendToConnection(masterConnection, Channel.Reliable, MasterPacket.PlayerCount, count);
    }

    public Sector GetSector(Transform space, Vector3 position)
    {
        int x = Mathf.FloorToInt(position.x / sectorSize);
        int z = Mathf.FloorToInt(position.z / sectorSize);

        if (!sectors.ContainsKey(space, x, z))
        {
            sectors[space, x, z] = new Sector(space, x, z, checkSectors);
        }

        return sectors[space, x, z];
    }

    /// <summary>
    /// Every second, random-spawn entities centred in a sector of checkSectors that no player
    /// has in range are despawned, which frees their place in the waypoint pools.
    /// </summary>
    IEnumerator CheckSectors()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);

            List<Sector> check = new List<Sector>(checkSectors);
            checkSectors.Clear();

            foreach (Sector sector in check)
            {
                if (!sector.PlayerControlled())
                {
                    // Despawn takes the entity out of centered, so a copy is walked.
                    foreach (ShEntity entity in new List<ShEntity>(sector.centered))
                    {
                        if (entity.svEntity.randomSpawn)
                            entity.svEntity.Despawn();
                    }
                }
            }
        }
    }

    /// <summary>
    /// IDs start at 1, since 0 means no entity on the wire. After a wrap, IDs still in use are
    /// skipped.
    /// </summary>
    private short NewID()
    {
        do
        {
            lastID++;
            if (lastID <= 0)
                lastID = 1;
        }
        while (entities.Contains(lastID));

        return lastID;
    }

    private ShEntity InstantiateEntity(GameObject prefab, Transform parent, Vector3 position, Quaternion rotation)
    {
        GameObject clone = Instantiate(prefab, position, rotation);
        clone.transform.SetParent(parent, true);
        return clone.GetComponent<ShEntity>();
    }

    /// <summary>
    /// For entities placed in the scene, already flagged by GameMan.InitializeServer.
    /// </summary>
    public void AddExistingEntity(ShEntity entity)
    {
        entity.PreInitialize(gameMan, NewID(), this);
        entity.Initialize();
    }

    /// <summary>
    /// Creates and registers a new entity at once. The flags are set between PreInitialize and
    /// Initialize, because Initialize sends the creation data (which carries missionEntity) and
    /// reads respawnable.
    /// </summary>
    public ShEntity AddNewEntity(GameObject prefab, Transform parent, Vector3 position, Quaternion rotation, bool respawnable, bool missionEntity)
    {
        ShEntity entity = InstantiateEntity(prefab, parent, position, rotation);
        entity.PreInitialize(gameMan, NewID(), this);
        entity.svEntity.respawnable = respawnable;
        entity.missionEntity = missionEntity;
        entity.Initialize();
        return entity;
    }

    /// <summary>
    /// Runs on this manager, so the entity still comes even if the caller is gone by then.
    /// </summary>
    public void AddNewEntityDelayCaller(GameObject prefab, Transform parent, Vector3 position, Quaternion rotation, bool respawnable, bool missionEntity, float delay)
    {
        StartCoroutine(AddNewEntityDelay(prefab, parent, position, rotation, respawnable, missionEntity, delay));
    }

    IEnumerator AddNewEntityDelay(GameObject prefab, Transform parent, Vector3 position, Quaternion rotation, bool respawnable, bool missionEntity, float delay)
    {
        yield return new WaitForSeconds(delay);
        AddNewEntity(prefab, parent, position, rotation, respawnable, missionEntity);
    }

    /// <summary>
    /// One inactive entity for a waypoint group's pool; the group spawns it when needed.
    /// randomSpawn is set before Initialize so that Initialize leaves it inactive.
    /// </summary>
    public ShEntity AddRandomSpawn(GameObject prefab)
    {
        ShEntity entity = Instantiate(prefab, gameMan.spaces[0]).GetComponent<ShEntity>();
        entity.PreInitialize(gameMan, NewID(), this);
        entity.svEntity.randomSpawn = true;
        entity.Initialize();
        return entity;
    }

    /// <summary>
    /// A new copy of a destroyed respawnable entity comes back after respawnDelay where it first
    /// was. The values are taken now, since the entity's object is destroyed at the end of the
    /// frame.
    /// </summary>
    public void RespawnEntity(ShEntity entity)
    {
        SvEntity svEntity = entity.svEntity;
        Transform parent = svEntity.originalPlace ? svEntity.originalPlace.interior : gameMan.spaces[0];
        AddNewEntityDelayCaller(gameMan.entityMan.GetEntity(entity.index).gameObject, parent, svEntity.originalPosition, svEntity.originalRotation, true, false, respawnDelay);
    }

    /// <summary>
    /// SvPlayer.SvStartVote has already set gameMan.currentMission and starts this on its player;
    /// the vote itself runs on this manager, so it still ends if that player leaves.
    /// </summary>
    public IEnumerator StartVote()
    {
        StartCoroutine(Vote());
        yield break;
    }

    /// <summary>
    /// For gameMan.voteTime, players join missionPlayers with SvVoteYes. Then, if anyone voted,
    /// they are sent StartMission and the mission runs (gameMan.SetMission → RunMission);
    /// otherwise the mission is dropped so a new vote can start.
    /// </summary>
    IEnumerator Vote()
    {
        missionPlayers.Clear();
        voting = true;
        yield return new WaitForSeconds(gameMan.voteTime);
        voting = false;

        if (missionPlayers.Count > 0)
        {
            byte missionIndex = gameMan.currentMission.index;
            foreach (ShPlayer player in missionPlayers)
            {
                player.svPlayer.SendToSelf(Channel.Reliable, ClPacket.StartMission, missionIndex);
            }
            gameMan.SetMission(missionIndex);
        }
        else
        {
            gameMan.currentMission = null;
        }
    }

    /// <summary>
    /// Reads the admin list again, so it can be changed while the server runs.
    /// </summary>
    public void UpdateAdmins()
    {
        admins = new List<string>(File.ReadAllLines(adminsFile));
    }

    /// <summary>
    /// The address is refused from the next connect on, and kept in the ban list for later runs.
    /// </summary>
    public void AddBannedIP(string address)
    {
        bannedIPs.Add(address);
        File.AppendAllText(bansFile, address + Environment.NewLine);
    }
}
