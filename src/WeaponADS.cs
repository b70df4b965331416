/*
 * Eases a gun into its aim-down-sights pose for first- or third-person rigs. Start reads the gun
 * from the parent LocalGun and picks the FPS or TPS IK component and ADS offset. When a sight is
 * mounted it shifts that offset vertically, then writes it into the rig. Each frame the rig weight
 * then moves toward 1 while WeaponController.isADS is set and toward 0 otherwise. In first person
 * the flag is also passed to the animator.
 */
using UnityEngine;
using Mirror;
using UnityEngine.Animations.Rigging;

public class WeaponADS : MonoBehaviour
{
    WeaponController weaponController;
    LocalGun localGun;
    Gun gun;

    CharacterIK characterIK;
    CharacterIKFPS characterIKFPS;
    Vector3 adsPosition;

    void Start()
    {
        weaponController = GetComponentInParent<WeaponController>();
        localGun = GetComponentInParent<LocalGun>();
        gun = localGun.gun;
        if (localGun.isFPS) { characterIKFPS = GetComponentInParent<CharacterIKFPS>(); }
        else { characterIK = GetComponentInParent<CharacterIK>(); }

        if (localGun.isFPS) { adsPosition = gun.adsPosition; }
        else { adsPosition = gun.adsPositionTPS; }
        if(gun.sight != null && localGun.localSight != null && localGun.defaultSightPoint != null && localGun.sightPoint != null)
        {
            // Raises the pose by the height gap between the default and mounted sight anchors,
            // less the sight's centre height: default 0.1, mounted 0.05 and centre 0.02 give +0.03
            // on y.
            adsPosition = new Vector3(adsPosition.x, adsPosition.y + (localGun.defaultSightPoint.localPosition.y - localGun.sightPoint.localPosition.y) - localGun.localSight.centerPoint.localPosition.y, adsPosition.z);
        }

        if(characterIKFPS != null)
        {
            characterIKFPS.weaponAimTransform.localPosition = adsPosition;
        }
        if(characterIK != null)
        {
            characterIK.aimWeaponPosePosConstraint.data.offset = adsPosition;
        }
    }

    void Update()
    {
        // Only the IK component matching isFPS is fetched; when it is missing, blending is
        // skipped.
        if (characterIK != null || characterIKFPS != null)
        {
            AimDownSights();
        }
        if(localGun.isFPS && localGun.animator != null)
        {
            localGun.animator.SetBool("IsADS", weaponController.isADS);
        }
    }

    void AimDownSights()
    {
        if (localGun.isFPS)
        {
            if (weaponController.isADS)
            {
                // Each frame closes a fraction of the remaining gap: adsSpeed 10 at 60 fps moves
                // it about 17%. Lerp clamps that fraction at 1, so a large adsSpeed snaps straight
                // to the target.
                characterIKFPS.weaponAimRig.weight = Mathf.Lerp(characterIKFPS.weaponAimRig.weight, 1, Time.deltaTime * gun.adsSpeed);
            }
            else
            {
                characterIKFPS.weaponAimRig.weight = Mathf.Lerp(characterIKFPS.weaponAimRig.weight, 0, Time.deltaTime * gun.adsSpeed);
            }
        }
        else
        {
            if (weaponController.isADS)
            {
                characterIK.aimWeaponPoseParentConstraint.weight = Mathf.Lerp(characterIK.aimWeaponPoseParentConstraint.weight, 1, Time.deltaTime * gun.adsSpeed);
            }
            else
            {
                characterIK.aimWeaponPoseParentConstraint.weight = Mathf.Lerp(characterIK.aimWeaponPoseParentConstraint.weight, 0, Time.deltaTime * gun.adsSpeed);
            }
        }
    }
}
