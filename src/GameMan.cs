/*
 * Holds the scene-wide game settings, lookup tables and shared references, and prepares the scene
 * for either the client or the server role. Awake gathers the scene's spaces, places and entities,
 * fills a fixed-seed table of random vectors, and loads the saved sensitivity, volume and key
 * bindings. Exactly one of InitializeClient or InitializeServer is then expected to run: each sets
 * its role flag and strips the objects that role does not use, and the client also builds effect
 * buffers. Other code reads the crime table, key bindings, spawn points and item references
 * through the lookup methods. Missions are run one at a time by a coroutine started from
 * SetMission.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using System;

public sealed class GameMan : MonoBehaviour
{
    public Shader outlineShader;

    /// <summary>
    /// Parent whose direct children are collected into spaces during Awake, in sibling order.
    /// </summary>
    public Transform spacesT;
    [NonSerialized]
    public List<Transform> spaces = new List<Transform>();
    [NonSerialized]
    public ShPlace[] places;

    List<ShEntity> initialEntities = new List<ShEntity>();

    /// <summary>
    /// With sampleSize, 320 samples at 8000 per second make one block 40 ms long.
    /// </summary>
    public const int transmitFrequency = 8000;
    public const int sampleSize = 320;

    public string applicationName;
    public string batchmodeArgument;
    public string singleplayerArgument;
    public string grassTag;

    public string usernameKey;
    public string passwordKey;
    public string sensitivityKey;
    public string volumeKey;

    public string version;

    [NonSerialized]
    public float sensitivity;

    public BoxCollider exteriorCollider;

    public float collisionDamageMinimum;
    public float collisionDamageScalar;

    public float voteTime = 10;

    public const float AIDelta = 0.1f;

    public const int defaultLayer = 0;
    public const int firstPersonLayer = 2;
    public const int UILayer = 5;
    public const int onlyRaycastLayer = 8;
    public const int playerLayer = 9;
    public const int physicalLayer = 10;
    public const int markerLayer = 1;
    public const int mapLayer = 12;

    /// <summary>
    /// Each mask has only the bit for its layer set, e.g. physicalLayer 10 gives 1 &lt;&lt; 10 =
    /// 1024.
    /// </summary>
    public const int defaultMask = 1 << defaultLayer;
    public const int firstPersonMask = 1 << firstPersonLayer;
    public const int physicalMask = 1 << physicalLayer;
    public const int markerMask = 1 << markerLayer;
    public const int mapMask = 1 << mapLayer;

    public EntityMan entityMan;
    public ClNetMan clNetMan;
    public SvNetMan svNetMan;

    public UI UI;
    public World world;
    public MainCamera mainCamera;

    [SerializeField]
    Transform mapT;
    [SerializeField]
    Transform spawnT;
    public Transform mapIconsT;

    [NonSerialized]
    public ShJail jail;

    public string masterAddress;
    public string localHost;
    public int serverPort;
    public int masterPort;

    public AudioClip[] footstepClips;
    public AudioClip[] consumableClips;

    /// <summary>
    /// Each entry pairs a type with a line of text; the first entry has a null type.
    /// </summary>
    public BuyerType[] buyerTypes = new BuyerType[]
    {
        new BuyerType(null, "Outta my face!"),
        new BuyerType(typeof(ShWearable), "I'll buy any clothes you got"),
        new BuyerType(typeof(ShConsumable), "I need some food or drugs!"),
        new BuyerType(typeof(ShWeapon), "What weapons you got?")
    };
    /// <summary>
    /// Each entry is found by position through GetCrime, so an entry's index has to match its
    /// position in the array.
    /// </summary>
    CrimeType[] crimeTypes = new CrimeType[]
    {
        new CrimeType(CrimeIndex.Null, "Null", CrimeWitness.None, 0, 0, false),
        new CrimeType(CrimeIndex.Obstruction, "Obstruction", CrimeWitness.None, 0, 20, false),
        new CrimeType(CrimeIndex.Intoxication, "Intoxication", CrimeWitness.None, 60, 30, false),
        new CrimeType(CrimeIndex.Intimidation, "Intimidation", CrimeWitness.None, 10, 35, false),
        new CrimeType(CrimeIndex.DUI, "DUI", CrimeWitness.None, 60, 40, false),
        new CrimeType(CrimeIndex.IllegalContraband, "Illegal Contraband", CrimeWitness.None, 120, 60, false),
        new CrimeType(CrimeIndex.GrandTheftAuto, "Grand Theft Auto", CrimeWitness.None, 0, 100, false),
        new CrimeType(CrimeIndex.Robbery, "Robbery", CrimeWitness.None, 5, 120, true),
        new CrimeType(CrimeIndex.Assault, "Assault", CrimeWitness.None, 10, 140, true),
        new CrimeType(CrimeIndex.PrisonBreak, "Prison Break", CrimeWitness.None, 0, 160, true),
        new CrimeType(CrimeIndex.ArmedAssault, "Armed Assault", CrimeWitness.None, 10, 180, true),
        new CrimeType(CrimeIndex.Demolition, "Demolition", CrimeWitness.None, 240, 200, true),
        new CrimeType(CrimeIndex.GrandLarceny, "Grand Larceny", CrimeWitness.None, 240, 220, true),
        new CrimeType(CrimeIndex.Murder, "Murder", CrimeWitness.None, 0, 240, true)
    };

    public WaypointGroup playerWaypoints;
    public VehicleWaypointGroup vehicleWaypoints;
    public WaypointGroup prisonWaypoints;
    public GameObject[] skinPrefabs;
    public GameObject[] briefcasePrefabs;
    public GameObject deathZonePrefab;

    /// <summary>
    /// Array of five slots that starts with every slot null.
    /// </summary>
    public ShWearable[] nullWearable = new ShWearable[5];

    public ShRetainer handcuffs;
    public ShEquipable surrender;
    public ShEquipable arrested;
    public ShEquipable restrained;
    public ShWeapon hands;

    public ShItem bomb;
    public ShItem money;
    public ShItem toolkit;
    public ShItem lockpick;

    [NonSerialized]
    public bool isServer;
    [NonSerialized]
    public bool isClient;

    /// <summary>
    /// Number of pooled instances created for each effect buffer on the client.
    /// </summary>
    const int effectCount = 16;

    [SerializeField]
    GameObject debrisPrefab;
    [NonSerialized]
    public ParticleBuffer debrisBuffer;
    [SerializeField]
    GameObject sparksPrefab;
    [NonSerialized]
    public ParticleBuffer sparksBuffer;
    [SerializeField]
    GameObject bloodPrefab;
    [NonSerialized]
    public SplatBuffer bloodBuffer;
    [SerializeField]
    GameObject trailPrefab;
    [NonSerialized]
    public TrailBuffer trailBuffer;

    public Mission currentMission;
    public Mission[] missions;

    public DamageType[] damageTypes;

    /// <summary>
    /// GetKeyCode, GetKeyString and GetKeyDown index this array by the Key value cast to int, so
    /// each entry has to sit at the position of its Key.
    /// </summary>
    [NonSerialized]
    public KeyInput[] keyInput = new KeyInput[]
    {
        new KeyInput(Key.Fire1, "Fire 1", true, false),
        new KeyInput(Key.Zoom, "Zoom", true, true),
        new KeyInput(Key.Use, "Use/Submit", false, true),
        new KeyInput(Key.Forward, "Forward", true, true),
        new KeyInput(Key.Backward, "Backward", true, true),
        new KeyInput(Key.Left, "Left", true, true),
        new KeyInput(Key.Right, "Right", true, true),
        new KeyInput(Key.Jump, "Jump", false, true),
        new KeyInput(Key.Slow, "Slow", true, true),
        new KeyInput(Key.Fast, "Fast", true, true),
        new KeyInput(Key.Crouch, "Crouch", true, true),
        new KeyInput(Key.Item1, "Item 1", false, true),
        new KeyInput(Key.Item2, "Item 2", false, true),
        new KeyInput(Key.Item3, "Item 3", false, true),
        new KeyInput(Key.Item4, "Item 4", false, true),
        new KeyInput(Key.Hands, "Hands", false, true),
        new KeyInput(Key.Surrender, "Surrender", false, true),
        new KeyInput(Key.Reload, "Reload", false, true),
        new KeyInput(Key.VoiceChat, "Voice Chat", true, true),
        new KeyInput(Key.GlobalChat, "Chat (All)", false, true),
        new KeyInput(Key.LocalChat, "Chat (Over Head)", false, true),
        new KeyInput(Key.MissonMenu, "Mission Menu", false, true),
        new KeyInput(Key.ChangeCamera, "Change Camera", false, true),
        new KeyInput(Key.CameraUp, "Camera Up", true, true),
        new KeyInput(Key.CameraDown, "Camera Down", true, true),
        new KeyInput(Key.CameraLeft, "Camera Left", true, true),
        new KeyInput(Key.CameraRight, "Camera Right", true, true),
        new KeyInput(Key.CameraIn, "Camera In", true, true),
        new KeyInput(Key.CameraOut, "Camera Out", true, true),
        new KeyInput(Key.CameraZoomIn, "Camera Zoom In", true, true),
        new KeyInput(Key.CameraZoomOut, "Camera Zoom Out", true, true),
        new KeyInput(Key.Screenshot, "HD Screenshot (in _Data folder)", false, true)
    };
    /// <summary>
    /// Fallback bindings that Awake applies to any input with no key saved in player preferences.
    /// </summary>
    [NonSerialized]
    public Dictionary<Key, KeyCode> defaultMap = new Dictionary<Key, KeyCode>
    {
        { Key.Fire1, KeyCode.Mouse0 },
        { Key.Zoom, KeyCode.Mouse1 },
        { Key.Use, KeyCode.Mouse2 },
        { Key.Forward, KeyCode.W },
        { Key.Backward, KeyCode.S },
        { Key.Left, KeyCode.A },
        { Key.Right, KeyCode.D },
        { Key.Jump, KeyCode.Space },
        { Key.Slow, KeyCode.LeftAlt },
        { Key.Fast, KeyCode.LeftShift },
        { Key.Crouch, KeyCode.LeftControl },
        { Key.Item1, KeyCode.Alpha1 },
        { Key.Item2, KeyCode.Alpha2 },
        { Key.Item3, KeyCode.Alpha3 },
        { Key.Item4, KeyCode.Alpha4 },
        { Key.Hands, KeyCode.Alpha5 },
        { Key.Surrender, KeyCode.Alpha6 },
        { Key.Reload, KeyCode.R },
        { Key.VoiceChat, KeyCode.V },
        { Key.GlobalChat, KeyCode.T },
        { Key.LocalChat, KeyCode.Y },
        { Key.MissonMenu, KeyCode.Tab },
        { Key.ChangeCamera, KeyCode.C },
        { Key.CameraUp, KeyCode.UpArrow },
        { Key.CameraDown, KeyCode.DownArrow },
        { Key.CameraLeft, KeyCode.LeftArrow },
        { Key.CameraRight, KeyCode.RightArrow },
        { Key.CameraIn, KeyCode.PageUp },
        { Key.CameraOut, KeyCode.PageDown },
        { Key.CameraZoomIn, KeyCode.Insert },
        { Key.CameraZoomOut, KeyCode.Delete },
        { Key.Screenshot, KeyCode.F12 }
    };

    /// <summary>
    /// Filled in Awake from a fixed seed, so every run builds the same 256 vectors, each component
    /// in the 0 to 1 range.
    /// </summary>
    [NonSerialized]
    public Vector2[] randomVector = new Vector2[256];

    public CrimeType GetCrime(byte index)
    {
        // The byte is used directly as the array index, so values of 14 or more have no entry.
        return crimeTypes[index];
    }

    public KeyCode GetKeyCode(Key index)
    {
        return keyInput[(int)index].key;
    }

    public string GetKeyString(Key index)
    {
        return keyInput[(int)index].functionName;
    }

    /// <summary>
    /// When repeat is true this reports true on every frame the key is held; otherwise only on the
    /// frame it is first pressed.
    /// </summary>
    public bool GetKeyDown(Key index, bool repeat)
    {
        KeyInput input = keyInput[(int)index];
        if (repeat)
        {
            return Input.GetKey(input.key);
        }

        return Input.GetKeyDown(input.key);
    }

    public bool GetKeyDown(Key index)
    {
        // Uses the repeat setting stored on the input itself.
        return GetKeyDown(index, keyInput[(int)index].repeat);
    }

    public Transform GetRandomSpawn()
    {
        // The integer Range excludes its upper bound, so with 4 children the index is 0 to 3, each
        // equally likely.
        return spawnT.GetChild(UnityEngine.Random.Range(0, spawnT.childCount));
    }

    public GameObject GetRandomBriefcase()
    {
        return briefcasePrefabs[UnityEngine.Random.Range(0, briefcasePrefabs.Length)];
    }

    [NonSerialized]
    public string[] names = new string[]
    {
        "McLane",
        "Bond",
        "Rambo",
        "Han",
        "Callahan",
        "Bourne",
        "Riggs",
        "Clint",
        "Rocky",
        "Leon",
        "Dutch",
        "Frank",
        "Ash",
        "Durden",
        "Neo",
        "Kirk",
        "Clark",
        "Snake",
        "Jones",
        "Connor",
        "Riddick",
        "Shaft",
        "Conan",
        "Harry",
        "Vincent",
        "Tony",
        "Chuck",
        "Lee",
        "Hannibal",
        "Chev",
        "Bruce",
        "Luke",
        "Dominic",
        "Hartman",
        "Arnold",
        "DeVito",
        "Verbal",
        "Stanley",
        "Gordon",
        "Max",
        "Kilgore",
        "Lewbowski",
        "Krueger",
        "Forrest",
        "Ripley",
        "Bates",
        "Vito",
        "CJ",
        "Don",
        "Michael",
        "Trevor",
        "Franklin",
        "Lester",
        "Lamar",
        "Dave",
        "Ron",
        "Wade",
        "Solomon",
        "Devin",
        "Steve",
        "Wei",
        "Harold",
        "Jimmy",
        "Floyd",
        "Lazlow",
        "Niko",
        "Roman",
        "Jacob",
        "Patrick",
        "Dwayne",
        "Dimitri",
        "Vladimir",
        "Mikhail",
        "Manny",
        "Ray",
        "Carl",
        "Frank",
        "Melvin",
        "Lance",
        "Sean",
        "Cesar",
        "Edward",
        "Jeffrey",
        "Freddy",
        "Steve",
        "Jackson",
        "Walter",
        "Link",
        "Ryu",
        "Freeman",
        "Mario",
        "Shepard",
        "Raynor",
        "Weyland",
        "Stark",
        "Francis",
        "Jack",
        "Corvo",
        "Duke",
        "Heisenberg",
        "Denton",
        "Garrett",
        "Dante",
        "Kong",
        "Isaac",
        "Abe",
        "Lucas",
        "Kratos",
        "Ezio",
        "Samus",
        "Nathan",
        "Raiden",
        "Hudson",
        "Parker",
        "Paul",
        "George",
        "Lennon",
        "Ringo",
        "Doc",
        "Herc"
    };

    /// <summary>
    /// Runs before InitializeClient or InitializeServer, which rely on the spaces, places and
    /// initialEntities collected here.
    /// </summary>
    void Awake()
    {
        Application.targetFrameRate = 60;

        SetTimescale(1);

        // Randomize Others
        UnityEngine.Random.InitState(123);

        for (int i = 0; i < randomVector.Length; ++i)
        {
            randomVector[i] = new Vector2(UnityEngine.Random.value, UnityEngine.Random.value);
        }

        // Reseeds from the clock so later random calls differ between runs.
        UnityEngine.Random.InitState((int)DateTime.Now.Ticks);

        // Missions
        missions = new Mission[]
        {
            new BattleRoyale(this, MissionIndex.BattleRoyale, "Battle Royale"),
        };

        // Only direct children are added; deeper descendants are not.
        foreach (Transform child in spacesT) spaces.Add(child);

        places = FindObjectsOfType<ShPlace>();

        foreach (ShPlace place in places)
        {
            // The interior's position among its siblings is stored as a byte, so a position above
            // 255 wraps.
            place.svPlace.interiorIndex = (byte)place.interior.GetSiblingIndex();
        }

        foreach (ShEntity entity in FindObjectsOfType<ShEntity>())
        {
            // Players found in the scene are deactivated but still added to initialEntities, so
            // the role setup handles them with the rest.
            if (entity is ShPlayer) entity.gameObject.SetActive(false);

            initialEntities.Add(entity);
        }

        // Without a saved value the sensitivity defaults to 3.
        if (PlayerPrefs.HasKey(sensitivityKey))
        {
            sensitivity = PlayerPrefs.GetFloat(sensitivityKey);
        }
        else
        {
            sensitivity = 3;
        }

        // Without a saved value the listener volume defaults to half.
        if (PlayerPrefs.HasKey(volumeKey))
        {
            AudioListener.volume = PlayerPrefs.GetFloat(volumeKey);
        }
        else
        {
            AudioListener.volume = 0.5f;
        }

        mainCamera.ResetGraphics();

        KeyCode key;

        foreach (KeyInput input in keyInput)
        {
            // A key saved in preferences wins; otherwise the binding comes from defaultMap.
            if (input.GetPrefKey(out key))
            {
                input.SetKey(key);
            }
            else
            {
                input.SetDefault(defaultMap);
            }
        }
    }
    
    /// <summary>
    /// Scales the fixed physics step with the time scale so physics keeps about 25 steps per real
    /// second: at 1 the step is 0.04 s, at 0.5 it is 0.02 s of game time.
    /// </summary>
    public void SetTimescale(float timescale)
    {
        Time.timeScale = timescale;

        Time.fixedDeltaTime = timescale / 25;
    }

    /// <summary>
    /// Calls UpdateMission once per frame until currentMission becomes null. The index is captured
    /// first because currentMission is null by the time the loop ends, so ExitMission is reached
    /// through the missions array.
    /// </summary>
    public IEnumerator RunMission()
    {
        byte missionIndex = currentMission.index;
        currentMission.EnterMission();
        while (currentMission != null)
        {
            currentMission.UpdateMission();
            yield return null;
        }

        missions[missionIndex].ExitMission();
    }

    public void SetMission(int index)
    {
        // The index has to be within the missions array built in Awake, which holds one entry.
        currentMission = missions[index];
        StartCoroutine(RunMission());
    }

    /// <summary>
    /// Sets up the client side, where only the first space stays active and the scene-placed
    /// entities, spawn points and waypoint roots are destroyed.
    /// </summary>
    public void InitializeClient()
    {
        isClient = true;

        // Every space is deactivated first, then the first is turned back on.
        foreach (Transform scene in spaces)
        {
            scene.gameObject.SetActive(false);
        }

        spaces[0].gameObject.SetActive(true);

        foreach (ShEntity entity in initialEntities)
        {
            Destroy(entity.gameObject);
        }

        // Cleared so later code does not reach the destroyed entities through the list.
        initialEntities.Clear();

        Destroy(spawnT.gameObject);
        Destroy(playerWaypoints.waypointT.gameObject);
        Destroy(vehicleWaypoints.waypointT.gameObject);
        Destroy(prisonWaypoints.waypointT.gameObject);

        // Each buffer is added to this object and given the effectCount pool size of 16.
        debrisBuffer = gameObject.AddComponent<ParticleBuffer>();
        debrisBuffer.Initialize(debrisPrefab, effectCount);
        sparksBuffer = gameObject.AddComponent<ParticleBuffer>();
        sparksBuffer.Initialize(sparksPrefab, effectCount);
        bloodBuffer = gameObject.AddComponent<SplatBuffer>();
        bloodBuffer.Initialize(bloodPrefab, effectCount);
        trailBuffer = gameObject.AddComponent<TrailBuffer>();
        trailBuffer.Initialize(trailPrefab, effectCount);
    }

    /// <summary>
    /// Sets up the server side by removing the map, camera and visual components, registering the
    /// scene's entities, and only then starting the network.
    /// </summary>
    public void InitializeServer()
    {
        isServer = true;
        Destroy(mapT.gameObject);
        Destroy(mapIconsT.gameObject);
        world.DestroyExtras();
        mainCamera.DestroyExtras();
        Destroy(mainCamera.gameObject);

        // Only the player and vehicle waypoint groups are initialized here.
        playerWaypoints.Initialize(this);
        vehicleWaypoints.Initialize(this);

        // Each entity placed in the scene is marked respawnable and handed to the server manager
        // before networking starts.
        foreach (ShEntity entity in initialEntities)
        {
            entity.svEntity.respawnable = true;
            svNetMan.AddExistingEntity(entity);
        }

        initialEntities.Clear();

        foreach (Light light in FindObjectsOfType<Light>())
        {
            Destroy(light);
        }

        foreach (LensFlare flare in FindObjectsOfType<LensFlare>())
        {
            Destroy(flare);
        }

        // Removing every mesh renderer, along with lights and flares, leaves the server's objects
        // without their visual parts.
        foreach (MeshRenderer renderer in FindObjectsOfType<MeshRenderer>())
        {
            Destroy(renderer);
        }

        svNetMan.StartServerNetwork();
    }
}
