/*
 * Follows the primary menu's flow for the secondary gun, with one handgun list and tab. Init
 * copies the loadout index, opens the handgun tab only if the current secondary is listed, and
 * disables the current gun's button. Picks write the GetGun result to the loadout and refresh the
 * buttons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadoutModificationSecondaryWeaponMenu : MonoBehaviour
{
    public List<LoadoutModificationWeaponData> handgunList = new List<LoadoutModificationWeaponData>();
    public int selectedLoadout;
    public LoadoutModificationMenu loadoutModificationMenu;

    public LoadoutModificationWeaponTabData handgunTab;
    public LoadoutModificationWeaponTabData selectedTab;

    public void InitModificationSecondaryWeaponMenu()
    {
        selectedLoadout = loadoutModificationMenu.selectedLoadout;
        InitTab();
        InitWeapon();
    }

    public void ChangeSecondaryWeapon(Button _button)
    {
        foreach (LoadoutModificationWeaponData data in handgunList)
        {
            if (data.button == _button)
            {
                LoadoutHandler.instance.loadoutList[selectedLoadout].ChangeSecondaryWeapon(GunHandler.instance.GetGun(data.gun));
                InitWeapon();
                return;
            }
        }
    }

    public void ChangeTab(Button _tab)
    {
        handgunTab.tabButton.interactable = true;

        handgunTab.panelGO.SetActive(false);

        // Clicking anything other than the handgun tab leaves its panel hidden and selectedTab
        // unchanged.
        if (_tab == handgunTab.tabButton)
        {
            handgunTab.tabButton.interactable = false;
            handgunTab.panelGO.SetActive(true);
            selectedTab = handgunTab;
        }
    }

    private void InitTab()
    {
        handgunTab.tabButton.interactable = true;
        // Stays null, with the panel hidden, when the current secondary is not in handgunList.
        selectedTab = null;
        handgunTab.panelGO.SetActive(false);
        foreach (LoadoutModificationWeaponData data in handgunList)
        {
            if (data.gun.gunName == LoadoutHandler.instance.loadoutList[selectedLoadout].secondaryWeapon.gunName)
            {
                handgunTab.tabButton.interactable = false;
                handgunTab.panelGO.SetActive(true);
                selectedTab = handgunTab;
                return;
            }
        }
    }

    private void InitWeapon()
    {
        foreach (LoadoutModificationWeaponData data in handgunList)
        {
            data.button.interactable = true;

            // Names are compared, so a gun object that differs from the entry's but shares its
            // gunName still counts as current.
            if (data.gun.gunName == LoadoutHandler.instance.loadoutList[selectedLoadout].secondaryWeapon.gunName)
            {
                data.button.interactable = false;
            }
        }
    }

    /// <summary>
    /// Replaces the secondary model shown in the main menu with the current secondary gun's model.
    /// </summary>
    public void SpawnSecondaryModelInMainMenu()
    {
        LoadoutMainMenuVisualHandler.instance.CreateSecondaryWeaponGO(LoadoutHandler.instance.loadoutList[selectedLoadout].secondaryWeapon);
    }
}
