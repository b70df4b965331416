// Board, fly and leave a ship; ship weapons; shield, hull, crash, out of bounds, destruction.
using System.Linq;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;
using static Ships;

/// <summary>
/// Each test drives the game through simulated frames, seconds, key presses and input callbacks,
/// then checks ship, player and HUD state. The static helpers build the common setups: a boarded
/// ship, or two opposing boarded ships.
/// </summary>
public class ShipTests : World
{

    /// <summary>A hangar at `at` spawns a hunter and the avatar boards it, as its held interact at the cockpit ends.</summary>
    static SP_ShipSystem Board(GroundPlayerSystem avatar, Vector3 at)
    {
        // The hangar ship starts on Team.NONE; the first test checks that the boarding player's
        // team goes to the ship. The frame before the interact lets the spawned ship start up, and
        // the two frames after let the boarding finish.
        SP_ShipSystem ship = Hangar(Prefab(), Team.NONE, at);
        Frames(1);
        ((IInteractable)ship.cockpit.GetComponent<SP_Cockpit>()).Interact(avatar.gameObject);
        Frames(2);
        return ship;
    }
    /// <summary>The host (BLUE) and a second player (RED) in the match, each in a ship out of its hangar's landing zone: the host's at `mine`, the other's at `theirs`.</summary>
    static (SP_ShipSystem mine, SP_ShipSystem theirs) Dogfight(Vector3 mine, Vector3 theirs)
    {
        NetworkPlayer host = Match.Enter(0, Team.BLUE);
        NetworkPlayer other = Match.SecondPlayer(1, "Vasquez", Team.RED);
        var (a, b) = (Board(host.groundPlayer, mine), Board(other.groundPlayer, theirs));
        // Landing is turned off on both ships so they behave as ships outside a landing zone,
        // where, as another test shows, the guns would not fire.
        a.canLand = b.canLand = false;
        return (a, b);
    }

    /// <summary>
    /// Searches inactive children too, matching the exact GameObject name; First throws if no child
    /// has that name.
    /// </summary>
    static T Hud<T>(SP_ShipSystem ship, string name) where T : Component => ship.localUi.GetComponentsInChildren<T>(true).First(c => c.name == name);
    /// <summary>
    /// Reads the current ammo of the first ShipGun of the given type on the ship.
    /// </summary>
    static int Ammo(SP_ShipSystem ship, ShipWeapons.GunType type) => ship.GetComponents<ShipGun>().First(g => g.gunType == type).curAmmo;

    /// <summary>The avatar stands 1 m before the ship's cockpit, looking at it.</summary>
    static void InFrontOfCockpit(GroundPlayerSystem avatar, SP_ShipSystem ship)
    {
        Transform eye = avatar.fpsCamera.transform;
        // Moves the ship by the gap between the point 1 m along the camera's forward and the
        // cockpit, so the cockpit ends up on that point and the ship keeps its rotation. With the
        // eye at (0, 1.8, 0) looking along +z and the cockpit at (0, 1, 10), the ship moves by (0,
        // 0.8, -9).
        ship.transform.position += eye.position + eye.forward - ship.cockpit.transform.position;
    }

    [Fact]
    public void HoldingInteractBoardsAnEmptyShipNotAnEnemyDropshipAndHoldingExitLeavesIt()
    {
        NetworkPlayer player = Match.Enter(0, Team.BLUE);
        GroundPlayerSystem avatar = player.groundPlayer;
        PlayerInteractShip seat = avatar.GetComponent<PlayerInteractShip>();
        GroundPlayerInteract interact = avatar.GetComponent<GroundPlayerInteract>();
        // The private mask is set through reflection so the avatar's interaction check hits the
        // Interactable layer.
        Set(interact, "interactMask", (LayerMask)LayerMask.GetMask("Interactable"));
        SP_ShipSystem dropship = Hangar(Prefab(SP_ShipSystem.ShipType.DROPSHIP), Team.RED, Vector3.zero), hunter = Hangar(Prefab(), Team.NONE, new Vector3(0, 0, 50));
        // Both ships are kinematic so they stay exactly where the avatar is placed in front of
        // them.
        dropship.GetComponent<Rigidbody>().isKinematic = hunter.GetComponent<Rigidbody>().isKinematic = true;
        Frames(1);
        InFrontOfCockpit(avatar, dropship);
        interact.DoInteract(Started());
        Seconds(0.2f);
        // After 0.2 s of holding, the cockpit outline is shown. A full 0.5 s on an enemy (RED)
        // dropship still leaves it empty and the player on the ground.
        Assert.True(Get<GameObject>(dropship.cockpit.GetComponent<SP_Cockpit>(), "outline").activeSelf);
        Seconds(0.3f);
        Assert.False(dropship.isOccupiedByPilot);
        Assert.Equal(PlayerState.GROUND, player.playerState);
        // The hold is released and the dropship is moved 50 m aside, so it no longer stands in
        // front of the hunter at z = 50.
        interact.DoInteract(Canceled());
        dropship.transform.position += Vector3.right * 50;

        InFrontOfCockpit(avatar, hunter);
        interact.DoInteract(Started());
        Seconds(0.5f);
        // Holding 0.5 s at an empty neutral ship boards it as pilot, and the ship takes the
        // pilot's BLUE team.
        Assert.True(hunter.isOccupiedByPilot);
        Assert.Same(avatar.gameObject, hunter.currentPilot);
        Assert.Equal(PlayerInteractShip.TypeSlot.PILOT, seat.currentSlot);
        Assert.Equal(PlayerState.SHIP, player.playerState);
        Assert.Equal(Team.BLUE, hunter.team);
        Assert.Equal(hunter.playerPlace.position, avatar.transform.position);
        // While the player flies, the avatar's ground input, movement and system are all disabled,
        // and the ship's camera brain becomes Camera.main.
        Assert.False(avatar.GetComponent<PlayerInput>().enabled || avatar.GetComponent<GroundPlayerMovement>().enabled || avatar.enabled);
        Assert.True(hunter.camBrain.gameObject.activeSelf && hunter.fpsCamera.activeSelf && hunter.localUi.activeSelf);
        Assert.Same(hunter.camBrain.GetComponent<Camera>(), Camera.main);
        Assert.True(hunter.GetComponent<PlayerShipController>().enabled);

        // C switches to the third-person camera and HUD, with every weapon's background and ammo
        // text shown. A second C returns to first person.
        Input.PressKey(KeyCode.C);
        Frames(2);
        Assert.True(hunter.tpsCamera.activeSelf && !hunter.fpsCamera.activeSelf);
        Assert.True(hunter.localUiTps.activeSelf && !hunter.uiCadreFps.activeSelf);
        Assert.All(hunter.localUiTps.GetComponentInChildren<SP_WeaponsUi>().weaponUiList, w => Assert.True(w.bg.enabled && w.ammoTxt.enabled));
        Input.PressKey(KeyCode.C);
        Frames(2);
        Assert.True(hunter.fpsCamera.activeSelf && !hunter.tpsCamera.activeSelf);
        Assert.True(!hunter.localUiTps.activeSelf && hunter.uiCadreFps.activeSelf);

        PlayerShipController pilot = hunter.GetComponent<PlayerShipController>();
        // Exit also needs a hold: the player is still seated after 0.2 s and out by 0.5 s. The
        // avatar then stands within 0.1 m of the exit point with its ground components enabled
        // again, and the ship no longer has authority.
        pilot.onExit(Performed());
        Seconds(0.2f);
        Assert.Equal(PlayerInteractShip.TypeSlot.PILOT, seat.currentSlot);
        Seconds(0.3f);
        Assert.Equal(PlayerInteractShip.TypeSlot.NOTHING, seat.currentSlot);
        Assert.Equal(PlayerState.GROUND, player.playerState);
        Assert.False(hunter.isOccupiedByPilot);
        Assert.True(Vector3.Distance(hunter.playerExitPlace.position, avatar.transform.position) < 0.1f);
        Assert.True(avatar.GetComponent<PlayerInput>().enabled && avatar.GetComponent<GroundPlayerMovement>().enabled && avatar.enabled);
        Assert.False(hunter.camBrain.gameObject.activeSelf || hunter.localUi.activeSelf || hunter.hasAuthority);
        Assert.Same(avatar.fpsCamera, Camera.main);
        NoErrors();
    }

    /// <summary>
    /// Velocity in the ship's own axes, so thrust shows on +z whatever the heading.
    /// </summary>
    static Vector3 LocalVelocity(SP_ShipSystem ship) => ship.transform.InverseTransformDirection(ship.GetComponent<Rigidbody>().velocity);
    /// <summary>The change of the ship's local velocity while `input` is held for half a second and its engine winds down.</summary>
    static Vector3 Push(SP_ShipSystem ship, System.Action<InputAction.CallbackContext> input, float value)
    {
        Vector3 before = LocalVelocity(ship);
        input(Performed(value));
        Seconds(0.5f);
        input(Performed(0f));
        Seconds(1.1f);
        return LocalVelocity(ship) - before;
    }

    [Fact]
    public void ThrustStrafeLiftRollMouseAndBoostMoveTheShipGearFollowsLandingZoneFreeLookHoldsSteering()
    {
        SP_ShipSystem ship = Board(Match.Enter(0, Team.BLUE).groundPlayer, new Vector3(0, 2, 0));
        PlayerShipController pilot = ship.GetComponent<PlayerShipController>();
        // Built inactive and activated only after its NetworkIdentity and ShipGravityApplicator
        // are added, then spawned on the server.
        GameObject capital = Obj("CapitalLandingZone", null, false);
        capital.AddComponent<NetworkIdentity>();
        capital.AddComponent<ShipGravityApplicator>();
        capital.SetActive(true);
        NetworkServer.Spawn(capital);
        Frames(1);
        Assert.True(ship.anim.GetBool("DeployLanding"));
        // The trigger messages are sent straight to the zone with the ship's first global
        // collider, so the landing gear can be tested leaving and entering without flying.
        EngineLoop.Send(capital, "OnTriggerExit", ship.globalColliders[0].GetComponent<Collider>());
        Frames(1);
        Assert.False(ship.anim.GetBool("DeployLanding"));
        EngineLoop.Send(capital, "OnTriggerEnter", ship.globalColliders[0].GetComponent<Collider>());
        Frames(1);
        Assert.True(ship.anim.GetBool("DeployLanding"));
        // In the landing zone the guns don't fire.
        pilot.onFire(Performed());
        Frames(10);
        pilot.onFire(Canceled());
        Assert.All(ship.GetComponents<ShipGun>(), g => Assert.Equal(g.GetAmmoMax(), g.curAmmo));
        EngineLoop.Send(capital, "OnTriggerExit", ship.globalColliders[0].GetComponent<Collider>());

        // For each of the six inputs, the change along the expected axis must exceed 2, and the
        // cross product must stay under 0.01, meaning almost no drift sideways. The failure
        // message names the input method and value.
        foreach (var (input, value, axis) in new (System.Action<InputAction.CallbackContext>, float, Vector3)[] {
            (pilot.onThrust, 1f, Vector3.forward), (pilot.onThrust, -1f, Vector3.back), (pilot.onStraf, 1f, Vector3.right), (pilot.onStraf, -1f, Vector3.left),
            (pilot.onUpDown, 1f, Vector3.up), (pilot.onUpDown, -1f, Vector3.down) })
        {
            Vector3 change = Push(ship, input, value);
            Assert.True(Vector3.Dot(change, axis) > 2f && Vector3.Cross(change, axis).magnitude < 0.01f, $"{input.Method.Name}({value}): {change}");
        }
        // Here a performed exit does not take the pilot out: after 0.5 s, the pilot's current ship
        // is still this one.
        pilot.onExit(Performed());
        Seconds(0.5f);
        Assert.Same(ship.gameObject, ship.currentPilot.GetComponent<PlayerInteractShip>().currentShip);

        Rigidbody rb = ship.GetComponent<Rigidbody>();
        float speed = rb.velocity.magnitude;
        // Left Shift with thrust boosts: within 0.5 s the boost drains below 1.8 and the HUD bar
        // falls under 90 % of its background. After release the speed must have grown by more than
        // 12, and the boost must be refilled to boostAmount.
        Input.SetKey(KeyCode.LeftShift, true);
        pilot.onThrust(Performed(1f));
        Seconds(0.5f);
        Assert.True(pilot.isBoosting && pilot.curBoost < 1.8f);
        Assert.True(Hud<Image>(ship, "BoostCur").rectTransform.rect.height < 0.9f * Hud<Image>(ship, "BoostBg").rectTransform.rect.height);
        pilot.onThrust(Performed(0f));
        Seconds(1.1f);
        Input.SetKey(KeyCode.LeftShift, false);
        Assert.True(rb.velocity.magnitude - speed > 2 * 6f, $"{rb.velocity.magnitude - speed}");
        Assert.True(pilot.curBoost >= pilot.boostAmount);

        // Angular velocity in the ship's own axes, so yaw is y and roll is z.
        Vector3 Spin() => ship.transform.InverseTransformDirection(rb.angularVelocity);
        // While Left Alt is held, the mouse turns the free-look camera by more than 5 degrees and
        // the ship's angular velocity stays exactly zero.
        Input.SetKey(KeyCode.LeftAlt, true);
        Frames(1);
        Assert.True(ship.isFreeLook && ship.freeLookCamera.activeSelf && !ship.fpsCamera.activeSelf);
        Quaternion look = ship.freeLookFollow.transform.localRotation;
        Input.SetAxis("Mouse X", 2f);
        pilot.onPitchYaw(Performed(new Vector2(300, 0)));
        Seconds(0.3f);
        Input.SetAxis("Mouse X", 0f);
        Assert.True(Quaternion.Angle(look, ship.freeLookFollow.transform.localRotation) > 5f);
        Assert.Equal(Vector3.zero, rb.angularVelocity);
        Input.SetKey(KeyCode.LeftAlt, false);
        Frames(1);
        Assert.True(!ship.isFreeLook && !ship.freeLookCamera.activeSelf && ship.fpsCamera.activeSelf);
        // Once free look ends, the steering input given during it takes effect: the ship yaws on y
        // only, with pitch and roll under 0.01.
        Seconds(0.5f);
        Vector3 yaw = Spin();
        Assert.True(yaw.y > 0.1f && Mathf.Abs(yaw.x) + Mathf.Abs(yaw.z) < 0.01f, $"{yaw}");

        // Roll is measured as the spin change beyond the yaw already present; a roll input of +1
        // gives negative z spin.
        pilot.onRoll(Performed(1f));
        Seconds(0.3f);
        pilot.onRoll(Performed(0f));
        Frames(1);
        Vector3 roll = Spin() - yaw;
        Assert.True(roll.z < -0.1f && Mathf.Abs(roll.x) + Mathf.Abs(roll.y) < 0.05f, $"{roll}");

        // Free look taken while steering: the steering stops pushing.
        pilot.onPitchYaw(Performed(new Vector2(300, 0)));
        Frames(2);
        Input.SetKey(KeyCode.LeftAlt, true);
        Frames(3);
        Vector3 held = Spin();
        Seconds(0.3f);
        Assert.True(Spin().y <= held.y, $"{held} {Spin()}");
        Input.SetKey(KeyCode.LeftAlt, false);

        // Rolled harder than the limit on a ship turned 45 degrees: the limit holds about the ship's own axis.
        rb.angularVelocity = Vector3.zero;
        ship.transform.rotation = Quaternion.Euler(0, 45, 0);
        for (int i = 0; i < 3; i++) pilot.onRoll(Performed(1f));
        Seconds(0.3f);
        Assert.True(Spin().z > 1.1f * roll.z, $"{roll} {Spin()}");
        NoErrors();
    }

    [Fact]
    public void WeaponKeysSelectGroupsThatFireAtTheirRateReloadHitLockAndHome()
    {
        // The two ships face each other 60 m apart on z.
        var (ship, enemy) = Dogfight(new Vector3(0, 2, 0), new Vector3(0, 2, 60));
        PlayerShipController pilot = ship.GetComponent<PlayerShipController>();
        ShipGunManagement guns = ship.shipGunManagement;
        SP_WeaponsUi hud = ship.localUi.GetComponentInChildren<SP_WeaponsUi>();
        // Each key selects its gun group, and the HUD entry at that enum index turns fully opaque
        // while the other four dim below 0.5 alpha.
        var keys = new (System.Action<InputAction.CallbackContext> key, ShipWeapons.GunType type)[] {
            (pilot.onWeaponLaser, ShipWeapons.GunType.Laser), (pilot.onWeaponRepeater, ShipWeapons.GunType.Repeater), (pilot.onWeaponMissile, ShipWeapons.GunType.Missile),
            (pilot.onWeaponGatling, ShipWeapons.GunType.Gatling), (pilot.onWeaponCanon, ShipWeapons.GunType.Canon) };
        foreach (var (key, type) in keys)
        {
            key(Performed());
            Assert.Equal(type, guns.currentWeapon);
            Assert.Equal(1f, hud.weaponUiList[(int)type].bg.color.a);
            Assert.Equal(4, hud.weaponUiList.Count(w => w.bg.color.a < 0.5f));
        }

        // The enemy fires with its guns turned back over its own hull: its bullets don't hit it (no shield flash).
        Transform mount = enemy.GetComponent<ShipControlBehaviour>().weapons[0].WeaponRotationPoint;
        mount.localPosition = new Vector3(0, 3, 3);
        mount.localRotation = Quaternion.Euler(150, 0, 0);
        enemy.shipGunManagement.SetWeapon(ShipWeapons.GunType.Repeater);
        var flashes = Get<ForceShieldController>(enemy, "shieldController").hits;
        int before = flashes.Count;
        enemy.GetComponent<ShipControlBehaviour>().fireInput = true;
        Frames(10);
        enemy.GetComponent<ShipControlBehaviour>().fireInput = false;
        Assert.True(Ammo(enemy, ShipWeapons.GunType.Repeater) < 5);
        Assert.Equal(before, flashes.Count);

        SP_SimpleWeaponOnUi repeater = hud.weaponUiList[(int)ShipWeapons.GunType.Repeater];
        GameObject marker = Hud<Transform>(ship, "HitMarker").gameObject;
        pilot.onWeaponRepeater(Performed());
        pilot.onFire(Performed());
        int frames = 0;
        // Fire continues for up to 18 frames until the enemy shield drops below 100, then the loop
        // fills the rest of the 18 frames. By then the repeater shows 2 rounds, while every other
        // gun is untouched.
        for (; frames < 18 && enemy.curShield == 100; frames++) Frames(1);
        Assert.True(enemy.curShield < 100 && marker.activeSelf);
        Frames(18 - frames);
        Assert.Equal(2, Ammo(ship, ShipWeapons.GunType.Repeater));
        Assert.Equal("2", repeater.ammoTxt.text);
        Assert.All(ship.GetComponents<ShipGun>().Where(g => g.gunType != ShipWeapons.GunType.Repeater), g => Assert.Equal(g.GetAmmoMax(), g.curAmmo));
        // After 0.3 s more of firing, the repeater is empty and its HUD shows the reload progress
        // instead of the count. 1.1 s after release, it is back to 5.
        Seconds(0.3f);
        Assert.Equal(0, Ammo(ship, ShipWeapons.GunType.Repeater));
        Assert.False(repeater.ammoTxt.enabled);
        Assert.True(repeater.progressReload.enabled);
        pilot.onFire(Canceled());
        Seconds(1.1f);
        Assert.Equal(5, Ammo(ship, ShipWeapons.GunType.Repeater));
        Assert.True(repeater.ammoTxt.enabled);
        Assert.Equal("5", repeater.ammoTxt.text);

        // Change target selects the enemy, and the target panel shows its pilot's name with a
        // second line below.
        pilot.onChangeTarget(Performed());
        Assert.Same(enemy.gameObject, guns.target);
        Assert.Equal("Vasquez\n480", Hud<TextMeshProUGUI>(ship, "TargetInfo").text);
        float hull = enemy.curDurability;
        // The enemy is moved 20 m sideways so the missile launches more than 15 degrees off.
        // Homing must halve that angle within 0.3 s, and the hit must cost exactly 200 hull.
        enemy.transform.position = new Vector3(20, 2, 60);
        pilot.onWeaponMissile(Performed());
        pilot.onFire(Performed());
        Frames(1);
        Assert.Equal("1", hud.weaponUiList[(int)ShipWeapons.GunType.Missile].ammoTxt.text);
        Frames(1);
        pilot.onFire(Canceled());
        Transform missile = GameObject.Find("Missile(Clone)").transform;
        float AngleOff() => Vector3.Angle(missile.forward, enemy.transform.position - missile.position);
        float offAtLaunch = AngleOff();
        Assert.True(offAtLaunch > 15f);
        Seconds(0.3f);
        Assert.True(AngleOff() < offAtLaunch / 2);
        Seconds(1f);
        Assert.Equal(hull - 200, enemy.curDurability);
        Assert.Equal(1, Ammo(ship, ShipWeapons.GunType.Missile));

        // The enemy's ship is despawned: its icon goes with it.
        SP_IconTargetUi icons = ship.localUi.GetComponentInChildren<SP_IconTargetUi>();
        Image icon = icons.Enemies.Single(e => e.ship == enemy.gameObject).icon;
        NetworkServer.Destroy(enemy.gameObject);
        Frames(2);
        Assert.True(icon == null && icons.Enemies.Count == 0);
        NoErrors();
    }

    [Fact]
    public void DecoysDrawOffAHomingMissileRunOutAndReload()
    {
        // The positions are swapped from the other tests: the enemy, at the origin, fires a
        // missile at the player's ship 80 m ahead.
        var (ship, enemy) = Dogfight(new Vector3(0, 2, 80), new Vector3(0, 2, 0));
        PlayerShipController pilot = ship.GetComponent<PlayerShipController>();
        ShipDecoy decoy = ship.GetComponent<ShipDecoy>();
        MeshRenderer warning = Get<GameObject>(decoy, "indiactor").GetComponent<MeshRenderer>();
        enemy.SetForwardTarget();
        enemy.shipGunManagement.SetWeapon(ShipWeapons.GunType.Missile);
        ShipControlBehaviour enemyControls = enemy.GetComponent<ShipControlBehaviour>();
        enemyControls.fireInput = true;
        Frames(2);
        enemyControls.fireInput = false;
        // The ship flies forward at 30 while up to 120 frames pass, waiting for the missile to
        // count as close. The decoy warning must then use its active material.
        ship.GetComponent<Rigidbody>().velocity = ship.transform.forward * 30;
        Transform missile = GameObject.Find("Missile(Clone)").transform;
        for (int i = 0; i < 120 && !ship.isMissileClose; i++) Frames(1);
        Frames(1);
        Assert.Same(Get<Material>(decoy, "materialActif"), warning.sharedMaterial);

        // One decoy use launches three flares within 0.5 s, each pointing within 1 degree of the
        // ship's rear.
        pilot.onDecoy(Performed());
        Seconds(0.5f);
        GameObject[] flares = GameObject.FindGameObjectsWithTag("Decoy");
        Assert.Equal(3, flares.Length);
        Assert.All(flares, f => Assert.True(Vector3.Angle(f.transform.forward, -ship.transform.forward) < 1f));
        Seconds(0.5f);
        // The missile turns more than 90 degrees away from the ship and is gone 1 s later, leaving
        // shield and hull at full.
        Assert.True(Vector3.Angle(missile.forward, ship.transform.position - missile.position) > 90f);
        Seconds(1f);
        Assert.True(missile == null);
        Assert.False(ship.isTargetedByMissile);
        Assert.Equal((100f, 500f), (ship.curShield, ship.curDurability));

        // The three flares use up all decoy ammo while they are still present. The ammo is back to
        // 3 after 0.6 s, and a second use spawns three new flares, counted by leaving out the
        // first array's objects.
        Assert.Equal(0, Get<int>(decoy, "curAmmo"));
        Assert.Equal(3, GameObject.FindGameObjectsWithTag("Decoy").Length);
        Seconds(0.6f);
        Assert.Equal(3, Get<int>(decoy, "curAmmo"));
        pilot.onDecoy(Performed());
        Seconds(0.7f);
        Assert.Equal(3, GameObject.FindGameObjectsWithTag("Decoy").Except(flares).Count());
        NoErrors();
    }

    [Fact]
    public void HitsTakeShieldThenHullCrashesAndLeavingTheAreaCostHullAndZeroHullKillsThePilot()
    {
        var (ship, enemy) = Dogfight(new Vector3(0, 2, 0), new Vector3(0, 2, 60));
        // The pilot is the local host player; the killer is the NetworkPlayer of the enemy ship's
        // pilot.
        NetworkPlayer pilot = NetworkPlayer.Local, killer = enemy.currentPilot.GetComponent<GroundPlayerSystem>().networkPlayer;
        IDamageable damage = ship;
        RectTransform shieldBar = Hud<Image>(ship, "ShieldCur").rectTransform, hullBar = Hud<Image>(ship, "HullCur").rectTransform;
        Assert.True(ship.shieldActive);
        Assert.Equal((100f, 500f), (ship.curShield, ship.curDurability));
        // Damage goes to the shield first: 60 leaves 40. The next 50 takes the shield to -10, and
        // those 10 overflow into the hull, leaving 450 and switching the shield off. With the
        // shield off, 30 goes straight to the hull, leaving 420, shown as a bar 168 wide out of
        // 200.
        damage.TakeDamage(60, ship.transform.position, enemy.gameObject);
        Assert.Equal((40f, 500f), (ship.curShield, ship.curDurability));
        damage.TakeDamage(50, ship.transform.position, enemy.gameObject);
        Assert.Equal((-10f, 450f), (ship.curShield, ship.curDurability));
        Assert.False(ship.shieldActive);
        damage.TakeDamage(30, ship.transform.position, enemy.gameObject);
        Assert.Equal(420f, ship.curDurability);
        Frames(1);
        Assert.Equal(420f / 500 * 200, hullBar.rect.width, 3);

        Collider asteroid = Add<SphereCollider>("Asteroid");
        asteroid.tag = "Asteroid";
        GameObject crash = ship.GetComponentInChildren<SP_ChildCollider>().gameObject;
        Rigidbody rb = ship.GetComponent<Rigidbody>();
        // Touching the asteroid trigger at speed 9 costs nothing; at speed 12 it costs 24 hull,
        // from 420 to 396.
        rb.velocity = ship.transform.forward * 9;
        EngineLoop.Send(crash, "OnTriggerEnter", asteroid);
        Assert.Equal(420f, ship.curDurability);
        rb.velocity = ship.transform.forward * 12;
        EngineLoop.Send(crash, "OnTriggerEnter", asteroid);
        Assert.Equal(396f, ship.curDurability, 3);
        rb.velocity = Vector3.zero;

        // The shield is still off after 3.5 s without hits and back at a full 100 by 4.5 s.
        Seconds(3.5f);
        Assert.False(ship.shieldActive);
        Seconds(1f);
        Assert.True(ship.shieldActive);
        Assert.Equal(100f, ship.curShield);
        Frames(1);
        Assert.Equal(200f, shieldBar.rect.width, 3);

        GameObject area = Add<BorderGame>("GameArea").gameObject;
        Collider body = ship.globalColliders[0].GetComponent<Collider>();
        GameObject warning = ship.outBorderAreaImg.transform.parent.gameObject;
        // Leaving the game area shows the warning with a countdown at 9 after 1.1 s, with no loss
        // yet. When the countdown reaches 0, the shield is at -50 and the hull has lost 150, down
        // to 246. Re-entering hides the warning, and the hull stops dropping.
        EngineLoop.Send(area, "OnTriggerExit", body);
        Seconds(1.1f);
        Assert.True(warning.activeSelf);
        Assert.Equal("9", ship.outBorderAreaText.text);
        Assert.Equal((100f, 396f), (ship.curShield, ship.curDurability));
        Seconds(9.5f);
        Assert.Equal("0", ship.outBorderAreaText.text);
        Assert.Equal((-50f, 246f), (ship.curShield, ship.curDurability));
        EngineLoop.Send(area, "OnTriggerEnter", body);
        Seconds(1f);
        Assert.False(warning.activeSelf);
        Assert.Equal(246f, ship.curDurability);

        int blue = Match.client.blueTeamPoint, red = Match.client.redTeamPoint;
        // Damage equal to the remaining hull destroys the ship. The pilot is then dead with one
        // death, the killer gains one kill with the host's name as its last frag, and blue loses 2
        // points while red keeps its total. The ship object is gone 3 s later.
        damage.TakeDamage(ship.curDurability, ship.transform.position, enemy.gameObject);
        Assert.True(ship.IsDestroy);
        Frames(2);
        Assert.All(ship.PlayerComponentList, b => Assert.False(b.enabled));
        Assert.DoesNotContain(ship, ShipEntityManager.Instance.shipList);
        Assert.Equal(PlayerState.DEAD, pilot.playerState);
        Assert.Equal((1, 0), (pilot.playerDeath, pilot.playerKill));
        Assert.Equal((1, 0), (killer.playerKill, killer.playerDeath));
        Assert.Equal("Ripley", killer.lastFrag);
        Assert.Equal((blue - 2, red), (Match.client.blueTeamPoint, Match.client.redTeamPoint));
        Seconds(3f);
        Assert.True(ship == null);
        NoErrors();
    }
}
