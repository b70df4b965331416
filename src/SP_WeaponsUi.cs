/*
 * Drives the ship weapon HUD from ShipGunManagement. Start sums maximum ammo per gun type, spawns
 * one missile icon per missile, shows only the layout cells whose type has guns, and highlights
 * the current weapon. With no current weapon, all backgrounds are hidden instead. The public
 * update methods do nothing while the component is disabled. CheckReloading copies each type's
 * reload state into weaponUiList; UpdateReloadWeapon then swaps between the ammo text and the
 * reload bar. weaponUiList must be ordered laser, repeater, missile, gatling, canon, matching both
 * the hard-coded indexes and the (int)GunType lookups.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using TMPro;
using Mirror;
using Cinemachine;

public class SP_WeaponsUi : MonoBehaviour
{
    /// <summary>
    /// Set in OnEnable, which runs before Start, and cleared in OnDisable.
    /// </summary>
    bool initialized;
    public bool isTps;

    [SerializeField] ShipGunManagement gunManager;

    [Header("GridLayoutOrder")]
    [SerializeField] GameObject repeater;
    [SerializeField] GameObject laser;
    [SerializeField] GameObject missile;
    [SerializeField] GameObject gatling;
    [SerializeField] GameObject canon;

    [Header("Simple Weapons")]
    public List<SP_SimpleWeaponOnUi> weaponUiList;

    [Header("Missiles")]
    [SerializeField] GameObject pfIconMissile;
    [SerializeField] Transform missileParent;
    public List<GameObject> missileIconList;

    [SerializeField] Vector2 offset = new Vector2(40f, -20f);

    void OnEnable()
    {
        initialized = true;
    }

    void OnDisable()
    {
        initialized = false;
    }

    /// <summary>
    /// Hides the cell, then shows it again only when the type has at least one gun.
    /// </summary>
    void SetLayoutGeneric(List<ShipWeapons> _list, GameObject obj)
    {
        obj.SetActive(false);
        if (_list.Count > 0)
        {
            obj.SetActive(true);
        }
    }

    void SetLayout()
    {
        if (repeater != null)
        {
            SetLayoutGeneric(gunManager.repeaterScripts, repeater);
        }

        if (laser != null)
        {
            SetLayoutGeneric(gunManager.laserScripts, laser);
        }

        if (missile != null)
        {
            SetLayoutGeneric(gunManager.missileScripts, missile);
        }

        if (gatling != null)
        {
            SetLayoutGeneric(gunManager.gatlingScripts, gatling);
        }

        if (canon != null)
        {
            SetLayoutGeneric(gunManager.canonScripts, canon);
        }
    }

    void InitializeSimpleWeapon()
    {
        foreach (ShipGun gun in gunManager.laserScripts)
        {
            // Max ammo is summed over all guns of the type, but reloadingTime ends up as the last
            // gun's value.
            gunManager.ammoLaserMax += gun.GetAmmoMax();
            weaponUiList[0].reloadingTime = gun.GetReloadTime();
        }

        foreach (ShipGun gun in gunManager.repeaterScripts)
        {
            gunManager.ammoRepeaterMax += gun.GetAmmoMax();
            weaponUiList[1].reloadingTime = gun.GetReloadTime();
        }

        foreach (ShipGun gun in gunManager.gatlingScripts)
        {
            gunManager.ammoGatlingMax += gun.GetAmmoMax();
            weaponUiList[3].reloadingTime = gun.GetReloadTime();
        }

        foreach (ShipGun gun in gunManager.canonScripts)
        {
            gunManager.ammoCanonMax += gun.GetAmmoMax();
            weaponUiList[4].reloadingTime = gun.GetReloadTime();
        }

        foreach (SP_SimpleWeaponOnUi oui in weaponUiList)
        {
            switch (oui.type)
            {
                case ShipWeapons.GunType.Laser:
                    oui.ammoTxt.text = gunManager.ammoLaserMax.ToString();
                    break;
                case ShipWeapons.GunType.Repeater:
                    oui.ammoTxt.text = gunManager.ammoRepeaterMax.ToString();
                    break;
                case ShipWeapons.GunType.Gatling:
                    oui.ammoTxt.text = gunManager.ammoGatlingMax.ToString();
                    break;
                case ShipWeapons.GunType.Canon:
                    oui.ammoTxt.text = gunManager.ammoCanonMax.ToString();
                    break;
            }

            // Cell width of the grid, later multiplied by the reload fraction to size the progress
            // bar.
            oui.bgWidth = GetComponentInChildren<GridLayoutGroup>().cellSize.x;
            oui.progressReload.enabled = false;
        }
    }

    void InitializeMissile()
    {
        if (gunManager.missileScripts.Count > 0)
        {
            foreach (ShipGun gun in gunManager.missileScripts)
            {
                // Missile max is taken from the last missile gun, not summed.
                gunManager.ammoMissileMax = gun.GetAmmoMax();
            }
            
        }

        if (gunManager.missileScripts.Count > 0)
        {
            for (int i = 0; i < gunManager.ammoMissileMax; i++)
            {
                if (i <= gunManager.ammoMissileMax)
                {
                    // One icon per missile, all placed at the parent's position. The icon colour
                    // is stored so CheckReloadingGeneric can restore it after a reload.
                    GameObject missileIcon = Instantiate(pfIconMissile, missileParent);
                    missileIcon.GetComponent<Image>().rectTransform.position = missileParent.position;
                    missileIconList.Add(missileIcon);
                    weaponUiList[2].color = missileIcon.GetComponent<Image>().color;
                }
            }
        }

    }

    void Start()
    {
        if (gunManager.currentWeapon != ShipWeapons.GunType.None)
        {
            InitializeSimpleWeapon();
            InitializeMissile();
            SetLayout();
            UpdateCurrentWeapon();
        }
        else
        {
            foreach (SP_SimpleWeaponOnUi oui in weaponUiList)
            {
                oui.bg.gameObject.SetActive(false);
            }
        }
    }

    public void UpdateAmmo()
    {
        if (!initialized) { return; }
        // Each type shows the last gun's current ammo times the gun count, e.g. three repeaters
        // with the last at 12 show 36.
        if (gunManager.repeaterScripts.Count > 0)
        {
            foreach (ShipGun gun in gunManager.repeaterScripts)
            {
                weaponUiList[1].currentAmmo = gun.GetCurrentAmmo();
            }
            weaponUiList[1].ammoTxt.text = (weaponUiList[1].currentAmmo * gunManager.repeaterScripts.Count).ToString();
        }

        if (gunManager.laserScripts.Count > 0)
        {
            foreach (ShipGun gun in gunManager.laserScripts)
            {
                weaponUiList[0].currentAmmo = gun.GetCurrentAmmo();
            }
            weaponUiList[0].ammoTxt.text = (weaponUiList[0].currentAmmo * gunManager.laserScripts.Count).ToString();
        }

        if (gunManager.gatlingScripts.Count > 0)
        {
            foreach (ShipGun gun in gunManager.gatlingScripts)
            {
                weaponUiList[3].currentAmmo = gun.GetCurrentAmmo();
            }
            weaponUiList[3].ammoTxt.text = (weaponUiList[3].currentAmmo * gunManager.gatlingScripts.Count).ToString();
        }

        if (gunManager.canonScripts.Count > 0)
        {
            foreach (ShipGun gun in gunManager.canonScripts)
            {
                weaponUiList[4].currentAmmo = gun.GetCurrentAmmo();
            }
            weaponUiList[4].ammoTxt.text = (weaponUiList[4].currentAmmo * gunManager.canonScripts.Count).ToString();
        }

        if (gunManager.missileScripts.Count > 0)
        {
            foreach (ShipGun gun in gunManager.missileScripts)
            {
                weaponUiList[2].currentAmmo = gun.GetCurrentAmmo();
                weaponUiList[2].ammoTxt.text = weaponUiList[2].currentAmmo.ToString();
            }

            // Marks the icon at the current-ammo index red, e.g. max 4 and 3 left colours the
            // fourth icon. Earlier red icons stay red until a reload completes.
            if (weaponUiList[2].currentAmmo < gunManager.ammoMissileMax)
            {
                missileIconList[weaponUiList[2].currentAmmo].GetComponent<Image>().color = Color.red;
            }
        }

    }

    public void UpdateCurrentWeapon()
    {
        if (!initialized) { return; }
        // Every background is dimmed to 0.2 alpha, then the current weapon's background is
        // restored to full white.
        Color clr_1 = new Color(1f, 1f, 1f, 1f);
        Color clr_2 = new Color(1f, 1f, 1f, 0.2f);

        foreach (SP_SimpleWeaponOnUi oui in weaponUiList)
        {
            oui.bg.color = clr_2;
        }

        if (gunManager.currentWeapon != ShipWeapons.GunType.None)
        {
            weaponUiList[(int)gunManager.currentWeapon].bg.color = clr_1;
        }

    }

    void CheckReloadingGeneric(List<ShipWeapons> _listGun, ShipWeapons.GunType _typeGun)
    {
        // The list is walked as ShipGun, so every entry is cast. isReloading ends up holding the
        // last gun's state.
        foreach (ShipGun gun in _listGun)
        {
            weaponUiList[(int)_typeGun].isReloading = gun.GetIsReloading();

            if (weaponUiList[(int)_typeGun].progressReload.enabled)
            {
                // Reload fraction, e.g. 1.5 s of 3 s gives a bar half the cell width.
                float value = (gun.GetCurrenReloadTime() / gun.GetReloadTime());
                weaponUiList[(int)_typeGun].progressReload.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, value * weaponUiList[(int)_typeGun].bgWidth);

                // A full missile reload returns every icon to the stored prefab colour.
                if (_typeGun == ShipWeapons.GunType.Missile && value >= 1f)
                {
                    for (int i = 0; i < missileIconList.Count; i++)
                    {
                        missileIconList[i].GetComponent<Image>().color = weaponUiList[2].color;
                    }
                }
            }
            
        }
    }

    public void CheckReloading()
    {
        if (!initialized) { return; }
        CheckReloadingGeneric(gunManager.repeaterScripts, ShipWeapons.GunType.Repeater);
        CheckReloadingGeneric(gunManager.laserScripts, ShipWeapons.GunType.Laser);
        CheckReloadingGeneric(gunManager.missileScripts, ShipWeapons.GunType.Missile);
        CheckReloadingGeneric(gunManager.gatlingScripts, ShipWeapons.GunType.Gatling);
        CheckReloadingGeneric(gunManager.canonScripts, ShipWeapons.GunType.Canon);
    }

    /// <summary>
    /// isReloading is whatever the last CheckReloading call wrote. ammoIsUpdated acts as an edge
    /// flag, so each reload start shows the bar once and each reload end refreshes the ammo once.
    /// </summary>
    public void UpdateReloadWeapon()
    {
        if (!initialized) { return; }

        for (int i = 0; i < weaponUiList.Count; i++)
        {

            if (weaponUiList[i].isReloading)
            {
                weaponUiList[i].ammoTxt.enabled = false;

                if (weaponUiList[i].ammoIsUpdated)
                {
                    // The bar is enabled only on the first frame a reload is seen after ammo was
                    // refreshed.
                    weaponUiList[i].progressReload.enabled = true;
                }

                weaponUiList[i].ammoIsUpdated = false;
            }
            else 
            {
                if (!weaponUiList[i].ammoIsUpdated)
                {

                    weaponUiList[i].ammoTxt.enabled = true;
                    weaponUiList[i].progressReload.enabled = false;

                    // Refreshes every weapon's text, not just entry i.
                    UpdateAmmo();

                    weaponUiList[i].ammoIsUpdated = true;
                }
            }
        }
    }
}
