/*
 * Passes the owning player's input to WeaponController. The reload, fire and aim callbacks turn
 * press and release into start and stop calls. Each Update checks keypad keys 1 to 6 and equips a
 * gun by name from GunHandler after a switch sound. A PlayerControler is created and enabled when
 * authority starts and disposed when it ends.
 */
using Mirror;
using UnityEngine;
using UnityEngine.InputSystem;

public class GroundPlayerShoot : NetworkBehaviour
{
    [Header("Reference")]
    private PlayerControler controls;
    [SerializeField] private WeaponController weaponController;

    [Header("Sounds")]
    [SerializeField] private SoundManager soundManager;

    public override void OnStartAuthority()
    {
        // This instance belongs to this component alone; the other player scripts read theirs from
        // GroundPlayerSystem.
        controls = new PlayerControler();
        controls.Enable();
    }

    public override void OnStopAuthority()
    {
        controls.Dispose();
        controls = null;
    }

    private void Update()
    {
        if (!hasAuthority)
        {
            return;
        }

        // Weapon switching reads the legacy Input class directly, not the input callbacks.
        if (Input.GetKeyDown(KeyCode.Keypad1))
        {
            soundManager.PlaySound("SwitchWeapon");
            weaponController.ChangeEquippedGun(GunHandler.instance.GetGun("AK"));
        }

        if (Input.GetKeyDown(KeyCode.Keypad2))
        {
            soundManager.PlaySound("SwitchWeapon");
            weaponController.ChangeEquippedGun(GunHandler.instance.GetGun("Razor"));
        }

        if (Input.GetKeyDown(KeyCode.Keypad3))
        {
            soundManager.PlaySound("SwitchWeapon");
            weaponController.ChangeEquippedGun(GunHandler.instance.GetGun("HSRC"));
        }

        if (Input.GetKeyDown(KeyCode.Keypad4))
        {
            soundManager.PlaySound("SwitchWeapon");
            weaponController.ChangeEquippedGun(GunHandler.instance.GetGun("M3A2"));
        }

        if (Input.GetKeyDown(KeyCode.Keypad5))
        {
            soundManager.PlaySound("SwitchWeapon");
            weaponController.ChangeEquippedGun(GunHandler.instance.GetGun("Vector"));
        }

        if (Input.GetKeyDown(KeyCode.Keypad6))
        {
            soundManager.PlaySound("SwitchWeapon");
            weaponController.ChangeEquippedGun(GunHandler.instance.GetGun("PX9"));
        }
    }

    //touche de rechargement
    [Client]
    public void PressReloadKey(InputAction.CallbackContext _callback)
    {
        // Runs in every callback phase; WeaponController decides whether a reload can happen.
        weaponController.PerformReload();
    }

    //clic gauche
    [Client]
    public void PressShootKey(InputAction.CallbackContext _callback)
    {
        // Start on press and stop on release give hold-to-fire; the performed phase is ignored.
        if (_callback.started)
        {
            weaponController.StartShoot();
        }
        else if (_callback.canceled)
        {
            weaponController.StopShoot();
        }
    }

    [Client]
    public void PressADSKey(InputAction.CallbackContext _callback)
    {
        // Aiming lasts only while the key is held down.
        if (_callback.started)
        {
            weaponController.StartADS();
        }
        else if (_callback.canceled)
        {
            weaponController.StopADS();
        }
    }
}
