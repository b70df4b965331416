/*
 * Shows 3D models of the current primary and secondary guns in the main menu, spawning each one at
 * its own anchor point. Start shows loadout 0, and the create methods replace whichever model is
 * already shown for that slot.
 */
using System.Collections.Generic;
using UnityEngine;

public class LoadoutMainMenuVisualHandler : MonoBehaviour
{
    public static LoadoutMainMenuVisualHandler instance;
    public List<LoadoutMainMenuVisualData> weaponList = new List<LoadoutMainMenuVisualData>();

    [SerializeField] private Transform primaryWeaponPoint;
    [SerializeField] private Transform secondaryWeaponPoint;

    private GameObject primaryWeaponGO;
    private GameObject secondaryWeaponGO;

    [SerializeField] private GameObject loadoutCamera;

    private void Awake()
    {
        // Each Awake overwrites the static reference, so the latest instance to wake is the one
        // other code reaches.
        instance = this;
    }

    private void Start()
    {
        CreatePrimaryWeaponGO(LoadoutHandler.instance.loadoutList[0].primaryWeapon);
        CreateSecondaryWeaponGO(LoadoutHandler.instance.loadoutList[0].secondaryWeapon);
    }

    public void ActiveLoadoutCamera(bool _active) 
    {
        loadoutCamera.SetActive(_active);
    }
    #region WeaponVisual
    public void CreatePrimaryWeaponGO(Gun _gun) 
    {
        // The old model is destroyed before the lookup, so a gun with no matching model leaves the
        // slot empty.
        if (primaryWeaponGO != null) 
        {
            Destroy(primaryWeaponGO);
        }

        GameObject tempModel = FindGunModel(_gun);
        if (tempModel == null) return;
        primaryWeaponGO = Instantiate(tempModel, primaryWeaponPoint.position, primaryWeaponPoint.rotation);
    }

    public void CreateSecondaryWeaponGO(Gun _gun)
    {
        if (secondaryWeaponGO != null)
        {
            Destroy(secondaryWeaponGO);
        }

        GameObject tempModel = FindGunModel(_gun);
        if (tempModel == null) return;
        secondaryWeaponGO = Instantiate(tempModel, secondaryWeaponPoint.position, secondaryWeaponPoint.rotation);
    }

    /// <summary>
    /// Matches by gunName and returns the first matching entry's model, or null when no entry
    /// matches.
    /// </summary>
    private GameObject FindGunModel(Gun _gun) 
    {
        foreach (LoadoutMainMenuVisualData data in weaponList)
        {
            if (data.gun.gunName == _gun.gunName)
            {
                return data.model;
            }
        }
        return null;
    }
    #endregion
}
