/*
 * Lets the owning client fire decoys and shows a missile warning. Pressing mouse button index 3
 * starts a burst that fires one decoy per fire-rate interval until ammo runs out; the launcher
 * then counts down the reload, refills and ends the burst. Each shot goes through a Command to the
 * server, which has every client spawn a decoy at the muzzle by ClientRpc. Every frame, the
 * indicator material and alert sounds follow the SP_ShipSystem's isTargetedByMissile and
 * isMissileClose flags.
 */
using UnityEngine;
using Mirror;
using UnityEngine.VFX;

public class ShipDecoy : NetworkBehaviour
{
    #region Variables Fields
    //Serialized | Settings
    [Header("Decoy")]
    [SerializeField] ShipDecoySetting settings;


    /// <summary>
    /// Taken from the same object in Start. Its flags drive the warning, and its sound manager
    /// plays the alerts.
    /// </summary>
    SP_ShipSystem system;

    //Serialized | Position
    [SerializeField] Transform decoyMuzzlePosition;

    //Serialized | UI
    [Header("MissileIndicator")]
    [SerializeField] float clippingSpeedMax = 0.5f;
    [SerializeField] GameObject indiactor;
    [SerializeField] Material materialActif;
    [SerializeField] Material materialPassif;

    //Private
    float curClippingSpeed;
    float curFireRate;
    float curReloadTime;
    int curAmmo;

    /// <summary>
    /// True from the button press until the reload after the burst completes; while true, isFiring
    /// runs every frame. Pressing again mid-burst changes nothing.
    /// </summary>
    bool launchDecoy;
    #endregion

    #region Init
    void Start()
    {
        system = GetComponent<SP_ShipSystem>();
        // Counters start full, so the first burst can fire.
        curAmmo = settings.ammoMax;
        curFireRate = settings.fireRate;
        curReloadTime = settings.reloadTime;
    }
    #endregion

    #region Update

    void Update()
    {
        // Only the client with authority reads input and drives the warning.
        if (!hasAuthority)
            return;

        if (Input.GetMouseButtonDown(3))
        {
            LauncheDecoy();
        }
        if (launchDecoy)
        {
            isFiring();
        }

        TargetedByMissile();

    }

    /// <summary>
    /// With clippingSpeedMax 0.5, the indicator is passive for the first 0.25 seconds and active
    /// for the rest, then wraps at 0.5 seconds. When the missile is close, the indicator stays
    /// active, the close alert plays and the target alert stops.
    /// </summary>
    public void TargetedByMissile()
    {
        if (system.isTargetedByMissile)
        {
            curClippingSpeed += Time.deltaTime;
            if (curClippingSpeed > clippingSpeedMax)
            {
                curClippingSpeed = 0;
            }
            if (!system.isMissileClose)
            {
                if (curClippingSpeed > clippingSpeedMax / 2)
                {
                    indiactor.GetComponent<MeshRenderer>().material = materialActif;
                    system.soundManager.PlaySoundOneTime("MissileTarget");
                }
                else if (curClippingSpeed <= clippingSpeedMax / 2)
                {
                    indiactor.GetComponent<MeshRenderer>().material = materialPassif;
                }
            }
            else
            {
                indiactor.GetComponent<MeshRenderer>().material = materialActif;
                system.soundManager.PlaySoundOneTime("MissileClose");
                system.soundManager.StopSound("MissileTarget");
            }
        }
        else
        {
            // Resets the cycle and silences both alerts, so the next warning starts from the
            // passive half.
            curClippingSpeed = 0;
            indiactor.GetComponent<MeshRenderer>().material = materialPassif;
            system.soundManager.StopSound("MissileClose");
            system.soundManager.StopSound("MissileTarget");
        }
    }
    #endregion

    #region CallBacksAndEvents

    public void LauncheDecoy()
    {
        launchDecoy = true;
    }

    /// <summary>
    /// Remaining reload time; it equals the full reloadTime except while reloading.
    /// </summary>
    public float GetCooldown()
    {
        return curReloadTime;
    }

    #endregion

    #region Server Methods
    /// <summary>
    /// Called once per frame during a burst. For example, with ammoMax 3 it fires whenever the
    /// counter exceeds fireRate until ammo reaches 0, then counts reloadTime down, refills and ends
    /// the burst. A burst therefore always spends all its ammo.
    /// </summary>
    public void isFiring()
    {
        if (curAmmo > 0)
        {
            if (curFireRate > settings.fireRate)
            {
                CmdIsFiring();
                curFireRate = 0;
                curAmmo--;
            }
            else
                curFireRate += Time.deltaTime;
        }
        else
        {
            curReloadTime -= Time.deltaTime;
            if (curReloadTime <= 0)
            {
                curReloadTime = settings.reloadTime;
                curAmmo = settings.ammoMax;
                launchDecoy = false;
            }
        }
    }
    #endregion

    #region ClientRpc
    /// <summary>
    /// Runs on the server when called by the owning client and relays the shot to all clients.
    /// </summary>
    [Command]
    private void CmdIsFiring()
    {
        RpcIsFiring();
    }

    [ClientRpc]
    void RpcIsFiring()
    {
        // Each client instantiates its own decoy with a random roll angle; it is not
        // network-spawned and is destroyed after lifeTime.
        Destroy(Instantiate(settings.pfDecoy, decoyMuzzlePosition.position, Quaternion.Euler(decoyMuzzlePosition.eulerAngles.x, decoyMuzzlePosition.eulerAngles.y, Random.Range(0, 360))), settings.lifeTime);
    }

    #endregion
}
