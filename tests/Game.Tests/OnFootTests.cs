// Jobs 10, 11, 14 and 18: moving and looking on foot, shooting, damage, death and respawn, the on-foot HUD.
using System;
using System.Linq;
using Object = UnityEngine.Object;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Ctx = UnityEngine.InputSystem.InputAction.CallbackContext;

/// <summary>What the match's ground-player prefabs and gun models carry for fighting on foot: camera recoil, sniper camera, bullet
/// impact and tracer, muzzle flashes, the sniper scope, and the HUD (PlayerUi, feedback, crosshair, enemy bar, team points).</summary>
public static class Foot
{
    static T Part<T>(GameObject parent, string name, params (string, object)[] fields) where T : Component => World.Add<T>(name, parent, fields);

    /// <summary>Match.Enter with the prefabs outfitted as scene "Game" loads; `edit` runs then too (before the avatar spawns).</summary>
    public static NetworkPlayer Enter(int loadout, Team team, Action edit = null)
    {
        bool done = false;
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name != "Game" || done) return;
            done = true;
            foreach (GunData data in GunHandler.instance.gunList)
                foreach (GameObject model in new[] { data.model, data.modelFPS })
                    model.GetComponent<LocalGun>().muzzleFlash = Part<ParticleSystem>(model, "MuzzleFlash");
            GunData sniper = GunHandler.instance.gunList[2];
            sniper.modelFPS.AddComponent<WeaponADSSniper>();
            sniper.gun.zoomFactor = 4;
            sniper.gun.timeToShootAfterADS = 0.5f;
            Outfit(Match.bluePrefab);
            Outfit(Match.redPrefab);
            edit?.Invoke();
        };
        return Match.Enter(loadout, team);
    }

    static void Outfit(GroundPlayerSystem prefab)
    {
        WeaponController weapons = prefab.weaponController;
        World.Set(prefab.GetComponent<GroundPlayerMovement>(), "jumpForce", 5f);
        Transform cam = prefab.fpsCamera.transform, pivot = cam.parent;
        GameObject recoil = World.Obj("CameraRecoil", pivot.gameObject);
        cam.SetParent(recoil.transform, false);
        weapons.weaponRecoil = recoil.AddComponent<WeaponRecoil>();
        weapons.sniperCamera = Part<Camera>(recoil, "SniperCamera");
        weapons.sniperCamera.gameObject.SetActive(false);
        GameObject scope = World.Obj("SniperScope", prefab.localUIOnGround, false);
        Part<UISniperCrosshair>(prefab.localUIOnGround, "SniperCrosshair", ("sniperCrosshair", scope));
        GameObject impact = Arsenal.Prefab("BulletImpact");
        Part<AudioSource>(impact, "Sound").clip = new AudioClip();
        World.Set(weapons, "bulletImpactPrefab", impact);
        World.Set(weapons, "bulletTracerPrefab", Arsenal.Prefab("BulletTracer").AddComponent<BulletTracer>().gameObject);
    }

    /// <summary>A button as PlayerInput hands it to an inspector handler: started and performed on Hold, canceled on Release.</summary>
    public static void Hold(Action<Ctx> handler) { handler(new Ctx(InputActionPhase.Started, 1f)); handler(new Ctx(InputActionPhase.Performed, 1f)); }
    public static void Release(Action<Ctx> handler) => handler(new Ctx(InputActionPhase.Canceled, 0f));
    public static void Tap(Action<Ctx> handler) { Hold(handler); Release(handler); World.Frames(1); }

    /// <summary>Moves the mouse as the Input System feeds PlayerOnGround (0.1 degree a unit): `yaw` right, `pitch` up, over one frame.</summary>
    public static void Look(GroundPlayerSystem avatar, float yaw, float pitch)
    {
        avatar.controls.PlayerOnGround.MouseX.Set(yaw * 10);
        avatar.controls.PlayerOnGround.MouseY.Set(pitch * 10);
        World.Frames(1);
        avatar.controls.PlayerOnGround.MouseX.Set(0f);
        avatar.controls.PlayerOnGround.MouseY.Set(0f);
    }
}

public class OnFootTests : World
{
    static void NoErrors()
    {
        string[] errors = Debug.logs.Where(l => l.StartsWith("Error") || l.StartsWith("Exception")).ToArray();
        Assert.True(errors.Length == 0, string.Join("\n", errors));
    }

    [Fact]
    public void MoveSprintJumpAndLookFollowInputAndPauseStopsThem()
    {
        NetworkPlayer player = Foot.Enter(0, Team.BLUE);
        GroundPlayerSystem avatar = player.groundPlayer;
        GroundPlayerMovement movement = avatar.GetComponent<GroundPlayerMovement>();
        InputAction move = avatar.controls.PlayerOnGround.Move;
        Frames(10);
        Vector3 start = avatar.transform.position;

        move.Set(new Vector2(0, 1));
        Seconds(1f);
        Vector3 walked = avatar.transform.position - start;
        Assert.InRange(walked.z, 2.7f, 3.1f);
        Assert.InRange(Mathf.Abs(walked.x) + Mathf.Abs(walked.y), 0f, 0.05f);

        Foot.Hold(movement.Sprint);
        Assert.True(movement.isSprinting);
        start = avatar.transform.position;
        Seconds(1f);
        Assert.InRange(avatar.transform.position.z - start.z, 4.3f, 4.6f);
        Assert.InRange(movement.CurStamina, 78f, 82f);
        move.Set(Vector2.zero);
        Frames(2);
        Assert.False(movement.isSprinting);
        Seconds(1f);
        Assert.InRange(movement.CurStamina, 88f, 92f);

        float ground = avatar.transform.position.y;
        Foot.Hold(movement.Jump);
        Frames(3);
        Assert.True(avatar.transform.position.y > ground + 0.2f);
        Seconds(1.5f);
        Assert.True(movement.grounded);
        Assert.Equal(ground, avatar.transform.position.y, 1);

        Foot.Look(avatar, 90, 30);
        Assert.Equal(90f, avatar.transform.eulerAngles.y, 3);
        Assert.Equal(-30f, Mathf.DeltaAngle(0, movement.GetComponent<GroundPlayerRotation>().cameraPivotGO.transform.localEulerAngles.x), 3);
        Foot.Look(avatar, 0, 100);
        Assert.Equal(-60f, Mathf.DeltaAngle(0, movement.GetComponent<GroundPlayerRotation>().cameraPivotGO.transform.localEulerAngles.x), 3);

        Press(KeyCode.Escape);
        start = avatar.transform.position;
        move.Set(new Vector2(0, 1));
        Seconds(0.5f);
        Assert.True(Vector3.Distance(start, avatar.transform.position) < 0.01f);
        NoErrors();
    }

    [Fact]
    public void GunsFireByTypeCountAmmoReloadAimAndLeaveImpacts()
    {
        GunData burstData = null;
        NetworkPlayer player = Foot.Enter(0, Team.BLUE, () => { burstData = GunHandler.instance.gunList[3]; burstData.gun.burstBullet = 3; burstData.gun.burstFireRate = 20; });
        GroundPlayerSystem avatar = player.groundPlayer;
        GroundPlayerShoot shoot = avatar.groundPlayerShoot;
        WeaponController weapons = avatar.weaponController;
        Frames(2);
        Gun ak = weapons.equippedGun;
        Assert.Equal(("AK", GunType.AUTO, 30, 150), (ak.gunName, ak.type, ak.curMagazineAmmo, ak.curAmmo));

        Foot.Hold(shoot.PressShootKey);
        Seconds(1f);
        Assert.InRange(30 - ak.curMagazineAmmo, 9, 10);
        Seconds(3f);
        Assert.Equal((0, 150, false, true), (ak.curMagazineAmmo, ak.curAmmo, weapons.isShooting, weapons.isReloading));
        Foot.Release(shoot.PressShootKey);
        Seconds(2f);
        Assert.Equal((30, 120), (ak.curMagazineAmmo, ak.curAmmo));

        Foot.Tap(shoot.PressShootKey);
        Assert.Equal(29, ak.curMagazineAmmo);
        Foot.Tap(shoot.PressReloadKey);
        Seconds(1.9f);
        Assert.Equal((29, 120), (ak.curMagazineAmmo, ak.curAmmo));
        Seconds(0.2f);
        Assert.Equal((30, 119), (ak.curMagazineAmmo, ak.curAmmo));

        Assert.InRange(ak.curSpreadFactor, 0.09f, 0.1f);
        Foot.Hold(shoot.PressADSKey);
        Seconds(1.5f);
        Assert.True(weapons.isADS);
        Assert.InRange(ak.curSpreadFactor, 0.02f, 0.03f);
        Foot.Release(shoot.PressADSKey);
        Frames(1);
        Assert.False(weapons.isADS);

        Add<BoxCollider>("Wall", null, ("size", new Vector3(20, 10, 1))).transform.position = avatar.transform.position + new Vector3(0, 0, 6);
        float wall = avatar.transform.position.z + 5.5f;
        Press(KeyCode.Keypad6);
        Frames(1);
        Gun px9 = weapons.equippedGun;
        Assert.Equal(("PX9", GunType.SEMIAUTO), (px9.gunName, px9.type));
        Foot.Hold(shoot.PressShootKey);
        Seconds(1f);
        Foot.Release(shoot.PressShootKey);
        Assert.Equal(29, px9.curMagazineAmmo);
        Frames(1);
        AudioSource hole = Assert.Single(Object.FindObjectsOfType<AudioSource>(), a => a.name == "Sound" && Mathf.Abs(a.transform.position.z - wall) < 0.01f);
        Assert.True(hole.isPlaying);

        Press(KeyCode.Keypad4);
        Frames(1);
        Gun m3 = weapons.equippedGun;
        Assert.Equal(GunType.BURST, m3.type);
        Foot.Tap(shoot.PressShootKey);
        Seconds(1f);
        Assert.Equal(27, m3.curMagazineAmmo);

        Press(KeyCode.Keypad3);
        Frames(2);
        Gun hsrc = weapons.equippedGun;
        Foot.Tap(shoot.PressADSKey);
        Frames(1);
        Assert.True(weapons.sniperCamera.gameObject.activeSelf);
        Assert.Equal(15f, weapons.sniperCamera.fieldOfView);
        Assert.True(avatar.localUI.GetComponentInChildren<UISniperCrosshair>().sniperCrosshair.activeSelf);
        Foot.Tap(shoot.PressShootKey);
        Assert.Equal(30, hsrc.curMagazineAmmo);
        Seconds(0.5f);
        Foot.Tap(shoot.PressShootKey);
        Assert.Equal(29, hsrc.curMagazineAmmo);
        Foot.Tap(shoot.PressADSKey);
        Frames(1);
        Assert.False(weapons.sniperCamera.gameObject.activeSelf);
        NoErrors();
    }
}
