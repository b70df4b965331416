// Jobs 12, 13 and 15: switch weapons, dropped guns, hold to interact, grenades, healing at a terminal.
using System;
using Object = UnityEngine.Object;
using System.Collections.Generic;
using System.Linq;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Ctx = UnityEngine.InputSystem.InputAction.CallbackContext;

/// <summary>What the match's ground-player prefabs carry for gear: HUD (PlayerUi), flash screen, grenade wheel and the four throwables,
/// the interact mask, and a pickup collider on each dropped-gun model. Outfit runs when scene "Game" loads, before any avatar spawns.</summary>
public static class Gear
{
    public const float DroppedHoldTime = 1f;
    public static Throwable frag, fumi, flash, shield;

    static T Part<T>(GameObject parent, string name, params (string, object)[] fields) where T : Component => World.Add<T>(name, parent, fields);
    static List<T> Parts<T>(GameObject parent, string name) where T : Component => Enumerable.Range(0, 3).Select(i => Part<T>(parent, name + i)).ToList();

    /// <summary>Match.Enter with the prefabs outfitted; `edit` runs as the Game scene loads (before the avatar spawns).</summary>
    public static NetworkPlayer Enter(int loadout, Team team, Action edit = null)
    {
        bool done = false;
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name != "Game" || done) return;
            done = true;
            Outfit();
            edit?.Invoke();
        };
        return Match.Enter(loadout, team);
    }

    static void Outfit()
    {
        foreach (GunData data in GunHandler.instance.gunList)
        {
            data.droppedGun.layer = LayerMask.NameToLayer("DroppedGun");
            data.droppedGun.AddComponent<SphereCollider>().radius = 0.5f;
            DroppedGunInteractable pickup = data.droppedGun.AddComponent<DroppedGunInteractable>();
            World.Set(pickup, "outline", World.Obj("Outline", data.droppedGun, false));
            World.Set(pickup, "holdTime", DroppedHoldTime);
        }
        frag = Throwable("frag", 40f, 2f);
        fumi = Throwable("fumi", 0f, 4f);
        flash = Throwable("flash", 0f, 10f);
        shield = Throwable("shield", 0f, 0f);
        shield.gameObject.AddComponent<ForceShieldWall>();
        shield.gameObject.AddComponent<ShieldPortatif>();
        World.Set(shield.GetComponent<ShieldPortatif>(), "soundManager", shield.GetComponent<SoundManager>());
        shield.GetComponent<ShieldPortatif>().shieldDurabilityMax = 50f;
        World.Set(shield.GetComponent<ShieldPortatif>(), "_blueTeam", Color.blue);
        World.Set(shield.GetComponent<ShieldPortatif>(), "_redTeam", Color.red);
        foreach (GroundPlayerSystem prefab in new[] { Match.bluePrefab, Match.redPrefab }) Outfit(prefab);
    }

    static Throwable Throwable(string name, float damage, float radius)
    {
        GameObject go = Arsenal.Prefab(name);
        go.AddComponent<NetworkIdentity>();
        go.AddComponent<SphereCollider>().radius = 0.1f;
        Throwable t = go.AddComponent<Throwable>();
        World.Set(t, "rb", go.AddComponent<Rigidbody>());
        World.Set(t, "soundManager", go.AddComponent<SoundManager>());
        World.Set(t, "fxExplode", Arsenal.Prefab(name + " FX"));
        World.Set(t, "timeExplode", 0.4f);
        World.Set(t, "flashCoefRevertWhiteFade", 2f);
        t.nameThrow = name;
        t.coefForce = 10f;
        t.dammage = damage;
        t.radius = radius;
        return t;
    }

    static void Outfit(GroundPlayerSystem prefab)
    {
        GameObject ui = prefab.localUI, ground = prefab.localUIOnGround;
        World.Set(ui.AddComponent<FlashBangUi>(), "img", Part<Image>(ui, "FlashWhite", ("m_Color", Color.clear)));
        World.Set(ui.GetComponent<FlashBangUi>(), "imgRemaining", Part<Image>(ui, "FlashAfterimage", ("m_Color", Color.clear)));
        World.Set(ui.GetComponent<FlashBangUi>(), "audio", Part<AudioSource>(ui, "FlashAudio", ("clip", new AudioClip())));
        GroundPlayerThrow thrower = prefab.GetComponent<GroundPlayerThrow>();
        GameObject wheel = World.Obj("GrenadeWheel", ground, false);
        GrenadeSelector selector = wheel.AddComponent<GrenadeSelector>();
        foreach (var (field, value) in new (string, object)[] { ("player", thrower), ("maxDistFromCenter", 50f), ("imgSelector", Parts<Image>(wheel, "Sector")),
            ("imgIconSelector", Parts<Image>(wheel, "Icon")), ("txtCurNbThroawbleSlot", Parts<TextMeshProUGUI>(wheel, "Count")), ("curIconBot", Part<Image>(ground, "GrenadeIcon")),
            ("iconGreFrag", new Sprite()), ("iconGreFumi", new Sprite()), ("iconGreFlash", new Sprite()), ("iconShield", new Sprite()),
            ("iconGreFragBot", new Sprite()), ("iconGreFumiBot", new Sprite()), ("iconGreFlashBot", new Sprite()), ("iconShieldBot", new Sprite()) })
            World.Set(selector, field, value);
        World.Set(thrower, "uiSelector", wheel);
        World.Set(thrower, "lstTypeThrow", new List<GameObject> { frag.gameObject, fumi.gameObject, flash.gameObject, shield.gameObject });
        World.Set(prefab.GetComponent<GroundPlayerInteract>(), "interactMask", (LayerMask)LayerMask.GetMask("Interactable", "DroppedGun"));
        GameObject hud = World.Obj("Hud", ground, false);
        PlayerUi playerUi = hud.AddComponent<PlayerUi>();
        foreach (var (field, value) in new (string, object)[] { ("soundManager", prefab.soundManager), ("playerStaminaBar", Part<Slider>(hud, "Stamina")),
            ("playerLifeBar", Part<Slider>(hud, "Life")), ("iconCurWeapon", Part<Image>(hud, "WeaponIcon")), ("txtAmoCurWeapon", Part<TextMeshProUGUI>(hud, "Ammo")),
            ("txtGrenadeSlot1", Part<TextMeshProUGUI>(hud, "Grenades")), ("groundPlayerSystem", prefab), ("groundPlayerShoot", prefab.groundPlayerShoot),
            ("weaponController", prefab.weaponController), ("groundPlayerMovement", prefab.GetComponent<GroundPlayerMovement>()), ("playerThrow", thrower),
            ("playerStuff", prefab.GetComponent<GroundPlayerStuff>()), ("mainWeaponSelector", World.Obj("PrimarySlot", hud).transform),
            ("secondaryWeaponSelector", World.Obj("SecondarySlot", hud).transform), ("iconSelector", World.Obj("SlotSelector", hud).transform) })
            World.Set(playerUi, field, value);
        World.Get<Transform>(playerUi, "mainWeaponSelector").localPosition = new Vector3(-100, 0, 0);
        World.Get<Transform>(playerUi, "secondaryWeaponSelector").localPosition = new Vector3(100, 0, 0);
        World.Get<Transform>(playerUi, "iconSelector").localPosition = new Vector3(-100, 0, 0);
        hud.SetActive(true);
    }

    /// <summary>A button press as PlayerInput hands it to an inspector handler: started and performed now, canceled on Release.</summary>
    public static void Hold(Action<Ctx> handler, object value = null) { handler(new Ctx(InputActionPhase.Started, value ?? 1f)); handler(new Ctx(InputActionPhase.Performed, value ?? 1f)); }
    public static void Release(Action<Ctx> handler) => handler(new Ctx(InputActionPhase.Canceled, 0f));
    public static void Tap(Action<Ctx> handler, object value = null) { Hold(handler, value); Release(handler); World.Frames(1); }
}

public class GearTests : World
{
    static void NoErrors()
    {
        string[] errors = Debug.logs.Where(l => l.StartsWith("Error") || l.StartsWith("Exception")).ToArray();
        Assert.True(errors.Length == 0, string.Join("\n", errors));
    }

    [Fact]
    public void WeaponKeysScrollAndSwitchEquipTheOtherGunAndTheHudSlotFollows()
    {
        GroundPlayerSystem avatar = Gear.Enter(0, Team.BLUE).groundPlayer;
        GroundPlayerStuff stuff = avatar.GetComponent<GroundPlayerStuff>();
        PlayerUi hud = avatar.GetComponentInChildren<PlayerUi>();
        Transform slot = Get<Transform>(hud, "iconSelector"), primary = Get<Transform>(hud, "mainWeaponSelector"), secondary = Get<Transform>(hud, "secondaryWeaponSelector");
        Assert.Equal("AK", avatar.weaponController.equippedGun.gunName);

        Gear.Tap(stuff.PressSecondaryWeaponKey);
        Assert.Same(stuff.secondaryWeapon, avatar.weaponController.equippedGun);
        Assert.Equal(secondary.position, slot.position);

        Gear.Tap(stuff.PressSecondaryWeaponKey);
        Assert.Same(stuff.secondaryWeapon, avatar.weaponController.equippedGun);
        Assert.Equal(secondary.position, slot.position);

        Gear.Tap(stuff.PressSwitchWeaponKey);
        Assert.Same(stuff.primaryWeapon, avatar.weaponController.equippedGun);
        Assert.Equal(primary.position, slot.position);

        Gear.Tap(stuff.PressSwitchWeaponScroll, -120f);
        Assert.Same(stuff.secondaryWeapon, avatar.weaponController.equippedGun);
        Assert.Equal(secondary.position, slot.position);
        Gear.Tap(stuff.PressSwitchWeaponScroll, 120f);
        Assert.Same(stuff.primaryWeapon, avatar.weaponController.equippedGun);
        Assert.Equal(primary.position, slot.position);

        Gear.Tap(stuff.PressPrimaryWeaponKey);
        Assert.Same(stuff.primaryWeapon, avatar.weaponController.equippedGun);
        Assert.Equal(primary.position, slot.position);
        NoErrors();
    }

    /// <summary>Moves the mouse as the Input System feeds PlayerOnGround (0.1 degree a unit): `yaw` right, `pitch` up, over one frame.</summary>
    static void Look(GroundPlayerSystem avatar, float yaw, float pitch)
    {
        avatar.controls.PlayerOnGround.MouseX.Set(yaw * 10);
        avatar.controls.PlayerOnGround.MouseY.Set(pitch * 10);
        Frames(1);
        avatar.controls.PlayerOnGround.MouseX.Set(0f);
        avatar.controls.PlayerOnGround.MouseY.Set(0f);
    }

    [Fact]
    public void DeadAvatarDropsItsGunHoldingInteractSwapsItAndUntakenGunsExpire()
    {
        GroundPlayerSystem avatar = Gear.Enter(0, Team.BLUE).groundPlayer;
        GroundPlayerInteract interact = avatar.GetComponent<GroundPlayerInteract>();
        GroundPlayerStuff stuff = avatar.GetComponent<GroundPlayerStuff>();
        TMP_Text prompt = Get<TextMeshProUGUI>(avatar.localUI.GetComponentInChildren<GroundInteractUi>(), "text");
        Gun ak = avatar.weaponController.equippedGun;
        GroundPlayerSystem enemy = Match.SecondPlayer(1, "Vasquez", Team.RED).groundPlayer;
        Gun vector = GunHandler.instance.CloneGun(GunHandler.instance.gunList[4].gun);
        enemy.weaponController.ChangeEquippedGun(vector);
        enemy.transform.position = avatar.transform.position + new Vector3(0, 0, 0.8f);
        Frames(1);
        Assert.False(prompt.enabled);

        Vector3 spot = enemy.transform.position;
        enemy.TakeDamage(150f, spot);
        Frames(1);
        DroppedGun dropped = Assert.Single(Object.FindObjectsOfType<DroppedGun>());
        Assert.Same(vector, dropped.gun);
        Assert.Equal(spot, dropped.transform.position);
        Look(avatar, 0, -60);
        Assert.True(prompt.enabled);

        Gear.Hold(interact.DoInteract);
        Seconds(Gear.DroppedHoldTime - 0.2f);
        Assert.Same(ak, avatar.weaponController.equippedGun);
        Seconds(0.3f);
        Assert.Same(vector, avatar.weaponController.equippedGun);
        Assert.Same(vector, stuff.primaryWeapon);
        Assert.True(dropped == null);
        DroppedGun old = Assert.Single(Object.FindObjectsOfType<DroppedGun>());
        Assert.Same(ak, old.gun);
        Assert.Equal(spot, old.transform.position);
        Gear.Release(interact.DoInteract);

        Gear.Tap(stuff.PressSecondaryWeaponKey);
        Gun px9 = stuff.secondaryWeapon;
        Gear.Hold(interact.DoInteract);
        Seconds(Gear.DroppedHoldTime + 0.1f);
        Gear.Release(interact.DoInteract);
        Assert.Equal((vector, ak, ak), (stuff.primaryWeapon, stuff.secondaryWeapon, avatar.weaponController.equippedGun));
        DroppedGun last = Assert.Single(Object.FindObjectsOfType<DroppedGun>());
        Assert.Same(px9, last.gun);

        EngineLoop.Run(10.1f, 0.25f);
        Assert.True(last == null);
        NoErrors();
    }

    [Fact]
    public void HoldingInteractAtATerminalFillsTheBarHealsUpToMaxHpThenWaitsItsCooldown()
    {
        GroundPlayerSystem avatar = Gear.Enter(0, Team.BLUE).groundPlayer;
        GroundPlayerInteract interact = avatar.GetComponent<GroundPlayerInteract>();
        GroundInteractUi ui = avatar.localUI.GetComponentInChildren<GroundInteractUi>();
        TMP_Text prompt = Get<TextMeshProUGUI>(ui, "text");
        Image bar = Get<Image>(ui, "curInteractImg");
        GameObject terminalGo = Obj("HealingTerminal", null, false);
        terminalGo.layer = LayerMask.NameToLayer("Interactable");
        terminalGo.AddComponent<BoxCollider>().size = new Vector3(1, 1, 0.2f);
        HealingTerminal terminal = terminalGo.AddComponent<HealingTerminal>();
        GameObject outline = Obj("Outline", terminalGo, false);
        Set(terminal, "visu", outline);
        Set(terminal, "healPower", 30f);
        terminalGo.transform.position = avatar.fpsCamera.transform.position + avatar.transform.forward;
        terminalGo.SetActive(true);
        avatar.TakeDamage(50f, Vector3.zero);
        Frames(1);
        Assert.True(prompt.enabled);
        Assert.True(outline.activeSelf);
        Assert.False(bar.gameObject.activeSelf);

        Gear.Hold(interact.DoInteract);
        Seconds(0.25f);
        Assert.True(bar.gameObject.activeSelf);
        Assert.InRange(bar.rectTransform.rect.width, 30f, 70f);
        Gear.Release(interact.DoInteract);
        Seconds(0.5f);
        Assert.False(bar.gameObject.activeSelf);
        Assert.Equal(50f, avatar.CurHp);

        Gear.Hold(interact.DoInteract);
        Seconds(0.6f);
        Gear.Release(interact.DoInteract);
        Assert.Equal(80f, avatar.CurHp);
        Assert.False(prompt.enabled);
        Gear.Hold(interact.DoInteract);
        Seconds(0.6f);
        Gear.Release(interact.DoInteract);
        Assert.Equal(80f, avatar.CurHp);

        EngineLoop.Run(19.5f, 0.25f);
        Frames(1);
        Assert.True(prompt.enabled);
        Gear.Hold(interact.DoInteract);
        Seconds(0.6f);
        Gear.Release(interact.DoInteract);
        Assert.Equal(100f, avatar.CurHp);

        Look(avatar, 180, 0);
        Assert.False(prompt.enabled);
        Assert.False(outline.activeSelf);
        NoErrors();
    }

    /// <summary>Holds the wheel key, moves the mouse to `mouse` (pixels from the screen centre) and lets go.</summary>
    static void Pick(GroundPlayerThrow thrower, float x, float y)
    {
        Gear.Hold(thrower.SelectGrenadeToLaunch);
        Input.mousePosition = new Vector3(Screen.width / 2f + x, Screen.height / 2f + y);
        Frames(1);
        Gear.Release(thrower.SelectGrenadeToLaunch);
    }

    static string[] Slots(GroundPlayerThrow thrower) => thrower.tLstSlotThrowable.Select(s => s.throwablesName + " " + s.nbCurThrowable).ToArray();

    [Fact]
    public void GrenadeWheelPicksAnOwnedSlotAndReleasingThrowsOneFromIt()
    {
        GroundPlayerSystem avatar = Gear.Enter(0, Team.BLUE, () => LoadoutHandler.instance.loadoutList[0].ChangeGrenade2("frag")).groundPlayer;
        GroundPlayerThrow thrower = avatar.GetComponent<GroundPlayerThrow>();
        GrenadeSelector wheel = avatar.localUI.GetComponentInChildren<GrenadeSelector>(true);
        Assert.Equal(new[] { "frag 2", "flash 1" }, Slots(thrower));

        Gear.Hold(thrower.SelectGrenadeToLaunch);
        Assert.True(wheel.gameObject.activeSelf);
        Assert.Equal(new[] { "X2", "X1" }, Get<List<TextMeshProUGUI>>(wheel, "txtCurNbThroawbleSlot").Take(2).Select(t => t.text));
        Assert.False(avatar.controls.PlayerOnGround.MouseX.enabled);
        Input.mousePosition = new Vector3(Screen.width / 2f + 300, Screen.height / 2f);
        Frames(1);
        Assert.Equal(1, wheel.visualSelectedSlot);
        Gear.Release(thrower.SelectGrenadeToLaunch);
        Assert.False(wheel.gameObject.activeSelf);
        Assert.True(avatar.controls.PlayerOnGround.MouseX.enabled);
        Assert.Equal(1, thrower.GetSelectedSlot());

        Gear.Tap(thrower.LaunchThrowableLocal);
        Assert.Equal("flash(Clone)", Assert.Single(Object.FindObjectsOfType<Throwable>()).name);
        Assert.Equal(new[] { "frag 2", "flash 0" }, Slots(thrower));
        Gear.Tap(thrower.LaunchThrowableLocal);
        Assert.Single(Object.FindObjectsOfType<Throwable>());

        Pick(thrower, 0, -300);
        Assert.Equal(1, thrower.GetSelectedSlot());
        Pick(thrower, -300, 0);
        Gear.Tap(thrower.LaunchThrowableLocal);
        Assert.Equal(new[] { "frag 1", "flash 0" }, Slots(thrower));
        Assert.Equal(2, Object.FindObjectsOfType<Throwable>().Length);
        Seconds(0.5f);
        NoErrors();
    }

    [Fact]
    public void FragDamagesInItsRadiusSmokeLeavesItsCloudAndFlashBlindsThePlayersItReaches()
    {
        GroundPlayerSystem avatar = Gear.Enter(0, Team.BLUE).groundPlayer;
        GroundPlayerThrow thrower = avatar.GetComponent<GroundPlayerThrow>();
        GroundPlayerSystem enemy = Match.SecondPlayer(1, "Vasquez", Team.RED).groundPlayer;
        enemy.GetComponent<Rigidbody>().isKinematic = true;
        enemy.transform.position = avatar.transform.position + new Vector3(1, 0, 4);
        enemy.localUI.SetActive(true);

        Pick(thrower, -300, 0);
        Gear.Tap(thrower.LaunchThrowableLocal);
        Throwable frag = Object.FindObjectOfType<Throwable>();
        Seconds(0.3f);
        Assert.Equal((100f, 100f), (avatar.CurHp, enemy.CurHp));
        Seconds(0.2f);
        Assert.True(frag == null);
        Assert.NotNull(GameObject.Find("frag FX(Clone)"));
        Assert.Equal((100f, 60f), (avatar.CurHp, enemy.CurHp));

        Pick(thrower, 300, 0);
        Gear.Tap(thrower.LaunchThrowableLocal);
        Seconds(0.6f);
        Assert.NotNull(GameObject.Find("fumi FX(Clone)"));
        Assert.Equal(60f, enemy.CurHp);

        Pick(thrower, 0, -300);
        Gear.Tap(thrower.LaunchThrowableLocal);
        Seconds(0.6f);
        foreach (GroundPlayerSystem player in new[] { avatar, enemy })
        {
            FlashBangUi screen = player.localUI.GetComponent<FlashBangUi>();
            Assert.Equal(Color.white, Get<Image>(screen, "img").color);
            Assert.True(Get<AudioSource>(screen, "audio").isPlaying);
        }
        Seconds(1.2f);
        Assert.Equal(Color.clear, Get<Image>(avatar.localUI.GetComponent<FlashBangUi>(), "img").color);
        NoErrors();
    }
}
