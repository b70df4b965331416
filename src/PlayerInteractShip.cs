/*
 * Lets a networked player take one seat at a time in a vehicle: pilot of a ship, gunner of a
 * turret, or passenger place in a ship, recorded in the synced currentSlot. Every seat change runs
 * the same way: the owning client sends a Command, the server checks it and sends a ClientRpc, and
 * every copy of the player then runs the matching Enter or Exit method, with host-only bookkeeping
 * behind isServer checks. While seated, the ground components are switched off and the vehicle's
 * own player components are switched on. Each frame the owner holds exit input until a short timer
 * runs out, and asks the server to check whether its vehicle was destroyed, which kills the player
 * and gives scores.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering.Universal;
using Cinemachine;
using Mirror;

/// <summary>
/// Seat state lives here and is read through the slot and vehicle fields, so callers can tell which
/// vehicle and which seat a player is in. Enter and Exit methods must be called in pairs so the
/// occupancy flags and counters they change stay balanced.
/// </summary>
public class PlayerInteractShip : NetworkBehaviour
{
    [Header("Visual of Player")]
    [SerializeReference] private List<GameObject> visuals;

    [Header("ref of Network Player")]
    public NetworkPlayer networkPlayer;

    [Header("Slot")]
    [SyncVar] public TypeSlot currentSlot;
    public enum TypeSlot { NOTHING, PILOT, GUNNER, PLACE }

    [Header("Ship")]
    [SyncVar] public GameObject currentShip;
    /// <summary>
    /// Plain get and set on the currentShip field with no extra logic; the turret property below
    /// works the same way.
    /// </summary>
    public GameObject NetworkcurrentShip { get => currentShip; set => currentShip = value; }

    [Header("Turret")]
    [SyncVar] public GameObject currentTurret;
    public GameObject NetworkcurrentTurret { get => currentTurret; set => currentTurret = value; }

    [Header("Place")]
    public SP_Place currentPlace;
    public GameObject slotPlace;
    public Transform exitPlace;
    public int indexPlace = 0;

    [Header("Misc")]
    [SerializeField] private float interactRange;

    [HideInInspector] public bool interactInput;
    /// <summary>
    /// Seconds the exit input must be held; Start copies it into holdToExitMax on the owning
    /// client.
    /// </summary>
    private float holdInteract = 0.4f;
    private bool changeCameraInput;
    private bool changeSlotInput;
    private bool exitShipInput;
    private float holdToExit;
    private float holdToExitMax;
    /// <summary>
    /// Assigned only on the owning instance in Start, so every later use is guarded by
    /// hasAuthority.
    /// </summary>
    private PlayerInput input;

    public GameObject capitalShipBlue;
    public GameObject capitalShipRed;
    public Team whitchCapital;


    void Start()
    {
        // The server's values reach a client before its Start, so only the server resets them.
        if (isServer)
        {
            // Seat state starts empty, so a new player spawns on foot and outside every vehicle.
            currentSlot = TypeSlot.NOTHING;
            currentShip = null;
            currentTurret = null;
        }
        // These fields are not synced, so every instance clears its own copy.
        currentPlace = null;
        slotPlace = null;
        exitPlace = null;
        indexPlace = 0;

        // Copies that do not belong to the local client stop here, leaving input, the exit timer
        // and the capital ship references unset on them.
        if (!hasAuthority)
        {
            return;
        }

        input = GetComponent<PlayerInput>();

        holdToExitMax = holdInteract;
        holdToExit = 0;
        // Only the BLUE team maps to BLUE; any other team value gives RED.
        whitchCapital = (GetComponent<GroundPlayerSystem>().groundPlayerTeam == Team.BLUE) ? Team.BLUE : Team.RED;

        // GameObject.Find looks up the scene objects by exact name and returns null when none
        // exists.
        capitalShipBlue = GameObject.Find("@CapitalshipBlue");
        capitalShipRed = GameObject.Find("@CapitalshipRed");
    }

    void Update()
    {
        // Runs on every copy, before the authority check, so each machine keeps the seated player
        // glued to the seat.
        UpdatdePlayerInShip();

        if (!hasAuthority)
            return;
        // Sent every frame by the owner. The server side checks whether the current vehicle has
        // been destroyed.
        CmdKillPlayer(NetworkPlayer.Local);
        // In a passenger place the F key starts the exit hold directly. OnExit sets the same flag
        // for pilots and gunners.
        if (currentSlot == TypeSlot.PLACE && currentPlace != null && Input.GetKeyDown(KeyCode.F))
        {
            exitShipInput = true;          
        }
        if (exitShipInput)
        {
            // The timer only grows while the flag stays set. At about 60 frames a second
            // (deltaTime near 0.0167), it takes around 24 frames to reach 0.4.
            holdToExit += Time.deltaTime;
            if (holdToExit >= holdToExitMax)
            {
                holdToExit = 0;
                // Which exit Command is sent depends on the seat kind. NOTHING sends none but
                // still clears the flag.
                switch (currentSlot)
                {
                    case TypeSlot.PILOT:
                        CmdExitShip();
                        break;
                    case TypeSlot.GUNNER:
                        CmdExitTurret();
                        break;
                    case TypeSlot.PLACE:
                        CmdExitPlace();
                        break;
                    default:
                        break;
                }

                // Clearing the flag makes the player start a new hold before the exit can fire
                // again.
                exitShipInput = false;
                return;
            }
        }
        else
        {
            // Letting go of the input resets the timer, so an interrupted hold starts from zero.
            holdToExit = 0;
        }
    }

    /// <summary>
    /// Returns false only when the last attacker is a spawned ship whose pilot has a
    /// GroundPlayerSystem with a networkPlayer. Every other case, including a missing ship system
    /// or an empty cockpit, returns true. The caller must first make sure NetworklastAttacker is
    /// non-null, has a NetworkIdentity and is in NetworkServer.spawned, because the dictionary
    /// lookup is done without a check.
    /// </summary>
    [Server]
    bool IsAIKILL()
    {
        SP_ShipSystem spShip = NetworkServer.spawned[networkPlayer.NetworklastAttacker.GetComponent<NetworkIdentity>().netId].GetComponent<SP_ShipSystem>();
        if (spShip != null)
        {
            if (spShip.NetworkcurrentPilot != null)
            {
                // The same lookup as above is repeated to reach the pilot's GroundPlayerSystem.
                GroundPlayerSystem playerP = NetworkServer.spawned[networkPlayer.NetworklastAttacker.GetComponent<NetworkIdentity>().netId].GetComponent<SP_ShipSystem>().NetworkcurrentPilot.GetComponent<GroundPlayerSystem>();
                if (playerP != null)
                {
                    if (playerP.networkPlayer != null)
                        return false;
                    else
                        return true;
                }
                else
                    return true;
            }
            else
                return true;
        }
        return true;
    }

    /// <summary>
    /// Runs on the server after this player's vehicle is destroyed. It records the killer's last
    /// frag and raises their kill count, but only when the attacker is a spawned object.
    /// </summary>
    [Server]
    void AddKillAndDeathScore()
    {
        if (networkPlayer.NetworklastAttacker == null)
        {
            return;
        }
        // An attacker without a NetworkIdentity has no netId to look up, so it is skipped.
        if (!networkPlayer.NetworklastAttacker.TryGetComponent<NetworkIdentity>(out var id))
            return;
        // This guard gives IsAIKILL and ChangePlayerStats the preconditions they need.
        if (networkPlayer.NetworklastAttacker != null && NetworkServer.spawned.ContainsKey(networkPlayer.NetworklastAttacker.GetComponent<NetworkIdentity>().netId))
        {
            if (!IsAIKILL())
            {
                // Safe to dereference all the way down only because IsAIKILL just returned false,
                // which proves the pilot and networkPlayer exist.
                GroundPlayerSystem _player = NetworkServer.spawned[networkPlayer.NetworklastAttacker.GetComponent<NetworkIdentity>().netId].GetComponent<SP_ShipSystem>().NetworkcurrentPilot.GetComponent<GroundPlayerSystem>();
                
                // The killer's networkPlayer stores the name of the player it last killed.
                _player.networkPlayer.NetworklastFrag = networkPlayer.playerName;
            }
            ChangePlayerStats();
        }
    }

    /// <summary>
    /// Called only from AddKillAndDeathScore, after its guards. IsAIKILL is checked again, so kills
    /// by ships with no player pilot do not count.
    /// </summary>
    [Server]
    void ChangePlayerStats()
    {
        if (!IsAIKILL())
        {
            NetworkPlayer attacker = NetworkServer.spawned[networkPlayer.NetworklastAttacker.GetComponent<NetworkIdentity>().netId].GetComponent<SP_ShipSystem>().NetworkcurrentPilot.GetComponent<GroundPlayerSystem>().networkPlayer;
            // Written through the Network property so the new count is synced. For example, 3
            // kills becomes 4.
            attacker.NetworkplayerKill = attacker.playerKill + 1;
        }
    }

    /// <summary>
    /// Server check of whether the vehicle holding this player has been destroyed. Pilot and PLACE
    /// seats check the ship. Gunner seats check the ship the turret is linked to, or the turret
    /// itself when it has no link.
    /// </summary>
    [Command]
    void CmdKillPlayer(NetworkPlayer netPlayer)
    {
        if(currentSlot == TypeSlot.PILOT && currentShip != null)
        {
            if(currentShip.GetComponent<SP_ShipSystem>().IsDestroy)
            {
                // The destroyed ship's last damager is named as the source of the 9999 damage and
                // stored as lastAttackerInShip. If it has none, the damage has no source.
                if (currentShip.GetComponent<SP_ShipSystem>().lastDamager != null)
                {
                    GetComponent<GroundPlayerSystem>().TakeDamage(9999f, Vector3.zero, currentShip.GetComponent<SP_ShipSystem>().lastDamager);
                    networkPlayer.lastAttackerInShip = currentShip.GetComponent<SP_ShipSystem>().lastDamager;
                }
                else
                    GetComponent<GroundPlayerSystem>().TakeDamage(9999f, Vector3.zero,null);
                // Scoring runs whether or not the ship had a last damager. It returns early when
                // there is no attacker.
                AddKillAndDeathScore();
            }
        } 
        else if(currentSlot == TypeSlot.GUNNER && currentTurret != null)
        {
            // A turret mounted on a ship kills its gunner when the ship is destroyed. The gunner
            // branch never calls AddKillAndDeathScore.
            if (currentTurret.GetComponent<TT_TurretSystem>().link != null)
            {

                if (currentTurret.GetComponent<TT_TurretSystem>().link.GetComponent<SP_ShipSystem>().IsDestroy)
                {
                    if(currentTurret.GetComponent <TT_TurretSystem>().lastDamager != null)
                    {
                        GetComponent<GroundPlayerSystem>().TakeDamage(9999f, Vector3.zero, currentTurret.GetComponent<TT_TurretSystem>().lastDamager);
                        networkPlayer.lastAttackerInShip = currentTurret.GetComponent<TT_TurretSystem>().lastDamager;
                    }
                    else
                        GetComponent<GroundPlayerSystem>().TakeDamage(9999f, Vector3.zero, null);
                }
            } 
            else if (currentTurret.GetComponent<TT_TurretSystem>().IsDestroy)
            {
                // A turret with no link that is destroyed does not kill its gunner. Instead the
                // server takes back authority and sends the same exit RPC that CmdExitTurret uses.
                currentTurret.GetComponent<NetworkIdentity>().RemoveClientAuthority();
                RpcExitTurret();
            } 
        }else if (currentSlot == TypeSlot.PLACE && currentShip != null)
        {
            // PLACE passengers are killed and scored the same way as the pilot.
            if (currentShip.GetComponent<SP_ShipSystem>().IsDestroy)
            {
                if (currentShip.GetComponent<SP_ShipSystem>().lastDamager != null)
                {
                    GetComponent<GroundPlayerSystem>().TakeDamage(9999f, Vector3.zero, currentShip.GetComponent<SP_ShipSystem>().lastDamager);
                    networkPlayer.lastAttackerInShip = currentShip.GetComponent<SP_ShipSystem>().lastDamager;
                }
                else
                    GetComponent<GroundPlayerSystem>().TakeDamage(9999f, Vector3.zero, null);
                AddKillAndDeathScore();
            }
        }


    }
    /// <summary>
    /// Moves the player onto the vehicle's playerPlace every frame, because the player's own
    /// NetworkTransform sync is off while seated. PLACE seats are not handled here; EnterPlace
    /// places the player once.
    /// </summary>
    void UpdatdePlayerInShip()
    {
        if (currentSlot == TypeSlot.PILOT)
        {
            if (currentShip != null)
            {
                this.gameObject.transform.position = currentShip.GetComponent<SP_ShipSystem>().playerPlace.transform.position;
                this.gameObject.transform.rotation = currentShip.GetComponent<SP_ShipSystem>().playerPlace.transform.rotation;
            }
        }

        if (currentSlot == TypeSlot.GUNNER)
        {
            if (currentTurret != null)
            {
                this.gameObject.transform.position = currentTurret.GetComponent<TT_TurretSystem>().playerPlace.transform.position;
                this.gameObject.transform.rotation = currentTurret.GetComponent<TT_TurretSystem>().playerPlace.transform.rotation;
            }
        }
    }


    #region Enter Ship
    /// <summary>
    /// Server check for taking the pilot seat. The request is dropped if the ship is missing, has
    /// no SP_ShipSystem, or already has a different pilot. A repeated request from the current
    /// pilot goes through.
    /// </summary>
    [Command]
    public void CmdEnterShip(GameObject _ship)
    {
        if (_ship == null || !_ship.TryGetComponent<SP_ShipSystem>(out var shipSystem))
            return;
        if (shipSystem.isOccupiedByPilot && shipSystem.currentPilot != this.gameObject)
            return;
        // AssignClientAuthority will not take an object that already has an owner, so any earlier
        // owner is removed first. The requesting client then drives the ship.
        _ship.GetComponent<NetworkIdentity>().RemoveClientAuthority();
        _ship.GetComponent<NetworkIdentity>().AssignClientAuthority(GetComponent<NetworkIdentity>().connectionToClient);
        RpcEnterShip(_ship);
    }
    /// <summary>
    /// Runs on every client, including the host, so all copies change to the pilot state together.
    /// </summary>
    [ClientRpc]
    public void RpcEnterShip(GameObject _ship)
    {
        EnterShip(_ship);
    }
    /// <summary>
    /// The server marks the seat taken and sets the ship's shield and team. Every copy then hands
    /// ship motion to the owning client and swaps the player's ground components for the ship's.
    /// </summary>
    public void EnterShip(GameObject _ship)
    {
        currentShip = _ship.gameObject;
        currentSlot = TypeSlot.PILOT;
        // Only the host runs this block, so the occupancy flags and the game manager update happen
        // once.
        if (isServer)
        {
            _ship.gameObject.GetComponent<SP_ShipSystem>().isOccupiedByPilot = true;
            _ship.gameObject.GetComponent<SP_ShipSystem>().currentPilot = this.gameObject;
            if (ServerGameManager.instance != null)
            {
                if(GetComponent<GroundPlayerSystem>().networkPlayer != null)
                {
                    ServerGameManager.instance.PlayerEnterShip(GetComponent<GroundPlayerSystem>().networkPlayer);
                    // Stores the player's networkPlayer so the server-side kill scoring can use it
                    // later.
                    networkPlayer = GetComponent<GroundPlayerSystem>().networkPlayer;
                }

            }
            _ship.GetComponent<SP_ShipSystem>().SetUpShieldOnEnter(true);
            // The ship takes the pilot's team, so its team changes with each new pilot.
            _ship.GetComponent<SP_ShipSystem>().Networkteam = GetComponent<GroundPlayerSystem>().groundPlayerTeam;
        }
        // The player's own transform stops syncing, because UpdatdePlayerInShip sets it from the
        // seat on each machine.
        GetComponent<NetworkTransform>().syncPosition = false;
        GetComponent<NetworkTransform>().syncRotation = false;

        // With client authority on these two components, the owning client's movement of the ship
        // is the one that gets synced.
        _ship.GetComponent<NetworkTransform>().clientAuthority = true;
        _ship.GetComponent<Mirror.Experimental.NetworkRigidbody>().clientAuthority = true;

        // Gravity is turned off while piloted and turned back on by ExitShip.
        _ship.GetComponent<Rigidbody>().useGravity  = false;
        _ship.GetComponent<SP_ShipSystem>().aIEnterCockpit.enabled = false;
        if(_ship.GetComponent<SP_ShipSystem>().meshPlayerCockpit != null)
        {
            _ship.GetComponent<SP_ShipSystem>().meshPlayerCockpit.SetActive(true);
        }
        // The ship takes the pilot's player name until ExitShip gives it a random name.
        _ship.gameObject.name = GetComponent<GroundPlayerSystem>().networkPlayer.playerName;

        this.transform.position = _ship.gameObject.GetComponent<SP_ShipSystem>().playerPlace.transform.position;
        this.transform.rotation = _ship.gameObject.GetComponent<SP_ShipSystem>().playerPlace.transform.rotation;


        // Called after currentShip is set, so the ship's PlayerComponentList is enabled and its
        // camera stack gets the player's ObjectifCamera.
        DisableComponentToEnterInShip(false);
        // input exists only on the owner, where Start assigned it.
        if(hasAuthority)
            input.enabled = false;


        _ship.GetComponent<SP_ShipSystem>().soundManager.PlaySoundOneTime("EnterInteractable");
    }
    /// <summary>
    /// A request from a player with no ship is ignored. Authority goes back to the server before
    /// every copy runs ExitShip.
    /// </summary>
    [Command]
    public void CmdExitShip()
    {
        if(currentShip != null)
        {
            currentShip.GetComponent<NetworkIdentity>().RemoveClientAuthority();
            RpcExitShip();
        }
    }
    [ClientRpc]
    public void RpcExitShip()
    {
        ExitShip();
    }
    /// <summary>
    /// Reverses EnterShip on every copy. currentShip must still be set when this runs, because
    /// almost every step reads it.
    /// </summary>
    public void ExitShip()
    {
        // The server frees the pilot seat, tells the game manager and turns the shield off.
        if (isServer)
        {
            currentShip.gameObject.GetComponent<SP_ShipSystem>().isOccupiedByPilot = false;
            currentShip.gameObject.GetComponent<SP_ShipSystem>().currentPilot = null;
            if (ServerGameManager.instance != null)
            {
                if (GetComponent<GroundPlayerSystem>().networkPlayer != null)
                    ServerGameManager.instance.PlayerLeaveShip(GetComponent<GroundPlayerSystem>().networkPlayer);
            }
            currentShip.GetComponent<SP_ShipSystem>().SetUpShieldOnEnter(false);
        }
        GetComponent<NetworkTransform>().syncPosition = true;
        GetComponent<NetworkTransform>().syncRotation = true;

        
        // The cockpit child goes back to the Interactable layer with hasInteract false.
        currentShip.gameObject.GetComponentInChildren<SP_Cockpit>().gameObject.ChangeLayers("Interactable",false);
        currentShip.gameObject.GetComponentInChildren<SP_Cockpit>().hasInteract = false;
        // Ship motion goes back to server authority and gravity is turned back on.
        currentShip.GetComponent<NetworkTransform>().clientAuthority = false;
        currentShip.GetComponent<Mirror.Experimental.NetworkRigidbody>().clientAuthority = false;
        currentShip.GetComponent<Rigidbody>().useGravity = true;

        // The cockpit AI component that EnterShip turned off is turned back on.
        currentShip.GetComponent<SP_ShipSystem>().aIEnterCockpit.enabled = true;

        if (currentShip.GetComponent<SP_ShipSystem>().meshPlayerCockpit != null)
        {
            currentShip.GetComponent<SP_ShipSystem>().meshPlayerCockpit.SetActive(false);
        }
        // The int form of Random.Range leaves out the upper bound, so names run from "Ship 0" to
        // "Ship 799".
        currentShip.gameObject.name = "Ship " + Random.Range(0, 800).ToString();

        
        // The player is placed at the ship's exit point.
        this.transform.position = currentShip.gameObject.GetComponent<SP_ShipSystem>().playerExitPlace.transform.position;
        this.transform.rotation = currentShip.gameObject.GetComponent<SP_ShipSystem>().playerExitPlace.transform.rotation;
        

        currentShip.gameObject.GetComponent<SP_ShipSystem>().localUi.SetActive(false);

        // Setting transform.up to world up removes any tilt left from the ship's orientation.
        this.gameObject.transform.up = Vector3.up;

        // Runs before currentShip is cleared, so the ship's player components are turned off and
        // ObjectifCamera is taken out of the camera stack.
        DisableComponentToEnterInShip(true);
        if(hasAuthority)
            input.enabled = true;

        GetComponent<GroundPlayerSystem>().soundManager.PlaySoundOneTime("ExitInteractable");
        // The slot and ship are cleared last, after every step that needs them.
        currentShip = null;
        currentSlot = TypeSlot.NOTHING;
    }
    #endregion

    #region Enter Turret
    /// <summary>
    /// Turret version of CmdEnterShip with the same rules: no turret or TT_TurretSystem means no
    /// entry, another gunner blocks the seat, and authority is moved to the caller.
    /// </summary>
    [Command]
    public void CmdEnterTurret(GameObject _turret)
    {
        if (_turret == null || !_turret.TryGetComponent<TT_TurretSystem>(out var turretSystem))
            return;
        if (turretSystem.isOccupiedByGunner && turretSystem.currentGunner != this.gameObject)
            return;
        _turret.GetComponent<NetworkIdentity>().RemoveClientAuthority();
        _turret.GetComponent<NetworkIdentity>().AssignClientAuthority(GetComponent<NetworkIdentity>().connectionToClient);
        RpcEnterTurret(_turret);
    }
    [ClientRpc]
    public void RpcEnterTurret(GameObject _turret)
    {
        EnterTurret(_turret);
    }
    /// <summary>
    /// Turret version of EnterShip. It does not store networkPlayer, rename the object or play a
    /// sound.
    /// </summary>
    public void EnterTurret(GameObject _turret)
    {
        // Set before DisableComponentToEnterInShip, so the turret's PlayerComponentList gets
        // turned on.
        currentTurret = _turret;
        currentSlot = TypeSlot.GUNNER;
        if (isServer)
        {
            _turret.GetComponent<TT_TurretSystem>().isOccupiedByGunner = true;
            _turret.GetComponent<TT_TurretSystem>().currentGunner = this.gameObject;
            if (ServerGameManager.instance != null)
            {
                if (GetComponent<GroundPlayerSystem>().networkPlayer != null)
                {
                    ServerGameManager.instance.PlayerEnterShip(GetComponent<GroundPlayerSystem>().networkPlayer);              
                }
            }
            // The turret takes the gunner's team.
            _turret.GetComponent<TT_TurretSystem>().Networkteam = GetComponent<GroundPlayerSystem>().groundPlayerTeam;
        }

        // Any TurretIA is turned off while a player is in the turret.
        if(_turret.GetComponent<TurretIA>() != null)
            _turret.GetComponent<TurretIA>().enabled = false;


        GetComponent<NetworkTransform>().syncPosition = false;
        GetComponent<NetworkTransform>().syncRotation = false;

        // Each NetworkTransformChild on the turret is switched to client authority, so the
        // gunner's aim gets synced.
        foreach (var item in _turret.GetComponents<NetworkTransformChild>())
        {
            item.clientAuthority = true;
        }

        this.transform.position = _turret.gameObject.GetComponent<TT_TurretSystem>().playerPlace.transform.position;
        this.transform.rotation = _turret.gameObject.GetComponent<TT_TurretSystem>().playerPlace.transform.rotation;


        DisableComponentToEnterInShip(false);
        // This also checks input for null, because this path can run on the owner before Start has
        // set input.
        if(hasAuthority && input != null)
            input.enabled = false;
    }
    /// <summary>
    /// Ignored if the player has no turret. Otherwise authority goes back to the server and every
    /// copy runs ExitTurret.
    /// </summary>
    [Command]
    public void CmdExitTurret()
    {
        if(currentTurret != null)
        {
            currentTurret.GetComponent<NetworkIdentity>().RemoveClientAuthority();
            RpcExitTurret();
        }   
    }
    [ClientRpc]
    public void RpcExitTurret()
    {
        ExitTurret();
    }
    /// <summary>
    /// Reverses EnterTurret on every copy. It reads currentTurret throughout and clears it at the
    /// end.
    /// </summary>
    public void ExitTurret()
    {
        if (isServer)
        {
            currentTurret.gameObject.GetComponent<TT_TurretSystem>().isOccupiedByGunner = false;
            currentTurret.gameObject.GetComponent<TT_TurretSystem>().currentGunner = null;
            if (ServerGameManager.instance != null)
            {
                if (GetComponent<GroundPlayerSystem>().networkPlayer != null)
                    ServerGameManager.instance.PlayerLeaveShip(GetComponent<GroundPlayerSystem>().networkPlayer);
            }
        }
        GetComponent<NetworkTransform>().syncPosition = true;
        GetComponent<NetworkTransform>().syncRotation = true;


        // A mounted turret also resets the layer on its ship's cockpit, along with its own cockpit
        // below.
        if (currentTurret.GetComponent<TT_TurretSystem>().link != null)
        {
            currentTurret.GetComponent<TT_TurretSystem>().link.GetComponent<SP_ShipSystem>().cockpit.ChangeLayers("Interactable", false);
        }
        currentTurret.GetComponent<TT_TurretSystem>().cockpit.ChangeLayers("Interactable", false);
        currentTurret.GetComponent<TT_TurretSystem>().cockpit.GetComponent<TT_Cockpit>().hasInteract = false;

        // The second cockpit is optional and is reset only when it exists.
        if(currentTurret.gameObject.GetComponent<TT_TurretSystem>().secondCockpit != null)
        {
            currentTurret.gameObject.GetComponent<TT_TurretSystem>().secondCockpit.ChangeLayers("Interactable", false);
            currentTurret.gameObject.GetComponent<TT_TurretSystem>().secondCockpit.GetComponent<TT_Cockpit>().hasInteract = false;
        }

        if(currentTurret.GetComponent<TurretIA>() != null)
            currentTurret.GetComponent<TurretIA>().enabled = true;

        // Turret parts go back to server authority.
        foreach (var item in currentTurret.GetComponents<NetworkTransformChild>())
        {
            item.clientAuthority = false;
        }

        this.transform.position = currentTurret.gameObject.GetComponent<TT_TurretSystem>().playerExitPlace.transform.position;
        this.transform.rotation = currentTurret.gameObject.GetComponent<TT_TurretSystem>().playerExitPlace.transform.rotation;


        this.gameObject.transform.up = Vector3.up;

        // Runs before currentTurret is cleared, so the turret's player components get turned off.
        DisableComponentToEnterInShip(true);
        if(hasAuthority)
            input.enabled = true;

        currentTurret = null;
        currentSlot = TypeSlot.NOTHING;
    }
    #endregion

    #region Enter Place
    /// <summary>
    /// The passenger request is relayed with no server check. The free-place search happens in
    /// EnterPlace on each copy.
    /// </summary>
    [Command]
    public void CmdEnterPlace(GameObject _ship)
    {
        RpcEnterPlace(_ship);
    }


    [ClientRpc]
    public void RpcEnterPlace(GameObject _ship)
    {
        EnterPlace(_ship);
    }
    /// <summary>
    /// Puts the player in a free passenger place of the ship. If FindFreePlace finds none, nothing
    /// changes.
    /// </summary>
    public void EnterPlace(GameObject _ship)
    {
        // Each copy searches its own SP_PlaceManager, so which place is chosen depends on that
        // copy's local place state.
        currentPlace = _ship.gameObject.GetComponent<SP_PlaceManager>().FindFreePlace();
        if (currentPlace != null)
        {
            currentShip = _ship;
            currentSlot = TypeSlot.PLACE;
            // Only the host raises the ship's passenger count. ExitPlace lowers it by one.
            if (isServer)
            {
                if (ServerGameManager.instance != null)
                {
                    if (GetComponent<GroundPlayerSystem>().networkPlayer != null)
                    {
                        ServerGameManager.instance.PlayerEnterShip(GetComponent<GroundPlayerSystem>().networkPlayer);
                        networkPlayer = GetComponent<GroundPlayerSystem>().networkPlayer;
                    }
                       
                } 
               _ship.gameObject.GetComponent<SP_PlaceManager>().count += 1;
            }
            // The place records its player and shows its slot object; ExitPlace reverses all three
            // steps.
            currentPlace.currentPlayer = this.gameObject;
            currentPlace.isOccupied = true;
            currentPlace.slot.SetActive(true);

            // The player is placed at the slot once, because UpdatdePlayerInShip does not follow
            // PLACE seats.
            GetComponent<NetworkTransform>().syncPosition = false;
            GetComponent<NetworkTransform>().syncRotation = false;

            this.transform.position = currentPlace.slot.transform.position;
            this.transform.rotation = currentPlace.slot.transform.rotation;

            // Runs after currentShip is set, so the ship's PlayerComponentList and the camera
            // stack are updated the same way as for a pilot.
            DisableComponentToEnterInShip(false);
            // Only the owning client changes its input, place interaction flag and camera.
            if (hasAuthority)
            {
                input.enabled = false;   
                if(_ship.GetComponent<SP_ShipSystem>().placeParent != null)
                {
                    _ship.GetComponent<SP_ShipSystem>().placeParent.GetComponent<SP_PlaceInteract>().hasInteract = false;
                }
                // Only the owner switches the ship's camera to the place view and calls the ship's
                // PlayerEnterShip.
                _ship.GetComponent<SP_ShipSystem>().SetCameraPlace(true);
                _ship.GetComponent<SP_ShipSystem>().PlayerEnterShip();
            }
            _ship.GetComponent<SP_ShipSystem>().soundManager.PlaySoundOneTime("EnterInteractable");
        }
    }

    /// <summary>
    /// The exit is sent to every copy only when the server's copy has a place.
    /// </summary>
    [Command]
    public void CmdExitPlace()
    {
        if(currentPlace != null)
        {
            RpcExitPlace();
        }
    }

    [ClientRpc]
    public void RpcExitPlace()
    {
        ExitPlace();
    }
    /// <summary>
    /// Leaves the passenger place on every copy that has one. Copies whose currentPlace is null
    /// skip the whole method.
    /// </summary>
    public void ExitPlace()
    {
        if (currentPlace != null)
        {
            if (isServer)
            {
                if (ServerGameManager.instance != null)
                {
                    if (GetComponent<GroundPlayerSystem>().networkPlayer != null)
                    {
                        ServerGameManager.instance.PlayerLeaveShip(GetComponent<GroundPlayerSystem>().networkPlayer);
                        networkPlayer = GetComponent<GroundPlayerSystem>().networkPlayer;
                    }
                }
                // Lowers the count raised in EnterPlace. This needs currentShip to be set.
                currentShip.gameObject.GetComponent<SP_PlaceManager>().count -= 1;
            }

            // The place is freed and its slot object hidden, so FindFreePlace can choose it again.
            currentPlace.currentPlayer = null;
            currentPlace.isOccupied = false;
            currentPlace.slot.SetActive(false);

            GetComponent<NetworkTransform>().syncPosition = true;
            GetComponent<NetworkTransform>().syncRotation = true;

            // The player is turned back to world up.
            this.gameObject.transform.up = Vector3.up;

            
            // Runs while currentShip is still set, so the ship's components are turned off and the
            // camera stack is restored.
            DisableComponentToEnterInShip(true);
            // Only the owner moves itself to the exit point and gives back its input and normal
            // camera.
            if (hasAuthority)
            {
                this.transform.position = currentPlace.exit.transform.position;
                this.transform.rotation = currentPlace.exit.transform.rotation;
                input.enabled = true;
                currentShip.GetComponent<SP_ShipSystem>().SetCameraPlace(false);
            }
            // The seat state is cleared after every step that reads currentShip or currentPlace.
            currentSlot = TypeSlot.NOTHING;
            currentShip = null;
            currentPlace = null;
            GetComponent<GroundPlayerSystem>().soundManager.PlaySoundOneTime("ExitInteractable");
        }
    }
    #endregion

    /// <summary>
    /// value true puts the player in the on-foot state and false in the seated state. The ground
    /// components follow value, while the vehicle's PlayerComponentList follows its opposite. The
    /// enter methods must set currentShip or currentTurret before calling this, and the exit
    /// methods must call it before clearing them.
    /// </summary>
    public void DisableComponentToEnterInShip(bool value)
    {
        // Gravity and the six ground components are turned on or off together.
        GetComponent<Rigidbody>().useGravity = value;
        GetComponent<GroundPlayerSystem>().enabled = value;
        GetComponent<GroundPlayerShoot>().enabled = value;
        GetComponent<GroundPlayerThrow>().enabled = value;
        GetComponent<GroundPlayerInteract>().enabled = value;
        GetComponent<GroundPlayerMovement>().enabled = value;
        GetComponent<GroundPlayerRotation>().enabled = value;

        // Pilot and PLACE seats both set currentShip, so this block also runs for passengers.
        if(currentShip != null)
        {
            foreach (var element in currentShip.GetComponent<SP_ShipSystem>().PlayerComponentList)
            {
                element.enabled = !value;
            }

            // URP camera stacking: when seated, the player's ObjectifCamera is added to the stack
            // of the ship's camMainObjectif, and on exit it is removed. List.Remove only returns
            // false if the camera is missing.
            if (!value)
                currentShip.GetComponent<SP_ShipSystem>().camMainObjectif.GetUniversalAdditionalCameraData().cameraStack.Add(GetComponent<GroundPlayerSystem>().ObjectifCamera);
            else
                currentShip.GetComponent<SP_ShipSystem>().camMainObjectif.GetUniversalAdditionalCameraData().cameraStack.Remove(GetComponent<GroundPlayerSystem>().ObjectifCamera);
        }

        // Turret seats switch the turret's player component list.
        if(currentTurret != null)
        {
            foreach (var element in currentTurret.GetComponent<TT_TurretSystem>().PlayerComponentList)
            {
                element.enabled = !value;
            }
        }

        // The player model is hidden while seated and shown on foot.
        foreach (var item in visuals)
        {
            item.SetActive(value);
        }
    }


    /// <summary>
    /// Input System callback. interactInput is true only in the performed phase and false for
    /// started or canceled.
    /// </summary>
    public void OnInteractToEnter(InputAction.CallbackContext context)
    {
        interactInput = context.performed;
    }

    /// <summary>
    /// Exit input starts the hold in Update only when the ship can land or the turret can exit.
    /// Otherwise it is ignored.
    /// </summary>
    public void OnExit(InputAction.CallbackContext context)
    {
        if (!hasAuthority)
            return;
        // PLACE passengers also have currentShip set, so this branch applies to them as well
        // whenever the ship can land.
        if (currentShip != null && currentShip.GetComponent<SP_ShipSystem>().canLand)
        {
            exitShipInput = context.performed;
            return;
        }
        // When this callback gets canceled it sets the flag to false, so Update resets the hold
        // timer.
        if (currentTurret != null && currentTurret.GetComponent<TT_TurretSystem>().canExit)
        {
            exitShipInput = context.performed;
            return;
        }

    }
}
