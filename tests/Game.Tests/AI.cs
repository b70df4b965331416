// AI builders: the soldier prefabs and the AI's part of scene "Game" (EntitySpawner, AIManager, AIName, spawn and
// patrol points, both capital ships with their objectives), built after Match has built the scene; the AI ships.
using System;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Troops
{
    public static GameObject bluePrefab, redPrefab;
    public static EntitySpawner spawner;
    public static AIManager manager;
    public static CS_SpawnObjectif blueCapital, redCapital;
    /// <summary>Spawn points of the soldiers: two per team, 6 apart, one unit above the ground (a soldier's pivot is its body's centre).</summary>
    public static readonly Vector3[] blueSpawns = { new Vector3(-60, 1, 0), new Vector3(-60, 1, 6) }, redSpawns = { new Vector3(60, 1, 0), new Vector3(60, 1, 6) };

    /// <summary>A soldier prefab: agent, body capsule, gun (AIWeapon picks it), name over its head, ship seat; tagged "Entity".</summary>
    public static GameObject Soldier(Team team)
    {
        GameObject go = Arsenal.Prefab("AI " + team);
        go.tag = "Entity";
        go.AddComponent<NetworkIdentity>();
        go.AddComponent<NetworkTransform>();
        go.AddComponent<NavMeshAgent>();
        go.AddComponent<CapsuleCollider>().radius = 0.4f;
        GameObject pivot = World.Obj("CameraPivot", go), body = World.Obj("Body", go);
        pivot.transform.localPosition = new Vector3(0, 0.6f, 0);
        Animator animator = body.AddComponent<Animator>();
        GameObject ui = World.Obj("WorldUI", go);
        TMP_Text allyName = World.Obj("AllyName", ui, false).AddComponent<TextMeshPro>();
        AIWorldUI worldUI = ui.AddComponent<AIWorldUI>();
        World.Set(worldUI, "playerNameAllyText", allyName);
        WeaponController weapons = go.AddComponent<WeaponController>();
        weapons.isAI = true;
        weapons.shootPoint = World.Obj("ShootPoint", pivot).transform;
        weapons.gunTPSParent = World.Obj("GunTPS", body).transform;
        weapons.weaponRecoil = pivot.AddComponent<WeaponRecoil>();
        GameObject impact = Arsenal.Prefab("AI BulletImpact");
        World.Obj("Sound", impact).AddComponent<AudioSource>().clip = new AudioClip();
        World.Set(weapons, "bulletImpactPrefab", impact);
        World.Set(weapons, "bulletTracerPrefab", Arsenal.Prefab("AI BulletTracer").AddComponent<BulletTracer>().gameObject);
        GroundAI ai = go.AddComponent<GroundAI>();
        ai.team = team;
        World.Set(ai, "animator", animator);
        go.AddComponent<AIWeapon>();
        go.AddComponent<Net_AIWorldUI>().worldUI = worldUI;
        AIIneractShip seat = go.AddComponent<AIIneractShip>();
        World.Set(seat, "groundAI", ai);
        World.Set(seat, "visuals", new System.Collections.Generic.List<GameObject> { body });
        World.Set(seat, "components", new System.Collections.Generic.List<Behaviour> { ai, animator });
        return go;
    }

    /// <summary>Runs `build` each time scene "Game" loads, after Match's own handler (subscribed once the Lobby has loaded);
    /// on the Lobby's load, `lobby` runs first (the GunHandler is there by then).</summary>
    public static void OnGameScene(Action build, Action lobby = null)
    {
        bool hooked = false;
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name != "Lobby" || hooked) return;
            hooked = true;
            lobby?.Invoke();
            SceneManager.sceneLoaded += (game, m) => { if (game.name == "Game") build(); };
        };
    }

    static Transform Point(string name, Vector3 position)
    {
        Transform t = World.Obj(name).transform;
        t.position = position;
        return t;
    }

    /// <summary>The AI's scene objects: each team's capital ship (three outer, two inner objectives) and soldier spawn and patrol
    /// points, and the networked object with EntitySpawner (`perTeam` soldiers a team), AIManager and AIName.</summary>
    public static void BuildScene(int perTeam)
    {
        Image icon = Arsenal.Prefab("Objective Icon").AddComponent<Image>();
        GameObject outside = CapitalShips.Objective("Turret", ObjectifType.exterior, icon, new Material());
        GameObject inside = CapitalShips.Objective("Reactor", ObjectifType.interior, icon, new Material());
        outside.AddComponent<AttackPoints>().attackPoints.AddRange(new[] { new Vector3(0, 0, -40), new Vector3(0, 40, 0) });
        blueCapital = CapitalShips.Ship(Team.BLUE, new Vector3(-100, 0, -60), outside, inside);
        redCapital = CapitalShips.Ship(Team.RED, new Vector3(100, 0, -60), outside, inside);
        GameObject go = World.Obj("AI", null, false);
        go.AddComponent<NetworkIdentity>();
        manager = go.AddComponent<AIManager>();
        AIName names = go.AddComponent<AIName>();
        spawner = go.AddComponent<EntitySpawner>();
        spawner.bluePrefab = bluePrefab;
        spawner.redPrefab = redPrefab;
        World.Set(spawner, "nbBlue", perTeam);
        World.Set(spawner, "nbRed", perTeam);
        World.Set(spawner, "aiName", names);
        foreach (Vector3 p in blueSpawns) manager.blueSpawn.Add(Point("AI Spawn BLUE", p));
        foreach (Vector3 p in redSpawns) manager.redSpawn.Add(Point("AI Spawn RED", p));
        foreach (int z in new[] { 20, -20 })
        {
            manager.patrolCapitalBlue.Add(Point("Patrol BLUE", new Vector3(-60, 1, z)).gameObject);
            manager.patrolCapitalRed.Add(Point("Patrol RED", new Vector3(60, 1, z)).gameObject);
        }
        World.Set(manager, "bluePrefab", bluePrefab);
        World.Set(manager, "redPrefab", redPrefab);
        World.Set(manager, "blueObjectifs", redCapital);
        World.Set(manager, "redObjectifs", blueCapital);
        manager.endCameraManager = Match.endCamera;
        go.SetActive(true);
    }

    /// <summary>Foot.Enter (loadout 0) in `team`, teams starting with `points`, with `perTeam` soldiers a team and what `more` adds to
    /// the scene. The guns get a 22.5 reach (soldier range 20), damages 15, 20, 25… and asset names that are not their gun names.</summary>
    public static NetworkPlayer Enter(Team team, int perTeam = 2, Action more = null, int points = 3)
    {
        bluePrefab = Soldier(Team.BLUE);
        redPrefab = Soldier(Team.RED);
        OnGameScene(() => { BuildScene(perTeam); more?.Invoke(); }, () =>
        {
            for (int i = 0; i < GunHandler.instance.gunList.Count; i++)
            {
                Gun gun = GunHandler.instance.gunList[i].gun;
                gun.name = "SO_" + gun.gunName;
                gun.shootDistance = 22.5f;
                gun.damage = 15 + 5 * i;
            }
        });
        return Foot.Enter(0, team, points);
    }
}

/// <summary>AI ships: the hunter and dropship prefabs as an AI flies them, and the scene's ShipIAManager, capital zones and
/// patrol points (added to Troops' scene) for the ships of Ships' spawners.</summary>
public static class AIShips
{
    public static ShipIAManager manager;
    public static ShipGravityApplicator blueZone, redZone;

    static AnimationCurve Linear() => new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1));

    static ObstacleRay Ray(Vector3 direction, RayTranslationMode mode, bool positive)
    {
        ObstacleRay ray = new ObstacleRay();
        World.Set(ray, "direction", direction);
        World.Set(ray, "dst", 30f);
        World.Set(ray, "function", RayCastFunction.Translation);
        World.Set(ray, "translation", mode);
        World.Set(ray, "isPositiveWay", positive);
        return ray;
    }

    /// <summary>The ship prefab of Ships with what an AI pilot needs: its cockpit as first child (where AIManager sends soldiers),
    /// BaseShipIA (it, the controls and the guns are the AI's components: off until a soldier sits, or on in a `flying` prefab, as
    /// space spawners launch), attack points around it, two sideways obstacle rays that fire the opposite side engine and a forward one.</summary>
    public static GameObject Ship(SP_ShipSystem.ShipType type = SP_ShipSystem.ShipType.HUNTER, bool flying = false)
    {
        GameObject ship = Ships.Prefab(type);
        SP_ShipSystem system = ship.GetComponent<SP_ShipSystem>();
        system.cockpit.transform.SetSiblingIndex(0);
        ShipControlBehaviour controls = ship.GetComponent<ShipControlBehaviour>();
        (ship.GetComponent<Rigidbody>().drag, ship.GetComponent<Rigidbody>().angularDrag) = (1f, 3f);
        BaseShipIA ai = ship.GetComponent<BaseShipIA>();
        Ships.Set(ai, ("ACTurnIntensity", Linear()), ("obstacleMask", (LayerMask)LayerMask.GetMask("Obstacle")),
            ("obstacleRays", new[] { Ray(Vector3.right, RayTranslationMode.x, true), Ray(Vector3.left, RayTranslationMode.x, false), Ray(Vector3.forward, RayTranslationMode.z, true) }), ("viewShipDst", 400f));
        system.IAComponentList = new System.Collections.Generic.List<Behaviour> { controls, system.shipGunManagement, ai };
        foreach (Behaviour b in system.IAComponentList) b.enabled = flying;
        Ships.C<AttackPoints>(ship).attackPoints.AddRange(new[] { new Vector3(0, 0, -30), new Vector3(0, 30, 0) });
        if (type == SP_ShipSystem.ShipType.DROPSHIP) Troop(ship, system);
        return ship;
    }

    /// <summary>A dropship's hold: six seats (a slot model and an exit each) with their SP_PlaceManager, ShipSpawnIAGround that fills
    /// them with soldiers, and the landing-gear trigger (SP_ChildSpawnIA) that unloads them on the ground.</summary>
    static void Troop(GameObject ship, SP_ShipSystem system)
    {
        GameObject hold = World.Obj("Hold", ship);
        System.Collections.Generic.List<SP_Place> places = new System.Collections.Generic.List<SP_Place>();
        for (int i = 0; i < 6; i++)
        {
            Transform exit = World.Obj("Exit " + i, ship).transform;
            exit.localPosition = new Vector3(i % 2 == 0 ? -4 : 4, 1, 2 - 2 * (i / 2));
            places.Add(Ships.C<SP_Place>(ship, ("slot", World.Obj("Seat " + i, hold, false)), ("exit", exit)));
        }
        SP_PlaceManager seats = Ships.C<SP_PlaceManager>(ship, ("system", system), ("places", places));
        ShipSpawnIAGround troops = Ships.C<ShipSpawnIAGround>(ship, ("system", system), ("placeManager", seats));
        GameObject gear = World.Obj("LandingGear", ship);
        Ships.C<BoxCollider>(gear, ("size", new Vector3(4, 1, 6))).isTrigger = true;
        Ships.C<SP_ChildSpawnIA>(gear, ("IaSpawner", troops), ("net", ship.GetComponent<NetworkIdentity>()));
    }

    static ShipGravityApplicator Zone(CS_SpawnObjectif capital)
    {
        GameObject floor = World.Obj("Floor", capital.gameObject);
        floor.tag = "Ground";
        World.Set(floor.AddComponent<BoxCollider>(), "size", new Vector3(100, 1, 100));
        floor.transform.localPosition = new Vector3(0, -0.5f, 30);
        ShipGravityApplicator zone = World.Add<ShipGravityApplicator>("Zone", capital.gameObject, ("capitol", capital.team));
        World.Set(zone.gameObject.AddComponent<BoxCollider>(), "size", new Vector3(200, 100, 200));
        zone.GetComponent<BoxCollider>().isTrigger = true;
        ShipPatrolPoints points = capital.gameObject.AddComponent<ShipPatrolPoints>();
        Transform[] around = new Transform[2];
        for (int i = 0; i < 2; i++) (around[i] = World.Obj("ShipPatrol", capital.gameObject).transform).localPosition = new Vector3(i == 0 ? -30 : 30, 40, 0);
        World.Set(points, "patrolPoints", around);
        World.Set(points, "arrivedRadius", 10f);
        return zone;
    }

    /// <summary>The ship AI's scene objects: ShipIAManager on both capital ships, a zone (ShipGravityApplicator), a hangar floor
    /// (tagged "Ground") and two patrol points around each capital; then `spawners` builds the ship spawners.</summary>
    public static void BuildScene(System.Action spawners)
    {
        blueZone = Zone(Troops.blueCapital);
        redZone = Zone(Troops.redCapital);
        manager = CapitalShips.Net<ShipIAManager>("ShipIAManager", ("blueTeamCapitalShip", Troops.blueCapital.transform), ("blueTeamCapitalShipTargets", Troops.blueCapital.transform),
            ("redTeamCapitalShip", Troops.redCapital.transform), ("redTeamCapitalShipTargets", Troops.redCapital.transform));
        Ships.spawners.Clear();
        spawners();
    }

    /// <summary>Troops.Enter with the ship AI's scene objects and the spawners `spawners` builds (the world has no gravity: nothing
    /// here holds a parked ship on a hangar floor).</summary>
    public static NetworkPlayer Enter(Team team, System.Action spawners, int perTeam = 2, int points = 10)
    {
        Physics.gravity = Vector3.zero;
        return Troops.Enter(team, perTeam, () => BuildScene(spawners), points);
    }
}
