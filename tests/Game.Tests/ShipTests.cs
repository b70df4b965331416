// Jobs 19-21: board, fly and leave a ship; ship weapons; shield, hull, crash, out of bounds, destruction.
using System.Linq;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;
using static Ships;

public class ShipTests : World
{
    readonly ITestOutputHelper output;
    public ShipTests(ITestOutputHelper o) { output = o; }
    void Dump() { foreach (var l in Debug.logs) output.WriteLine(l); }

    /// <summary>The server spawns a hunter at `at` and the avatar boards it, as its held interact at the cockpit ends.</summary>
    static SP_ShipSystem Board(GroundPlayerSystem avatar, Vector3 at)
    {
        SP_ShipSystem ship = Spawn(Prefab(), Team.NONE, at);
        Frames(1);
        ((IInteractable)ship.cockpit.GetComponent<SP_Cockpit>()).Interact(avatar.gameObject);
        Frames(2);
        return ship;
    }
    /// <summary>The host (BLUE) and a second player (RED) in the match, each in a ship: the host's at `mine`, the other's at `theirs`.</summary>
    static (SP_ShipSystem mine, SP_ShipSystem theirs) Dogfight(Vector3 mine, Vector3 theirs)
    {
        NetworkPlayer host = Match.Enter(0, Team.BLUE);
        NetworkPlayer other = Match.SecondPlayer(1, "Vasquez", Team.RED);
        return (Board(host.groundPlayer, mine), Board(other.groundPlayer, theirs));
    }

    static T Hud<T>(SP_ShipSystem ship, string name) where T : Component => ship.localUi.GetComponentsInChildren<T>(true).First(c => c.name == name);
    static int Ammo(SP_ShipSystem ship, ShipWeapons.GunType type) => ship.GetComponents<ShipGun>().First(g => g.gunType == type).curAmmo;

    /// <summary>The avatar stands 1 m before the ship's cockpit, looking at it.</summary>
    static void InFrontOfCockpit(GroundPlayerSystem avatar, SP_ShipSystem ship)
    {
        Transform eye = avatar.GetComponentInChildren<GroundPlayerInteract>().GetComponent<GroundPlayerSystem>().fpsCamera.transform;
        ship.transform.position += eye.position + eye.forward - ship.cockpit.transform.position;
    }

    static UnityEngine.InputSystem.InputAction.CallbackContext Phase(UnityEngine.InputSystem.InputActionPhase phase) => new UnityEngine.InputSystem.InputAction.CallbackContext(phase);

    [Fact]
    public void HoldingInteractBoardsAnEmptyShipNotAnEnemyDropshipAndHoldingExitLeavesIt()
    {
        NetworkPlayer player = Match.Enter(0, Team.BLUE);
        GroundPlayerSystem avatar = player.groundPlayer;
        PlayerInteractShip seat = avatar.GetComponent<PlayerInteractShip>();
        GroundPlayerInteract interact = avatar.GetComponent<GroundPlayerInteract>();
        Set(interact, "interactMask", (LayerMask)LayerMask.GetMask("Interactable"));
        SP_ShipSystem dropship = Spawn(Prefab(SP_ShipSystem.ShipType.DROPSHIP), Team.RED, Vector3.zero), hunter = Spawn(Prefab(), Team.NONE, new Vector3(0, 0, 50));
        dropship.GetComponent<Rigidbody>().isKinematic = hunter.GetComponent<Rigidbody>().isKinematic = true;
        Frames(1);
        InFrontOfCockpit(avatar, dropship);
        interact.DoInteract(Phase(UnityEngine.InputSystem.InputActionPhase.Started));
        Seconds(0.2f);
        Assert.True(Get<GameObject>(dropship.cockpit.GetComponent<SP_Cockpit>(), "outline").activeSelf);
        Seconds(0.3f);
        Assert.False(dropship.isOccupiedByPilot);
        Assert.Equal(PlayerState.GROUND, player.playerState);
        interact.DoInteract(Phase(UnityEngine.InputSystem.InputActionPhase.Canceled));
        dropship.transform.position += Vector3.right * 50;

        InFrontOfCockpit(avatar, hunter);
        interact.DoInteract(Phase(UnityEngine.InputSystem.InputActionPhase.Started));
        Seconds(0.5f);
        Assert.True(hunter.isOccupiedByPilot);
        Assert.Same(avatar.gameObject, hunter.currentPilot);
        Assert.Equal(PlayerInteractShip.TypeSlot.PILOT, seat.currentSlot);
        Assert.Equal(PlayerState.SHIP, player.playerState);
        Assert.Equal(Team.BLUE, hunter.team);
        Assert.Equal(hunter.playerPlace.position, avatar.transform.position);
        Assert.False(avatar.GetComponent<PlayerInput>().enabled || avatar.GetComponent<GroundPlayerMovement>().enabled || avatar.enabled);
        Assert.True(hunter.camBrain.gameObject.activeSelf && hunter.fpsCamera.activeSelf && hunter.localUi.activeSelf);
        Assert.Same(hunter.camBrain.GetComponent<Camera>(), Camera.main);
        Assert.True(hunter.GetComponent<PlayerShipController>().enabled);

        Input.PressKey(KeyCode.C);
        Frames(2);
        Assert.True(hunter.tpsCamera.activeSelf && !hunter.fpsCamera.activeSelf);
        Assert.True(hunter.localUiTps.activeSelf && !hunter.uiCadreFps.activeSelf);
        Input.PressKey(KeyCode.C);
        Frames(2);
        Assert.True(hunter.fpsCamera.activeSelf && !hunter.tpsCamera.activeSelf);
        Assert.True(!hunter.localUiTps.activeSelf && hunter.uiCadreFps.activeSelf);

        PlayerShipController pilot = hunter.GetComponent<PlayerShipController>();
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
        Dump();
    }

    [Fact]
    public void WeaponKeysSelectGroupsThatFireAtTheirRateReloadHitLockAndHome()
    {
        var (ship, enemy) = Dogfight(new Vector3(0, 2, 0), new Vector3(0, 2, 60));
        PlayerShipController pilot = ship.GetComponent<PlayerShipController>();
        ShipGunManagement guns = ship.shipGunManagement;
        SP_WeaponsUi hud = ship.localUi.GetComponentInChildren<SP_WeaponsUi>();
        var keys = new (System.Action<UnityEngine.InputSystem.InputAction.CallbackContext> key, ShipWeapons.GunType type)[] {
            (pilot.onWeaponLaser, ShipWeapons.GunType.Laser), (pilot.onWeaponRepeater, ShipWeapons.GunType.Repeater), (pilot.onWeaponMissile, ShipWeapons.GunType.Missile),
            (pilot.onWeaponGatling, ShipWeapons.GunType.Gatling), (pilot.onWeaponCanon, ShipWeapons.GunType.Canon) };
        foreach (var (key, type) in keys)
        {
            key(Performed());
            Assert.Equal(type, guns.currentWeapon);
            Assert.Equal(1f, hud.weaponUiList[(int)type].bg.color.a);
            Assert.Equal(4, hud.weaponUiList.Count(w => w.bg.color.a < 0.5f));
        }

        SP_SimpleWeaponOnUi repeater = hud.weaponUiList[(int)ShipWeapons.GunType.Repeater];
        GameObject marker = Hud<Transform>(ship, "HitMarker").gameObject;
        pilot.onWeaponRepeater(Performed());
        pilot.onFire(Performed());
        int frames = 0;
        for (; frames < 18 && enemy.curShield == 100; frames++) Frames(1);
        Assert.True(marker.activeSelf);
        Frames(18 - frames);
        Assert.Equal(2, Ammo(ship, ShipWeapons.GunType.Repeater));
        Assert.Equal("2", repeater.ammoTxt.text);
        Assert.All(ship.GetComponents<ShipGun>().Where(g => g.gunType != ShipWeapons.GunType.Repeater), g => Assert.Equal(g.GetAmmoMax(), g.curAmmo));
        Seconds(0.3f);
        Assert.Equal(0, Ammo(ship, ShipWeapons.GunType.Repeater));
        Assert.False(repeater.ammoTxt.enabled);
        Assert.True(repeater.progressReload.enabled);
        pilot.onFire(Canceled());
        Seconds(1.1f);
        Assert.Equal(5, Ammo(ship, ShipWeapons.GunType.Repeater));
        Assert.True(repeater.ammoTxt.enabled);
        Assert.Equal("5", repeater.ammoTxt.text);

        pilot.onChangeTarget(Performed());
        Assert.Same(enemy.gameObject, guns.target);
        Assert.Equal("Vasquez\n480", Hud<TextMeshProUGUI>(ship, "TargetInfo").text);
        float hull = enemy.curDurability;
        enemy.transform.position = new Vector3(20, 2, 60);
        pilot.onWeaponMissile(Performed());
        pilot.onFire(Performed());
        Frames(2);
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
    }

    [Fact]
    public void DecoysDrawOffAHomingMissileRunOutAndReload()
    {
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
        ship.GetComponent<Rigidbody>().velocity = ship.transform.forward * 30;
        Transform missile = GameObject.Find("Missile(Clone)").transform;
        while (!ship.isMissileClose) Frames(1);
        Frames(1);
        Assert.Same(Get<Material>(decoy, "materialActif"), warning.sharedMaterial);

        pilot.onDecoy(Performed());
        Seconds(0.5f);
        GameObject[] flares = GameObject.FindGameObjectsWithTag("Decoy");
        Assert.Equal(3, flares.Length);
        Assert.All(flares, f => Assert.True(Vector3.Angle(f.transform.forward, -ship.transform.forward) < 1f));
        Seconds(0.5f);
        Assert.True(Vector3.Angle(missile.forward, ship.transform.position - missile.position) > 90f);
        Seconds(1f);
        Assert.True(missile == null);
        Assert.False(ship.isTargetedByMissile);
        Assert.Equal((100f, 500f), (ship.curShield, ship.curDurability));

        Assert.Equal(0, Get<int>(decoy, "curAmmo"));
        Assert.Equal(3, GameObject.FindGameObjectsWithTag("Decoy").Length);
        Seconds(0.6f);
        Assert.Equal(3, Get<int>(decoy, "curAmmo"));
        pilot.onDecoy(Performed());
        Seconds(0.7f);
        Assert.Equal(3, GameObject.FindGameObjectsWithTag("Decoy").Except(flares).Count());
    }
}
