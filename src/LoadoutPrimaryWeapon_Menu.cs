/*
 * Shows which primary weapon the selected loadout holds by enabling one of five highlight images,
 * and lets buttons change that weapon or preview another one in the 3D scene. The loadout index
 * comes from LoadoutModification_Menu.selectedLoadout, and guns are looked up by name through
 * GunHandler.
 */
using UnityEngine;

public class LoadoutPrimaryWeapon_Menu : MonoBehaviour
{
    #region Variables
    [Header("Loadout Modification Menu")] [SerializeField] LoadoutModification_Menu loadoutModificationMenu;

    [Header("Selected Weapon Images")]  [SerializeField] GameObject akSelectedImg;
                                        [SerializeField] GameObject m3a2SelectedImg;
                                        [SerializeField] GameObject razorSelectedImg;
                                        [SerializeField] GameObject vectorSelectedImg;
                                        [SerializeField] GameObject hsrcSelectedImg;

    [Header("Environement Virtual Cam")] [SerializeField] GameObject vcam_PrimaryWeapon;

    [Header("Environement Preview")] [SerializeField] Loadout_Environement loadoutEnvironement;

    private MenuPanel menuPanel;

    #endregion

    #region Base Methods
    void Start()
    {
        menuPanel = GetComponent<MenuPanel>();
    }
    #endregion

    #region Primary Weapon
    /// <summary>
    /// Turns all five images off first, so at most one is left on. The name comparison is exact and
    /// case-sensitive: a gun name outside the five compared strings, such as "ak", leaves none
    /// shown.
    /// </summary>
    public void UpdateSelectedWeapon()
    {
        akSelectedImg.SetActive(false);
        m3a2SelectedImg.SetActive(false);
        razorSelectedImg.SetActive(false);
        vectorSelectedImg.SetActive(false);
        hsrcSelectedImg.SetActive(false);

        string primaryWeapon = LoadoutHandler.instance.loadoutList[loadoutModificationMenu.selectedLoadout].primaryWeapon.gunName;

        if(primaryWeapon == "AK")
        {
            akSelectedImg.SetActive(true);
        }
        else if(primaryWeapon == "M3A2")
        {
            m3a2SelectedImg.SetActive(true);
        }
        else if (primaryWeapon == "Razor")
        {
            razorSelectedImg.SetActive(true);
        }
        else if (primaryWeapon == "Vector")
        {
            vectorSelectedImg.SetActive(true);
        }
        else if (primaryWeapon == "HSRC")
        {
            hsrcSelectedImg.SetActive(true);
        }
    }

    /// <summary>
    /// Stores the gun in the loadout and moves the highlight; it does not refresh the 3D scene,
    /// which SetPrimaryWeaponPreview does separately.
    /// </summary>
    public void ChangePrimaryWeapon(string _gun)
    {
        if (menuPanel.isClosed)
            return;

        LoadoutHandler.instance.loadoutList[loadoutModificationMenu.selectedLoadout].ChangePrimaryWeapon(GunHandler.instance.GetGun(_gun));

        UpdateSelectedWeapon();
    }
    /// <summary>
    /// Sends the named gun to the 3D scene without changing the stored loadout.
    /// </summary>
    public void SetPrimaryWeaponPreview(string _gun)
    {
        if (menuPanel.isClosed)
            return;

        loadoutEnvironement.SetPrimaryWeaponPreview(GunHandler.instance.GetGun(_gun));
    }
    #endregion

    #region Environement VCam

    public void ActiveCamPrimaryWeapon()
    {
        if (menuPanel.isClosed)
            return;

        // Enables this camera without turning any other off.
        vcam_PrimaryWeapon.SetActive(true);
    }


    #endregion
}
