/*
 * Declares two serializable data holders for the weapon HUD. One groups a gun type with its
 * background, reload progress image and ammo text plus hidden runtime state. The other pairs a gun
 * type with an icon. Neither holds behaviour.
 */
using TMPro;

using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class SP_SimpleWeaponOnUi
{
    public ShipWeapons.GunType type;
    public Image bg;
    public Image progressReload;
    public TextMeshProUGUI ammoTxt;

    /// <summary>
    /// HideInInspector hides these public fields from the Inspector; Unity still serializes them.
    /// </summary>
    [HideInInspector] public int currentAmmo;
    [HideInInspector] public bool ammoIsUpdated;
    [HideInInspector] public bool isReloading;
    [HideInInspector] public float curReloadingTime;
    [HideInInspector] public float reloadingTime;
    [HideInInspector] public float bgWidth;
    [HideInInspector] public Color color;
}

[System.Serializable]
public class SP_MissileWeaponOnUi
{
    public ShipWeapons.GunType type;
    public Image icon;
}
