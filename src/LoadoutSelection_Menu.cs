/*
 * Lists the saved loadouts on buttons and shows the weapon and grenade cards of one of them,
 * reading LoadoutHandler.instance.loadoutList by index. OpenMenu names every button and then shows
 * loadout 0. SelectLoadout redraws only the 2D cards, while UpdateEnvironementPreview separately
 * tells Loadout_Environement which loadout to show in 3D, so a button can trigger either one or
 * both.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LoadoutSelection_Menu : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Button i shows loadout i, so loadoutList needs at least as many entries as this list.
    /// </summary>
    [Header("Loadout Button")] [SerializeField] List<Button> loadoutButtons = new List<Button>();
    [Header("Primary Weapon Preview")] [SerializeField] TMP_Text primaryWeaponName;
                                       [SerializeField] Image primaryWeaponLogo;
                                       [SerializeField] TMP_Text primaryWeaponCategorie;
                                       [SerializeField] TMP_Text primaryWeaponType;

    [Header("Secondary Weapon Preview")]    [SerializeField] TMP_Text secondaryWeaponName;
                                            [SerializeField] Image secondaryWeaponLogo;
                                            [SerializeField] TMP_Text secondaryWeaponCategorie;
                                            [SerializeField] TMP_Text secondaryWeaponType;

    [Header("Grenade Preview")] [SerializeField] Image grenade1Logo;
    [SerializeField] TMP_Text grenade1Name;
    [SerializeField] Image grenade2Logo;
    [SerializeField] TMP_Text grenade2Name;
    [SerializeField] Image grenade3Logo;
    [SerializeField] TMP_Text grenade3Name;

    [Header("Environement Preview")] [SerializeField] Loadout_Environement loadoutEnvironement;

    private MenuPanel menuPanel;
    #endregion

    #region Base Methods
    private void Start()
    {
        menuPanel = GetComponent<MenuPanel>();
    }
    #endregion

    #region ActualPanel Button
    /// <summary>
    /// The cards for loadout 0 are drawn only if the MenuPanel does not report isClosed when this
    /// runs.
    /// </summary>
    public void OpenMenu()
    {
        UpdateLoadoutsName();
        SelectLoadout(0);
    }

    public void UpdateLoadoutsName()
    {

        // Writes to the first TMP_Text found on the button or its children.
        for (int i = 0; i < loadoutButtons.Count; i++)
        {
            loadoutButtons[i].GetComponentInChildren<TMP_Text>().text = LoadoutHandler.instance.loadoutList[i].loadoutName;
        }
    }
    /// <summary>
    /// Stores no selection and leaves the 3D scene alone; each call simply redraws the cards from
    /// _id.
    /// </summary>
    public void SelectLoadout(int _id)
    {
        if (menuPanel.isClosed)
            return;

        ChangePrimaryWeaponPreview(_id);
        ChangeSecondaryWeaponPreview(_id);
        ChangeGrenadePreview(_id);
    }

    /// <summary>
    /// The selection must be set before UpdateLoadoutPreview so that the refresh draws the new
    /// loadout.
    /// </summary>
    public void UpdateEnvironementPreview(int _id)
    {
        if (menuPanel.isClosed)
            return;

        loadoutEnvironement.SetSelectedLoadout(_id);
        loadoutEnvironement.UpdateLoadoutPreview();
    }

    private void ChangePrimaryWeaponPreview(int _id)
    {
        Gun loadoutPrimaryWeapon = LoadoutHandler.instance.loadoutList[_id].primaryWeapon;

        primaryWeaponName.text = loadoutPrimaryWeapon.gunName;
        primaryWeaponLogo.sprite = GunHandler.instance.GetGunLogo(loadoutPrimaryWeapon);
        primaryWeaponCategorie.text = GunHandler.instance.GetGunCategorieName(loadoutPrimaryWeapon);
        primaryWeaponType.text = GunHandler.instance.GetGunTypeName(loadoutPrimaryWeapon);
    }
    private void ChangeSecondaryWeaponPreview(int _id)
    {
        Gun loadoutSecondaryWeapon = LoadoutHandler.instance.loadoutList[_id].secondaryWeapon;

        secondaryWeaponName.text = loadoutSecondaryWeapon.gunName;
        secondaryWeaponLogo.sprite = GunHandler.instance.GetGunLogo(loadoutSecondaryWeapon);
        secondaryWeaponCategorie.text = GunHandler.instance.GetGunCategorieName(loadoutSecondaryWeapon);
        secondaryWeaponType.text = GunHandler.instance.GetGunTypeName(loadoutSecondaryWeapon);
    }
    /// <summary>
    /// Reads slotThrowables at fixed indices 0 to 2, so each loadout needs at least three slots.
    /// </summary>
    private void ChangeGrenadePreview(int _id)
    {
        SlotThrowable loadoutGrenade1 = LoadoutHandler.instance.loadoutList[_id].slotThrowables[0];
        grenade1Logo.sprite = MenuGunHandler.instance.GetGrenadeLogo(loadoutGrenade1);
        grenade1Name.text = MenuGunHandler.instance.GetGrenadeName(loadoutGrenade1);

        SlotThrowable loadoutGrenade2 = LoadoutHandler.instance.loadoutList[_id].slotThrowables[1];
        grenade2Logo.sprite = MenuGunHandler.instance.GetGrenadeLogo(loadoutGrenade2);
        grenade2Name.text = MenuGunHandler.instance.GetGrenadeName(loadoutGrenade2);

        SlotThrowable loadoutGrenade3 = LoadoutHandler.instance.loadoutList[_id].slotThrowables[2];
        grenade3Logo.sprite = MenuGunHandler.instance.GetGrenadeLogo(loadoutGrenade3);
        grenade3Name.text = MenuGunHandler.instance.GetGrenadeName(loadoutGrenade3);
    }
    #endregion
}
