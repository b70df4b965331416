// Jobs 19-21: board, fly and leave a ship; ship weapons; shield, hull, crash, out of bounds, destruction.
using System.Linq;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;
using static Ships;

public class ShipTests : World
{
    readonly ITestOutputHelper output;
    public ShipTests(ITestOutputHelper o) { output = o; }
    void Dump() { foreach (var l in Debug.logs) output.WriteLine(l); }

    static SP_ShipSystem Piloted(Team team, Vector3 at, NetworkConnectionToClient conn = null)
    {
        SP_ShipSystem ship = Spawn(Prefab(), team, at);
        Frames(1);
        ship.netIdentity.AssignClientAuthority(conn ?? NetworkServer.localConnection);
        ship.isOccupiedByPilot = true;
        ship.GetComponent<Rigidbody>().useGravity = false;
        foreach (Behaviour b in ship.PlayerComponentList) b.enabled = true;
        ship.SetUpShieldOnEnter(true);
        Frames(2);
        return ship;
    }

    static T Hud<T>(SP_ShipSystem ship, string name) where T : Component => ship.localUi.GetComponentsInChildren<T>(true).First(c => c.name == name);
    static int Ammo(SP_ShipSystem ship, ShipWeapons.GunType type) => ship.GetComponents<ShipGun>().First(g => g.gunType == type).curAmmo;

    [Fact]
    public void WeaponKeysSelectGroupsThatFireAtTheirRateReloadHitLockAndHome()
    {
        Add<NetworkManager>("NetworkManager").StartHost();
        SP_ShipSystem ship = Piloted(Team.BLUE, Vector3.zero), enemy = Piloted(Team.RED, new Vector3(0, 0, 60), new NetworkConnectionToClient(1));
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
        Assert.Equal(enemy.name + "\n" + enemy.curDurability, Hud<TextMeshProUGUI>(ship, "TargetInfo").text);
        float hull = enemy.curDurability;
        enemy.transform.position = new Vector3(20, 0, 60);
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
        Add<NetworkManager>("NetworkManager").StartHost();
        SP_ShipSystem enemy = Piloted(Team.RED, Vector3.zero, new NetworkConnectionToClient(1)), ship = Piloted(Team.BLUE, new Vector3(0, 0, 80));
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
