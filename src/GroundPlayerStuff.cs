/*
 * Keeps a networked player's primary and secondary gun slots, and which of them is equipped, in
 * step through Mirror. On gaining authority, the client clones the selected loadout's two guns,
 * sends them to the server through commands, then asks the server to equip the primary. Key and
 * scroll handlers go through server commands that call the weapon controller and set hasPrimary.
 * The hasPrimary hook and the handlers both raise eventSwitchWeapon with that flag.
 */
using Mirror;
using UnityEngine;
using UnityEngine.InputSystem;
using System;

public class GroundPlayerStuff : NetworkBehaviour
{
    [SerializeField] WeaponController weaponController = default;

    [SyncVar(hook = nameof(OnPrimaryWeaponChange))]
    public Gun primaryWeapon;
    [SyncVar] public Gun secondaryWeapon;
    [SyncVar(hook = nameof(OnHasPrimaryChange))] public bool hasPrimary;

    public event Action<bool> eventSwitchWeapon;

    bool isStart = true;

    void OnPrimaryWeaponChange(Gun _prev, Gun _cur)
    {
        if (isStart)
        {
            isStart = false;
        }
    }

    // The server's answer to a switch reaches the UI here, where a press only sees the slot before it
    void OnHasPrimaryChange(bool _prev, bool _cur) => eventSwitchWeapon?.Invoke(_cur);

    public override void OnStartAuthority()
    {
        SetWeapons(GunHandler.instance.CloneGun(LoadoutHandler.instance.selectedLoadout.primaryWeapon), GunHandler.instance.CloneGun(LoadoutHandler.instance.selectedLoadout.secondaryWeapon));
        ChangeEquippedGunToPrimaryWeapon();
    }

    public void SetWeapons(Gun _primary, Gun _secondary)
    {
        SetPrimaryWeapon(_primary);
        SetSecondaryWeapon(_secondary);
    }

    public void SetPrimaryWeapon(Gun _primary) => CmdSetPrimaryWeapon(_primary);
    [Command] void CmdSetPrimaryWeapon(Gun _primary) => primaryWeapon = _primary;

    public void SetSecondaryWeapon(Gun _secondary) => CmdSetSecondaryWeapon(_secondary);
    [Command] void CmdSetSecondaryWeapon(Gun _secondary) => secondaryWeapon = _secondary;

    void ChangeEquippedGunToPrimaryWeapon() => CmdChangeEquippedGunToPrimaryWeapon();
    [Command]
    void CmdChangeEquippedGunToPrimaryWeapon()
    {
        // Returns without equipping if the slot was never set, so hasPrimary keeps its old value;
        // the secondary command does the same.
        if (primaryWeapon == null)      return;

        weaponController.ChangeEquippedGun(primaryWeapon);
        hasPrimary = true;
    }

    void ChangeEquippedGunToSecondaryWeapon() => CmdChangeEquippedGunToSecondaryWeapon();
    [Command]
    void CmdChangeEquippedGunToSecondaryWeapon()
    {
        if (secondaryWeapon == null)    return;

        weaponController.ChangeEquippedGun(secondaryWeapon);
        hasPrimary = false;
    }

    void SwitchEquippedGun()
    {
        // This is a reference comparison, so any other equipped gun, including none, leads to
        // equipping the primary.
        if (weaponController.equippedGun == primaryWeapon)
        {
            ChangeEquippedGunToSecondaryWeapon();
        }
        else
        {
            ChangeEquippedGunToPrimaryWeapon();
        }
    }

    public void PressPrimaryWeaponKey(InputAction.CallbackContext _callback)
    {
        if (_callback.started) ChangeEquippedGunToPrimaryWeapon();

        // Fires for every callback phase, not only started, and carries the flag as last synced.
        eventSwitchWeapon?.Invoke(hasPrimary);
    }

    public void PressSecondaryWeaponKey(InputAction.CallbackContext _callback)
    {
        if (_callback.started) ChangeEquippedGunToSecondaryWeapon();

        eventSwitchWeapon?.Invoke(hasPrimary);
    }

    public void PressSwitchWeaponKey(InputAction.CallbackContext _callback)
    {
        if (_callback.started)
        {
            SwitchEquippedGun();
            eventSwitchWeapon?.Invoke(hasPrimary);
        }
    }

    public void PressSwitchWeaponScroll(InputAction.CallbackContext _callback)
    {
        float scrollAmount = _callback.ReadValue<float>();

        // A positive scroll picks the primary and a negative one the secondary. A zero value
        // matches neither case, but the event below still fires.
        switch (scrollAmount)
        {
            case > (0) : ChangeEquippedGunToPrimaryWeapon(); break;
            case < (0) : ChangeEquippedGunToSecondaryWeapon(); break;
        }

        eventSwitchWeapon?.Invoke(hasPrimary);
    }
}
