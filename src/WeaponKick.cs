/*
 * Kicks the weapon's local position on each shot and lets it settle back: KickFire pushes
 * targetPos, and Update eases it toward zero while curPos follows.
 */
using UnityEngine;

public class WeaponKick : MonoBehaviour
{
    // References
    LocalGun localGun;
    Gun gun;

    // Kick
    public Vector3 curPos;
    public Vector3 targetPos;

    void Start()
    {
        localGun = GetComponentInParent<LocalGun>();
        gun = localGun.gun;
    }

    void Update()
    {
        if (gun != null)
        {
            // Both rates are multiplied by Time.deltaTime, so a larger return speed brings the
            // offset home faster per second.
            targetPos = Vector3.Lerp(targetPos, Vector3.zero, gun.gunKickReturnSpeed * Time.deltaTime);
            curPos = Vector3.Slerp(curPos, targetPos, gun.gunKickSnappiness * Time.deltaTime);
            transform.localPosition = curPos;
        }
    }

    public void KickFire()
    {
        if (gun != null)
        {
            targetPos += new Vector3(
                Random.Range(-gun.gunKickX, gun.gunKickX),
                Random.Range(-gun.gunKickY, gun.gunKickY),
                gun.gunKickZ
            );
        }
    }
}
