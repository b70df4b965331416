// Turrets on a ship (spawned, manned, aimed, locked, fired, left, defending their ship) and passenger seats.
using System.Collections.Generic;
using System.Linq;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Ships;
using Ctx = UnityEngine.InputSystem.InputAction.CallbackContext;

/// <summary>The turret prefab, a dropship carrying turrets and passenger seats, and avatars able to board them.</summary>
public static class Turrets
{
    /// <summary>
    /// Team materials passed to each turret as mat_Blue and mat_Red. Tests compare a turret's
    /// renderer material to these exact instances.
    /// </summary>
    public static readonly Material Blue = new Material { name = "Blue" }, Red = new Material { name = "Red" };
    /// <summary>
    /// A plain Image, without the white colour and size that Ships gives its images.
    /// </summary>
    static Image Img(GameObject parent, string name) => C<Image>(Child(parent, name));
    static GameObject Cam(GameObject parent, string name, Vector3 position)
    {
        // The camera starts inactive and tagged MainCamera, so it becomes Camera.main only once
        // switched on.
        GameObject go = Child(parent, name, false, position);
        go.tag = "MainCamera";
        C<Camera>(go);
        return go;
    }

    /// <summary>The turret prefab: a base, yaw and pitch pivots carrying two gatlings, a cockpit to man it, cameras and HUD, AI gunner.</summary>
    public static GameObject Prefab()
    {
        GameObject t = Arsenal.Prefab("Turret");
        t.tag = "Turret";
        C<NetworkIdentity>(t);
        PlayerInput input = C<PlayerInput>(t);
        TT_TurretSystem sys = C<TT_TurretSystem>(t);
        PlayerTurretController control = C<PlayerTurretController>(t, ("turret", sys));
        // Turret guns start on the Gatling, managed as a turret on a ship, with ShipMask as the
        // targetable mask.
        ShipGunManagement guns = C<ShipGunManagement>(t, ("TT_systeme", sys), ("TT_controller", control), ("where", ShipGunManagement.Where.TURRET_ON_SHIP),
            ("currentWeapon", ShipWeapons.GunType.Gatling), ("layerMaskTargetable", (LayerMask)ShipMask));
        // The AI gunner looks for the nearest target within 100.
        TurretIA ai = C<TurretIA>(t, ("turretSys", sys), ("layerAim", (LayerMask)ShipMask), ("nearestMode", true), ("distShotTargets", 100f));
        // Player input and control stay off until a gunner takes the seat. They are the turret
        // system's PlayerComponentList.
        input.enabled = control.enabled = false;
        // Builds the pivot chain Base > Yaw > Pitch > Guns, so yaw carries pitch and pitch carries
        // the mount 1 m forward.
        GameObject bas = Child(t, "Base"), yaw = Child(bas, "Yaw"), pitch = Child(yaw, "Pitch"), mount = Child(pitch, "Guns", true, new Vector3(0, 0, 1));
        C<MeshRenderer>(bas);
        C<NetworkTransformChild>(t); C<NetworkTransformChild>(t);
        List<TT_Chooser> choosers = new List<TT_Chooser>();
        GameObject bullet = Projectile("TurretBullet", false);
        // There are two gatlings, with muzzles at x -0.5 and +0.5. Each has 10 damage, 20 rounds,
        // fire rate 0.1, 1 s reload and speed 300, and their ShipGuns also know the AI gunner.
        for (int i = 0; i < 2; i++)
        {
            GameObject model = Arsenal.Prefab("Gatling Model");
            C<Animator>(Child(model, "Mesh"));
            Child(model, "@Muzzle", true, new Vector3(i - 0.5f, 0, 1));
            ShipGun gun = C<ShipGun>(t, ("TT_Systeme", sys), ("turretIA", ai), ("shipGunManagement", guns));
            choosers.Add(new TT_Chooser { name = "Gatling", gunType = ShipWeapons.GunType.Gatling, obj = model, parent = mount.transform, scriptGun = gun,
                settings = Weapon(10, 20, 0.1f, 1f, 300, bullet) });
        }
        C<SPTT_WeaponChooser>(t, ("shipGunManagement", guns), ("weapons", choosers));

        // The cockpit is 2 m behind and 0.6 m up, on Interactable, with the same 0.4 s hold as the
        // ship cockpit.
        GameObject cockpit = Child(t, "Cockpit", true, new Vector3(0, 0.6f, -2)), outline = Child(cockpit, "Outline", false);
        cockpit.layer = LayerMask.NameToLayer("Interactable");
        C<BoxCollider>(cockpit);
        C<TT_Cockpit>(cockpit, ("turret", t), ("outline", outline), ("holdTime", 0.4f));
        // The crosshair is a HUD image placed at the screen centre.
        GameObject ui = Child(t, "LocalUi", false), crosshair = Img(ui, "Crosshair").gameObject;
        crosshair.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        Set(control, ("Crosshair", crosshair), ("AimLayerMask", (LayerMask)ShipMask));
        C<SP_IconTargetUi>(Child(ui, "Icons"), ("TT_system", sys), ("iconEnemy", Img(ui, "IconEnemy")), ("iconTarget", Img(ui, "IconTarget")), ("iconAlly", Img(ui, "IconAlly")),
            ("arrow", Child(ui, "Arrow")), ("rotatorArrow", Child(ui, "RotatorArrow").transform));
        C<SP_ChangeTarget>(Child(ui, "Target"), ("root", t), ("infoTxt", C<TextMeshProUGUI>(Child(ui, "TargetInfo"))), ("targetFollower", Img(ui, "TargetFollower")),
            ("MESH_Hunter", Child(ui, "TargetHunter", false)), ("MESH_DropShip", Child(ui, "TargetDropship", false)));
        C<SP_DammageFeedBack>(Child(ui, "HitFeedback"), ("hitmaker", Child(ui, "HitMarker", false)), ("TT_system", sys));
        GameObject explosion = Child(t, "Explosion"), wreck = Child(t, "DestroyState");
        C<ParticleSystem>(Child(explosion, "Fx")); C<ParticleSystem>(Child(wreck, "Fx"));
        TurretControlSettings settings = ScriptableObject.CreateInstance<TurretControlSettings>();
        // The first-person camera rides the pitch pivot. The third-person camera rides yaw, 2 m up
        // and 6 m back, and the exit is 1 m down and 3 m back. The base renderer is the only
        // MeshRenderer in the prefab, so it is what the team colour checks find.
        Set(sys, ("settings", settings), ("soundManager", C<SoundManager>(Child(t, "Sounds"))), ("shipGunManagement", guns), ("turretIA", ai), ("cockpit", cockpit),
            ("PS_Explosion", explosion), ("PS_DestroyState", wreck), ("PlayerComponentList", new List<Behaviour> { control, input }), ("IAComponentList", new List<Behaviour> { ai }),
            ("referential", bas.transform), ("XRotationPoint", pitch.transform), ("YRotationPoint", yaw.transform), ("WeaponRotationPoint", mount.transform),
            ("localUi", ui), ("fpsCamera", Cam(pitch, "FpsCamera", Vector3.zero)), ("tpsCamera", Cam(yaw, "TpsCamera", new Vector3(0, 2, -6))),
            ("playerPlace", Child(cockpit, "Seat").transform), ("playerExitPlace", Child(t, "Exit", true, new Vector3(0, -1, -3)).transform),
            ("mat_Red", Red), ("mat_Blue", Blue), ("renderers", new List<Renderer> { bas.GetComponent<MeshRenderer>() }));
        return t;
    }

    /// <summary>A dropship prefab with a TurretSpawner (three slots on its roof) and two passenger seats behind an interactable door.</summary>
    public static GameObject Dropship(int seats = 2)
    {
        // Starts from the full ship prefab, but as a DROPSHIP.
        GameObject ship = Ships.Prefab(SP_ShipSystem.ShipType.DROPSHIP);
        SP_ShipSystem system = ship.GetComponent<SP_ShipSystem>();
        GameObject turret = Prefab();
        // Three roof slots, 1 m up, at x = i*4-4. For i = 0, 1 and 2 that gives -4, 0 and 4.
        List<Transform> slots = Enumerable.Range(0, 3).Select(i => Child(ship, "TurretSlot" + i, true, new Vector3(i * 4 - 4, 1, 0)).transform).ToList();
        // One turret prefab fills all three turret prefab fields of the spawner.
        C<TurretSpawner>(ship, ("systeme", system), ("pfTurret", turret), ("pfTurretCanon", turret), ("pfTurretDropShipUp", turret)).posToSpawns = slots;
        // Seat i starts hidden at (i,0,-2) and has its exit at (i,0,-5).
        List<SP_Place> places = Enumerable.Range(0, seats).Select(i => C<SP_Place>(ship, ("slot", Child(ship, "Seat" + i, false, new Vector3(i, 0, -2))), ("exit", Child(ship, "SeatExit" + i, true, new Vector3(i, 0, -5)).transform))).ToList();
        SP_PlaceManager manager = C<SP_PlaceManager>(ship, ("system", system), ("places", places));
        // The door is the ship's interactable for seats, 1.6 m up and 3.5 m back, with a 0.4 s
        // hold.
        GameObject door = Child(ship, "PlaceDoor", true, new Vector3(0, 1.6f, -3.5f));
        door.layer = LayerMask.NameToLayer("Interactable");
        C<BoxCollider>(door);
        C<SP_PlaceInteract>(door, ("ship", ship), ("system", system), ("placeManager", manager), ("outline", Child(door, "Outline", false)), ("holdTime", 0.4f));
        // placeParent is the door, so tests reach SP_PlaceInteract through the ship.
        system.placeParent = door;
        return ship;
    }

    /// <summary>Match.Enter with the ground-player prefabs able to board: interact mask and the body hidden inside a ship.</summary>
    public static NetworkPlayer Enter(Team team)
    {
        bool done = false;
        // The handler is added before Match.Enter, so it runs when the Game scene loads during
        // entry. done limits the patch to the first such load.
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name != "Game" || done) return;
            done = true;
            foreach (GroundPlayerSystem prefab in new[] { Match.bluePrefab, Match.redPrefab })
            {
                // Avatars interact only with the Interactable layer, which the cockpits and the
                // seat door use.
                World.Set(prefab.GetComponent<GroundPlayerInteract>(), "interactMask", (LayerMask)LayerMask.GetMask("Interactable"));
                // The avatar's third-person body is the only visual listed for PlayerInteractShip.
                World.Set(prefab.GetComponent<PlayerInteractShip>(), "visuals", new List<GameObject> { prefab.tpsGO });
            }
        };
        return Match.Enter(0, team);
    }

    /// <summary>The avatar walks up to `target` (one metre before it, looking at it) and holds interact for `seconds`.</summary>
    public static void HoldInteract(GroundPlayerSystem avatar, Transform target, float seconds = 0.5f)
    {
        // eye is the camera's offset from the avatar's origin. Subtracting it below places the
        // camera, not the feet, in front of the target.
        Vector3 eye = avatar.fpsCamera.transform.position - avatar.transform.position;
        // The avatar faces the target's forward flattened onto the horizontal plane.
        avatar.transform.rotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(target.forward, Vector3.up));
        // This puts the camera 1 m back from the target along that direction, looking along it at
        // the target.
        avatar.transform.position = target.position - avatar.transform.forward - eye;
        GroundPlayerInteract interact = avatar.GetComponent<GroundPlayerInteract>();
        // Starts the hold with value 1, waits, then cancels with 0. The default 0.5 s outlasts the
        // 0.4 s hold time of cockpits and the door.
        interact.DoInteract(new Ctx(InputActionPhase.Started, 1f));
        World.Seconds(seconds);
        interact.DoInteract(new Ctx(InputActionPhase.Canceled, 0f));
    }
}

/// <summary>
/// Frames, Seconds, Press, Add, Obj and NoErrors are called unqualified from World and drive the
/// scene.
/// </summary>
public class TurretTests : World
{
    /// <summary>A hangar spawns a ship at rest (`spawned` runs before the host client sees it); it stays in place, as on a hangar floor.</summary>
    static SP_ShipSystem Parked(GameObject prefab, Team team, Vector3 at, System.Action<SP_ShipSystem> spawned = null)
    {
        SP_ShipSystem ship = Hangar(prefab, team, at);
        // Kinematic, so the parked ship does not move under physics.
        ship.GetComponent<Rigidbody>().isKinematic = true;
        // The callback runs before the frame in which the host client sees the spawn.
        spawned?.Invoke(ship);
        Frames(1);
        return ship;
    }

    static TT_TurretSystem[] TurretsOf(SP_ShipSystem ship) =>
        ship.GetComponent<TurretSpawner>().turretsId.Select(id => NetworkClient.spawned[id].GetComponent<TT_TurretSystem>()).ToArray();

    [Fact]
    public void ShipSpawnsLinkedTurretsAndAGunnerMansAimsLocksFiresAndLeavesOne()
    {
        NetworkPlayer player = Turrets.Enter(Team.BLUE);
        GroundPlayerSystem avatar = player.groundPlayer;
        // A client's copies hold neither the link nor the colour the server gave its own: OnTurretListUpdated brings them.
        SP_ShipSystem ship = Parked(Turrets.Dropship(), Team.BLUE, new Vector3(0, 0, 30), s =>
            { foreach (TT_TurretSystem t in TurretsOf(s)) { t.link = null; t.GetComponentInChildren<MeshRenderer>().sharedMaterial = null; } });
        TT_TurretSystem[] turrets = TurretsOf(ship);
        Assert.Equal(3, turrets.Length);
        for (int i = 0; i < 3; i++)
        {
            // Turret i is linked to the ship, is blue with index i, and stands within 1 cm of slot
            // i.
            Assert.Same(ship.gameObject, turrets[i].link);
            Assert.Equal((Team.BLUE, i), (turrets[i].team, turrets[i].index));
            Assert.Same(Turrets.Blue, turrets[i].GetComponentInChildren<MeshRenderer>().sharedMaterial);
            Assert.True(Vector3.Distance(ship.GetComponent<TurretSpawner>().posToSpawns[i].position, turrets[i].transform.position) < 0.01f);
            Assert.True(turrets[i].isClient);
        }
        NoErrors();

        // The third turret is manned; one frame after the hold it has the avatar as gunner,
        // authority, its HUD and its third-person view.
        TT_TurretSystem turret = turrets[2];
        Turrets.HoldInteract(avatar, turret.cockpit.transform);
        Frames(1);
        Assert.Same(avatar.gameObject, turret.currentGunner);
        Assert.Equal(PlayerInteractShip.TypeSlot.GUNNER, avatar.GetComponent<PlayerInteractShip>().currentSlot);
        Assert.Equal(PlayerState.SHIP, player.playerState);
        Assert.Same(turret.tpsCamera.GetComponent<Camera>(), Camera.main);
        Assert.True(turret.hasAuthority && turret.localUi.activeSelf);
        Assert.True(Vector3.Distance(turret.playerPlace.position, avatar.transform.position) < 0.01f);
        NoErrors();

        // The red enemy is parked 60 m ahead of the turret's third-person camera.
        SP_ShipSystem enemy = Parked(Ships.Prefab(), Team.RED, turret.tpsCamera.transform.position + new Vector3(0, 0, 60));
        // T selects the target. The info text shows the name and the enemy's 500 durability in
        // red.
        Press(KeyCode.T);
        Assert.Same(enemy.gameObject, turret.shipGunManagement.target);
        TMP_Text info = turret.localUi.GetComponentsInChildren<TMP_Text>(true).First(t => t.name == "TargetInfo");
        Assert.Equal((enemy.name + "\n500", Color.red), (info.text, info.color));

        PlayerTurretController control = turret.GetComponent<PlayerTurretController>();
        ship.canLand = false; // out of the landing zone, where its turrets may not fire
        // Fires for half a second. From 20 rounds, the range 14 to 16 allows 4 to 6 shots per gun,
        // and at least one hit must reach the enemy.
        control.onFire(new Ctx(InputActionPhase.Started, 1f));
        Seconds(0.5f);
        control.onFire(new Ctx(InputActionPhase.Canceled, 0f));
        Assert.All(turret.GetComponents<ShipGun>(), g => Assert.InRange(g.curAmmo, 14, 16));
        Assert.True(enemy.curDurability < 500);

        // Both axes are held at 1 for 200 frames. Yaw and pitch are expected to end at 20 and 15
        // degrees, to one decimal place.
        Input.SetAxis("Horizontal", 1);
        Input.SetAxis("Vertical", 1);
        Frames(200);
        Input.SetAxis("Horizontal", 0);
        Input.SetAxis("Vertical", 0);
        Assert.Equal(20f, turret.GetYRotationPoint.localEulerAngles.y, 1);
        Assert.Equal(15f, turret.GetXRotationPoint.localEulerAngles.x, 1);

        // With hideHUD set, the HUD goes off within one frame.
        turret.hideHUD = true;
        Frames(1);
        Assert.False(turret.localUi.activeSelf);
        // Half a second after exit the avatar is on foot at the exit, the AI gunner is back and
        // the avatar's camera is main again.
        control.onExit(new Ctx(InputActionPhase.Performed, 1f));
        Seconds(0.5f);
        Assert.Equal(PlayerState.GROUND, player.playerState);
        Assert.Null(turret.currentGunner);
        Assert.False(turret.hasAuthority || turret.localUi.activeSelf);
        Assert.True(Vector3.Distance(turret.playerExitPlace.position, avatar.transform.position) < 0.01f);
        Assert.True(avatar.GetComponent<GroundPlayerMovement>().enabled && turret.turretIA.enabled);
        Assert.Same(avatar.fpsCamera, Camera.main);
        NoErrors();
    }

    [Fact]
    public void UnmannedTurretsTurnToAnEnemyShipInRangeAndSightAndFireAndLeaveAlliesAlone()
    {
        // The host starts without a player, so only the server-side turrets and AI act.
        Add<NetworkManager>("NetworkManager", null, ("autoCreatePlayer", false)).StartHost();
        SP_ShipSystem ship = Parked(Turrets.Dropship(), Team.BLUE, new Vector3(0, 0, 30));
        // A 40 by 10 by 2 Targetable box centred at (0,15,55). A turret slot at (x,1,30) aims at
        // the enemy at (0,30,80), and at z 55 that line is near y 15.5, inside the box, so sight
        // is blocked.
        BoxCollider rock = Add<BoxCollider>("Asteroid", null, ("size", new Vector3(40, 10, 2)));
        rock.transform.position = new Vector3(0, 15, 55);
        rock.gameObject.layer = LayerMask.NameToLayer("Targetable");
        SP_ShipSystem ally = Parked(Ships.Prefab(), Team.BLUE, new Vector3(0, 20, 0)), enemy = Parked(Ships.Prefab(), Team.RED, new Vector3(0, 30, 80));
        TT_TurretSystem[] turrets = TurretsOf(ship);
        Seconds(1f);
        // While blocked, no turret turns or fires: yaw is unchanged, every gun keeps 20 rounds and
        // the enemy keeps 500.
        Assert.All(turrets, t => Assert.Equal(Quaternion.identity, t.GetYRotationPoint.localRotation));
        Assert.All(turrets.SelectMany(t => t.GetComponents<ShipGun>()), g => Assert.Equal(20, g.curAmmo));
        Assert.Equal(500f, enemy.curDurability);

        Object.Destroy(rock.gameObject);
        // At z 70 the line of fire is near y 24.2, so the ally placed at (0,24,70) sits on it, and
        // the turrets still hold.
        ally.transform.position = new Vector3(0, 24, 70);
        Seconds(1f);
        Assert.All(turrets, t => Assert.Equal(Quaternion.identity, t.GetYRotationPoint.localRotation));
        // With the ally moved back, within 3 s each pitch pivot points within 3 degrees of the
        // enemy and only the enemy is hurt.
        ally.transform.position = new Vector3(0, 20, 0);
        Seconds(3f);
        foreach (TT_TurretSystem t in turrets)
            Assert.True(Vector3.Angle(t.GetXRotationPoint.forward, enemy.transform.position - t.GetXRotationPoint.position) < 3f);
        Assert.True(enemy.curDurability < 500f);
        Assert.Equal(500f, ally.curDurability);
        // A hit from a ship with no pilot (its HUD off) counts too.
        float life = turrets[0].GetLife();
        ((IDamageable)turrets[0]).TakeDamage(10f, turrets[0].transform.position, enemy.gameObject);
        // The turret's life falls by exactly the 10 dealt.
        Assert.Equal(life - 10f, turrets[0].GetLife());
        NoErrors();
    }

    [Fact]
    public void AShipDestroyedUnderAMannedTurretDestroysItAndKillsTheGunner()
    {
        NetworkPlayer player = Turrets.Enter(Team.BLUE);
        SP_ShipSystem ship = Parked(Turrets.Dropship(), Team.BLUE, new Vector3(0, 0, 30));
        TT_TurretSystem turret = TurretsOf(ship)[0];
        Turrets.HoldInteract(player.groundPlayer, turret.cockpit.transform);
        Frames(1);
        Assert.Equal(PlayerState.SHIP, player.playerState);

        // An inactive red soldier serves as the damage source.
        GameObject soldier = Obj("Red soldier", null, false);
        soldier.tag = "GroundPlayer";
        soldier.AddComponent<GroundPlayerSystem>().groundPlayerTeam = Team.RED;
        ((IDamageable)ship).TakeDamage(10000f, ship.transform.position, soldier);
        Frames(2);
        // Two frames later the manned turret is destroyed and its gunner is dead, with one death
        // counted; two seconds later the turret object is gone.
        Assert.True(turret.IsDestroy);
        Assert.Equal(PlayerState.DEAD, player.playerState);
        Assert.Equal(1, player.playerDeath);
        Seconds(2f);
        Assert.True(turret == null);
        NoErrors();
    }

    [Fact]
    public void AWallTurretWithNoAIGunnerKeepsTheAimOffItsMountAndLetsItsGunnerLeave()
    {
        NetworkPlayer player = Turrets.Enter(Team.BLUE);
        GameObject prefab = Turrets.Prefab();
        // Object.Destroy takes effect at the end of the frame, hence the frame wait before
        // instantiating.
        Object.Destroy(prefab.GetComponent<TurretIA>());
        prefab.GetComponent<TT_TurretSystem>().turretIA = null;
        Frames(1);
        // The turret is rolled 90 degrees about Z, so its mount's up points sideways.
        GameObject go = Object.Instantiate(prefab, new Vector3(0, 1.6f, 30), Quaternion.Euler(0, 0, 90));
        NetworkServer.Spawn(go);
        Frames(1);
        TT_TurretSystem turret = go.GetComponent<TT_TurretSystem>();
        Turrets.HoldInteract(player.groundPlayer, turret.cockpit.transform);
        Frames(1);
        Assert.Equal(PlayerState.SHIP, player.playerState);

        PlayerTurretController control = turret.GetComponent<PlayerTurretController>();
        // Even a pitch of -60 must not take the view below the mount's plane: its dot with the
        // referential's up stays above -0.01.
        control.XYRotation(new Ctx(InputActionPhase.Performed, new Vector2(0, -60)));
        Assert.True(Vector3.Dot(control.viewVector, turret.Referential.up) > -0.01f, $"{control.viewVector}");

        control.onExit(new Ctx(InputActionPhase.Performed, 1f));
        Seconds(0.5f);
        Assert.Equal(PlayerState.GROUND, player.playerState);
        Assert.True(player.groundPlayer.GetComponent<GroundPlayerMovement>().enabled);
        NoErrors();
    }

    [Fact]
    public void PassengersTakeTheFirstFreeSeatAFullShipRefusesAndLeavingFreesTheSeat()
    {
        NetworkPlayer host = Turrets.Enter(Team.BLUE);
        GroundPlayerSystem avatar = host.groundPlayer;
        // Two more blue players board first.
        NetworkPlayer first = Match.SecondPlayer(1, "Vasquez", Team.BLUE), second = Match.SecondPlayer(2, "Hicks", Team.BLUE);
        SP_ShipSystem ship = Parked(Turrets.Dropship(), Team.BLUE, new Vector3(0, 0, 30));
        SP_PlaceManager seats = ship.GetComponent<SP_PlaceManager>();
        IInteractable door = ship.placeParent.GetComponent<SP_PlaceInteract>();
        // The door is used directly, with no hold, and each player takes the next free seat in
        // order.
        door.Interact(first.groundPlayer.gameObject);
        door.Interact(second.groundPlayer.gameObject);
        Frames(1);
        Assert.Equal(2, seats.count);
        Assert.Equal(new[] { first.groundPlayer.gameObject, second.groundPlayer.gameObject }, seats.places.Select(p => p.currentPlayer));
        Assert.Equal(PlayerState.SHIP, second.playerState);

        // The ship is full, so the host's hold on the door leaves him with no slot and on foot.
        Turrets.HoldInteract(avatar, ship.placeParent.transform);
        Assert.Equal(PlayerInteractShip.TypeSlot.NOTHING, avatar.GetComponent<PlayerInteractShip>().currentSlot);
        Assert.Equal(PlayerState.GROUND, host.playerState);

        // Leaving frees seat 0 and hides its slot.
        first.groundPlayer.GetComponent<PlayerInteractShip>().CmdExitPlace();
        Frames(1);
        Assert.Equal(1, seats.count);
        Assert.False(seats.places[0].isOccupied || seats.places[0].slot.activeSelf);
        Assert.Equal(PlayerState.GROUND, first.playerState);

        // The host now gets seat 0, the first free one, and sits at its slot with the ship's
        // free-look view on and walking off.
        Turrets.HoldInteract(avatar, ship.placeParent.transform);
        Frames(1);
        Assert.Equal(2, seats.count);
        Assert.Same(avatar.gameObject, seats.places[0].currentPlayer);
        Assert.True(seats.places[0].slot.activeSelf);
        Assert.True(Vector3.Distance(seats.places[0].slot.transform.position, avatar.transform.position) < 0.01f);
        Assert.Equal(PlayerState.SHIP, host.playerState);
        Assert.True(ship.camBrain.gameObject.activeSelf && ship.freeLookCamera.activeSelf);
        Assert.False(avatar.GetComponent<GroundPlayerMovement>().enabled);

        // After F and half a second the seat is empty and the host stands at its exit, back on his
        // own first-person camera.
        Press(KeyCode.F);
        Seconds(0.5f);
        Assert.Equal(1, seats.count);
        Assert.Null(seats.places[0].currentPlayer);
        Assert.Equal(PlayerState.GROUND, host.playerState);
        Assert.True(Vector3.Distance(seats.places[0].exit.position, avatar.transform.position) < 0.01f);
        Assert.False(ship.camBrain.gameObject.activeSelf || ship.freeLookCamera.activeSelf);
        Assert.Same(avatar.fpsCamera, Camera.main);
        NoErrors();
    }

    [Fact]
    public void AStandaloneTurretDestroyedUnderItsGunnerPutsHimBackOnFoot()
    {
        NetworkPlayer player = Turrets.Enter(Team.BLUE);
        GameObject go = Object.Instantiate(Turrets.Prefab(), new Vector3(0, 1, 30), Quaternion.identity);
        // The team is set before spawning, and the turret shows the red material on the client.
        go.GetComponent<TT_TurretSystem>().team = Team.RED;
        NetworkServer.Spawn(go);
        Frames(1);
        TT_TurretSystem turret = go.GetComponent<TT_TurretSystem>();
        Assert.Same(Turrets.Red, turret.GetComponentInChildren<MeshRenderer>().sharedMaterial);
        Turrets.HoldInteract(player.groundPlayer, turret.cockpit.transform);
        Frames(1);
        Assert.Equal(PlayerState.SHIP, player.playerState);

        // 1000 damage destroys the turret under its gunner. Two frames later the gunner is on foot
        // with movement enabled and the first particle system, the explosion's, is playing.
        turret.CmdTakeDamage(1000f);
        Frames(2);
        Assert.Equal(PlayerState.GROUND, player.playerState);
        Assert.Null(turret.currentGunner);
        Assert.True(player.groundPlayer.GetComponent<GroundPlayerMovement>().enabled);
        Assert.True(turret.GetComponentInChildren<ParticleSystem>().isPlaying);
        NoErrors();
    }
}
