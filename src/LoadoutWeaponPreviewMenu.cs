/*
 * Fills a name label, a category label and a logo image from one weapon of a loadout. The two
 * methods differ only in reading the primary or the secondary slot.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LoadoutWeaponPreviewMenu : MonoBehaviour
{
    public TMP_Text weaponNameText;
    public TMP_Text weaponCategorieText;
    public Image weaponImage;

    /// <summary>
    /// _loadoutID indexes LoadoutHandler's loadoutList directly, with no range check.
    /// </summary>
    public void UpdatePrimaryPreview(int _loadoutID)
    {
        Gun _gun = LoadoutHandler.instance.loadoutList[_loadoutID].primaryWeapon;

        weaponNameText.text = _gun.gunName;
        weaponCategorieText.text = GunHandler.instance.GetGunCategorieName(_gun);
        weaponImage.sprite = GunHandler.instance.GetGunLogo(_gun);
    }

    public void UpdateSecondaryPreview(int _loadoutID)
    {
        Gun _gun = LoadoutHandler.instance.loadoutList[_loadoutID].secondaryWeapon;

        weaponNameText.text = _gun.gunName;
        weaponCategorieText.text = GunHandler.instance.GetGunCategorieName(_gun);
        weaponImage.sprite = GunHandler.instance.GetGunLogo(_gun);
    }
}
