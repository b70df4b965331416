// AI builders: the soldier prefabs and the AI's part of scene "Game" (EntitySpawner, AIManager, AIName, spawn and
// patrol points, both capital ships with their objectives), built after Match has built the scene.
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
    public static readonly Vector3[] blueSpawns = { new Vector3(-100, 1, 0), new Vector3(-100, 1, 6) }, redSpawns = { new Vector3(100, 1, 0), new Vector3(100, 1, 6) };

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
        blueCapital = CapitalShips.Ship(Team.BLUE, new Vector3(-150, 0, -50), outside, inside);
        redCapital = CapitalShips.Ship(Team.RED, new Vector3(150, 0, -50), outside, inside);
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
            manager.patrolCapitalBlue.Add(Point("Patrol BLUE", new Vector3(-100, 1, z)).gameObject);
            manager.patrolCapitalRed.Add(Point("Patrol RED", new Vector3(100, 1, z)).gameObject);
        }
        World.Set(manager, "bluePrefab", bluePrefab);
        World.Set(manager, "redPrefab", redPrefab);
        World.Set(manager, "blueObjectifs", redCapital);
        World.Set(manager, "redObjectifs", blueCapital);
        manager.endCameraManager = Match.endCamera;
        go.SetActive(true);
    }

    /// <summary>Hosts a match with `perTeam` soldiers a team and enters it in `team` (loadout 0). The guns get a 22.5 reach (soldier
    /// range 20), damages 15, 20, 25…, bursts of three, asset names that are not their gun names, and muzzle flashes on their models.</summary>
    public static NetworkPlayer Enter(Team team, int perTeam = 2)
    {
        bluePrefab = Soldier(Team.BLUE);
        redPrefab = Soldier(Team.RED);
        OnGameScene(() => BuildScene(perTeam), () =>
        {
            for (int i = 0; i < GunHandler.instance.gunList.Count; i++)
            {
                GameObject model = GunHandler.instance.gunList[i].model;
                if (model.GetComponent<LocalGun>().muzzleFlash == null) model.GetComponent<LocalGun>().muzzleFlash = World.Obj("MuzzleFlash", model).AddComponent<ParticleSystem>();
                Gun gun = GunHandler.instance.gunList[i].gun;
                gun.name = "SO_" + gun.gunName;
                gun.shootDistance = 22.5f;
                gun.damage = 15 + 5 * i;
                if (gun.type == GunType.BURST) (gun.burstBullet, gun.burstFireRate) = (3, 20);
            }
        });
        return Match.Enter(0, team);
    }
}
