/*
 * Sways a first-person weapon against mouse movement. Start records the resting local pose and,
 * for FPS guns, creates and enables its own input controls, which OnDestroy disables and disposes.
 * Each frame Update reads both mouse axes, then eases position and rotation toward a clamped
 * offset from the resting pose, using the gun's ADS or hip settings.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class WeaponSway : MonoBehaviour
{
    // References
    private WeaponController weaponController;
    private LocalGun localGun;
    Gun gun;
    PlayerControler controls;

    // Initial pos
    private Vector3 initialPosition;
    private Quaternion initialRotation;

    // Input
    float InputX;
    float InputY;

    // Start is called before the first frame update
    void Start()
    {
        weaponController = GetComponentInParent<WeaponController>();
        localGun = GetComponentInParent<LocalGun>();

        gun = localGun.gun;

        if(localGun.isFPS)
        {
            controls = new PlayerControler();
            controls.Enable();
        }

        // The resting pose is captured once, so every sway target is an offset from where the
        // weapon started.
        initialPosition = transform.localPosition;
        initialRotation = transform.localRotation;
    }

    void OnDestroy()
    {
        if (localGun != null && localGun.isFPS && controls != null)
        {
            controls.Disable();
            controls.Dispose();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Non-FPS weapons return here, which also keeps CalculateSway from reading controls that
        // were never created.
        if(!localGun.isFPS)
            return;

        CalculateSway();

        if(weaponController.isADS)
        {
            MoveSwayADS();
            TiltSwayADS();
        }
        else
        {
            MoveSway();
            TiltSway();
        }
    }

    private void CalculateSway()
    {
        // Both axes are negated, so a positive mouse delta yields a negative sway offset.
        InputX = -controls.PlayerOnGround.MouseX.ReadValue<float>();
        InputY = -controls.PlayerOnGround.MouseY.ReadValue<float>();
    }

    private void MoveSway()
    {
        // Scale, then clamp: with posSway 0.01 and posMaxSway 0.05, an InputX of -10 gives -0.1,
        // clamped to -0.05.
        float moveX = Mathf.Clamp(InputX * gun.posSway, -gun.posMaxSway, gun.posMaxSway);
        float moveY = Mathf.Clamp(InputY * gun.posSway, -gun.posMaxSway, gun.posMaxSway);

        Vector3 target = new Vector3(moveX, moveY, 0f);

        transform.localPosition = Vector3.Lerp(transform.localPosition, target + initialPosition, Time.deltaTime * gun.posSpeedSway);
    }

    private void MoveSwayADS()
    {
        float moveX = Mathf.Clamp(InputX * gun.posSwayADS, -gun.posMaxSwayADS, gun.posMaxSwayADS);
        float moveY = Mathf.Clamp(InputY * gun.posSwayADS, -gun.posMaxSwayADS, gun.posMaxSwayADS);

        Vector3 target = new Vector3(moveX, moveY, 0f);

        transform.localPosition = Vector3.Lerp(transform.localPosition, target + initialPosition, Time.deltaTime * gun.posSpeedSwayADS);
    }

    private void TiltSway()
    {
        float moveX = Mathf.Clamp(InputX * gun.rotSway, -gun.rotMaxSway, gun.rotMaxSway);
        float moveY = Mathf.Clamp(InputY * gun.rotSway, -gun.rotMaxSway, gun.rotMaxSway);

        // Vertical input drives pitch and roll, and horizontal input drives yaw, each axis only
        // when its gun flag is set; the offset rotation is composed with the resting rotation.
        Quaternion target = Quaternion.Euler(new Vector3(
            gun.rotSwayX ? moveY : 0f,
            gun.rotSwayY ? -moveX : 0f,
            gun.rotSwayZ ? moveY : 0f
        ));
        
        transform.localRotation = Quaternion.Slerp(transform.localRotation, target * initialRotation, Time.deltaTime * gun.rotSpeedSway);
    }

    private void TiltSwayADS()
    {
        float moveX = Mathf.Clamp(InputX * gun.rotSwayADS, -gun.rotMaxSwayADS, gun.rotMaxSwayADS);
        float moveY = Mathf.Clamp(InputY * gun.rotSwayADS, -gun.rotMaxSwayADS, gun.rotMaxSwayADS);

        Quaternion target = Quaternion.Euler(new Vector3(
            gun.rotSwayX ? moveY : 0f,
            gun.rotSwayY ? -moveX : 0f,
            gun.rotSwayZ ? moveY : 0f
        ));

        transform.localRotation = Quaternion.Slerp(transform.localRotation, target * initialRotation, Time.deltaTime * gun.rotSpeedSwayADS);
    }
}
