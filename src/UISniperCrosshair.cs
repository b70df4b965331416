/*
 * Shows the sniper crosshair object while aiming down sights and hides it otherwise.
 */
using UnityEngine;

public class UISniperCrosshair : MonoBehaviour
{
    public GameObject sniperCrosshair;

    public void SetSniperCrosshair(bool _isADS)
    {
        sniperCrosshair.gameObject.SetActive(_isADS);
    }
}
