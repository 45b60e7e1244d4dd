/*
 * Client-side menu and HUD manager: on start it either hands over to a batchmode server, which
 * destroys this UI, or opens the main menu. Full-screen menus go through ShowMenu, which closes
 * the current Menu and keeps exactly one instance in currentMenu. The action menu, HUD, timer,
 * counter and mission vote are separate overlays with their own fields. Message boxes are trimmed
 * to messageLimit entries. The Cancel coroutine and focus changes use currentMenu to decide
 * between closing menus, pausing and locking the cursor.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

public class UI : MonoBehaviour {

	[SerializeField] GameMan gameMan;
	public EventSystem eventSystem;
	public RectTransform UIRect;
	[SerializeField] GameObject mainMenu;
	[SerializeField] GameObject entityActionMenu;
	[SerializeField] GameObject timescaleMenu;
	[SerializeField] GameObject equipmentInventoryMenu;
	[SerializeField] GameObject viewInventoryMenu;
	[SerializeField] GameObject shoppingInventoryMenu;
	[SerializeField] GameObject searchingInventoryMenu;
	[SerializeField] GameObject searchedInventoryMenu;
	[SerializeField] GameObject tradeInventoryMenu;
	[SerializeField] GameObject ATMMenu;
	[SerializeField] GameObject playersMenu;
	[SerializeField] GameObject loginMenu;
	[SerializeField] GameObject registerMenu;
	[SerializeField] GameObject chatMenu;
	[SerializeField] GameObject pauseMenu;
	[SerializeField] GameObject serverInfoMenu;
	[SerializeField] GameObject gameMessagePrefab;
	[SerializeField] GameObject inventoryMessagePrefab;
	[SerializeField] Transform gameMessageBox;
	[SerializeField] Transform inventoryMessageBox;
	[SerializeField] GameObject crimeMenu;
	[SerializeField] GameObject HUDPrefab;
	[SerializeField] GameObject timerPrefab;
	[SerializeField] GameObject counterPrefab;
	[SerializeField] GameObject missionVotePrefab;
	[System.NonSerialized] public bool lockedCursor;
	[System.NonSerialized] public Menu currentMenu;
	[System.NonSerialized] public ActionMenu currentActionMenu;
	[System.NonSerialized] public HUD HUD;
	[System.NonSerialized] public Timer timer;
	[System.NonSerialized] public Counter counter;
	[System.NonSerialized] public MissionVote missionVote;

	[SerializeField] int messageLimit;

	public void StartMainMenu() {
		ShowMenu(mainMenu);
	}

	void Start() {

		SetCursorLocked(false);

		// A command line that contains the batchmode argument starts the server and skips every
		// menu.
		if (System.Environment.CommandLine.Contains(gameMan.batchmodeArgument)) {
			StartServer();
			return;
		}

		StartMainMenu();
	}

	public void StartServer() {

		// The server runs capped at 30 frames per second, and the UI object is destroyed because a
		// server needs no interface.
		Application.targetFrameRate = 30;
		DestroyCurrentMenu();
		gameMan.InitializeServer();
		Destroy(gameObject);
	}

	public void SetCursorLocked(bool locked) {
		lockedCursor = locked;
		Cursor.visible = !locked;
		if (locked) {
			Cursor.lockState = CursorLockMode.Locked;
		} else {
			Cursor.lockState = CursorLockMode.None;
		}
	}

	public void EntityActionMenu() {
		// Only one action menu exists at a time; it targets the entity the local client player
		// currently has targeted.
		if (!currentActionMenu) {
			GameObject menu = Instantiate(entityActionMenu,UIRect, false);
			EntityActionMenu actionMenu = menu.GetComponent<EntityActionMenu>();
			actionMenu.InitializeEntityActionMenu(gameMan, gameMan.clNetMan.myPlayer.clPlayer.targetEntity);
			currentActionMenu = actionMenu;
		}
	}

	public void StartHUD(ShPlayer player) { 
		GameObject menu = Instantiate(HUDPrefab, UIRect, false);
		HUD = menu.GetComponent<HUD>();
		HUD.Initialize(player);
	}

	public void ShowTimer(float time) {
		// Any earlier timer is removed first, so a new call replaces the countdown instead of
		// stacking.
		DestroyTimer();
		GameObject menu = Instantiate(timerPrefab, UIRect, false);
		timer = menu.GetComponent<Timer>();
		timer.Initialize(time);
	}

	public void DestroyTimer() {
		if (timer) {
			Destroy(timer.gameObject);
		}
	}

	public void UpdateCounter(short count) {
		// Zero or negative counts remove the counter; a positive count creates it on demand. After
		// Destroy, Unity's null check on counter is true, so a later positive count makes a new
		// one.
		if (count > 0) {
			if (counter == null) {
				counter = Instantiate(counterPrefab, UIRect, false).GetComponent<Counter>();
			}
			counter.UpdateCount(count);
		} else if (counter) {
			Destroy(counter.gameObject);
		}
	}

	public void ShowMissionVoteMenu(byte missionIndex) {
		if (missionVote) {
			Destroy(missionVote.gameObject);
		}
		missionVote = Instantiate(missionVotePrefab, UIRect, false).GetComponent<MissionVote>();
		missionVote.Initialize(gameMan, missionIndex);
	}

	public void ShowTimescaleMenu() {
		ShowMenu(timescaleMenu);
	}

	public void ShowEquipmentInventory() {
		ShowMenu(equipmentInventoryMenu);
	}

	public void ShowViewInventory() {
		ShowMenu(viewInventoryMenu);
	}

	public void ShowShoppingingInventory() {
		ShowMenu(shoppingInventoryMenu);
	}

	public void ShowSearchingInventory() {
		ShowMenu(searchingInventoryMenu);
	}

	public void ShowSearchedInventory() {
		ShowMenu(searchedInventoryMenu);
	}

	public void ShowTradeInventory() {
		ShowMenu(tradeInventoryMenu);
	}

	public void ShowATMMenu(int bankBalance) {
		ShowMenu(ATMMenu);
		// The balance is set only when the instantiated menu really is an ATMMenu.
		ATMMenu atmMenu = currentMenu as ATMMenu;
		if (atmMenu) {
			atmMenu.UpdateBalance(bankBalance);
		}
	}

	public void ShowPlayersMenu() {
		ShowMenu(playersMenu);
	}

	public void ShowLoginMenu() {
		ShowMenu(loginMenu);
	}

	public void ShowRegisterMenu() {
		ShowMenu(registerMenu);
	}

	public void FailPassword() {
		// A failed password is reported only while a CredentialMenu is open; otherwise nothing
		// happens.
		CredentialMenu cred = currentMenu as CredentialMenu;
		if (cred) {
			cred.Fail();
		}
	}

	public void ShowChatMenu(TypingState state) {
		gameMan.clNetMan.myPlayer.clPlayer.typingState = state;
		ShowMenu(chatMenu);
	}

	void LimitChildren(Transform t, int limit) {
		// New messages are appended last, so this destroys the oldest: with limit 5 and 7
		// children, extra is 2 and children 1 and 0 go. Destroy is deferred, so the indices stay
		// valid during the loop.
		int extra = t.childCount - limit;
		while (extra > 0) {
			Destroy(t.GetChild(--extra).gameObject);
		}
	}

	public void ShowGameMessage(string message) {
		GameObject menu = Instantiate(gameMessagePrefab, gameMessageBox, false);
		Message msg = menu.GetComponent<Message>();
		msg.messageText.color = Color.red;
		msg.messageText.text = message;
		LimitChildren(gameMessageBox, messageLimit);
	}

	public void ShowChatMessage(ShPlayer player, string message) {
		GameObject menu = Instantiate(gameMessagePrefab, gameMessageBox, false);
		Message msg = menu.GetComponent<Message>();
		msg.messageText.text = player.username + ": " + message;
		LimitChildren(gameMessageBox, messageLimit);
	}

	public void ShowInventoryMessage(ShItem item, int amount) {
		GameObject menu = Instantiate(inventoryMessagePrefab, inventoryMessageBox, false);
		Message msg = menu.GetComponent<Message>();
		// Gains show green; zero or losses show red with the signed amount.
		if (amount > 0) {
			msg.messageText.text = amount.ToString() + " " + item.itemName;
			msg.messageText.color = Color.green;
		} else {
			msg.messageText.text = amount.ToString() + " " + item.itemName;
			msg.messageText.color = Color.red;
		}
		LimitChildren(inventoryMessageBox, messageLimit);
	}

	public void ShowPauseMenu() {
		ShowMenu(pauseMenu);
	}

	public void ShowCrimeMenu(ShPlayer player) {
		ShowMenu(crimeMenu, player);
	}

	public void ShowServerInfoMenu(string serverInfo) {
		ShowMenu(serverInfoMenu, serverInfo);
	}

	public void RefreshInventory(params object[] args) {
		InventoryMenu  invMenu = currentMenu as InventoryMenu;
		if (invMenu) {
			invMenu.Refill(args);
		}
		// The HUD ammo is refreshed even with no inventory menu open, so StartHUD must have run
		// first.
		HUD.UpdateHUDAmmo();
	}

	public void ShowMenu(GameObject menu, params object[] args) {
		CloseCurrentMenu();
		// Clients unlock the cursor so the new menu can be clicked.
		if (gameMan.isClient) {
			SetCursorLocked(false);
		}

		GameObject newMenu = Instantiate(menu, UIRect, false);
		currentMenu = newMenu.GetComponent<Menu>();
		currentMenu.Initialize(gameMan, args);
	}

	public void DestroyActionMenu() {
		if (currentActionMenu) { Destroy(currentActionMenu.gameObject); }
	}

	public void CloseCurrentMenu() {
		if (currentMenu) {
			currentMenu.CloseMenu();
		}
	}

	public void DestroyCurrentMenu() {
		if (currentMenu) {
			currentMenu.DestroyMenu();
		}
	}

	void OnApplicationFocus(bool focusStatus) {
		if (gameMan.isServer) { return; }
		// The cursor locks only when the window gains focus with no menu open.
		SetCursorLocked(focusStatus && currentMenu == null);
	}

	/// <summary>
	/// Runs until stopped, checking input once per frame: Cancel closes any open menu and the
	/// action menu, or opens the pause menu when neither is open.
	/// </summary>
	public IEnumerator CheckEventKeys() {
		while (true) {

			if (Input.GetButtonDown("Cancel")) {
				if (currentMenu || currentActionMenu) {
					CloseCurrentMenu();
					DestroyActionMenu();
				} else {
					ShowPauseMenu();
				}
			}

			yield return null;
		}
	}
}
