/*
 * Asset holding the tuning data for one gun: identity, ammo, fire rate, recoil, spread, sway,
 * aim-down-sights, sprint and hand placement. Many of these values come in pairs, with a separate
 * variant used while aiming. The asset holds plain data only; any behaviour comes from the code
 * that reads it.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "Gun", menuName = "Gun/Create Gun", order = 1)]
public class Gun : ScriptableObject
{
    public GunType type;
    public GunCategorie categorie;

    [Header("Burst")]
    public int burstBullet;

    [Header("Spread")]
    public float curSpreadFactor;
    public float targetSpreadFactor;

    public bool rotSwayZ;

    [Header("Gun Kick")]
    public float gunKickX;
    public float gunKickY;

    [Header("Sniper")]
    public float zoomFactor;
    public float timeToShootAfterADS;


    [Header("Accessory")]
    public GunSight sight;

    [Header("Information")]
    public string gunName = "Name";

    public float damage = 10f;
    public float shootDistance = 100f;

    [Header("Ammo")]
    public int curMagazineAmmo= 30;
    public int curAmmo = 150;
    public int maxMagazineAmmo = 30;
    public int maxAmmo = 150;
    public float reloadTime = 2f;

    [Header("Bullet")]
    [Min(0.01f)]
    public float fireRate = 10;
    [Min(0.01f)]
    public float burstFireRate = 0.01f;

    [Header("Recoil")]
    public float recoilX = -2f;
    public float recoilY = 2f;
    public float recoilZ = 0.35f;
    public float recoilSnappiness = 6f;
    public float recoilReturnSpeed = 2f;

    /// <summary>
    /// The aiming recoil values are smaller by default; for example, recoilXADS is -0.2 against -2
    /// for hip fire.
    /// </summary>
    public float recoilXADS = -0.2f;
    public float recoilYADS = 0.2f;
    public float recoilZADS = 0.02f;
    public float recoilSnappinessADS = 6f;
    public float recoilReturnSpeedADS = 4f;

    /// <summary>
    /// Spread factor for each state, with defaults of 0.1 idle, 0.25 moving and 0.02 while aiming.
    /// </summary>
    public float idleSpreadFactor = 0.1f;
    public float moveSpreadFactor = 0.25f;
    public float ADSSpreadFactor = 0.02f;
    public float spreadSnappiness = 6f;
    public float spreadSnappinessADS = 3f;

    [Header("Effect")]
    public float bulletTracerSpeed = 300f;

    [Header("Sway")]
    public float posSway = 0.02f;
    public float posMaxSway = 0.04f;
    public float posSpeedSway = 6f;
    public float rotSway = 1f;
    public float rotMaxSway = 1.5f;
    public float rotSpeedSway = 6f;

    /// <summary>
    /// The aiming sway defaults are half the hip-fire ones; for example, posSwayADS is 0.01 against
    /// posSway at 0.02.
    /// </summary>
    public float posSwayADS = 0.01f;
    public float posMaxSwayADS = 0.02f;
    public float posSpeedSwayADS = 3f;
    public float rotSwayADS = 0.5f;
    public float rotMaxSwayADS = 0.75f;
    public float rotSpeedSwayADS = 3f;
    public bool rotSwayX = true;
    public bool rotSwayY = true;

    [Header("ADS")]
    public Vector3 adsPosition = Vector3.zero;
    /// <summary>
    /// The aim offset has separate values for the first-person and the third-person view.
    /// </summary>
    public Vector3 adsPositionTPS = Vector3.zero;
    public float adsSpeed = 8;

    [Header("Movement")]
    public float moveFactor = 1;
    public float moveFactorADS = 0.8f;
    public float timeToShootAfterSprint = 0.1f;



    [Header("Sprinting")]
    public Vector3 sprintPos = Vector3.zero;
    public Vector3 sprintRot = Vector3.zero;
    public float sprintMoveSpeed = 10;
    public float sprintRotSpeed = 10;
    /// <summary>
    /// gunKickZ and its snappiness and return speed sit under the Sprinting header, but they pair
    /// with gunKickX and gunKickY above.
    /// </summary>
    public float gunKickZ = -1f;
    public float gunKickSnappiness = 6f;
    public float gunKickReturnSpeed = 8f;

    [Header("Position")]
    public Vector3 positionFPS = Vector3.zero;
    public Vector3 positionTPS = Vector3.zero;

    [Header("IK")]
    public Vector3 RightHintPosFPS = Vector3.zero;
    public Vector3 LeftHintPosFPS = Vector3.zero;
    public Vector3 RightHintPosTPS = Vector3.zero;
    public Vector3 LeftHintPosTPS = Vector3.zero;

    [Header("Reload Animation")]
    public Vector3 reloadPos = Vector3.zero;
    public float reloadSpeed = 1;


}
