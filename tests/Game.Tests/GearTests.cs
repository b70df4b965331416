// Switch weapons, dropped guns, hold to interact, grenades, healing at a terminal.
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
using static World;

/// <summary>What the match's ground-player prefabs carry for gear, beside Foot's: flash screen, grenade wheel and the four throwables,
/// the interact mask, and a pickup collider on each dropped-gun model. Outfit runs when scene "Game" loads, before any avatar spawns.</summary>
public static class Gear
{
    /// <summary>
    /// One hold time sets the pickup hold on every dropped gun, and the tests wait around it.
    /// </summary>
    public const float DroppedHoldTime = 1f;

    /// <summary>
    /// Three children named name0 to name2, one per wheel sector.
    /// </summary>
    static List<T> Parts<T>(GameObject parent, string name) where T : Component => Enumerable.Range(0, 3).Select(i => Part<T>(parent, name + i)).ToList();
    /// <summary>
    /// Sets each named field through World.Set.
    /// </summary>
    static void Fill(object c, params (string field, object value)[] fields) { foreach (var (field, value) in fields) World.Set(c, field, value); }

    /// <summary>Foot.Enter with the prefabs also outfitted for gear; `edit` runs as the Game scene loads (before the avatar spawns).</summary>
    public static NetworkPlayer Enter(int loadout, Team team, Action edit = null)
    {
        // The done flag makes the handler outfit only the first "Game" load; the handler stays
        // subscribed but returns early after that.
        bool done = false;
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name != "Game" || done) return;
            done = true;
            // Runs inside the scene load, before Foot.Enter spawns the avatar, so spawned avatars
            // carry the gear.
            Outfit();
            edit?.Invoke();
        };
        return Foot.Enter(loadout, team);
    }

    static void Outfit()
    {
        foreach (GunData data in GunHandler.instance.gunList)
        {
            data.droppedGun.layer = LayerMask.NameToLayer("DroppedGun");
            // The collider lets the interact ray hit a dropped gun, and the hold time sets how
            // long interact must be held to take it.
            data.droppedGun.AddComponent<SphereCollider>().radius = 0.5f;
            Fill(data.droppedGun.AddComponent<DroppedGunInteractable>(), ("outline", World.Obj("Outline", data.droppedGun, false)), ("holdTime", DroppedHoldTime));
        }
        // Each throwable is given as name, damage, radius: the frag deals 40 within 2 units, and
        // the flash reaches 10 units.
        List<GameObject> throwables = new[] { ("frag", 40f, 2f), ("fumi", 0f, 4f), ("flash", 0f, 10f), ("shield", 0f, 0f) }.Select(t => Throwable(t.Item1, t.Item2, t.Item3)).ToList();
        foreach (GroundPlayerSystem prefab in new[] { Match.bluePrefab, Match.redPrefab }) Outfit(prefab, throwables);
    }

    /// <summary>A throwable prefab; the shield's wall stands where it is thrown (nothing solves collisions here), facing the thrower once turned as thrown.</summary>
    static GameObject Throwable(string name, float damage, float radius)
    {
        GameObject go = Arsenal.Prefab(name);
        go.AddComponent<NetworkIdentity>();
        SoundManager sounds = go.AddComponent<SoundManager>();
        Rigidbody rb = go.AddComponent<Rigidbody>();
        Fill(go.AddComponent<Throwable>(), ("rb", rb), ("soundManager", sounds), ("fxExplode", Arsenal.Prefab(name + " FX")), ("timeExplode", 0.4f),
            ("flashCoefRevertWhiteFade", 2f), ("nameThrow", name), ("coefForce", 10f), ("dammage", damage), ("radius", radius));
        if (name != "shield")
        {
            go.AddComponent<SphereCollider>().radius = 0.1f;
            return go;
        }
        // A kinematic body keeps the shield where it lands, and the thin 0.1 × 2 × 2 box is the
        // wall that stops shots.
        rb.isKinematic = true;
        go.AddComponent<BoxCollider>().size = new Vector3(0.1f, 2, 2);
        go.AddComponent<ForceShieldWall>();
        Fill(go.AddComponent<ShieldPortatif>(), ("soundManager", sounds), ("_blueTeam", Color.blue), ("_redTeam", Color.red), ("shieldDurabilityMax", 50f));
        return go;
    }

    static void Outfit(GroundPlayerSystem prefab, List<GameObject> throwables)
    {
        GameObject ui = prefab.localUI, ground = prefab.localUIOnGround;
        // Flash images start clear and the audio has a clip, so the flash test can read a white
        // screen and isPlaying.
        Fill(ui.AddComponent<FlashBangUi>(), ("img", Part<Image>(ui, "FlashWhite", ("m_Color", Color.clear))),
            ("imgRemaining", Part<Image>(ui, "FlashAfterimage", ("m_Color", Color.clear))), ("audio", Part<AudioSource>(ui, "FlashAudio", ("clip", new AudioClip()))));
        GroundPlayerThrow thrower = prefab.GetComponent<GroundPlayerThrow>();
        GameObject wheel = World.Obj("GrenadeWheel", ground, false);
        // The wheel starts inactive; picks at 300 px lie far beyond maxDistFromCenter 50.
        Fill(wheel.AddComponent<GrenadeSelector>(), ("player", thrower), ("maxDistFromCenter", 50f), ("imgSelector", Parts<Image>(wheel, "Sector")),
            ("imgIconSelector", Parts<Image>(wheel, "Icon")), ("txtCurNbThroawbleSlot", Parts<TextMeshProUGUI>(wheel, "Count")), ("curIconBot", Part<Image>(ground, "GrenadeIcon")),
            ("iconGreFrag", new Sprite()), ("iconGreFumi", new Sprite()), ("iconGreFlash", new Sprite()), ("iconShield", new Sprite()),
            ("iconGreFragBot", new Sprite()), ("iconGreFumiBot", new Sprite()), ("iconGreFlashBot", new Sprite()), ("iconShieldBot", new Sprite()));
        Fill(thrower, ("uiSelector", wheel), ("lstTypeThrow", throwables));
        // The mask covers both layers, so one interact ray finds terminals and dropped guns.
        World.Set(prefab.GetComponent<GroundPlayerInteract>(), "interactMask", (LayerMask)LayerMask.GetMask("Interactable", "DroppedGun"));
    }
}

public class GearTests : World
{
    [Fact]
    public void WeaponKeysScrollAndSwitchEquipTheOtherGunAndTheHudSlotFollows()
    {
        GroundPlayerSystem avatar = Gear.Enter(0, Team.BLUE).groundPlayer;
        GroundPlayerStuff stuff = avatar.GetComponent<GroundPlayerStuff>();
        PlayerUi hud = avatar.GetComponentInChildren<PlayerUi>();
        Transform slot = Get<Transform>(hud, "iconSelector"), primary = Get<Transform>(hud, "mainWeaponSelector"), secondary = Get<Transform>(hud, "secondaryWeaponSelector");
        // The two HUD slots are placed apart, so the selector's position shows which weapon it
        // marks.
        primary.localPosition = new Vector3(-100, 0, 0);
        secondary.localPosition = new Vector3(100, 0, 0);
        void InHand(Gun gun, Transform hudSlot)
        {
            Assert.Same(gun, avatar.weaponController.equippedGun);
            Assert.Equal(hudSlot.position, slot.position);
        }
        // A scroll notch goes through Started and Performed, then release, and a frame is run.
        void Scroll(float notch)
        {
            stuff.PressSwitchWeaponScroll(new Ctx(InputActionPhase.Started, notch));
            stuff.PressSwitchWeaponScroll(new Ctx(InputActionPhase.Performed, notch));
            Foot.Release(stuff.PressSwitchWeaponScroll);
            Frames(1);
        }
        Assert.Equal("AK", avatar.weaponController.equippedGun.gunName);

        Foot.Tap(stuff.PressSecondaryWeaponKey);
        InHand(stuff.secondaryWeapon, secondary);
        // Pressing the secondary key again keeps the secondary in hand; it does not toggle back.
        Foot.Tap(stuff.PressSecondaryWeaponKey);
        InHand(stuff.secondaryWeapon, secondary);
        Foot.Tap(stuff.PressSwitchWeaponKey);
        InHand(stuff.primaryWeapon, primary);
        // A negative notch selects the secondary, a positive one the primary.
        Scroll(-120f);
        InHand(stuff.secondaryWeapon, secondary);
        Scroll(120f);
        InHand(stuff.primaryWeapon, primary);
        Foot.Tap(stuff.PressPrimaryWeaponKey);
        InHand(stuff.primaryWeapon, primary);
        NoErrors();
    }

    [Fact]
    public void DeadAvatarDropsItsGunHoldingInteractSwapsItAndUntakenGunsExpire()
    {
        GroundPlayerSystem avatar = Gear.Enter(0, Team.BLUE).groundPlayer;
        GroundPlayerInteract interact = avatar.GetComponent<GroundPlayerInteract>();
        GroundPlayerStuff stuff = avatar.GetComponent<GroundPlayerStuff>();
        TMP_Text prompt = Get<TextMeshProUGUI>(avatar.localUI.GetComponentInChildren<GroundInteractUi>(), "text");
        Gun ak = avatar.weaponController.equippedGun;
        Vector3 at = avatar.transform.position, spot = at + new Vector3(0, 0, 0.8f);
        // The enemy stands 0.8 units ahead, facing the avatar, with loadout 2.
        GroundPlayerSystem enemy = Foot.Place(Match.SecondPlayer(1, "Vasquez", Team.RED), spot, at, LoadoutHandler.instance.loadoutList[2]);
        Gun vector = enemy.weaponController.equippedGun;
        Assert.False(prompt.enabled);

        // 150 damage kills it, and it drops its gun at its own spot.
        enemy.TakeDamage(150f, spot);
        Frames(1);
        DroppedGun dropped = Assert.Single(Object.FindObjectsOfType<DroppedGun>());
        Assert.Same(vector, dropped.gun);
        Assert.Equal(spot, dropped.transform.position);
        // Looking 60° down points the interact ray at the dropped gun, which brings up the prompt.
        Foot.Look(avatar, 0, -60);
        Assert.True(prompt.enabled);

        Foot.Hold(interact.DoInteract);
        // 0.2 s short of the hold time the AK is still in hand; 0.1 s past it the swap has
        // happened.
        Seconds(Gear.DroppedHoldTime - 0.2f);
        Assert.Same(ak, avatar.weaponController.equippedGun);
        Seconds(0.3f);
        Assert.Same(vector, avatar.weaponController.equippedGun);
        Assert.Same(vector, stuff.primaryWeapon);
        Assert.True(dropped == null);
        DroppedGun old = Assert.Single(Object.FindObjectsOfType<DroppedGun>());
        Assert.Same(ak, old.gun);
        // The swap drops the AK where the taken gun lay.
        Assert.Equal(spot, old.transform.position);
        Foot.Release(interact.DoInteract);

        Foot.Tap(stuff.PressSecondaryWeaponKey);
        Gun px9 = stuff.secondaryWeapon;
        Foot.Hold(interact.DoInteract);
        Seconds(Gear.DroppedHoldTime + 0.1f);
        Foot.Release(interact.DoInteract);
        // Swapping while holding the secondary replaces the secondary: the AK takes its slot and
        // the px9 is dropped.
        Assert.Equal((vector, ak, ak), (stuff.primaryWeapon, stuff.secondaryWeapon, avatar.weaponController.equippedGun));
        DroppedGun last = Assert.Single(Object.FindObjectsOfType<DroppedGun>());
        Assert.Same(px9, last.gun);

        // No one takes the px9, so it expires within 10.1 s.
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
        // The terminal is inactive while being set up, then placed one unit in front of the
        // camera, on the Interactable layer the mask reaches.
        terminalGo.transform.position = avatar.fpsCamera.transform.position + avatar.transform.forward;
        terminalGo.SetActive(true);
        // The avatar drops to 50 HP, so one heal of 30 gives 80.
        avatar.TakeDamage(50f, Vector3.zero);
        Frames(1);
        Assert.True(prompt.enabled);
        Assert.True(outline.activeSelf);
        Assert.False(bar.gameObject.activeSelf);

        Foot.Hold(interact.DoInteract);
        Seconds(0.25f);
        Assert.True(bar.gameObject.activeSelf);
        // After 0.25 s the bar is partly filled, between 30 and 70 wide.
        Assert.InRange(bar.rectTransform.rect.width, 30f, 70f);
        Foot.Release(interact.DoInteract);
        Seconds(0.5f);
        Assert.False(bar.gameObject.activeSelf);
        // Letting go early hides the bar and gives no heal.
        Assert.Equal(50f, avatar.CurHp);

        Foot.Hold(interact.DoInteract);
        Seconds(0.6f);
        Foot.Release(interact.DoInteract);
        // A full 0.6 s hold heals 30; the prompt then hides while the terminal cools down.
        Assert.Equal(80f, avatar.CurHp);
        Assert.False(prompt.enabled);
        Foot.Hold(interact.DoInteract);
        Seconds(0.6f);
        Foot.Release(interact.DoInteract);
        // Holding during the cooldown heals nothing.
        Assert.Equal(80f, avatar.CurHp);

        EngineLoop.Run(19.5f, 0.25f);
        Frames(1);
        Assert.True(prompt.enabled);
        Foot.Hold(interact.DoInteract);
        Seconds(0.6f);
        Foot.Release(interact.DoInteract);
        // After the cooldown the prompt is back, and 80 + 30 is capped at 100.
        Assert.Equal(100f, avatar.CurHp);

        Foot.Look(avatar, 180, 0);
        // Turning away hides both the prompt and the terminal's outline.
        Assert.False(prompt.enabled);
        Assert.False(outline.activeSelf);
        NoErrors();
    }

    /// <summary>Holds the wheel key, moves the mouse to (x, y) pixels from the screen centre and lets go.</summary>
    static void Pick(GroundPlayerThrow thrower, float x, float y)
    {
        Foot.Hold(thrower.SelectGrenadeToLaunch);
        Input.mousePosition = new Vector3(Screen.width / 2f + x, Screen.height / 2f + y);
        Frames(1);
        Foot.Release(thrower.SelectGrenadeToLaunch);
    }

    /// <summary>
    /// Each slot as "name count", for example "frag 2".
    /// </summary>
    static string[] Slots(GroundPlayerThrow thrower) => thrower.tLstSlotThrowable.Select(s => s.throwablesName + " " + s.nbCurThrowable).ToArray();

    [Fact]
    public void GrenadeWheelPicksAnOwnedSlotAndReleasingThrowsOneFromIt()
    {
        // The edit changes loadout 0's second grenade to frag before the avatar spawns, giving the
        // slots frag 2 and flash 1.
        GroundPlayerSystem avatar = Gear.Enter(0, Team.BLUE, () => LoadoutHandler.instance.loadoutList[0].ChangeGrenade2("frag")).groundPlayer;
        GroundPlayerThrow thrower = avatar.GetComponent<GroundPlayerThrow>();
        GrenadeSelector wheel = avatar.localUI.GetComponentInChildren<GrenadeSelector>(true);
        Assert.Equal(new[] { "frag 2", "flash 1" }, Slots(thrower));

        Foot.Hold(thrower.SelectGrenadeToLaunch);
        Assert.True(wheel.gameObject.activeSelf);
        // The wheel shows counts as "X2" and "X1".
        Assert.Equal(new[] { "X2", "X1" }, Get<List<TextMeshProUGUI>>(wheel, "txtCurNbThroawbleSlot").Take(2).Select(t => t.text));
        Assert.False(avatar.controls.PlayerOnGround.MouseX.enabled);
        Input.mousePosition = new Vector3(Screen.width / 2f + 300, Screen.height / 2f);
        Frames(1);
        // 300 px to the right selects slot 1.
        Assert.Equal(1, wheel.visualSelectedSlot);
        Foot.Release(thrower.SelectGrenadeToLaunch);
        Assert.False(wheel.gameObject.activeSelf);
        Assert.True(avatar.controls.PlayerOnGround.MouseX.enabled);
        Assert.Equal(1, thrower.GetSelectedSlot());

        Animator body = avatar.tpsGO.GetComponent<Animator>();
        UnityEngine.Animations.Rigging.TwoBoneIKConstraint hand = avatar.tpsGO.GetComponent<CharacterIK>().rightHandIK;
        Assert.False(body.IsTriggerSet("Throw"));
        Foot.Tap(thrower.LaunchThrowableLocal);
        Assert.Equal("flash(Clone)", Assert.Single(Object.FindObjectsOfType<Throwable>()).name);
        Assert.True(body.IsTriggerSet("Throw"));
        Assert.Equal(0f, hand.weight);
        Assert.Equal(new[] { "frag 2", "flash 0" }, Slots(thrower));
        // The flash slot is now empty, so this throw spawns nothing new.
        Foot.Tap(thrower.LaunchThrowableLocal);
        Assert.Single(Object.FindObjectsOfType<Throwable>());

        Pick(thrower, 0, -300);
        // A downward pick leaves slot 1 selected; the left pick then selects the frag.
        Assert.Equal(1, thrower.GetSelectedSlot());
        Pick(thrower, -300, 0);
        Foot.Tap(thrower.LaunchThrowableLocal);
        Assert.Equal(new[] { "frag 1", "flash 0" }, Slots(thrower));
        // After one frag is thrown, the HUD's Grenades text shows the 1 left.
        Assert.Equal("1", avatar.GetComponentsInChildren<TextMeshProUGUI>(true).First(t => t.name == "Grenades").text);
        Assert.Equal(2, Object.FindObjectsOfType<Throwable>().Length);
        Seconds(0.75f);
        Assert.Equal(1f, hand.weight);

        LoadoutHandler.instance.selectedLoadout = null; // a client with no loadout picked starts the other avatars
        Assert.Empty(Match.SecondPlayer(1, "Vasquez", Team.RED).groundPlayer.GetComponent<GroundPlayerThrow>().tLstSlotThrowable);
        NoErrors();
    }

    [Fact]
    public void FragDamagesInItsRadiusSmokeLeavesItsCloudAndFlashBlindsThePlayersItReaches()
    {
        GroundPlayerSystem avatar = Gear.Enter(0, Team.BLUE).groundPlayer;
        GroundPlayerThrow thrower = avatar.GetComponent<GroundPlayerThrow>();
        Vector3 at = avatar.transform.position;
        // The enemy stands about 4.1 units away, at (1, 0, 4) from the thrower.
        GroundPlayerSystem enemy = Foot.Place(Match.SecondPlayer(1, "Vasquez", Team.RED), at + new Vector3(1, 0, 4), at, LoadoutHandler.instance.loadoutList[0]);
        enemy.localUI.SetActive(true); // as its own client shows it

        Pick(thrower, -300, 0);
        Foot.Tap(thrower.LaunchThrowableLocal);
        Throwable frag = Object.FindObjectOfType<Throwable>();
        Seconds(0.3f);
        // At 0.3 s nobody is hurt yet; by 0.5 s the frag has exploded and the enemy has lost its
        // 40.
        Assert.Equal((100f, 100f), (avatar.CurHp, enemy.CurHp));
        Seconds(0.2f);
        Assert.True(frag == null);
        Assert.NotNull(GameObject.Find("frag FX(Clone)"));
        Assert.Equal((100f, 60f), (avatar.CurHp, enemy.CurHp));

        Pick(thrower, 300, 0);
        Foot.Tap(thrower.LaunchThrowableLocal);
        Seconds(0.6f);
        Assert.NotNull(GameObject.Find("fumi FX(Clone)"));
        // The smoke leaves its FX and deals no damage.
        Assert.Equal(60f, enemy.CurHp);

        Pick(thrower, 0, -300);
        Foot.Tap(thrower.LaunchThrowableLocal);
        Seconds(0.6f);
        foreach (GroundPlayerSystem player in new[] { avatar, enemy })
        {
            FlashBangUi screen = player.localUI.GetComponent<FlashBangUi>();
            // Both players are within the flash's 10 units, so both screens turn white and play
            // the flash sound.
            Assert.Equal(Color.white, Get<Image>(screen, "img").color);
            Assert.True(Get<AudioSource>(screen, "audio").isPlaying);
        }
        Seconds(1.2f);
        FlashBangUi mine = avatar.localUI.GetComponent<FlashBangUi>();
        Assert.Equal(Color.clear, Get<Image>(mine, "img").color);
        Sprite capture = Get<Image>(mine, "imgRemaining").sprite;
        Texture2D pixels = capture.texture;
        // Fading again replaces the after-image sprite and destroys both the old sprite and its
        // texture; Unity's == reports them as null.
        mine.FadeBang(2f);
        Frames(1);
        Assert.True(capture == null && pixels == null && Get<Image>(mine, "imgRemaining").sprite != null);
        NoErrors();
    }

    [Fact]
    public void ShieldStandsInTheThrowersColourStopsShotsUntilSpentThenDissolves()
    {
        GroundPlayerSystem me = Gear.Enter(1, Team.BLUE).groundPlayer;
        GroundPlayerShoot shoot = me.groundPlayerShoot;
        // Aiming down sights is held for the whole test; 1.5 s lets the aim settle on the enemy's
        // chest.
        Foot.Hold(shoot.PressADSKey);
        Vector3 at = me.transform.position;
        GroundPlayerSystem enemy = Foot.Place(Match.SecondPlayer(1, "Vasquez", Team.RED), at + new Vector3(0, 0, 6), at, LoadoutHandler.instance.loadoutList[0]);
        Foot.Aim(me, enemy.transform.position + new Vector3(0, 1.25f, 0));
        Seconds(1.5f);
        GroundPlayerThrow thrower = me.GetComponent<GroundPlayerThrow>();
        Pick(thrower, 0, -300);
        Foot.Tap(thrower.LaunchThrowableLocal);
        ShieldPortatif shield = Object.FindObjectOfType<ShieldPortatif>();
        ForceShieldWall wall = shield.GetComponent<ForceShieldWall>();
        // The wall takes the blue team colour of its thrower.
        Assert.Equal(Color.blue, wall._color);

        for (int i = 0; i < 6; i++)
        {
            Foot.Tap(shoot.PressShootKey);
            Seconds(0.15f);
        }
        // All six shots hit the wall, so the enemy stays at full health.
        Assert.Equal(100f, enemy.CurHp);
        Assert.Equal(6, wall.hits.Count);
        Seconds(1.1f);
        Assert.True(shield == null);
        Foot.Tap(shoot.PressShootKey);
        // Once the shield has dissolved, a shot reaches the enemy and deals 10.
        Assert.Equal(90f, enemy.CurHp);
        NoErrors();
    }
}
