// The capital ship: hangar landing and the inside models, the airlock, the hangar's ship respawn.
using System.Collections.Generic;
using System.Linq;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The capital ships' hangars (gravity zone, shadow trigger, inside and outside models) and the ships they hold.</summary>
public static class Hangars
{
    /// <summary>
    /// Both capital ships share this one material instance, and the hangar test checks with
    /// Assert.Same that every target renderer ends up using it.
    /// </summary>
    public static readonly Material Opposite = new Material { name = "Opposite" };

    /// <summary>A team's capital ship: MotherShip and its targets, ModelsActivator (hull, inside and outside lights), hangar gravity zone and shadow trigger.</summary>
    public static ModelsActivator Capital(Team team, Vector3 at)
    {
        // The ship is built inactive and only activated at the end, so all reflected fields are in
        // place before its components wake up.
        GameObject go = World.Obj(team == Team.BLUE ? "@CapitalshipBlue" : "@CapitalshipRed", null, false);
        go.transform.position = at;
        go.AddComponent<NetworkIdentity>();
        GameObject targets = World.Obj("Targets", go);
        // This builds two targets, each under the path Targets/TargetN/Visual/Mesh with a
        // MeshRenderer; the hangar test checks these renderers for the Opposite material.
        for (int i = 0; i < 2; i++) World.Obj("Mesh", World.Obj("Visual", World.Obj("Target" + i, targets))).AddComponent<MeshRenderer>();
        World.Set(go.AddComponent<MotherShip>(), "OppositeTeamColor", Opposite);
        Light inside = World.Obj("LightInside", go).AddComponent<Light>(), outside = World.Obj("LightOutside", go).AddComponent<Light>();
        // With the inside light off and the outside light on, this is the state the hangar test
        // expects whenever the local ship is not in the hangar.
        inside.enabled = false;
        ModelsActivator models = go.AddComponent<ModelsActivator>();
        // The hull renderers, both lights and a LocalShip layer mask are written into
        // ModelsActivator's fields by name.
        foreach (var (f, v) in new (string, object)[] { ("hull", new[] { World.Obj("Hull0", go).AddComponent<MeshRenderer>(), World.Obj("Hull1", go).AddComponent<MeshRenderer>() }),
            ("directionalInside", inside), ("directionalOutside", outside), ("enterObjectMask", (LayerMask)LayerMask.GetMask("LocalShip")) }) World.Set(models, f, v);
        GameObject zone = World.Obj("HangarZone", go), shadows = World.Obj("HangarShadows", go);
        // The gravity zone is told which team's capital it belongs to, and a ship entering it is
        // expected to report that team as whichCapitol.
        World.Set(zone.AddComponent<ShipGravityApplicator>(), "capitol", team);
        ShadowCasterDebugger caster = shadows.AddComponent<ShadowCasterDebugger>();
        foreach (var (f, v) in new[] { ("insideMask", "ShadowInside"), ("outsideMask", "ShadowOutside"), ("tagToCheck", "Ship") }) World.Set(caster, f, v);
        // The gravity zone and the shadow trigger get the same 100 by 40 by 100 trigger box.
        foreach (GameObject trigger in new[] { zone, shadows }) { BoxCollider box = trigger.AddComponent<BoxCollider>(); box.size = new Vector3(100, 40, 100); box.isTrigger = true; }
        go.SetActive(true);
        return models;
    }

    /// <summary>A hunter as the hangars hold it, with its shadow casters.</summary>
    public static GameObject Ship()
    {
        GameObject ship = Ships.Prefab();
        // Model is the only shadow caster, and its layer is what the hangar test reads as
        // ShadowInside or ShadowOutside.
        Ships.C<SP_ShipShadowObject>(ship, ("listOfShadowCaster", new[] { ship.transform.Find("Model").gameObject }));
        return ship;
    }
}

public class CapitalShipTests : World
{
    static GameObject Walker(string name, string tag)
    {
        // The tag and the CapsuleCollider let this object be passed as the Collider argument of
        // the trigger messages sent by hand.
        GameObject go = Obj(name);
        go.tag = tag;
        go.AddComponent<CapsuleCollider>();
        return go;
    }

    /// <summary>Frames in which the colliders stay in the triggers (each pair: trigger object, collider), as the physics step reports them.</summary>
    static void Stay(int frames, params (Component trigger, GameObject who)[] stays)
    {
        // Each frame, every pair gets an OnTriggerStay before the frame is stepped, so at 60
        // frames per second 90 frames is 1.5 s.
        for (int i = 0; i < frames; i++)
        {
            foreach (var (trigger, who) in stays) EngineLoop.Send(trigger.gameObject, "OnTriggerStay", who.GetComponent<Collider>());
            Frames(1);
        }
    }

    [Fact]
    public void AirlockOpensTheFirstDoorThenDepressurisesThenOpensTheLastDoorAndWaitsForTheFirstDoor()
    {
        // With autoCreatePlayer off, starting the host spawns no player object.
        Add<NetworkManager>("NetworkManager", null, ("autoCreatePlayer", false));
        GameObject go = Obj("Airlock", null, false);
        go.AddComponent<NetworkIdentity>();
        GameObject firstDoor = Obj("FirstDoorVisual", go), lastDoor = Obj("LastDoorVisual", go), indicator = Obj("Indicator", go);
        // Both doors start at y 3, which the asserts read as closed, while y near 0 is read as
        // open.
        firstDoor.transform.position = lastDoor.transform.position = new Vector3(0, 3, 0);
        indicator.AddComponent<MeshRenderer>();
        List<GameObject> lights = new List<GameObject>(), smokes = new List<GameObject>();
        for (int i = 0; i < 2; i++)
        {
            GameObject light = Obj("Light", Obj("Rotator" + i, go), false);
            // Starting at zero intensity lets the later check of intensity above 4 prove that
            // depressurising raised it.
            light.AddComponent<Light>().intensity = 0;
            lights.Add(light);
            smokes.Add(Obj("Smoke" + i, go));
            Obj("Fx", smokes[i]).AddComponent<ParticleSystem>();
        }
        Airlock airlock = go.AddComponent<Airlock>();
        // The timings behave like this: timeToClose 1 s is 60 frames, a 3 unit door travel at
        // doorSpeed 3 takes 1 s, which the test covers with 62 frames, and timeToDepress 2 s is
        // 120 frames.
        foreach (var (f, v) in new (string, object)[] { ("firstDoorVisual", firstDoor), ("firstDoorMax", 3f), ("firstDoorMin", 0f), ("timeToClose", 1f), ("lastDoorVisual", lastDoor),
            ("lights", lights), ("smokes", smokes), ("indicator", indicator), ("doorSpeed", 3f), ("timeToDepress", 2f) }) Set(airlock, f, v);
        AirlockFirstDoor first = Add<AirlockFirstDoor>("FirstDoorTrigger", go);
        AirlockLastDoor last = Add<AirlockLastDoor>("LastDoorTrigger", go);
        go.SetActive(true);
        NetworkManager.singleton.StartHost();
        // A client's view of the airlock: a copy that gets only the server's synced flags, each frame.
        Airlock view = Object.Instantiate(go).GetComponent<Airlock>();
        // isClose is private, so it is copied through reflection; running before each Update means
        // the view always acts on the server's latest flags.
        System.Action sync = () => { view.firstDoorIsClose = airlock.firstDoorIsClose; view.beginSequences = airlock.beginSequences; Set(view, "isClose", Get<bool>(airlock, "isClose")); };
        EngineLoop.onBeforeUpdate += sync;
        Frames(1);
        GameObject player = Walker("Player", "GroundPlayer"), soldier = Walker("Soldier", "Entity");

        // Entering and then staying for 90 frames covers the 60 frames of door travel with margin,
        // which leaves the first door at y 0.
        EngineLoop.Send(first.gameObject, "OnTriggerEnter", player.GetComponent<Collider>());
        Stay(90, (first, player));
        Assert.True(airlock.firstDoorIsClose);
        Assert.InRange(firstDoor.transform.position.y, -0.1f, 0f);

        // The player goes on to the last door while a soldier stays in the first: the cycle waits, the first door stays open.
        Stay(120, (first, soldier), (last, player));
        Assert.False(airlock.beginSequences);
        Assert.InRange(firstDoor.transform.position.y, -0.1f, 0f);
        // The last door has not moved, because the cycle has not begun.
        Assert.Equal(3f, lastDoor.transform.position.y);

        // The soldier leaves: the first door closes after timeToClose, then smoke, turning red lights, and the last door opens.
        Stay(60 + 62, (last, player));
        // After 60 frames of timeToClose and 62 of travel, the first door is back at y 3 and the
        // sequence has begun.
        Assert.True(airlock.beginSequences);
        Assert.InRange(firstDoor.transform.position.y, 3f, 3.1f);
        Stay(30, (last, player));
        Assert.True(smokes.All(s => s.GetComponentInChildren<ParticleSystem>().isPlaying));
        Assert.True(lights.All(l => l.activeSelf && l.GetComponent<Light>().intensity > 4));
        Assert.NotEqual(Quaternion.identity, lights[0].transform.parent.rotation);
        Assert.Equal(Color.red, indicator.GetComponent<MeshRenderer>().material.color);
        Assert.Equal(3f, lastDoor.transform.position.y);
        // These 90 frames plus the earlier 30 make the 120 frames of timeToDepress, and 62 more
        // let the last door travel down to y 0.
        Stay(90 + 62, (last, player));
        Assert.InRange(lastDoor.transform.position.y, -0.1f, 0f);
        Assert.Equal(Color.green, indicator.GetComponent<MeshRenderer>().material.color);
        Assert.True(lights.All(l => !l.activeSelf));

        // The player walks out: the last door closes again.
        Frames(62);
        Assert.InRange(lastDoor.transform.position.y, 3f, 3.1f);
        // Both flags are cleared here, so the second cycle starts from the same state as the
        // first.
        Assert.False(airlock.beginSequences || airlock.firstDoorIsClose);

        // A second cycle: the client's view depressurises again before its last door opens.
        Stay(90, (first, player));
        // This is 60 for timeToClose, 62 for travel and 30 into depressurising: the lights are on
        // in both the server airlock and the view, and the view's last door is still at y 3.
        Stay(60 + 62 + 30, (last, player));
        Assert.True(lights.All(l => l.activeSelf) && Get<List<GameObject>>(view, "lights").All(l => l.activeSelf));
        Assert.Equal(3f, Get<GameObject>(view, "lastDoorVisual").transform.position.y);
        // The handler must be removed from the static event, or it would keep copying flags during
        // later tests.
        EngineLoop.onBeforeUpdate -= sync;
        NoErrors();
    }

    [Fact]
    public void AShipFlyingIntoItsHangarMayLandAndTheLocalPlayerSeesTheInsideUntilItLeaves()
    {
        Add<NetworkManager>("NetworkManager", null, ("autoCreatePlayer", false));
        ModelsActivator blue = Hangars.Capital(Team.BLUE, Vector3.zero), red = Hangars.Capital(Team.RED, new Vector3(2000, 0, 0));
        // Each ship's activator is given the other capital ship as otherShip.
        Set(blue, "otherShip", red);
        Set(red, "otherShip", blue);
        NetworkManager.singleton.StartHost();
        Frames(1);
        // One frame after the host starts, MotherShip has put the Opposite material on all of its
        // target renderers.
        Assert.All(blue.transform.Find("Targets").GetComponentsInChildren<MeshRenderer>(), r => Assert.Same(Hangars.Opposite, r.sharedMaterial));

        // Both ships are blue. Only mine gets the host's local connection as authority, and other
        // gets a separate connection with id 1.
        SP_ShipSystem mine = Ships.Hangar(Hangars.Ship(), Team.BLUE, new Vector3(0, 5, 0)), other = Ships.Hangar(Hangars.Ship(), Team.BLUE, new Vector3(10, 5, 0));
        Frames(1);
        mine.netIdentity.AssignClientAuthority(NetworkServer.localConnection);
        other.netIdentity.AssignClientAuthority(new NetworkConnectionToClient(1));
        Frames(1);
        Component zone = blue.GetComponentInChildren<ShipGravityApplicator>(), shadows = blue.GetComponentInChildren<ShadowCasterDebugger>();
        MeshRenderer[] hull = Get<MeshRenderer[]>(blue, "hull");
        Light inside = Get<Light>(blue, "directionalInside"), outside = Get<Light>(blue, "directionalOutside");
        GameObject Crash(SP_ShipSystem ship) => ship.transform.Find("Model").Find("CrashTrigger").gameObject;
        // Each message goes to both hangar triggers with the ship's CrashTrigger collider,
        // followed by one frame.
        void Trigger(string message, SP_ShipSystem ship) { foreach (Component c in new[] { zone, shadows }) EngineLoop.Send(c.gameObject, message, Crash(ship).GetComponent<Collider>()); Frames(1); }

        // Exiting first puts mine in the outside state: it cannot land, belongs to no capital and
        // sits on the ShadowOutside layer.
        Trigger("OnTriggerExit", mine);
        Assert.False(mine.canLand);
        Assert.Equal(Team.NONE, mine.whichCapitol);
        Assert.Equal(LayerMask.NameToLayer("ShadowOutside"), mine.transform.Find("Model").gameObject.layer);

        Trigger("OnTriggerExit", other);
        Trigger("OnTriggerEnter", other);
        // The non-local ship may land, but the hull and lights are unchanged, because only the
        // local ship switches the inside models.
        Assert.True(other.canLand);
        Assert.True(hull.All(h => h.enabled) && outside.enabled && !inside.enabled);

        Trigger("OnTriggerEnter", mine);
        Assert.True(mine.canLand);
        Assert.Equal(Team.BLUE, mine.whichCapitol);
        Assert.True(hull.All(h => !h.enabled) && inside.enabled && !outside.enabled);
        Assert.Equal(LayerMask.NameToLayer("ShadowInside"), mine.transform.Find("Model").gameObject.layer);

        Trigger("OnTriggerExit", mine);
        Assert.False(mine.canLand);
        Assert.True(hull.All(h => h.enabled) && outside.enabled && !inside.enabled);
        NoErrors();
    }

    /// <summary>Steps up to `seconds` while `sitting` (as long as it exists) stays in the spawner's trigger; returns the first ship registered meanwhile.</summary>
    static SP_ShipSystem NewShipWithin(float seconds, ShipSpawner spawner, SP_ShipSystem sitting)
    {
        // Ships already listed are snapshotted, so any ship missing from the snapshot counts as
        // new; seconds are turned into frames at 60 per second, so 4.8 s is 288 frames.
        HashSet<SP_ShipSystem> known = new HashSet<SP_ShipSystem>(ShipEntityManager.Instance.shipList);
        for (int i = 0; i < Mathf.RoundToInt(seconds * 60); i++)
        {
            // The null check uses Unity's null, so a destroyed ship also stops being reported as
            // staying.
            if (sitting != null) EngineLoop.Send(spawner.gameObject, "OnTriggerStay", sitting.GetComponentInChildren<Collider>());
            Frames(1);
            SP_ShipSystem added = ShipEntityManager.Instance.shipList.FirstOrDefault(s => !known.Contains(s));
            if (added != null) return added;
        }
        return null;
    }

    [Fact]
    public void AHangarSpawnerPutsANewShipInPlaceOnItsTimerOnceTheLastOneLeftOrWasDestroyed()
    {
        ShipSpawner spawner = null;
        // The handler is registered before Launch so the spawner exists once the Game scene loads,
        // and the null guard keeps it to one spawner.
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name == "Game" && spawner == null) spawner = Ships.Spawner(Team.BLUE, Hangars.Ship(), new Vector3(0, 2, 50));
        };
        Match.Launch(points: 5);
        SP_ShipSystem first = Assert.Single(ShipEntityManager.Instance.shipList);
        Assert.Equal(Team.BLUE, first.team);
        // The first ship stays in the trigger for 6 s and no second ship appears.
        Assert.Null(NewShipWithin(6f, spawner, first));

        EngineLoop.Send(spawner.gameObject, "OnTriggerExit", first.GetComponentInChildren<Collider>());
        // No ship appears within 4.8 s of leaving, but one does within the next 0.4 s, so the
        // respawn falls between 4.8 and 5.2 s.
        Assert.Null(NewShipWithin(4.8f, spawner, null));
        SP_ShipSystem second = NewShipWithin(0.4f, spawner, null);
        Assert.NotNull(second);
        Assert.True(Vector3.Distance(spawner.spawnPoint.position, second.transform.position) < 0.1f);
        Assert.Equal(Team.BLUE, second.team);

        // The red ground soldier is only used as the damage source for the kill.
        GameObject soldier = Obj("Red soldier", null, false);
        soldier.tag = "GroundPlayer";
        soldier.AddComponent<GroundPlayerSystem>().groundPlayerTeam = Team.RED;
        // Six frames of stay mark the new ship as sitting in the trigger before it is destroyed.
        NewShipWithin(0.1f, spawner, second);
        ((IDamageable)second).TakeDamage(10000f, second.transform.position, soldier);
        // After the kill nothing spawns for 7.8 s, the ship has been destroyed, and a new one
        // arrives by 8.2 s.
        Assert.Null(NewShipWithin(7.8f, spawner, second));
        Assert.True(second == null);
        Assert.NotNull(NewShipWithin(0.4f, spawner, second));
        NoErrors();
    }
}
