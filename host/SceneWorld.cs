// The world part of the scene: the spaces (the outdoors with its ground, the building's interior with its
// floor), the exterior box, spawn points, map holders, the three waypoint networks, a traffic intersection
// and a junction, effect prefabs, sounds, damage types, World (sky, clouds, ocean, lights) and MainCamera
// (cameras, effect switches, the menu sweep), and the scene entities the server registers, made from the
// entity prefabs.
using System;
using UnityEngine;
using UnityEngine.AI;
using Object = UnityEngine.Object;

static partial class Scene
{
    /// <summary>
    /// Builds everything in one pass and reads gameMan and prefabs, which it never creates. Several
    /// values are reused by later steps: jailPosition, the vehicle group and the interior transform
    /// are each used more than once. gameMan only receives world and mainCamera once both are fully
    /// set up.
    /// </summary>
    static void BuildWorld()
    {
        // Sets localPosition, so position is relative to parent, or a world position when parent
        // is null, as for the waypoint roots.
        GameObject Make(string name, Transform parent, Vector3 position, params Type[] components)
        {
            GameObject go = Obj(name, parent, components);
            go.transform.localPosition = position;
            return go;
        }
        BoxCollider Box(string name, Transform parent, Vector3 position, Vector3 size, int layer, bool trigger)
        {
            // The collider's size is centred on the object's position, so a box placed at y 2 with
            // size y 4 spans 0 to 4; a trigger only reports overlaps and does not block bodies.
            BoxCollider box = Make(name, parent, position, typeof(BoxCollider)).GetComponent<BoxCollider>();
            box.size = size;
            box.isTrigger = trigger;
            box.gameObject.layer = layer;
            return box;
        }
        // A loop of four nodes at the corners of a square, each leading to the next (and back, if twoWay).
        T Waypoints<T>(T group, string name, Vector3 center, float half, float range, float spawnRate, bool twoWay) where T : WaypointGroup
        {
            // The root has no parent, so center is a world point and each node's position is an
            // offset from it.
            Transform root = Make(name, null, center).transform;
            WaypointNode[] nodes = new WaypointNode[4];
            for (int i = 0; i < 4; i++)
                nodes[i] = Make("Node" + i, root, new Vector3(i == 0 || i == 3 ? -half : half, 0, i < 2 ? -half : half), typeof(WaypointNode)).GetComponent<WaypointNode>();
            for (int i = 0; i < 4; i++)
                nodes[i].neighbors = twoWay ? new[] { nodes[(i + 1) % 4], nodes[(i + 3) % 4] } : new[] { nodes[(i + 1) % 4] };
            group.waypointT = root;
            group.range = range;
            // NavMesh.AllAreas is -1, every area bit set.
            group.layerMask = NavMesh.AllAreas;
            group.spawnRate = spawnRate;
            // Returns the same group it was given, so a caller can create, fill and pass it on in
            // one expression.
            return group;
        }
        T Place<T>(string prefab, Transform parent, Vector3 position, float yaw) where T : ShEntity
        {
            // With worldPositionStays false the clone keeps the prefab's local pose under parent;
            // position and rotation are replaced just below, so only the prefab's scale carries
            // over.
            GameObject go = Object.Instantiate(Prefab(prefab), parent, false);
            go.transform.localPosition = position;
            go.transform.localRotation = Quaternion.Euler(0, yaw, 0);
            // Gives null when the prefab's root object has no T component, as Unity's GetComponent
            // does.
            return go.GetComponent<T>();
        }
        AudioClip[] Clips(string name, int count)
        {
            AudioClip[] clips = new AudioClip[count];
            for (int i = 0; i < count; i++)
                clips[i] = AudioClip.Create(name + i, 1, 1, 8000, false);
            return clips;
        }

        // Spaces: the outdoors first, then the building's interior, well away from the outdoor ground.
        Transform spacesT = Obj("Spaces", null).transform;
        Transform outdoorsT = Obj("Outdoors", spacesT).transform;
        // Relative to Spaces, the ground spans x -256 to 256 while the 32 wide floor, offset by
        // 1000, spans 984 to 1016, so neither surface reaches under the other.
        Transform interiorT = Make("Interior", spacesT, new Vector3(1000, 0, 0)).transform;
        // Ground and floor on the default layer: the physical layer is for bodies (Junction, vehicle spawn checks).
        Box("Ground", outdoorsT, new Vector3(0, -0.5f, 0), new Vector3(512, 1, 512), GameMan.defaultLayer, false).tag = "Grass";
        // Same top at y 0, over x and z -16 to 16 around the interior's origin; unlike the ground
        // it has no tag.
        Box("Floor", interiorT, new Vector3(0, -0.5f, 0), new Vector3(32, 1, 32), GameMan.defaultLayer, false);
        Make("StreetLamp", outdoorsT, new Vector3(10, 5, 10), typeof(Light));

        // Traffic: a signalled intersection and a give-way junction on the vehicle loop (corners at ±96).
        Intersection intersection = Box("Intersection", outdoorsT, new Vector3(0, 2, -96), new Vector3(16, 4, 16), GameMan.markerLayer, true).gameObject.AddComponent<Intersection>();
        // The two flares sit on opposite edges of the 16 deep box, at z -8 and z 8 in its local
        // space; each array holds one Light.
        intersection.lonFlares = new[] { Make("LonFlare", intersection.transform, new Vector3(0, 0, -8), typeof(Light)).GetComponent<Light>() };
        intersection.latFlares = new[] { Make("LatFlare", intersection.transform, new Vector3(0, 0, 8), typeof(Light)).GetComponent<Light>() };
        // Centred on z 96, the middle of the loop's edge from node 2 (96,96) to node 3 (-96,96),
        // which the one-way loop runs from positive to negative x.
        BoxCollider junction = Box("Junction", outdoorsT, new Vector3(0, 2, 96), new Vector3(16, 4, 16), GameMan.markerLayer, true);
        // The box is square in x and z, so the -90 degree yaw turns its local axes without
        // changing the ground it covers.
        junction.transform.localRotation = Quaternion.Euler(0, -90, 0);
        junction.gameObject.AddComponent<Junction>();

        Transform spawnT = Obj("Spawns", null).transform;
        // Spawns has no parent, so the three points land at world (-8,0,-8), (0,0,-8) and
        // (8,0,-8).
        for (int i = 0; i < 3; i++)
            Make("Spawn" + i, spawnT, new Vector3(-8 + 8 * i, 0, -8));
        Transform mapT = Obj("Map", null).transform;
        Transform mapIconsT = Obj("MapIcons", null).transform;
        // A layer belongs to one object only: children added to these holders later keep their own
        // layer unless it is set on them too.
        mapT.gameObject.layer = mapIconsT.gameObject.layer = GameMan.mapLayer;

        // Half 96 puts the corners at ±96, so the intersection and junction above sit on its
        // edges; unlike the player and prison loops it is one-way.
        VehicleWaypointGroup vehicleWaypoints = Waypoints(new VehicleWaypointGroup(), "VehicleWaypoints", Vector3.zero, 96, 5, 0.3f, false);
        vehicleWaypoints.vehiclePrefabs = new[]
        {
            new PrefabArray { prefabArray = new[] { Prefab("Car") } },
            new PrefabArray { prefabArray = new[] { Prefab("Car") } },
            new PrefabArray { prefabArray = new[] { Prefab("PoliceCar") } }
        };
        // Shared by the prison loop, the jail and its ball: with half 6 the prison corners are at
        // x -66 or -54 and z 49 or 61, and the ball starts at (-60,1,55).
        Vector3 jailPosition = new Vector3(-60, 0, 55);

        // The exterior box spans y 0 to 100 over the same 512 by 512 as the ground. The player
        // loop's corners at ±80 lie well inside the ground, and the prison loop has spawn rate 0.
        // ConvertAll keeps order, so damageTypes[0] gets fallChance 0 and damageTypes[3] gets 1.
        // consumableClips gets one clip per ConsumableIndex member. Shader.Find gives null when no
        // shader of that name is loaded.
        Set(gameMan,
            "spacesT", spacesT,
            "exteriorCollider", Box("Exterior", null, new Vector3(0, 50, 0), new Vector3(512, 100, 512), GameMan.firstPersonLayer, true),
            "spawnT", spawnT,
            "mapT", mapT,
            "mapIconsT", mapIconsT,
            "playerWaypoints", Waypoints(new WaypointGroup(), "PlayerWaypoints", Vector3.zero, 80, 2, 0.5f, true),
            "vehicleWaypoints", vehicleWaypoints,
            "prisonWaypoints", Waypoints(new WaypointGroup(), "PrisonWaypoints", jailPosition, 6, 2, 0f, true),
            "debrisPrefab", Obj("Debris", prefabs, typeof(ParticleSystem)),
            "sparksPrefab", Obj("Sparks", prefabs, typeof(ParticleSystem)),
            "bloodPrefab", Obj("Blood", prefabs),
            "trailPrefab", Obj("Trail", prefabs),
            "footstepClips", Clips("Footstep", 2),
            "consumableClips", Clips("Consumable", Enum.GetValues(typeof(ConsumableIndex)).Length),
            "damageTypes", Array.ConvertAll(new[] { 0f, 0.2f, 0.1f, 1f, 0.5f }, chance => new DamageType { fallChance = chance }),
            "outlineShader", Shader.Find("Outline"),
            "grassTag", "Grass",
            "collisionDamageMinimum", 8f,
            "collisionDamageScalar", 4f);

        // World: sky (with sun and stars) that follows the camera, cloud and ocean tiles, the clock.
        World world = Obj("World", null).AddComponent<World>();
        // Variable and object names differ: worldT is the Sky object and skyT its child
        // SkyRotation, and they go to World under the variable names. Sun and Stars are children
        // of SkyRotation, so turning it carries both.
        Transform worldT = Obj("Sky", world.transform).transform;
        Transform skyT = Obj("SkyRotation", worldT).transform;
        Transform oceanT = Obj("Ocean", world.transform).transform;
        Mesh waterTile = new Mesh();
        // The four corners of a 100 by 100 square at y 0, from -50 to 50 on x and z. The same Mesh
        // object becomes the Water filter's sharedMesh and World's waterTile, so a change made
        // through one shows in the other.
        waterTile.vertices = new[] { new Vector3(-50, 0, -50), new Vector3(50, 0, -50), new Vector3(-50, 0, 50), new Vector3(50, 0, 50) };
        Obj("Water", oceanT, typeof(MeshFilter)).GetComponent<MeshFilter>().sharedMesh = waterTile;
        Transform cloudsT = Make("Clouds", world.transform, new Vector3(0, 120, 0)).transform;
        Obj("Cloud", cloudsT);
        Material skyMat = new Material(Shader.Find("Sky"));
        skyMat.mainTexture = new Texture2D(64, 64);
        // offsetsRYG and colorsRYG pair by index: red with 0.6, yellow with 0.3 and green with 0.
        // The two arrays must keep the same length and order. cloudsMaterial is a separate new
        // Material, not skyMat.
        Set(world,
            "waterDepth", 6f,
            "waterTile", waterTile,
            "timeScale", 0.1f,
            "heightScale", 2f,
            "cloudOffset", new Vector3(0.05f, 0, 0),
            "gameMan", gameMan,
            "skyT", skyT,
            "worldT", worldT,
            "cloudsT", cloudsT,
            "oceanT", oceanT,
            "cloudsMaterial", new Material(Shader.Find("Clouds")),
            "starParticles", Obj("Stars", skyT, typeof(ParticleSystem)).GetComponent<ParticleSystem>(),
            "mainLight", Obj("Sun", skyT, typeof(Light)).GetComponent<Light>(),
            "offsetsRYG", new[] { 0.6f, 0.3f, 0f },
            "colorsRYG", new[] { Color.red, Color.yellow, Color.green },
            "skyMat", skyMat);

        // MainCamera: the world camera with its effect switches (plain Behaviours), the first-person
        // camera under it, and the menu sweep's camera spots.
        MainCamera mainCamera = Obj("MainCamera", null).AddComponent<MainCamera>();
        GameObject worldCamera = Obj("WorldCamera", mainCamera.transform, typeof(Camera));
        // The first-person camera is a child of the world camera, so it moves and turns with it.
        GameObject firstPerson = Obj("FirstPersonCamera", worldCamera.transform, typeof(Camera));
        // Each call adds another plain Behaviour to the world camera's object. The calls below
        // therefore make seven separate components: four named switches, two effect entries and
        // one menu component. A Behaviour starts enabled, so only Switch(false) changes its state.
        Behaviour Switch(bool on)
        {
            Behaviour b = worldCamera.AddComponent<Behaviour>();
            b.enabled = on;
            return b;
        }
        Transform cameraLocations = Obj("CameraLocations", mainCamera.transform).transform;
        for (int i = 0; i < 2; i++)
        {
            Transform location = Obj("Location" + i, cameraLocations).transform;
            for (int j = 0; j < 2; j++)
            {
                // j 0 gives From and j 1 gives To, with x at -60 and then 60; z is -60 for
                // location 0 and 60 for location 1, so Location0 runs from local (-60,20,-60) to
                // (60,20,-60).
                Transform spot = Make(j == 0 ? "From" : "To", location, new Vector3((j * 2 - 1) * 60, 20, (i * 2 - 1) * 60)).transform;
                // LookAt aims at the world origin from the spot's world position, so it has to
                // come after Make, which sets that position.
                spot.LookAt(Vector3.zero);
            }
        }
        // The menu component starts enabled; the bloom, sun shaft and both effect switches start
        // disabled, and fog and occlusion start enabled.
        Set(mainCamera,
            "worldCameraT", worldCamera.transform,
            "firstPersonT", firstPerson.transform,
            "worldCamera", worldCamera.GetComponent<Camera>(),
            "firstPersonCamera", firstPerson.GetComponent<Camera>(),
            "fogComponent", Switch(true),
            "occlusionComponent", Switch(true),
            "bloomComponent", Switch(false),
            "sunShaftsComponent", Switch(false),
            "fogKey", "fog",
            "occlusionKey", "occlusion",
            "bloomKey", "bloom",
            "sunShaftsKey", "sunShafts",
            "effects", new[] { new CameraEffects { behaviors = new[] { Switch(false) } }, new CameraEffects { behaviors = new[] { Switch(false) } } },
            "mainMenuComponents", new Component[] { Switch(true) },
            "cameraLocations", cameraLocations,
            "sweepTime", 10f);
        // World already received gameMan in its own Set, so after this the two refer to each
        // other.
        Set(gameMan, "world", world, "mainCamera", mainCamera);

        // Scene entities, registered by the server and destroyed by the client.
        Place<ShEntity>("Merchant", outdoorsT, new Vector3(20, 0, 20), 180);
        Place<ShEntity>("Employer", outdoorsT, new Vector3(-20, 0, 20), 180);
        Place<ShEntity>("ATM", outdoorsT, new Vector3(20, 0, -20), 0);
        Place<ShEntity>("Processor", outdoorsT, new Vector3(-20, 0, -20), 0);
        Place<ShEntity>("Food", outdoorsT, new Vector3(-20, 0, -12), 0);
        Place<ShEntity>("Door", outdoorsT, new Vector3(0, 0, 30), 0);
        // Car and PoliceCar are also the vehicle group's prefabs; these copies are placed once
        // here, apart from that use.
        Place<ShEntity>("Car", outdoorsT, new Vector3(-30, 0, -30), 0);
        Place<ShEntity>("PoliceCar", outdoorsT, new Vector3(-40, 0, -30), 0);
        // A third Car, fetched as its ShVehicle so its state and value can be set; Set is given
        // null if the Car prefab's root has no ShVehicle.
        Set(Place<ShVehicle>("Car", outdoorsT, new Vector3(-40, 0, 0), 0), "state", VehicleState.ForSale, "value", 600);
        ShPlace building = Place<ShPlace>("Building", outdoorsT, new Vector3(40, 0, 40), 0);
        // Local (0,0,-12) inside Interior puts the exit on the floor, 4 in from its -16 edge.
        ShExit exit = Place<ShExit>("Exit", interiorT, new Vector3(0, 0, -12), 0);
        // The building and the exit point at each other through their svPortal fields, one link in
        // each direction, and the building also gets the interior transform.
        Set(building, "interior", interiorT);
        Set(building.svPortal, "other", exit);
        Set(exit.svPortal, "other", building);
        ShJail jail = Place<ShJail>("Jail", outdoorsT, jailPosition, 0);
        // The ball is placed 1 above jailPosition and handed, through its svPhysical, to the
        // jail's svJail.
        Set(jail.svJail, "ball", Place<ShPhysical>("Ball", outdoorsT, jailPosition + new Vector3(0, 1, 0), 0).svPhysical);
    }
}
