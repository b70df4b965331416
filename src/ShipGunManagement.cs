/*
 * Drives a ship's or turret's guns each frame on the owning client and on the server. UpdateGun
 * first reads fire permission and destroyed state from the ship or turret system that the Where
 * setting selects. While fire input is held it fires every weapon in the list for the selected gun
 * type and updates the ammo UI, then refreshes that type's fire rates and the reload displays. The
 * weapon lists are hidden from the inspector and not filled here; SetWeapon switches the selected
 * type and reads its ammo maximum.
 */
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class ShipGunManagement : NetworkBehaviour
{
    /// <summary>
    /// PILOT reads SP_systeme; both turret values read TT_systeme and TT_controller and behave
    /// identically in UpdateGun.
    /// </summary>
    public enum Where
    {
        PILOT,
        TURRET_ON_SHIP,
        TURRET_WITHOUT_SHIP,
    }

    [HideInInspector]
    public List<ShipWeapons> laserScripts;
    [HideInInspector]
    public List<ShipWeapons> repeaterScripts;
    [HideInInspector]
    public List<ShipWeapons> missileScripts;
    [HideInInspector]
    public List<ShipWeapons> gatlingScripts;
    [HideInInspector]
    public List<ShipWeapons> canonScripts;

    #region SETTINGS_GUN_VARIABLES

    public SP_ShipSystem SP_systeme;
    public TT_TurretSystem TT_systeme;
    public PlayerTurretController TT_controller;

    public Where where;

    [Header("Game")] 
    public ShipWeapons.GunType currentWeapon;
    [SyncVar]
    public GameObject target;
    /// <summary>
    /// The property reads and writes the same synced target field.
    /// </summary>
    public GameObject Networktarget { get => target; set => target = value; }

    public LayerMask layerMaskTargetable;

    /// <summary>
    /// These maximums are written only by Start (missile) and SetWeapon, each from the last weapon
    /// in its list.
    /// </summary>
    [HideInInspector]
    public int ammoLaserMax;
    [HideInInspector]
    public int ammoRepeaterMax;
    [HideInInspector]
    public int ammoMissileMax;
    [HideInInspector]
    public int ammoGatlingMax;
    [HideInInspector]
    public int ammoCanonMax;

    private SoundManager soundManager;

    public bool fireInput;

    private bool isDestroy;
    /// <summary>
    /// Starts true so guns may fire before any pilot or gunner has been seen.
    /// </summary>
    private bool canFire = true;



    private SP_WeaponsUi weaponUi;
    private SP_WeaponsUi weaponUiTps;


    #endregion

    private void Start()
    {
        // Picks UI and sound by tag: a turret gets no third-person UI, so weaponUiTps stays null
        // and every use is null-checked; any other tag leaves both UIs null.
        if (gameObject.tag == "Ship")
        {
            weaponUi = SP_systeme.localUi.GetComponentInChildren<SP_WeaponsUi>();
            soundManager = SP_systeme.soundManager;

            weaponUiTps = SP_systeme.localUiTps.GetComponentInChildren<SP_WeaponsUi>();
        }
        else if (gameObject.tag == "Turret") //...if it's turret
        {
            weaponUi = TT_systeme.localUi.GetComponentInChildren<SP_WeaponsUi>();
            soundManager = TT_systeme.soundManager;
        }

        if (missileScripts.Count > 0)
        {
            // Each entry is cast to ShipGun; with several missile weapons the last one wins, e.g.
            // maximums 4 then 8 leave 8.
            foreach (ShipGun weaps in missileScripts)
            {
                ammoMissileMax = weaps.GetAmmoMax();
            }
        }
    }

    /// <summary>
    /// Order matters: state is read first so that firing and the refresh below use this frame's
    /// canFire and isDestroy.
    /// </summary>
    public void UpdateGun()
    {
        switch (where)
        {
            case Where.PILOT:
                // With no pilot or gunner, canFire and isDestroy keep their last values from when
                // someone was seated; an AI ship that never has a pilot may fire.
                if (SP_systeme.currentPilot != null)
                {
                    // Firing is blocked while canLand is true, which ShipGravityApplicator sets
                    // while the ship is inside its trigger.
                    canFire = !SP_systeme.canLand;
                    isDestroy = SP_systeme.IsDestroy;
                }
                break;

            case Where.TURRET_ON_SHIP:
                if (TT_systeme.currentGunner != null)
                {
                    canFire = TT_controller.canFire;
                    isDestroy = TT_systeme.IsDestroy;
                }
                break;

            // Handled exactly like TURRET_ON_SHIP.
            case Where.TURRET_WITHOUT_SHIP:
                if (TT_systeme.currentGunner != null)
                {
                    canFire = TT_controller.canFire;
                    isDestroy = TT_systeme.IsDestroy;
                }
                break;
        }

        // All three must hold; a held trigger on a destroyed ship fires nothing and skips the ammo
        // UI update.
        if (fireInput == true && isDestroy == false && canFire)
        {
            switch (currentWeapon)
            {
                case ShipWeapons.GunType.Laser:
                    // An empty list for the selected type makes the press fire nothing, but the
                    // ammo UI below still updates.
                    if (laserScripts.Count > 0)
                    {
                        foreach (ShipWeapons weaps in laserScripts)
                        {
                            weaps.isFiring();
                        }
                    }
                    break;

                case ShipWeapons.GunType.Repeater:
                    if (repeaterScripts.Count > 0)
                    {
                        foreach (ShipWeapons weaps in repeaterScripts)
                        {
                            weaps.isFiring();
                        }
                    }
                    break;

                case ShipWeapons.GunType.Missile:
                    if (missileScripts.Count > 0)
                    {
                        foreach (ShipWeapons weaps in missileScripts)
                        {
                            weaps.isFiring();
                        }
                    }
                    break;

                case ShipWeapons.GunType.Gatling:
                    if (gatlingScripts.Count > 0)
                    {
                        foreach (ShipWeapons weaps in gatlingScripts)
                        {
                            weaps.isFiring();
                        }
                    }
                    break;

                case ShipWeapons.GunType.Canon:
                    if (canonScripts.Count > 0)
                    {
                        foreach (ShipWeapons weaps in canonScripts)
                        {
                            weaps.isFiring();
                        }
                    }
                    break;
            }

            // Ammo displays refresh only on frames where firing was attempted.
            if (weaponUi != null)
            {
                weaponUi.UpdateAmmo();
            }

            if (weaponUiTps != null)
            {
                weaponUiTps.UpdateAmmo();
            }
        }

        // Only the selected type's weapons get RefreshFireRate, every frame while not destroyed;
        // the other lists are not refreshed until selected.
        if (isDestroy == false)
        {
            switch (currentWeapon)
            {
                case ShipWeapons.GunType.Laser:
                    foreach (ShipWeapons weaps in laserScripts)
                    {
                        weaps.RefreshFireRate();
                    }
                    break;

                case ShipWeapons.GunType.Repeater:
                    foreach (ShipWeapons weaps in repeaterScripts)
                    {
                        weaps.RefreshFireRate();
                    }
                    break;

                case ShipWeapons.GunType.Missile:
                    foreach (ShipWeapons weaps in missileScripts)
                    {
                        weaps.RefreshFireRate();
                    }
                    break;

                case ShipWeapons.GunType.Gatling:
                    foreach (ShipWeapons weaps in gatlingScripts)
                    {
                        weaps.RefreshFireRate();
                    }
                    break;

                case ShipWeapons.GunType.Canon:
                    foreach (ShipWeapons weaps in canonScripts)
                    {
                        weaps.RefreshFireRate();
                    }
                    break;
            }
        }

        // Reload displays update every frame, even when destroyed or not firing.
        if (weaponUi != null)
        {
            weaponUi.CheckReloading();
            weaponUi.UpdateReloadWeapon();
        }

        if (weaponUiTps != null)
        {
            weaponUiTps.CheckReloading();
            weaponUiTps.UpdateReloadWeapon();
        }
    }

    /// <summary>
    /// A host is both server and owner but runs UpdateGun once; with a remote owner, the owning
    /// client and the server each run it for the same ship.
    /// </summary>
    private void Update()
    {
        // client-authority: server's representation needs to follow the client
        // server-authority: server is always allowed to modify it
        if (hasAuthority || isServer)
            UpdateGun();
    }


    /// <summary>
    /// A type whose list is empty is ignored and the current weapon kept, e.g. asking for Canon
    /// with no canon weapons leaves the previous type; both UIs are refreshed either way.
    /// </summary>
    public void SetWeapon(ShipWeapons.GunType _gunType)
    {
        if (_gunType == ShipWeapons.GunType.Repeater && repeaterScripts.Count > 0)
        {
            currentWeapon = ShipWeapons.GunType.Repeater;
            // Entries are cast to ShipGun and the last one's ammo maximum is kept.
            foreach (ShipGun weaps in repeaterScripts)
            {
                ammoRepeaterMax = weaps.GetAmmoMax();
            }
        }
        else if (_gunType == ShipWeapons.GunType.Missile && missileScripts.Count > 0)
        {
            currentWeapon = ShipWeapons.GunType.Missile;

            foreach (ShipGun weaps in missileScripts)
            {
                ammoMissileMax = weaps.GetAmmoMax();
            }
        }
        else if (_gunType == ShipWeapons.GunType.Laser && laserScripts.Count > 0)
        {
            currentWeapon = ShipWeapons.GunType.Laser;
            foreach (ShipGun weaps in laserScripts)
            {
                ammoLaserMax = weaps.GetAmmoMax();
            }
        }
        else if (_gunType == ShipWeapons.GunType.Gatling && gatlingScripts.Count > 0)
        {
            currentWeapon = ShipWeapons.GunType.Gatling;
            foreach (ShipGun weaps in gatlingScripts)
            {
                ammoGatlingMax = weaps.GetAmmoMax();
            }
        }
        else if (_gunType == ShipWeapons.GunType.Canon && canonScripts.Count > 0)
        {
            currentWeapon = ShipWeapons.GunType.Canon;
            foreach (ShipGun weaps in canonScripts)
            {
                ammoCanonMax = weaps.GetAmmoMax();
            }
        }

        if (weaponUi != null)
        {
            weaponUi.UpdateCurrentWeapon();
        }

        if (weaponUiTps != null)
        {
            weaponUiTps.UpdateCurrentWeapon();
        }
    }
}
