// The UI: the UI object (UI, EventSystem, UIRect and the two message boxes) and every menu and widget prefab
// under Scene.prefabs, each with the Text/Button/InputField/Toggle children its fields name and a Button for
// each method a prefab button calls. A Button is named by its method and labelled by it in words (CloseMenu:
// "Close", CloseSubmenu: "Back", RefreshHosts: "Refresh"); list rows open the button action menu.
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

static partial class Scene
{
    static void BuildUI()
    {
        // Every UI object gets a RectTransform as its first component, ahead of the requested
        // types.
        GameObject UIObj(string name, Transform parent, params System.Type[] types)
        {
            System.Type[] all = new System.Type[types.Length + 1];
            all[0] = typeof(RectTransform);
            types.CopyTo(all, 1);
            return Obj(name, parent, all);
        }

        T Comp<T>(string name, Transform parent) where T : Component
        {
            return UIObj(name, parent, typeof(T)).GetComponent<T>();
        }

        // Builds the named menu or widget under Scene.prefabs and returns its component. It
        // shadows Scene.Prefab(string) inside this method.
        T Prefab<T>(string name) where T : Component
        {
            return Comp<T>(name, prefabs);
        }

        RectTransform Panel(Transform parent, string name)
        {
            return (RectTransform)UIObj(name, parent).transform;
        }

        Text Label(Transform parent, string name, string text = "")
        {
            Text label = Comp<Text>(name, parent);
            label.text = text;
            return label;
        }

        // The control's text is a child Text named "Label". For example, the trade menu later
        // finds its confirm button's text through that child.
        T Labelled<T>(string name, Transform parent, string label) where T : Component
        {
            T control = Comp<T>(name, parent);
            Label(control.transform, "Label", label);
            return control;
        }

        // A Text child for each named field of the component, named by the field.
        void Texts(Component target, params string[] fields)
        {
            // Each field is assigned the Text that was just made, so the menu script and the
            // hierarchy share the same object.
            foreach (string field in fields)
                Set(target, field, Label(target.transform, field));
        }

        Button B(Component target, string method)
        {
            // Three methods get fixed words. Every other method gets a space before each capital
            // that follows a lowercase letter, so FinalizeTrade becomes "Finalize Trade" and
            // AdminPanel becomes "Admin Panel", while a run of capitals such as ATM stays whole.
            string words = method == "CloseMenu" ? "Close" : method == "CloseSubmenu" ? "Back" : method == "RefreshHosts" ? "Refresh"
                : Regex.Replace(method, "(?<=[a-z])(?=[A-Z])", " ");
            // The button object is named after the method, and clicking it calls that method on
            // the target.
            Button button = Labelled<Button>(method, target.transform, words);
            button.onClick.AddPersistentListener(target, method);
            return button;
        }

        void Buttons(Component target, params string[] methods)
        {
            foreach (string method in methods)
                B(target, method);
        }

        // A list row prefab: its Button opens the action menu, its actions are label/test/action triples.
        T Row<T>(GameObject actionMenu, string[] texts, params string[] actions) where T : ClButton
        {
            // The row object is named after its row type and carries a Button along with that
            // type.
            GameObject go = UIObj(typeof(T).Name, prefabs, typeof(Button), typeof(T));
            T row = go.GetComponent<T>();
            Texts(row, texts);
            row.button = go.GetComponent<Button>();
            row.button.onClick.AddPersistentListener(row, "ShowActionMenu");
            row.buttonTransform = go.transform;
            row.actionMenu = actionMenu;
            // The action strings are read in threes, and integer division drops any leftover. The
            // item row passes no strings, so its actions array is empty.
            row.actions = new Action[actions.Length / 3];
            for (int i = 0; i < row.actions.Length; i++)
                row.actions[i] = new Action { label = actions[3 * i], testName = actions[3 * i + 1], actionName = actions[3 * i + 2] };
            return row;
        }

        // The login and register menus share this layout: two input fields, a help text and a
        // Confirm button, differing only in their fail message.
        T Credentials<T>(string name, string failMessage) where T : CredentialMenu
        {
            T menu = Prefab<T>(name);
            Set(menu, "usernameField", Comp<InputField>("Username", menu.transform), "passwordField", Comp<InputField>("Password", menu.transform),
                "failMessage", failMessage);
            Texts(menu, "helpText");
            Set(menu, "confirmButton", B(menu, "Confirm"));
            return menu;
        }

        // The root object carries both UI and EventSystem, and its RectTransform later becomes
        // UIRect.
        GameObject uiObj = UIObj("UI", null, typeof(UI), typeof(EventSystem));
        UI ui = uiObj.GetComponent<UI>();
        Set(gameMan, "UI", ui);

        // A single action button prefab serves both action menus. Its label starts blank.
        Button actionButton = Labelled<Button>("ActionButton", prefabs, "");
        ButtonActionMenu buttonActionMenu = Prefab<ButtonActionMenu>("ButtonActionMenu");
        EntityActionMenu entityActionMenu = Prefab<EntityActionMenu>("EntityActionMenu");
        foreach (ActionMenu actionMenu in new ActionMenu[] { buttonActionMenu, entityActionMenu })
        {
            Set(actionMenu, "actionButton", actionButton.gameObject);
            Buttons(actionMenu, "CloseMenu");
        }
        // Every list row below opens this button action menu rather than the entity action menu.
        GameObject rowMenu = buttonActionMenu.gameObject;

        ServersMenu servers = Prefab<ServersMenu>("ServersMenu");
        Set(servers, "button", Row<ClServerButton>(rowMenu, new[] { "serverNameLabel", "playersLabel", "maxLabel", "pingLabel" },
                "Join", "TrueTest", "JoinServerAction").gameObject,
            "contentPanel", Panel(servers.transform, "Content"), "serverlistURL", WebURL("servers"));
        // The three buttons show as "Refresh", "Localhost" and "Back".
        Buttons(servers, "RefreshHosts", "Localhost", "CloseSubmenu");

        SettingsMenu settings = Prefab<SettingsMenu>("SettingsMenu");
        Transform t = settings.transform;
        // Each resolution row shows width, height and fullscreen, and its single Set action is
        // always allowed by TrueTest.
        Set(settings, "button", Row<ClResolutionButton>(rowMenu, new[] { "widthLabel", "heightLabel", "fullscreenLabel" },
                "Set", "TrueTest", "SetResolutionAction").gameObject,
            "contentPanel", Panel(t, "Content"),
            "sensitivityField", Comp<InputField>("Sensitivity", t), "volumeField", Comp<InputField>("Volume", t),
            "fogToggle", Labelled<Toggle>("Fog", t, "Fog"), "occlusionToggle", Labelled<Toggle>("Occlusion", t, "Occlusion"),
            "bloomToggle", Labelled<Toggle>("Bloom", t, "Bloom"), "sunShaftsToggle", Labelled<Toggle>("SunShafts", t, "Sun Shafts"));
        Buttons(settings, "Confirm", "CloseSubmenu");

        // The remap panel is built first so the controls menu can hold it. Its only button is
        // Cancel.
        RemapPanel remapPanel = Prefab<RemapPanel>("RemapPanel");
        Buttons(remapPanel, "Cancel");
        ControlsMenu controls = Prefab<ControlsMenu>("ControlsMenu");
        // Control rows carry two actions, so six strings are read as two triples.
        Set(controls, "button", Row<ClControlButton>(rowMenu, new[] { "functionLabel", "keyLabel" },
                "Remap", "TrueTest", "RemapAction", "Set Default", "TrueTest", "SetDefaultAction").gameObject,
            "contentPanel", Panel(controls.transform, "Content"), "remapPanel", remapPanel.gameObject);
        Buttons(controls, "Confirm", "Defaults", "CloseSubmenu");

        SubMenu credits = Prefab<SubMenu>("CreditsMenu");
        Buttons(credits, "CloseSubmenu");

        MainMenu main = Prefab<MainMenu>("MainMenu");
        Texts(main, "newsText", "versionText");
        // The main menu holds the same servers, controls, settings and credits objects that the
        // pause menu reuses.
        Set(main, "serversMenu", servers.gameObject, "controlsMenu", controls.gameObject, "settingsMenu", settings.gameObject,
            "creditsMenu", credits.gameObject, "newsURL", WebURL("news"), "versionURL", WebURL("version"));
        Buttons(main, "Singleplayer", "Multiplayer", "Settings", "Controls", "Credits", "Quit");

        LoginMenu login = Credentials<LoginMenu>("LoginMenu", "Login failed");
        // The login menu keeps its Register button as a field as well as linking it to Register.
        Set(login, "registerButton", B(login, "Register"));
        Buttons(login, "Exit");
        RegisterMenu register = Credentials<RegisterMenu>("RegisterMenu", "Register failed");
        // The register menu adds a skin text with previous and next buttons to the shared
        // credentials layout.
        Texts(register, "skinText");
        Buttons(register, "PreviousSkin", "NextSkin", "Back");

        ServerInfoMenu serverInfo = Prefab<ServerInfoMenu>("ServerInfoMenu");
        Texts(serverInfo, "infoText");
        Buttons(serverInfo, "CloseMenu");

        PauseMenu pause = Prefab<PauseMenu>("PauseMenu");
        // The pause menu opens the same controls and settings menus as the main menu.
        Set(pause, "controlsMenu", controls.gameObject, "settingsMenu", settings.gameObject);
        Buttons(pause, "Controls", "Settings", "Suicide", "Disconnect", "CloseMenu");

        ChatMenu chat = Prefab<ChatMenu>("ChatMenu");
        Set(chat, "inputField", Comp<InputField>("Message", chat.transform));

        // One amount panel, one inventory panel and one item row are built here and shared by
        // every inventory menu below.
        AmountPanel amountPanel = Prefab<AmountPanel>("AmountPanel");
        amountPanel.inputField = Comp<InputField>("Amount", amountPanel.transform);
        amountPanel.okayButton = Labelled<Button>("Okay", amountPanel.transform, "Okay");
        MyInventory myInventory = Prefab<MyInventory>("MyInventory");
        myInventory.weightText = Label(myInventory.transform, "weightText");
        myInventory.myInventoryPanel = Panel(myInventory.transform, "MyInventoryPanel");
        // The item row shows name, weight, value and count, plus an Image child named "image". It
        // has no actions.
        ClItemButton itemRow = Row<ClItemButton>(rowMenu, new[] { "nameLabel", "weightLabel", "valueLabel", "countLabel" });
        itemRow.image = Comp<Image>("image", itemRow.transform);

        T Inventory<T>(string name, MenuType type, ButtonType mine, ButtonType other) where T : InventoryMenu
        {
            T menu = Prefab<T>(name);
            Set(menu, "button", itemRow.gameObject, "otherPanel", Panel(menu.transform, "OtherPanel"), "menuType", type,
                "myInventoryPrefab", myInventory.gameObject, "amountPanel", amountPanel.gameObject, "myButtonType", mine);
            // Only ViewMenu and SearchedMenu take the other argument. For the equipment and trade
            // menus it is ignored.
            if (menu is ViewMenu || menu is SearchedMenu)
                Set(menu, "otherButtonType", other);
            Buttons(menu, "CloseMenu");
            return menu;
        }
        EquipmentMenu equipment = Inventory<EquipmentMenu>("EquipmentMenu", MenuType.Equipment, ButtonType.Unequipped, ButtonType.Equipped);
        Texts(equipment, "armorText");
        Buttons(equipment, "DropInventory");
        ViewMenu view = Inventory<ViewMenu>("ViewMenu", MenuType.View, ButtonType.Mine, ButtonType.Others);
        // The shopping and searching menus are also ViewMenu components. They differ only in their
        // menu type and button types.
        ViewMenu shopping = Inventory<ViewMenu>("ShoppingMenu", MenuType.Shopping, ButtonType.Sellable, ButtonType.Buyable);
        ViewMenu searching = Inventory<ViewMenu>("SearchingMenu", MenuType.Searching, ButtonType.Disabled, ButtonType.Others);
        SearchedMenu searched = Inventory<SearchedMenu>("SearchedMenu", MenuType.Searched, ButtonType.Disabled, ButtonType.Disabled);
        TradeMenu trade = Inventory<TradeMenu>("TradeMenu", MenuType.Trade, ButtonType.Mine, ButtonType.Disabled);
        Set(trade, "myTradePanel", Panel(trade.transform, "MyTradePanel"));
        Buttons(trade, "FinalizeTrade");
        // The confirm button starts disabled. Its text is the Label child made by Labelled, found
        // even while inactive.
        trade.confirmButton = B(trade, "ConfirmTrade");
        trade.confirmButton.interactable = false;
        trade.confirmButtonText = trade.confirmButton.GetComponentInChildren<Text>(true);

        ATMMenu atm = Prefab<ATMMenu>("ATMMenu");
        Set(atm, "inputField", Comp<InputField>("Amount", atm.transform));
        Texts(atm, "bankBalanceText", "cashBalanceText");
        Buttons(atm, "Deposit", "Withdraw", "CloseMenu");

        AdminPanel adminPanel = Prefab<AdminPanel>("AdminPanel");
        Buttons(adminPanel, "Timescale", "Cancel");
        MissionsPanel missionsPanel = Prefab<MissionsPanel>("MissionsPanel");
        Buttons(missionsPanel, "BattleRoyale", "Cancel");
        PlayersMenu players = Prefab<PlayersMenu>("PlayersMenu");
        // Player rows offer Kick and Ban, both gated by AdminTest.
        Set(players, "button", Row<ClPlayerButton>(rowMenu, new[] { "IDLabel", "nameLabel" },
                "Kick", "AdminTest", "KickPlayerAction", "Ban", "AdminTest", "BanPlayerAction").gameObject,
            "contentPanel", Panel(players.transform, "Content"), "timescaleButton", B(players, "AdminPanel"),
            "adminPrefab", adminPanel.gameObject, "missionsPrefab", missionsPanel.gameObject);
        Buttons(players, "MissionsPanel", "CloseSubmenu");

        CrimeMenu crime = Prefab<CrimeMenu>("CrimeMenu");
        Set(crime, "button", Row<ClCrimeButton>(rowMenu, new[] { "crimeLabel", "expirationLabel", "fineLabel", "jailtimeLabel" },
                "View Details", "TrueTest", "ViewDetailsAction").gameObject,
            "contentPanel", Panel(crime.transform, "Content"));
        Texts(crime, "fineText", "jailtimeText");
        // The Offer Ticket button is kept as a GameObject field so the crime menu can hold it.
        Set(crime, "ticketButton", B(crime, "OfferTicket").gameObject);
        Buttons(crime, "CloseSubmenu");

        TimescaleMenu timescale = Prefab<TimescaleMenu>("TimescaleMenu");
        timescale.inputField = Comp<InputField>("Timescale", timescale.transform);
        Buttons(timescale, "SendTimescale", "CloseMenu");

        HUD hud = Prefab<HUD>("HUD");
        Texts(hud, "healthText", "ammoText", "wantedText");
        Text[] statTexts = new Text[4];
        // The HUD gets four stat texts, named stat0 to stat3, in the order statTexts holds them.
        for (int i = 0; i < statTexts.Length; i++)
            statTexts[i] = Label(hud.transform, "stat" + i);
        Set(hud, "statTexts", statTexts, "crosshairs", Panel(hud.transform, "crosshairs"));
        Timer timer = Prefab<Timer>("Timer");
        Texts(timer, "timerText");
        Counter counter = Prefab<Counter>("Counter");
        Texts(counter, "counterText");
        MissionVote missionVote = Prefab<MissionVote>("MissionVote");
        Texts(missionVote, "missionText", "timerText", "resultText");

        // Game messages and inventory messages share this prefab layout: a Text on the same object
        // and a lifetime of 10.
        GameObject MessagePrefab(string name)
        {
            GameObject go = UIObj(name, prefabs, typeof(Message), typeof(Text));
            Message message = go.GetComponent<Message>();
            message.messageTransform = go.transform;
            message.messageText = go.GetComponent<Text>();
            Set(message, "lifetime", 10f);
            return go;
        }

        // This hands every menu and prefab built above to the UI component, along with the two
        // message boxes, their prefabs and a limit of 5 messages.
        Set(ui, "gameMan", gameMan, "eventSystem", uiObj.GetComponent<EventSystem>(), "UIRect", (RectTransform)uiObj.transform,
            "gameMessageBox", Panel(uiObj.transform, "GameMessages"), "inventoryMessageBox", Panel(uiObj.transform, "InventoryMessages"),
            "gameMessagePrefab", MessagePrefab("GameMessage"), "inventoryMessagePrefab", MessagePrefab("InventoryMessage"), "messageLimit", 5,
            "mainMenu", main.gameObject, "entityActionMenu", entityActionMenu.gameObject, "timescaleMenu", timescale.gameObject,
            "equipmentInventoryMenu", equipment.gameObject, "viewInventoryMenu", view.gameObject, "shoppingInventoryMenu", shopping.gameObject,
            "searchingInventoryMenu", searching.gameObject, "searchedInventoryMenu", searched.gameObject, "tradeInventoryMenu", trade.gameObject,
            "ATMMenu", atm.gameObject, "playersMenu", players.gameObject, "loginMenu", login.gameObject, "registerMenu", register.gameObject,
            "chatMenu", chat.gameObject, "pauseMenu", pause.gameObject, "serverInfoMenu", serverInfo.gameObject, "crimeMenu", crime.gameObject,
            "HUDPrefab", hud.gameObject, "timerPrefab", timer.gameObject, "counterPrefab", counter.gameObject, "missionVotePrefab", missionVote.gameObject);
    }
}
