// The entity prefabs: one of each kind the game's jobs use (player skins, merchant, employer, police,
// items, wearables, vehicles, door, building and exit, jail and ball, ATM, containers, death zone),
// the EntityMan that lists them at their indices, and GameMan's entity fields. Prefab(name) hands
// them to the world. Their scripts start disabled: ShEntity.Initialize (EnableScripts) turns them on.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

static partial class Scene
{
    /// <summary>
    /// Prefabs by name. A later entity with the same name replaces the earlier one in this map, but
    /// both stay in entityList.
    /// </summary>
    static Dictionary<string, GameObject> entityPrefabs;
    /// <summary>
    /// Every entity built so far, in build order. Each entity's index field equals its position
    /// here, and EntityMan receives this list as its array, so the order of the calls in
    /// BuildEntities fixes every entity's index.
    /// </summary>
    static List<ShEntity> entityList;

    // "Label|X" stands for XTest/XAction, "Label|Test|Action" names both.
    static readonly string[] itemActions = { "Collect|EntityTest|CollectAction", "Give 1|RemoveTest|RemoveOneAction",
        "Give All|RemoveTest|RemoveAllAction", "Give X|RemoveTest|RemoveXAction", "Take 1|TakeTest|TakeOneAction",
        "Take All|TakeTest|TakeAllAction", "Take X|TakeTest|TakeXAction", "Sell 1|SellTest|RemoveOneAction",
        "Sell All|SellTest|RemoveAllAction", "Sell X|SellTest|RemoveXAction", "Buy 1|BuyTest|TakeOneAction",
        "Buy All|BuyTest|TakeAllAction", "Buy X|BuyTest|TakeXAction", "Value|GetItemValue" };
    /// <summary>
    /// Added after the item actions on equipable tools. The four key slots share BindKeyTest and
    /// differ only in their action.
    /// </summary>
    static readonly string[] equipActions = { "Key 1|BindKeyTest|BindKey1Action", "Key 2|BindKeyTest|BindKey2Action",
        "Key 3|BindKeyTest|BindKey3Action", "Key 4|BindKeyTest|BindKey4Action", "Unbind|UnBindKey" };
    /// <summary>
    /// The actions every person prefab offers. For example, "Rob|SearchTest|RobAction" pairs
    /// SearchTest with RobAction, while "Jail|Jail" becomes JailTest and JailAction.
    /// </summary>
    static readonly string[] playerActions = { "Inventory|Inventory", "Trade|Trade", "Hands Up|HandsUp", "Crimes|ShowCrimes",
        "Search|Search", "Shop|Shop", "Get Job|GetJob", "Quit Job|QuitJob", "Restrain|Restrain", "Unrestrain|Unrestrain",
        "Free|Free", "Rob|SearchTest|RobAction", "Place In Car|PlaceInCar", "Remove From Car|RemoveFromCar", "Jail|Jail", "Drug Test|DrugTest" };
    /// <summary>
    /// Shared by Car and PoliceCar. PoliceCar appends its siren actions after these.
    /// </summary>
    static readonly string[] vehicleActions = { "Drive|Drive", "Ride|Passenger", "Get Out|GetOut", "Lock|Lock", "Unlock|Unlock",
        "Buy|Buy", "Price|BuyTest|GetEntityValueAction", "Steal|Steal", "Repair|Repair" };
    /// <summary>
    /// Index i is cast to WearableType i, and wearables, nullWearables and wearableOptions all use
    /// the same index, so this order must follow WearableType's.
    /// </summary>
    static readonly string[] wearableNames = { "Hat", "Glasses", "Shirt", "Backpack", "Vest", "Pants", "Shoes", "Gloves" };

    /// <summary>An entity prefab by its name: Player, Player2, Merchant, Employer, Police, Car, PoliceCar,
    /// Door, Building, Exit, Jail, Ball, ATM, Processor, Briefcase, Crate, DeathZone, GrenadeThrown, FlashbangThrown, or an item's
    /// name (Hands, Gun, Ammo, Money, Food, Weed, Seed, ...).</summary>
    public static GameObject Prefab(string name)
    {
        // Throws KeyNotFoundException for a name that was never built. It only works after
        // BuildEntities has filled the map.
        return entityPrefabs[name];
    }

    /// <summary>
    /// Builds every entity prefab, in an order that matters. Items are built before the items and
    /// people that refer to them: ammo before gun, crate before food, weed before seed, seed before
    /// the processor. Wire runs only once everything exists.
    /// </summary>
    static void BuildEntities()
    {
        // Both collections start empty, so a second call rebuilds the indices from zero.
        entityPrefabs = new Dictionary<string, GameObject>();
        entityList = new List<ShEntity>();
        // Hands is the first entity built, so its index is 0.
        ShWeapon hands = Item<ShWeapon>("Hands", 0, 0, false);
        Set(hands, "damage", 10f, "range", 3f, "useDelay", 0.5f);
        ShEquipable surrender = Item<ShEquipable>("Surrender", 0, 0, false);
        ShEquipable arrested = Set(Item<ShEquipable>("Arrested", 0, 0, false), "moveSpeed", 0.5f);
        ShEquipable restrained = Set(Item<ShEquipable>("Restrained", 0, 0, false), "moveSpeed", 0f);
        // These four state items are worth nothing, weigh nothing and are hidden from inventory
        // lists.
        foreach (ShItem hidden in new ShItem[] { hands, surrender, arrested, restrained })
            Set(hidden.GetComponent<ClItem>(), "showInventory", false);
        // As a Tool, the handcuffs are their own ammunition, so each use takes one from the
        // inventory.
        ShRetainer handcuffs = Tool(Item<ShRetainer>("Handcuffs", 50, 0.5f, false, equipActions));
        Set(handcuffs, "range", 4f, "useDelay", 1f);
        ShEquipable money = Item<ShEquipable>("Money", 1, 0, false);
        ShEquipable ammo = Item<ShEquipable>("Ammo", 2, 0.02f, false);
        ShGun gun = Item<ShGun>("Gun", 500, 1.5f, false, equipActions);
        // Unlike the tools, the gun draws on a separate Ammo item and holds a 12-round clip.
        Set(gun, "ammoItem", ammo, "needItem", true, "clipSize", 12, "damage", 25f, "useDelay", 0.25f, "accuracy", 0.02f, "recoil", 0.1f);
        ShEquipable bomb = Item<ShEquipable>("Bomb", 500, 3, true);
        ShEquipable toolkit = Item<ShEquipable>("Toolkit", 100, 2, false);
        ShEquipable lockpick = Item<ShEquipable>("Lockpick", 50, 0.2f, true);

        // A box you can view, holding its own inventory. Food and weed place it when used, so it
        // must exist first.
        ShEntity crate = Entity<ShEntity>("Crate", GameMan.defaultLayer, new Vector3(2, 2, 2), "View|View");
        crate.gameObject.AddComponent<ShInventory>();
        crate.gameObject.AddComponent<MeshRenderer>();
        // Passed in order: name, value, illegal, kind, health boost, stat boosts, placed entity.
        // Food gives 10 health; weed gives none.
        ShConsumable food = Consumable("Food", 10, false, ConsumableIndex.Food, 10, new float[] { 10, 0, 40, 0 }, crate);
        ShConsumable weed = Consumable("Weed", 40, true, ConsumableIndex.Drug, 0, new float[] { 20, 0, 0, 40 }, crate);
        weed.gameObject.AddComponent<MeshRenderer>();
        // A seed places the weed entity, which takes growTime 20 to grow.
        ShSeed seed = Set(Tool(Item<ShSeed>("Seed", 20, 0.1f, true, equipActions)), "placeableEntity", weed.gameObject, "growTime", 20f, "useDelay", 1f);
        ShPlaceable crateKit = Set(Tool(Item<ShPlaceable>("Crate Kit", 30, 5, false, equipActions)), "placeableEntity", crate.gameObject, "useDelay", 1f);
        // Thrown items: the grenade explodes, the flashbang flashes the players around it.
        ShProjectile Thrown<T>(string name, int value, bool illegal, params object[] settings) where T : ShThrown
        {
            // The projectile gets a prefab of its own, "GrenadeThrown" or "FlashbangThrown". It is
            // built before its item, so its index comes first.
            T thrown = Entity<T>(name + "Thrown", GameMan.physicalLayer, Vector3.zero);
            thrown.gameObject.AddComponent<SphereCollider>().radius = 0.15f;
            Rigidbody body = thrown.gameObject.AddComponent<Rigidbody>();
            body.mass = 0.5f;
            body.drag = 1.5f;
            // The kind's own settings come first, followed by the velocity and lifetime shared by
            // both thrown kinds.
            Set(thrown.GetComponent<SvThrown>(), [.. settings, "velocity", 12f, "destroyAfter", 3f]);
            return Set(Tool(Item<ShProjectile>(name, value, 0.5f, illegal, equipActions)), "thrownEntity", thrown.gameObject, "useDelay", 1f);
        }
        // Grenade: value 200, illegal, 80 damage within 8. Flashbang: value 100, legal, the
        // Flashed effect within radius 10.
        ShProjectile grenade = Thrown<ShDamage>("Grenade", 200, true, "damage", 80f, "range", 8f);
        ShProjectile flashbang = Thrown<ShEffect>("Flashbang", 100, false, "effectIndex", EffectIndex.Flashed, "radius", 10f);

        ShWearable[] wearables = new ShWearable[wearableNames.Length];
        ShWearable[] nullWearables = new ShWearable[wearableNames.Length];
        for (int i = 0; i < wearableNames.Length; i++)
        {
            // Value is 30 + 10 × i, so Hat is 30 and Gloves (i = 7) is 100. Protection is 40 for
            // the slot whose index equals WearableType.Armor, 10 for slot 0, and 0 for the rest.
            wearables[i] = Wearable(wearableNames[i], (WearableType)i, 30 + 10 * i, 0.5f, i == (int)WearableType.Armor ? 40 : i == 0 ? 10 : 0);
            // The empty choice for each slot, worth 0 and weighing 0.
            nullWearables[i] = Wearable("No " + wearableNames[i], (WearableType)i, 0, 0, 0);
            // Replaces the actions Entity gave it with an empty array, so an empty slot is hidden
            // and offers nothing, not even the item actions.
            Set(nullWearables[i].GetComponent<ClItem>(), "showInventory", false, "actions", new global::Action[0]);
        }
        ShWearable prisonShirt = Wearable("Prison Shirt", WearableType.Body, 10, 0.5f, 0);
        ShWearable policeShirt = Wearable("Police Shirt", WearableType.Body, 80, 0.5f, 20);

        // Bots' random belongings, and the merchant's stock (what it sells and buys).
        List<ShInventory.ItemOption> loot = new List<ShInventory.ItemOption> { Option(money, 0.8f, 10, 100), Option(food, 0.5f, 1, 3), Option(weed, 0.2f, 1, 3) };
        // Every stock entry has chance 1, so a merchant always stocks it. Ammo comes in 50 to 100;
        // the other items in 3 to 6.
        List<ShInventory.ItemOption> stock = new List<ShInventory.ItemOption>();
        foreach (ShItem item in new ShItem[] { gun, ammo, food, bomb, toolkit, lockpick, seed, crateKit, grenade, flashbang })
            stock.Add(Option(item, 1, item == ammo ? 50 : 3, item == ammo ? 100 : 6));
        foreach (ShWearable wearable in wearables)
            stock.Add(Option(wearable, 1, 2, 4));
        // The kit every police spawn gets: 3 handcuffs, a gun, 36 rounds (three 12-round clips)
        // and the police shirt.
        ShInventoryItem[] policeItems = { new ShInventoryItem(handcuffs, 3), new ShInventoryItem(gun, 1), new ShInventoryItem(ammo, 36),
            new ShInventoryItem(policeShirt, 1) };
        // Each slot offers a choice between "No X" and X. Every person shares this one array.
        ShPlayer.WearableOptions[] wearableOptions = new ShPlayer.WearableOptions[wearableNames.Length];
        for (int i = 0; i < wearableOptions.Length; i++)
            wearableOptions[i] = new ShPlayer.WearableOptions { options = new ShWearable[] { nullWearables[i], wearables[i] } };
        // One player class serves every person: skins, merchant (its merchant inventory), employer, police.
        ShPlayer Player(string name, bool black, bool merchant, List<ShInventory.ItemOption> options, int cash)
        {
            // Every person is a ShPlayer on the player layer with the full player action list. The
            // flags and options differ only in inventory and appearance.
            ShPlayer player = Entity<ShPlayer>(name, GameMan.playerLayer, Vector3.zero, playerActions);
            GameObject go = player.gameObject;
            // Only the merchant gets a merchant inventory. The options become its item options,
            // and each person starts with cash as Money.
            ShInventory inventory = merchant ? go.AddComponent<ShMerchantInventory>() : go.AddComponent<ShPlayerInventory>();
            Set(inventory, "itemOptions", options.ToArray(), "initialItems", new List<ShInventoryItem> { new ShInventoryItem(money, cash) });
            // A 3.6-high capsule centred at 1.8 spans y 0 to 3.6, so the person stands on its
            // origin.
            CapsuleCollider capsule = go.AddComponent<CapsuleCollider>();
            capsule.height = 3.6f;
            capsule.center = new Vector3(0, 1.8f, 0);
            go.AddComponent<Rigidbody>().mass = 80;
            go.AddComponent<Animator>();
            Transform skeleton = Child(go.transform, "Skeleton", Vector3.zero);
            go.AddComponent<SkinnedMeshRenderer>().rootBone = skeleton;
            // The Rotation child sits at head height 3.3 and carries its own sphere on the player
            // layer. It serves as both rotationT and originT, and the weapon bone hangs from it.
            Transform rotation = Child(go.transform, "Rotation", new Vector3(0, 3.3f, 0), typeof(SphereCollider));
            rotation.gameObject.layer = GameMan.playerLayer;
            rotation.GetComponent<SphereCollider>().radius = 0.55f;
            Transform text = Child(go.transform, "Name", new Vector3(0, 4.2f, 0), typeof(Text));
            Set(player, "rotationT", rotation, "originT", rotation, "weaponBone", Child(rotation, "Weapon", new Vector3(0.3f, -0.3f, 0.5f)),
                "maxStat", 100f, "maxSpeed", 6f, "jumpVelocity", 5f, "force", 5f, "drag", 5f, "black", black, "wearableOptions", wearableOptions,
                "effects", new PlayerEffects[] { new PlayerEffects { maxTime = 30 }, new PlayerEffects { maxTime = 5 } });
            // The head bone sits under the skeleton at the same 3.3 height as Rotation.
            Set(go.GetComponent<ClPlayer>(), "headBone", Child(skeleton, "Head", new Vector3(0, 3.3f, 0)), "textTransform", text);
            Set(go.GetComponent<SvPlayer>(), "respawnDelay", 10f, "AIAcceleration", 1f,
                "policeItems", policeItems, "jailClothes", new ShWearable[] { prisonShirt });
            return player;
        }
        // The two skins differ only in the black flag. Both carry loot and 1000 cash.
        GameObject[] skins = { Player("Player", false, false, loot, 1000).gameObject, Player("Player2", true, false, loot, 1000).gameObject };
        // The merchant stands still (stop) and trades the stock list. The employer also stands
        // still but carries loot and 200 cash.
        Set(Player("Merchant", false, true, stock, 1000).GetComponent<SvPlayer>(), "stop", true);
        ShPlayer employer = Set(Player("Employer", true, false, loot, 200), "isEmployer", true);
        Set(employer.GetComponent<SvPlayer>(), "stop", true);
        // The police prefab differs from a skin by its spawn type and its 200 cash.
        Set(Player("Police", false, false, loot, 200).GetComponent<SvPlayer>(), "spawnType", SpawnType.Police);

        // One smoke and one fire object are shared by both vehicle prefabs.
        GameObject smoke = Obj("Smoke", prefabs), fire = Obj("Fire", prefabs);
        Vehicle<ShVehicle>("Car", smoke, fire);
        ShEmergencyVehicle police = Vehicle<ShEmergencyVehicle>("PoliceCar", smoke, fire, "Siren On|SirenOn", "Siren Off|SirenOff");
        // The siren sits at 2.9 m, just above the 2.7 m roof. Its audio source and light are
        // linked to the police car's client script below.
        Transform siren = Child(police.transform, "Siren", new Vector3(0, 2.9f, 0), typeof(AudioSource));
        // The siren's sound loops (a blank clip) and its light is off until the siren plays.
        AudioSource sirenSound = siren.GetComponent<AudioSource>();
        sirenSound.clip = AudioClip.Create("Siren", 1, 1, 8000, false);
        sirenSound.loop = true;
        Light sirenLight = Child(siren, "SirenLight", Vector3.forward, typeof(Light)).GetComponent<Light>();
        sirenLight.enabled = false;
        Set(police.GetComponent<ClEmergencyVehicle>(), "lightParent", siren, "policeLights", new Light[] { sirenLight }, "sirenSound", sirenSound);

        // A door only offers Plant Bomb. Its moving part is the Panel child, which holds the
        // collider.
        ShDoor door = Entity<ShDoor>("Door", GameMan.defaultLayer, Vector3.zero, "Plant Bomb|PlantBomb");
        Transform panel = Child(door.transform, "Panel", Vector3.zero);
        Box(panel.gameObject, new Vector3(3, 5, 0.3f));
        // The panel, not the door root, is what doorTransform moves.
        Set(door, "doorTransform", panel, "doorState", (byte)1);
        Set(door.GetComponent<ClDoor>(), "bomb", Child(door.transform, "Bomb", new Vector3(0, 2, 0.3f), typeof(MeshRenderer)).GetComponent<MeshRenderer>());
        // The building's box spans z −10 to 10, so a spawn point at z 13 stands 3 m outside its
        // front wall.
        ShPlace building = Entity<ShPlace>("Building", GameMan.defaultLayer, new Vector3(20, 10, 20), "Enter|EnterPlace");
        Set(building, "spawnPoint", Child(building.transform, "Spawn", new Vector3(0, 0, 13)));
        // The exit's spawn stands 3 m in front of its 0.3 m panel.
        ShExit exit = Entity<ShExit>("Exit", GameMan.defaultLayer, new Vector3(3, 5, 0.3f), "Exit|ExitPlace");
        Set(exit, "spawnPoint", Child(exit.transform, "Spawn", new Vector3(0, 0, 3)));

        // The jail's own box is the trigger a prisoner leaves when breaking out; layer 2 keeps it out of the game's rays.
        ShJail jail = Entity<ShJail>("Jail", GameMan.firstPersonLayer, new Vector3(30, 10, 30));
        jail.GetComponent<BoxCollider>().isTrigger = true;
        Transform scores = Child(jail.transform, "Scores", new Vector3(0, 5, 15));
        Goal[] goals = new Goal[2];
        // i = 0 is the white goal at x −12 and i = 1 the black goal at x 12, both inside the 30 m
        // wide jail. goals[0] and goals[1] are handed out as white and black below.
        for (int i = 0; i < 2; i++)
        {
            Transform goal = Child(jail.transform, i == 0 ? "WhiteGoal" : "BlackGoal", new Vector3(i == 0 ? -12 : 12, 0, 0), typeof(Goal));
            Box(goal.gameObject, new Vector3(2, 4, 8));
            goals[i] = Set(goal.GetComponent<Goal>(), "jail", jail);
        }
        Set(jail.GetComponent<ClJail>(), "goalScripts", goals,
            "whiteScoreText", Child(scores, "WhiteScore", Vector3.left, typeof(Text)).GetComponent<Text>(),
            "blackScoreText", Child(scores, "BlackScore", Vector3.right, typeof(Text)).GetComponent<Text>());
        Set(jail.GetComponent<SvJail>(), "whiteGoal", goals[0].gameObject, "blackGoal", goals[1].gameObject,
            "informationCanvasObject", scores.gameObject, "ballSpawn", Child(jail.transform, "BallSpawn", new Vector3(0, 1, 0)),
            "jailSpawn", Child(jail.transform, "JailSpawn", new Vector3(0, 0, -8)));
        // A sphere of radius 1 centred 1 m up rests on the ball's origin.
        ShPhysical ball = Entity<ShPhysical>("Ball", GameMan.physicalLayer, Vector3.zero);
        SphereCollider sphere = ball.gameObject.AddComponent<SphereCollider>();
        sphere.radius = 1;
        sphere.center = new Vector3(0, 1, 0);
        ball.gameObject.AddComponent<Rigidbody>();

        // This spec has three parts, so the ATM pairs TrueTest with AccessATMAction.
        Entity<ShEntity>("ATM", GameMan.defaultLayer, new Vector3(1.5f, 4, 1.5f), "ATM|TrueTest|AccessATMAction");
        // A processor: a seed in, weed out.
        Set(Entity<ShEntity>("Processor", GameMan.defaultLayer, new Vector3(2, 2, 2), "Process|Process").gameObject.AddComponent<ShProcessor>(),
            "input", new ShInventoryItem[] { new ShInventoryItem(seed, 1) }, "output", new ShInventoryItem[] { new ShInventoryItem(weed, 1) });
        ShEntity briefcase = Entity<ShEntity>("Briefcase", GameMan.defaultLayer, new Vector3(1, 0.6f, 0.3f), "View|View");
        // The briefcase's inventory has destroyEmpty set, unlike the crate's.
        Set(briefcase.gameObject.AddComponent<ShInventory>(), "destroyEmpty", true);
        ShEntity deathZone = Entity<ShDeathZone>("DeathZone", GameMan.defaultLayer, Vector3.zero);
        // Replaces the sector range of 1 that Entity gives every server component.
        Set(deathZone.GetComponent<SvEntity>(), "sectorRange", 30);

        // Wire must run after every component has been added, because it fills fields only from
        // the components present at that moment and then disables the scripts.
        foreach (ShEntity entity in entityList)
            Wire(entity.gameObject);

        EntityMan entityMan = Obj("EntityMan", null, typeof(EntityMan)).GetComponent<EntityMan>();
        // The array's order is entityList's, which is every entity's index.
        Set(entityMan, "entityArray", entityList.ToArray());
        Set(gameMan, "entityMan", entityMan, "hands", hands, "surrender", surrender, "arrested", arrested, "restrained", restrained,
            "handcuffs", handcuffs, "bomb", bomb, "money", money, "toolkit", toolkit, "lockpick", lockpick, "nullWearable", nullWearables,
            "skinPrefabs", skins, "briefcasePrefabs", new GameObject[] { briefcase.gameObject }, "deathZonePrefab", deathZone.gameObject);
    }

    /// <summary>A prefab with the Sh, Cl and Sv components of one kind (ShX, ClX, SvX), its index, a sector
    /// range of 1, its actions, and a box collider of the given size (none for zero).</summary>
    static T Entity<T>(string name, int layer, Vector3 box, params string[] actions) where T : ShEntity
    {
        // The kind is the type name without its first two letters: ShDoor gives Door, then ClDoor
        // and SvDoor. ShEntity gives ClEntity and SvEntity.
        Assembly game = typeof(ShEntity).Assembly;
        string kind = typeof(T).Name.Substring(2);
        Type cl = game.GetType("Cl" + kind);
        Type sv = game.GetType("Sv" + kind);
        GameObject go = Obj(name, prefabs, typeof(T), cl, sv);
        go.layer = layer;
        // Every entity starts with a sector range of 1; callers may override it, as DeathZone
        // does.
        Set(go.GetComponent(sv), "sectorRange", 1);
        // A zero size means no box collider. Callers then add their own collider or none at all.
        if (box != Vector3.zero)
            Box(go, box);
        // Each spec needs at least one '|'. "Drive|Drive" becomes label Drive, test DriveTest,
        // action DriveAction. "Price|BuyTest|GetEntityValueAction" gives the test and action by
        // name.
        Set(go.GetComponent(cl), "actions", Array.ConvertAll(actions, spec =>
        {
            string[] part = spec.Split('|');
            return new global::Action { label = part[0], testName = part.Length > 2 ? part[1] : part[1] + "Test",
                actionName = part.Length > 2 ? part[2] : part[1] + "Action" };
        }));
        // The index is taken before the entity is added, so it equals the entity's position in
        // entityList.
        T entity = Set(go.GetComponent<T>(), "index", (short)entityList.Count, "mainT", go.transform);
        entityList.Add(entity);
        entityPrefabs[name] = go;
        return entity;
    }

    static T Item<T>(string name, int value, float weight, bool illegal, params string[] actions) where T : ShItem
    {
        // The trade actions come first, then the kind's own actions. Every item gets a 0.5 m cube
        // collider on the default layer.
        T item = Entity<T>(name, GameMan.defaultLayer, new Vector3(0.5f, 0.5f, 0.5f), [.. itemActions, .. actions]);
        Set(item, "itemName", name, "value", value, "weight", weight, "illegal", illegal);
        ClEquipable equipable = item.GetComponent<ClEquipable>();
        // A missing component tests false, so only items with a ClEquipable get a zoom factor of
        // 2.
        if (equipable)
            Set(equipable, "zoomFactor", 2f);
        return item;
    }

    /// <summary>An item used up as it is used: its own ammunition.</summary>
    static T Tool<T>(T item) where T : ShUsable
    {
        // With ammoItem set to itself and needItem true, each use spends one of the item, as with
        // handcuffs, seeds and grenades.
        return Set(item, "ammoItem", item, "needItem", true);
    }

    static ShConsumable Consumable(string name, int value, bool illegal, ConsumableIndex kind, float health, float[] stats, ShEntity placed)
    {
        // Consumables weigh 0.3 and get the item actions, then the key bindings, then Consume.
        ShConsumable consumable = Tool(Item<ShConsumable>(name, value, 0.3f, illegal, [.. equipActions, "Consume|Consume"]));
        Set(consumable.GetComponent<ClConsumable>(), "consumableIndex", kind);
        return Set(consumable, "healthBoost", health, "statBoost", stats, "placeableEntity", placed.gameObject, "useDelay", 1f);
    }

    static ShWearable Wearable(string name, WearableType type, int value, float weight, float protection)
    {
        // Wearables are never illegal and add Put On and Take Off to the item actions.
        return Set(Item<ShWearable>(name, value, weight, false, "Put On|PutOn", "Take Off|TakeOff"), "type", type, "protection", protection);
    }

    static ShInventory.ItemOption Option(ShItem item, float chance, int min, int max)
    {
        return new ShInventory.ItemOption { option = item, chance = chance, minCount = min, maxCount = max };
    }

    static T Vehicle<T>(string name, GameObject smoke, GameObject fire, params string[] actions) where T : ShVehicle
    {
        // 2.7 m high, above the ray that SvVehicle casts 2.5 m up to see the cars ahead; the seats are
        // high enough for a seated player's head to be above the roof.
        T vehicle = Entity<T>(name, GameMan.physicalLayer, new Vector3(4, 2.7f, 9), [.. vehicleActions, .. actions]);
        GameObject go = vehicle.gameObject;
        go.AddComponent<Rigidbody>().mass = 1500;
        // The mesh has just two vertices and no triangles. Its bounds are the collider's box, from
        // (−2, 0, −4.5) to (2, 2.7, 4.5).
        go.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[] { new Vector3(-2, 0, -4.5f), new Vector3(2, 2.7f, 4.5f) } };
        Transform[] seats = new Transform[4], models = new Transform[4];
        WheelCollider[] wheels = new WheelCollider[4];
        for (int i = 0; i < 4; i++)
        {
            // Even i is the left side and i below 2 is the front. Wheel 0 is at (−1.7, 3), 1 at
            // (1.7, 3), 2 at (−1.7, −3) and 3 at (1.7, −3).
            float x = i % 2 == 0 ? -1.7f : 1.7f, z = i < 2 ? 3 : -3;
            // Seats sit at half the wheel's x (±0.85), 1 m up, with the front pair at z 0.5 and
            // the rear pair at z −1.5.
            seats[i] = Child(go.transform, "Seat" + i, new Vector3(x / 2, 1, i < 2 ? 0.5f : -1.5f));
            wheels[i] = Child(go.transform, "Wheel" + i, new Vector3(x, 0.7f, z), typeof(WheelCollider)).GetComponent<WheelCollider>();
            // A radius of 0.7 at a height of 0.7 puts the bottom of each wheel at y 0, level with
            // the box's floor.
            wheels[i].radius = 0.7f;
            models[i] = Child(go.transform, "WheelModel" + i, new Vector3(x, 0.7f, z));
        }
        Set(vehicle, "seats", seats, "wheels", wheels, "wheelsModels", models, "maxStat", 200f, "maxSpeed", 20f,
            "engineFactor", 4f, "brakeFactor", 4f, "value", 5000);
        Set(go.GetComponent<ClVehicle>(), "engineTransform", Child(go.transform, "Engine", new Vector3(0, 1, 4)), "smokePrefab", smoke,
            "firePrefab", fire, "gears", 5, "gearRatio", 2f,
            "lights", new Light[] { Child(go.transform, "Headlight", new Vector3(0, 1, 4.5f), typeof(Light)).GetComponent<Light>() });
        Set(go.GetComponent<SvVehicle>(), "respawnDelay", 20f, "AIAcceleration", 0.5f);
        return vehicle;
    }

    /// <summary>A box collider of this size standing on the object's origin.</summary>
    static BoxCollider Box(GameObject go, Vector3 size)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = size;
        // The centre is raised by half the height, so the box's bottom lies on the origin. A 5 m
        // tall door panel gets a centre of y 2.5.
        box.center = new Vector3(0, size.y / 2, 0);
        return box;
    }

    static Transform Child(Transform parent, string name, Vector3 position, params Type[] components)
    {
        // The position is local, so it is measured from the parent. For example, a vehicle's Seat1
        // stays at (0.85, 1, 0.5) relative to the car.
        Transform child = Obj(name, parent, components).transform;
        child.localPosition = position;
        return child;
    }

    /// <summary>Links an entity's components as its prefab would: every empty serialized field whose type is
    /// one of its root components gets that component (but for the links the scene or the kind sets: other,
    /// key, ammoItem, ball), each sound or particle field a source of its own, each empty array or list an
    /// empty one; its scripts are disabled until Initialize enables them.</summary>
    static void Wire(GameObject go)
    {
        // The components are read once, so the audio sources added below are neither in this list
        // nor visited.
        Component[] parts = go.GetComponents<Component>();
        foreach (Component part in parts)
        {
            // Walks each component's class chain while the class belongs to the game's assembly,
            // stopping at the engine's base classes. DeclaredOnly reads each class's own fields
            // exactly once.
            for (Type t = part.GetType(); t.Assembly == typeof(ShEntity).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type type = f.FieldType;
                    // Only serialized fields that are still null get filled. Value types are never
                    // null here, so they are left alone, and so are fields the builders already
                    // set.
                    if (f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(part) != null
                        || f.Name == "other" || f.Name == "key" || f.Name == "ammoItem" || f.Name == "ball")
                        continue;
                    // Arrays and generic collections get empty instances, so scripts can iterate
                    // them without null checks.
                    if (type.IsArray)
                        f.SetValue(part, Array.CreateInstance(type.GetElementType(), 0));
                    else if (type.IsGenericType)
                        f.SetValue(part, Activator.CreateInstance(type));
                    else if (type == typeof(AudioSource) || type == typeof(ParticleSystem))
                        f.SetValue(part, go.AddComponent(type));
                    else if (typeof(Component).IsAssignableFrom(type) && type != typeof(Transform))
                        f.SetValue(part, Array.Find(parts, p => type.IsInstanceOfType(p)));
                }
            }
            // Only scripts are disabled, so colliders, bodies, renderers and audio sources stay
            // active on the prefab.
            if (part is MonoBehaviour script)
                script.enabled = false;
        }
    }
}
