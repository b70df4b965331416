/*
 * Drives the screen that edits one loadout. It reads the loadout at index selectedLoadout from
 * LoadoutHandler.instance.loadoutList and fills the title, the primary and secondary weapon cards
 * and three grenade cards from it, using GunHandler and MenuGunHandler for logos and labels. A
 * caller sets the index with InitSelectedLoadout before calling UpdatePreview, because every
 * preview and edit method reads that field. Grenade changes write to the loadout, redraw the
 * grenade cards and ask Loadout_Environement to redraw the 3D preview. The other handlers toggle
 * the grenade selection panels, switch which virtual camera GameObject is active, and keep the
 * loadout name in step with an input field.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.UI;

public class LoadoutModification_Menu : MonoBehaviour
{
    #region Variable
    /// <summary>
    /// Shows the loadout's name; the underline below is sized from this text's bounds.
    /// </summary>
    [Header("Menu Title")] [SerializeField] TMP_Text title;
    /// <summary>
    /// Only its width changes, in UpdateTitleUnderlineCoroutine; the height is always set to 1.
    /// </summary>
    [SerializeField] RectTransform titleUnderline;

    [Header("Primary Weapon Preview")]  [SerializeField] TMP_Text primaryWeaponName;
                                        [SerializeField] Image primaryWeaponLogo;
                                        [SerializeField] TMP_Text primaryWeaponCategorie;
                                        [SerializeField] TMP_Text primaryWeaponType;

    [Header("Secondary Weapon Preview")]    [SerializeField] TMP_Text secondaryWeaponName;
                                            [SerializeField] Image secondaryWeaponLogo;
                                            [SerializeField] TMP_Text secondaryWeaponCategorie;
                                            [SerializeField] TMP_Text secondaryWeaponType;

    /// <summary>
    /// Slot 1, 2 and 3 map to slotThrowables indices 0, 1 and 2 of the selected loadout.
    /// </summary>
    [Header("Grenade Preview")] [SerializeField] Image grenade1Logo; 
                                [SerializeField] TMP_Text grenade1Name; 
                                [SerializeField] Image grenade2Logo; 
                                [SerializeField] TMP_Text grenade2Name; 
                                [SerializeField] Image grenade3Logo; 
                                [SerializeField] TMP_Text grenade3Name;

    /// <summary>
    /// The ActiveGrenade handlers close the two panels they do not toggle, so at most one of these
    /// is left open by them.
    /// </summary>
    [Header("Grenade Selection")] [SerializeField] GameObject grenade1Panel; 
                                  [SerializeField] GameObject grenade2Panel; 
                                  [SerializeField] GameObject grenade3Panel;

    /// <summary>
    /// The ActiveCam methods call DisableAllCam, which turns off all five of these, and then enable
    /// one.
    /// </summary>
    [Header("Environement Virtual Cam")]    [SerializeField] GameObject vcam_Default;
                                            [SerializeField] GameObject vcam_PrimaryWeapon; 
                                            [SerializeField] GameObject vcam_PrimaryWeaponAttachment;
                                            [SerializeField] GameObject vcam_SecondaryWeapon; 
                                            [SerializeField] GameObject vcam_Grenade;

    [Header("Environement Preview")]    [SerializeField] Loadout_Environement loadoutEnvironement;

    [Header("Loadout Name")] [SerializeField] TMP_InputField loadoutNameInputField;

    [Header("PrimaryAttachment")] [SerializeField] GameObject primaryAttachmentPanel;

    /// <summary>
    /// Fetched from this GameObject in Start; the handlers return early while its isClosed flag is
    /// set.
    /// </summary>
    private MenuPanel menuPanel;

    /// <summary>
    /// Index into LoadoutHandler.instance.loadoutList for the loadout being edited. It is public
    /// because LoadoutPrimaryWeapon_Menu and LoadoutPrimaryWeaponAttachment_Menu read it too.
    /// </summary>
    [HideInInspector] public int selectedLoadout;

    #endregion
    #region Base Methode
    void Start()
    {
        menuPanel = GetComponent<MenuPanel>();
    }
    #endregion

    #region Title
    /// <summary>
    /// Waits one frame so that the bounds it measures belong to the text assigned just before the
    /// coroutine started. The width is the right edge of the text bounds plus 100; for example, a
    /// title ending at x = 250 gives an underline 350 wide.
    /// </summary>
    IEnumerator UpdateTitleUnderlineCoroutine()
    {
        yield return null;
        titleUnderline.sizeDelta = new Vector2(title.bounds.max.x + 100, 1);
    }
    #endregion

    #region Preview

    /// <summary>
    /// Only stores the index; nothing is redrawn until UpdatePreview is called.
    /// </summary>
    public void InitSelectedLoadout(int _id)
    {
        selectedLoadout= _id;
    }
    /// <summary>
    /// The helpers index into the list and dereference both weapons directly, so the index must be
    /// valid and the loadout must hold a primary weapon, a secondary weapon and at least three
    /// throwable slots.
    /// </summary>
    public void UpdatePreview()
    {
        UpdateTitle();
        ChangePrimaryWeaponPreview(selectedLoadout);
        ChangeSecondaryWeaponPreview(selectedLoadout);
        ChangeGrenadePreview(selectedLoadout);
    }

    private void UpdateTitle()
    {
        title.text = LoadoutHandler.instance.loadoutList[selectedLoadout].loadoutName;
        // The underline is recomputed whenever the title changes, both here and after a rename
        // through ChangeLoadoutName.
        StartCoroutine(UpdateTitleUnderlineCoroutine());
    }
    private void ChangePrimaryWeaponPreview(int _id)
    {
        Gun loadoutPrimaryWeapon = LoadoutHandler.instance.loadoutList[_id].primaryWeapon;

        primaryWeaponName.text = loadoutPrimaryWeapon.gunName;
        primaryWeaponLogo.sprite = GunHandler.instance.GetGunLogo(loadoutPrimaryWeapon);
        primaryWeaponCategorie.text = GunHandler.instance.GetGunCategorieName(loadoutPrimaryWeapon);
        primaryWeaponType.text = GunHandler.instance.GetGunTypeName(loadoutPrimaryWeapon);
        // Hides the attachment panel when the gun's category is SNIPER and shows it for any other
        // category.
        primaryAttachmentPanel.SetActive(loadoutPrimaryWeapon.categorie != GunCategorie.SNIPER);
    }
    private void ChangeSecondaryWeaponPreview(int _id)
    {
        Gun loadoutSecondaryWeapon = LoadoutHandler.instance.loadoutList[_id].secondaryWeapon;

        secondaryWeaponName.text = loadoutSecondaryWeapon.gunName;
        secondaryWeaponLogo.sprite = GunHandler.instance.GetGunLogo(loadoutSecondaryWeapon);
        secondaryWeaponCategorie.text = GunHandler.instance.GetGunCategorieName(loadoutSecondaryWeapon);
        secondaryWeaponType.text = GunHandler.instance.GetGunTypeName(loadoutSecondaryWeapon);
    }
    private void ChangeGrenadePreview(int _id)
    {
        // Each slot is read by a fixed index, so slotThrowables needs at least three entries.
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

    #region Grenade Panel
    /// <summary>
    /// Toggles the slot 1 panel and closes the other two. When the toggle leaves slot 1 closed, it
    /// clears the EventSystem selection so that no UI element stays selected.
    /// </summary>
    public void ActiveGrenade1Panel()
    {
        if (menuPanel.isClosed)
            return;

        grenade1Panel.SetActive(!grenade1Panel.activeSelf);
        grenade2Panel.SetActive(false);
        grenade3Panel.SetActive(false);

        if (!grenade1Panel.activeSelf)
            EventSystem.current.SetSelectedGameObject(null);
    }
    /// <summary>
    /// Same as ActiveGrenade1Panel, but for slot 2.
    /// </summary>
    public void ActiveGrenade2Panel()
    {
        if (menuPanel.isClosed)
            return;

        grenade2Panel.SetActive(!grenade2Panel.activeSelf);
        grenade1Panel.SetActive(false);
        grenade3Panel.SetActive(false);

        if (!grenade2Panel.activeSelf)
            EventSystem.current.SetSelectedGameObject(null);
    }
    public void ActiveGrenade3Panel()
    {
        if (menuPanel.isClosed)
            return;

        grenade3Panel.SetActive(!grenade3Panel.activeSelf);
        grenade1Panel.SetActive(false);
        grenade2Panel.SetActive(false);

        if (!grenade3Panel.activeSelf)
            EventSystem.current.SetSelectedGameObject(null);
    }
    /// <summary>
    /// Clears the selection every time, unlike the toggles, which clear it only when their own
    /// panel ends up closed.
    /// </summary>
    public void DisableAllGrenadePanel()
    {
        if (menuPanel.isClosed)
            return;

        grenade1Panel.SetActive(false);
        grenade2Panel.SetActive(false);
        grenade3Panel.SetActive(false);
        EventSystem.current.SetSelectedGameObject(null);
    }

    /// <summary>
    /// The loadout is changed first, so that the card redraw and the 3D preview refresh that follow
    /// both read the new grenade. The string is passed to the loadout's ChangeGrenade1 as is.
    /// </summary>
    public void ChangeGrenade1(string _newGrenade)
    {
        if (menuPanel.isClosed)
            return;

        LoadoutHandler.instance.loadoutList[selectedLoadout].ChangeGrenade1(_newGrenade);
        ChangeGrenadePreview(selectedLoadout);
        loadoutEnvironement.UpdateLoadoutPreview();
    }
    public void ChangeGrenade2(string _newGrenade)
    {
        if (menuPanel.isClosed)
            return;

        LoadoutHandler.instance.loadoutList[selectedLoadout].ChangeGrenade2(_newGrenade);
        ChangeGrenadePreview(selectedLoadout);
        loadoutEnvironement.UpdateLoadoutPreview();
    }
    public void ChangeGrenade3(string _newGrenade)
    {
        if (menuPanel.isClosed)
            return;

        LoadoutHandler.instance.loadoutList[selectedLoadout].ChangeGrenade3(_newGrenade);
        ChangeGrenadePreview(selectedLoadout);
        loadoutEnvironement.UpdateLoadoutPreview();
    }

    #endregion

    #region Enviroement

    /// <summary>
    /// Unlike the other camera handlers, this one does not check menuPanel.isClosed, so it switches
    /// to the default camera even while the panel reports closed.
    /// </summary>
    public void ActiveCamDefault()
    {
        DisableAllCam();
        vcam_Default.SetActive(true);
    }
    public void ActiveCamPrimaryWeapon()
    {
        if (menuPanel.isClosed)
            return;

        DisableAllCam();
        vcam_PrimaryWeapon.SetActive(true);
    }
    public void ActiveCamSecondaryWeapon()
    {
        if (menuPanel.isClosed)
            return;

        DisableAllCam();
        vcam_SecondaryWeapon.SetActive(true);
    }
    public void ActiveCamGrenade()
    {
        if (menuPanel.isClosed)
            return;

        DisableAllCam();
        vcam_Grenade.SetActive(true);
    }

    /// <summary>
    /// Also turns off the attachment camera, which LoadoutPrimaryWeaponAttachment_Menu enables
    /// without disabling the others.
    /// </summary>
    void DisableAllCam()
    {
        vcam_Default.SetActive(false);

        vcam_PrimaryWeapon.SetActive(false);
        vcam_PrimaryWeaponAttachment.SetActive(false);

        vcam_SecondaryWeapon.SetActive(false);

        vcam_Grenade.SetActive(false);
    }
    #endregion

    #region LoadoutName
    /// <summary>
    /// Copies the stored name into the field, so editing starts from the loadout's current name.
    /// </summary>
    public void UpdateLoadoutNameInputField()
    {
        loadoutNameInputField.text = LoadoutHandler.instance.loadoutList[selectedLoadout].loadoutName;
    }

    /// <summary>
    /// Reads the field that is passed in rather than loadoutNameInputField, stores its text
    /// unchanged (an empty string included), then redraws the title and its underline.
    /// </summary>
    public void ChangeLoadoutName(TMP_InputField _inputField)
    {
        LoadoutHandler.instance.loadoutList[selectedLoadout].loadoutName = _inputField.text;
        UpdateTitle();
    }
    #endregion
}
