/*
 * Shows the sight's crosshair object only while the owning WeaponController is aiming. It
 * subscribes to the ADS event for the player with authority, and the crosshair starts hidden.
 */
using UnityEngine;

public class LocalGunSight : MonoBehaviour
{
    [SerializeField]
    public Transform centerPoint;

    [SerializeField]
    public GameObject crosshairGO;

    WeaponController player;

    void Start()
    {
        player = GetComponentInParent<WeaponController>();
        if (player != null && player.hasAuthority)
        {
            player.OnADSChanged += SetCrosshair;
        }

        SetCrosshair(false);
    }
    void OnDestroy()
    {
        // The handler is removed under the same condition it was added, so a destroyed sight
        // leaves no callback behind.
        if (player != null && player.hasAuthority)
        {
            player.OnADSChanged -= SetCrosshair;
        }
    }

    void SetCrosshair(bool _isAiming)
    {
        crosshairGO.SetActive(_isAiming);
    }
}
