/*
 * Tracks which loadout preset is highlighted and fans each change out through an event, which
 * restyles the preset buttons and refreshes the primary and secondary weapon previews. Setting the
 * ID through the property or SetLoadoutPresetButtonOverlap raises the event, but writing the
 * public field directly does not. The same index selects the entry in LoadoutHandler's loadout
 * list whose weapons are spawned as main menu models.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class LoadoutModificationWeaponTabData
{
    public Button tabButton;
    public GameObject panelGO;
}

public class LoadoutSelectionMenu : MonoBehaviour
{
    //Weapon preview UI
    public LoadoutWeaponPreviewMenu primaryWeaponPreview;
    public LoadoutWeaponPreviewMenu secondaryWeaponPreview;

    public List<Button> loadoutPresetButtonList = new List<Button>();

    public int loadoutPresetButtonOverlapID;
    /// <summary>
    /// The setter raises the event on every assignment, even when the value is unchanged.
    /// </summary>
    public int LoadoutPresetButtonOverlapID { get { return loadoutPresetButtonOverlapID; } set { loadoutPresetButtonOverlapID = value; OnLoadoutPresetButtonOverlapIDChanged(loadoutPresetButtonOverlapID); } }

    /// <summary>
    /// The empty delegate lets the event be invoked without a null check before Start subscribes.
    /// </summary>
    public event Action<int> OnLoadoutPresetButtonOverlapIDChanged = delegate { };

    private void Start()
    {
        OnLoadoutPresetButtonOverlapIDChanged += UpdateLoadoutPresetButton;
        OnLoadoutPresetButtonOverlapIDChanged += UpdateLoadoutPreview;
    }

    private void OnDestroy()
    {
        OnLoadoutPresetButtonOverlapIDChanged -= UpdateLoadoutPresetButton;
        OnLoadoutPresetButtonOverlapIDChanged -= UpdateLoadoutPreview;
    }

    private void OnEnable()
    {
        // On the first enable, OnEnable runs before Start, so only the empty delegate receives
        // this call. Later enables refresh the highlight and the previews.
        OnLoadoutPresetButtonOverlapIDChanged(loadoutPresetButtonOverlapID);
    }

    public void SetLoadoutPresetButtonOverlap(int _id)
    {
        LoadoutPresetButtonOverlapID = _id;
    }

    void UpdateLoadoutPresetButton(int _loadoutID)
    {
        for (int i = 0; i < loadoutPresetButtonList.Count; ++i)
        {
            loadoutPresetButtonList[i].GetComponent<Image>().color = Color.white;
        }

        // Every button is reset to white first, then the chosen one gets half alpha. An ID outside
        // the list range throws.
        loadoutPresetButtonList[_loadoutID].GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.5f);
    }

    private void UpdateLoadoutPreview(int _loadoutID)
    {
        primaryWeaponPreview.UpdatePrimaryPreview(_loadoutID);
        secondaryWeaponPreview.UpdateSecondaryPreview(_loadoutID);
    }

    public void SpawnModelInMainMenu()
    {
        LoadoutMainMenuVisualHandler.instance.CreatePrimaryWeaponGO(LoadoutHandler.instance.loadoutList[LoadoutPresetButtonOverlapID].primaryWeapon);
        LoadoutMainMenuVisualHandler.instance.CreateSecondaryWeaponGO(LoadoutHandler.instance.loadoutList[LoadoutPresetButtonOverlapID].secondaryWeapon);
    }
}
