/*
 * Spawns each configured weapon prefab under its mount at startup and hands the matching gun
 * script to the ship's gun manager, filed by gun type. Each script is then primed from its
 * settings asset and linked to the spawned model's animator and muzzle.
 */
using UnityEngine;
using System.Collections.Generic;

public class SPTT_WeaponChooser : MonoBehaviour
{
    [SerializeField] private ShipGunManagement shipGunManagement;

    [SerializeField] private List<TT_Chooser> weapons;

    /// <summary>
    /// ToArray builds a new array on each access, so callers cannot change the serialized list
    /// through it.
    /// </summary>
    public TT_Chooser[] Weapons => weapons.ToArray();


    private void Start()
    {
        foreach (TT_Chooser weapon in weapons)
        {
            GameObject currentGun = Instantiate(weapon.obj, weapon.parent);

            // A gun type with no case here is still configured below but joins no manager list.
            switch (weapon.gunType)
            {
                case ShipWeapons.GunType.Laser:
                    shipGunManagement.laserScripts.Add(weapon.scriptGun);
                    break;
                case ShipWeapons.GunType.Repeater:
                    shipGunManagement.repeaterScripts.Add(weapon.scriptGun);
                    break;
                case ShipWeapons.GunType.Missile:
                    shipGunManagement.missileScripts.Add(weapon.scriptGun);
                    break;
                case ShipWeapons.GunType.Gatling:
                    shipGunManagement.gatlingScripts.Add(weapon.scriptGun);
                    break;
                case ShipWeapons.GunType.Canon:
                    shipGunManagement.canonScripts.Add(weapon.scriptGun);
                    break;
            }

            // The animator and muzzle are taken from the new instance, not the prefab, so
            // animation and projectiles follow the spawned model.
            weapon.scriptGun.anim = currentGun.GetComponentInChildren<Animator>();

            weapon.scriptGun.curFireRate = weapon.settings.fireRate;
            weapon.scriptGun.curAmmo = weapon.settings.ammoMax;
            weapon.scriptGun.curReloadTime = weapon.settings.reloadTime;
            // Transform.Find with a plain name looks only at direct children and gives null if no
            // child is named "@Muzzle".
            weapon.scriptGun.muzzlePosition = currentGun.transform.Find("@Muzzle");
            weapon.scriptGun.settings = weapon.settings;
            weapon.scriptGun.gunType = weapon.gunType;
        }
    }
}
