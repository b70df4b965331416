/*
 * Holds one loadout (a name, a primary and secondary gun and a list of throwable slots) and
 * persists it to PlayerPrefs under keys built from a numeric loadout id. The change methods
 * overwrite single fields in place. The grenade and sight setters write into existing slot or gun
 * objects rather than replacing them. Load reads each key only if it is present, so missing keys
 * keep the current values. Save writes every key on each call but leaves flushing to disk to the
 * caller.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LoadoutData
{
    public string loadoutName;
    public Gun primaryWeapon;
    public Gun secondaryWeapon;
    /// <summary>
    /// The grenade methods, Load and Save index slots 0 to 2 directly, so the list needs at least
    /// three entries before any of them run.
    /// </summary>
    public List<SlotThrowable> slotThrowables = new List<SlotThrowable>();


    #region Change Data
    public void ChangePrimaryWeapon(Gun _primaryWeapon)
    {
        primaryWeapon = _primaryWeapon;
    }
    public void ChangeSecondaryWeapon(Gun _secondaryWeapon) 
    {
        secondaryWeapon = _secondaryWeapon;
    }
    /// <summary>
    /// Sets the sight on the gun object currently held as primary, so a later ChangePrimaryWeapon
    /// brings in a gun carrying its own sight value.
    /// </summary>
    public void ChangePrimaryWeaponSight(GunSight _sight) 
    {
        primaryWeapon.sight = _sight;
    }
    public void ChangeSecondaryWeaponSight(GunSight _sight) 
    {
        secondaryWeapon.sight = _sight;
    }
    public void ChangeGrenade1(string _newGrenade) 
    {
        slotThrowables[0].throwablesName = _newGrenade;
    }
    public void ChangeGrenade2(string _newGrenade) 
    {
        slotThrowables[1].throwablesName = _newGrenade;
    }
    public void ChangeGrenade3(string _newGrenade) 
    {
        slotThrowables[2].throwablesName = _newGrenade;
    }

    #endregion

    #region Save & Load
    /// <summary>
    /// Keys have the form loadout_&lt;id&gt;_&lt;field&gt;; for id 2 the primary gun is read from
    /// loadout_2_primary. Stored gun and sight names are turned back into objects through
    /// GunHandler.
    /// </summary>
    public void Load(int _loadoutID) 
    {
        if (PlayerPrefs.HasKey("loadout_" + _loadoutID.ToString() + "_name")) 
        {
            loadoutName = PlayerPrefs.GetString("loadout_" + _loadoutID.ToString() + "_name");
        }
        if (PlayerPrefs.HasKey("loadout_" + _loadoutID.ToString() + "_primary"))
        {
            primaryWeapon = GunHandler.instance.GetGun(PlayerPrefs.GetString("loadout_" + _loadoutID.ToString() + "_primary"));
        }
        if (PlayerPrefs.HasKey("loadout_" + _loadoutID.ToString() + "_secondary"))
        {
            secondaryWeapon = GunHandler.instance.GetGun(PlayerPrefs.GetString("loadout_" + _loadoutID.ToString() + "_secondary"));
        }
        if (PlayerPrefs.HasKey("loadout_" + _loadoutID.ToString() + "_grenade1"))
        {
            slotThrowables[0].throwablesName = PlayerPrefs.GetString("loadout_" + _loadoutID.ToString() + "_grenade1");
        }
        if (PlayerPrefs.HasKey("loadout_" + _loadoutID.ToString() + "_grenade2"))
        {
            slotThrowables[1].throwablesName = PlayerPrefs.GetString("loadout_" + _loadoutID.ToString() + "_grenade2");
        }
        if (PlayerPrefs.HasKey("loadout_" + _loadoutID.ToString() + "_grenade3"))
        {
            slotThrowables[2].throwablesName = PlayerPrefs.GetString("loadout_" + _loadoutID.ToString() + "_grenade3");
        }
        // Runs after the primary gun is loaded, so the stored sight is set on the newly resolved
        // gun rather than on the one it replaced.
        if (PlayerPrefs.HasKey("loadout_" + _loadoutID.ToString() + "_primarySight"))
        {
            primaryWeapon.sight = GunHandler.instance.GetSight(PlayerPrefs.GetString("loadout_" + _loadoutID.ToString() + "_primarySight"));
        }
    }

    public void Save(int _loadoutID) 
    {
        PlayerPrefs.SetString("loadout_" + _loadoutID.ToString() + "_name", loadoutName);
        PlayerPrefs.SetString("loadout_" + _loadoutID.ToString() + "_primary", primaryWeapon.gunName);
        PlayerPrefs.SetString("loadout_" + _loadoutID.ToString() + "_secondary", secondaryWeapon.gunName);
        PlayerPrefs.SetString("loadout_" + _loadoutID.ToString() + "_grenade1", slotThrowables[0].throwablesName);
        PlayerPrefs.SetString("loadout_" + _loadoutID.ToString() + "_grenade2", slotThrowables[1].throwablesName);
        PlayerPrefs.SetString("loadout_" + _loadoutID.ToString() + "_grenade3", slotThrowables[2].throwablesName);
        // With no sight the literal "None" is stored, so the sight key is written on every save
        // and Load finds it afterwards.
        if(primaryWeapon.sight != null)
        {
            PlayerPrefs.SetString("loadout_" + _loadoutID.ToString() + "_primarySight", primaryWeapon.sight.accesoryName);
        }
        else
        {
            PlayerPrefs.SetString("loadout_" + _loadoutID.ToString() + "_primarySight", "None");
        }
    }
    #endregion
}
