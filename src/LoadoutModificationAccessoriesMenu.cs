/*
 * Lets the player pick a sight for the primary or secondary gun of one loadout, using a single
 * crosshair tab whose buttons each map to a sight. The loadout index is copied from
 * LoadoutModificationMenu when InitModificationAccessoriesMenu runs. The weapon in use comes from
 * isPrimaryWeapon, so SetIsPrimaryWeapon has to be called before init for the tab and buttons to
 * reflect the right gun. Guns in the SNIPER category get the tab disabled and hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadoutModificationAccessoriesMenu : MonoBehaviour
{
    public List<LoadoutModificationCrosshairData> crosshairList = new List<LoadoutModificationCrosshairData>();
    public int selectedLoadout;
    public bool isPrimaryWeapon = true;
    public LoadoutModificationMenu loadoutModificationMenu;

    public LoadoutModificationWeaponTabData crosshairTab;
    /// <summary>
    /// Set to crosshairTab when that tab is opened; nothing here ever clears it.
    /// </summary>
    public LoadoutModificationWeaponTabData selectedTab;

    public void InitModificationAccessoriesMenu() 
    {
        selectedLoadout = loadoutModificationMenu.selectedLoadout;
        InitTab();
        InitAccessory();
    }

    public void SetIsPrimaryWeapon(bool _is) 
    {
        isPrimaryWeapon = _is;
    }

    /// <summary>
    /// Finds the entry whose button was clicked, writes its sight (possibly null) to the chosen
    /// gun, then refreshes which buttons are enabled; a button not in the list changes nothing.
    /// </summary>
    public void ChangeAccessory(Button _button)
    {
        foreach (LoadoutModificationCrosshairData data in crosshairList)
        {
            if (data.button == _button)
            {
                if (isPrimaryWeapon)
                {
                    LoadoutHandler.instance.loadoutList[selectedLoadout].ChangePrimaryWeaponSight(data.sight);
                }
                else
                {
                    LoadoutHandler.instance.loadoutList[selectedLoadout].ChangeSecondaryWeaponSight(data.sight);
                }
                InitAccessory();
                return;
            }
        }
    }

    public void ChangeTab(Button _tab)
    {
        crosshairTab.tabButton.interactable = true;

        crosshairTab.panelGO.SetActive(false);

        if (_tab == crosshairTab.tabButton)
        {
            crosshairTab.tabButton.interactable = false;
            crosshairTab.panelGO.SetActive(true);
            selectedTab = crosshairTab;
        }

        // The sniper check runs after the tab is shown, so for a SNIPER gun the tab ends disabled
        // and hidden even when it was the one clicked.
        if (isPrimaryWeapon)
        {
            if (LoadoutHandler.instance.loadoutList[selectedLoadout].primaryWeapon.categorie == GunCategorie.SNIPER)
            {
                crosshairTab.tabButton.interactable = false;
                crosshairTab.panelGO.SetActive(false);
            }
        }
        else
        {
            if (LoadoutHandler.instance.loadoutList[selectedLoadout].secondaryWeapon.categorie == GunCategorie.SNIPER)
            {
                crosshairTab.tabButton.interactable = false;
                crosshairTab.panelGO.SetActive(false);
            }
        }
    }

    private void InitTab() 
    {
        if (isPrimaryWeapon)
        {
            if (LoadoutHandler.instance.loadoutList[selectedLoadout].primaryWeapon.categorie == GunCategorie.SNIPER)
            {
                crosshairTab.tabButton.interactable = false;
                crosshairTab.panelGO.SetActive(false);
                // Returning here leaves selectedTab with whatever value it held before.
                return;
            }
        }
        else 
        {
            if (LoadoutHandler.instance.loadoutList[selectedLoadout].secondaryWeapon.categorie == GunCategorie.SNIPER)
            {
                crosshairTab.tabButton.interactable = false;
                crosshairTab.panelGO.SetActive(false);
                return;
            }
        }
        crosshairTab.tabButton.interactable = false;
        selectedTab = crosshairTab;
        crosshairTab.panelGO.SetActive(true);
    }

    /// <summary>
    /// Enables every button, then disables the one matching the current sight. That is the entry
    /// with a null sight when the gun has none, otherwise the entries whose accesoryName equals the
    /// current sight's. With no sight on the gun, every entry that has a sight stays enabled.
    /// </summary>
    private void InitAccessory()
    {
        GunSight currentSight = isPrimaryWeapon
            ? LoadoutHandler.instance.loadoutList[selectedLoadout].primaryWeapon.sight
            : LoadoutHandler.instance.loadoutList[selectedLoadout].secondaryWeapon.sight;

        foreach (LoadoutModificationCrosshairData data in crosshairList)
        {
            data.button.interactable = true;

            if (data.sight == null)
            {
                if (currentSight == null)
                {
                    data.button.interactable = false;
                }
            }
            else 
            {
                if (currentSight != null)
                {
                    if (isPrimaryWeapon)
                    {
                        if (data.sight.accesoryName == LoadoutHandler.instance.loadoutList[selectedLoadout].primaryWeapon.sight.accesoryName)
                        {
                            data.button.interactable = false;
                        }
                    }
                    else
                    {
                        if (data.sight.accesoryName == LoadoutHandler.instance.loadoutList[selectedLoadout].secondaryWeapon.sight.accesoryName)
                        {
                            data.button.interactable = false;
                        }
                    }
                }
            }
        }
    }
}
