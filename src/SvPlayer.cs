/*
 * Runs the server side of one player, either a connected client or a server-driven NPC, told apart
 * by the connection value. NPCs get a state machine from InitializeAI, which RunState ticks every
 * 0.1 seconds; SetState switches states, and ResetAI picks one from handcuff, jail, stop and
 * vehicle status, with waypoints, targets and paths feeding those states. The Sv methods answer
 * client requests: each one checks its inputs, changes the shared ShPlayer, then sends packets to
 * the owner, to nearby players or to everyone. Inventory views, shops and trades share
 * player.otherEntity and the inventory viewer lists. Crimes, arrests and jail run through
 * CommitCrime, the handcuffed state and JailTimer, and human players are saved to and restored
 * from a file per username.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.Networking;

public class SvPlayer : SvMovable
{
    /// <summary>
    /// The ShPlayer this server logic drives; nearly every method reads or changes it.
    /// </summary>
    [SerializeField] protected ShPlayer player;
    /// <summary>
    /// Written to the save file by Save and set back from it by ApplyPostPlayerData.
    /// </summary>
    [System.NonSerialized] public string password;
    /// <summary>
    /// Record last loaded or saved. Save reuses it, creating one only when null, and overwrites
    /// every field it writes.
    /// </summary>
    [System.NonSerialized] public PlayerData playerData;
    /// <summary>
    /// Player this one has asked to trade with. SvTradeRequest opens a trade once the other side's
    /// tradePlayer points back here, and SetOtherEntity clears it on both sides.
    /// </summary>
    protected ShPlayer tradePlayer;
    /// <summary>
    /// Template items for the police job. SvSetJob builds new items from them, so the counts set
    /// here are never changed by granting equipment.
    /// </summary>
    [SerializeField] protected ShInventoryItem[] policeItems;
    /// <summary>
    /// Granted when missing and worn, one by one, by SvSendToJail.
    /// </summary>
    [SerializeField] protected ShWearable[] jailClothes;
    /// <summary>
    /// True while JailTimer runs. It also sends ResetWaypointGroup and ResetAI toward the prison
    /// waypoints, and it is saved and restored.
    /// </summary>
    [System.NonSerialized] public bool jailed;
    /// <summary>
    /// Seconds of jail left, lowered by JailTimer in 1-second steps.
    /// </summary>
    [System.NonSerialized] public float jailTimeLeft;
    /// <summary>
    /// Set by the first side to confirm in SvConfirmTrade; the other side's confirmation then
    /// completes the trade and clears it.
    /// </summary>
    [System.NonSerialized] public bool tradeConfirmed;
    /// <summary>
    /// ATM money kept apart from inventory money. Only SvDeposit and SvWithdraw move it, and Save
    /// stores it.
    /// </summary>
    [System.NonSerialized] public int bankBalance;
    public UnityAction[] serverFunction;
    /// <summary>
    /// Starts as Connection.Serverside, the mark of an NPC, and Destroy sets it to 0 after the base
    /// teardown. GetConnection returns it for direct sends and ban lookups.
    /// </summary>
    [System.NonSerialized] public int connection = Connection.Serverside;
    /// <summary>
    /// Distance beyond which IsTargetInvalid drops the current target.
    /// </summary>
    float engageRange = 128;
    [System.NonSerialized] public float timeout;
    [System.NonSerialized] public BuyerType buyerType;
    [System.NonSerialized] public byte AIMoveMode;
    [System.NonSerialized] public State currentState;
    public State[] states;
    /// <summary>
    /// When set, SetInitialWearables takes one option index per wearable slot from here instead of
    /// rolling one at random.
    /// </summary>
    [System.NonSerialized] public byte[] wearableIndices;
    [System.NonSerialized] public ShVehicle targetVehicle;
    [System.NonSerialized] public ShPlayer targetPlayer;
    public SpawnType spawnType; //Describes what the player is doing when they spawn
    public bool stop; // I.E: traffic line stop
    [System.NonSerialized] public bool spawnedOnWaypoints; // Determines if they spawned on a waypoint transport
    [System.NonSerialized] public WaypointGroup waypoints;
    [System.NonSerialized] public WaypointNode nextWaypoint;
    [System.NonSerialized] public WaypointNode nextNextWaypoint;
    [System.NonSerialized] public float playerRadius;
    /// <summary>
    /// Turn rate for LookAt; each call turns by a tenth of it.
    /// </summary>
    float orientSpeed = 180;
    /// <summary>
    /// Within this distance TargetInRange counts the target as reachable without a raycast.
    /// </summary>
    [System.NonSerialized] public float pathfindRange = 5;
    /// <summary>
    /// Kept between 0.1 and 1 by DeltaAddiction. Each UpdateStats tick subtracts it from the
    /// Addiction stat.
    /// </summary>
    [System.NonSerialized] public float addictionRate;
    /// <summary>
    /// Last rounded-up value sent to the client for each stat index, so UpdateStat sends only when
    /// the whole number changes. It has four slots, so stat indexes must stay below 4.
    /// </summary>
    [System.NonSerialized] public float[] lastStats = new float[4];

    public override int GetConnection()
    {
        return connection;
    }

    public void SetAIMoveMode(byte moveMode)
    {
        AIMoveMode = moveMode;
    }

    /// <summary>
    /// Builds a fresh set of state objects for this NPC, sets the AI move mode to 1, caches the
    /// capsule radius and rolls a random buyer type that later drives trade requests and trade
    /// pricing.
    /// </summary>
    public void InitializeAI()
    {
        SetAIMoveMode(1);
        playerRadius = player.capsule.radius;

        // states array needs to match SvPlayer state constants
        states = new State[]{
            new State(),
            new UnstuckState(),
            new PullOverState(),
            new FreezeState(),
            new FleeState(),
            new ArrestedState(),
            new WaypointState(),
            new StopState(),
            new DriveState(),
            new AttackState(),
            new ChaseAttack(),
            new RobState(),
            new ChaseRob(),
            new WaitState()
        };
        // Each state is told its own position in the array; SetState looks states up by that same
        // index, so list order and index must agree.
        byte index = 0;
        foreach (State state in states)
        {
            state.Initialize(player, index);
            index++;
        }
        buyerType = player.gameMan.buyerTypes[Random.Range(0, player.gameMan.buyerTypes.Length)];
    }

    /// <summary>
    /// Ticks the current state every 0.1 seconds until death. currentState must already be set, for
    /// example by ResetAI, before this starts, or the first tick dereferences null.
    /// </summary>
    public IEnumerator RunState()
    {
        while (!player.IsDead())
        {
            currentState.UpdateState();
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Adds delta and clamps the result to 0..maxStat. NPCs stop there. For clients the value is
    /// rounded up and sent only when the rounded number changes: going from 50.3 to 50.1 both round
    /// to 51, so nothing is sent; dropping to 49.9 rounds to 50 and is sent.
    /// </summary>
    public void UpdateStat(byte index, float delta)
    {
        player.stats[index] = Mathf.Clamp(player.stats[index] + delta, 0, player.maxStat);
        if (!IsServerside())
        {
            float value = Mathf.Ceil(player.stats[index]);
            if (value != lastStats[index])
            {
                lastStats[index] = value;
                SendToSelf(Channel.Reliable, ClPacket.Stat, index, value);
            }
        }
    }

    /// <summary>
    /// Clamped to 0.1..1, so the rate never reaches zero. From 1, the -0.002 applied per
    /// UpdateStats tick takes 450 ticks (1350 seconds at 3 seconds each) to reach the 0.1 floor.
    /// </summary>
    public void DeltaAddiction(float delta)
    {
        addictionRate = Mathf.Clamp(addictionRate + delta, 0.1f, 1);
    }

    /// <summary>
    /// Drains the stats every 3 seconds while alive and starts the StatsDamage loop alongside it.
    /// Fast movement drains bladder and stomach faster; energy drains the same either way.
    /// </summary>
    public IEnumerator UpdateStats()
    {
        StartCoroutine(StatsDamage());
        while (!player.IsDead())
        {
            if (player.mode == MoveMode.Fast)
            {
                UpdateStat(ShPlayer.StatType.Energy, -0.2f);
                UpdateStat(ShPlayer.StatType.Bladder, -0.2f);
                UpdateStat(ShPlayer.StatType.Stomach, -0.3f);
            }
            else
            {
                UpdateStat(ShPlayer.StatType.Energy, -0.2f);
                UpdateStat(ShPlayer.StatType.Bladder, -0.15f);
                UpdateStat(ShPlayer.StatType.Stomach, -0.1f);
            }

            // The rate decays first, then the Addiction stat drops by the decayed rate.
            DeltaAddiction(-0.002f);
            UpdateStat(ShPlayer.StatType.Addiction, -addictionRate);
            yield return new WaitForSeconds(3);
        }
    }

    /// <summary>
    /// Every 5 seconds, deals 1 damage for each stat that sits exactly at 0; with stomach and
    /// energy both empty, that is 2 damage per tick. It passes no attacker and the first collider,
    /// so no crime or AI reaction follows.
    /// </summary>
    public IEnumerator StatsDamage()
    {
        while (!player.IsDead())
        {
            float totalDamage = 0;
            foreach (float stat in player.stats)
            {
                if (stat == 0)
                {
                    totalDamage += 1;
                }
            }
            if (totalDamage > 0)
            {
                Damage(DamageIndex.Null, totalDamage, null, player.colliders[0]);
            }
            yield return new WaitForSeconds(5);
        }
    }

    /// <summary>
    /// Picks vehicle waypoints whenever the player is in a vehicle, even when jailed; prison
    /// waypoints only on foot in jail; otherwise pedestrian waypoints.
    /// </summary>
    public void ResetWaypointGroup()
    {
        if (player.curVehicle)
        {
            SetWaypointGroup(player.gameMan.vehicleWaypoints);
        }
        else if (jailed)
        {
            SetWaypointGroup(player.gameMan.prisonWaypoints);
        }
        else
        {
            SetWaypointGroup(player.gameMan.playerWaypoints);
        }
    }

    /// <summary>
    /// Clears both targets and picks the state by priority: handcuffed, jailed, stopped, driving,
    /// passenger (the Null state), else the waypoint walk. Afterwards it tries to put hands back in
    /// place, which SvTrySetEquipable skips while handcuffed.
    /// </summary>
    public void ResetAI()
    {
        ResetWaypointGroup();
        targetPlayer = null;
        targetVehicle = null;
        if (player.IsHandcuffed())
        {
            SetState(StateIndex.Arrested);
        }
        else if (jailed)
        {
            SetState(StateIndex.Waypoint);
        }
        else if (stop)
        {
            SetState(StateIndex.Stop);
        }
        else if (player.IsDriving())
        {
            SetState(StateIndex.Drive);
        }
        else if (player.IsPassenger())
        {
            SetState(StateIndex.Null);
        }
        else
        {
            SetState(StateIndex.Waypoint);
        }
        SvTrySetEquipable(player.gameMan.hands.index);
    }

    /// <summary>
    /// Scans every entity centred in the nearby sectors and attacks the first player seen who has
    /// offenses and is not handcuffed; only one target is taken per scan.
    /// </summary>
    void TryFindCriminal()
    {
        foreach (Sector localSector in localSectors)
        {
            foreach (ShEntity other in localSector.centered)
            {
                if (other is ShPlayer criminal && !criminal.IsHandcuffed() && criminal.offenses.Count > 0 && CanSeeEntity(criminal))
                {
                    targetPlayer = criminal;
                    SetState(StateIndex.Attack);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Picks the first visible player who is on foot and not handcuffed, and switches to robbing
    /// them.
    /// </summary>
    void TryFindVictim()
    {
        foreach (Sector localSector in localSectors)
        {
            foreach (ShEntity other in localSector.centered)
            {
                if (other is ShPlayer victim && !victim.curVehicle && !victim.IsHandcuffed() && CanSeeEntity(victim))
                {
                    targetPlayer = victim;
                    SetState(StateIndex.Rob);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Police-only loop that runs while the player has a job. It waits 5 seconds first, then every
    /// 5 seconds looks for a criminal, but only when the NPC has no target and is not handcuffed
    /// itself.
    /// </summary>
    public IEnumerator CheckCriminals()
    {
        yield return new WaitForSeconds(5);
        while (player.hasJob && !player.IsDead())
        {
            if (!targetPlayer && !player.IsHandcuffed())
            {
                TryFindCriminal();
            }
            yield return new WaitForSeconds(5);
        }
    }

    /// <summary>
    /// Waits 10 seconds, then at random 15 to 60 second intervals tries to pick a victim, with a
    /// 50% chance each time, and only while in the waypoint state.
    /// </summary>
    public IEnumerator CheckVictims()
    {
        yield return new WaitForSeconds(10);
        while (!player.IsDead())
        {
            if (player.svPlayer.currentState != null && player.svPlayer.currentState.index == StateIndex.Waypoint && Random.value < 0.5f)
            {
                TryFindVictim();
            }
            yield return new WaitForSeconds(Random.Range(15f, 60f));
        }
    }

    /// <summary>
    /// Fills an empty slot, one still holding the null wearable for that type, with a matching
    /// wearable from the inventory. An occupied slot is left alone.
    /// </summary>
    public void TryWearables(WearableType type)
    {
        int index = (int)type;
        if (player.curWearables[index].index == player.gameMan.nullWearable[index].index)
        {
            //if player has an appropriate wearable, wear it
            if (player.playerInventory.GetWearable(type) is ShWearable wearable)
            {
                SvSetWearable(wearable.index);
            }
        }
    }

    /// <summary>
    /// Switches only if the new state's EnterTest passes; otherwise the current state keeps running
    /// untouched. The old state's ExitState always runs before the new EnterState, and re-entering
    /// the same index runs both on the same object.
    /// </summary>
    public void SetState(int index)
    {
        State newState = states[index];
        if (newState.EnterTest())
        {
            if (currentState != null)
            {
                currentState.ExitState();
            }
            currentState = newState;
            currentState.EnterState();
        }
    }

    /// <summary>
    /// True when there is no target, the target is inactive, dead or handcuffed, this NPC is
    /// handcuffed, or the target is farther than engageRange.
    /// </summary>
    public bool IsTargetInvalid()
    {
        return !targetPlayer || !targetPlayer.isActiveAndEnabled || targetPlayer.IsDead() || player.IsHandcuffed() || targetPlayer.IsHandcuffed() || Vector3.Distance(player.GetPosition(), targetPlayer.GetPosition()) > engageRange;
    }

    /// <summary>
    /// The waypoint is set before Spawn, so the spawned bot already has its next and following
    /// nodes; the vehicle and spawn type are kept for the states to read.
    /// </summary>
    public void SpawnBot(Vector3 position, Quaternion rotation, WaypointNode node, ShVehicle vehicle, SpawnType type)
    {
        SetOnWaypoint(node);
        targetVehicle = vehicle;
        spawnType = type;
        player.Spawn(position, rotation, null);
    }

    public void SetOnWaypoint(WaypointNode node)
    {
        SetNextWaypoint(node);
        spawnedOnWaypoints = true;
    }

    /// <summary>
    /// Keeps a two-node lookahead: the given node plus one random neighbour of it. The node must
    /// not be null.
    /// </summary>
    public void SetNextWaypoint(WaypointNode node)
    {
        nextWaypoint = node;
        nextNextWaypoint = nextWaypoint.GetRandomNeighbor();
    }

    /// <summary>
    /// Does nothing without a waypoint group or a controlled movable. Otherwise it scans every
    /// WaypointNode under the group's transform and targets the nearest one to the controlled
    /// movable; the group needs at least one node, because nodes[0] is the starting pick.
    /// </summary>
    public void SetClosestWaypoint()
    {
        if (waypoints == null)
        {
            return;
        }
        ShMovable movable = player.Controlled();
        if (!movable)
        {
            return;
        }
        Vector3 playerPosition = movable.GetPosition();
        WaypointNode[] nodes = waypoints.waypointT.GetComponentsInChildren<WaypointNode>();
        WaypointNode closestNode = nodes[0];
        foreach (WaypointNode node in nodes)
        {
            if (Vector3.Distance(playerPosition, node.t.position) < Vector3.Distance(playerPosition, closestNode.t.position))
            {
                closestNode = node;
            }
        }
        SetNextWaypoint(closestNode);
    }

    public void SetWaypointGroup(WaypointGroup group)
    {
        waypoints = group;
    }

    /// <summary>
    /// Police NPCs use handcuffs on targets with wanted level 1 or less when they have them; this
    /// branch reads targetPlayer, so a target must be set. Otherwise the pick starts as bare hands
    /// and is replaced by any weapon with ammo whose damage times burst size is greater than the
    /// current pick's damage.
    /// </summary>
    public short GetBestWeapon()
    {
        ShWeapon weapon = player.gameMan.hands;
        // use handcuffs if the target is only mildly wanted
        if (player.hasJob && targetPlayer.wantedLevel <= 1 && player.playerInventory.HasItem(player.gameMan.handcuffs.index))
        {
            return player.gameMan.handcuffs.index;
        }
        foreach (ShInventoryItem invItem in player.playerInventory.myItems.Values)
        {
            if (invItem.item is ShWeapon invWeapon && invWeapon.damage * invWeapon.burstSize > weapon.damage && player.playerInventory.HaveAmmo(invWeapon))
            {
                weapon = invWeapon;
            }
        }
        return weapon.index;
    }

    /// <summary>
    /// Crouch stance is set on entering a vehicle; the owner and nearby players get the seat
    /// change.
    /// </summary>
    public void SvEnterVehicle(ShVehicle vehicle, byte seat)
    {
        player.EnterVehicle(vehicle, seat);
        player.SetStance(StanceIndex.Crouch);
        SendToLocalAndSelf(Channel.Reliable, ClPacket.EnterVehicle, player.ID, vehicle.ID, seat);
    }

    /// <summary>
    /// Needs a usable in hand. When driving, the target counts as in range only if its active
    /// movable moves slower than 5 and lies within 25. On foot, it counts as in range within
    /// pathfindRange, or when a raycast toward the target, limited to the weapon's range or the
    /// distance, whichever is shorter, first hits a collider belonging to the target.
    /// </summary>
    public bool TargetInRange()
    {
        ShUsable equipable = player.curEquipable as ShUsable;
        if (!equipable)
        {
            return false;
        }
        if (player.IsDriving())
        {
            if (targetPlayer.ActiveMovable().positionRB.velocity.magnitude < 5 && Vector3.Distance(player.GetPosition(), targetPlayer.GetPosition()) < 25)
            {
                return true;
            }
            return false;
        }
        Vector3 pathVector = targetPlayer.GetOrigin() - player.GetOrigin();
        float distance = pathVector.magnitude;
        //Do raycast if path vector is greater than pathfindRange;
        if (distance <= pathfindRange || (Physics.Raycast(player.originT.position, pathVector, out RaycastHit hit, Mathf.Min(equipable.range, distance), -7) && hit.collider.GetComponentInParent<ShPlayer>() is ShPlayer hitPlayer && hitPlayer == targetPlayer))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Moves the lookahead one step: the following node becomes next, and a random neighbour of it
    /// becomes the new following node.
    /// </summary>
    public void GetNextWaypoint()
    {
        nextWaypoint = nextNextWaypoint;
        nextNextWaypoint = nextNextWaypoint.GetRandomNeighbor();
    }

    /// <summary>
    /// Snaps both the controlled movable's position and the destination onto the navmesh within 20
    /// units, using the group's area mask, and writes the path into that movable's navPath.
    /// cornerIndex starts at 1 because corner 0 of a NavMeshPath is the start point. With no
    /// controlled movable, the AI resets and false is returned.
    /// </summary>
    public bool GetPath(Vector3 destination)
    {
        ShMovable movable = player.Controlled();
        if (!movable)
        {
            ResetAI();
            return false;
        }
        if (NavMesh.SamplePosition(movable.GetPosition(), out NavMeshHit startHit, 20, waypoints.layerMask) && NavMesh.SamplePosition(destination, out NavMeshHit endHit, 20, waypoints.layerMask) && NavMesh.CalculatePath(startHit.position, endHit.position, waypoints.layerMask, movable.svMovable.navPath))
        {
            movable.svMovable.cornerIndex = 1;
            return true;
        }
        // On failure: an NPC with a target gives up and resets, a randomly spawned one despawns,
        // and any other is teleported straight to the destination with its original rotation.
        if (targetPlayer)
        {
            ResetAI();
        }
        else if (randomSpawn)
        {
            Despawn();
        }
        else
        {
            movable.SetTransform(destination, originalRotation, true);
        }
        return false;
    }

    /// <summary>
    /// Needs a waypoint group set; if SetClosestWaypoint returns early, nextWaypoint may be stale
    /// or null.
    /// </summary>
    public void GetPathToWaypoints()
    {
        SetClosestWaypoint();
        GetPath(nextWaypoint.t.position);
    }

    /// <summary>
    /// Measured from the player's position to the spawn origin and compared with the group's range,
    /// so a waypoint group must be set.
    /// </summary>
    public bool IsOffOrigin()
    {
        return Vector3.Distance(player.GetPosition(), originalPosition) > waypoints.range;
    }

    /// <summary>
    /// First moves the player back into the original place when it is in a different one, because a
    /// path cannot cross places; then it paths to the original position.
    /// </summary>
    public void ReturnToOrigin()
    {
        if (player.currentPlace != originalPlace)
        {
            player.Reset(originalPosition, originalRotation, originalPlace);
        }
        GetPath(originalPosition);
    }

    /// <summary>
    /// Sends a newly connected client the whole world. It sends time first, then holds outgoing
    /// packets, snapshots entity IDs so the set cannot change mid-loop, and adds entities last to
    /// first. Entities missing by the time of their turn, and mission entities, are skipped.
    /// </summary>
    IEnumerator SendServerData()
    {
        SendTime();
        holdPackets = true;
        short[] entityIDs = new short[netMan.entities.Count];
        int i = 0;
        foreach (ShEntity entity in netMan.entities)
        {
            entityIDs[i] = entity.ID;
            i++;
        }
        for (i = entityIDs.Length - 1; i >= 0; i--)
        {
            // Pauses 0.2 real seconds before every 64th index: with 130 entities it pauses before
            // sending indexes 128, 64 and 0.
            if (i % 64 == 0)
            {
                yield return new WaitForSecondsRealtime(0.2f);
            }
            ShEntity entity = netMan.FindByID(entityIDs[i]);
            if (entity != null)
            {
                object[] args = null;
                if (!entity.missionEntity)
                {
                    netMan.SendToConnection(GetConnection(), Channel.Reliable, ClPacket.AddEntity, entity.svEntity.InitializeParameters(ref args, false));
                }
            }
        }
        // The player's own entity goes last and is flagged as the player, followed by the server
        // info text and then the release of held packets.
        object[] playerArgs = null;
        netMan.SendToConnection(GetConnection(), Channel.Reliable, ClPacket.AddEntity, InitializeParameters(ref playerArgs, true));
        SendToSelf(Channel.Fragmented, ClPacket.ServerInfo, File.ReadAllText(netMan.serverInfoFile));
        ReleasePackets();
    }

    /// <summary>
    /// For real clients only, adding this player's entity also streams the world to it, run on the
    /// network manager rather than on this component.
    /// </summary>
    public override void AddEntityPacket()
    {
        base.AddEntityPacket();
        if (!IsServerside())
        {
            netMan.StartCoroutine(SendServerData());
        }
    }

    /// <summary>
    /// Rolls or reads one option per wearable slot. Each is added to the inventory first, then
    /// worn. When wearableIndices is set, it must have one entry per slot.
    /// </summary>
    public void SetInitialWearables()
    {
        int i = 0;
        foreach (ShPlayer.WearableOptions wearableOptions in player.wearableOptions)
        {
            int index;
            if (wearableIndices != null)
            {
                index = wearableIndices[i];
            }
            else
            {
                index = Random.Range(0, wearableOptions.options.Length);
            }
            short wearableIndex = player.wearableOptions[i].options[index].index;
            player.playerInventory.TransferItem(DeltaInv.AddToMe, wearableIndex, 1, true);
            SvSetWearable(wearableIndex);
            i++;
        }
    }

    /// <summary>
    /// Picks a name by ID modulo the list length: ID 23 with 10 names gives names[3], so IDs 3, 13
    /// and 23 share a name.
    /// </summary>
    void SetRandomUsername()
    {
        int index = player.ID % player.gameMan.names.Length;
        player.username = player.gameMan.names[index];
    }

    /// <summary>
    /// NPCs get their name before base.Initialize. Clients are checked against a freshly reloaded
    /// admin list by username instead.
    /// </summary>
    public override void Initialize()
    {
        if (IsServerside())
        {
            SetRandomUsername();
        }
        base.Initialize();

        if (!IsServerside())
        {
            netMan.UpdateAdmins();
            if (netMan.admins.Contains(player.username))
            {
                SvSetAdmin();
            }
        }
        else
        {
            InitializeAI();
        }

        // Both kinds of player then lose the name text, the animator and every joint, rigidbody
        // and collider under the skeleton root of the clPlayer.
        Destroy(player.clPlayer.textTransform.gameObject);
        Destroy(player.clPlayer.animator);
        Transform skeleton = player.clPlayer.skinnedMeshRenderer.rootBone;
        foreach (CharacterJoint joint in skeleton.GetComponentsInChildren<CharacterJoint>())
        {
            Destroy(joint);
        }
        foreach (Rigidbody body in skeleton.GetComponentsInChildren<Rigidbody>())
        {
            Destroy(body);
        }
        foreach (Collider bone in skeleton.GetComponentsInChildren<Collider>())
        {
            Destroy(bone);
        }
    }

    /// <summary>
    /// Drops the player from any mission, saves real clients, and releases ownership of every
    /// vehicle it owned. The connection is cleared only after the base teardown has used it.
    /// </summary>
    public override void Destroy()
    {
        netMan.missionPlayers.Remove(player);
        if (!IsServerside())
        {
            Save();
        }
        foreach (ShEntity other in netMan.entities)
        {
            if (other is ShVehicle vehicle && vehicle.owner == player)
            {
                vehicle.RemoveOwnership();
            }
        }
        base.Destroy();
        connection = 0;
    }

    /// <summary>
    /// After base.NewSector has run, the new sector is looked up again in the local sector table
    /// under the entity's parent. For real clients it then diffs the controlled entities: those
    /// only in the old sector are deactivated for this player, those only in the new one are
    /// activated. With no previous sector, everything in the new one is activated.
    /// </summary>
    protected override void NewSector(Sector newSector)
    {
        Sector prev = sector;
        base.NewSector(newSector);
        newSector = localSectors[entity.GetParent(), newSector.x, newSector.z];
        if (!IsServerside())
        {
            if (prev != null)
            {
                foreach (ShEntity prevControlled in prev.controlled)
                {
                    if (!newSector.controlled.Contains(prevControlled))
                    {
                        prevControlled.svEntity.SendDeactivateToOther(player);
                    }
                }
                foreach (ShEntity newControlled in newSector.controlled)
                {
                    if (!prev.controlled.Contains(newControlled))
                    {
                        newControlled.svEntity.SendActivateToOther(player);
                    }
                }
            }
            else
            {
                foreach (ShEntity newControlled in newSector.controlled)
                {
                    newControlled.svEntity.SendActivateToOther(player);
                }
            }
        }
    }

    /// <summary>
    /// Only for real clients outside any place. It respawns bots in the border ring of the local
    /// sector window; the max bounds are treated as exclusive, so the edge sectors are those at
    /// maxX-1 and maxZ-1.
    /// </summary>
    protected override void SameSector(Sector oldSector)
    {
        if (!IsServerside() && !player.currentPlace)
        {
            oldSector.GetSectorLimits(sectorRange, out int minX, out int maxX, out int minZ, out int maxZ);
            foreach (Sector localSector in localSectors)
            {
                if (localSector.x == minX || localSector.x == maxX - 1 || localSector.z == minZ || localSector.z == maxZ - 1)
                {
                    SpawnSector(localSector.x, localSector.z);
                }
            }
        }
    }

    /// <summary>
    /// Newly added sectors get bots only for real clients outside any place.
    /// </summary>
    protected override void OnAddedSector(int x, int z)
    {
        base.OnAddedSector(x, z);
        if (!IsServerside() && !player.currentPlace)
        {
            SpawnSector(x, z);
        }
    }

    /// <summary>
    /// Spawn odds grow with wanted level: 0.04 at level 0, up to 0.24 at the maximum; level 2 of 5
    /// gives 0.04 + 0.08 = 0.12. Pedestrians and vehicles share these odds and differ only in the
    /// last argument.
    /// </summary>
    public void SpawnSector(int x, int z)
    {
        float odds = 0.04f + 0.2f * player.wantedLevel / player.maxWantedLevel;
        entity.gameMan.playerWaypoints.SpawnRandom(x, z, odds, 0.1f);
        entity.gameMan.vehicleWaypoints.SpawnRandom(x, z, odds, 0);
    }

    /// <summary>
    /// Sends the time scale, world time and a network timestamp, which the client can use to sync
    /// clocks.
    /// </summary>
    public void SendTime()
    {
        SendToSelf(Channel.Reliable, ClPacket.UpdateTime, Time.timeScale, World.time, NetworkTransport.GetNetworkTimestamp());
    }

    /// <summary>
    /// Uses a 12-slot array so slots 7 to 11 hold the equipable, wearables, stance, vehicle ID (0
    /// when on foot) and seat. The lower slots are left to the base call, which runs after these
    /// are filled.
    /// </summary>
    protected override void ActivateParameters(ref object[] args)
    {
        if (args == null)
        {
            args = new object[12];
        }
        args[7] = player.curEquipable.index;
        args[8] = player.SerializeWearables();
        args[9] = player.GetStance();
        args[10] = player.curVehicle ? player.curVehicle.ID : (short)0;
        args[11] = player.seat;
        base.ActivateParameters(ref args);
    }

    /// <summary>
    /// Skips the change while handcuffed, so restraint items cannot be swapped out by AI resets.
    /// </summary>
    public void SvTrySetEquipable(short equipableIndex)
    {
        if (player.IsHandcuffed())
        {
            return;
        }
        SvSetEquipable(equipableIndex);
    }

    /// <summary>
    /// Sends only on a real change. When no equipable is set, the new one is always applied.
    /// </summary>
    public void SvSetEquipable(short equipableIndex)
    {
        if (!player.curEquipable || player.curEquipable.index != equipableIndex)
        {
            player.SetEquipable(equipableIndex);
            SendToLocalAndSelf(Channel.Reliable, ClPacket.SetEquipable, player.ID, equipableIndex);
        }
    }

    /// <summary>
    /// Called for an item that has left the inventory. A worn wearable with no copies left reverts
    /// its slot to that type's null wearable; an equipable that needs its item and has none left
    /// reverts to hands.
    /// </summary>
    public void CheckServerEquipment(short itemIndex)
    {
        if (player.gameMan.entityMan.GetEntity<ShWearable>(itemIndex) is ShWearable wearable)
        {
            if (player.curWearables[(int)wearable.type].index == itemIndex && player.playerInventory.MyItemCount(itemIndex) == 0) {
                SvSetWearable(player.gameMan.nullWearable[(int)wearable.type].index);
            }
        }
        else if (player.curEquipable.index == itemIndex && player.curEquipable.needItem && player.playerInventory.MyItemCount(player.curEquipable.index) == 0)
        {
            SvSetEquipable(player.gameMan.hands.index);
        }
    }

    public void SvSetWearable(short wearableIndex)
    {
        player.SetWearable(wearableIndex);
        SendToLocalAndSelf(Channel.Reliable, ClPacket.SetWearable, player.ID, wearableIndex);
    }

    public void SvFire()
    {
        if (!player.IsDead() && player.Fire())
        {
            SendToLocalPlayers(Channel.Unreliable, ClPacket.Fire, player.ID);
        }
    }

    /// <summary>
    /// Needs an open other entity; the transfer direction comes from deltaType.
    /// </summary>
    public void SvTransferView(byte deltaType, short itemIndex, int amount)
    {
        if (!player.otherEntity)
        {
            return;
        }
        player.playerInventory.TransferItem(deltaType, itemIndex, amount, true);
    }

    public void SvTransferSearch(byte deltaType, short itemIndex, int amount)
    {
        if (!player.otherEntity)
        {
            return;
        }
        player.playerInventory.TransferItem(deltaType, itemIndex, amount, true);
    }

    /// <summary>
    /// Refuses items the merchant does not trade in. Selling (MeToOther) prices each unit at a
    /// rising merchant stock with no markup; buying prices at a falling stock with markup. Selling
    /// 2 at stock 5 sums GetValue(5,false) and GetValue(6,false); buying 3 sums GetValue(5,true),
    /// (4,true) and (3,true).
    /// </summary>
    public void SvTransferShop(byte deltaType, short itemIndex, int amount)
    {
        if (!player.otherEntity)
        {
            return;
        }
        ShMerchantInventory merchantInventory = player.otherEntity.inventory as ShMerchantInventory;
        if (!merchantInventory || !merchantInventory.MerchantBuys(itemIndex))
        {
            SendToSelf(Channel.Unsequenced, ClPacket.GameMessage, "I dont want that!");
            return;
        }
        int sign;
        bool markup;
        ShEntity seller;
        ShEntity buyer;
        if (deltaType == DeltaInv.MeToOther)
        {
            sign = 1;
            markup = false;
            seller = player;
            buyer = merchantInventory.entity;
        }
        else
        {
            sign = -1;
            markup = true;
            seller = merchantInventory.entity;
            buyer = player;
        }
        int totalValue = 0;
        int myStock = merchantInventory.MyItemCount(itemIndex);
        for (int i = 0; i< amount; i++)
        {
            totalValue += buyer.entityMan.GetEntity<ShItem>(itemIndex).GetValue(myStock + sign * i, markup);
        }
        // The seller must hold the amount and the buyer must afford the total. Money then moves in
        // the direction opposite to the items, given by GetInverse.
        if (seller.inventory.MyItemCount(itemIndex) >= amount && buyer.inventory.MyMoneyCount() >= totalValue)
        {
            player.inventory.TransferItem(deltaType, itemIndex, amount, true);
            player.inventory.TransferMoney(player.playerInventory.GetInverse(deltaType), totalValue, true);
        }
        else
        {
            SendToSelf(Channel.Unsequenced, ClPacket.GameMessage, "Unable");
        }
    }

    /// <summary>
    /// Moves the item, then, against an NPC, re-prices the NPC's money offer. Only offered items
    /// that the NPC's buyer type accepts count, valued at the NPC's non-markup price.
    /// </summary>
    public void SvTransferTrade(byte deltaType, short itemIndex, int amount)
    {
        if (!player.otherEntity)
        {
            return;
        }
        ShPlayer other = player.otherEntity as ShPlayer;
        if (!other)
        {
            return;
        }
        player.playerInventory.TransferItem(deltaType, itemIndex, amount, true);
        if (other.svPlayer.IsServerside())
        {
            // Calculate money required to trade
            int value = 0;
            foreach (ShInventoryItem item in player.playerInventory.tradeItems.Values)
            {
                if (other.svPlayer.buyerType.type.IsInstanceOfType(item.item))
                {
                    value += item.count * other.playerInventory.GetTotalItemValue(item.item.index, false);
                }
            }
            // The NPC moves just enough cash to match: value 300 with 100 already offered and 150
            // in hand gives min(200, 150) = 150 moved into trade; value 50 against 100 offered
            // takes 50 back.
            int paymentRequired = value - other.playerInventory.TradeMoneyCount();
            paymentRequired = Mathf.Min(paymentRequired, other.playerInventory.MyMoneyCount());
            if (paymentRequired > 0)
            {
                other.playerInventory.TransferMoney(DeltaInv.MeToTrade, paymentRequired, true);
            }
            else if (paymentRequired < 0)
            {
                other.playerInventory.TransferMoney(DeltaInv.TradeToMe, -paymentRequired, true);
            }
        }
    }

    /// <summary>
    /// Only empty containers can be collected. Collecting a respawnable entity is an obstruction
    /// crime, and the entity is destroyed after being added as one item.
    /// </summary>
    public void SvCollect(short collectedID)
    {
        if (!(netMan.FindByID(collectedID) is ShEntity collected))
        {
            return;
        }
        if (collected.inventory && collected.inventory.myItems.Count > 0)
        {
            player.svPlayer.SendToSelf(Channel.Unsequenced, ClPacket.GameMessage, "Must be empty to collect");
            return;
        }
        player.playerInventory.TransferItem(DeltaInv.AddToMe, collected.index, 1, true);
        if (collected.svEntity.respawnable)
        {
            CommitCrime(CrimeIndex.Obstruction);
        }
        collected.Destroy();
    }

    /// <summary>
    /// Closes whatever inventory is open. A mutual player trade is cancelled on both sides; a
    /// one-way view removes this viewer and, when no viewers remain, closes the owner's menu and
    /// clears trade items. Non-player containers just drop this viewer.
    /// </summary>
    public void SvStopInventory()
    {
        if (player.otherEntity is ShPlayer other)
        {
            if (IsTrading())
            {
                other.svPlayer.SendToSelf(Channel.Reliable, ClPacket.FinishTrade, false);
                other.FinishTrade(false);
                player.FinishTrade(false);
            }
            else
            {
                other.playerInventory.RemoveViewer(player);
                if (other.playerInventory.viewers.Count == 0)
                {
                    other.svPlayer.SendToSelf(Channel.Reliable, ClPacket.DestroyMenu);
                }
                player.playerInventory.tradeItems.Clear();
                other.playerInventory.tradeItems.Clear();
                player.otherEntity = null;
            }
            // An NPC that no one is viewing any more goes back to its normal AI.
            if (other.svPlayer.IsServerside() && other.playerInventory.viewers.Count == 0)
            {
                other.svPlayer.ResetAI();
            }
        }
        else if (player.otherEntity)
        {
            player.otherEntity.inventory.RemoveViewer(player);
            player.otherEntity = null;
        }
        else if (player.playerInventory.viewers.Count > 0)
        {
            foreach (ShPlayer viewer in player.playerInventory.viewers)
            {
                if (viewer.hasJob)
                {
                    // commit theft if they were caught by a police officer
                    CommitCrime(CrimeIndex.GrandLarceny);
                    break;
                }
            }
        }
        // Every case ends with no viewers and no trade items on this player.
        player.playerInventory.ClearAllViewers();
        player.playerInventory.tradeItems.Clear();
    }

    /// <summary>
    /// Refused while anything is open or anyone is viewing. Otherwise it spawns a random briefcase
    /// at the player and opens it as the viewed entity so items can be moved into it.
    /// </summary>
    public void SvDrop()
    {
        if (player.otherEntity || player.playerInventory.viewers.Count > 0)
        {
            return;
        }
        ShEntity briefcase = netMan.AddNewEntity(player.gameMan.GetRandomBriefcase(), player.GetParent(), player.GetPosition(), player.GetPositionT().rotation, false, false);
        player.otherEntity = briefcase;
        briefcase.inventory.viewers.Add(player);
        SendToSelf(Channel.Fragmented, ClPacket.View, briefcase.ID, briefcase.inventory.SerializeMyItems());
    }

    /// <summary>
    /// Links the two players to each other and clears both pending requests, so a finished request
    /// cannot reopen a trade.
    /// </summary>
    void SetOtherEntity(ShPlayer otherPlayer)
    {
        tradePlayer = null;
        otherPlayer.svPlayer.tradePlayer = null;
        player.otherEntity = otherPlayer;
        otherPlayer.otherEntity = player;
    }

    /// <summary>
    /// Always records the request first. NPCs refuse while they have a target and report busy while
    /// something is open. Otherwise the player gets the buyer's message, and the trade opens only
    /// if the buyer type names an item type, with the NPC's AI held in the Null state. Between
    /// humans the trade opens only when the other has already asked this player; if not, the other
    /// is just told.
    /// </summary>
    public void SvTradeRequest(short otherID)
    {
        if (!(netMan.FindByID(otherID) is ShPlayer otherPlayer) || otherPlayer.IsDead())
        {
            return;
        }
        tradePlayer = otherPlayer;
        if (otherPlayer.svPlayer.IsServerside())
        {
            if (otherPlayer.svPlayer.targetPlayer) // NPC are in a state of chasing or attacking
            {
                return;
            }
            if (otherPlayer.otherEntity) // probably in trade or searching a criminal (or being searched)
            {
                SendToSelf(Channel.Unsequenced, ClPacket.GameMessage, "Player is occupied");
                return;
            }
            SendToSelf(Channel.Unsequenced, ClPacket.GameMessage, otherPlayer.svPlayer.buyerType.buyMessage);
            if (otherPlayer.svPlayer.buyerType.type != null)
            {
                SetOtherEntity(otherPlayer);
                otherPlayer.svPlayer.SetState(StateIndex.Null);
                SendToSelf(Channel.Reliable, ClPacket.ShowTradeInventory, otherPlayer.ID);
            }
        }
        else if (otherPlayer.svPlayer.tradePlayer == player)
        {
            SetOtherEntity(otherPlayer);
            SendToSelf(Channel.Reliable, ClPacket.ShowTradeInventory, otherPlayer.ID);
            otherPlayer.svPlayer.SendToSelf(Channel.Reliable, ClPacket.ShowTradeInventory, player.ID);
        }
        else
        {
            SendToEntity(otherPlayer, Channel.Unsequenced, ClPacket.GameMessage, player.username + " wants to trade");
        }
    }

    /// <summary>
    /// Ignored if either side is already locked. Against an NPC the trade completes at once and the
    /// NPC's AI resets; between humans it only locks this side and tells both clients.
    /// </summary>
    public void SvFinalizeTrade()
    {
        ShPlayer other = player.otherEntity as ShPlayer;
        if (!other || player.lockedTrade || other.lockedTrade)
        {
            return;
        }

        // Cannot get to this point in trade unless AI has enough items
        if (other.svPlayer.IsServerside())
        {
            SendToSelf(Channel.Reliable, ClPacket.FinishTrade, true);
            other.svPlayer.ResetAI();
            other.FinishTrade(true);
            player.FinishTrade(true);
            return;
        }
        player.lockedTrade = true;
        SendToSelf(Channel.Reliable, ClPacket.SelfFinalized);
        SendToEntity(other, Channel.Reliable, ClPacket.OtherFinalized);
    }

    /// <summary>
    /// The first side to confirm only sets its flag and tells the other side; when the other side's
    /// flag is already set, both clients finish, both players finish and the other's flag is
    /// cleared.
    /// </summary>
    public void SvConfirmTrade()
    {
        ShPlayer other = player.otherEntity as ShPlayer;
        if (!other)
        {
            return;
        }
        if (other.svPlayer.tradeConfirmed)
        {
            // Finish trade if they both agree
            other.svPlayer.tradeConfirmed = false;
            SendToSelf(Channel.Reliable, ClPacket.FinishTrade, true);
            other.svPlayer.SendToSelf(Channel.Reliable, ClPacket.FinishTrade, true);
            player.FinishTrade(true);
            other.FinishTrade(true);
            return;
        }
        tradeConfirmed = true;
        other.svPlayer.SendToSelf(Channel.Reliable, ClPacket.OtherConfirmed);
    }

    /// <summary>
    /// Reports the other player's non-markup price for the item.
    /// </summary>
    public void SvGetItemValue(short itemIndex)
    {
        ShPlayer other = player.otherEntity as ShPlayer;
        if (!other || other.IsDead())
        {
            return;
        }
        SendToSelf(Channel.Unsequenced, ClPacket.GameMessage, "$" + other.playerInventory.GetMyItemValue(itemIndex, false).ToString());
    }

    /// <summary>
    /// Aims the player along the given direction and sets the burst index before the hit check.
    /// Effects apply only when the hit collider belongs to a movable.
    /// </summary>
    void PerformHit(Quaternion direction, ShHitscan currentHitscan, byte burst)
    {
        player.SetRotation(direction);
        currentHitscan.currentBurst = burst;
        if (currentHitscan.HitCheck(out RaycastHit hit))
        {
            ShMovable otherMovable = hit.collider.GetComponentInParent<ShMovable>();
            if (otherMovable)
            {
                currentHitscan.HitEffect(otherMovable, player, hit.collider);
            }
        }
    }

    /// <summary>
    /// Lag compensation: when the hit movable is the shooter's own, the hit is just replayed.
    /// Otherwise the target is rewound to its recorded state at now minus round trip minus one send
    /// interval, for example 0.1 + 0.05 = 0.15 seconds back with a 100 ms round trip at 20 sends
    /// per second. The hit is tested there, then the current state is restored.
    /// </summary>
    public void SvCheckHit(Quaternion direction, short hitID, byte burst, int timestamp)
    {
        ShMovable movable = netMan.FindByID<ShMovable>(hitID);
        if (!movable)
        {
            return;
        }
        ShHitscan hitscan = player.curEquipable as ShHitscan;
        if (!hitscan)
        {
            return;
        }
        ShPlayer hitPlayer = movable as ShPlayer;
        movable = movable.ActiveMovable();
        if (movable == this.player.ActiveMovable())
        {
            // Hit Scenario: attacker hits himself with his client-side physics
            // Server simply performs provided actions
            PerformHit(direction, hitscan, burst);
            return;
        }
        byte error;
        float rtt = NetworkTransport.GetRemoteDelayTimeMS(netMan.host, GetConnection(), timestamp, out error) * 0.001f;
        float playerTime = Time.time - rtt - 1f / Network.sendRate;
        if (movable.svMovable.GetPastState(playerTime, out Vector3 position, out Quaternion rotation, out byte stance))
        {
            //Create snapshot of player's current state
            Vector3 prevPosition = movable.GetPosition();
            Quaternion prevRotation = movable.GetRotation();
            byte prevStance = movable.GetStance();
            // Simulate old movable state
            movable.SetPosition(position);
            movable.SetRotation(rotation);
            if (hitPlayer)
            {
                // A player inside a vehicle is re-seated to follow the moved vehicle, and the
                // stance swap changes colliders at once so the hit test sees the past shape.
                if (hitPlayer.curVehicle)
                {
                    hitPlayer.SetToVehicle();
                }
                // Immediately switch colliders
                hitPlayer.SetStance(stance);
            }
            // Perform desired action using the movable's true state
            PerformHit(direction, hitscan, burst);
            //Restore original state                
            movable.SetPosition(prevPosition);
            movable.SetRotation(prevRotation);
            if (hitPlayer)
            {
                if (hitPlayer.curVehicle)
                {
                    hitPlayer.SetToVehicle();
                }
                // Don't restore stance if it's still the same OR currently being set to something else (player is standing up or crouching)
                if (stance == hitPlayer.GetStance())
                {
                    hitPlayer.SetStance(prevStance);
                }
            }
        }
    }

    /// <summary>
    /// Works only on a destroyed vehicle and costs one toolkit.
    /// </summary>
    public void SvRepair(short vehicleID)
    {
        if (netMan.FindByID(vehicleID) is ShVehicle vehicle && vehicle.IsDead() && player.playerInventory.MyItemCount(player.gameMan.toolkit.index) > 0)
        {
            vehicle.Repair();
            vehicle.svVehicle.SendToLocalPlayers(Channel.Reliable, ClPacket.Repair, vehicle.ID);
            player.playerInventory.TransferItem(DeltaInv.RemoveFromMe, player.gameMan.toolkit.index, 1, true);
        }
    }

    /// <summary>
    /// A hit on the second collider doubles the damage; armor then removes up to half, scaled by
    /// armor over maxStat, so full armor turns a doubled 20 (40) into 20.
    /// </summary>
    public override void Damage(DamageIndex type, float amount, ShPlayer attacker, Collider collider)
    {
        if (collider == player.colliders[1])
        {
            amount *= 2;
        }
        amount -= amount * (player.armorLevel / player.maxStat * 0.5f);
        base.Damage(type, amount, attacker, collider);
        // A kill of an offense-free victim by someone else is murder, announced to all others only
        // when both are real players. Dead victims skip the fall, retaliation and assault steps
        // below.
        if (player.IsDead())
        {
            if (attacker && attacker != player && player.offenses.Count == 0)
            {
                attacker.svPlayer.CommitCrime(CrimeIndex.Murder);
                if (attacker.IsRealPlayer() && player.IsRealPlayer())
                {
                    attacker.svPlayer.SendToAllOthers(Channel.Reliable, ClPacket.Murder, attacker.ID, player.ID);
                }
            }
            return;
        }
        // The damage type's fall chance may knock a player whose stance is settable into ragdoll,
        // followed by timed recovery.
        if (player.stance.setable && Random.value < player.gameMan.damageTypes[(int)type].fallChance)
        {
            SvForceStance(StanceIndex.Ragdoll);
            StartCoroutine(RecoverDelay());
        }
        // NPCs turn on whoever hurt them. Hurting an offense-free victim is armed assault if the
        // attacker holds a gun, plain assault otherwise.
        if (IsServerside() && attacker)
        {
            //Begin attack on attacker if attacked
            targetPlayer = attacker;
            SetState(StateIndex.Attack);
        }
        if (attacker && attacker != player && player.offenses.Count == 0)
        {
            if (attacker.curEquipable is ShGun)
            {
                attacker.svPlayer.CommitCrime(CrimeIndex.ArmedAssault);
            }
            else
            {
                attacker.svPlayer.CommitCrime(CrimeIndex.Assault);
            }
        }
    }

    /// <summary>
    /// Ragdoll for 1 second, recovering for 2, then standing. Each phase checks every frame and
    /// stops if the player dies or the stance was changed elsewhere, so an outside stance change is
    /// never overridden.
    /// </summary>
    IEnumerator RecoverDelay()
    {
        float endTime = Time.time + 1f;
        while (Time.time < endTime)
        {
            yield return null;
            if (player.IsDead() || player.GetStance() != StanceIndex.Ragdoll)
            {
                yield break;
            }
        }
        SvForceStance(StanceIndex.Recovering);
        endTime = Time.time + 2f;
        while (Time.time < endTime)
        {
            yield return null;
            if (player.IsDead() || player.GetStance() != StanceIndex.Recovering)
            {
                yield break;
            }
        }
        SvForceStance(StanceIndex.Stand);
    }

    /// <summary>
    /// Commits a crime based on the passed index
    /// </summary>
    public void CommitCrime(byte crimeIndex)
    {
        // The same crime committed again before repeatDelay has passed since the last one is
        // ignored. With timeLimit 300 and 290 left, elapsed is 10; with a repeatDelay of 30 it is
        // dropped.
        CrimeType crimeType;
        foreach (ShOffense offense in player.offenses)
        {
            crimeType = offense.GetCrime();
            if (crimeType.index == crimeIndex && offense.GetCrime().timeLimit - offense.GetTimeLeft() < crimeType.repeatDelay)
            {
                // Guard duration of crime to prevent repetition of offense (such as theft)
                return;
            }
        }

        crimeType = player.gameMan.GetCrime(crimeIndex);
        // Police ignore minor crimes; serious ones cost them the job and then go through the
        // normal witness check.
        if (player.hasJob)
        {
            if (crimeType.serious)
            {
                //Only seriously arrestable crimes will cause quit of job
                player.hasJob = false;
                SendToSelf(Channel.Reliable, ClPacket.LoseJob);
            }
            else
            {
                return;
            }
        }
        // Records the crime if any other player in the local sectors can see this one, only police
        // witnesses for police-witnessed crimes, and unconditionally for any other witness type.
        if (crimeType.witness == CrimeWitness.Any)
        {
            foreach (Sector localSector in localSectors)
            {
                foreach (ShEntity other in localSector.centered)
                {
                    if (other != player && other is ShPlayer witness && witness.svPlayer.CanSeeEntity(player))
                    {
                        SvAddCrime(crimeIndex);
                        return;
                    }
                }
            }
        }
        else if (crimeType.witness == CrimeWitness.Police)
        {
            foreach (Sector localSector in localSectors)
            {
                foreach (ShEntity other in localSector.centered)
                {
                    if (other != player && other is ShPlayer witness && witness.hasJob && witness.svPlayer.CanSeeEntity(player))
                    {
                        SvAddCrime(crimeIndex);
                        return;
                    }
                }
            }
        }
        else
        {
            SvAddCrime(crimeIndex);
        }
    }

    /// <summary>
    /// Both overloads record the crime and tell the owner; the second also sets the time left.
    /// </summary>
    public void SvAddCrime(byte crimeIndex)
    {
        player.AddCrime(crimeIndex);
        SendToSelf(Channel.Reliable, ClPacket.AddCrime, crimeIndex);
    }

    public void SvAddCrime(byte crimeIndex, float timeLeft)
    {
        player.AddCrime(crimeIndex, timeLeft);
        SendToSelf(Channel.Reliable, ClPacket.AddCrime, crimeIndex);
    }

    /// <summary>
    /// Needs a gun that can reload; nearby players are told to play the reload.
    /// </summary>
    public void SvReload()
    {
        ShGun gun = player.curEquipable as ShGun;
        if (!gun || !gun.CanReload())
        {
            return;
        }
        gun.ReloadStart();
        SendToLocalPlayers(Channel.Reliable, ClPacket.Reload, player.ID);
    }

    /// <summary>
    /// NPCs pick new waypoints after leaving a vehicle. Clients receive a hard update of the
    /// vehicle's transform, so their copy matches the server.
    /// </summary>
    public void SvExitVehicle()
    {
        if (player.curVehicle)
        {
            ShVehicle vehicle = player.curVehicle;
            player.ExitVehicle();
            player.SetStance(StanceIndex.Stand);
            SendToLocalAndSelf(Channel.Reliable, ClPacket.ExitVehicle, player.ID);
            if (IsServerside())
            {
                ResetWaypointGroup();
            }
            else
            {
                SendToSelf(Channel.Reliable, ClPacket.UpdateHard, vehicle.ID, vehicle.GetPosition(), vehicle.GetRotation());
            }
        }
    }

    /// <summary>
    /// Accepts the client's transform for the movable it controls if it is within 10 units of the
    /// server's; a larger jump is refused, and the client is hard-placed back at the server's
    /// transform.
    /// </summary>
    public void SvUpdateMovable(short movableID, Vector3 position, Quaternion rotation)
    {
        ShMovable movable = player.Controlled();
        if (movable && movable.ID == movableID)
        {
            if (Vector3.Distance(movable.GetPosition(), position) < 10)
            {
                movable.SetTransform(position, rotation, false);
            }
            else
            {
                movable.svMovable.PlaceHard(movable.GetPositionT());
            }
        }
    }

    public void SvUpdateRotation(Quaternion rotation)
    {
        player.SetRotation(rotation);
    }

    /// <summary>
    /// Only on foot and grounded.
    /// </summary>
    public void SvJump()
    {
        if (!player.curVehicle && player.Grounded())
        {
            player.Jump();
            SendToLocalPlayers(Channel.Reliable, ClPacket.Jump, player.ID);
        }
    }

    /// <summary>
    /// Both the current stance and the requested one must be settable. The sent value is read back
    /// after setting.
    /// </summary>
    public void SvSetStance(byte stance)
    {
        if (player.stance.setable && player.stances[stance].setable)
        {
            player.SetStance(stance);
            SendToLocalPlayers(Channel.Reliable, ClPacket.Stance, player.ID, player.GetStance());
        }
    }

    /// <summary>
    /// Skips the settable checks and, unlike SvSetStance, also tells the owner, so the client
    /// follows a forced ragdoll or recovery.
    /// </summary>
    public void SvForceStance(byte stance)
    {
        player.SetStance(stance);
        SendToLocalAndSelf(Channel.Reliable, ClPacket.Stance, player.ID, player.GetStance());
    }

    /// <summary>
    /// Raw input is applied to whatever the player controls, on foot or driving.
    /// </summary>
    public void SvUpdateInput(sbyte forward, sbyte sideways, byte mode)
    {
        ShMovable movable = player.Controlled();
        if (movable)
        {
            movable.forwardInput = forward;
            movable.sidewaysInput = sideways;
            movable.mode = mode;
        }
    }

    /// <summary>
    /// Requires an empty driver seat within 16 units. SvPassenger has no distance check and takes
    /// whichever passenger seat EmptyPassenger returns.
    /// </summary>
    public void SvDrive(short vehicleID)
    {
        if (player.IsDead())
        {
            return;
        }
        if (netMan.FindByID(vehicleID) is ShVehicle vehicle && !player.curVehicle && vehicle && !vehicle.GetDriver() && Vector3.Distance(vehicle.GetPosition(), player.GetPosition()) < 16)
        {
            SvEnterVehicle(vehicle, Seat.Driver);
        }
    }

    public void SvPassenger(short vehicleID)
    {
        if (player.IsDead())
        {
            return;
        }
        if (netMan.FindByID(vehicleID) is ShVehicle vehicle && !player.curVehicle && vehicle && vehicle.EmptyPassenger(out byte seat))
        {
            SvEnterVehicle(vehicle, seat);
        }
    }

    /// <summary>
    /// Only the owner may set the vehicle's state.
    /// </summary>
    public void SvSetVehicle(short vehicleID, byte state)
    {
        if (!(netMan.FindByID(vehicleID) is ShVehicle vehicle) || vehicle.owner != player)
        {
            return;
        }
        vehicle.state = state;
        vehicle.svVehicle.SendToLocalPlayers(Channel.Reliable, ClPacket.VehicleState, vehicleID, vehicle.state);
    }

    /// <summary>
    /// Charges the full vehicle value from inventory money or reports a shortfall.
    /// </summary>
    bool BuyVehicle(ShVehicle vehicle)
    {
        if (player.playerInventory.MyMoneyCount() >= vehicle.value)
        {
            player.playerInventory.TransferMoney(DeltaInv.RemoveFromMe, vehicle.value, true);
            return true;
        }
        SendToSelf(Channel.Unsequenced, ClPacket.GameMessage, "Not enough funds");
        return false;
    }

    public void SvSetPlace(short placeID)
    {
        player.EnterPlace(netMan.FindByID<ShPlace>(placeID));
        SendToSelf(Channel.Reliable, ClPacket.EnterPlace, placeID);
    }

    /// <summary>
    /// Refuses while in a vehicle. A keyed portal uses up one key from the inventory on every pass.
    /// </summary>
    bool CanAccessPortal(short portalID)
    {
        if (player.curVehicle)
        {
            return false;
        }
        if (netMan.FindByID<ShPortal>(portalID) is ShPortal portal)
        {
            if (portal.svPortal.key)
            {
                if (player.inventory.HasItem(portal.svPortal.key.index))
                {
                    player.inventory.TransferItem(DeltaInv.RemoveFromMe, portal.svPortal.key.index, 1, true);
                    return true;
                }
                SendToSelf(Channel.Unsequenced, ClPacket.GameMessage, "Need Prison Key from Guard");
                return false;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// The place ID doubles as the portal ID. After entering, the player is hard-placed at the
    /// spawn point of the linked side.
    /// </summary>
    public void SvEnterPlace(short placeID)
    {
        if (CanAccessPortal(placeID))
        {
            SvSetPlace(placeID);
            PlaceHard(player.currentPlace.svPlace.other.spawnPoint);
        }
    }

    /// <summary>
    /// The player is moved to the far side's spawn point before the exit is applied and the client
    /// is told.
    /// </summary>
    public void SvExitPlace(short exitID)
    {
        if (CanAccessPortal(exitID))
        {
            ShExit exit = netMan.FindByID<ShExit>(exitID);
            PlaceHard(exit.svPortal.other.spawnPoint);
            SendToSelf(Channel.Reliable, ClPacket.ExitPlace);
            player.ExitPlace();
        }
    }

    public void SvBuyVehicle(short vehicleID)
    {

        if (netMan.FindByID(vehicleID) is ShVehicle vehicle && BuyVehicle(vehicle))
        {
            vehicle.svVehicle.SvSetOwner(player);
        }
    }

    public void SvGetEntityValue(short entityID)
    {
        ShEntity concerned = netMan.FindByID(entityID);
        SendToSelf(Channel.Unsequenced, ClPacket.GameMessage, "$" + concerned.value.ToString());
    }

    /// <summary>
    /// Magically Opens and Starts Vehicle via Lockpick
    /// </summary>
    public void SvStealVehicle(short vehicleID)
    {
        if (player.IsDead())
        {
            return;
        }
        if (netMan.FindByID(vehicleID) is ShVehicle vehicle && !player.curVehicle && vehicle && !vehicle.GetDriver() && Vector3.Distance(vehicle.GetPosition(), player.GetPosition()) < 16 && player.playerInventory.MyItemCount(player.gameMan.lockpick.index) > 0)
        {
            player.playerInventory.TransferItem(DeltaInv.RemoveFromMe, player.gameMan.lockpick.index, 1, true);
            vehicle.state = VehicleState.Unlocked;
            vehicle.svVehicle.SendToLocalPlayers(Channel.Reliable, ClPacket.VehicleState, vehicleID, vehicle.state);
            SvEnterVehicle(vehicle, Seat.Driver);
            CommitCrime(CrimeIndex.GrandTheftAuto);
        }
    }

    /// <summary>
    /// Always a robbery. Robbing police adds grand larceny and nothing else happens. An idle NPC
    /// victim fights back 20% of the time and otherwise freezes; an NPC already busy with a target
    /// ignores it.
    /// </summary>
    public void SvHandsUp(short victimID)
    {
        ShPlayer victim = netMan.FindByID<ShPlayer>(victimID);
        if (!victim || victim.IsDead())
        {
            return;
        }
        CommitCrime(CrimeIndex.Robbery);
        if (victim.hasJob)
        {
            CommitCrime(CrimeIndex.GrandLarceny);
            return;
        }
        if (victim.svPlayer.IsServerside())
        {
            if (victim.svPlayer.targetPlayer)
            {
                // victim is busy
                return;
            }
            if (Random.value < 0.2f)
            {
                victim.svPlayer.targetPlayer = player;
                victim.svPlayer.SetState(StateIndex.Attack);
            }
            else
            {
                victim.svPlayer.SetState(StateIndex.Freeze);
            }
        }
        else
        {
            // The victim's client takes the robber as its other party: a robbery's moves are mirrored to it
            // as moves between the two.
            victim.svPlayer.SendToSelf(Channel.Reliable, ClPacket.HandsUp, player.ID);
        }
    }

    /// <summary>
    /// Sends the criminal's serialized offenses to this player.
    /// </summary>
    public void SvShowCrimes(short criminalID)
    {
        ShPlayer criminal = netMan.FindByID<ShPlayer>(criminalID);
        if (!criminal || criminal.IsDead())
        {
            return;
        }
        SendToEntity(player, Channel.Fragmented, ClPacket.ShowCrimes, criminal.ID, criminal.SerializeOffenses());
    }

    /// <summary>
    /// Opens the victim's inventory and logs a robbery.
    /// </summary>
    public void SvRob(short otherID)
    {
        SvView(otherID);
        CommitCrime(CrimeIndex.Robbery);
        // Whatever came before (a hands-up, a surrender, handcuffs), the victim's client learns who robs it.
        ShPlayer victim = netMan.FindByID<ShPlayer>(otherID);
        if (victim && !victim.svPlayer.IsServerside())
        {
            victim.svPlayer.SendToSelf(Channel.Reliable, ClPacket.HandsUp, player.ID);
        }
    }

    /// <summary>
    /// Entities without an inventory are ignored silently; an unknown ID clears the open entity and
    /// reports it locked.
    /// </summary>
    public void SvView(short otherID)
    {
        if (netMan.FindByID(otherID) is ShEntity other)
        {
            if (other.inventory)
            {
                other.inventory.viewers.Add(player);
                player.otherEntity = other;
                SendToSelf(Channel.Fragmented, ClPacket.View, otherID, other.inventory.SerializeMyItems());
            }
        }
        else
        {
            player.otherEntity = null;
            SendToSelf(Channel.Unsequenced, ClPacket.GameMessage, "Inventory Locked");
        }
    }

    /// <summary>
    /// Any inventory the searchee has open is closed first. The searchee's client is only told on
    /// the first viewer, and police searching illegal goods charge contraband once, however many
    /// illegal items there are.
    /// </summary>
    public void SvSearch(short searcheeID)
    {
        ShPlayer searchee = netMan.FindByID<ShPlayer>(searcheeID);
        if (!searchee || searchee.IsDead())
        {
            return;
        }
        if (searchee.otherEntity)
        {
            searchee.svPlayer.SvStopInventory();
        }
        searchee.playerInventory.viewers.Add(player);
        player.otherEntity = searchee;
        SendToSelf(Channel.Fragmented, ClPacket.Searching, player.otherEntity.ID, player.otherEntity.inventory.SerializeMyItems());
        // if they're searching a real player, and no one else is searching
        if (!searchee.svPlayer.IsServerside() && searchee.inventory.viewers.Count == 1)
        {
            searchee.svPlayer.SendToSelf(Channel.Reliable, ClPacket.ShowSearchedInventory);
        }
        if (player.hasJob)
        {
            foreach (ShInventoryItem item in searchee.playerInventory.myItems.Values)
            {
                if (item.item.illegal)
                {
                    searchee.svPlayer.CommitCrime(CrimeIndex.IllegalContraband);
                    SendToSelf(Channel.Unsequenced, ClPacket.GameMessage, "Illegal Contraband Found - Confiscate and Arrest");
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Opening a shop holds the merchant's AI in the Null state and sends the shop's stock and
    /// prices.
    /// </summary>
    public void SvShop(short merchantID)
    {
        ShPlayer merchant = netMan.FindByID<ShPlayer>(merchantID);
        if (!merchant || merchant.IsDead())
        {
            return;
        }
        ShMerchantInventory shop = merchant.inventory as ShMerchantInventory;
        if (!shop)
        {
            return;
        }
        merchant.svPlayer.SetState(StateIndex.Null);
        player.otherEntity = merchant;
        shop.viewers.Add(player);
        SendToSelf(Channel.Fragmented, ClPacket.Shopping, merchant.ID, shop.SerializeShop());
    }

    /// <summary>
    /// Grants only what the player lacks: a police item of count 2 with 1 owned grants 1. When
    /// collectCost is set, the price is the missing count times the item value, and nothing is
    /// granted if the player cannot pay. Every wearable in the set is worn, even one already owned.
    /// </summary>
    public void SvSetJob(bool addItems, bool collectCost)
    {
        if (addItems)
        {
            ShInventoryItem[] newItems = new ShInventoryItem[policeItems.Length];
            int i = 0;
            foreach (ShInventoryItem item in policeItems)
            {
                newItems[i] = new ShInventoryItem(item.item, item.count);
                i++;
            }
            foreach (ShInventoryItem item in newItems)
            {
                item.count -= player.inventory.MyItemCount(item.item.index);
                item.count = Mathf.Max(0, item.count);
            }
            if (collectCost)
            {
                int jobCost = 0;
                foreach (ShInventoryItem item in newItems)
                {
                    jobCost += item.count * item.item.value;
                }
                if (player.playerInventory.MyMoneyCount() < jobCost)
                {
                    SendToSelf(Channel.Unsequenced, ClPacket.GameMessage, "You need $" + jobCost + " for equipment");
                    return;
                }
                player.playerInventory.TransferMoney(DeltaInv.RemoveFromMe, jobCost, true);
            }
            foreach (ShInventoryItem item in newItems)
            {
                if (item.count > 0)
                {
                    player.playerInventory.TransferItem(DeltaInv.AddToMe, item.item.index, item.count, true);
                }
                if (item.item is ShWearable)
                {
                    SvSetWearable(item.item.index);
                }
            }
        }
        player.hasJob = true;
        SendToSelf(Channel.Reliable, ClPacket.GetJob);
    }

    /// <summary>
    /// Requires being within 16 of the employer, having no job and having no offenses.
    /// </summary>
    public void SvGetJob(short employerID)
    {
        ShEntity employer = netMan.FindByID(employerID);
        float distance = Vector3.Distance(employer.GetPosition(), player.GetPosition());
        if (distance > 16 || player.hasJob)
        {
            return;
        }
        if (player.offenses.Count > 0)
        {
            SendToSelf(Channel.Unsequenced, ClPacket.GameMessage, "We don't accept criminals!");
            return;
        }
        SvSetJob(true, true);
    }

    /// <summary>
    /// Requires being within 16 of the employer and already having the job.
    /// </summary>
    public void SvQuitJob(short employerID)
    {
        ShPlayer employer = netMan.FindByID<ShPlayer>(employerID);
        float distance = Vector3.Distance(employer.GetPosition(), player.GetPosition());
        if (distance > 16 || !player.hasJob)
        {
            return;
        }
        player.hasJob = false;
        SendToSelf(Channel.Reliable, ClPacket.LoseJob);
    }

    /// <summary>
    /// Takes the player out of any vehicle first, then equips the arrested item. NPCs enter the
    /// arrested state; clients get a message.
    /// </summary>
    public void Arrest()
    {
        if (player.curVehicle)
        {
            SvExitVehicle();
        }
        SvSetEquipable(player.gameMan.arrested.index);
        if (IsServerside())
        {
            SetState(StateIndex.Arrested);
        }
        else
        {
            SendToSelf(Channel.Unsequenced, ClPacket.GameMessage, "You've been arrested");
        }
    }

    /// <summary>
    /// The freeing player gets one pair of handcuffs into the inventory.
    /// </summary>
    public void SvFree(short arrestedID)
    {
        ShPlayer arrested = netMan.FindByID<ShPlayer>(arrestedID);
        if (!arrested || arrested.IsDead())
        {
            return;
        }
        player.playerInventory.TransferItem(DeltaInv.AddToMe, player.gameMan.handcuffs.index, 1, true);
        arrested.svPlayer.Unhandcuff();
    }

    /// <summary>
    /// Restores hands. NPCs return to normal AI; clients are told they are free.
    /// </summary>
    public void Unhandcuff()
    {
        SvSetEquipable(player.gameMan.hands.index);
        if (IsServerside())
        {
            ResetAI();
        }
        else
        {
            SendToSelf(Channel.Unsequenced, ClPacket.GameMessage, "You've been freed");
        }
    }

    /// <summary>
    /// Restraining and unrestraining swap the arrested player between the restrained and arrested
    /// items.
    /// </summary>
    public void SvRestrain(short arrestedID)
    {
        ShPlayer arrested = netMan.FindByID<ShPlayer>(arrestedID);
        if (!arrested || arrested.IsDead())
        {
            return;
        }
        arrested.svPlayer.SvSetEquipable(player.gameMan.restrained.index);
        if (!arrested.svPlayer.IsServerside())
        {
            arrested.svPlayer.SendToSelf(Channel.Unsequenced, ClPacket.GameMessage, "You've been restrained");
        }
    }

    public void SvUnrestrain(short arrestedID)
    {
        ShPlayer arrested = netMan.FindByID<ShPlayer>(arrestedID);
        if (!arrested || arrested.IsDead())
        {
            return;
        }
        arrested.svPlayer.SvSetEquipable(player.gameMan.arrested.index);
        if (!arrested.svPlayer.IsServerside())
        {
            arrested.svPlayer.SendToSelf(Channel.Unsequenced, ClPacket.GameMessage, "You've been unrestrained");
        }
    }

    /// <summary>
    /// Police only. The full fine moves from criminal to officer, and only then are the criminal's
    /// crimes cleared on the server and on its client.
    /// </summary>
    public void SvTicket(short criminalID)
    {
        if (!player.hasJob)
        {
            return;
        }
        ShPlayer criminal = netMan.FindByID<ShPlayer>(criminalID);
        if (!criminal || criminal.IsDead())
        {
            return;
        }
        int fine = criminal.GetFineAmount();
        if (fine == 0)
        {
            SendToSelf(Channel.Unsequenced, ClPacket.GameMessage, "No crimes");
            return;
        }
        if (criminal.playerInventory.MyMoneyCount() < fine)
        {
            SendToSelf(Channel.Unsequenced, ClPacket.GameMessage, "Not enough Funds");
            return;
        }
        criminal.playerInventory.TransferMoney(DeltaInv.RemoveFromMe, fine, true);
        player.playerInventory.TransferMoney(DeltaInv.AddToMe, fine, true);
        SendToSelf(Channel.Reliable, ClPacket.DestroyMenu);
        criminal.ClearCrimes();
        criminal.svPlayer.SendToSelf(Channel.Reliable, ClPacket.ClearCrimes, criminal.ID);
    }

    /// <summary>
    /// Seats the passenger through its own SvPassenger, so its seat checks apply; an NPC's AI is
    /// reset to the passenger state afterwards.
    /// </summary>
    public void SvPlaceInCar(short passengerID, short vehicleID)
    {
        ShPlayer passenger = netMan.FindByID<ShPlayer>(passengerID);
        if (!passenger || passenger.IsDead())
        {
            return;
        }
        passenger.svPlayer.SvPassenger(vehicleID);
        if (passenger.svPlayer.IsServerside())
        {
            passenger.svPlayer.ResetAI();
        }
    }

    public void SvRemoveFromCar(short passengerID)
    {
        ShPlayer passenger = netMan.FindByID<ShPlayer>(passengerID);
        if (!passenger || passenger.IsDead())
        {
            return;
        }
        passenger.svPlayer.SvExitVehicle();
    }

    /// <summary>
    /// Returns the summed fine, with 0 meaning nothing happened: dead, not handcuffed, already
    /// jailed, or no fine owed. Jail time and fine are summed over all offenses, so fines 50 and 25
    /// give 75.
    /// </summary>
    int SvSendToJail()
    {
        if (player.IsDead() || !player.IsHandcuffed() || jailed)
        {
            return 0;
        }
        float jailTime = 0;
        int fine = 0;
        foreach (ShOffense offense in player.offenses)
        {
            CrimeType crime = offense.GetCrime();
            jailTime += crime.jailtime;
            fine += crime.fine;
        }
        if (fine <= 0)
        {
            return 0;
        }
        // Missing jail clothes are added, and all of them are worn.
        foreach (ShWearable jailClothing in jailClothes)
        {
            if (!player.playerInventory.HasItem(jailClothing.index))
            {
                player.playerInventory.TransferItem(DeltaInv.AddToMe, jailClothing.index, 1, true);
            }
            SvSetWearable(jailClothing.index);
        }
        // Resets to the jail spawn in no place, tells nearby players, and starts the timer before
        // marking the player jailed.
        Transform jailT = player.gameMan.jail.svJail.jailSpawn;
        player.Reset(jailT.position, jailT.rotation, null);
        SendToLocalAndSelf(Channel.Reliable, ClPacket.Reset, player.ID, jailT.position, jailT.rotation, (byte)0);
        StartCoroutine(JailTimer(jailTime));
        player.SendToJail();
        SendToSelf(Channel.Reliable, ClPacket.Jail, jailTime);
        return fine;
    }

    public void DelayPlaceInJailCaller(ShPlayer arrester)
    {
        StartCoroutine(DelayPlaceInJail(arrester));
    }

    /// <summary>
    /// After 3 seconds, jails the player only if the arrester is still alive and still police;
    /// otherwise the handcuffs come off.
    /// </summary>
    IEnumerator DelayPlaceInJail(ShPlayer arrester)
    {
        yield return new WaitForSeconds(3);
        if (arrester && !arrester.IsDead() && arrester.hasJob)
        {
            arrester.svPlayer.SvPlaceInJail(player.ID);
        }
        else
        {
            Unhandcuff();
        }
    }

    /// <summary>
    /// Police only. NPC officers skip the jail-range check. The officer is paid half the fine
    /// rounded up, so a fine of 75 pays 38; a zero payout falls through to the message.
    /// </summary>
    public void SvPlaceInJail(short criminalID)
    {
        if (!player.hasJob)
        {
            return;
        }
        ShPlayer criminal = netMan.FindByID<ShPlayer>(criminalID);
        if (!criminal)
        {
            return;
        }
        if (IsServerside() || criminal.InJailRange())
        {
            int payout = criminal.svPlayer.SvSendToJail();
            if (payout > 0)
            {
                player.playerInventory.TransferMoney(DeltaInv.AddToMe, Mathf.CeilToInt(0.5f * payout), true);
                return;
            }
        }
        SendToSelf(Channel.Unsequenced, ClPacket.GameMessage, "Confirm criminal is handcuffed and near jail");
    }

    /// <summary>
    /// Wanted players cannot use the ATM, and it must be within 16 units.
    /// </summary>
    public void SvAccessATM(short ATMID)
    {
        if (player.wantedLevel > 0)
        {
            return;
        }
        ShEntity ATM = netMan.FindByID(ATMID);
        if (Vector3.Distance(player.GetPosition(), ATM.GetPosition()) > 16)
        {
            return;
        }
        SendToSelf(Channel.Reliable, ClPacket.ShowATMMenu, bankBalance);
    }

    /// <summary>
    /// Blocked while wanted. Requires a positive amount the player holds; the money leaves the
    /// inventory and the new balance is sent.
    /// </summary>
    public void SvDeposit(int amount)
    {
        if (player.wantedLevel > 0 || amount <= 0 || player.playerInventory.MyMoneyCount() < amount)
        {
            return;
        }
        player.playerInventory.TransferMoney(DeltaInv.RemoveFromMe, amount, true);
        bankBalance += amount;
        SendToSelf(Channel.Reliable, ClPacket.UpdateBalance, bankBalance);
    }

    /// <summary>
    /// Blocked while wanted. Requires a positive amount within the balance.
    /// </summary>
    public void SvWithdraw(int amount)
    {
        if (player.wantedLevel > 0 || amount <= 0 || bankBalance < amount)
        {
            return;
        }
        player.playerInventory.TransferMoney(DeltaInv.AddToMe, amount, true);
        bankBalance -= amount;
        SendToSelf(Channel.Reliable, ClPacket.UpdateBalance, bankBalance);
    }

    /// <summary>
    /// Counts down in 1-second steps. A jail time of 10 runs 10 waits, then respawns. Death clears
    /// jailed and stops the timer, and anything else clearing jailed also stops it without a
    /// respawn.
    /// </summary>
    public IEnumerator JailTimer(float jailTime)
    {
        float delay = 1;
        jailed = true;
        jailTimeLeft = jailTime;
        while (jailTimeLeft > 0)
        {
            yield return new WaitForSeconds(delay);
            jailTimeLeft -= delay;


            if (player.IsDead()) {
                jailed = false;
                yield break;
            }

            if (jailed is false)
            {
                yield break;
            }
        }
        Respawn();
    }

    /// <summary>
    /// Real players respawn at a random spawn point, which also becomes their new origin; NPCs keep
    /// theirs.
    /// </summary>
    public override void Respawn()
    {
        if (!IsServerside())
        {
            Transform spawn = player.gameMan.GetRandomSpawn();
            originalPosition = spawn.position;
            originalRotation = spawn.rotation;
        }
        base.Respawn();
    }

    /// <summary>
    /// Needs a locked door and a bomb. The bomb is used up, the bomber sees the timer, demolition
    /// is logged, and the door enters its bombing state.
    /// </summary>
    public void SvBombDoor(short doorID)
    {
        ShDoor door = netMan.FindByID<ShDoor>(doorID);
        if (door.doorState != DoorState.Locked || player.playerInventory.MyItemCount(player.gameMan.bomb.index) == 0)
        {
            // Only works when door is closed, has bomb
            return;
        }
        player.playerInventory.TransferItem(DeltaInv.RemoveFromMe, player.gameMan.bomb.index, 1, true);
        SendToSelf(Channel.Reliable, ClPacket.Timer, door.serverDoor.bombTimer);
        CommitCrime(CrimeIndex.Demolition);
        door.serverDoor.SvSetDoor(DoorState.Bombing); // Syncs with clients
    }

    public void SvVoiceChat(byte[] data)
    {
        SendToLocalPlayers(Channel.Unreliable, ClPacket.VoiceChat, player.ID, data);
    }

    /// <summary>
    /// Admin only; the requested scale is clamped to 0..2 and broadcast.
    /// </summary>
    public void SvTimescale(float timescale)
    {
        if (!player.admin)
        {
            return;
        }
        timescale = Mathf.Clamp(timescale, 0f, 2f);
        player.gameMan.SetTimescale(timescale);
        SendToAll(Channel.Reliable, ClPacket.Timescale, timescale);
    }

    /// <summary>
    /// Starts a vote only when no mission is set, picks the mission first, and lets the network
    /// manager run the vote.
    /// </summary>
    public void SvStartVote(byte missionIndex)
    {
        if (player.gameMan.currentMission != null)
        {
            return;
        }
        player.gameMan.currentMission = player.gameMan.missions[missionIndex];
        SendToAll(Channel.Reliable, ClPacket.StartVote, missionIndex);
        StartCoroutine(netMan.StartVote());
    }

    /// <summary>
    /// Counts each player once while voting is open.
    /// </summary>
    public void SvVoteYes()
    {
        if (netMan.voting)
        {
            if (!netMan.missionPlayers.Contains(player))
            {
                netMan.missionPlayers.Add(player);
                SendToAll(Channel.Reliable, ClPacket.VoteUpdate, (short)netMan.missionPlayers.Count);
            }
        }
    }

    public void SvGlobalChatMessage(string message)
    {
        Debug.Log(player.username + ": " + message);
        SendToAllOthers(Channel.Unsequenced, ClPacket.GlobalChatMessage, player.ID, message);
    }

    public void SvLocalChatMessage(string message)
    {
        Debug.Log(player.username + ": " + message);
        SendToLocalPlayers(Channel.Unsequenced, ClPacket.LocalChatMessage, player.ID, message);
    }

    /// <summary>
    /// Hands the player to the entity's processor, if it has one.
    /// </summary>
    public void SvProcess(short processingID)
    {
        ShEntity processing = netMan.FindByID(processingID);
        if (processing && processing.processor)
        {
            processing.processor.Process(player);
        }
    }

    /// <summary>
    /// Only the driver of an emergency vehicle can change the siren. Turning it on also starts the
    /// path-clearing coroutine.
    /// </summary>
    public void SvSetSiren(bool setting)
    {
        ShEmergencyVehicle vehicle = player.curVehicle as ShEmergencyVehicle;
        if (!vehicle)
        {
            return;
        }
        if (vehicle.siren != setting && vehicle.GetDriver() == player)
        {
            vehicle.siren = setting;
            vehicle.svVehicle.SendToLocalPlayers(Channel.Reliable, ClPacket.SetSiren, vehicle.ID, setting);
            if (setting)
            {
                vehicle.StartCoroutine(vehicle.svEmergencyVehicle.ClearPath());
            }
        }
    }

    public void SvSetAdmin()
    {
        player.admin = true;
        SendToSelf(Channel.Reliable, ClPacket.SetAdmin);
    }

    /// <summary>
    /// Admin only; NPCs cannot be kicked.
    /// </summary>
    public void SvKickPlayer(short kickeeID)
    {
        if (!player.admin)
        {
            return;
        }
        ShPlayer badPlayer = netMan.FindByID<ShPlayer>(kickeeID);
        if (!badPlayer || badPlayer.svPlayer.IsServerside())
        {
            SendToSelf(Channel.Unsequenced, ClPacket.GameMessage, "Cannot kick NPC");
            return;
        }
        badPlayer.Destroy();
    }

    /// <summary>
    /// Bans the target's network address before destroying it.
    /// </summary>
    public void SvBanPlayer(short kickeeID)
    {
        if (!player.admin)
        {
            return;
        }
        ShPlayer badPlayer = netMan.FindByID<ShPlayer>(kickeeID);
        if (!badPlayer || badPlayer.svPlayer.IsServerside())
        {
            SendToSelf(Channel.Unsequenced, ClPacket.GameMessage, "Cannot ban this player");
            return;
        }
        netMan.AddBannedIP(netMan.GetAddress(badPlayer.svPlayer.GetConnection()));
        badPlayer.Destroy();
    }

    public void SvConsume(short index)
    {
        player.Consume(index);
    }

    /// <summary>
    /// Police only. Intoxicated testees with a recent vehicle get DUI; otherwise they get
    /// intoxication.
    /// </summary>
    public void SvDrugTest(short testeeID)
    {
        if (!player.hasJob)
        {
            return;
        }

        ShPlayer testee = netMan.FindByID<ShPlayer>(testeeID);
        if (!testee || testee.IsDead())
        {
            return;
        }
        if (testee.effects[EffectIndex.Intoxicated].active)
        {
            if (testee.recentVehicle)
            {
                testee.svPlayer.CommitCrime(CrimeIndex.DUI);
                SendToSelf(Channel.Unsequenced, ClPacket.GameMessage, "Test Positive: DUI Charged");
                return;
            }
            testee.svPlayer.CommitCrime(CrimeIndex.Intoxication);
            SendToSelf(Channel.Unsequenced, ClPacket.GameMessage, "Test Positive: Intoxicated");
            return;
        }
        SendToSelf(Channel.Unsequenced, ClPacket.GameMessage, "Test Negative");
    }

    /// <summary>
    /// Kills the player and sends the new health to everyone nearby.
    /// </summary>
    public void SvSuicide()
    {
        if (!player.IsDead())
        {
            player.ShDie();
            SendToLocalAndSelf(Channel.Reliable, ClPacket.UpdateHealth, player.ID, player.health);
        }
    }

    /// <summary>
    /// A trade is mutual only when each player's other entity points at the other; a one-way view
    /// or search returns false.
    /// </summary>
    public bool IsTrading()
    {
        ShPlayer otherPlayer = player.otherEntity as ShPlayer;
        return otherPlayer && otherPlayer.otherEntity == entity;
    }

    /// <summary>
    /// Uses a 7-slot array; slots 5 and 6 hold the player flag and username, filled after the base
    /// call.
    /// </summary>
    public override object[] InitializeParameters(ref object[] args, bool isPlayer)
    {
        if (args == null)
        {
            args = new object[7];
        }
        base.InitializeParameters(ref args, isPlayer);
        args[5] = isPlayer;
        args[6] = player.username;
        return args;
    }

    /// <summary>
    /// A zero direction has no rotation, so it is ignored.
    /// </summary>
    public void LookAt(Vector3 direction)
    {
        if (direction != Vector3.zero)
        {
            LookAt(Quaternion.LookRotation(direction));
        }
    }

    /// <summary>
    /// Turns at most 18 degrees per call, which is 180 degrees per second if called once per
    /// 0.1-second state tick; no turn happens in a non-functional stance.
    /// </summary>
    public void LookAt(Quaternion direction)
    {
        if (player.stance.functional)
        {
            player.SetRotation(Quaternion.RotateTowards(player.GetRotation(), direction, orientSpeed * 0.1f));
        }
    }

    /// <summary>
    /// Forward input is the gap between the speed limit and the current forward speed, times
    /// AIAcceleration, clamped to -1..1, so a slow bot speeds up fully and a fast one brakes.
    /// Sideways input is zeroed and the body turns toward the next point.
    /// </summary>
    protected override void MoveTo(Vector3 next, Vector3 nextNext)
    {
        float velocity = player.GetPositionT().InverseTransformDirection(player.positionRB.velocity).z;
        player.input.y = Mathf.Clamp(AIAcceleration * (player.GetSpeedLimit(AIMoveMode) - velocity), -1, 1);
        player.input.x = 0;
        LookAt(next - player.GetPosition());
    }

    /// <summary>
    /// The save file is named after the username, so players sharing a username share a file.
    /// </summary>
    public bool SaveExists()
    {
        return File.Exists(GetSavePath());
    }

    public string GetSavePath()
    {
        return Application.persistentDataPath + "/PlayerData/" + player.username + ".dat";
    }

    /// <summary>
    /// Snapshots position, place, job, jail, inventory, wearables, offenses, equipable, bank,
    /// health, stats and addiction, then writes them with the network manager's formatter. The
    /// directory is created first, and an existing file is overwritten.
    /// </summary>
    public void Save()
    {
        if (playerData == null)
        {
            playerData = new PlayerData();
        }
        playerData.version = player.gameMan.version;
        playerData.username = player.username;
        playerData.password = password;
        playerData.skinEntityIndex = player.index;
        playerData.position = player.GetPosition();
        playerData.rotation = player.GetRotation();
        // The place is stored as the interior's sibling index, with 0 meaning outside.
        playerData.spaceIndex = player.currentPlace ? player.currentPlace.interior.GetSiblingIndex() : 0;
        playerData.hasJob = player.hasJob;
        playerData.jailed = jailed;
        playerData.jailTimeLeft = jailTimeLeft;
        playerData.myItems = player.inventory.SerializeMyItems();
        playerData.wearables = player.SerializeWearables();
        playerData.offenses = player.SerializeOffenses();
        playerData.equipableIndex = player.curEquipable.index;
        playerData.bankBalance = bankBalance;
        playerData.health = player.health;
        playerData.stats = player.stats;
        playerData.addictionRate = addictionRate;
        playerData.timestamp = System.DateTime.Now.ToBinary();
        string path = GetSavePath();
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        FileStream file = File.Create(path);
        netMan.formatter.Serialize(file, playerData);
        file.Close();
    }

    public void ApplyPrePlayerData()
    {
        player.username = playerData.username;
    }

    /// <summary>
    /// A saved place restores the player inside it at the saved pose. A saved job is restored
    /// without granting items or charging. Jail resumes with the saved time left.
    /// </summary>
    public void ApplyPostPlayerData()
    {
        password = playerData.password;
        if (playerData.spaceIndex > 0)
        {
            SvSetPlace(player.FindPlace(playerData.spaceIndex).ID);
            PlaceHard(playerData.position, playerData.rotation);
        }
        if (playerData.hasJob)
        {
            SvSetJob(false, false);
        }
        jailed = playerData.jailed;
        if (jailed)
        {
            jailTimeLeft = playerData.jailTimeLeft;
            StartCoroutine(JailTimer(jailTimeLeft));
            SendToSelf(Channel.Reliable, ClPacket.Timer, jailTimeLeft);
        }
        // Each restored list is sent back to the client as the server now holds it.
        player.inventory.DeserializeMyItems(playerData.myItems);
        SendToSelf(Channel.Fragmented, ClPacket.SerializedItems, player.inventory.SerializeMyItems());
        player.DeserializeWearables(playerData.wearables);
        SendToSelf(Channel.Fragmented, ClPacket.SerializedWearables, player.SerializeWearables());
        player.DeserializeOffenses(playerData.offenses);
        SendToSelf(Channel.Fragmented, ClPacket.SerializedOffenses, player.SerializeOffenses());
        SvSetEquipable(playerData.equipableIndex);
        bankBalance = playerData.bankBalance;
        // Restores health by dealing the missing amount as damage with no attacker, so no crime
        // follows.
        float healthDifference = player.maxStat - playerData.health;
        if (healthDifference > 0)
        {
            Damage(DamageIndex.Null, healthDifference, null, player.colliders[0]);
        }
        // Applies saved minus maxStat to each stat, which lands on the saved value only when the
        // stat starts at maxStat: a saved 60 with maxStat 100 subtracts 40 from 100.
        for (byte i = 0; i < playerData.stats.Length; i++)
        {
            UpdateStat(i, playerData.stats[i] - player.maxStat);
        }
        addictionRate = playerData.addictionRate;
    }

    /// <summary>
    /// Both overrides send through this player's own entity; the second also sends to the local
    /// players.
    /// </summary>
    public override void SendToSelf(int channel, byte packet, params object[] args)
    {
        SendToEntity(player, channel, packet, args);
    }

    public override void SendToLocalAndSelf(int channel, byte packet, params object[] args)
    {
        SendToEntity(player, channel, packet, args);
        SendToLocalPlayers(channel, packet, args);
    }
}
