/*
 * A networked gun that other code fires through isFiring. When ammo and cooldown allow, isFiring
 * sends a Command to the server, which has every client spawn its own projectile through a
 * ClientRpc. Each client initializes that projectile with this gun as owner and plays the matching
 * sound, animation and muzzle effect. Cooldown and reload advance in Update on the authority
 * client, or on the server when no local authority exists. Guns with an enabled TurretIA deal a
 * third of the configured damage.
 */
using System.Collections.Generic;
using UnityEngine;
using Mirror;
using UnityEngine.VFX;


public class ShipGun : ShipWeapons
{
    /// <summary>
    /// Sound source for shots. SP_Systeme is preferred, and this one is used only when SP_Systeme
    /// is null.
    /// </summary>
    [SerializeField] TT_TurretSystem TT_Systeme;
    [SerializeField] SP_ShipSystem SP_Systeme;


    /// <summary>
    /// When present and enabled, projectile damage is divided by 3.
    /// </summary>
    [SerializeField] TurretIA turretIA;
    /// <summary>
    /// Supplies the networked target given to missiles when they are fired.
    /// </summary>
    [SerializeField] ShipGunManagement shipGunManagement;

    [Space]
    [HideInInspector]public ShipWeaponSetting settings;   
    [HideInInspector]public Transform muzzlePosition;  
    [HideInInspector]public Animator anim;        
    [HideInInspector]public GunType gunType;

    /// <summary>
    /// Seconds since the last shot, raised every frame by UpdateReloading and compared against
    /// settings.fireRate.
    /// </summary>
    [HideInInspector]public float curFireRate;
    [HideInInspector]public int curAmmo;
    [HideInInspector]public float curReloadTime;
    /// <summary>
    /// Set by isFiring once ammo is empty; cleared by UpdateReloading after the reload completes.
    /// </summary>
    [HideInInspector]public bool isReloading;

    List<RaycastHit> hits;
    List<float> curBulletTimings;

    bool isFire;

    #region Get/Set

    public int GetAmmoMax()
    {
        return settings.ammoMax;
    }

    public int GetCurrentAmmo()
    {
        return curAmmo;
    }

    public float GetReloadTime()
    {
        return settings.reloadTime;
    }

    /// <summary>
    /// Remaining reload time; it stays at the full reload time while not reloading.
    /// </summary>
    public float GetCurrenReloadTime()
    {
        return curReloadTime;
    }

    public bool GetIsReloading()
    {
        return isReloading;
    }
    #endregion Get/Set

    #region Methods

    /// <summary>
    /// The counter must strictly exceed fireRate. For example, with fireRate 0.1, counter 0.12 and
    /// one round left, it fires, resets the counter, and sets isReloading in the same call.
    /// </summary>
    public override void isFiring()
    {
        if (curAmmo > 0 && !isReloading && curFireRate > settings.fireRate)
        {
            CmdIsFiring();

            curFireRate = 0;
            curAmmo--;
        }
        if (curAmmo <= 0)
        {
            isReloading = true;
        }
    }
    #endregion

    #region ClientRpc
    /// <summary>
    /// With requiresAuthority false, any client can call this, not only the gun's owner.
    /// </summary>
    [Command(requiresAuthority = false)]
    private void CmdIsFiring()
    {
        RpcIsFiring();
    }

    [ClientRpc]
    void RpcIsFiring()
    {
        // Each client builds its own non-networked projectile, so every copy runs its own hit
        // check and TakeDamage call.
        GameObject tmp_projectil = Instantiate(settings.pfBullet, muzzlePosition.position, muzzlePosition.rotation);
        if (tmp_projectil != null)
        {
            float dmg = settings.dmg;
            if(turretIA != null && turretIA.enabled)
            {
                // For example, a dmg of 30 becomes 10 for a gun whose TurretIA is enabled.
                dmg = settings.dmg / 3;
            }
            // Passing this gun's object as owner lets the projectile skip this gun's colliders and
            // credit damage to it.
            tmp_projectil.GetComponent<SP_Projectile>().InitProjectile(dmg, settings.speedBullet, settings.pfDecal, settings.targetMask, gameObject, gunType);

            // Missiles get no Fire animation trigger.
            if (gunType != GunType.Missile)
            {
                anim.SetTrigger("Fire");
            }

            if (gunType == GunType.Missile)
            {
                if (SP_Systeme != null)
                    SP_Systeme.soundManager.PlaySound("MissileLaunch");
                else if(TT_Systeme != null)
                    TT_Systeme.soundManager.PlaySound("MissileLaunch");
                // A missile homes only if a Networktarget exists at firing time; otherwise
                // RotateMissile does nothing and it flies straight.
                if (shipGunManagement != null && shipGunManagement.Networktarget != null)
                {
                    tmp_projectil.GetComponent<SP_Projectile>().SetTarget(shipGunManagement.Networktarget);
                }

            }
            else if (gunType == GunType.Repeater)
            {
                if (SP_Systeme != null)
                    SP_Systeme.soundManager.PlaySound("Repeater");
                else if (TT_Systeme != null)
                    TT_Systeme.soundManager.PlaySound("Repeater");
            }
            else if (gunType == GunType.Laser)
            {
                if (SP_Systeme != null)
                    SP_Systeme.soundManager.PlaySound("Laser");
                else if (TT_Systeme != null)
                    TT_Systeme.soundManager.PlaySound("Laser");
            }
            else if (gunType == GunType.Gatling)
            {
                if (SP_Systeme != null)
                    SP_Systeme.soundManager.PlaySound("Gatling");
                else if (TT_Systeme != null)
                    TT_Systeme.soundManager.PlaySound("Gatling");
            }
            else if (gunType == GunType.Canon)
            {
                if (SP_Systeme != null)
                    SP_Systeme.soundManager.PlaySound("Canon");
                else if (TT_Systeme != null)
                    TT_Systeme.soundManager.PlaySound("Canon");
            }



            // A projectile that hits nothing is removed after bulletLifeTime seconds.
            Destroy(tmp_projectil, settings.bulletLifeTime);

            // The muzzle flash plays only if a VisualEffect exists under the muzzle.
            if(muzzlePosition != null && muzzlePosition.GetComponentInChildren<VisualEffect>() != null)
            {
                muzzlePosition.GetComponentInChildren<VisualEffect>().Play();
            }
        }
    }

    #endregion

    /// <summary>
    /// With reloadTime 2, the reload timer counts down from 2 to 0 while ammo is empty, then
    /// refills to ammoMax, ends reloading and resets the timer for next time.
    /// </summary>
    void UpdateReloading()
    {
        curFireRate += Time.deltaTime;

        if (isReloading && curAmmo <= 0)
        {
            curReloadTime -= Time.deltaTime;
            if (curReloadTime <= 0)
            {
                curReloadTime = settings.reloadTime;
                curAmmo = settings.ammoMax;
                isReloading = false;
            }
        }
    }

    /// <summary>
    /// The early return keeps a host that also has authority from advancing the counters twice in
    /// one frame.
    /// </summary>
    private void Update()
    {
        if (hasAuthority)
        {
            UpdateReloading();
            return;
        }

        if (isServer)
        {
            UpdateReloading();
        }
    }
}
