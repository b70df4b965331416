// The capital ships' objectives, spawned by a running host; their icons on the local player's HUD, the
// points they cost and the capital ship's damage levels and ambience.
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Scene objects of the match that the objectives rest on, and the capital ships with their objectives.</summary>
public static class CapitalShips
{
    /// <summary>A networked scene object: NetworkIdentity and T, its fields set before it wakes.</summary>
    public static T Net<T>(string name, params (string field, object value)[] fields) where T : Component
    {
        // The NetworkIdentity is added before T, so T finds it on the same object. Activation
        // comes last, after World.Set has written every pair by field name.
        GameObject go = World.Obj(name, null, false);
        go.AddComponent<NetworkIdentity>();
        T c = go.AddComponent<T>();
        foreach (var (field, value) in fields) World.Set(c, field, value);
        go.SetActive(true);
        return c;
    }

    /// <summary>The match scene's ClientGameManager, ServerGameManager, team preview and end camera, and a player prefab
    /// holding the HUD (UiGlobal), its scoreboard row and loadout menu: what the local player's start-up reaches.</summary>
    public static GameObject MatchAndPlayerPrefab(int teamPoints)
    {
        // maxTeamPoint is the number of points each team starts with in these tests. With 5 here,
        // the objective test expects one point lost per destroyed objective.
        Net<ClientGameManager>("ClientGameManager", ("maxTeamPoint", teamPoints));
        Net<ServerGameManager>("ServerGameManager");
        // Each team preview gets its own container, plus a third for players on no team.
        World.Add<SelectTeamPreview>("SelectTeamPreview", null, ("blueTeamPreview", World.Obj("Blue")), ("redTeamPreview", World.Obj("Red")), ("noneTeamGarbage", World.Obj("None")));
        // The end camera follows the same inactive-then-activate order. Each virtual camera is a
        // child named after the field it fills.
        GameObject end = World.Obj("@EndCamera", null, false);
        end.AddComponent<NetworkIdentity>();
        EndCameraManager cams = end.AddComponent<EndCameraManager>();
        foreach (string f in new[] { "R_camStart", "R_camEnd", "B_camStart", "B_camEnd" }) World.Set(cams, f, World.Obj(f, end).AddComponent<CinemachineVirtualCamera>());
        end.SetActive(true);

        GameObject row = Arsenal.Prefab("ScoreboardRow");
        ScoreboardPlayerInfo info = row.AddComponent<ScoreboardPlayerInfo>();
        // The four texts are created in ping, name, kill, death order, and GetComponentsInChildren
        // returns them in that hierarchy order.
        foreach (string f in new[] { "pingText", "nameText", "killText", "deathText" }) World.Set(info, f, World.Obj(f, row).AddComponent<TextMeshProUGUI>());
        GameObject player = Arsenal.Prefab("NetworkPlayer");
        player.AddComponent<NetworkIdentity>();
        GameObject hud = World.Obj("UiGlobal", player);
        UiGlobal ui = hud.AddComponent<UiGlobal>();
        // objectifObj is the container for objective icons. The objective test expects icons of
        // red objectives in customRedTeamColor.
        World.Set(ui, "objectifObj", World.Obj("Objectives", hud));
        World.Set(ui, "customBlueTeamColor", Color.blue);
        World.Set(ui, "customRedTeamColor", Color.red);
        // The loadout menu starts inactive and holds a Back button. NetworkPlayer is added last on
        // the prefab, after the HUD and menu it is pointed at.
        GameObject menu = World.Obj("LoadoutMenu", player, false);
        World.Set(menu.AddComponent<LoadoutInGameMenu>(), "backButton", World.Obj("Back", menu).AddComponent<Button>());
        NetworkPlayer np = player.AddComponent<NetworkPlayer>();
        np.uiGlobal = ui;
        World.Set(np, "scoreboardPlayerInfoPrefab", row);
        World.Set(np, "loadoutMenuGO", menu);
        World.Set(np, "EndMatchCanvas", World.Obj("EndMatch", player, false).AddComponent<TextMeshProUGUI>().gameObject);
        return player;
    }

    /// <summary>An objective prefab: a model, its explosion and thruster effects, its HUD icon template.</summary>
    public static GameObject Objective(string name, ObjectifType type, Image icon, Material hit)
    {
        GameObject go = Arsenal.Prefab(name);
        go.AddComponent<NetworkIdentity>();
        // Model is the first renderer, the one the test finds showing MAT_Hit after a hit.
        // Explosion carries the particle system, and Thruster is the effect expected off once the
        // objective is destroyed.
        World.Obj("Model", go).AddComponent<MeshRenderer>();
        GameObject blast = World.Obj("Explosion", go);
        blast.AddComponent<ParticleSystem>();
        CS_Objectif o = go.AddComponent<CS_Objectif>();
        World.Set(o, "type", type); World.Set(o, "imageObj", icon); World.Set(o, "MAT_Hit", hit);
        World.Set(o, "PS_Dammaged", blast); World.Set(o, "fxThruster", World.Obj("Thruster", go));
        return go;
    }

    /// <summary>A team's capital ship: its CS_SpawnObjectif with five spawn points (three outside, two inside),
    /// each objective of 100 durability costing one point.</summary>
    public static CS_SpawnObjectif Ship(Team team, Vector3 position, GameObject outside, GameObject inside)
    {
        // The ship stays inactive until objectifList is set. Spawn points run along local x in
        // 10-unit steps: points 0 to 2 take the outside prefab, 3 and 4 the inside one. Five
        // objectives of 100 each give a ship 500 durability. For the red ship at x = 1000, point 2
        // sits at 1020.
        GameObject ship = World.Obj(team + " Capital Ship", null, false);
        ship.transform.position = position;
        ship.AddComponent<NetworkIdentity>();
        List<CS_ObjectifSpawned> list = new List<CS_ObjectifSpawned>();
        for (int i = 0; i < 5; i++)
        {
            Transform point = World.Obj("Point " + i, ship).transform;
            point.localPosition = new Vector3(i * 10, 0, 0);
            list.Add(new CS_ObjectifSpawned { name = "Objective " + i, spawnPoint = point, pfObjectif = i < 3 ? outside : inside, durability = 100, loseTicketOnDestroy = 1 });
        }
        CS_SpawnObjectif spawner = ship.AddComponent<CS_SpawnObjectif>();
        spawner.team = team;
        World.Set(spawner, "objectifList", list);
        ship.SetActive(true);
        return spawner;
    }
}

public class ObjectiveTests : World
{
    /// <summary>
    /// Serves only as an attacker: it is tagged GroundPlayer and given a team, but never activated,
    /// so its components never wake.
    /// </summary>
    static GameObject Shooter(Team team)
    {
        GameObject go = Obj(team + " soldier", null, false);
        go.tag = "GroundPlayer";
        go.AddComponent<GroundPlayerSystem>().groundPlayerTeam = team;
        return go;
    }

    [Fact]
    public void ObjectivesSpawnTakeEnemyDamageBlowUpAndCostTheirTeamItsPoints()
    {
        // Both ships share the same turret and reactor prefabs, icon template and hit material.
        // Each team starts with 5 points.
        NetworkManager manager = Add<NetworkManager>("NetworkManager", null, ("playerPrefab", CapitalShips.MatchAndPlayerPrefab(5)));
        Image icon = Arsenal.Prefab("Objective Icon").AddComponent<Image>();
        Material hit = new Material();
        GameObject turret = CapitalShips.Objective("Turret", ObjectifType.exterior, icon, hit), reactor = CapitalShips.Objective("Reactor", ObjectifType.interior, icon, hit);
        CS_SpawnObjectif blue = CapitalShips.Ship(Team.BLUE, Vector3.zero, turret, reactor);
        CS_SpawnObjectif red = CapitalShips.Ship(Team.RED, new Vector3(1000, 0, 0), turret, reactor);
        // Creates Level 1 to 3 and State 1 to 3 under the blue ship; for example, i = 3 gives
        // "State 1". levels[0..2] are the damage stages, and levels[3] is expected once every blue
        // objective is gone.
        GameObject[] levels = new GameObject[6];
        for (int i = 0; i < 6; i++) levels[i] = Obj(i < 3 ? "Level " + (i + 1) : "State " + (i - 2), blue.gameObject);
        ClientGameManager points = Object.FindObjectOfType<ClientGameManager>();
        CS_DegradationStatement damage = Add<CS_DegradationStatement>("Degradation", blue.gameObject, ("shipObjectif", blue), ("client", points), ("timeExplodeMax", 1f),
            ("level1", levels[0]), ("level2", levels[1]), ("level3", levels[2]), ("state1", levels[3]), ("state2", levels[4]), ("state3", levels[5]));
        // Adds a second renderer to the turret prefab, so each spawned turret has two
        // MeshRenderers whose own materials must come back after the hit flash.
        Obj("Hull", turret).AddComponent<MeshRenderer>();
        SoundManager sounds = Add<SoundManager>("Sounds", blue.gameObject);
        AudioSource corridor = EffectTests.Sound(sounds, "AmbiantCorridorFL"), losing = EffectTests.Sound(sounds, "AmbianteLoosing"), destruction = EffectTests.Sound(sounds, "AmbianteDestruction");
        Add<CS_SoundPlayer>("Ambience", blue.gameObject, ("soundManager", sounds), ("degradationStatement", damage));

        manager.StartHost();
        Frames(1);
        // The local player's team is set after the host starts. The asserts expect, three frames
        // later, the objectives spawned and the HUD icons added.
        NetworkPlayer.Local.NetworkplayerTeam = Team.BLUE;
        Frames(3);

        // Spawned positions are the ship position plus the point offset: blue's first interior,
        // point 3, sits at 30. HUD counts span both ships: 3 exteriors × 2 ships = 6 space icons,
        // and 2 interiors × 2 ships = 4 ground icons.
        Assert.Equal(3, blue.targetsExt.Count);
        Assert.Equal(2, red.targetsInt.Count);
        Assert.Equal(new Vector3(1020, 0, 0), red.targetsExt[2].position);
        Assert.Equal(new Vector3(30, 0, 0), blue.targetsInt[0].position);
        Assert.True(blue.targetsInt[0].GetComponent<NetworkIdentity>().isClient);
        Assert.Equal(500f, blue.durabilityMax);
        Assert.Equal(500f, blue.curDurability);
        UiGlobal hud = NetworkPlayer.Local.uiGlobal;
        Assert.Equal(6, hud.lstObjectifOnSpace.Count);
        Assert.Equal(4, hud.lstObjectifOnGround.Count);
        Assert.Equal(Color.red, hud.lstObjectifOnSpace[5].img.color);
        // At full durability no level object is active and the corridor ambience is playing.
        Assert.False(levels[0].activeSelf || levels[1].activeSelf || levels[2].activeSelf);
        Assert.True(corridor.isPlaying);

        GameObject blueSoldier = Shooter(Team.BLUE), redSoldier = Shooter(Team.RED);
        CS_Objectif first = blue.targetsExt[0].GetComponent<CS_Objectif>();
        Image firstIcon = Get<Objectif>(first, "obj").img;
        MeshRenderer[] parts = first.GetComponentsInChildren<MeshRenderer>();
        Material[] own = parts.Select(p => p.material).ToArray();
        // A blue soldier's 40 damage does nothing to a blue objective, while a red soldier's 40
        // leaves 60. The model shows MAT_Hit at once and its own materials again within three
        // frames, and the ship total drops from 500 to 460.
        first.TakeDamage(40, first.transform.position, blueSoldier);
        Assert.Equal(100f, first.durability);
        first.TakeDamage(40, first.transform.position, redSoldier);
        Assert.Equal(60f, first.durability);
        Assert.Same(hit, first.GetComponentInChildren<MeshRenderer>().material);
        Frames(3);
        Assert.NotSame(hit, first.GetComponentInChildren<MeshRenderer>().material);
        Assert.Equal(own, parts.Select(p => p.material));
        Assert.Equal(460f, blue.curDurability);
        // This test does not call NoErrors; instead it checks the log for lines starting with
        // Exception or Error.
        Assert.DoesNotContain(Debug.logs, l => l.StartsWith("Exception") || l.StartsWith("Error"));

        // With 60 left, the call without an attacker and the red soldier's 60 together destroy the
        // objective. The asserts then expect: explosion active and playing, thruster off,
        // objective removed from targetsExt, its HUD icon destroyed, and blue down one point, from
        // 5 to 4.
        first.TakeDamage(60, first.transform.position);
        first.TakeDamage(60, first.transform.position, redSoldier);
        Frames(1);
        Assert.True(first.IsDestroy);
        Assert.True(first.transform.Find("Explosion").gameObject.activeSelf);
        Assert.True(first.GetComponentInChildren<ParticleSystem>().isPlaying);
        Assert.False(first.transform.Find("Thruster").gameObject.activeSelf);
        Assert.DoesNotContain(blue.targetsExt, t => t == first.transform);
        Assert.Equal(5, hud.lstObjectifOnSpace.Count);
        Assert.True(firstIcon == null);
        Assert.Equal(4, points.blueTeamPoint);
        Assert.Equal(5, points.redTeamPoint);

        // The first interior is saved now. Each pass hits targetsExt[0], which is the next
        // exterior because destroyed ones leave the list. The second and third exteriors turn on
        // Level 1 and then Level 2, with no losing ambience yet. 500 − 300 leaves 200.
        CS_Objectif inside = blue.targetsInt[0].GetComponent<CS_Objectif>();
        for (int level = 0; level < 2; level++)
        {
            CS_Objectif o = blue.targetsExt[0].GetComponent<CS_Objectif>();
            o.TakeDamage(100, o.transform.position, redSoldier);
            Frames(1);
            Assert.True(levels[level].activeSelf);
            Assert.False(levels[level + 1].activeSelf || losing.isPlaying);
        }
        Assert.Equal(200f, blue.curDurability);

        // Destroying the first interior, the fourth objective lost, turns on Level 3 and the
        // losing ambience. It also removes one ground icon (4 to 3) and brings blue to 1 point.
        inside.TakeDamage(100, inside.transform.position, redSoldier);
        Frames(2);
        Assert.DoesNotContain(blue.targetsInt, t => t == inside.transform);
        Assert.Equal(3, hud.lstObjectifOnGround.Count);
        Assert.True(levels[2].activeSelf && losing.isPlaying);
        Assert.Equal(1, points.blueTeamPoint);
        Assert.DoesNotContain(Debug.logs, l => l.StartsWith("Exception") || l.StartsWith("Error"));

        // The last objective takes blue to 0 points: the destruction ambience replaces the losing
        // one and State 1 turns on.
        CS_Objectif last = blue.targetsInt[0].GetComponent<CS_Objectif>();
        last.TakeDamage(100, last.transform.position, redSoldier);
        Frames(2);
        Assert.Equal(0, points.blueTeamPoint);
        Assert.True(destruction.isPlaying);
        Assert.False(losing.isPlaying);
        Assert.True(levels[3].activeSelf);
    }
}
