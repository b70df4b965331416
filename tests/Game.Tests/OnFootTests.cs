// Moving and looking on foot, shooting, damage, death and respawn, the on-foot HUD.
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
using static World;

/// <summary>What the match's ground-player prefabs and gun models carry for fighting on foot: camera recoil, sniper camera, bullet
/// impact and tracer, muzzle flashes, the sniper scope, and the HUD (PlayerUi, feedback, crosshair, enemy bar, team points).</summary>
public static class Foot
{

    /// <summary>Match.Enter with the prefabs, gun models and the burst and sniper guns' values outfitted as scene "Game" loads.</summary>
    public static NetworkPlayer Enter(int loadout, Team team, int points = 3)
    {
        // `done` makes the outfitting run only on the first load of Game; later loads return at
        // once. The handler is added before Match.Enter, so it is already in place for the Game
        // load that Enter leads to.
        bool done = false;
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name != "Game" || done) return;
            done = true;
            // Both `model` and `modelFPS` of every gun get a MuzzleFlash particle child assigned
            // to their LocalGun.
            foreach (GunData data in GunHandler.instance.gunList)
                foreach (GameObject model in new[] { data.model, data.modelFPS })
                    model.GetComponent<LocalGun>().muzzleFlash = Part<ParticleSystem>(model, "MuzzleFlash");
            // gunList[2] is treated as the sniper and gunList[3] as the burst gun. The tests rely
            // on these values: one tap of the burst gun costs 3 rounds, and a sniper shot within
            // 0.5 s of aiming is not fired.
            GunData sniper = GunHandler.instance.gunList[2];
            sniper.modelFPS.AddComponent<WeaponADSSniper>();
            sniper.gun.zoomFactor = 4;
            sniper.gun.timeToShootAfterADS = 0.5f;
            GunHandler.instance.gunList[3].gun.burstBullet = 3;
            GunHandler.instance.gunList[3].gun.burstFireRate = 20;
            Outfit(Match.bluePrefab);
            Outfit(Match.redPrefab);
        };
        return Match.Enter(loadout, team, points: points);
    }

    /// <summary>
    /// Sets jump force to 5, then creates a CameraRecoil object under the camera pivot and moves
    /// the FPS camera under it. The sniper camera is made under that same object and stays inactive
    /// until sniper aiming.
    /// </summary>
    static void Outfit(GroundPlayerSystem prefab)
    {
        WeaponController weapons = prefab.weaponController;
        World.Set(prefab.GetComponent<GroundPlayerMovement>(), "jumpForce", 5f);
        Transform cam = prefab.fpsCamera.transform, pivot = cam.parent;
        GameObject recoil = World.Obj("CameraRecoil", pivot.gameObject);
        // Passing false keeps the camera's local position and rotation, now relative to
        // CameraRecoil instead of the pivot.
        cam.SetParent(recoil.transform, false);
        weapons.weaponRecoil = recoil.AddComponent<WeaponRecoil>();
        weapons.sniperCamera = Part<Camera>(recoil, "SniperCamera");
        weapons.sniperCamera.gameObject.SetActive(false);
        // The scope starts hidden under the on-foot UI; it is the object the sniper test expects
        // shown while aiming.
        GameObject scope = World.Obj("SniperScope", prefab.localUIOnGround, false);
        Part<UISniperCrosshair>(prefab.localUIOnGround, "SniperCrosshair", ("sniperCrosshair", scope));
        Hud(prefab);
        // The impact prefab carries an AudioSource child named Sound with a clip. The gun test
        // finds an impact by that name at the wall's surface.
        GameObject impact = Arsenal.Prefab("BulletImpact");
        Part<AudioSource>(impact, "Sound").clip = new AudioClip();
        World.Set(weapons, "bulletImpactPrefab", impact);
        World.Set(weapons, "bulletTracerPrefab", Arsenal.Prefab("BulletTracer").AddComponent<BulletTracer>().gameObject);
    }

    /// <summary>The on-foot HUD under the prefab's local UI: hit and damage feedback, team-coloured crosshair, enemy life bar, team points.</summary>
    static void Hud(GroundPlayerSystem prefab)
    {
        GameObject ui = prefab.localUIOnGround;
        WeaponController weapons = prefab.weaponController;
        GroundPlayerMovement movement = prefab.GetComponent<GroundPlayerMovement>();
        // The hit marker, damage arrow, kill frag and four damage flashes all start hidden. The
        // tests expect HitMarker, DamageTaken0, DamageArrow and KillFrag to turn on as hits land.
        GameObject hit = World.Obj("HitMarker", ui, false), arrow = World.Obj("DamageArrow", ui, false), frag = World.Obj("KillFrag", ui, false);
        Image[] flashes = Enumerable.Range(0, 4).Select(i => Part<Image>(ui, "DamageTaken" + i)).ToArray();
        foreach (Image flash in flashes) flash.gameObject.SetActive(false);
        Part<GroundPlayerFeedBackUi>(ui, "Feedback", ("hitMarker", hit), ("dmgTaken", flashes.Select(f => f.gameObject).ToArray()), ("arrowIndicator", arrow),
            ("groundPlayerSystem", prefab), ("groundPlayerShoot", prefab.groundPlayerShoot), ("weaponController", weapons), ("soundManager", prefab.soundManager),
            ("tHitMarker", hit.transform), ("tDmgTakenArrow", arrow.transform), ("imgDmgTaken", flashes), ("maxAlphaDown", 0.1f), ("fadeDownCoef", 1f),
            ("fadeDownCoefOther", 1f), ("resetScale", Vector3.one), ("timerResetFirstHit", 2f),
            ("t", Part<TextMeshProUGUI>(frag, "KillText")), ("killFrag", frag));
        GameObject cross = World.Obj("Crosshair", ui);
        Image[] lines = Enumerable.Range(0, 4).Select(i => Part<Image>(cross, "Line" + i)).ToArray();
        // The outline component sits on the prefab itself and is given the crosshair. The four
        // lines are what the tests read for the team colour: green on an ally, red on an enemy.
        prefab.gameObject.AddComponent<GroundPlayerOutline>().crosshair = Part<GroundCrosshair>(ui, "CrosshairSize", ("lstCrosshairImg", lines.ToList()),
            ("player", weapons), ("refCrosshair", cross), ("playerSystem", prefab), ("playerMoove", movement), ("crosshair", Part<Image>(cross, "Size").rectTransform));
        // ~0 sets every bit of the mask, so the outline and the enemy UI consider all layers.
        World.Set(prefab.GetComponent<GroundPlayerOutline>(), "layer", (LayerMask)~0);
        Part<EnemyUi>(ui, "EnemyUi", ("enemyBar", Part<Slider>(ui, "EnemyBar")), ("fpsCamera", prefab.fpsCamera), ("groundPlayerShoot", prefab.groundPlayerShoot),
            ("weaponController", weapons), ("maskGroundPlayer", (LayerMask)~0), ("OnGroundIcon", new Sprite()), ("ShipIcon", new Sprite()), ("curIcon", Part<Image>(ui, "EnemyIcon")));
        Part<PlayerUi>(ui, "PlayerUi", ("soundManager", prefab.soundManager), ("playerStaminaBar", Part<Slider>(ui, "Stamina")), ("playerLifeBar", Part<Slider>(ui, "Life")),
            ("iconCurWeapon", Part<Image>(ui, "WeaponIcon")), ("txtAmoCurWeapon", Part<TextMeshProUGUI>(ui, "Ammo")), ("txtGrenadeSlot1", Part<TextMeshProUGUI>(ui, "Grenades")),
            ("groundPlayerSystem", prefab), ("groundPlayerShoot", prefab.groundPlayerShoot), ("weaponController", weapons), ("groundPlayerMovement", movement),
            ("playerThrow", prefab.GetComponent<GroundPlayerThrow>()), ("playerStuff", prefab.GetComponent<GroundPlayerStuff>()),
            ("mainWeaponSelector", World.Obj("PrimarySlot", ui).transform), ("secondaryWeaponSelector", World.Obj("SecondarySlot", ui).transform),
            ("iconSelector", World.Obj("SlotSelector", ui).transform));
        // The team-points display. Its BluePoints and RedPoints texts are read after a kill.
        Part<UiDeathMatchThicket>(ui, "TeamPoints", ("txtRedTeam", Part<TextMeshProUGUI>(ui, "RedPoints")), ("txtBlueTeam", Part<TextMeshProUGUI>(ui, "BluePoints")),
            ("redTeamBar", Part<Image>(ui, "RedBar")), ("blueTeamBar", Part<Image>(ui, "BlueBar")), ("curIconSquadTeam", Part<Image>(ui, "SquadIcon")),
            ("iconRedTeam", new Sprite()), ("iconBlueTeam", new Sprite()));
    }

    /// <summary>A button as PlayerInput hands it to an inspector handler: started and performed on Hold, canceled on Release.</summary>
    public static void Hold(Action<Ctx> handler) { handler(new Ctx(InputActionPhase.Started, 1f)); handler(new Ctx(InputActionPhase.Performed, 1f)); }
    public static void Release(Action<Ctx> handler) => handler(new Ctx(InputActionPhase.Canceled, 0f));
    /// <summary>
    /// Tap lets one frame run after the release, so its callers can assert on ammo or HP right
    /// after it.
    /// </summary>
    public static void Tap(Action<Ctx> handler) { Hold(handler); Release(handler); World.Frames(1); }

    /// <summary>Moves the mouse as the Input System feeds PlayerOnGround (0.1 degree a unit): `yaw` right, `pitch` up, over one frame.</summary>
    public static void Look(GroundPlayerSystem avatar, float yaw, float pitch)
    {
        // At 0.1 degree a unit, 90 degrees is 900 units. Both axes go back to zero after the
        // frame, so the turn is applied only once. Positive pitch is up, which gives the pivot a
        // negative local x angle: −30 for 30 degrees up.
        avatar.controls.PlayerOnGround.MouseX.Set(yaw * 10);
        avatar.controls.PlayerOnGround.MouseY.Set(pitch * 10);
        World.Frames(1);
        avatar.controls.PlayerOnGround.MouseX.Set(0f);
        avatar.controls.PlayerOnGround.MouseY.Set(0f);
    }

    /// <summary>Turns the avatar's view onto `point` with the mouse.</summary>
    public static void Aim(GroundPlayerSystem avatar, Vector3 point)
    {
        // Pitch is the angle of d above the horizontal. Yaw is the signed shortest turn from the
        // current heading to atan2(dx, dz); for example, from 350 to 10 is +20. The current upward
        // pitch is minus DeltaAngle(0, pivot x), so the change needed is the target pitch plus
        // that angle. Looking 30 up (pivot −30) at a level target therefore sends −30.
        Vector3 d = point - avatar.fpsCamera.transform.position;
        float pitch = Mathf.Atan2(d.y, new Vector2(d.x, d.z).magnitude) * Mathf.Rad2Deg;
        Transform pivot = avatar.GetComponent<GroundPlayerRotation>().cameraPivotGO.transform;
        Look(avatar, Mathf.DeltaAngle(avatar.transform.eulerAngles.y, Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg), pitch + Mathf.DeltaAngle(0, pivot.localEulerAngles.x));
    }

    /// <summary>A remote player's avatar moved as its client sent it, facing `target`, holding its loadout's guns with the primary in hand.</summary>
    public static GroundPlayerSystem Place(NetworkPlayer player, Vector3 position, Vector3 target, LoadoutData loadout)
    {
        // Position and rotation are written directly. With the target at the same height,
        // LookRotation faces it level. SetWeapons receives the guns CloneGun returns for the
        // loadout's two weapons, and a tap of the primary key puts the primary in hand.
        GroundPlayerSystem avatar = player.groundPlayer;
        avatar.transform.position = position;
        avatar.transform.rotation = Quaternion.LookRotation(target - position);
        avatar.GetComponent<Rigidbody>().isKinematic = true; // stands on the floor: nothing solves collisions here
        GroundPlayerStuff stuff = avatar.GetComponent<GroundPlayerStuff>();
        stuff.SetWeapons(GunHandler.instance.CloneGun(loadout.primaryWeapon), GunHandler.instance.CloneGun(loadout.secondaryWeapon));
        Tap(stuff.PressPrimaryWeaponKey);
        return avatar;
    }
}

public class OnFootTests : World
{
    /// <summary>
    /// Finds by path under the on-foot UI, such as "Crosshair/Line0" or "KillFrag/KillText" as Hud
    /// builds them. A wrong path makes Find return null and GetComponent then throws.
    /// </summary>
    static T Ui<T>(GroundPlayerSystem avatar, string path) => avatar.localUIOnGround.transform.Find(path).GetComponent<T>();

    [Fact]
    public void MoveSprintJumpAndLookFollowInputAndPauseStopsThem()
    {
        NetworkPlayer player = Foot.Enter(0, Team.BLUE);
        GroundPlayerSystem avatar = player.groundPlayer;
        GroundPlayerMovement movement = avatar.GetComponent<GroundPlayerMovement>();
        InputAction move = avatar.controls.PlayerOnGround.Move;
        Transform pivot = avatar.GetComponent<GroundPlayerRotation>().cameraPivotGO.transform;
        // The first look turns 90 degrees right and 30 up (pivot −30). The second asks for 100
        // more up, but the pivot stops at −60, holding pitch at 60 degrees up.
        Foot.Look(avatar, 90, 30);
        Assert.Equal(90f, avatar.transform.eulerAngles.y, 3);
        Assert.Equal(-30f, Mathf.DeltaAngle(0, pivot.localEulerAngles.x), 3);
        Foot.Look(avatar, 0, 100);
        Assert.Equal(-60f, Mathf.DeltaAngle(0, pivot.localEulerAngles.x), 3);

        // Facing 90 degrees, forward input moves along world +x: about 3 units in a second, with
        // under 0.05 of drift in z and height together.
        Frames(10);
        Vector3 start = avatar.transform.position;
        move.Set(new Vector2(0, 1));
        Seconds(1f);
        Vector3 walked = avatar.transform.position - start;
        Assert.InRange(walked.x, 2.7f, 3.1f);
        Assert.InRange(Mathf.Abs(walked.z) + Mathf.Abs(walked.y), 0f, 0.05f);

        // Sprinting covers 4.3 to 4.6 units in a second and leaves stamina near 80. Stopping ends
        // the sprint within two frames, and a second of rest brings stamina to about 90. The
        // Stamina slider matches the stamina value each time.
        Foot.Hold(movement.Sprint);
        Assert.True(movement.isSprinting);
        start = avatar.transform.position;
        Seconds(1f);
        Assert.InRange(avatar.transform.position.x - start.x, 4.3f, 4.6f);
        Assert.InRange(movement.CurStamina, 78f, 82f);
        Assert.Equal(movement.CurStamina, Ui<Slider>(avatar, "Stamina").value);
        move.Set(Vector2.zero);
        Frames(2);
        Assert.False(movement.isSprinting);
        Seconds(1f);
        Assert.InRange(movement.CurStamina, 88f, 92f);
        Assert.Equal(movement.CurStamina, Ui<Slider>(avatar, "Stamina").value);

        // The jump rises more than 0.2 within three frames and is back on the ground within 1.5 s,
        // at the start height to one decimal.
        float ground = avatar.transform.position.y;
        Foot.Hold(movement.Jump);
        Frames(3);
        Assert.True(avatar.transform.position.y > ground + 0.2f);
        Seconds(1.5f);
        Assert.True(movement.grounded);
        Assert.Equal(ground, avatar.transform.position.y, 1);

        // While paused, forward input must move the avatar less than 0.01 in half a second.
        Press(KeyCode.Escape);
        start = avatar.transform.position;
        move.Set(new Vector2(0, 1));
        Seconds(0.5f);
        Assert.True(Vector3.Distance(start, avatar.transform.position) < 0.01f);

        GroundPlayerSystem early = Object.Instantiate(Match.redPrefab); // reaches this client before its network player does
        NetworkServer.Spawn(early.gameObject);
        Frames(1);
        // The avatar's networkPlayer is expected to stay null, and the test still ends with
        // NoErrors().
        Assert.Null(early.networkPlayer);
        NoErrors();
    }

    [Fact]
    public void GunsFireByTypeCountAmmoReloadAimAndLeaveImpacts()
    {
        NetworkPlayer player = Foot.Enter(0, Team.BLUE);
        GroundPlayerSystem avatar = player.groundPlayer;
        GroundPlayerShoot shoot = avatar.groundPlayerShoot;
        WeaponController weapons = avatar.weaponController;
        Frames(2);
        // Loadout 0 starts with the automatic AK: 30 rounds in the magazine and 150 in reserve.
        Gun ak = weapons.equippedGun;
        Assert.Equal(("AK", GunType.AUTO, 30, 150), (ak.gunName, ak.type, ak.curMagazineAmmo, ak.curAmmo));

        // Held fire spends 9 or 10 rounds a second. After 3 more seconds the magazine is empty and
        // a reload is under way with the trigger still held, yet the reserve is untouched. Two
        // seconds after release the counts are 30 and 120, and the text shows magazine/reserve.
        Foot.Hold(shoot.PressShootKey);
        Seconds(1f);
        Assert.InRange(30 - ak.curMagazineAmmo, 9, 10);
        Seconds(3f);
        Assert.Equal((0, 150, false, true), (ak.curMagazineAmmo, ak.curAmmo, weapons.isShooting, weapons.isReloading));
        Foot.Release(shoot.PressShootKey);
        Seconds(2f);
        Assert.Equal((30, 120), (ak.curMagazineAmmo, ak.curAmmo));
        Assert.Equal("30/120", Ui<TMP_Text>(avatar, "Ammo").text);

        // A tap fires exactly one round. A manual reload finishes between 1.9 and 2.1 s and takes
        // only the one missing round from the reserve, giving 30/119.
        Foot.Tap(shoot.PressShootKey);
        Assert.Equal(29, ak.curMagazineAmmo);
        Assert.Equal("29/120", Ui<TMP_Text>(avatar, "Ammo").text);
        Foot.Tap(shoot.PressReloadKey);
        Seconds(1.9f);
        Assert.Equal((29, 120), (ak.curMagazineAmmo, ak.curAmmo));
        Seconds(0.2f);
        Assert.Equal((30, 119), (ak.curMagazineAmmo, ak.curAmmo));
        Assert.Equal("30/119", Ui<TMP_Text>(avatar, "Ammo").text);

        // Spread falls from about 0.1 when firing from the hip to 0.02–0.03 after 1.5 s of aiming.
        // Aiming ends one frame after the release.
        Assert.InRange(ak.curSpreadFactor, 0.09f, 0.1f);
        Foot.Hold(shoot.PressADSKey);
        Seconds(1.5f);
        Assert.True(weapons.isADS);
        Assert.InRange(ak.curSpreadFactor, 0.02f, 0.03f);
        Foot.Release(shoot.PressADSKey);
        Frames(1);
        Assert.False(weapons.isADS);

        // The wall is 1 unit deep with its centre 6 ahead in z, so its near face is at z + 5.5.
        // The impact's Sound must be found at that z.
        Add<BoxCollider>("Wall", null, ("size", new Vector3(20, 10, 1))).transform.position = avatar.transform.position + new Vector3(0, 0, 6);
        float wall = avatar.transform.position.z + 5.5f;
        // The keypad presses switch the equipped gun. The semi-automatic PX9 fires once for a held
        // trigger, from 30 to 29, and exactly one playing impact sound sits on the wall face.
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

        // One tap of the burst gun takes 3 rounds, from 30 to 27, because burstBullet was set to
        // 3.
        Press(KeyCode.Keypad4);
        Frames(1);
        Gun m3 = weapons.equippedGun;
        Assert.Equal(GunType.BURST, m3.type);
        Foot.Tap(shoot.PressShootKey);
        Seconds(1f);
        Assert.Equal(27, m3.curMagazineAmmo);

        // With the sniper, tapping aim toggles: the sniper camera turns on with a field of view of
        // 15 and the scope shown, and a second tap turns it off. A shot right after aiming is
        // refused, leaving 30; 0.5 s later, matching timeToShootAfterADS, it fires.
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

    /// <summary>
    /// Heights above an avatar's origin that the tests aim at: Head 1.7, Top 1.25, Down 0.5.
    /// </summary>
    static readonly Vector3 Head = new Vector3(0, 1.7f, 0), Top = new Vector3(0, 1.25f, 0), Down = new Vector3(0, 0.5f, 0);

    [Fact]
    public void ShotsCostEnemiesHpByHitboxSpareAlliesAndShowFeedbackOnBothSides()
    {
        GroundPlayerSystem me = Foot.Enter(0, Team.BLUE).groundPlayer;
        GroundPlayerShoot shoot = me.groundPlayerShoot;
        // Aim is held for the whole test; the gun test showed aiming lowers spread.
        Foot.Hold(shoot.PressADSKey);
        LoadoutData assault = LoadoutHandler.instance.loadoutList[0];
        Vector3 at = me.transform.position;
        // The enemy stands 6 units along +x and the ally 6 along +z, both facing the host and
        // holding loadout 0's guns.
        GroundPlayerSystem enemy = Foot.Place(Match.SecondPlayer(1, "Vasquez", Team.RED), at + new Vector3(6, 0, 0), at, assault);
        GroundPlayerSystem ally = Foot.Place(Match.SecondPlayer(2, "Hicks", Team.BLUE), at + new Vector3(0, 0, 6), at, assault);
        GameObject hitMarker = Ui<Transform>(me, "HitMarker").gameObject;
        Image cross = Ui<Image>(me, "Crosshair/Line0");
        Slider enemyBar = Ui<Slider>(me, "EnemyBar");
        TMP_Text allyName = Get<TMP_Text>(ally.worldUI, "playerNameAllyText"), enemyName = Get<TMP_Text>(enemy.worldUI, "playerNameEnemyText");

        // Aiming at the ally colours the crosshair green and shows the ally's name. A shot costs
        // the ally nothing and shows no hit marker.
        Foot.Aim(me, ally.transform.position + Top);
        Frames(1);
        Assert.Equal(Color.green, cross.color);
        Assert.True(allyName.gameObject.activeSelf);
        Assert.Equal("Hicks", allyName.text);
        Assert.False(enemyName.gameObject.activeSelf);
        Foot.Tap(shoot.PressShootKey);
        Assert.Equal(100f, ally.CurHp);
        Assert.False(hitMarker.activeSelf);
        Seconds(0.15f);

        // Each height costs a set amount per AK shot: Head 20 (100 to 80), Top 10 (to 70), Down 8
        // (to 62). Every hit shows the hit marker, a red crosshair, the enemy's name and its HP on
        // the enemy bar out of 100.
        foreach (var (box, hp) in new[] { (Head, 80f), (Top, 70f), (Down, 62f) })
        {
            Foot.Aim(me, enemy.transform.position + box);
            Foot.Tap(shoot.PressShootKey);
            Assert.Equal(hp, enemy.CurHp);
            Assert.True(hitMarker.activeSelf);
            Assert.Equal(Color.red, cross.color);
            Assert.True(enemyName.gameObject.activeSelf);
            Assert.Equal("Vasquez", enemyName.text);
            Assert.Equal((hp, 100f), (enemyBar.value, enemyBar.maxValue));
            Seconds(0.15f);
        }

        // The host now faces +z toward the ally, so the enemy firing from +x is on its right. The
        // enemy's shot costs 20, shows the first damage flash, and turns the damage arrow to −90
        // degrees. After 1.2 s of not aiming at the enemy, its name hides again.
        Foot.Aim(me, ally.transform.position + Top);
        Foot.Tap(enemy.groundPlayerShoot.PressShootKey);
        Assert.Equal(80f, me.CurHp);
        Frames(1);
        Assert.Equal((80f, 100f), (Ui<Slider>(me, "Life").value, Ui<Slider>(me, "Life").maxValue));
        Assert.True(Ui<Transform>(me, "DamageTaken0").gameObject.activeSelf);
        Assert.True(Ui<Transform>(me, "DamageArrow").gameObject.activeSelf);
        Assert.Equal(-90f, Mathf.DeltaAngle(0, Ui<Transform>(me, "DamageArrow").eulerAngles.z), 1);
        Seconds(1.2f);
        Assert.False(enemyName.gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void DeathShowsTheKillerCountsTheFragCostsATeamPointAndRespawnsAtFullHpGodModeTakesNone()
    {
        NetworkPlayer host = Foot.Enter(0, Team.BLUE), other = Match.SecondPlayer(1, "Vasquez", Team.RED);
        GroundPlayerSystem me = host.groundPlayer;
        Vector3 at = me.transform.position;
        GroundPlayerSystem enemy = Foot.Place(other, at + new Vector3(6, 0, 0), at, LoadoutHandler.instance.loadoutList[0]);
        GroundPlayerShoot enemyShoot = enemy.groundPlayerShoot;

        // F5 and F6 bracket an enemy shot that must cost nothing, the god mode of the test name.
        // After F6, the enemy's held fire kills the host within 0.6 s.
        Press(KeyCode.F5);
        Foot.Tap(enemyShoot.PressShootKey);
        Assert.Equal(100f, me.CurHp);
        Press(KeyCode.F6);
        Seconds(0.15f);
        Foot.Hold(enemyShoot.PressShootKey);
        Seconds(0.6f);
        Foot.Release(enemyShoot.PressShootKey);
        // The host's avatar is destroyed, and the dead player's camera takes over, aimed within
        // half a degree at a point 1 unit above the killer's origin. Blue drops from 3 to 2
        // points.
        Assert.True(me == null && host.groundPlayer == null);
        DeadPlayer dead = host.deadPlayer;
        Assert.Same(dead.deadCam, host.currentCamera);
        Assert.True(dead.deadCam.gameObject.activeSelf);
        Assert.True(Vector3.Angle(dead.deadCam.transform.forward, enemy.transform.position + Vector3.up - dead.deadCam.transform.position) < 0.5f);
        Assert.Equal((1, 1), (host.playerDeath, other.playerKill));
        Assert.Equal((2, 3), (Match.client.blueTeamPoint, Match.client.redTeamPoint));

        // The respawn comes between 2.7 and 3.1 s after the death. The dead player is destroyed,
        // and the new avatar stands at a blue spawn with full HP and its FPS camera current.
        Seconds(2.7f);
        Assert.True(host.groundPlayer == null);
        Seconds(0.4f);
        me = host.groundPlayer;
        Assert.True(dead == null);
        Assert.Contains(ServerGameManager.blueTeamSpawnList, p => Vector3.Distance(p.transform.position, me.transform.position) < 0.05f);
        Assert.Equal((100f, 100f), (me.CurHp, me.MaxHp));
        Assert.Same(me.fpsCamera, host.currentCamera);

        // Five head shots of 20 each take the enemy from 100 to 0. The kill shows "You Killed
        // Vasquez" (two spaces) on the host's HUD and adds exactly one entry to the global frag
        // feed. It also costs red a point, leaving both teams on 2.
        enemy.transform.position = me.transform.position + new Vector3(6, 0, 0);
        Foot.Hold(me.groundPlayerShoot.PressADSKey);
        Seconds(1f);
        for (int shot = 0; shot < 5; shot++)
        {
            Foot.Aim(me, enemy.transform.position + Head);
            Foot.Tap(me.groundPlayerShoot.PressShootKey);
            Seconds(0.15f);
        }
        Assert.True(other.groundPlayer == null && other.deadPlayer != null);
        Assert.Equal((1, 1), (host.playerKill, other.playerDeath));
        Assert.True(Ui<Transform>(me, "KillFrag").gameObject.activeSelf);
        Assert.Equal("You Killed  Vasquez", Ui<TMP_Text>(me, "KillFrag/KillText").text);
        FragInfoGlobal frag = Assert.Single(Get<GameObject>(host.uiGlobal, "parentInfoFrag").GetComponentsInChildren<FragInfoGlobal>());
        Assert.Equal(("Ripley", "Vasquez"), (frag.infoFragKiller.text, frag.infoFragKilled.text));
        Assert.Equal((2, 2), (Match.client.blueTeamPoint, Match.client.redTeamPoint));
        Assert.Equal(("2", "2"), (Ui<TMP_Text>(me, "BluePoints").text, Ui<TMP_Text>(me, "RedPoints").text));
        NoErrors();
    }
}
