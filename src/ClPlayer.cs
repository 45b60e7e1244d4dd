using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Client half of a player. Every copy follows the server's player packets and shows the body
/// (stance, ragdoll, sounds, voice, over-head text); the copy that is this client's own player
/// (isMain) also turns the keys, the mouse and the microphone into packets for the server.
/// </summary>
public class ClPlayer : ClMovable
{
	[SerializeField]
	protected ShPlayer player;

	public Animator animator;
	public AudioSource consumableSource;
	public AudioSource deathSound;
	public AudioSource equipSound;
	public AudioSource footstepSource;
	public AudioSource voiceSource;
	public Transform headBone;
	public SkinnedMeshRenderer skinnedMeshRenderer;
	public Transform textTransform;

	[System.NonSerialized]
	public bool isMain;
	[System.NonSerialized]
	public TypingState typingState;
	[System.NonSerialized]
	public bool zoom;
	[System.NonSerialized]
	public ShEntity targetEntity;
	[System.NonSerialized]
	public ShEquipable[] equipable = new ShEquipable[4];

	// Ground covered between two footstep sounds.
	const float stepLength = 2f;
	// Seconds the view takes to move to a new stance's height.
	const float stanceTime = 0.25f;
	// Seconds a local chat message stays over the head.
	const float messageTime = 5f;

	Text headText;
	bool nameShown;
	float messageEndTime;
	int stanceChanges;

	AudioClip micClip;
	int micPosition;
	float[] micSamples = new float[GameMan.sampleSize];
	byte[] micPCM = new byte[GameMan.sampleSize * 2];
	FragLabs.Audio.Codecs.Opus.OpusEncoder encoder;
	FragLabs.Audio.Codecs.Opus.OpusDecoder decoder;

	/// <summary>
	/// After the base data the server writes whether this is the receiving client's own player,
	/// then the username.
	/// </summary>
	public override void ClEntityData(NetworkReader reader)
	{
		base.ClEntityData(reader);
		isMain = reader.ReadBoolean();
		player.username = reader.ReadString();
		if (isMain)
		{
			netMan.myPlayer = player;
			netMan.myID = player.ID;
		}
	}

	/// <summary>
	/// For the own player the camera, the HUD and the real drag must be in place here, because
	/// ShEntity.Initialize spawns it right after.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();
		headText = textTransform.GetComponentInChildren<Text>(true);
		textTransform.gameObject.SetActive(false);
		RefreshPlayersMenu();
		if (isMain)
		{
			player.gameMan.mainCamera.SetToPlayer(player);
			UI.StartHUD(player);
			// Started on the UI, which stays active for the whole session.
			UI.StartCoroutine(UI.CheckEventKeys());
			RealPhysicsActive(true);
		}
	}

	public override void Destroy()
	{
		base.Destroy();
		RefreshPlayersMenu();
	}

	/// <summary>An open players menu gains or loses this player's row.</summary>
	void RefreshPlayersMenu()
	{
		PlayersMenu menu = UI.currentMenu as PlayersMenu;
		if (menu)
		{
			menu.Refill(player);
		}
	}

	/// <summary>
	/// The own player is enabled by its first Spawn, after ClEntityData has set isMain.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();
		if (isMain)
		{
			StartCoroutine(MainInput());
		}
	}

	/// <summary>
	/// After the movable data the server writes the held item, the worn items, the stance, the
	/// vehicle ID (0 for none) and the seat.
	/// </summary>
	public override void ClActivateEntity(NetworkReader reader)
	{
		base.ClActivateEntity(reader);
		short equipableIndex = reader.ReadInt16();
		byte[] wearables = reader.ReadBytesAndSize();
		byte stanceIndex = reader.ReadByte();
		short vehicleID = reader.ReadInt16();
		byte seat = reader.ReadByte();
		ClSetEquipable(equipableIndex);
		player.DeserializeWearables(wearables);
		if (vehicleID != 0)
		{
			ClEnterVehicle(vehicleID, seat);
		}
		StartCoroutine(ClSetStance(stanceIndex));
	}

	/// <summary>
	/// Every frame while enabled: a footstep sound for each stepLength of ground covered, and the
	/// over-head text turned to the camera. The dead check comes first because this also runs once
	/// when the prefab is instantiated, before the player is set up and while health is 0.
	/// </summary>
	public override IEnumerator MoveEffects()
	{
		float distance = 0;
		while (true)
		{
			if (!player.IsDead() && !player.curVehicle && player.Grounded())
			{
				distance += Vector3.ProjectOnPlane(player.positionRB.velocity, Vector3.up).magnitude * Time.deltaTime;
				if (distance >= stepLength)
				{
					distance = 0;
					footstepSource.clip = player.gameMan.footstepClips[Random.Range(0, player.gameMan.footstepClips.Length)];
					footstepSource.Play();
				}
			}
			if (headText && textTransform.gameObject.activeSelf)
			{
				textTransform.rotation = player.gameMan.mainCamera.worldCameraT.rotation;
			}
			yield return null;
		}
	}

	public override void PlayHitEffect(RaycastHit hit)
	{
		player.gameMan.bloodBuffer.Execute(hit);
	}

	/// <summary>
	/// The own player's input, once per frame for as long as it is enabled. Movement is read unless
	/// a chat box has the keyboard; the other gameplay keys only while the cursor is locked, that
	/// is while no menu is open.
	/// </summary>
	IEnumerator MainInput()
	{
		GameMan gameMan = player.gameMan;
		MainCamera mainCamera = gameMan.mainCamera;
		while (true)
		{
			if (!player.IsDead())
			{
				Aim();
				ShMovable controlled = player.Controlled();
				if (controlled)
				{
					if (typingState == TypingState.None)
					{
						controlled.clMovable.UpdateInputs();
					}
					else if (controlled.forwardInput != 0 || controlled.sidewaysInput != 0 || controlled.mode != MoveMode.Normal)
					{
						// Keys typed into a chat box must not move the player, so it stops instead.
						controlled.ResetInputs();
						netMan.SendToServer(Channel.Reliable, SvPacket.UpdateInput, (sbyte)0, (sbyte)0, MoveMode.Normal);
					}
				}
				mainCamera.GetMouseInput();
				if (UI.lockedCursor)
				{
					GameplayKeys();
				}
				bool newZoom = UI.lockedCursor && gameMan.GetKeyDown(Key.Zoom);
				if (newZoom != zoom)
				{
					zoom = newZoom;
					player.curEquipable.clEquipable.StartZoom();
				}
			}
			if (UI.lockedCursor)
			{
				if (gameMan.GetKeyDown(Key.GlobalChat))
				{
					UI.ShowChatMenu(TypingState.Global);
				}
				else if (gameMan.GetKeyDown(Key.LocalChat))
				{
					UI.ShowChatMenu(TypingState.Local);
				}
				else if (gameMan.GetKeyDown(Key.MissonMenu))
				{
					UI.ShowPlayersMenu();
				}
				if (gameMan.GetKeyDown(Key.Screenshot))
				{
					StartCoroutine(mainCamera.Screenshot());
				}
			}
			VoiceInput();
			mainCamera.HandleCamera();
			yield return null;
		}
	}

	void GameplayKeys()
	{
		GameMan gameMan = player.gameMan;
		if (gameMan.GetKeyDown(Key.Fire1) && player.Fire())
		{
			netMan.SendToServer(Channel.Reliable, SvPacket.Fire);
		}
		if (gameMan.GetKeyDown(Key.Jump) && !player.curVehicle && player.Grounded())
		{
			player.Jump();
			ClJump();
			netMan.SendToServer(Channel.Reliable, SvPacket.Jump);
		}
		// Seated players are in the crouch stance, so crouching is left alone in a vehicle.
		if (!player.curVehicle)
		{
			bool crouch = gameMan.GetKeyDown(Key.Crouch);
			if (crouch && player.GetStance() == StanceIndex.Stand)
			{
				SetStanceInput(StanceIndex.Crouch);
			}
			else if (!crouch && player.GetStance() == StanceIndex.Crouch)
			{
				SetStanceInput(StanceIndex.Stand);
			}
		}
		if (gameMan.GetKeyDown(Key.Reload))
		{
			ShGun gun = player.curEquipable as ShGun;
			if (gun && gun.CanReload())
			{
				gun.ReloadStart();
				netMan.SendToServer(Channel.Reliable, SvPacket.Reload);
			}
		}
		// The server answers with SetEquipable, which runs ClSetEquipable.
		for (int i = 0; i < equipable.Length; i++)
		{
			if (gameMan.GetKeyDown(Key.Item1 + i))
			{
				netMan.SendToServer(Channel.Reliable, SvPacket.TrySetEquipable, equipable[i].index);
			}
		}
		if (gameMan.GetKeyDown(Key.Hands))
		{
			netMan.SendToServer(Channel.Reliable, SvPacket.TrySetEquipable, gameMan.hands.index);
		}
		if (gameMan.GetKeyDown(Key.Surrender))
		{
			netMan.SendToServer(Channel.Reliable, SvPacket.TrySetEquipable, gameMan.surrender.index);
		}
		if (gameMan.GetKeyDown(Key.Use))
		{
			UI.EntityActionMenu();
		}
		if (gameMan.GetKeyDown(Key.ChangeCamera))
		{
			gameMan.mainCamera.SetCamera(!gameMan.mainCamera.onPlayer);
		}
	}

	/// <summary>
	/// The server does not send the own stance choice back, so it is applied here as well.
	/// </summary>
	void SetStanceInput(byte stanceIndex)
	{
		StartCoroutine(ClSetStance(stanceIndex));
		netMan.SendToServer(Channel.Reliable, SvPacket.Stance, stanceIndex);
	}

	/// <summary>
	/// The entity under the view within actionDistance becomes targetEntity and is outlined. With
	/// nothing aimed at, the target is the player itself, so Use offers its own actions.
	/// </summary>
	void Aim()
	{
		ShEntity target = player;
		RaycastHit hit;
		// Mask -7 leaves out layers 1 and 2; the own player's colliders are on layer 2.
		if (Physics.Raycast(player.originT.position, player.originT.forward, out hit, ShPlayer.actionDistance, -7))
		{
			ShEntity hitEntity = hit.collider.GetComponentInParent<ShEntity>();
			if (hitEntity)
			{
				target = hitEntity;
			}
		}
		if (target != targetEntity)
		{
			if (targetEntity && targetEntity != player)
			{
				targetEntity.clEntity.HighlightEntity(false);
			}
			if (target != player)
			{
				target.clEntity.HighlightEntity(true);
			}
			targetEntity = target;
		}
	}

	/// <summary>
	/// While VoiceChat is held the microphone records at transmitFrequency, and each sampleSize
	/// samples recorded go out as one Opus frame on the unreliable channel. Releasing the key (or
	/// typing) ends the recording.
	/// </summary>
	void VoiceInput()
	{
		if (typingState == TypingState.None && player.gameMan.GetKeyDown(Key.VoiceChat))
		{
			if (!micClip)
			{
				if (encoder == null)
				{
					encoder = FragLabs.Audio.Codecs.Opus.OpusEncoder.Create(GameMan.transmitFrequency, 1, FragLabs.Audio.Codecs.Opus.Application.Voip);
				}
				// A one-second looping clip; frames are read out of it long before it wraps.
				micClip = Microphone.Start(null, true, 1, GameMan.transmitFrequency);
				micPosition = 0;
			}
			int position = Microphone.GetPosition(null);
			while ((position - micPosition + micClip.samples) % micClip.samples >= GameMan.sampleSize)
			{
				micClip.GetData(micSamples, micPosition);
				// 16-bit little-endian PCM, as the encoder takes it.
				for (int i = 0; i < micSamples.Length; i++)
				{
					short sample = (short)(Mathf.Clamp(micSamples[i], -1f, 1f) * short.MaxValue);
					micPCM[2 * i] = (byte)sample;
					micPCM[2 * i + 1] = (byte)(sample >> 8);
				}
				int encodedLength;
				byte[] encoded = encoder.Encode(micPCM, micPCM.Length, out encodedLength);
				// Only the used bytes go out, which keeps the packet within one unreliable message.
				netMan.SendToServer(Channel.Unreliable, SvPacket.VoiceChat, new SizedArray(encoded, encodedLength));
				micPosition = (micPosition + GameMan.sampleSize) % micClip.samples;
			}
		}
		else if (micClip)
		{
			Microphone.End(null);
			micClip = null;
		}
	}

	/// <summary>
	/// Plays one voice frame of this player: the decoded sound becomes the voice source's clip.
	/// Each speaker has its own decoder, because Opus decoding follows the stream.
	/// </summary>
	public void ClVoiceChat(byte[] data)
	{
		if (decoder == null)
		{
			decoder = FragLabs.Audio.Codecs.Opus.OpusDecoder.Create(GameMan.transmitFrequency, 1);
		}
		int decodedLength;
		byte[] pcm = decoder.Decode(data, data.Length, out decodedLength);
		float[] samples = new float[decodedLength / 2];
		for (int i = 0; i < samples.Length; i++)
		{
			samples[i] = (short)(pcm[2 * i] | pcm[2 * i + 1] << 8) / (float)short.MaxValue;
		}
		AudioClip clip = AudioClip.Create("Voice", samples.Length, 1, GameMan.transmitFrequency, false);
		clip.SetData(samples, 0);
		// Clips made at run time stay in memory until destroyed.
		if (voiceSource.clip)
		{
			Destroy(voiceSource.clip);
		}
		voiceSource.clip = clip;
		voiceSource.Play();
	}

	/// <summary>
	/// Another player jumped; the jump itself reaches this copy through its position updates.
	/// </summary>
	public void ClJump()
	{
		animator.SetTrigger("jump");
	}

	/// <summary>
	/// Sets the stance at once, turns the ragdoll on for a fall and off when leaving it, then moves
	/// the view from its old height to the new one over stanceTime. A newer stance change ends the
	/// move of an older one.
	/// </summary>
	public IEnumerator ClSetStance(byte stanceIndex)
	{
		int change = ++stanceChanges;
		bool wasRagdoll = player.GetStance() == StanceIndex.Ragdoll;
		Transform rotationT = player.GetRotationT();
		Vector3 startOffset = rotationT.localPosition;
		player.SetStance(stanceIndex);
		if (player.GetStance() == StanceIndex.Ragdoll)
		{
			SetRagdoll(true);
		}
		else if (wasRagdoll)
		{
			SetRagdoll(false);
		}
		Vector3 endOffset = player.stance.offset;
		float progress = 0;
		while (change == stanceChanges && progress < 1)
		{
			rotationT.localPosition = Vector3.Lerp(startOffset, endOffset, progress);
			progress += Time.deltaTime / stanceTime;
			yield return null;
		}
		if (change == stanceChanges)
		{
			rotationT.localPosition = endOffset;
		}
	}

	/// <summary>
	/// The server seats the player in the crouch stance and sends no Stance packet for it.
	/// </summary>
	public void ClEnterVehicle(short vehicleID, byte seat)
	{
		player.EnterVehicle(netMan.FindByID<ShVehicle>(vehicleID), seat);
		StartCoroutine(ClSetStance(StanceIndex.Crouch));
	}

	public void ClExitVehicle()
	{
		player.ExitVehicle();
		StartCoroutine(ClSetStance(StanceIndex.Stand));
	}

	/// <summary>
	/// A zoom belongs to the item it was started with, which is gone now.
	/// </summary>
	public void ClSetEquipable(short equipableIndex)
	{
		player.SetEquipable(equipableIndex);
		if (isMain)
		{
			player.gameMan.mainCamera.CancelZoom();
			UI.HUD.UpdateHUDAmmo();
		}
	}

	/// <summary>
	/// DestroyCurrentMenu, not CloseMenu: closing the trade menu would cancel the trade again.
	/// </summary>
	public void ClFinishTrade(bool good)
	{
		player.FinishTrade(good);
		UI.DestroyCurrentMenu();
	}

	public void ClGetJob()
	{
		player.hasJob = true;
	}

	public void ClLoseJob()
	{
		player.hasJob = false;
	}

	/// <summary>
	/// The trade partner finalized (false) or confirmed (true), so this side may confirm.
	/// </summary>
	public void ClUnlockButtons(bool otherConfirmed)
	{
		TradeMenu menu = UI.currentMenu as TradeMenu;
		if (menu)
		{
			menu.confirmButton.interactable = true;
			menu.confirmButtonText.text = otherConfirmed ? "Other Confirmed" : "Other Finalized";
		}
	}

	/// <summary>
	/// This side finalized or confirmed: its offer is locked and it cannot confirm until the
	/// partner moves.
	/// </summary>
	public void ClLockButtons()
	{
		player.lockedTrade = true;
		TradeMenu menu = UI.currentMenu as TradeMenu;
		if (menu)
		{
			menu.confirmButton.interactable = false;
		}
	}

	public void ClSearching(short entityID, byte[] items)
	{
		player.otherEntity = netMan.FindByID(entityID);
		player.otherEntity.inventory.DeserializeMyItems(items);
		UI.ShowSearchingInventory();
	}

	/// <summary>
	/// A freshly dropped briefcase is announced on another channel than this view, so it may not
	/// be known yet.
	/// </summary>
	public void ClView(short entityID, byte[] items)
	{
		player.otherEntity = netMan.FindByID(entityID);
		if (player.otherEntity)
		{
			player.otherEntity.inventory.DeserializeMyItems(items);
			UI.ShowViewInventory();
		}
	}

	public void ClShopping(short merchantID, byte[] items)
	{
		player.otherEntity = netMan.FindByID(merchantID);
		player.otherEntity.inventory.DeserializeShop(items);
		UI.ShowShoppingingInventory();
	}

	public void ClShowSearchedInventory()
	{
		UI.ShowSearchedInventory();
	}

	public void ClShowTradeInventory(short otherID)
	{
		player.otherEntity = netMan.FindByID(otherID);
		UI.ShowTradeInventory();
	}

	public void ClShowATMMenu(int bankBalance)
	{
		UI.ShowATMMenu(bankBalance);
	}

	public void ClUpdateShopValue(short itemIndex, int value)
	{
		// The shop's copy here may have lost the item already (its delta came first).
		if (player.otherEntity.inventory.myItems.TryGetValue(itemIndex, out ShInventoryItem invItem))
		{
			invItem.currentValue = value;
			UI.RefreshInventory(invItem.item);
		}
	}

	public void ClSendToJail(float jailTime)
	{
		player.SendToJail();
		UI.ShowTimer(jailTime);
	}

	/// <summary>
	/// Shown over this player's head for messageTime, then the name returns if it was shown.
	/// </summary>
	public void ClLocalChatMessage(string message)
	{
		StartCoroutine(ShowMessage(message));
	}

	IEnumerator ShowMessage(string message)
	{
		messageEndTime = Time.time + messageTime;
		headText.text = message;
		textTransform.gameObject.SetActive(true);
		yield return new WaitForSeconds(messageTime);
		// A newer message has moved messageEndTime on and clears the text itself.
		if (Time.time >= messageEndTime)
		{
			headText.text = player.username;
			textTransform.gameObject.SetActive(nameShown);
		}
	}

	/// <summary>
	/// A message over the head stays until its time is up.
	/// </summary>
	void ShowName(bool show)
	{
		nameShown = show;
		if (Time.time >= messageEndTime)
		{
			headText.text = player.username;
			textTransform.gameObject.SetActive(show);
		}
	}

	/// <summary>
	/// While the own player lives, the player it aims at shows its name over its head.
	/// </summary>
	public IEnumerator CheckName()
	{
		ShPlayer named = null;
		while (!player.IsDead())
		{
			ShPlayer target = targetEntity as ShPlayer;
			if (target == player)
			{
				target = null;
			}
			if (target != named)
			{
				if (named)
				{
					named.clPlayer.ShowName(false);
				}
				if (target)
				{
					target.clPlayer.ShowName(true);
				}
				named = target;
			}
			yield return null;
		}
		if (named)
		{
			named.clPlayer.ShowName(false);
		}
	}

	/// <summary>
	/// Sends the controlled body's pose every send interval until death. Driving or riding, the
	/// player's own view goes separately, since the pose is then the vehicle's or absent.
	/// </summary>
	public IEnumerator SendUpdatesToServer()
	{
		while (!player.IsDead())
		{
			ShMovable controlled = player.Controlled();
			if (controlled)
			{
				netMan.SendToServer(Channel.Unreliable, SvPacket.UpdateMovable, controlled.ID, controlled.GetPosition(), controlled.GetRotation());
			}
			if (controlled != player)
			{
				netMan.SendToServer(Channel.Unreliable, SvPacket.UpdateRotation, player.GetRotation());
			}
			yield return new WaitForSeconds(1f / Network.sendRate);
		}
	}

	/// <summary>
	/// The int comes from the inventory buttons; the server reads a short.
	/// </summary>
	public void SendWearable(int wearableIndex)
	{
		netMan.SendToServer(Channel.Reliable, SvPacket.SetWearable, (short)wearableIndex);
	}

	/// <summary>
	/// Hot-key slots are the client's own; the server hears of a slot only when its key is pressed.
	/// </summary>
	public void ChangeEquipment(int slot, ShEquipable item)
	{
		equipable[slot] = item;
	}

	/// <summary>
	/// Slots holding an item that needs an inventory count go back to hands once none is left.
	/// </summary>
	public void CheckClientEquipment()
	{
		for (int i = 0; i < equipable.Length; i++)
		{
			if (equipable[i].needItem && player.playerInventory.MyItemCount(equipable[i].index) == 0)
			{
				ChangeEquipment(i, player.gameMan.hands);
			}
		}
	}

	/// <summary>
	/// A worn item's mesh is skinned to this body's skeleton; ShWearable then destroys its own.
	/// </summary>
	public void AssignToActor(SkinnedMeshRenderer skinnedMesh)
	{
		skinnedMesh.rootBone = skinnedMeshRenderer.rootBone;
	}

	/// <summary>
	/// In first person the held item is drawn only by the first-person camera, on its layer.
	/// </summary>
	public void SetFirstPerson(bool firstPerson)
	{
		player.curEquipable.gameObject.layer = firstPerson ? GameMan.firstPersonLayer : GameMan.defaultLayer;
		player.gameMan.mainCamera.firstPersonCamera.enabled = firstPerson;
	}

	/// <summary>
	/// The head is scaled away while the camera sits in it.
	/// </summary>
	public void HeadHidden(bool hidden)
	{
		headBone.localScale = hidden ? Vector3.zero : Vector3.one;
	}

	/// <summary>
	/// The ragdoll is the skeleton under the body mesh's root bone: as a ragdoll its rigidbodies
	/// fall freely and its colliders are on, with the animator off; otherwise the other way round.
	/// </summary>
	public void SetRagdoll(bool ragdoll)
	{
		animator.enabled = !ragdoll;
		Transform skeleton = skinnedMeshRenderer.rootBone;
		foreach (Rigidbody rb in skeleton.GetComponentsInChildren<Rigidbody>())
		{
			rb.isKinematic = !ragdoll;
		}
		foreach (Collider c in skeleton.GetComponentsInChildren<Collider>())
		{
			c.enabled = ragdoll;
		}
	}

	// Actions on this player for the local player's entity action menu, bound by name through
	// ClActionable. Those on another player need it alive and not the local player itself.

	bool OtherAlive()
	{
		return player != netMan.myPlayer && !player.IsDead();
	}

	void SendWithID(byte packet)
	{
		netMan.SendToServer(Channel.Reliable, packet, player.ID);
	}

	public bool InventoryTest()
	{
		return player == netMan.myPlayer;
	}

	public void InventoryAction()
	{
		UI.ShowEquipmentInventory();
	}

	public bool TradeTest()
	{
		return OtherAlive();
	}

	public void TradeAction()
	{
		SendWithID(SvPacket.TradeRequest);
	}

	public bool HandsUpTest()
	{
		return OtherAlive();
	}

	public void HandsUpAction()
	{
		SendWithID(SvPacket.HandsUp);
	}

	/// <summary>
	/// Also offered on the local player itself, for its own crimes.
	/// </summary>
	public bool ShowCrimesTest()
	{
		return !player.IsDead();
	}

	public void ShowCrimesAction()
	{
		SendWithID(SvPacket.ShowCrimes);
	}

	/// <summary>
	/// A player can be searched once it has surrendered or is handcuffed.
	/// </summary>
	public bool SearchTest()
	{
		return OtherAlive() && (player.IsSurrendered() || player.IsHandcuffed());
	}

	public void SearchAction()
	{
		SendWithID(SvPacket.Search);
	}

	public bool ShopTest()
	{
		return OtherAlive() && player.inventory is ShMerchantInventory;
	}

	public void ShopAction()
	{
		SendWithID(SvPacket.Shop);
	}

	public bool GetJobTest()
	{
		return OtherAlive() && player.isEmployer && !netMan.myPlayer.hasJob;
	}

	public void GetJobAction()
	{
		SendWithID(SvPacket.GetJob);
	}

	public bool QuitJobTest()
	{
		return OtherAlive() && player.isEmployer && netMan.myPlayer.hasJob;
	}

	public void QuitJobAction()
	{
		SendWithID(SvPacket.QuitJob);
	}

	public bool RestrainTest()
	{
		return OtherAlive() && player.IsArrested();
	}

	public void RestrainAction()
	{
		SendWithID(SvPacket.Restrain);
	}

	public bool UnrestrainTest()
	{
		return OtherAlive() && player.IsRestrained();
	}

	public void UnrestrainAction()
	{
		SendWithID(SvPacket.Unrestrain);
	}

	public bool FreeTest()
	{
		return OtherAlive() && player.IsHandcuffed();
	}

	public void FreeAction()
	{
		SendWithID(SvPacket.Free);
	}

	/// <summary>
	/// The car is the one the local player used last, which needs a free passenger seat.
	/// </summary>
	public bool PlaceInCarTest()
	{
		ShVehicle car = netMan.myPlayer.recentVehicle;
		byte seat;
		return OtherAlive() && player.IsHandcuffed() && !player.curVehicle && car && car.EmptyPassenger(out seat);
	}

	public void PlaceInCarAction()
	{
		netMan.SendToServer(Channel.Reliable, SvPacket.PlaceInCar, player.ID, netMan.myPlayer.recentVehicle.ID);
	}

	public bool RemoveFromCarTest()
	{
		return OtherAlive() && player.IsHandcuffed() && player.curVehicle;
	}

	public void RemoveFromCarAction()
	{
		SendWithID(SvPacket.RemoveFromCar);
	}

	public bool JailTest()
	{
		return netMan.myPlayer.hasJob && OtherAlive() && player.IsHandcuffed() && player.InJailRange();
	}

	public void JailAction()
	{
		SendWithID(SvPacket.PlaceInJail);
	}

	public bool DrugTestTest()
	{
		return netMan.myPlayer.hasJob && OtherAlive();
	}

	public void DrugTestAction()
	{
		SendWithID(SvPacket.DrugTest);
	}
}
