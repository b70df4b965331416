/*
 * Per-weapon tuning read by ShipGun: damage, magazine size, shot interval, projectile lifetime,
 * reload time, projectile speed, prefabs and hit layers.
 */
using UnityEngine;

[CreateAssetMenu]
public class ShipWeaponSetting : ScriptableObject
{
    public float dmg;
    public int ammoMax;
    public float fireRate;
    public float bulletLifeTime;
    public float reloadTime;
    public float speedBullet;

    public GameObject pfDecal;
    public GameObject pfBullet;
    public LayerMask targetMask;

}
