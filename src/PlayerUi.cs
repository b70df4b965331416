/*
 * Player HUD that mirrors player state through events: health and stamina bars, ammo and grenade
 * counts, the weapon selector icon and the current weapon logo. OnEnable subscribes to the events
 * and sets the bar ranges, and OnDisable removes the same six handlers. Every referenced component
 * must therefore be assigned before the HUD is enabled.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class PlayerUi : MonoBehaviour
{
    [Header("Ref Sound")]
    [SerializeField] private SoundManager soundManager;

    [Header("Ref SliderBar")]
    [SerializeField] private Slider playerStaminaBar;
    [SerializeField] private Slider playerLifeBar;

    [Header("Ref Icon botCurWeap")]
    [SerializeField] private Image iconCurWeapon;

    [Header("Ref Txt")]
    [SerializeField] private TextMeshProUGUI txtAmoCurWeapon;
    [SerializeField] private TextMeshProUGUI txtGrenadeSlot1;

    [Header("Ref Player")]
    [SerializeField] private GroundPlayerSystem groundPlayerSystem;
    [SerializeField] private GroundPlayerShoot groundPlayerShoot;
    [SerializeField] private WeaponController weaponController;
    [SerializeField] private GroundPlayerMovement groundPlayerMovement;
    [SerializeField] private GroundPlayerThrow playerThrow;
    [SerializeField] private GroundPlayerStuff playerStuff;

    [Header("IconWeaponSelector")]
    [SerializeField] private Transform mainWeaponSelector;
    [SerializeField] private Transform secondaryWeaponSelector;
    [SerializeField] private Transform iconSelector;

    /// <summary>
    /// Holds the last slot shown by the selector. It starts true, so a first switch to primary is
    /// ignored, and only a real change moves the icon and plays the sound.
    /// </summary>
    private bool antiSpam = true;

    void OnEnable()
    {
        RegisterEvents();
        SetValueSliderStats();
    }
    void OnDisable()
    {
        UnregisterEvents();
    }

    void SetValueSliderStats()
    {
        // The life bar takes its range from MaxHp and its starting value from CurHp.
        playerLifeBar.maxValue = groundPlayerSystem.MaxHp;
        playerLifeBar.value = groundPlayerSystem.CurHp;

        playerStaminaBar.maxValue = groundPlayerMovement.staminaMax;
        // Stamina starts full: the bar value is set to staminaMax, not to a current stamina
        // reading.
        playerStaminaBar.value = groundPlayerMovement.staminaMax;
    }

    #region Events
    void RegisterEvents()
    {
        weaponController.eventAmo += UpdateAmmoNumber;
        groundPlayerMovement.eventStamina += UpdateStaminaBar;
        groundPlayerSystem.eventHp += UpdateLifeBar;
        playerThrow.eventThrowSlot1 += UpdateGrenadeSlot1;
        playerStuff.eventSwitchWeapon += UpdateIconSelectorWeapon;
        weaponController.OnEquippedGunChanged += UpdateIconBotCurWeapon;
    }
    void UnregisterEvents()
    {
        weaponController.eventAmo -= UpdateAmmoNumber;
        groundPlayerMovement.eventStamina -= UpdateStaminaBar;
        groundPlayerSystem.eventHp -= UpdateLifeBar;
        playerThrow.eventThrowSlot1 -= UpdateGrenadeSlot1;
        playerStuff.eventSwitchWeapon -= UpdateIconSelectorWeapon;
        weaponController.OnEquippedGunChanged -= UpdateIconBotCurWeapon;
    }
    #endregion

    #region UpdateUi
    void UpdateLifeBar(float _newValue)
    {
        playerLifeBar.value = _newValue;
    }
    void UpdateStaminaBar(float _newValue)
    {
        playerStaminaBar.value = _newValue;
    }
    void UpdateAmmoNumber(int _newValueCur, int _newValueMax)
    {
        // Shows text such as 25/150 for 25 current and 150 max.
        txtAmoCurWeapon.text = _newValueCur.ToString() + "/" + _newValueMax.ToString();
    }
    void UpdateGrenadeSlot1(int _newValueCur)
    {
        txtGrenadeSlot1.text = _newValueCur.ToString();
    }
    void UpdateIconSelectorWeapon(bool _isPrimaryWeapon)
    {
        // A repeated notification for the slot already shown returns early, so the switch sound is
        // not played twice.
        if (antiSpam == _isPrimaryWeapon) return;
        antiSpam = _isPrimaryWeapon;
        if (_isPrimaryWeapon)
            iconSelector.position = mainWeaponSelector.position;
        else
            iconSelector.position = secondaryWeaponSelector.position;

        soundManager.PlaySound("SwitchWeapon");
    }
    void UpdateIconBotCurWeapon(Gun _gun)
    {
        // A null gun leaves the previous logo in place.
        if (_gun == null) return;
        iconCurWeapon.sprite = GunHandler.instance.GetGunLogo(_gun);
    }
    #endregion
}
