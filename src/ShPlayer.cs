/*
 * Runs a player entity on both client and server, branching on gameMan.isClient and isServer.
 * Stances, equipables, wearables, vehicles, trades and status effects change the body, its
 * colliders and its movement. Move applies physics forces for players simulated here and
 * interpolates rotation for the rest. The shared offenses list drives fines, wanted level, network
 * serialization and the once-per-second countdown in MaintainCrimes, which Spawn starts and death
 * ends. Initialize must build stances before base.Initialize, and Spawn, ShDie and Reset drive the
 * player's life cycle.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Xml.Serialization;

/// <summary>
/// maxTime is set in the inspector. active and expire are runtime state written by RunEffect and
/// cleared by OnEnable and ShDie.
/// </summary>
[System.Serializable]
public class PlayerEffects
{
	public float maxTime;
	[NonSerialized]
	public bool active;
	[NonSerialized]
	public float expire;
}

/// <summary>
/// Holds one committed crime with its remaining time, which MaintainCrimes counts down. gameMan is
/// set only through the constructors.
/// </summary>
[System.Serializable]
public class ShOffense
{
	private GameMan gameMan;
	[SerializeField]
	private byte crimeIndex;
	[SerializeField]
	private float timeLeft;

	/// <summary>
	/// Assigns gameMan and crimeIndex before calling GetCrime, which needs both to look up the
	/// crime's timeLimit as the starting time.
	/// </summary>
	public ShOffense(GameMan gameMan, byte crimeIndex)
	{
		this.gameMan = gameMan;
		this.crimeIndex = crimeIndex;
		timeLeft = GetCrime().timeLimit;
	}
	
	/// <summary>
	/// Takes an explicit remaining time, as when offenses are rebuilt from network bytes.
	/// </summary>
	public ShOffense(GameMan gameMan, byte crimeIndex, float timeLeft)
	{
		this.gameMan = gameMan;
		this.crimeIndex = crimeIndex;
		this.timeLeft = timeLeft;
	}
	
	public byte GetCrimeIndex()
	{
		return crimeIndex;
	}
	
	public CrimeType GetCrime()
	{
		return gameMan.GetCrime(crimeIndex);
	}
	
	public float GetTimeLeft()
	{
		return timeLeft;
	}
	
	public void ChangeTimeLeft(float delta)
	{
		timeLeft += delta;
	}
}

public class ShPlayer : ShMovable
{
	[SerializeField]
	Transform rotationT;
	public ClPlayer clPlayer;
	public SvPlayer svPlayer;
	public ShPlayerInventory playerInventory;
	[NonSerialized]
	public string username;
	[SerializeField]
	public WearableOptions[] wearableOptions;

	[Serializable]
	public class WearableOptions {
		public ShWearable[] options;
	}

	[NonSerialized]
	public ShWearable[] curWearables = new ShWearable[Enum.GetNames(typeof(WearableType)).Length];
	public CapsuleCollider capsule;
	[NonSerialized]
	public StanceType[] stances;
	[NonSerialized]
	public List<ShOffense> offenses = new List<ShOffense>();
	public bool isEmployer;
	[NonSerialized]
	public bool hasJob;
	
	[NonSerialized]
	public ShEquipable curEquipable;
	[SerializeField]
	Transform weaponBone;

	[NonSerialized]
	public ShVehicle curVehicle;
	[NonSerialized]
	public Transform curVehicleT;
	[NonSerialized]
	public ShVehicle recentVehicle;
	[NonSerialized]
	public byte seat;
	[NonSerialized]
	public StanceType stance;

	/// <summary>
	/// Indexed by the StatType constants below.
	/// </summary>
	[NonSerialized]
	public float[] stats = new float[4]{1, 1, 1, 1};

	public static class StatType {
		public const byte Energy = 0;
		public const byte Bladder = 1;
		public const byte Stomach = 2;
		public const byte Addiction = 3;
	}

	[NonSerialized]
	public float armorLevel;
	public const float useDistance = 8;
	public const float actionDistance = 16;

	[NonSerialized]
	public bool lockedTrade;
	public Transform originT;
	/// <summary>
	/// Seconds that each SetEquipableFinish call pushes switchFinishTime forward.
	/// </summary>
	[NonSerialized]
	public readonly float switchTime = 1f;
	[NonSerialized]
	public bool switching;
	[NonSerialized]
	public int wantedLevel;
	[SerializeField]
	float jumpVelocity;
	
	[NonSerialized]
	public int maxWantedLevel = 5;
	[NonSerialized]
	public bool admin;
	
	float switchFinishTime;
	
	[NonSerialized]
	public ShEntity otherEntity;

	[SerializeField]
	float force;
	[SerializeField]
	float drag;
	[SerializeField]
	protected bool black;

	/// <summary>
	/// Indexed by effect index, as used by StartEffect and RunEffect.
	/// </summary>
	public PlayerEffects[] effects;
	[NonSerialized]
	public byte currentEffect;
	
	public override void Initialize()
	{
		// Stance index must match its array position, because SetStance and GetStance use it as
		// the key. Ragdoll and Recovering carry no rotation offset or speed.
		stances = new StanceType[]{
			new StanceType(StanceIndex.Stand, capsule.height, rotationT.localPosition, 1, true, true),
			new StanceType(StanceIndex.Crouch, 3, rotationT.localPosition + new Vector3(0, -1.305f, 0), .6f, true, true),
			new StanceType(StanceIndex.Sit, 2.2f, rotationT.localPosition + new Vector3(0, -2.05f, 0), 1, false, true),
			new StanceType(StanceIndex.Ragdoll, 2, Vector3.zero, 0, false, false),
			new StanceType(StanceIndex.Recovering, 2, Vector3.zero, 0, false, false)
			};
		
		// Set only after the array exists, and before base.Initialize.
		stance = stances[StanceIndex.Stand];
		
		base.Initialize();
	}
	
	public bool IsClientMain()
	{
		return (gameMan.isClient && clPlayer.isMain);
	}
	
	public bool IsClientBot()
	{
		return (gameMan.isClient && !clPlayer.isMain);
	}

	public override Vector3 GetOrigin()
	{
		return originT.position;
	}
	
	public override Transform GetRotationT()
	{
		return rotationT;
	}
	
	public override Quaternion GetRotation()
	{
		return rotationT.rotation;
	}
	
	public override void SetRotation(Quaternion rotation)
	{
		rotationT.rotation = rotation;
	}

	public bool IsBlack()
	{
		return black;
	}
	
	/// <summary>
	/// Each offense adds its crime's fine, so duplicates count twice and an empty list gives 0.
	/// </summary>
	public int GetFineAmount()
	{
		int result = 0;
		
		foreach(ShOffense offense in offenses)
		{
			result += offense.GetCrime().fine;
		}
		
		return result;
	}
	
	/// <summary>
	/// While seated, the body snaps to the seat. Otherwise the rigidbody turns to the horizontal
	/// part of rotationT's facing. Then rotationT's local yaw is zeroed, since the body now carries
	/// that yaw.
	/// </summary>
	protected void LateUpdate()
	{
		if (!IsDead())
		{
			if (curVehicle)
			{
				SetToVehicle();
			}
			
			else
			{
				positionRB.MoveRotation(Quaternion.LookRotation(Vector3.ProjectOnPlane(rotationT.forward, Vector3.up), Vector3.up));
			}
			
			rotationT.localEulerAngles = new Vector3(rotationT.localEulerAngles.x, 0, rotationT.localEulerAngles.z);
		}
	}
	
	/// <summary>
	/// For example, maxSpeed 10, moveSpeed 1 and crouch input .6 give 6. Overweight applies
	/// slowInput in any mode, and because of the else-if, Fast is ignored when overweight.
	/// </summary>
	public override float GetSpeedLimit(byte mode)
	{
		float result = maxSpeed*curEquipable.moveSpeed;
		result *= stance.input;
		
		if (mode == MoveMode.Slow || playerInventory.weight > playerInventory.weightLimit)
		{
			result *= slowInput;
		}
		
		else if (mode == MoveMode.Fast)
		{
			result *= fastInput;
		}

		return result;
	}
	
	protected override void Move()
	{
		if (!IsPhysicalPlayer())
		{
			// Interpolates from the last network state to the latest; lerpAmount reaches 1 after
			// 1/(sendRate*lagFactor) seconds, for example 0.05 s at sendRate 20 and lagFactor 1.
			float timePassed = Time.time - clPlayer.latestState.timestamp;
			float lerpAmount = Mathf.Min(1, timePassed*Network.sendRate*clPlayer.lagFactor);
			SetRotation(Quaternion.Slerp(clPlayer.lastState.rotation, clPlayer.latestState.rotation, lerpAmount));
			return;
		}
		
		if (IsRealPlayer())
		{
			SetPlayerInput();
		}
		
		if (IsDriving())
		{
			return;
		}
		
		Vector3 movement;

		Vector3 curForward = mainT.forward;
		Vector3 curRight = mainT.right;
		
		float forwardVelocity = Vector3.Dot(positionRB.velocity, curForward);
		float rightVelocity = Vector3.Dot(positionRB.velocity, curRight);
		
		float curSpeedLimit = GetSpeedLimit(mode);
		
		if (input.y != 0 && input.x != 0)
		{
			// 0.707 is about 1/√2, so diagonal movement isn't faster than moving along one axis.
			curSpeedLimit *= .707f;
		}
		
		//VERTICAL INPUT
		if (input.y > 0)
		{
			// Force grows with the gap between the limit and the current velocity, so acceleration
			// fades near the limit. For example, limit 6, velocity 4, input 1 and force 2 give 4
			// along forward.
			movement = input.y*force*curForward*(curSpeedLimit-forwardVelocity);
		}
		
		else if (input.y < 0)
		{
			// Backward input aims at -limit, and -input.y makes the factor positive.
			movement = -input.y*force*curForward*(-curSpeedLimit-forwardVelocity);
		}
		
		else
		{
			// Without input, drag pulls velocity along this axis toward zero.
			movement = -forwardVelocity*drag*curForward;
		}
		
		//HORIZONTAL INPUT
		if (input.x > 0)
		{
			movement += input.x*force*curRight*(curSpeedLimit-rightVelocity);
		}
		
		else if (input.x < 0)
		{
			// input.x is negative here, so subtracting flips the sign and pushes toward -limit,
			// mirroring the backward case.
			movement -= input.x*force*curRight*(-curSpeedLimit-rightVelocity);
		}
		
		else
		{
			movement -= rightVelocity*drag*curRight;
		}
		
		// Acceleration mode ignores the rigidbody's mass.
		positionRB.AddForce(movement, ForceMode.Acceleration);
	}
	
	/// <summary>
	/// Writes 5 bytes per offense: the crime index byte, then timeLeft as a network-order float.
	/// Two offenses give 10 bytes.
	/// </summary>
	public byte[] SerializeOffenses()
	{
		byte[] result = new byte[offenses.Count*5];
		int index=0;
		
		foreach(ShOffense offense in offenses)
		{
			result[index] = offense.GetCrimeIndex();
			index+=1;
			
			NetMan.NetworkOrder(BitConverter.GetBytes(offense.GetTimeLeft())).CopyTo(result, index);
			index+=4;
		}
		
		return result;
	}
	
	public void DeserializeOffenses(byte[] offenseArray)
	{
		// Clears before the null check, so null input leaves no offenses.
		offenses.Clear();
		
		if (offenseArray == null)
		{
			return;
		}
		
		byte[] newOffense = new byte[4];
		
		// The i+=4 plus the i++ in the body steps 5 bytes per record. The bound drops a trailing
		// partial record: with 10 bytes, reads start at 0 and 5.
		for (int i = 0; i + 5 <= offenseArray.Length; i+=4)
		{
			byte crimeIndex = offenseArray[i];
			i++;
			
			Array.ConstrainedCopy(offenseArray, i, newOffense, 0, 4);
			
			float offenseTime = BitConverter.ToSingle(NetMan.NetworkOrder(newOffense), 0);
			
			offenses.Add(new ShOffense(gameMan, crimeIndex, offenseTime));
		}
		
		if (IsClientMain())
		{
			UpdateWantedLevel();
		}
	}
	
	public void ClearCrimes()
	{
		if (offenses.Count > 0)
		{
			offenses.Clear();
		
			if (gameMan.isClient)
			{
				UpdateWantedLevel();
				clPlayer.UI.ShowGameMessage("Your crimes are cleared");
			}
		}
	}
	
	public byte[] SerializeWearables()
	{
		byte[] result = new byte[curWearables.Length*2];
		int index=0;
		
		// Reads each slot's index directly, so every slot is expected to hold a wearable.
		foreach(ShItem wear in curWearables)
		{
			NetMan.NetworkOrder(BitConverter.GetBytes(wear.index)).CopyTo(result, index);
			index+=2;
		}
		
		return result;
	}
	
	public void DeserializeWearables(byte[] wearableArray)
	{
		byte[] newShort = new byte[2];
		
		if (wearableArray == null)
		{
			return;
		}
		
		// Each short goes to SetWearable, which places it by the wearable's own type, not its
		// position. A trailing odd byte is ignored.
		for (int i = 0; i + 2 <= wearableArray.Length; i+=2)
		{
			Array.ConstrainedCopy(wearableArray, i, newShort, 0, 2);
			
			short newWearable = BitConverter.ToInt16(NetMan.NetworkOrder(newShort), 0);
			
			SetWearable(newWearable);
		}
	}
	
	public bool IsDriving()
	{
		if (curVehicle)
		{
			return curVehicle.riders[Seat.Driver] == this;
		}
		
		return false;
	}
	
	public bool IsPassenger()
	{
		if (curVehicle)
		{
			return curVehicle.riders[Seat.Driver] != this;
		}
		
		return false;
	}
	
	public bool InJailRange()
	{
		// Within 100 units of the jail's position.
		return (Vector3.Distance(GetPosition(), gameMan.jail.GetPosition()) < 100);
	}
	
	public void SendToJail()
	{
		// Clears offenses and illegal items only; the player's position isn't changed here.
		ClearCrimes();
		playerInventory.RemoveIllegalItems();
	}
	
	public void SetEquipable(short equipableIndex)
	{
		if (curEquipable)
		{
			Destroy(curEquipable.gameObject);
		}
		
		// Spawned under weaponBone, keeping the prefab's local transform, after the previous
		// instance is destroyed.
		GameObject clone = Instantiate<GameObject>(gameMan.entityMan.GetEntity(equipableIndex).gameObject, weaponBone, false);
		
		curEquipable = clone.GetComponent<ShEquipable>();
		
		curEquipable.InitializeOnPlayer(this);

		// Starts or extends the switch delay in SetEquipableFinish.
		StartCoroutine(SetEquipableFinish());
	}
	
	public void RecalculateArmor()
	{
		armorLevel = 0;
		
		// Only wearable types up to and including Armor add protection. The total is capped at
		// maxStat.
		for(int i = 0; i <= (int)WearableType.Armor; i++)
		{
			if (curWearables[i])
			{
				armorLevel += curWearables[i].protection;
			}
		}
		
		armorLevel = Mathf.Min(maxStat, armorLevel);
	}
	
	public void SetWearable(short wearableIndex)
	{
		ShWearable wearable = gameMan.entityMan.GetEntity<ShWearable>(wearableIndex);

		// An unknown index or an out-of-range type leaves the wearables unchanged.
		if (!wearable)
		{
			return;
		}

		int typeIndex = (int)wearable.type;

		if (typeIndex < 0 || typeIndex >= curWearables.Length)
		{
			return;
		}

		if (curWearables[typeIndex])
		{
			Destroy(curWearables[typeIndex].gameObject);
		}
		
		GameObject clone = Instantiate<GameObject>(wearable.gameObject, mainT, false);
		
		curWearables[typeIndex] = clone.GetComponent<ShWearable>();
		
		curWearables[typeIndex].InitializeOnPlayer(this);
	}
	
	public bool Fire()
	{
		if (curEquipable)
		{
			// Returns true only when the equipable is usable and was used.
			ShUsable curUsable = curEquipable as ShUsable;

			if (curUsable && curUsable.CanUse())
			{
				curUsable.Use();
				return true;
			}
		}
		
		return false;
	}

	protected void OnEnable()
	{
		// A re-enabled player starts with no switch in progress and no active effects.
		switching = false;

		foreach(PlayerEffects effect in effects)
		{
			effect.active = false;
		}
	}
	
	public void Consume(short index)
	{
		if (!playerInventory.HasItem(index))
		{
			return;
		}

		ShConsumable consumable = gameMan.entityMan.GetEntity<ShConsumable>(index);
		
		if (!consumable)
		{
			return;
		}
		
		// The client only asks the server; the server removes one item and applies the effects.
		if (gameMan.isClient)
		{
			clPlayer.netMan.SendToServer(Channel.Reliable, SvPacket.Consume, index);
		}
		
		else
		{
			playerInventory.TransferItem(DeltaInv.RemoveFromMe, index, 1, true);
			
			if (consumable.healthBoost > 0)
			{
				svPlayer.Heal(consumable.healthBoost);
			}
			
			for(int i = 0; i < stats.Length; i++)
			{
				// Applies statBoost by stat index, so it needs at least as many entries as stats.
				svPlayer.UpdateStat((byte)i, consumable.statBoost[i]);
			}
			
			if (consumable.illegal)
			{
				svPlayer.DeltaAddiction(.08f);
				StartEffect(EffectIndex.Intoxicated);
			}
		}
	}
	
	public void CapsuleHeight(float height)
	{
		capsule.height = height;
		// Puts the center at half the height so the capsule's bottom stays at the local origin;
		// height 3 gives center 1.5.
		capsule.center = new Vector3(0, capsule.height*.5f, 0);
	}

	public void StartEffect(byte effectIndex)
	{
		if (gameMan.isServer)
		{
			// The server also tells the client, and both run the effect locally.
			svPlayer.SendToSelf(Channel.Reliable, ClPacket.Effect, effectIndex);
		}
		
		currentEffect = effectIndex;
		StartCoroutine(RunEffect(effectIndex));
	}
	
	/// <summary>
	/// Runs the effect it was started for, though another may start meanwhile.
	/// </summary>
	IEnumerator RunEffect(byte effectIndex)
	{
		// expire is extended before the active check, so restarting a running effect lengthens it
		// without a second loop. Expiry is checked once per second, so the effect can end up to a
		// second late.
		effects[effectIndex].expire = Time.time + effects[effectIndex].maxTime;
		
		if (effects[effectIndex].active)
		{
			yield break;
		}
		
		effects[effectIndex].active = true;
		
		if (gameMan.isClient)
		{
			gameMan.mainCamera.StartCameraEffects(effectIndex);
		}
		
		while (Time.time < effects[effectIndex].expire && !IsDead())
		{
			yield return new WaitForSeconds(1f);
		}
		
		effects[effectIndex].active = false;
	}
	
	public IEnumerator SetEquipableFinish()
	{
		// Same pattern as RunEffect: each call pushes the finish time back, only the first call
		// waits, and the main client plays the equip sound once.
		switchFinishTime = Time.time + switchTime;
		
		if (switching)
		{
			yield break;
		}
		
		switching = true;
		
		while(Time.time < switchFinishTime)
		{
			yield return new WaitForFixedUpdate();
		}
		
		switching = false;
		
		if (IsClientMain())
		{
			clPlayer.equipSound.Play();
		}
	}
	
	public void SetStance(byte stanceIndex)
	{
		// An out-of-range index leaves the stance unchanged.
		if (stanceIndex >= stances.Length)
		{
			return;
		}
		
		stance = stances[stanceIndex];
		
		// The collider at index 1 is enabled only in functional stances.
		colliders[1].enabled = stance.functional;
		GetRotationT().localPosition = stance.offset;
		CapsuleHeight(stance.capsuleHeight);
	}
	
	public bool IsHandcuffed()
	{
		// True for both the arrested and the restrained equipable.
		return (curEquipable.index == gameMan.arrested.index || curEquipable.index == gameMan.restrained.index);
	}
	
	public bool IsArrested()
	{
		return (curEquipable.index == gameMan.arrested.index);
	}
	
	public bool IsRestrained()
	{
		return (curEquipable.index == gameMan.restrained.index);
	}
	
	public bool IsSurrendered()
	{
		return (curEquipable.index == gameMan.surrender.index);
	}
	
	protected override void GetMainColliders()
	{
		base.GetMainColliders();
		// Appends rotationT's colliders after the base colliders.
		colliders = colliders.Concat(rotationT.GetComponents<Collider>()).ToArray();
	}
	
	public override void ShDie()
	{
		// The client handles UI, camera and ragdoll; the server resets effects and AI state, sends
		// the respawn timer and drops loot.
		SetCollidersEnabled(false);
		
		if (gameMan.isClient)
		{
			if (clPlayer.isMain)
			{
				foreach(PlayerEffects effect in effects)
				{
					effect.active = false;
				}
				
				gameMan.mainCamera.ClearEffects();
				
				clPlayer.UI.CloseCurrentMenu();
				clPlayer.UI.DestroyActionMenu();
				
				clPlayer.deathSound.Play();
				
				playerInventory.RemoveUnwornItems();
				gameMan.mainCamera.SetCamera(false);
			}
			
			clPlayer.SetRagdoll(true);
		}
		
		else
		{
			foreach(PlayerEffects effect in effects)
			{
				effect.active = false;
			}
			
			if (svPlayer.IsServerside())
			{
				svPlayer.SetState(StateIndex.Null);
			}
			
			svPlayer.SendToSelf(Channel.Reliable, ClPacket.Timer, svPlayer.respawnDelay);
			
			ShEntity drop = gameMan.svNetMan.AddNewEntity(gameMan.GetRandomBriefcase(), GetParent(), GetPosition(), mainT.rotation, false, false);
			
			foreach(KeyValuePair<short, ShInventoryItem> kvp in playerInventory.myItems)
			{
				// Each visible item has an 80% chance to drop 5–30% of its count, rounded up, so
				// any positive count drops at least 1. For example, 10 × 0.12 = 1.2 drops 2.
				if (kvp.Value.item.clItem.showInventory && UnityEngine.Random.value < .8f)
				{
					ShInventoryItem toDrop = new ShInventoryItem(kvp.Value.item, Mathf.CeilToInt(kvp.Value.count*UnityEngine.Random.Range(.05f, .3f)));
					drop.inventory.myItems.Add(kvp.Key, toDrop);
				}
			}
			
			playerInventory.RemoveUnwornItems();
		}
		
		base.ShDie();
	}
	
	public void SetToVehicle()
	{
		mainT.position = curVehicleT.position;
		// Takes yaw from rotationT's facing, measured around the seat's up axis.
		mainT.rotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(rotationT.forward, curVehicleT.up), curVehicleT.up);
	}
	
	public void EnterVehicle(ShVehicle car, byte enterSeat)
	{
		// Leaves any place before taking the seat.
		ExitPlace();
		
		car.riders[enterSeat] = this;
		
		// The driver starts with reset inputs, the parking brake off and, on the main client, real
		// physics active.
		if (enterSeat == Seat.Driver)
		{
			car.ResetInputs();
			car.ParkingBrake(false);
			
			if (gameMan.isClient && clPlayer.isMain)
			{
				car.clVehicle.RealPhysicsActive(true);
			}
		}
		
		// While seated, colliders move to the only-raycast layer and the body turns kinematic, so it
		// follows the seat instead of simulating.
		SetOnlyRaycastLayer(true);
		
		ResetInputs();
		
		curVehicle = car;
		recentVehicle = car;
		seat = enterSeat;
		
		curVehicleT = car.seats[seat];
		SetToVehicle();
	}
	
	public void SetOnlyRaycastLayer(bool setting)
	{
		if (!IsDead())
		{
			int newLayer;
			
			if (setting)
			{	
				// Seated layer. Leaving uses the first-person layer for the local player and the
				// player layer for others.
				newLayer = GameMan.onlyRaycastLayer;
			}
			
			else if (IsClientMain())
			{
				newLayer = GameMan.firstPersonLayer;
			}
			
			else
			{
				newLayer = GameMan.playerLayer;
			}
			
			foreach(Collider col in colliders)
			{
				col.gameObject.layer = newLayer;
			}
			
			positionRB.isKinematic = setting;
		}
	}
	
	public void ExitVehicle()
	{
		// A leaving driver resets inputs, sets the parking brake and, on the main client, turns
		// real physics off.
		if (seat == Seat.Driver)
		{
			curVehicle.ResetInputs();
			curVehicle.ParkingBrake(true);
			
			if (IsClientMain())
			{
				curVehicle.clVehicle.RealPhysicsActive(false);
			}
		}
		
		ResetInputs();
		
		curVehicle.riders[seat] = null;
		
		Vector3 direction;
		
		// Even seats exit to the seat's left and odd seats to its right.
		if (seat % 2 == 0)
		{
			direction = -curVehicleT.right;
		}
		
		else
		{
			direction = curVehicleT.right;
		}

		// Probes up to three radii out against the default layer and stops one radius short of any
		// hit, so the capsule doesn't land inside geometry.
		float distance = capsule.radius*3;
		Vector3 origin = curVehicleT.position;

		RaycastHit info;

		if (Physics.Raycast(origin, direction, out info, distance, GameMan.defaultMask))
		{
			distance = info.distance;
		}

		// With radius 0.5 the probe reaches 1.5; a hit at 1.0 places the player 0.5 out, and no
		// hit places them 1.0 out.
		SetPosition(origin + direction*(distance-capsule.radius));

		// Collision and physics come back only after the player is placed outside the vehicle.
		SetOnlyRaycastLayer(false);
		
		curVehicle = null;
		curVehicleT = null;
	}
	
	public void Jump()
	{
		// Adds jumpVelocity to the current vertical speed without touching horizontal speed.
		positionRB.velocity = new Vector3(positionRB.velocity.x, positionRB.velocity.y+jumpVelocity, positionRB.velocity.z);
	}

	public void FinishTrade(bool good)
	{
		// A good trade gives this player the other side's trade items; a failed one returns this
		// player's own offered items.
		if (good)
		{
			foreach(ShInventoryItem item in otherEntity.inventory.tradeItems.Values)
			{
				playerInventory.TransferItem(DeltaInv.AddToMe, item.item.index, item.count, false);
			}
		}

		else
		{
			foreach(ShInventoryItem item in playerInventory.tradeItems.Values)
			{
				playerInventory.TransferItem(DeltaInv.AddToMe, item.item.index, item.count, false);
			}
		}
		
		if (gameMan.isServer)
		{
			svPlayer.tradeConfirmed = false;
			otherEntity = null;
		}
		
		lockedTrade = false;
	}

	public override void CleanUp()
	{
		base.CleanUp();

		// Leaves the vehicle so the seat in riders is freed.
		if (curVehicle)
		{
			ExitVehicle();
		}

		if (gameMan.isServer)
		{
			if (svPlayer.currentState != null)
			{
				svPlayer.currentState.ExitState();
			}

			svPlayer.SvStopInventory();
		}
		
		else
		{
			if (clPlayer.isMain)
			{
				clPlayer.UI.DestroyCurrentMenu();
			}
		}
	}
	
	public override void EnterPlace(ShPlace place)
	{
		base.EnterPlace(place);
		
		if (IsClientMain())
		{
			// The main client hides the outdoor space and shows the place's interior.
			gameMan.spaces[0].gameObject.SetActive(false);
			place.interior.gameObject.SetActive(true);
		}
	}
	
	public override void ExitPlace()
	{
		// Uses currentPlace to swap the interior back for the outdoor space before base.ExitPlace
		// runs.
		if (IsClientMain() && currentPlace)
		{
			currentPlace.interior.gameObject.SetActive(false);
			gameMan.spaces[0].gameObject.SetActive(true);
		}
		
		base.ExitPlace();
	}
	
	public override void Reset(Vector3 position, Quaternion rotation, ShPlace place)
	{
		// Both sides return the player to hands and the standing stance, the client through
		// clPlayer; the server also clears jailed.
		base.Reset(position, rotation, place);
		
		if (gameMan.isClient)
		{
			clPlayer.ClSetEquipable(gameMan.hands.index);
			
			if (clPlayer.isMain)
			{
				gameMan.UI.DestroyTimer();
			}

			StartCoroutine(clPlayer.ClSetStance(StanceIndex.Stand));
		}
		
		else
		{
			SetEquipable(gameMan.hands.index);
			
			svPlayer.jailed = false;
			SetStance(StanceIndex.Stand);
		}
	}
	
	public override void RestoreStats()
	{	
		base.RestoreStats();
		
		if (gameMan.isServer)
		{
			// The server fills stats and lastStats with maxStat; the main client only updates the
			// HUD.
			for(int i = 0; i < stats.Length; i++)
			{
				stats[i] = maxStat;
				
				svPlayer.lastStats[i] = maxStat;
			}
		}
		
		else if (IsClientMain())
		{
			for(int i = 0; i < stats.Length; i++)
			{
				clPlayer.UI.HUD.UpdateStat((byte)i, maxStat);
			}
		}
	}
	
	public override void Spawn(Vector3 position, Quaternion rotation, ShPlace place)
	{
		base.Spawn(position, rotation, place);

		// Turns colliders back on and restores the normal layer after death disabled them.
		SetCollidersEnabled(true);
		SetOnlyRaycastLayer(false);
		
		if (gameMan.isClient)
		{
			if (clPlayer.isMain)
			{
				ClearCrimes();

				for(int i = 0; i < clPlayer.equipable.Length; i++)
				{
					clPlayer.equipable[i] = gameMan.hands; 
				}
				
				clPlayer.UI.HUD.UpdateHUDAll();
			
				StartCoroutine(clPlayer.SendUpdatesToServer());
				
				StartCoroutine(clPlayer.CheckName());
				
				StartCoroutine(MaintainCrimes());
				gameMan.mainCamera.SetCamera(true);
			}
			
			clPlayer.SetRagdoll(false);
		}
		
		else
		{
			ClearCrimes();
			
			if (svPlayer.targetVehicle)
			{
				svPlayer.SvEnterVehicle(svPlayer.targetVehicle, Seat.Driver);
			}
			
			// AI players get role-specific checks, and the police role takes the job if they don't
			// have one. Human players on the server run the stat updates instead.
			if (svPlayer.IsServerside())
			{
				if (svPlayer.spawnType == SpawnType.Police)
				{
					if (!hasJob)
					{
						svPlayer.SvSetJob(true, false);
						inventory.AddToDefaultItems();
					}
					
					StartCoroutine(svPlayer.CheckCriminals());
				}
				
				else if (svPlayer.spawnType == SpawnType.Criminal)
				{
					StartCoroutine(svPlayer.CheckVictims());
				}
				
				svPlayer.ResetAI();
				StartCoroutine(svPlayer.RunState());
			}
			else 
			{
				StartCoroutine(svPlayer.UpdateStats());
			}
			
			StartCoroutine(MaintainCrimes());
		}
	}
	
	/// <summary>
	/// Once per second, while the player is alive, each offense loses a second unless the player is
	/// handcuffed. Iterating backward keeps RemoveAt from skipping entries. It stops on death, and
	/// Spawn restarts it.
	/// </summary>
	public IEnumerator MaintainCrimes()
	{
		float delay = 1;
		
		while(!IsDead())
		{
			for(int i=offenses.Count-1; i>=0; i--)
			{
				if (!IsHandcuffed())
				{
					offenses[i].ChangeTimeLeft(-delay);
		
					if (offenses[i].GetTimeLeft() <= 0)
					{
						offenses.RemoveAt(i);
						UpdateWantedLevel();
					}
				}
			}
			
			yield return new WaitForSeconds(delay);
		}
	}
	
	public void UpdateWantedLevel(params object[] args)
	{
		float result = 0;
		
		foreach(ShOffense offense in offenses)
		{
			result += offense.GetCrime().jailtime;
		}
		
		// Each 180 seconds of total jail time is one level, rounded up and capped at
		// maxWantedLevel. For example, 200 + 100 = 300 gives 1.67, so level 2.
		wantedLevel = Mathf.CeilToInt(Mathf.Min(result / 180f, maxWantedLevel));

		if (IsClientMain())
		{
			gameMan.UI.HUD.UpdateWantedStars();

			if (gameMan.UI.currentMenu)
			{
				CrimeMenu menu = gameMan.UI.currentMenu as CrimeMenu;

				// Refreshes an open crime menu only when it shows this player, passing args
				// through.
				if (menu && menu.player == this)
				{
					menu.Refill(args);
				}
			}
		}
	}
	
	public void AddCrime(byte crimeIndex)
	{
		offenses.Add(new ShOffense(gameMan, crimeIndex));
		// AddedCrime shows the message on the client and recomputes the wanted level.
		AddedCrime(crimeIndex);
	}
	
	public void AddCrime(byte crimeIndex, float timeLeft)
	{
		offenses.Add(new ShOffense(gameMan, crimeIndex, timeLeft));
		AddedCrime(crimeIndex);
	}
	
	private void AddedCrime(byte crimeIndex)
	{
		if (gameMan.isClient)
		{
			clPlayer.UI.ShowGameMessage("Committed Crime: " + gameMan.GetCrime(crimeIndex).crimeName);
		}
		
		UpdateWantedLevel(crimeIndex);
	}

	public override byte GetStance()
	{
		return stance.index;
	}
	
	public override ShMovable ActiveMovable()
	{
		if (curVehicle)
		{
			return curVehicle;
		}
		
		return this;
	}
	
	/// <summary>
	/// A passenger controls nothing, so the method returns null; a driver controls the vehicle.
	/// </summary>
	public override ShMovable Controlled()
	{
		if (IsDriving())
		{
			return curVehicle;
		}
		
		else if (IsPassenger())
		{
			return null;
		}
		
		return this;
	}
	
	public override ShPlayer Controller()
	{
		return this;
	}
	
	public bool IsRealPlayer()
	{
		// True for a human player on the server, meaning not server-side AI, or for the main
		// player on a client.
		return ((gameMan.isServer && !svPlayer.IsServerside()) || (gameMan.isClient && clPlayer.isMain));
	}
	
	public bool IsPhysicalPlayer()
	{
		// Players that aren't physical are interpolated in Move instead of being driven by forces.
		return (gameMan.isServer || clPlayer.isMain);
	}
}
