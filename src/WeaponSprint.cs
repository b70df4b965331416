/*
 * Blends a first-person weapon into its sprint pose by driving a rig weight. Start, only for FPS
 * guns, places the sprint target transform at the gun's sprint position and rotation. Each frame
 * the rig weight eases toward 1 while sprinting and toward 0 otherwise.
 */
using UnityEngine;

public class WeaponSprint : MonoBehaviour
{
    // References
    WeaponController weaponController;
    LocalGun localGun;
    Gun gun;
    CharacterIKFPS characterIKFPS;

    // Sprint
    private Vector3 curPos;
    private Vector3 curRot;

    // Start is called before the first frame update
    void Start()
    {
        weaponController = GetComponentInParent<WeaponController>();
        localGun = GetComponentInParent<LocalGun>();
        
        gun = localGun.gun;

        if(localGun.isFPS)
        {
            characterIKFPS = GetComponentInParent<CharacterIKFPS>();
            
            // Set Position
            characterIKFPS.weaponSprintTransform.localPosition = gun.sprintPos;

            // Set Rotation
            characterIKFPS.weaponSprintTransform.localRotation = Quaternion.Euler(gun.sprintRot);
        }
    }

    // Update is called once per frame
    void Update()
    {
        Sprint();
    }

    private void Sprint()
    {
        if(gun == null)
            return;

        if(weaponController.isAI)
            return;

        // characterIKFPS is only looked up in Start for FPS guns, so this check keeps the blend
        // from touching it otherwise.
        if (!localGun.isFPS)
            return;

        if (weaponController.isSprinting)
            characterIKFPS.weaponSprintRig.weight = Mathf.Lerp(characterIKFPS.weaponSprintRig.weight, 1, Time.deltaTime * gun.sprintMoveSpeed);
        else
            characterIKFPS.weaponSprintRig.weight = Mathf.Lerp(characterIKFPS.weaponSprintRig.weight, 0, Time.deltaTime * gun.sprintMoveSpeed);
    }
}
