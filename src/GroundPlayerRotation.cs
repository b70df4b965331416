/*
 * Turns the owning player's view from mouse input. Yaw builds up and rotates the whole body around
 * its up axis. Pitch builds up, is clamped, and tilts only cameraPivotGO. The controls are taken
 * from GroundPlayerSystem when authority starts.
 */
using UnityEngine;
using Mirror;

/// <summary>
/// Classe qui permet de mettre en place les cameras sur le personnage principal.
/// </summary>
public class GroundPlayerRotation : NetworkBehaviour
{
    [Header("Reference")]
    [SerializeField] private GroundPlayerSystem groundPlayerSystem;
    [SerializeField] private GroundPlayerShoot groundPlayerShoot;
    [SerializeField] private WeaponController weaponController;
    private PlayerControler controls;


    [Header("Camera")]
    [SerializeField] public GameObject cameraPivotGO;

    [Header("Mouse")]
    [SerializeField] private float mouseSensitivity;

    [Header("Rotation")]
    [SerializeField] private float minLookY = -60;
    [SerializeField] private float maxLookY = 60;

    /// <summary>
    /// x holds yaw and y holds pitch, in degrees, summed over frames; only y is clamped.
    /// </summary>
    private Vector2 rotation = Vector2.zero;

    public override void OnStartAuthority()
    {
        controls = groundPlayerSystem.controls;
    }

    // Update is called once per frame
    void Update()
    {
        if (!hasAuthority)
        {
            return;
        }
        MouseLook();
    }

    [Client]
    private void MouseLook()
    {
        // Falls back to 0.1 when no settings manager exists.
        float sensitivity = 0.1f;
        if (ControlSettingsManager.instance != null)
        {
            sensitivity = ControlSettingsManager.instance.mouseSentivity;
        }

        if (weaponController.equippedGun != null && weaponController.isADS && weaponController.equippedGun.categorie == GunCategorie.SNIPER && weaponController.equippedGun.zoomFactor != 0)
        {
            // Aiming a sniper slows the turn rate by its zoom, for example 0.1 / 4 = 0.025; a zero
            // zoomFactor is skipped to avoid dividing by zero.
            sensitivity = sensitivity / weaponController.equippedGun.zoomFactor;
        }

        rotation.x += controls.PlayerOnGround.MouseX.ReadValue<float>() * sensitivity;
        rotation.y += controls.PlayerOnGround.MouseY.ReadValue<float>() * sensitivity;

        rotation.y = Mathf.Clamp(rotation.y, minLookY, maxLookY);

        transform.localEulerAngles = new Vector3(0, rotation.x, 0);
        // Pitch is negated because a positive X Euler angle tilts the camera down.
        cameraPivotGO.transform.localEulerAngles = new Vector3(-rotation.y, 0, 0);
    }
}
