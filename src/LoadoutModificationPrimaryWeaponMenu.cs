/*
 * Lets the player choose the primary gun of one loadout from four category lists, each with its
 * own tab and panel. Init copies the loadout index from LoadoutModificationMenu, opens the tab
 * whose list holds the current gun and disables that gun's button. Picking a button writes the
 * GetGun result for its entry to the loadout and refreshes the buttons. The 3D model in the main
 * menu changes only when SpawnPrimaryModelInMainMenu is called. Guns are compared by gunName
 * throughout.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadoutModificationPrimaryWeaponMenu : MonoBehaviour
{
    public List<LoadoutModificationWeaponData> assaultRifleList = new List<LoadoutModificationWeaponData>();
    public List<LoadoutModificationWeaponData> smgList = new List<LoadoutModificationWeaponData>();
    public List<LoadoutModificationWeaponData> sniperList = new List<LoadoutModificationWeaponData>();
    public List<LoadoutModificationWeaponData> shotgunList = new List<LoadoutModificationWeaponData>();
    public int selectedLoadout;
    public LoadoutModificationMenu loadoutModificationMenu;

    public LoadoutModificationWeaponTabData assaultRifleTab;
    public LoadoutModificationWeaponTabData smgTab;
    public LoadoutModificationWeaponTabData sniperTab;
    public LoadoutModificationWeaponTabData shotgunTab;
    /// <summary>
    /// The open tab, or null when InitTab found the current gun in no list.
    /// </summary>
    public LoadoutModificationWeaponTabData selectedTab;

    public void InitModificationPrimaryWeaponMenu() 
    {
        // Taken from the parent menu on each init, so a later change there is not seen until init
        // runs again.
        selectedLoadout = loadoutModificationMenu.selectedLoadout;
        InitTab();
        InitWeapon();
    }

    /// <summary>
    /// Searches the lists in the order assault rifle, SMG, sniper, shotgun and acts on the first
    /// entry whose button was clicked; a button found in no list changes nothing.
    /// </summary>
    public void ChangePrimaryWeapon(Button _button)
    {
        foreach (LoadoutModificationWeaponData data in assaultRifleList)
        {
            if (data.button == _button)
            {
                // Stores whatever GunHandler.GetGun returns for the entry's gun; the loadout's
                // sight setters later write to that returned object.
                LoadoutHandler.instance.loadoutList[selectedLoadout].ChangePrimaryWeapon(GunHandler.instance.GetGun(data.gun));
                // Refreshing re-enables the old gun's button and disables the new one's.
                InitWeapon();
                return;
            }
        }

        foreach (LoadoutModificationWeaponData data in smgList)
        {
            if (data.button == _button)
            {
                LoadoutHandler.instance.loadoutList[selectedLoadout].ChangePrimaryWeapon(GunHandler.instance.GetGun(data.gun));
                InitWeapon();
                return;
            }
        }

        foreach (LoadoutModificationWeaponData data in sniperList)
        {
            if (data.button == _button)
            {
                LoadoutHandler.instance.loadoutList[selectedLoadout].ChangePrimaryWeapon(GunHandler.instance.GetGun(data.gun));
                InitWeapon();
                return;
            }
        }

        foreach (LoadoutModificationWeaponData data in shotgunList)
        {
            if (data.button == _button)
            {
                LoadoutHandler.instance.loadoutList[selectedLoadout].ChangePrimaryWeapon(GunHandler.instance.GetGun(data.gun));
                InitWeapon();
                return;
            }
        }
    }

    /// <summary>
    /// Every tab is enabled and every panel hidden first, so only the matching tab ends open. A
    /// button that matches no tab leaves all panels hidden and selectedTab unchanged.
    /// </summary>
    public void ChangeTab(Button _tab)
    {
        assaultRifleTab.tabButton.interactable = true;
        smgTab.tabButton.interactable = true;
        sniperTab.tabButton.interactable = true;
        shotgunTab.tabButton.interactable = true;
        assaultRifleTab.panelGO.SetActive(false);
        smgTab.panelGO.SetActive(false);
        sniperTab.panelGO.SetActive(false);
        shotgunTab.panelGO.SetActive(false);
        if (_tab == assaultRifleTab.tabButton) 
        {
            assaultRifleTab.tabButton.interactable = false;
            assaultRifleTab.panelGO.SetActive(true);
            selectedTab = assaultRifleTab;
            return;
        }
        if (_tab == smgTab.tabButton)
        {
            smgTab.tabButton.interactable = false;
            smgTab.panelGO.SetActive(true);
            selectedTab = smgTab;
            return;
        }
        if (_tab == sniperTab.tabButton)
        {
            sniperTab.tabButton.interactable = false;
            sniperTab.panelGO.SetActive(true);
            selectedTab = sniperTab;
            return;
        }
        if (_tab == shotgunTab.tabButton)
        {
            shotgunTab.tabButton.interactable = false;
            shotgunTab.panelGO.SetActive(true);
            selectedTab = shotgunTab;
        }
    }

    /// <summary>
    /// Resets all tabs, then opens the first category, in the same order as ChangePrimaryWeapon,
    /// whose list contains the current gun's name. Example: with a current gun listed only in
    /// smgList, the SMG tab ends disabled with its panel shown, and the others end enabled and
    /// hidden.
    /// </summary>
    private void InitTab()
    {
        assaultRifleTab.tabButton.interactable = true;
        smgTab.tabButton.interactable = true;
        sniperTab.tabButton.interactable = true;
        shotgunTab.tabButton.interactable = true;
        // Cleared here so that a gun found in no list leaves no tab marked as open.
        selectedTab = null;
        assaultRifleTab.panelGO.SetActive(false);
        smgTab.panelGO.SetActive(false);
        sniperTab.panelGO.SetActive(false);
        shotgunTab.panelGO.SetActive(false);
        foreach (LoadoutModificationWeaponData data in assaultRifleList)
        {
            if (data.gun.gunName == LoadoutHandler.instance.loadoutList[selectedLoadout].primaryWeapon.gunName)
            {
                assaultRifleTab.tabButton.interactable = false;
                assaultRifleTab.panelGO.SetActive(true);
                selectedTab = assaultRifleTab;
                return;
            }
        }

        foreach (LoadoutModificationWeaponData data in smgList)
        {
            if (data.gun.gunName == LoadoutHandler.instance.loadoutList[selectedLoadout].primaryWeapon.gunName)
            {
                smgTab.tabButton.interactable = false;
                smgTab.panelGO.SetActive(true);
                selectedTab = smgTab;
                return;
            }
        }

        foreach (LoadoutModificationWeaponData data in sniperList)
        {
            if (data.gun.gunName == LoadoutHandler.instance.loadoutList[selectedLoadout].primaryWeapon.gunName)
            {
                sniperTab.tabButton.interactable = false;
                sniperTab.panelGO.SetActive(true);
                selectedTab = sniperTab;
                return;
            }
        }

        foreach (LoadoutModificationWeaponData data in shotgunList)
        {
            if (data.gun.gunName == LoadoutHandler.instance.loadoutList[selectedLoadout].primaryWeapon.gunName)
            {
                shotgunTab.tabButton.interactable = false;
                shotgunTab.panelGO.SetActive(true);
                selectedTab = shotgunTab;
                return;
            }
        }
    }
    
    /// <summary>
    /// Enables each button and disables any whose gun shares the current gun's name; if the same
    /// gun is listed twice, both buttons are disabled.
    /// </summary>
    private void InitWeapon() 
    {
        foreach (LoadoutModificationWeaponData data in assaultRifleList)
        {
            data.button.interactable = true;

            if (data.gun.gunName == LoadoutHandler.instance.loadoutList[selectedLoadout].primaryWeapon.gunName)
            {
                data.button.interactable = false;
            }
        }

        foreach (LoadoutModificationWeaponData data in smgList)
        {
            data.button.interactable = true;

            if (data.gun.gunName == LoadoutHandler.instance.loadoutList[selectedLoadout].primaryWeapon.gunName)
            {
                data.button.interactable = false;
            }
        }

        foreach (LoadoutModificationWeaponData data in sniperList)
        {
            data.button.interactable = true;

            if (data.gun.gunName == LoadoutHandler.instance.loadoutList[selectedLoadout].primaryWeapon.gunName)
            {
                data.button.interactable = false;
            }
        }

        foreach (LoadoutModificationWeaponData data in shotgunList)
        {
            data.button.interactable = true;

            if (data.gun.gunName == LoadoutHandler.instance.loadoutList[selectedLoadout].primaryWeapon.gunName)
            {
                data.button.interactable = false;
            }
        }
    }

    /// <summary>
    /// Shows the current primary gun's model at the main menu's primary anchor, replacing the one
    /// already shown.
    /// </summary>
    public void SpawnPrimaryModelInMainMenu() 
    {
        LoadoutMainMenuVisualHandler.instance.CreatePrimaryWeaponGO(LoadoutHandler.instance.loadoutList[selectedLoadout].primaryWeapon);
    }
}
