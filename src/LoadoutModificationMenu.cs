/*
 * Holds which loadout is being edited and fills in its name and both weapon previews. The weapon
 * and accessory sub-menus copy selectedLoadout when they initialize, so SetSelectedLoadout must
 * run before them.
 */
using TMPro;
using UnityEngine;

public class LoadoutModificationMenu : MonoBehaviour
{
    public int selectedLoadout;
    public TMP_Text loadoutNameText;
    public LoadoutWeaponPreviewMenu primaryWeaponPreview;
    public LoadoutWeaponPreviewMenu secondaryWeaponPreview;

    public void SetSelectedLoadout(int _selected)
    {
        selectedLoadout = _selected;
    }

    public void InitModificationMenu() 
    {
        loadoutNameText.text = LoadoutHandler.instance.loadoutList[selectedLoadout].loadoutName;
        primaryWeaponPreview.UpdatePrimaryPreview(selectedLoadout);
        secondaryWeaponPreview.UpdateSecondaryPreview(selectedLoadout);
    }
}
