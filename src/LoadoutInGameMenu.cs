/*
 * Drives the in-game loadout screen: it labels one button per loadout, lets the player pick a
 * loadout in LoadoutHandler, and fills the primary, secondary and grenade preview widgets for a
 * given index. On enable it frees and shows the cursor. The isFirst flag separates the first
 * opening, which has no back button and ignores Escape, from later ones. The first close also
 * reveals the team selection panel and clears the flag. OpenMenu and CloseMenu swap visibility
 * with the menu that opened this one.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class LoadoutInGameMenu : MonoBehaviour
{
    [Header("Loadout Button")]
    [SerializeField] private List<Button> loadoutButtons = new List<Button>();

    [Header("Primary Weapon Preview")]
    [SerializeField] private TMP_Text primaryWeaponName;
    [SerializeField] private Image primaryWeaponLogo;
    [SerializeField] private TMP_Text primaryWeaponCategorie;
    [SerializeField] private TMP_Text primaryWeaponType;

    [Header("Secondary Weapon Preview")]
    [SerializeField] private TMP_Text secondaryWeaponName;
    [SerializeField] private Image secondaryWeaponLogo;
    [SerializeField] private TMP_Text secondaryWeaponCategorie;
    [SerializeField] private TMP_Text secondaryWeaponType;

    [Header("Grenade Preview")]
    [SerializeField] private Image grenade1Logo;
    [SerializeField] private TMP_Text grenade1Name;
    [SerializeField] private Image grenade2Logo;
    [SerializeField] private TMP_Text grenade2Name;
    [SerializeField] private Image grenade3Logo;
    [SerializeField] private TMP_Text grenade3Name;

    [Header("Grenade Logo")]
    [SerializeField] private Sprite heLogo;
    [SerializeField] private Sprite smokeLogo;
    [SerializeField] private Sprite flashLogo;
    [SerializeField] private Sprite shieldLogo;

    [Header("Back")]
    [SerializeField] private Button backButton;

    private GameObject prevMenu;
    /// <summary>
    /// Stays true until the first CloseMenu, which is the only place that clears it.
    /// </summary>
    private bool isFirst = true;

    private void OnEnable()
    {
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
        UpdateLoadoutsName();
    }

    private void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape) && !isFirst && gameObject.activeSelf) 
        {
            CloseMenu();
        }
    }

    private void UpdateLoadoutsName() 
    {
        // Button i shows the name of loadout i, so loadoutList needs at least as many entries as
        // there are buttons.
        for (int i = 0; i < loadoutButtons.Count; i += 1) 
        {
            loadoutButtons[i].GetComponentInChildren<TMP_Text>().text = LoadoutHandler.instance.loadoutList[i].loadoutName;
        }
    }

    #region buttons

    /// <summary>
    /// Changes the loadout LoadoutHandler holds as selected; SelectLoadout below only refreshes the
    /// previews and selects nothing.
    /// </summary>
    public void ChooseLoadout(int _id) 
    {
        LoadoutHandler.instance.ChangeSelectedLoadout(_id);
    }
    public void OpenMenu(GameObject _prev)
    {
        prevMenu = _prev;
        // The previous menu is optional: with null, nothing is hidden now and nothing is restored
        // on close.
        if(prevMenu != null) 
        {
            prevMenu.SetActive(false);
        }
        gameObject.SetActive(true);
        // On the first opening the back button is hidden, matching Update, which also ignores
        // Escape until the first close.
        backButton.gameObject.SetActive(!isFirst);
    }

    public void CloseMenu() 
    {
        gameObject.SetActive(false);
        if(prevMenu != null)
        {
            prevMenu.SetActive(true);
        }

        // Only the first close opens the team selection panel, which is found on the root object
        // above SelectTeamPreview's instance.
        if (isFirst) 
        {
            SelectTeamPreview.instance.transform.root.GetComponent<SelectTeam>().panel.SetActive(true);
            isFirst = false;
        }
    }

    #endregion
    public void SelectLoadout(int _id) 
    {
        ChangePrimaryWeaponPreview(_id);
        ChangeSecondaryWeaponPreview(_id);
        ChangeGrenadePreview(_id);
    }

    #region preview
    private void ChangePrimaryWeaponPreview(int _id) 
    {
        Gun _gun = LoadoutHandler.instance.loadoutList[_id].primaryWeapon;
        primaryWeaponName.text = _gun.gunName;
        primaryWeaponLogo.sprite = GunHandler.instance.GetGunLogo(_gun);
        primaryWeaponCategorie.text = GunHandler.instance.GetGunCategorieName(_gun);
        primaryWeaponType.text = GunHandler.instance.GetGunTypeName(_gun);
    }

    private void ChangeSecondaryWeaponPreview(int _id) 
    {
        Gun _gun = LoadoutHandler.instance.loadoutList[_id].secondaryWeapon;
        secondaryWeaponName.text = _gun.gunName;
        secondaryWeaponLogo.sprite = GunHandler.instance.GetGunLogo(_gun);
        secondaryWeaponCategorie.text = GunHandler.instance.GetGunCategorieName(_gun);
        secondaryWeaponType.text = GunHandler.instance.GetGunTypeName(_gun);
    }

    private void ChangeGrenadePreview(int _id) 
    {
        SlotThrowable _slot1 = LoadoutHandler.instance.loadoutList[_id].slotThrowables[0];
        grenade1Logo.sprite = GetGrenadeLogo(_slot1);
        grenade1Name.text = GetGrenadeName(_slot1);

        SlotThrowable _slot2 = LoadoutHandler.instance.loadoutList[_id].slotThrowables[1];
        grenade2Logo.sprite = GetGrenadeLogo(_slot2);
        grenade2Name.text = GetGrenadeName(_slot2);

        SlotThrowable _slot3 = LoadoutHandler.instance.loadoutList[_id].slotThrowables[2];
        grenade3Logo.sprite = GetGrenadeLogo(_slot3);
        grenade3Name.text = GetGrenadeName(_slot3);
    }

    /// <summary>
    /// Maps the stored throwable name to a sprite. For example, a slot holding "flash" shows
    /// flashLogo, and any name outside the four cases gives a null sprite.
    /// </summary>
    Sprite GetGrenadeLogo(SlotThrowable _slot) 
    {
        switch (_slot.throwablesName)
        {
            case "frag":
                return heLogo;
            case "fumi":
                return smokeLogo;
            case "flash":
                return flashLogo;
            case "shield":
                return shieldLogo;
            default: return null;
        }
    }

    /// <summary>
    /// Uses the same four names as GetGrenadeLogo; an unknown name shows the generic label GRENADE
    /// instead.
    /// </summary>
    string GetGrenadeName(SlotThrowable _slot)
    {
        switch (_slot.throwablesName)
        {
            case "frag":
                return "HE";
            case "fumi":
                return "SMOKE";
            case "flash":
                return "FLASH";
            case "shield":
                return "SHIELD";
            default: return "GRENADE";
        }
    }
    #endregion
}
