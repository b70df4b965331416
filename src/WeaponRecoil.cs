/*
 * Applies gun recoil to this object's local rotation, with separate aim-down-sights tuning.
 * RecoilFire adds a kick to the target rotation. Update, only with authority, eases that target
 * back toward zero and the current rotation toward it, then writes it as Euler angles. The
 * equipped gun is read from the controller on every call.
 */
using UnityEngine;

public class WeaponRecoil : MonoBehaviour
{
    // Reference
    WeaponController weaponController;

    // Camera
    public Vector3 cameraRecoilCurRot;
    public Vector3 cameraRecoilTargetRot;

    // Start is called before the first frame update
    void Start()
    {
        weaponController = GetComponentInParent<WeaponController>();
    }

    // Update is called once per frame
    void Update() 
    {
        // Without authority the rotation is left untouched, though RecoilFire still adds to the
        // target rotation.
        if(!weaponController.hasAuthority)
            return;

        Gun gun = weaponController.equippedGun;
        if (gun != null)
        {
            if(weaponController.isADS)
            {
                cameraRecoilTargetRot = Vector3.Lerp(cameraRecoilTargetRot, Vector3.zero, gun.recoilReturnSpeedADS * Time.deltaTime);
                cameraRecoilCurRot = Vector3.Slerp(cameraRecoilCurRot, cameraRecoilTargetRot, gun.recoilSnappinessADS * Time.deltaTime);
            }
            else
            {
                cameraRecoilTargetRot = Vector3.Lerp(cameraRecoilTargetRot, Vector3.zero, gun.recoilReturnSpeed * Time.deltaTime);
                cameraRecoilCurRot = Vector3.Slerp(cameraRecoilCurRot, cameraRecoilTargetRot, gun.recoilSnappiness * Time.deltaTime);
            }

            transform.localRotation = Quaternion.Euler(cameraRecoilCurRot);
        }
    }

    public void RecoilFire()
    {
        Gun gun = weaponController.equippedGun;
        if (gun != null)
        {
            if(weaponController.isADS)
            {
                // X gets the same kick on every shot, while Y and Z are random within plus or
                // minus their limits; for example, recoilYADS 2 gives a value between -2 and 2.
                cameraRecoilTargetRot += new Vector3(
                    gun.recoilXADS, 
                    Random.Range(-gun.recoilYADS, gun.recoilYADS), 
                    Random.Range(-gun.recoilZADS, gun.recoilZADS)
                );
            }
            else
            {
                cameraRecoilTargetRot += new Vector3(
                    gun.recoilX, 
                    Random.Range(-gun.recoilY, gun.recoilY), 
                    Random.Range(-gun.recoilZ, gun.recoilZ)
                );
            }
        }
    }
}
