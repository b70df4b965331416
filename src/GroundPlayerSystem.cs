/*
 * Runs a soldier's networked health, team, input and overhead-name UI with Mirror. On the server,
 * TakeDamage records the attacker and sends its position and a damage cue to the owning client,
 * lowers curHp, and then CheckDeath asks the game manager to kill the player and updates kill and
 * death counts. CmdHeal lets the owner heal from a nearby terminal, capped at the maxHp that
 * OnStartServer copies from the starting curHp. On clients, OnStartClient links this object to its
 * NetworkPlayer and sets render layers and world UI, and the owner also gets input, a locked
 * cursor and a per-frame crosshair lookup. Hp changes reach the UI through the curHp hook and
 * eventHp.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Mirror;
using UnityEngine.Animations.Rigging;

/// <summary>
/// class qui gère le système du ground player
/// </summary>
public class GroundPlayerSystem : NetworkBehaviour, IDamageable
{
    [Header("Reference")]
    [SerializeField] public GroundPlayerShoot groundPlayerShoot;
    [SerializeField] public WeaponController weaponController;

    [Header("Network Player")]
    [SyncVar] public GameObject networkPlayerGO;
    public NetworkPlayer networkPlayer;

    [Header("Team")]
    [SyncVar] public Team groundPlayerTeam = Team.NONE;

    [Header("Health")]
    [SerializeField] private bool bUnkillable = false;
    /// <summary>
    /// On clients, each synced change runs UpdatePlayerHp, which raises eventHp with the new value.
    /// </summary>
    [SerializeField,SyncVar(hook = nameof(UpdatePlayerHp))] private float curHp;
    /// <summary>
    /// Set once in OnStartServer; only HealPlayer reads it, as the heal cap.
    /// </summary>
    [SyncVar] private float maxHp;

    [Header("Visual")]
    [SerializeField] public GameObject fpsGO;
    [SerializeField] public GameObject tpsGO;

    [Header("Colliders")]
    [SerializeField] public GameObject headCollider;
    [SerializeField] public GameObject topCollider;
    [SerializeField] public GameObject downCollider;

    [Header("Camera")]
    public Camera fpsCamera;
    [SerializeField] public Camera ObjectifCamera;

    [Header("Input")]
    private PlayerInput input;
    public PlayerControler controls;

    [Header("Sounds")]
    [SerializeField] public SoundManager soundManager;

    [Header("Other Players")]
    public GameObject otherPlayerLooked;

    [Header("Local UI")]
    [SerializeField]
    public GameObject localUI;

    [SerializeField] public GameObject localUIOnGround;

    [Header("World UI")] [SerializeField] public GroundWorldUI worldUI;
    
    //event which ui subsribe
    public event Action<float> eventHp;
    /// <summary>
    /// Raised only on the owning client, through the FeedBackDmgTaken target RPC;
    /// eventSendAttackerPos is raised the same way with the attacker's world position.
    /// </summary>
    public event Action eventDamageTaken;
    public event Action<Vector3> eventSendAttackerPos;

    public void SetGodMode(bool _b) {
        bUnkillable = _b;
    }

    public bool GetGodMode() {
        return bUnkillable;
    }

    /// <summary>
    /// The setter has no clamp, so damage can push the value below zero; CheckDeath treats any
    /// value of zero or less as dead.
    /// </summary>
    public float CurHp {
        get => curHp;
        set => curHp = value;
    }

    public float MaxHp => maxHp;

    /// <summary>
    /// function which fire when event hp changed
    /// </summary>
    private void UpdatePlayerHp(float _oldValue, float _newValue)
    {
        eventHp?.Invoke(_newValue);
    }
    private void OnDisable()
    {
        // The on-ground local UI follows this component's enabled state.
        localUIOnGround.SetActive(false);
    }
    private void OnEnable()
    {
        localUIOnGround.SetActive(true);
    }
    
    #region Server

    /// <summary>
    /// start server
    /// </summary>
    public override void OnStartServer()
    {
        // Takes the serialized starting hp as the maximum, e.g. a prefab curHp of 100 gives maxHp
        // 100, and heals then stop at 100.
        maxHp = CurHp;
    }

    #endregion

    #region Client

    #region Mirror Base

    public override void OnStartClient()
    {
        if (networkPlayerGO != null)
        {
            networkPlayer = networkPlayerGO.GetComponent<NetworkPlayer>();
            networkPlayer.groundPlayer = this;
            // Only the owning client switches its player state to GROUND.
            if (hasAuthority) networkPlayer.ChangePlayerState(PlayerState.GROUND);
        }

        // World labels are set up only when a game manager instance exists.
        if(ServerGameManager.instance != null) InitWorldUIOnStart();
        InitObjectLayer();
        if (networkPlayer != null) networkPlayer.uiGlobal.InitObjCanvas();
    }
    public override void OnStopClient()
    {
        if (networkPlayer != null)
        {
            networkPlayer.groundPlayer = null;

            if (hasAuthority)
            {
                // The owner stores its last first-person camera pose on networkPlayer's deathCam
                // fields before this object goes away.
                networkPlayer.deathCamPosition = fpsCamera.transform.position;
                networkPlayer.deathCamRotation = fpsCamera.transform.rotation;
            }
        }
    }

    public override void OnStartAuthority() {
        localUI.SetActive(true);
        
        input = GetComponent<PlayerInput>();
        // Reuses existing controls; OnStopAuthority nulls them, so regaining authority builds a
        // fresh PlayerControler.
        if (controls == null) controls = new PlayerControler();
        EnableInput();
        Cursor.lockState= CursorLockMode.Locked;
        Cursor.visible = false;
    }
    public override void OnStopAuthority() {
        // Input is disabled before the controls are disposed and cleared.
        DisableInput();
        controls.Dispose();
        controls = null;
    }
    #endregion
    private void Update()
    {
        // Refreshes otherPlayerLooked every frame.
        RaycastToOtherPlayer();
    }
    /// <summary>
    /// function which be exécuté on server when player death and calculate player stats
    /// </summary>
    [Server]
    private void CheckDeath()
    {
        if (CurHp <= 0)
        {
            // The kill is reported to the game manager before scores are updated.
            ServerGameManager.instance.KillPlayer(networkPlayer);
            AddKillAndDeathScore();
        }
    }
    [Server]
    private bool IsAIKILL()
    {
        // Counts as an AI kill when the attacker's spawned object has no GroundPlayerSystem. The
        // lookup indexes spawned directly, so it is reached only after AddKillAndDeathScore has
        // checked the attacker's net ID is present.
        if (NetworkServer.spawned[networkPlayer.lastAttacker.GetComponent<NetworkIdentity>().netId]
                .GetComponent<GroundPlayerSystem>() == null)
            return true;

        return false;
    }

    [Server]
    private void AddKillAndDeathScore()
    {
        // With no recorded attacker only the victim's death is counted.
        if (networkPlayer.lastAttacker == null)
        {
            networkPlayer.playerDeath += 1;
            return;
        }

        // An attacker without a NetworkIdentity also counts only as a death.
        if (!networkPlayer.lastAttacker.TryGetComponent(out NetworkIdentity lastPlayerNetId))
        {
            networkPlayer.playerDeath += 1;
            return;
        }
        // While the attacker is still spawned, a ground-player killer gets this victim's name in
        // lastFrag before the stats change; a despawned attacker counts only as a death.
        if (NetworkServer.spawned.ContainsKey(networkPlayer.lastAttacker.GetComponent<NetworkIdentity>().netId))
        {
            if(!IsAIKILL()) NetworkServer.spawned[networkPlayer.lastAttacker.GetComponent<NetworkIdentity>().netId]
                .GetComponent<GroundPlayerSystem>().networkPlayer.lastFrag = networkPlayer.playerName;
            ChangePlayerStats();
        }
        else networkPlayer.playerDeath += 1;
    }
    /// <summary>
    /// function which change player stats
    /// </summary>
    [Server]
    private void ChangePlayerStats()
    {
        // Example: soldier A kills B, so A's playerKill and B's playerDeath each rise by 1; if an
        // AI kills B, only B's playerDeath rises.
        if(!IsAIKILL()) NetworkServer.spawned[networkPlayer.lastAttacker.GetComponent<NetworkIdentity>().netId]
            .GetComponent<GroundPlayerSystem>().networkPlayer.playerKill += 1;
        
        networkPlayer.playerDeath += 1;
    }

    /// <summary>
    /// function which take damage
    /// </summary>
    /// <param name="_damage">damage player take</param>
    /// <param name="_hitPoint">position where the hit is </param>
    /// <param name="_damager">specify damager</param>
    [Server]
    public void TakeDamage(float _damage, Vector3 _hitPoint, GameObject _damager = null)
    {
        // The attacker is recorded and its position sent before the god-mode check, so an
        // unkillable player still learns who hit it.
        if (_damager != null)
        {
            networkPlayer.SetAttacker(_damager);
            SendAttackerPos(_damager.transform.position);
        }

        if (bUnkillable) return;
        
        // Damage of exactly 9999 skips the hit cue but is still subtracted below.
        if (_damage != 9999) FeedBackDmgTaken();

        CurHp -= _damage;

        CheckDeath();
    }
    [Server]
    public void SendAttackerPos(Vector3 _posAttacker)
    {
        // Without a connection argument the target RPC goes to this object's owning client.
        TargetRpcSendAttackerPos(_posAttacker);
    }
    [TargetRpc]
    private void TargetRpcSendAttackerPos(Vector3 _posAttacker)
    {
        eventSendAttackerPos?.Invoke(_posAttacker);
    }
    [TargetRpc]
    private void FeedBackDmgTaken()
    {
        eventDamageTaken?.Invoke();
    }

    /// <summary>
    /// function called by heal packet and called high rate to heal player
    /// </summary>
    /// <param name="_healPower">amount of hp healed</param>
    [Command]
    public void CmdHeal(float _healPower)
    {
        // The server heals only by the power of a terminal off its server cooldown within the player's interact range
        foreach (Collider _near in Physics.OverlapSphere(fpsCamera.transform.position, GetComponent<GroundPlayerInteract>().interactRange))
            if (_near.TryGetComponent(out HealingTerminal _terminal) && Time.time >= _terminal.serverCdEnd && _terminal.healPower == _healPower)
            {
                // The terminal's server cooldown starts before the heal, and the return means only
                // the first matching terminal heals per call; _healPower must equal that
                // terminal's healPower exactly.
                _terminal.serverCdEnd = Time.time + HealingTerminal.cooldown;
                HealPlayer(_healPower);
                return;
            }
    }
    [Server]
    private void HealPlayer(float _healPower)
    {
        // Example: curHp 90, heal 25, maxHp 100 gives 115, clamped to 100. Writing the SyncVar
        // field runs the hp hook on clients.
        curHp = curHp + _healPower;
        if (curHp > maxHp) curHp = maxHp;
    }

    #endregion

    private void InitObjectLayer()
    {
        if (hasAuthority)
        {
            // The owner puts its arms on PlayerArm and its body on RemotePlayer.
            GameObjectExtension.ChangeLayers(fpsGO, "PlayerArm", true);
            GameObjectExtension.ChangeLayers(tpsGO, "RemotePlayer", true);
        }
        else
        {
            // On other clients the layers swap: arms go to RemotePlayer and the body to
            // LocalPlayer.
            GameObjectExtension.ChangeLayers(fpsGO, "RemotePlayer", true);
            GameObjectExtension.ChangeLayers(tpsGO, "LocalPlayer", true);
        }
    }
    /// <summary>
    /// function called by when player possess this ground player
    /// </summary>
    public void EnableInput()
    {
        // Null checks let this run before OnStartAuthority has set up input and controls.
        if (input != null) input.enabled = true;
        if (controls != null) controls.Enable();
    }
    
    /// <summary>
    /// function called when player unpossess
    /// </summary>
    public void DisableInput()
    {
        if (input != null) input.enabled = false;
        if (controls != null) controls.Disable();
    }
    [Client]
    public void RaycastToOtherPlayer()
    {
        // Cleared first so the target drops when the ray hits nothing or returns early.
        otherPlayerLooked = null;

        if (weaponController.equippedGun == null) return;

        Ray ray = new Ray(fpsCamera.transform.position, fpsCamera.transform.forward);
        RaycastHit hit;

        // Lookup range matches the equipped gun's shootDistance.
        var distance = weaponController.equippedGun.shootDistance;

        if (Physics.Raycast(ray, out hit, distance))
        {
            // A hit whose root is this soldier, such as its own colliders, is ignored.
            if (hit.collider.transform.root.gameObject == this.gameObject) return;
            
            GroundPlayerHitbox playerHitbox = hit.collider.GetComponent<GroundPlayerHitbox>();
            if (playerHitbox == null) return;

            // Stores the root object of the hitbox hit, not the collider itself.
            otherPlayerLooked = playerHitbox.transform.root.gameObject;
        }
    }
    
    /// <summary>
    /// function which init all world ui of all player of server
    /// </summary>
    [Client]
    private void InitWorldUIOnStart()
    {
        // InitWorldUI compares teams with the local ground player, so the owner, once it spawns,
        // refreshes every listed ground player and AI whose net ID this client has spawned; other
        // instances refresh only themselves.
        if (hasAuthority)
        {
            foreach (uint id in ServerGameManager.instance.blueTeamGroundPlayerNetID)
            {
                if(NetworkClient.spawned.ContainsKey(id)) NetworkClient.spawned[id].GetComponent<GroundPlayerSystem>().InitWorldUI();
            }

            foreach (uint id in ServerGameManager.instance.redTeamGroundPlayerNetID)
            {
                if(NetworkClient.spawned.ContainsKey(id)) NetworkClient.spawned[id].GetComponent<GroundPlayerSystem>().InitWorldUI();
            }
            
            foreach (uint id in ServerGameManager.instance.blueTeamAIPlayerNetID)
            {
                if(NetworkClient.spawned.ContainsKey(id)) NetworkClient.spawned[id].GetComponent<Net_AIWorldUI>().InitWorldUI();
            }

            foreach (uint id in ServerGameManager.instance.redTeamAIPlayerNetID)
            {
                if(NetworkClient.spawned.ContainsKey(id)) NetworkClient.spawned[id].GetComponent<Net_AIWorldUI>().InitWorldUI();
            }
        }
        else
        {
            InitWorldUI();
        }
    }

    /// <summary>
    /// function which check if player is enemy or ally
    /// </summary>
    [Client]
    public void InitWorldUI()
    {
        if(networkPlayer == null || NetworkPlayer.Local == null) return;
        // Nothing is labelled until the local player has a ground player to compare teams with.
        if(NetworkPlayer.Local.groundPlayer == null) return;
        
        //if player is ally
        if (networkPlayer != NetworkPlayer.Local && groundPlayerTeam == NetworkPlayer.Local.groundPlayer.groundPlayerTeam)
        {
            worldUI.SetPlayerNameAllyText(networkPlayer.playerName);
            worldUI.SetActivePlayerNameAllyText(true);
            
            worldUI.SetIsEnemy(false);
            
            return;
        }

        //if player is enemy
        worldUI.SetActivePlayerNameAllyText(false);
        worldUI.SetPlayerNameEnemyText(networkPlayer.playerName);
        
        worldUI.SetIsEnemy(true);
    }
    /// <summary>
    /// function which give player team of ground player
    /// </summary>
    public Team GetTeam()
    {
        // Returns the synced team, NONE until it is set.
        return groundPlayerTeam;
    }
    /// <summary>
    /// function which give player hp of ground player
    /// </summary>
    public float GetLife()
    {
        // Returns the current hp, which can be below zero after a lethal hit.
        return CurHp;
    }
}
