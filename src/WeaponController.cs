/*
 * Runs one networked character's weapon over Mirror: firing, spread, ammo and reload,
 * aim-down-sight, sprint lockout, hit checks and the effects every client sees. A shot starts
 * locally in ShootBase, which casts a spread ray and passes the hit to PerformHit. PerformHit
 * chooses the hitbox, damageable or world path, and each path reaches a Server method either
 * directly or through a Command. The server casts the ray again before applying damage, and
 * ShootCallback then has it broadcast sound, muzzle flash and tracer, kick and animation through
 * ClientRpcs. The synced equippedGun hook resets local state and raises OnEquippedGunChanged,
 * which rebuilds the gun model and rebinds the kick and reload components. Six coroutine fields
 * track running timers; each coroutine clears its own field when it finishes.
 */
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Animations.Rigging;
using Mirror;
using System.Collections;
using System.Collections.Generic;

public class WeaponController : NetworkBehaviour
{
    #region Attributes

    /// <summary>
    /// When set, team checks read GroundAI instead of GroundPlayerSystem, sprint stops and the
    /// PlayerInteractShip slot check are skipped, spread reads NavMeshAgent speed, and ammo updates
    /// call the server method directly instead of sending a Command.
    /// </summary>
    [Header("AI")]
    public bool isAI;

    [Header("Reference")]
    [SerializeField] private GroundPlayerMovement groundPlayerMovement;
    /// <summary>
    /// Assigned in OnStartAuthority; UpdateSpread reads its speed only for non-AI owners, which are
    /// the only ones that run Update.
    /// </summary>
    private Rigidbody rb;

    // Npc
    private UnityEngine.AI.NavMeshAgent aiAgent;

    // TPS Data
    [SerializeField] private CharacterIK TPSCharacterIK;

    // FPS Data
    [SerializeField] private CharacterIKFPS FPSCharacterIK;
    [SerializeField] private Animator FPSAnimator;

    [Header("Camera")]
    [SerializeField] public Camera fpsCamera;
	[SerializeField] public Camera armCamera;
    [SerializeField] public Camera sniperCamera;

    [Header("Shoot")]
    public Transform shootPoint;

    [Header("Visual")]
    [SerializeField] public Transform gunFPSParent;
    [SerializeField] public Transform gunTPSParent;

    /// <summary>
    /// Written only through ServerChangeEquippedGun and synced to clients, where the
    /// EquippedGunChange hook runs on change. Spread, ammo and fire-rate code write fields of this
    /// shared Gun object directly.
    /// </summary>
    [Header("Equipped Gun")]
    [SyncVar(hook = nameof(EquippedGunChange))]
    public Gun equippedGun;

    /// <summary>
    /// LocalGun component of the spawned model, assigned in SetupGunVisual; it supplies the muzzle
    /// flash, tracer origin, sounds, kick and reload components. It is null until a model exists.
    /// </summary>
    public LocalGun localEquippedGun;
    /// <summary>
    /// Carries (magazine ammo, reserve ammo) and is raised after every local ammo change and when a
    /// gun is equipped.
    /// </summary>
    public event System.Action<int, int> eventAmo;
    public event System.Action<Gun> OnEquippedGunChanged;

    // Weapon state
    [Header("Weapon State")]
    public bool isFireRate;

    // Sprint
    public bool isSprinting;
    /// <summary>
    /// Set by StartSprint and cleared only after the post-sprint delay in StopSprintCoroutine;
    /// ShootBase refuses every shot while it is true.
    /// </summary>
    public bool isSprintingCanShoot;

    /// <summary>
    /// Keeps the auto-fire loop running; StopShoot, reload start, running out of ammo and the end
    /// of a burst all clear it.
    /// </summary>
    public bool isShooting;
    public bool isReloading;
    /// <summary>
    /// Set by PerformNoAmmoLeft and cleared only when a new gun is equipped; while set it blocks
    /// shooting and ADS.
    /// </summary>
    public bool ammoIsEmpty;
    /// <summary>
    /// True from the start of sniper ADS until timeToShootAfterADS has passed; ShootBase refuses
    /// shots during that time.
    /// </summary>
    public bool isWaitingADSSniper;

    // Effect
    [Header("Effect")]
    [SerializeField] private GameObject bulletImpactPrefab;
    [SerializeField] private GameObject bulletTracerPrefab;

    /// <summary>
    /// Infinite Ammo for debug mode
    /// </summary>
    [Header("Debug")]
    public bool infiniteAmmo;
    /// <summary>
    /// Weapon recoil
    /// </summary>
    [Header("Recoil")]
    public WeaponRecoil weaponRecoil;
    
    // aim down sight
    [Header("ADS")]
    [SyncVar(hook = nameof(ADSChange))]
    public bool isADS;
    /// <summary>
    /// Last ADS state this instance requested. SetADS compares against it so it sends only real
    /// changes, and the sniper toggle in StartADS can read it without waiting for the isADS SyncVar
    /// to return.
    /// </summary>
    private bool isADSLocal;
    /// <summary>
    /// Raised on each client by the isADS hook with the new value.
    /// </summary>
    public event System.Action<bool> OnADSChanged;
    
    /// <summary>
    /// Weapon Gun Kick
    /// </summary>
    [Header("Gun Kick")]
    public WeaponKick weaponKick;

    /// <summary>
    /// Replaced by the model's WeaponReload whenever the gun changes. When it is null,
    /// PerformReloadCoroutine sets and clears isReloading itself.
    /// </summary>
    [Header("Reload")]
    public WeaponReload weaponReload;

    [Header("Drop Gun")]
    public GameObject dropGunPrefab;

    // Coroutines
    private Coroutine performReloadProcess;
    /// <summary>
    /// Each handle is non-null while its coroutine runs, and every start check below reads it to
    /// avoid running a second copy.
    /// </summary>
    private Coroutine fireRateProcess;
    private Coroutine shootAutoProcess;
    private Coroutine shootBurstProcess;
    private Coroutine StopSprintProcess;
    private Coroutine WaitingToShootAfterADSSniperProcess;

    // Bullet impacts
    private int maxBulletImpact = 20;
    /// <summary>
    /// Impact objects in spawn order with the oldest at index 0; CheckBulletImpactLimit trims the
    /// list to maxBulletImpact.
    /// </summary>
    private List<GameObject> bulletImpactList = new List<GameObject>();

    #endregion

    #region Events

    /// <summary>
    /// SyncVar hook. Only the owning side resets local weapon state here, because the owner is the
    /// only side that runs firing and reload logic. Every client raises OnEquippedGunChanged at the
    /// end.
    /// </summary>
    void EquippedGunChange(Gun _prev, Gun _cur)
    {
        if (hasAuthority)
        {
            // Stop All weapon state
            StopAllCoroutines();
            // StopAllCoroutines leaves the handles set, and a stale performReloadProcess would
            // make PerformReload refuse every later reload, so each handle is nulled by hand.
            fireRateProcess = null;
            performReloadProcess = null;
            shootAutoProcess = null;
            shootBurstProcess = null;
            StopSprintProcess = null;
            WaitingToShootAfterADSSniperProcess = null;

            // Reset Weapon states
            SetADS(false);
            // Flags are cleared before CheckCurMagazineIsEmpty runs, so an empty magazine on the
            // new gun can start a reload at once or set ammoIsEmpty again.
            isFireRate = false;
            isShooting = false;
            isReloading = false;
            ammoIsEmpty = false;
            isWaitingADSSniper = false;

            // Check current magazine ammo
            CheckCurMagazineIsEmpty();

            // Update UI ammo
            eventAmo?.Invoke(equippedGun.curMagazineAmmo, equippedGun.curAmmo);
        }

        // Raised outside the authority check so every client rebuilds the visual model for this
        // character.
        OnEquippedGunChanged?.Invoke(_cur);
    }

    void ADSChange(bool _prev, bool _cur)
    {
        OnADSChanged?.Invoke(_cur);
    }

    /// <summary>
    /// HitMarkerActive is a TargetRpc without a connection argument, so Mirror runs it only on the
    /// client that owns this object, the shooter, and raises the event there.
    /// </summary>
    public event System.Action eventHitMarker;
    [TargetRpc]
    public void HitMarkerActive()
    {
        eventHitMarker?.Invoke();
    }

    #endregion

    #region Code Behaviours

    #region Server / Client

    /// <summary>
    /// Only AI shooters need the NavMeshAgent, because UpdateSpread reads its velocity instead of a
    /// Rigidbody.
    /// </summary>
    public override void OnStartServer()
    {
        if (isAI)
        {
            aiAgent = GetComponent<UnityEngine.AI.NavMeshAgent>();
        }
    }

    /// <summary>
    /// A SyncVar hook does not fire for the value a client already holds on spawn, so the event is
    /// raised once by hand. Handlers run in the order they subscribe: SetupGunVisual creates
    /// localEquippedGun before the kick and reload setups read it, and each setup returns early on
    /// a null gun.
    /// </summary>
    public override void OnStartClient()
    {
        // Events Code
        OnEquippedGunChanged += SetupGunVisual;
        OnEquippedGunChanged += SetupGunKick;
        OnEquippedGunChanged += SetupWeaponReload;

        // Setup first time
        OnEquippedGunChanged?.Invoke(equippedGun);
    }

    public override void OnStartAuthority()
    {
        rb = GetComponent<Rigidbody>();
    }

    #endregion

    /// <summary>
    /// Only the owner computes spread, since only the owner casts shots.
    /// </summary>
    private void Update()
    {
        // Can't execute the code is it's not our local player
        if (!hasAuthority)
            return;

        // Weapon
        if(equippedGun != null)
        {
            UpdateSpread();
        }
    }

    #region Change Equipped Gun

    /// <summary>
    /// A host writes the SyncVar directly; a client asks the server through a Command, which needs
    /// authority over this object.
    /// </summary>
    public void ChangeEquippedGun(Gun _gun)
    {
        if (isServer)
            ServerChangeEquippedGun(_gun);
        else
            CmdChangeEquippedGun(_gun);
    }

    [Command]
    private void CmdChangeEquippedGun(Gun _gun)
    {
        ServerChangeEquippedGun(_gun);
    }

    [Server]
    private void ServerChangeEquippedGun(Gun _gun)
    {
        equippedGun = _gun;
    }

    #endregion

    #region Function Reload

    /// <summary>
    /// Reload Weapon
    /// </summary>
    private void Reload()
    {
        // ammo needed for reload
        int _ammoToLoad = equippedGun.maxMagazineAmmo - equippedGun.curMagazineAmmo;

        // ammo left has enough ammo to reload magazine
        if (equippedGun.curAmmo >= _ammoToLoad)
        {
            // Example: max 30, magazine 12, reserve 100 gives a need of 18, so the magazine
            // becomes 30 and the reserve 82.
            equippedGun.curMagazineAmmo = equippedGun.maxMagazineAmmo;
            equippedGun.curAmmo -= _ammoToLoad;
        }
        else   // ammo left doesn't have enough to reload magazine
        {         
            // Example: need 18 with reserve 5 gives magazine 12 + 5 = 17 and reserve 0.
            equippedGun.curMagazineAmmo += equippedGun.curAmmo;
            equippedGun.curAmmo = 0;
        }

        // Update UI Ammo
        eventAmo?.Invoke(equippedGun.curMagazineAmmo, equippedGun.curAmmo);

        // Update on server
        UpdateAmmo(equippedGun.curMagazineAmmo, equippedGun.curAmmo);
    }

    /// <summary>
    /// Routes through the server so that RpcPlayReloadSound reaches every client.
    /// </summary>
    private void PlayReloadSound(string _name)
    {
        if (isServer)
            ServerPlayReloadSound(_name);
        else
            CmdPlayReloadSound(_name);
            
    }

    [Command]
    private void CmdPlayReloadSound(string _name)
    {
        ServerPlayReloadSound(_name);
    }

    [Server]
    private void ServerPlayReloadSound(string _name)
    {
        RpcPlayReloadSound(_name);
    }

    [ClientRpc]
    private void RpcPlayReloadSound(string _name)
    {
        // Turn off weapon sound if it for local player
        if (!hasAuthority)
        {
            // The owner is skipped here. Other clients play a clip named gunName + "Reload" +
            // suffix, where the suffix is "Start" or "End" from PerformReloadCoroutine.
            string finalSoundName = localEquippedGun.gun.gunName + "Reload" + _name;
            localEquippedGun.sounds.PlaySoundOneTime(finalSoundName);
        }
    }
    
    /// <summary>
    /// Reload process
    /// </summary>
    /// <returns></returns>
    private IEnumerator PerformReloadCoroutine()
    {
        // Any pending fire-rate timer is stopped and isFireRate is cleared below, so the first
        // shot after the reload is not held back by a cooldown from before it.
        if(fireRateProcess != null)
            StopCoroutine(fireRateProcess);

        // Stop ADS and shooting
        SetADS(false);
        isShooting = false;

        // Reset fire rate
        isFireRate = false;

        // Enable reload state
        if(weaponReload == null)
            isReloading = true;

        // "Start" plays now and "End" plays after reloadTime, once the counts have changed.
        PlayReloadSound("Start");

        // Stop sprinting
        if (!isAI)
        {
            groundPlayerMovement.StopSprint();
        }

        // Start animation reload
        if (weaponReload != null)
            weaponReload.StartReload();

        // Wait for reload animation
        yield return new WaitForSeconds(equippedGun.reloadTime);

        // Reload Gun
        Reload();

        PlayReloadSound("End");
        
        // Only the path without a WeaponReload component sets and clears isReloading in this
        // coroutine.
        if (weaponReload == null)
            isReloading = false;

        // Clearing the handle lets PerformReload start the next reload.
        performReloadProcess = null;
    }

    /// <summary>
    /// Perform Reload
    /// </summary>
    public void PerformReload()
    {
        // Can't reload if magazine is full or Current Ammo is empty
        if (CheckCurMagazineIsFull() || CheckCurAmmoIsEmpty())
            return;

        // Repeated calls while a reload runs, for example from an auto-fire loop hitting an empty
        // magazine, do not start a second reload.
        if (performReloadProcess == null)
        {
            performReloadProcess = StartCoroutine(PerformReloadCoroutine());
        }
    }

    #endregion

    #region Function Ammo

    /// <summary>
    /// Decrease current magazine ammo
    /// </summary>
    private void DecreaseCurMagazineAmmo()
    {
        // Infinite ammo skips the decrement, the UI event, the empty check and the server update.
        if (infiniteAmmo)
            return;

        equippedGun.curMagazineAmmo--;

        // Update UI Ammo
        eventAmo?.Invoke(equippedGun.curMagazineAmmo, equippedGun.curAmmo);

        // At zero this starts a reload right away, or marks the gun out of ammo when the reserve
        // is also empty.
        CheckCurMagazineIsEmpty();

        // Update on server
        UpdateAmmo(equippedGun.curMagazineAmmo, equippedGun.curAmmo);
    }

    /// <summary>
    /// Check if current magazine ammo full or not
    /// </summary>
    /// <returns>(bool) true = is full magazine</returns>
    private bool CheckCurMagazineIsFull()
    {
        // Uses exact equality, so a magazine above max does not count as full.
        return equippedGun.curMagazineAmmo == equippedGun.maxMagazineAmmo;
    }

    /// <summary>
    /// Check current magazine ammo has 0 ammo left inside? if yes, perform reload
    /// </summary>
    private void CheckCurMagazineIsEmpty()
    {

        // Uses <= 0, so a negative count is also treated as empty.
        if (equippedGun.curMagazineAmmo <= 0)
        {
            if (CheckCurAmmoIsEmpty())  // check all ammo is empty
            {
                PerformNoAmmoLeft();
                return;
            }
            PerformReload();
        }
    }

    /// <summary>
    /// Check current ammo has 0 ammo left inside? 
    /// </summary>
    /// <returns>(bool) true = current ammo are empty</returns>
    private bool CheckCurAmmoIsEmpty()
    {
        return equippedGun.curAmmo <= 0;
    }

    /// <summary>
    /// Perform no ammo left (Magazine and current ammo are empty)
    /// </summary>
    private void PerformNoAmmoLeft()
    {
        // Disable shooting
        ammoIsEmpty = true;
        // Clearing isShooting lets ShootAutoCoroutine leave its loop on its next check.
        isShooting = false;
    }

    #endregion

    #region Update Ammo

    /// <summary>
    /// AI calls the server method directly; every other shooter sends a Command. The server copies
    /// both counts as they are sent.
    /// </summary>
    private void UpdateAmmo(int _curMagazine, int _curAmmo)
    {
        if (isAI)
            ServerUpdateAmmo(_curMagazine, _curAmmo);
        else
            CmdUpdateAmmo(_curMagazine, _curAmmo);
    }

    [Command]
    private void CmdUpdateAmmo(int _curMagazine, int _curAmmo)
    {
        ServerUpdateAmmo(_curMagazine, _curAmmo);
    }

    [Server]
    private void ServerUpdateAmmo(int _curMagazine, int _curAmmo)
    {
        equippedGun.curMagazineAmmo = _curMagazine;
        equippedGun.curAmmo = _curAmmo;
    }

    #endregion

    #region Function Firerate

    [Client]
    private IEnumerator PerformFireRateCoroutine()
    {
        // Start fire rate
        isFireRate = true;
        // Holds isFireRate for 1 / fireRate seconds, and ShootBase refuses non-burst shots during
        // that time.
        yield return new WaitForSeconds(1 / equippedGun.fireRate);

        // Stop fire rate
        isFireRate = false;
        fireRateProcess = null;
    }

    [Client]
    private void PerformFireRate()
    {
        // Restarting replaces a running timer, so the cooldown always counts from the latest shot.
        if (fireRateProcess != null)
        {
            StopCoroutine(fireRateProcess);
        }

        fireRateProcess = StartCoroutine(PerformFireRateCoroutine());
    }

    #endregion

    #region Shoot Hit Collider

    /// <summary>
    /// Shoot code for ground player
    /// </summary>
    /// <param name="_netId"></param>
    /// <param name="_hitBoxType"></param>
    private void ShootHitGroundPlayer(uint _netId, GroundPlayerHitboxType _hitBoxType, Vector3 _hitPoint)
    {
        // Host-side shooters go straight to the server method, and remote clients send a Command.
        if (isServer)
            ServerShootHitGroundPlayer(_netId, _hitBoxType, _hitPoint);
        else
            CmdShootHitGroundPlayer(_netId, _hitBoxType, _hitPoint);
    }

    [Command]
    private void CmdShootHitGroundPlayer(uint _netId, GroundPlayerHitboxType _hitBoxType, Vector3 _hitPoint)
    {
        ServerShootHitGroundPlayer(_netId, _hitBoxType, _hitPoint);
    }

    /// <summary>
    /// The server casts the shot again from the shooter toward the hit point, within the gun's range:
    /// the collider it meets first when that belongs to the target, else null
    /// </summary>
    [Server]
    private Collider ServerSeenHit(Vector3 _hitPoint, NetworkIdentity _target)
    {
        // Uses the same layer mask as ShootBase but starts from the server's own shootPoint and a
        // range of shootDistance. The first collider hit must have the claimed target as its
        // parent NetworkIdentity, so a claimed point behind another collider or out of range
        // yields null.
        if (Physics.Raycast(shootPoint.position, _hitPoint - shootPoint.position, out RaycastHit _seen, equippedGun.shootDistance, ~LayerMask.GetMask("Targetable", "Ignore Raycast", "Interactable", "DroppedGun"))
            && _seen.collider.GetComponentInParent<NetworkIdentity>() == _target)
            return _seen.collider;
        return null;
    }

    [Server]
    private void ServerShootHitGroundPlayer(uint _netId, GroundPlayerHitboxType _hitBoxType, Vector3 _hitPoint)
    {
        // A netId that is not spawned on the server is ignored.
        if (!NetworkServer.spawned.ContainsKey(_netId))
            return;

        NetworkIdentity _identity = NetworkServer.spawned[_netId];

        // The shot must meet this hitbox first
        Collider _seen = ServerSeenHit(_hitPoint, _identity);
        // The server's ray must reach a GroundPlayerHitbox whose type matches the reported one, so
        // the damage factor comes from a hitbox the server has confirmed.
        if (_seen == null || !_seen.TryGetComponent(out GroundPlayerHitbox _hitbox) || _hitbox.type != _hitBoxType)
            return;

        GroundPlayerSystem _groundPlayerSystem;
        GroundAI _groundAiSystem;
        // The target can carry either GroundPlayerSystem or GroundAI, and the branches below treat
        // them as player or AI.
        _groundPlayerSystem = _identity.GetComponent<GroundPlayerSystem>();
        _groundAiSystem = _identity.GetComponent<GroundAI>();

        // Return if there no component health
        if (_groundPlayerSystem == null && _groundAiSystem == null)
            return;

        // shooter is AI
        if (isAI)
        {
            // Check for ai
            if (_groundPlayerSystem != null)
            {
                // AI can only damage : gun player, destructible & aiGround
                if (GetComponent<GroundAI>().team != _groundPlayerSystem.networkPlayer.playerTeam)
                {
                    
                    // Damage is gun damage times the hitbox factor. AI shooters compare their
                    // GroundAI team with the player's networkPlayer.playerTeam and never trigger a
                    // hit marker.
                    _groundPlayerSystem.TakeDamage(equippedGun.damage * (GroundPlayerHitbox.GetDamageFactor(_hitBoxType)), _hitPoint, gameObject);
                }
            }
            else
            {
                
                // Between two AIs only the GroundAI team fields are compared.
                if (GetComponent<GroundAI>().team != _groundAiSystem.team)                                    
                    _groundAiSystem.TakeDamage(equippedGun.damage * (GroundPlayerHitbox.GetDamageFactor(_hitBoxType)), _hitPoint, gameObject);
            }
        }
        else
        {
            // Check for ground player
            if (_groundPlayerSystem != null)
            {
                // A player shooter compares networkPlayer.playerTeam on both sides; same-team hits
                // do nothing and send no marker.
                if (GetComponent<GroundPlayerSystem>().networkPlayer.playerTeam != _groundPlayerSystem.networkPlayer.playerTeam)
                {
                    // Damage is applied first, then the marker goes to the shooter's client.
                    _groundPlayerSystem.TakeDamage(equippedGun.damage * (GroundPlayerHitbox.GetDamageFactor(_hitBoxType)), _hitPoint, gameObject);
                    HitMarkerActive();
                }               
            }
            else
            {           
                // A player hitting an AI compares its networkPlayer.playerTeam with the GroundAI
                // team.
                if(GetComponent<GroundPlayerSystem>().networkPlayer.playerTeam != _groundAiSystem.team)
                {
                    _groundAiSystem.TakeDamage(equippedGun.damage * (GroundPlayerHitbox.GetDamageFactor(_hitBoxType)), _hitPoint, gameObject);
                    HitMarkerActive();
                }                                      
            }
        }
        
        
    }

    /// <summary>
    /// Shoot code for others
    /// </summary>
    /// <param name="_netId"></param>
    private void ShootHitDamageable(uint _netId, Vector3 _hitPoint)
    {
        // Called with the netId of the NetworkIdentity found on the hit collider or one of its
        // parents.
        if (isServer)
            ServerShootHitDamageable(_netId, _hitPoint);
        else
            CmdShootHitDamageable(_netId, _hitPoint);
    }

    [Command]
    private void CmdShootHitDamageable(uint _netId, Vector3 _hitPoint)
    {
        ServerShootHitDamageable(_netId, _hitPoint);
    }

    [Server]
    private void ServerShootHitDamageable(uint _netId, Vector3 _hitPoint)
    {
        if (!NetworkServer.spawned.ContainsKey(_netId))
            return;

        // Looks for IDamageable only on the GameObject that holds the NetworkIdentity, so a
        // damageable component on a child collider is not found here.
        IDamageable _damageable = NetworkServer.spawned[_netId].GetComponent<IDamageable>();
        // When a ShieldPortatif is present, the team check and the hit marker are both skipped.
        ShieldPortatif _shield = NetworkServer.spawned[_netId].GetComponent<ShieldPortatif>();

        // The lookup and ray checks come before the team check, so an unknown or blocked target
        // never reaches TakeDamage.
        if (_damageable == null)
            return;

        // The shot must meet this target first
        if (ServerSeenHit(_hitPoint, NetworkServer.spawned[_netId]) == null)
            return;

        // Check for ai
        if (_shield == null)
        {
            // AI shooters read GroundAI.team; players read GroundPlayerSystem.groundPlayerTeam, a
            // different field from the networkPlayer.playerTeam used for hitboxes.
            if (isAI)
            {
                // Check if hitted is different team
                if (_damageable.GetTeam() == GetComponent<GroundAI>().team)
                    return;
            }
            else
            {
                // Check if hitted is different team
                if (_damageable.GetTeam() == GetComponent<GroundPlayerSystem>().groundPlayerTeam)
                    return;
            }
        }

        // Damageable Hit callback
        _damageable.TakeDamage(equippedGun.damage, _hitPoint, gameObject);

        // The marker is sent only if the target still has life after this hit, so a killing blow
        // sends none.
        if(_shield == null)
        {
            // Shooter Hit Marker notification UI
            if (!isAI && _damageable.GetLife() > 0)
                HitMarkerActive();
        }     
    }

    #endregion

    #region Shoot

    /// <summary>
    /// A world hit travels client to server and then to every client, and each client spawns its
    /// own impact.
    /// </summary>
    private void ShootHitWorld(Vector3 _hitPoint, Vector3 _hitNormal)
    {
        if (isServer)
            ServerShootHitWorld(_hitPoint, _hitNormal);
        else
            CmdShootHitWorld(_hitPoint, _hitNormal);
    }

    [Command]
    private void CmdShootHitWorld(Vector3 _hitPoint, Vector3 _hitNormal)
    {
        ServerShootHitWorld(_hitPoint, _hitNormal);
    }

    [Server]
    private void ServerShootHitWorld(Vector3 _hitPoint, Vector3 _hitNormal)
    {
        RpcShootHitWorld(_hitPoint, _hitNormal);
    }


    [ClientRpc]
    private void RpcShootHitWorld(Vector3 _hitPoint, Vector3 _hitNormal)
    {
        CreateBulletImpact(_hitPoint, _hitNormal);
    }

    // Called by both shooter and others
    private void ShootCallback(Vector3 _hitPos)
    {
        // The server broadcasts the shot's effects, so every client, including the shooter, sees
        // the same sound, tracer and kick.
        if (isServer)
            ServerShootCallback(_hitPos);
        else
            CmdShootCallback(_hitPos);
    }

    [Command]
    private void CmdShootCallback(Vector3 _hitPos)
    {
        ServerShootCallback(_hitPos);
    }

    [Server]
    private void ServerShootCallback(Vector3 _hitPos)
    {
        // Four ClientRpcs go out in order: fire sound, muzzle flash with tracer, kick and shoot
        // animation.
        ServerPlayCurWeaponSoundFire();

        // Shoot Effect
        ServerPlayEffect(_hitPos);

        ServerPerformGunKick();

        ServerPlayShootAnimation();
    }

    private void ShootBase()
    {
        // Guards run before any ray is cast. A player fires only while
        // PlayerInteractShip.currentSlot is 0, and burst guns skip the fire-rate check because
        // ShootBurstCoroutine spaces their shots itself.
        if(!isAI)
        {
            if(GetComponent<PlayerInteractShip>().currentSlot != 0)
                return;
        }

        // Check if it's fire rate
        if (equippedGun.type != GunType.BURST && isFireRate)
            return;

        // Check if sprinting state
        if (isSprintingCanShoot)
            return;

        // Check if reloading state
        if (isReloading)
            return;

        // An empty gun stays blocked until another gun is equipped.
        if (ammoIsEmpty)
            return;

        // Check if waiting after sniper ADS
        if (isWaitingADSSniper)
            return;

        // ServerSeenHit uses the same mask, so the server's check ignores the same four layers as
        // the shot.
        LayerMask _mask = ~LayerMask.GetMask("Targetable", "Ignore Raycast", "Interactable", "DroppedGun");
        Vector3 _direction;
        // The ray starts at the controller's shootPoint; tracers start at the model's own
        // shootPoint instead.
        _direction = shootPoint.forward;

        // Add Spread factor
        _direction = AddSpread(_direction);

        // Hit
        RaycastHit _hit;

        // PerformHit runs only when the ray hits something; a miss still spends ammo and shows
        // effects.
        if (Physics.Raycast(shootPoint.position, _direction, out _hit, equippedGun.shootDistance, _mask))
        {
            // Perform hit in ground player
            PerformHit(_hit);
        }

        // On a miss the tracer ends shootDistance times the direction's length away. Spread does
        // not renormalize, so a direction of length 1.02 with shootDistance 100 gives an end point
        // 102 units out.
        Vector3 _targetPoint;
        // When hit found
        if (_hit.collider != null)
            _targetPoint = _hit.point;
        // When hit not found
        else
            _targetPoint = shootPoint.position + _direction * equippedGun.shootDistance;

        // Start fire rate process
        if (equippedGun.type != GunType.BURST)
            PerformFireRate();

        // Decrease current ammo
        DecreaseCurMagazineAmmo();

        // Gun Perform Recoil Fire
        weaponRecoil.RecoilFire();

        // Perform ShootCallback
        ShootCallback(_targetPoint);
    }

    /// <summary>
    /// Precedence is a GroundPlayerHitbox, then an IDamageable on the collider or a parent, then
    /// the world.
    /// </summary>
    private void PerformHit(RaycastHit _hit)
    {
        // When hit found
        if (_hit.collider != null)
        {
            // Ignore raycast hit not found
            GroundPlayerHitbox _playerHitbox = _hit.collider.GetComponent<GroundPlayerHitbox>();
            IDamageable _damageable = _hit.collider.GetComponent<IDamageable>();

            if (_damageable == null)
            {
                _damageable = _hit.collider.GetComponentInParent<IDamageable>();
            }

            // Hit Ground Player
            if (_playerHitbox != null)
            {
                // The netId comes from the nearest parent NetworkIdentity, and the hitbox type is
                // sent so the server can compare it.
                ShootHitGroundPlayer(_hit.collider.GetComponentInParent<NetworkIdentity>().netId, _hit.collider.GetComponent<GroundPlayerHitbox>().type, _hit.point);
            }
            // Hit Others IDamageable
            else if (_damageable != null)
            {
                // The collider's own NetworkIdentity is preferred over a parent's. If neither
                // exists, nothing is sent and no impact appears.
                if (_hit.collider.GetComponent<NetworkIdentity>() != null)
                {
                    ShootHitDamageable(_hit.collider.GetComponent<NetworkIdentity>().netId, _hit.point);
                }
                else
                {
                    if (_hit.collider.GetComponentInParent<NetworkIdentity>() != null)
                    {
                        ShootHitDamageable(_hit.collider.GetComponentInParent<NetworkIdentity>().netId, _hit.point);
                    }
                }          
            }
            // Hit World
            else
            {
                // Only hits that are not damageable produce bullet impacts.
                ShootHitWorld(_hit.point, _hit.normal);
            }
        }      
    }

    #endregion

    #region Shoot Variant

    /// <summary>
    /// Calls ShootBase every frame; the fire-rate, ammo and other guards inside ShootBase set the
    /// real rate of fire.
    /// </summary>
    private IEnumerator ShootAutoCoroutine()
    {
        while (isShooting)
        {
            ShootBase();
            yield return null;
        }

        shootAutoProcess = null;
    }

    private void ShootAuto()
    {
        // A running loop is replaced, so pressing again never leaves two loops firing.
        if (shootAutoProcess != null)
            StopCoroutine(shootAutoProcess);

        isShooting = true;

        // Stop sprinting
        if (!isAI)
        {
            groundPlayerMovement.StopSprint();
        }

        shootAutoProcess = StartCoroutine(ShootAutoCoroutine());
    }

    /// <summary>
    /// Fires one ShootBase per StartShoot call.
    /// </summary>
    private void ShootSemiAuto()
    {
        // Stop sprinting
        if (!isAI)
        {
            groundPlayerMovement.StopSprint();
        }

        ShootBase();
    }

    private IEnumerator ShootBurstCoroutine()
    {
        // Example: burstBullet 3 gives three ShootBase calls spaced 1 / burstFireRate apart. A
        // call that a guard rejects, such as during a reload, still uses up a slot.
        for (int i = 0; i < equippedGun.burstBullet; i++)
        {
            ShootBase();
            // After the burst, a full fireRate cooldown starts, and ShootBurst checks it before
            // the next burst.
            yield return new WaitForSeconds(1 / equippedGun.burstFireRate);
        }

        // Start Firerate
        PerformFireRate();

        // Wait 1 frame
        yield return null;

        // Stop loop
        isShooting = false;
        shootBurstProcess = null;
    }

    /// <summary>
    /// A burst starts only when no cooldown or burst is running; pressing again during a burst does
    /// nothing.
    /// </summary>
    private void ShootBurst()
    {
        // Only can perform shoot when not doing shoot burst process
        if (!isFireRate && shootBurstProcess == null)
        {
            // Stop sprinting
            if (!isAI)
            {
                groundPlayerMovement.StopSprint();
            }

            isShooting = true;
            shootBurstProcess = StartCoroutine(ShootBurstCoroutine());
        }
    }
    #endregion

    #region Control Shoot

    public void StartShoot()
    {
        // Gun types other than these three do nothing.
        switch (equippedGun.type)
        {
            case GunType.AUTO:
                ShootAuto();
                break;
            case GunType.SEMIAUTO:
                ShootSemiAuto();
                break;
            case GunType.BURST:
                ShootBurst();
                break;
        }
    }

    public void StopShoot()
    {
        // Only auto fire stops on release; a burst always runs to its end, and semi-auto has
        // already fired its one shot.
        if (equippedGun.type == GunType.AUTO)
        {
            isShooting = false;
        }
    }

    #endregion

    #region Spread

    /// <summary>
    /// Picks a target factor and eases toward it with Lerp, whose t is clamped to [0, 1]. Example:
    /// current 0.1, target 0.02, snappiness 10 and deltaTime 0.016 give t = 0.16 and a new factor
    /// of 0.1 + (0.02 - 0.1) * 0.16 = 0.0872.
    /// </summary>
    private void UpdateSpread()
    {
        // Initialize spread
        if (isADS)
        {
            equippedGun.targetSpreadFactor = equippedGun.ADSSpreadFactor;
            equippedGun.curSpreadFactor = Mathf.Lerp(equippedGun.curSpreadFactor, equippedGun.targetSpreadFactor, equippedGun.spreadSnappinessADS * Time.deltaTime);
        }
        else
        {
            if (isAI)
            {
                // A speed of 0.02 or more counts as moving, for both the agent and the Rigidbody.
                if (aiAgent.velocity.magnitude >= 0.02f)
                    equippedGun.targetSpreadFactor = equippedGun.moveSpreadFactor;
                else
                    equippedGun.targetSpreadFactor = equippedGun.idleSpreadFactor;
            }
            else
            {
                if (rb.velocity.magnitude >= 0.02f)
                    equippedGun.targetSpreadFactor = equippedGun.moveSpreadFactor;
                else
                    equippedGun.targetSpreadFactor = equippedGun.idleSpreadFactor;
            }

            // lerp to target spread factor
            equippedGun.curSpreadFactor = Mathf.Lerp(equippedGun.curSpreadFactor, equippedGun.targetSpreadFactor, equippedGun.spreadSnappiness * Time.deltaTime);
        }
    }

    private Vector3 AddSpread(Vector3 _dir)
    {
        // Each axis gets its own uniform offset in [-factor, factor]. With factor 0.05, forward
        // (0, 0, 1) becomes x and y in ±0.05 and z in [0.95, 1.05], and the vector is not
        // renormalized.
        _dir.x += Random.Range(-equippedGun.curSpreadFactor, equippedGun.curSpreadFactor);
        _dir.y += Random.Range(-equippedGun.curSpreadFactor, equippedGun.curSpreadFactor);
        _dir.z += Random.Range(-equippedGun.curSpreadFactor, equippedGun.curSpreadFactor);

        return _dir;
    }

    #endregion

    #region Effect

    [Client]
    private void CreateBulletImpact(Vector3 _hitPoint, Vector3 _hitNormal)
    {
        // Rotates the prefab so that its forward axis points along the surface normal.
        GameObject _gb = Instantiate(bulletImpactPrefab, _hitPoint, Quaternion.FromToRotation(Vector3.forward, _hitNormal));

        // Play sound
        _gb.GetComponentInChildren<AudioSource>().PlayOneShot(_gb.GetComponentInChildren<AudioSource>().clip);

        // Each client keeps its own impact list.
        AddBulletImpactInList(_gb);
    }

    [Client]
    private void AddBulletImpactInList(GameObject _bulletImpact)
    {
        bulletImpactList.Add(_bulletImpact);
        CheckBulletImpactLimit();
    }

    [Client]
    private void CheckBulletImpactLimit()
    {
        // Every add removes at most one, which is enough because the list grows by one per add;
        // the 21st impact destroys the oldest.
        if (bulletImpactList.Count > maxBulletImpact)
        {
            Destroy(bulletImpactList[0].gameObject);
            bulletImpactList.RemoveAt(0);
        }
    }

    [Server]
    private void ServerPlayEffect(Vector3 _hitPos)
    {
        RpcPlayEffect(_hitPos);
    }

    [ClientRpc]
    private void RpcPlayEffect(Vector3 _hitPos)
    {
        // Play muzzle flash
        PlayMuzzleFlash();

        // Create bullet tracer
        CreateBulletTracer(_hitPos);
    }

    [Client]
    private void PlayMuzzleFlash()
    {
        // A muzzle flash that is already playing is not restarted.
        if (localEquippedGun != null && !localEquippedGun.muzzleFlash.isPlaying)
        {
            localEquippedGun.muzzleFlash.Play();
        }
    }

    [Client]
    private void CreateBulletTracer(Vector3 _hitPos)
    {
        if (localEquippedGun == null)
            return;

        // The tracer starts at the visible model's shootPoint and heads to the hit or miss point
        // at bulletTracerSpeed.
        Vector3 _dir = (_hitPos - localEquippedGun.shootPoint.position).normalized;
        GameObject _gb = Instantiate(bulletTracerPrefab, localEquippedGun.shootPoint.position, Quaternion.LookRotation(_dir));
        _gb.GetComponent<BulletTracer>().Init(_hitPos, _dir, equippedGun.bulletTracerSpeed);
    }

    #endregion

    #region Setup Visual Gun / AI

    /// <summary>
    /// Rebuilds the model from equippedGun rather than the argument. The owning non-AI client
    /// builds an FPS model on the PlayerArm layer, and everyone else builds a TPS model on the
    /// LocalPlayer layer.
    /// </summary>
    [Client]
    private void SetupGunVisual(Gun _gun)
    {
        // Returns for first time code
        if (_gun == null)
            return;

        // Destroy all child inside gun model parent
        if (!isAI)
        {
            // AI has no FPS arms, so only non-AI clears the FPS parent; the TPS parent is cleared
            // for everyone.
            foreach (Transform _child in gunFPSParent.transform)
            {
                Destroy(_child.gameObject);
            }
        }

        foreach (Transform _child in gunTPSParent.transform)
        {
            Destroy(_child.gameObject);
        }

        // Cleared before the rebuild, so effects skip this character if no model is created.
        localEquippedGun = null;

        // FPS
        if (hasAuthority && !isAI)
        {
            // Stop animation rig
            if (FPSCharacterIK != null)
            {
                // The FPS animator is stopped and unbound before targets change, then rebuilt,
                // rebound and re-enabled once the new IK targets are set.
                FPSCharacterIK.animator.enabled = false;
                FPSCharacterIK.animator.UnbindAllStreamHandles();
                FPSCharacterIK.animator.UnbindAllSceneHandles();
            }

            // Instantiate new gun model
            GameObject _model = Instantiate(GunHandler.instance.GetGunModelFPS(equippedGun), gunFPSParent.transform);

            // Change to pArm
            gunFPSParent.gameObject.ChangeLayers("PlayerArm", true);

            // Get Reference
            localEquippedGun = _model.GetComponent<LocalGun>();
            // The shared Gun object is given to the model so sounds and the sight can read its
            // name and sight.
            localEquippedGun.gun = equippedGun;
            localEquippedGun.isFPS = true;

            // An attached sight is spawned at sightPoint with zero local offset and moved to the
            // same layer as the gun.
            if(localEquippedGun.gun.sight != null)
            {
                GameObject _sight = Instantiate(GunHandler.instance.GetSightModel(localEquippedGun.gun.sight), localEquippedGun.sightPoint);
                _sight.transform.localPosition = Vector3.zero;
                _sight.ChangeLayers("PlayerArm", true);
                localEquippedGun.localSight = _sight.GetComponent<LocalGunSight>();
            }            

            // Setup IK
            WeaponIK _wpIk = _model.GetComponent<WeaponIK>();
            // IK targets, hints and weapon pose are set only when both the character rig and the
            // model's WeaponIK exist.
            if (FPSCharacterIK != null && _wpIk != null)
            {
                FPSCharacterIK.rightHandIK.data.target = _wpIk.rightHandTarget.transform;
                FPSCharacterIK.leftHandIK.data.target = _wpIk.leftHandTarget.transform;

                // Position hint & offset
                // right hint
                FPSCharacterIK.rightHint.localPosition = equippedGun.RightHintPosFPS;

                // left hint
                FPSCharacterIK.leftHint.localPosition = equippedGun.LeftHintPosFPS;

                // Weapon pose
                FPSCharacterIK.weaponPoseTransform.localPosition = equippedGun.positionFPS;
                                
                // Rebuild animation rig
                FPSCharacterIK.rigBuilder.Build();
                FPSCharacterIK.animator.Rebind();
                FPSCharacterIK.animator.enabled = true;
            }          
        }
        // TPS
        else
        {
            // Instantiate new gun model
            GameObject _model = Instantiate(GunHandler.instance.GetGunModel(equippedGun), gunTPSParent.transform);

            // Change to sArm / LocalPlayer
            gunTPSParent.gameObject.ChangeLayers("LocalPlayer", true);

            // Get Reference
            localEquippedGun = _model.GetComponent<LocalGun>();
            localEquippedGun.gun = equippedGun;
            localEquippedGun.isFPS = false;

            if (localEquippedGun.gun.sight != null)
            {
                GameObject _sight = Instantiate(GunHandler.instance.GetSightModel(localEquippedGun.gun.sight), localEquippedGun.sightPoint);
                _sight.transform.localPosition = Vector3.zero;
                _sight.ChangeLayers("LocalPlayer", true);
                localEquippedGun.localSight = _sight.GetComponent<LocalGunSight>();
            }

            // Setup IK
            WeaponIK _wpIk = _model.GetComponent<WeaponIK>();
            // TPS pose goes into a position-constraint offset instead of a transform, and only the
            // rig is rebuilt here.
            if (TPSCharacterIK != null && _wpIk != null)
            {
                TPSCharacterIK.rightHandIK.data.target = _wpIk.rightHandTarget.transform;
                TPSCharacterIK.leftHandIK.data.target = _wpIk.leftHandTarget.transform;

                // Position hint & offset
                // right hint
                TPSCharacterIK.rightHint.localPosition = equippedGun.RightHintPosTPS;

                // left hint
                TPSCharacterIK.leftHint.localPosition = equippedGun.LeftHintPosTPS;

                // pose weapon
                TPSCharacterIK.weaponPosePosConstraint.data.offset = equippedGun.positionTPS;

                // Rebuild animation rig
                TPSCharacterIK.rigBuilder.Build();
            }
        }
    }

    #endregion

    #region ADS

    /// <summary>
    /// Sniper ADS toggles: a press while not aiming starts ADS and the shot delay, and a press
    /// while aiming ends it. Other guns enter ADS on press and leave on StopADS. Reloading or an
    /// empty gun blocks entry.
    /// </summary>
    public void StartADS()
    {
        if (equippedGun != null)
        {
            if (equippedGun.categorie == GunCategorie.SNIPER)
            {
                // able to ADS
                if (!isReloading && !ammoIsEmpty && !isADSLocal)
                {
                    // Stop sprinting
                    if (!isAI)
                    {
                        groundPlayerMovement.StopSprint();
                    }

                    // Restarting the delay on every entry means each new scope-in waits
                    // timeToShootAfterADS before the first shot.
                    WaitingToShootAfterADSSniper();
                    SetADS(true);
                }
                else
                {
                    // Player press RMB while in ADS, Sniper will stop ADS (can shoot after some time)
                    if (isADSLocal)
                    {
                        // Scoping out is allowed even while reloading or empty.
                        SetADS(false);
                    }
                }
            }
            else
            {
                // able to ADS
                if (!isReloading && !ammoIsEmpty)
                {
                    // Stop sprinting
                    if (!isAI)
                    {
                        groundPlayerMovement.StopSprint();
                    }

                    SetADS(true);
                }
            }
        }
    }

    public void StopADS()
    {
        // Sniper ADS ignores release because it is toggled in StartADS.
        if (equippedGun.categorie != GunCategorie.SNIPER)
            SetADS(false);
    }

    private void SetADS(bool _isADS)
    {
        // Only real changes are sent, so repeated SetADS(false) calls from reloads and gun swaps
        // cost no messages.
        if (_isADS != isADSLocal)
        {
            isADSLocal = _isADS;

            if (isServer)
                ServerSetADS(_isADS);
            else
                CmdSetADS(_isADS);
        }
    }

    [Command]
    private void CmdSetADS(bool _isADS)
    {
        ServerSetADS(_isADS);
    }

    [Server]
    private void ServerSetADS(bool _isADS)
    {
        // Setting the SyncVar raises ADSChange and OnADSChanged on clients.
        isADS = _isADS;
    }

    #endregion

    #region Function Sprint

    public void StartSprint()
    {
        // A stop still waiting its delay would clear the flag during this sprint
        if (StopSprintProcess != null) { StopCoroutine(StopSprintProcess); StopSprintProcess = null; }
        // Both flags turn on together, and ShootBase refuses shots from this point.
        isSprinting = true;
        isSprintingCanShoot = true;
    }

    /// <summary>
    /// isSprinting clears at once, while the shooting lockout lasts timeToShootAfterSprint longer.
    /// Without a gun there is no wait and both clear in the same frame.
    /// </summary>
    private IEnumerator StopSprintCoroutine()
    {
        // Stop sprinting state
        isSprinting = false;

        // Wait before player can shoot again
        if (equippedGun != null)
            yield return new WaitForSeconds(equippedGun.timeToShootAfterSprint);

        // Able to shoot again
        isSprintingCanShoot = false;

        StopSprintProcess = null;
    }

    public void StopSprint()
    {
        // Repeated stop calls keep the first timer instead of extending the lockout.
        if (StopSprintProcess == null)
        {
            StopSprintProcess = StartCoroutine(StopSprintCoroutine());
        }
    }

    #endregion

    #region Gun Kick

    /// <summary>
    /// The FPS or TPS model built just before by SetupGunVisual supplies the WeaponKick.
    /// </summary>
    [Client]
    private void SetupGunKick(Gun gun)
    {
        // Returns for first time code
        if (gun == null || localEquippedGun == null)
            return;

        // Player
        weaponKick = localEquippedGun.weaponKick;
    }

    [Server]
    private void ServerPerformGunKick()
    {
        RpcPerformGunKick();
    }

    [ClientRpc]
    private void RpcPerformGunKick()
    {
        // Characters whose model has no WeaponKick show no kick.
        if(weaponKick != null)
            weaponKick.KickFire();
    }

    #endregion

    #region Waiting After Sniper ADS

    private IEnumerator WaitingToShootAfterADSSniperCoroutine()
    {
        isWaitingADSSniper = true;
        // isWaitingADSSniper holds for timeToShootAfterADS, then lets ShootBase fire again.
        yield return new WaitForSeconds(equippedGun.timeToShootAfterADS);
        isWaitingADSSniper = false;

        WaitingToShootAfterADSSniperProcess = null;
    }

    /// <summary>
    /// Restarting replaces any pending delay, so the wait always counts from the latest scope-in.
    /// </summary>
    private void WaitingToShootAfterADSSniper()
    {
        if(WaitingToShootAfterADSSniperProcess != null)
        {
            StopCoroutine(WaitingToShootAfterADSSniperProcess);
        }

        WaitingToShootAfterADSSniperProcess = StartCoroutine(WaitingToShootAfterADSSniperCoroutine());
    }

    #endregion

    #region Weapon Sound
    [Server]
    private void ServerPlayCurWeaponSoundFire()
    {
        RpcPlaySoundCurWeap();
    }

    [ClientRpc]
    private void RpcPlaySoundCurWeap()
    {
        // Unlike reload sounds, the fire sound plays on every client, including the shooter, under
        // the gun's name.
        localEquippedGun.sounds.PlaySound(localEquippedGun.gun.gunName);
    }

    #endregion

    #region Drop Gun

    /// <summary>
    /// Host shooters call the server method directly, while clients send a Command.
    /// </summary>
    public void DropGun(Vector3 _position)
    {
        if(isServer)
            ServerDropGun(_position);
        else
            CmdDropGun(_position);
    }

    [Command]
    private void CmdDropGun(Vector3 _position)
    {
        ServerDropGun(_position);
    }

    [Server]
    private void ServerDropGun(Vector3 _position)
    {
        // Nothing spawns when no gun is equipped.
        if (equippedGun == null)
            return;

        // Spawns a networked pickup set up from the current Gun; equippedGun itself is left
        // unchanged here.
        GameObject _dropGunGO = Instantiate(dropGunPrefab, _position, Quaternion.identity);
        _dropGunGO.GetComponent<DroppedGun>().Init(equippedGun);
        NetworkServer.Spawn(_dropGunGO);
    }

    [Command]
    public void CmdDestroyDroppedGun(GameObject _dropGunGO)
    {
        // The dropped gun object is passed as a GameObject over the network and destroys itself
        // through its own server method.
        _dropGunGO.GetComponent<DroppedGun>().ServerDestroyDroppedGun();
    }

    #endregion

    #region Play Shoot Animation

    [Server]
    private void ServerPlayShootAnimation()
    {
        RpcPlayShootAnimation();
    }

    [ClientRpc]
    private void RpcPlayShootAnimation()
    {
        // Skips the animation when no model exists on this client.
        if (localEquippedGun != null)
        {
            localEquippedGun.PlayShootAnimation();
        }
    }

    #endregion

    #region Weapon Reload Affecter
    [Client]
    private void SetupWeaponReload(Gun gun)
    {
        if (gun == null || localEquippedGun == null)
            return;

        // While this is non-null, PerformReloadCoroutine calls StartReload on it and leaves
        // isReloading to that component.
        weaponReload = localEquippedGun.weaponReload;
    }
    #endregion
    #endregion
}
