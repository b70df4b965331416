// Shared test helpers: the ship prefab as the game builds it (system, controls, guns, decoys, cockpit, cameras, HUD),
// its projectiles and decoys, and the ship spawners (hangar or space) that ships come from.
using System.Collections.Generic;
using Cinemachine;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// Builds in code the ship that tests spawn, plus what it needs and where it comes from. Prefab
/// assembles one GameObject with network, physics, control, weapon, decoy, cockpit, camera and HUD
/// components, setting each component's fields by name through C and Set. Projectile, Weapon,
/// Settings, Decoys and WeaponsUi build the settings assets and sub-objects that Prefab plugs into
/// those fields. Spawner turns a prefab into a hangar or space ShipSpawner with a take-off path and
/// records it in spawners; Hangar spawns one on the server and returns the ship it produced.
/// Started, Performed and Canceled build input contexts for calling handlers directly.
/// </summary>
public static class Ships
{
    /// <summary>
    /// The five gun types, in the order the weapon HUD rows and the ship's guns and choosers are
    /// built. Adding a type here adds a ShipGun, a chooser and a HUD row for it in each ship
    /// prefab.
    /// </summary>
    public static readonly ShipWeapons.GunType[] Guns = { ShipWeapons.GunType.Laser, ShipWeapons.GunType.Repeater, ShipWeapons.GunType.Missile, ShipWeapons.GunType.Gatling, ShipWeapons.GunType.Canon };
    /// <summary>
    /// The three layers that ships, remote ships and decoys use. Every weapon's target mask and the
    /// aim and targeting masks come from this, so objects on any other layer are never aimed at or
    /// hit. It is recomputed on each read.
    /// </summary>
    public static int ShipMask => LayerMask.GetMask("Targetable", "RemoteShip", "Decoy");

    /// <summary>Adds a component to an object of a prefab (not yet awake) with its serialized fields set.</summary>
    public static T C<T>(GameObject go, params (string field, object value)[] fields) where T : Component
    {
        // Fields are set after AddComponent, in the order given, so a later pair for the same
        // field overwrites an earlier one.
        T c = go.AddComponent<T>();
        foreach (var (field, value) in fields) World.Set(c, field, value);
        return c;
    }
    public static GameObject Child(GameObject parent, string name, bool active = true, Vector3 position = default)
    {
        // World.Obj creates the object under the parent, active or not. An inactive child, such as
        // a camera or HUD root, stays off until something enables it.
        GameObject go = World.Obj(name, parent, active);
        // The position is local to the parent, so the default zero puts the child on the parent's
        // origin.
        go.transform.localPosition = position;
        return go;
    }
    /// <summary>
    /// A white 200 by 20 image, used for HUD bars, backgrounds and icons.
    /// </summary>
    static Image Img(GameObject parent, string name) { Image i = C<Image>(Child(parent, name), ("m_Color", Color.white)); i.rectTransform.sizeDelta = new Vector2(200, 20); return i; }
    static TextMeshProUGUI Text(GameObject parent, string name) => C<TextMeshProUGUI>(Child(parent, name));

    public static ShipWeaponSetting Weapon(float dmg, int ammo, float fireRate, float reload, float speed, GameObject bullet)
    {
        // Every weapon's bullets live 3 seconds, use the shared Decal prefab and target ShipMask.
        // Only damage, ammo, fire rate, reload, speed and projectile vary from one weapon to
        // another.
        ShipWeaponSetting s = ScriptableObject.CreateInstance<ShipWeaponSetting>();
        (s.dmg, s.ammoMax, s.fireRate, s.reloadTime, s.speedBullet, s.bulletLifeTime) = (dmg, ammo, fireRate, reload, speed, 3f);
        (s.pfBullet, s.pfDecal, s.targetMask) = (bullet, Arsenal.Prefab("Decal"), ShipMask);
        return s;
    }

    /// <summary>A projectile prefab: a bullet, or a missile that homes in on its target and is drawn off by decoys.</summary>
    public static GameObject Projectile(string name, bool missile)
    {
        GameObject go = Arsenal.Prefab(name);
        // Gravity is off, so a projectile keeps the straight line of its launch velocity.
        C<Rigidbody>(go, ("useGravity", false));
        // The sounds and explosion children get their components before SP_Projectile is added, so
        // those components can be passed into its fields.
        GameObject sounds = Child(go, "Sounds"), explosion = Child(go, "Explosion");
        C<ParticleSystem>(explosion);
        C<SoundManager>(sounds);
        // Only isMissile differs between bullets and missiles. Both kinds get the same turn speed
        // of 90 and a 1 second explode time after being drawn off.
        C<SP_Projectile>(go, ("soundManager", sounds.GetComponent<SoundManager>()), ("isMissile", missile), ("rotationSpeed", 90f), ("PS_explosion", explosion),
            ("PS_smoke", Child(go, "Smoke")), ("timeToExplodeDeviated", 1f), ("cameraShakeArea", Child(go, "Shake")));
        return go;
    }

    public static ShipControlSettings Settings()
    {
        ShipControlSettings s = ScriptableObject.CreateInstance<ShipControlSettings>();
        (s.hasShield, s.durabilityMax, s.shieldMax, s.shieldCooldown) = (true, 500f, 100f, 3f);
        return s;
    }

    static SP_WeaponsUi WeaponsUi(GameObject ui, ShipGunManagement guns)
    {
        // The missile icon is its own prefab, handed to the UI as pfIconMissile; it is not placed
        // under the weapons panel.
        GameObject go = Child(ui, "Weapons"), icon = Arsenal.Prefab("MissileIcon");
        C<Image>(icon, ("m_Color", Color.white));
        C<GridLayoutGroup>(Child(go, "Grid"));
        List<SP_SimpleWeaponOnUi> list = new List<SP_SimpleWeaponOnUi>();
        // Builds one row per gun type, each with its own background, reload bar and ammo text
        // named after the type. Row order therefore follows Guns.
        foreach (ShipWeapons.GunType t in Guns)
            list.Add(new SP_SimpleWeaponOnUi { type = t, bg = Img(go, t + "Bg"), progressReload = Img(go, t + "Reload"), ammoTxt = Text(go, t + "Ammo") });
        return C<SP_WeaponsUi>(go, ("gunManager", guns), ("weaponUiList", list), ("pfIconMissile", icon), ("missileParent", Child(go, "Missiles").transform));
    }

    /// <summary>The ship prefab of the given type, with shield, the five gun groups, decoys, cockpit, cameras, HUD and AI (off).</summary>
    public static GameObject Prefab(SP_ShipSystem.ShipType type = SP_ShipSystem.ShipType.HUNTER)
    {
        // The prefab is requested under the ship type's name, which is HUNTER unless another type
        // is passed.
        GameObject ship = Arsenal.Prefab(type.ToString());
        ship.tag = "Ship";
        C<NetworkIdentity>(ship);
        C<Rigidbody>(ship);
        C<NetworkTransform>(ship);
        C<Mirror.Experimental.NetworkRigidbody>(ship);
        C<PlayerInput>(ship);
        Animator anim = C<Animator>(ship);
        SP_ShipSystem system = C<SP_ShipSystem>(ship);
        ShipSettings sets = ScriptableObject.CreateInstance<ShipSettings>();
        (sets.maxPitchForce, sets.maxYawForce, sets.maxRollForce, sets.maxXAxisPropForce, sets.maxYAxisPropForce, sets.maxZAxisPropForce, sets.maxZAxisInvertPropForce) = (2f, 2f, 2f, 20f, 20f, 40f, 20f);
        // One linear curve, from (0,0) to (1,1) with slope 1, is shared by all three response
        // curves, so input passes to force unchanged.
        sets.ACThruster = sets.ACSide = sets.ACFront = new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1));
        ShipControlBehaviour scb = C<ShipControlBehaviour>(ship, ("sets", sets), ("rb", ship.GetComponent<Rigidbody>()));
        // The ship starts on the Laser, the first entry of Guns.
        ShipGunManagement guns = C<ShipGunManagement>(ship, ("SP_systeme", system), ("currentWeapon", ShipWeapons.GunType.Laser), ("layerMaskTargetable", (LayerMask)ShipMask));
        PlayerShipController control = C<PlayerShipController>(ship, ("SP_Systeme", system), ("shipGunManagement", guns), ("SCB", scb),
            ("mouseControl", new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1))), ("maxDistDirection", 0.2f), ("maxDistWeapon", 0.1f));
        // The decoy muzzle sits 3 m behind the ship's origin and is turned 180 degrees on the next
        // line, so decoys leave backwards.
        GameObject decoyMuzzle = Child(ship, "DecoyMuzzle", true, new Vector3(0, 0, -3)), indicator = Child(ship, "MissileIndicator");
        decoyMuzzle.transform.localRotation = Quaternion.Euler(0, 180, 0);
        C<MeshRenderer>(indicator);
        // Two blank materials serve as the missile indicator's active and passive looks.
        C<ShipDecoy>(ship, ("settings", Decoys()), ("decoyMuzzlePosition", decoyMuzzle.transform), ("indiactor", indicator), ("materialActif", new Material()), ("materialPassif", new Material()));
        // The AI pilot is present but disabled.
        C<BaseShipIA>(ship, ("SCB", scb), ("SP_SS", system), ("rb", ship.GetComponent<Rigidbody>())).enabled = false;
        // The four player-side components start disabled. The same four, in this order, are then
        // given to the system as its PlayerComponentList.
        scb.enabled = control.enabled = guns.enabled = ship.GetComponent<ShipDecoy>().enabled = false;
        system.PlayerComponentList = new List<Behaviour> { scb, control, guns, ship.GetComponent<ShipDecoy>() };

        GameObject model = Child(ship, "Model"), body = Child(model, "Body"), crash = Child(model, "CrashTrigger");
        // The body is a solid 4 by 2 by 6 box on Targetable, a layer in ShipMask, so weapons and
        // aim rays can hit the hull.
        body.layer = LayerMask.NameToLayer("Targetable");
        C<BoxCollider>(body, ("size", new Vector3(4, 2, 6)));
        // The crash trigger is a box one unit larger on every axis (5 by 3 by 7) around the same
        // hull.
        C<BoxCollider>(crash, ("size", new Vector3(5, 3, 7))).isTrigger = true;
        GameObject shieldInt = Child(ship, "ShieldInt"), shieldExt = Child(ship, "ShieldExt");
        // The outer shield is a trigger sphere of radius 5 around the ship.
        C<SphereCollider>(shieldExt, ("radius", 5f)).isTrigger = true;
        GameObject aiSeat = Child(ship, "AISeat");
        // Ties the crash trigger to the hull collider, to a new sphere collider on the AI seat and
        // to the outer shield.
        C<SP_ChildCollider>(crash, ("collide", body.GetComponent<Collider>()), ("colliderIA", C<SphereCollider>(aiSeat)), ("colliderShieldExt", shieldExt.GetComponent<Collider>()));
        C<SP_SurfaceCollider>(ship);

        // All three views start inactive. The third-person camera sits 3 m up and 12 m behind.
        GameObject brain = Child(ship, "CamBrain", false), fps = Child(ship, "FpsCamera", false), tps = Child(ship, "TpsCamera", false, new Vector3(0, 3, -12));
        GameObject freeLook = Child(ship, "FreeLookCamera", false), follow = Child(ship, "FreeLookFollow");
        // The MainCamera tag makes this camera what Camera.main returns once it is active.
        brain.tag = "MainCamera";
        Camera cam = C<Camera>(brain);
        C<CinemachineBrain>(brain);
        C<CinemachineVirtualCamera>(fps); C<CinemachineVirtualCamera>(tps); C<CinemachineVirtualCamera>(freeLook);
        C<Cinemachine3rdPersonFollow>(freeLook);
        Set(control, ("mainCam", cam));

        // The cockpit is on Interactable, the layer Turrets.Enter gives avatars as their interact
        // mask. Interact must be held 0.4 s to enter, less than the 0.5 s HoldInteract holds by
        // default.
        GameObject cockpit = Child(ship, "Cockpit", true, new Vector3(0, 1, 1)), outline = Child(cockpit, "Outline", false);
        cockpit.layer = LayerMask.NameToLayer("Interactable");
        C<BoxCollider>(cockpit);
        C<SP_Cockpit>(cockpit, ("ship", ship), ("outline", outline), ("holdTime", 0.4f));
        AIEnterCockpit ai = C<AIEnterCockpit>(Child(cockpit, "AIEnter"));

        // There are two inactive HUD roots, one for the first-person view and one for the
        // third-person view, and each gets its own weapons panel for the same guns below.
        GameObject ui = Child(ship, "LocalUi", false), uiTps = Child(ship, "LocalUiTps", false), border = Child(ui, "OutBorder", false);
        WeaponsUi(ui, guns);
        WeaponsUi(uiTps, guns);
        C<SP_IconTargetUi>(Child(ui, "Icons"), ("SP_system", system), ("iconEnemy", Img(ui, "IconEnemy")), ("iconTarget", Img(ui, "IconTarget")), ("iconAlly", Img(ui, "IconAlly")),
            ("arrow", Child(ui, "Arrow")), ("rotatorArrow", Child(ui, "RotatorArrow").transform));
        C<SP_ChangeTarget>(Child(ui, "Target"), ("root", ship), ("infoTxt", Text(ui, "TargetInfo")), ("targetFollower", Img(ui, "TargetFollower")),
            ("MESH_Hunter", Child(ui, "TargetHunter", false)), ("MESH_DropShip", Child(ui, "TargetDropship", false)));
        C<SP_DammageFeedBack>(Child(ui, "HitFeedback"), ("hitmaker", Child(ui, "HitMarker", false)), ("SP_system", system));
        C<SP_ShieldUi>(Child(ui, "ShieldBar"), ("system", system), ("bg", Img(ui, "ShieldBg")), ("cur", Img(ui, "ShieldCur")));
        C<SP_DurabilityUi>(Child(ui, "HullBar"), ("system", system), ("bg", Img(ui, "HullBg")), ("cur", Img(ui, "HullCur")));
        C<SP_BoostUi>(Child(ui, "BoostBar"), ("playerShipController", control), ("bg", Img(ui, "BoostBg")), ("cur", Img(ui, "BoostCur")));
        // Each crosshair is set by field name on the controller and placed at the screen centre.
        // For example, on a 1920 by 1080 screen it sits at (960, 540).
        foreach (string cross in new[] { "weaponCrossHair", "mainCrossHair", "directionCrossHair", "gimbalCircle" })
            Set(control, (cross, Child(ui, cross, true, new Vector3(Screen.width / 2f, Screen.height / 2f)).transform));

        // Builds the aim chain GunAim > Y > X > Guns, so turning the Y pivot carries the X pivot
        // and the mount with it. The mount sits 3 m forward.
        GameObject aim = Child(ship, "GunAim"), aimY = Child(aim, "Y"), aimX = Child(aimY, "X"), mount = Child(aimX, "Guns", true, new Vector3(0, 0, 3));
        scb.weapons = new List<ShipGunAim> { C<ShipGunAim>(aim, ("sp_systeme", system), ("XRotationPoint", aimX.transform), ("YRotationPoint", aimY.transform),
            ("WeaponRotationPoint", mount.transform), ("referential", ship.transform), ("AimLayerMask", (LayerMask)ShipMask)) };
        List<TT_Chooser> choosers = new List<TT_Chooser>();
        // Two projectile prefabs are shared by all guns: the Missile gun fires the homing Missile
        // and every other gun fires Bullet.
        GameObject bullet = Projectile("Bullet", false), missile = Projectile("Missile", true);
        foreach (ShipWeapons.GunType t in Guns)
        {
            // Each gun type gets its own model with an animated Mesh and a @Muzzle 1 m forward,
            // plus its own ShipGun on the ship.
            GameObject gunModel = Arsenal.Prefab(t + " Model");
            C<Animator>(Child(gunModel, "Mesh"));
            Child(gunModel, "@Muzzle", true, new Vector3(0, 0, 1));
            ShipGun gun = C<ShipGun>(ship, ("SP_Systeme", system), ("shipGunManagement", guns));
            bool m = t == ShipWeapons.GunType.Missile;
            // The chooser parents the model to the mount. The Missile gun gets 200 damage, 2
            // rounds, fire rate 0.5 and speed 100. The other four get 20, 5, 0.1 and 300, and all
            // reload in 1 s.
            choosers.Add(new TT_Chooser { name = t.ToString(), gunType = t, obj = gunModel, parent = mount.transform, scriptGun = gun,
                settings = Weapon(m ? 200 : 20, m ? 2 : 5, m ? 0.5f : 0.1f, 1f, m ? 100 : 300, m ? missile : bullet) });
        }
        C<SPTT_WeaponChooser>(ship, ("shipGunManagement", guns), ("weapons", choosers));

        GameObject sounds = Child(ship, "Sounds"), explosion = Child(ship, "Explosion"), shock = Child(ship, "Shockwave"), speed = Child(ship, "SpeedFx");
        C<ParticleSystem>(Child(explosion, "Fx")); C<ParticleSystem>(Child(shock, "Fx")); C<ParticleSystem>(speed);
        // The ship-level speed effect is the SpeedFx particle system.
        C<SP_ParticleSpeed>(ship, ("particle", speed.GetComponent<ParticleSystem>()));
        C<SP_ThrusterFxManager>(ship, ("control", control));
        // Gives each side field of the thruster manager (back, top, bot, left, right) a list
        // holding one new renderer under the model.
        foreach (string side in new[] { "back", "top", "bot", "left", "right" })
            Set(ship.GetComponent<SP_ThrusterFxManager>(), (side, new List<MeshRenderer> { C<MeshRenderer>(Child(model, side + "Thruster")) }));
        // Three damage-level children are added under the model for the degradation component.
        C<SP_DegradationStatement>(ship, ("system", system), ("level1", Child(model, "Damage1")), ("level2", Child(model, "Damage2")), ("level3", Child(model, "Damage3")));
        SP_FreeLookController look = C<SP_FreeLookController>(ship);
        // Gives the ship system everything built above. The seat is inside the cockpit and the
        // exit 4 m to the right, the shield controller sits on the outer shield, and the body is
        // the only global collider. This runs last so every referenced object already exists.
        Set(system, ("camBrain", brain.GetComponent<CinemachineBrain>()), ("fpsCamera", fps), ("tpsCamera", tps), ("freeLookCamera", freeLook), ("freeLookFollow", follow),
            ("camMainObjectif", cam), ("playerPlace", Child(cockpit, "Seat").transform), ("playerExitPlace", Child(ship, "Exit", true, new Vector3(4, 0, 0)).transform),
            ("settings", Settings()), ("shieldInt", shieldInt), ("shieldExt", shieldExt), ("shieldController", C<ForceShieldController>(shieldExt)),
            ("helpInput", Child(ui, "Help", false)), ("localUi", ui), ("uiCadreFps", Child(ui, "FpsFrame")), ("outBorderAreaImg", Child(border, "Img", false)),
            ("outBorderAreaText", Text(border, "Count")), ("localUiTps", uiTps), ("meshPlayerCockpit", Child(cockpit, "PilotMesh", false)), ("lightCockpit", Child(cockpit, "Light", false)),
            ("cockpit", cockpit), ("applyLayerOn", model), ("PS_Explosion", explosion), ("PS_ExplosionShockwave", shock), ("cameraShakeTrigger", Child(ship, "Shake")),
            ("soundManager", C<SoundManager>(sounds)), ("freeLookController", look), ("type", type), ("globalColliders", new List<GameObject> { body }),
            ("anim", anim), ("shipGunManagement", guns), ("aIEnterCockpit", ai));
        return ship;
    }

    /// <summary>
    /// Sets fields by name, like C, but on a component or asset that already exists.
    /// </summary>
    public static void Set(Object o, params (string field, object value)[] fields) { foreach (var (f, v) in fields) World.Set(o, f, v); }

    public static ShipDecoySetting Decoys()
    {
        ShipDecoySetting s = ScriptableObject.CreateInstance<ShipDecoySetting>();
        // Decoys use the Decoy tag and layer, which ShipMask includes, with a sphere collider of
        // radius 2.
        GameObject decoy = Arsenal.Prefab("Decoy");
        decoy.tag = "Decoy";
        decoy.layer = LayerMask.NameToLayer("Decoy");
        C<SphereCollider>(decoy, ("radius", 2f));
        (s.ammoMax, s.fireRate, s.lifeTime, s.reloadTime, s.pfDecoy) = (3, 0.2f, 4f, 2f, decoy);
        return s;
    }

    /// <summary>The spawners built, in order (AIShips.BuildScene clears them).</summary>
    public static readonly List<ShipSpawner> spawners = new List<ShipSpawner>();
    /// <summary>Waypoints of a hangar's take-off path, local to the spawner: out along its forward, then up.</summary>
    public static readonly Vector3[] path = { Vector3.zero, new Vector3(0, 0, 5), new Vector3(0, 0, 15), new Vector3(0, 5, 30) };

    /// <summary>A ship spawner: a hangar (its take-off path on it, aligning at waypoint 1, free of the queue at 2) or a space spawner.</summary>
    public static ShipSpawner Spawner(Team team, GameObject prefab, Vector3 position, bool space = false)
    {
        // The object is created inactive so every field below is set before ShipSpawner's Awake
        // and OnEnable run when it is activated at the end.
        GameObject go = World.Obj((space ? "Space " : "Hangar ") + team, null, false);
        go.transform.position = position;
        go.AddComponent<NetworkIdentity>();
        // The spawner's own box is a trigger, not a solid collider.
        go.AddComponent<BoxCollider>().isTrigger = true;
        CinemachinePath track = go.AddComponent<CinemachinePath>();
        track.m_Waypoints = System.Array.ConvertAll(path, p => new CinemachinePath.Waypoint { position = p });
        ShipSpawner spawner = go.AddComponent<ShipSpawner>();
        spawner.spawnPoint = go.transform;
        // With the path above, the ship aligns at waypoint 1, (0,0,5), and is free of the queue at
        // waypoint 2, (0,0,15). firstSpawn starts the spawner with a ship.
        foreach (var (f, v) in new (string, object)[] { ("team", team), ("pfShip", prefab), ("firstSpawn", true), ("path", track), ("startAlignIndex", 1), ("canTakeOffIndex", 2), ("SpaceSpawner", space) })
            World.Set(spawner, f, v);
        // Activation comes only after every field is in place.
        go.SetActive(true);
        spawners.Add(spawner);
        return spawner;
    }

    /// <summary>The server spawns a hangar of a team at a place: its first ship, returned, comes out of it; then its timer stops.</summary>
    public static SP_ShipSystem Hangar(GameObject prefab, Team team, Vector3 position)
    {
        ShipSpawner hangar = Spawner(team, prefab, position);
        // shipClone is read right after Spawn and after disabling, so the first ship must already
        // exist when Spawn returns. Disabling the spawner stops it producing more.
        NetworkServer.Spawn(hangar.gameObject);
        hangar.enabled = false;
        return World.Get<GameObject>(hangar, "shipClone").GetComponent<SP_ShipSystem>();
    }

    /// <summary>
    /// Builds a started context with no value.
    /// </summary>
    public static InputAction.CallbackContext Started() => new InputAction.CallbackContext(InputActionPhase.Started);
    /// <summary>
    /// Builds a performed context; the value is null unless one is passed.
    /// </summary>
    public static InputAction.CallbackContext Performed(object value = null) => new InputAction.CallbackContext(InputActionPhase.Performed, value);
    /// <summary>
    /// Builds a canceled context; the value is null unless one is passed.
    /// </summary>
    public static InputAction.CallbackContext Canceled(object value = null) => new InputAction.CallbackContext(InputActionPhase.Canceled, value);
}
