/*
 * Serializable data pairing a gun type with its settings, object, parent and gun script.
 */
using UnityEngine;

[System.Serializable]
public class TT_Chooser
{
    public string name;
    public ShipWeapons.GunType gunType;
    public ShipWeaponSetting settings;
    public GameObject obj;
    public Transform parent;
    public ShipGun scriptGun;
}
