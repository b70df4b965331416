/*
 * Switches a first-person sniper's zoom camera and crosshair with the aim-down-sights state. Start
 * subscribes the camera switch and the crosshair setter to WeaponController.OnADSChanged.
 * OnDestroy turns both off and unsubscribes, so the controller keeps no handlers for a destroyed
 * gun.
 */
using UnityEngine;
using Mirror;
using UnityEngine.Animations.Rigging;

public class WeaponADSSniper : MonoBehaviour
{
    WeaponController weaponController;
    LocalGun localGun;
    Gun gun;

    GameObject localUI;

    void Start()
    {
        weaponController = GetComponentInParent<WeaponController>();
        localGun = GetComponentInParent<LocalGun>();
        gun = localGun.gun;
        // AI controllers have no GroundPlayerSystem UI, so localUI stays null for them.
        if (!weaponController.isAI)
        {
            localUI = GetComponentInParent<GroundPlayerSystem>().localUI;
        }
        

        if (localGun.isFPS)
        {
            weaponController.OnADSChanged += ActiveSniperCamera;
            weaponController.OnADSChanged += localUI.GetComponentInChildren<UISniperCrosshair>().SetSniperCrosshair;
        }
    }

    private void OnDestroy()
    {
        if (localGun != null)
        {
            if (localGun.isFPS)
            {
                // Turned off before unsubscribing so the zoom camera is not left active after the
                // gun is removed.
                ActiveSniperCamera(false);
                weaponController.OnADSChanged -= ActiveSniperCamera;

                if (localUI.GetComponentInChildren<UISniperCrosshair>() != null)
                {
                    localUI.GetComponentInChildren<UISniperCrosshair>().SetSniperCrosshair(false);
                    weaponController.OnADSChanged -= localUI.GetComponentInChildren<UISniperCrosshair>().SetSniperCrosshair;
                }
            }
        }
    }

    private void ActiveSniperCamera(bool _isADS)
    {
        if (_isADS)
        {
            // Zoom narrows the field of view: a zoomFactor of 4 gives 60 / 4 = 15 degrees, and 0
            // leaves the current value.
            if (weaponController.equippedGun.zoomFactor != 0)
            {
                weaponController.sniperCamera.fieldOfView = 60 / weaponController.equippedGun.zoomFactor;
            }
        }

        weaponController.sniperCamera.gameObject.SetActive(_isADS);
    }
}
