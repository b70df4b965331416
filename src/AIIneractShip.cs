/*
 * Moves a ground AI into and out of a ship's pilot seat or a turret's gunner seat, and keeps every
 * networked copy in step. The server calls CmdEnterShip or CmdExitShip, which broadcast an RPC so
 * each client runs EnterShip or ExitShip locally; ship occupancy and shields are written only on
 * the server. While seated, Update snaps the AI to the seat's playerPlace every frame, and a pilot
 * whose ship reports destroyed has its hp set to 0. DisableComponentToEnterInShip switches the
 * AI's own collider, navigation, weapon, camera pivot, visuals and listed behaviours opposite to
 * the seat's AI component list.
 */
using Cinemachine;
using Mirror;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Rendering.Universal;

public class AIIneractShip : NetworkBehaviour
{
    [Header("Visual of IA")]
    [SerializeReference] private List<GameObject> visuals = new List<GameObject>();
    [HeaderAttribute("Components of IA")]
    [SerializeReference] private List<Behaviour> components = new List<Behaviour>();
    /// <summary>
    /// Source of the team copied onto the ship at entry, and the unit whose hp is zeroed when a
    /// piloted ship is destroyed.
    /// </summary>
    [SerializeField] private GroundAI groundAI;

    // SLOT ON SHIP
    public enum TypeSlot
    {
        NOTHING,
        /// <summary>
        /// Seat taken from SP_ShipSystem; the AI is pinned to its playerPlace.
        /// </summary>
        PILOT,
        /// <summary>
        /// Seat taken from TT_TurretSystem; the AI is pinned to its playerPlace.
        /// </summary>
        GUNNER,
        /// <summary>
        /// No pinning or component switching is done for this slot.
        /// </summary>
        PLACE,
    }
    [Header("Slot")]
    [SyncVar] public TypeSlot currentSlot;

    // SELECTION
    [Header("Ship")]
    [SyncVar] public GameObject currentInteractable;

    private void Start()
    {
        currentSlot = TypeSlot.NOTHING;
        currentInteractable = null;
    }

    private void Update()
    {
        // Pinning runs before the destruction check, so the AI follows the ship even on the frame
        // it dies.
        UpdatdePlayerInShip();

        if(currentInteractable != null)
        {
            if(currentSlot == TypeSlot.PILOT)
            {
                if (currentInteractable.GetComponent<SP_ShipSystem>() != null)
                {
                    if (currentInteractable.GetComponent<SP_ShipSystem>().IsDestroy)
                    {
                        if (groundAI != null)
                        {
                            // Zero hp makes AIManager.UpdateTeam treat the unit as dead on its
                            // next pass, crediting a kill and respawning or destroying it.
                            groundAI.hp = 0f;
                        }
                    }
                }
            }
        }
    }

    private void UpdatdePlayerInShip()
    {
        if (currentInteractable != null)
        {
            switch (currentSlot)
            {
                case TypeSlot.NOTHING:
                    break;
                case TypeSlot.PLACE:
                    break;
                case TypeSlot.PILOT:
                    {
                        // Player position = player place
                        gameObject.transform.position = currentInteractable.GetComponent<SP_ShipSystem>().playerPlace.transform.position;
                        gameObject.transform.rotation = currentInteractable.GetComponent<SP_ShipSystem>().playerPlace.transform.rotation;
                    }
                    break;
                case TypeSlot.GUNNER:
                    {
                        // Player position = player place
                        gameObject.transform.position = currentInteractable.GetComponent<TT_TurretSystem>().playerPlace.transform.position;
                        gameObject.transform.rotation = currentInteractable.GetComponent<TT_TurretSystem>().playerPlace.transform.rotation;
                    }
                    break;
                default:
                    break;
            }
        }
    }

    [ClientRpc]
    /// <summary>
    /// Send serveur to clients
    /// </summary>
    public void RpcEnterShip(GameObject _ship)
    {
        // Each client applies the entry itself, since NetworkTransform sync is switched off for
        // the seated AI.
        EnterShip(_ship);
    }

    [Server]
    /// <summary>
    /// Runs on the serveur and forwards to clients
    /// </summary>
    public void CmdEnterShip(GameObject _ship)
    {
        // Only the server broadcasts the RPC, so every peer runs EnterShip once.
        if (isServer)
        {
            RpcEnterShip(_ship);

        }
    }

    public void EnterShip(GameObject _ship)
    {
        // Modify value
        currentInteractable = _ship;
        // The slot must be PILOT before DisableComponentToEnterInShip is called below, or that
        // method would skip enabling the ship's AI components.
        currentSlot = TypeSlot.PILOT;

        if (isServer)
        {
            // isOccupiedByPilot is what AIManager.IsShipAvailable reads, so once it is set other
            // AIs stop choosing this ship.
            _ship.GetComponent<SP_ShipSystem>().isOccupiedByPilot = true;
            _ship.GetComponent<SP_ShipSystem>().currentPilot = gameObject;
            _ship.GetComponent<SP_ShipSystem>().SetUpShieldOnEnter(true);
        }

        // Random.Range with ints excludes the upper bound, so the suffix runs from 0 to 799.
        currentInteractable.gameObject.name = "Ship IA " + Random.Range(0, 800).ToString();

        // Every peer places the seated AI from the ship's seat itself, so its own position and
        // rotation stop being synced.
        GetComponent<NetworkTransform>().syncPosition = false;
        GetComponent<NetworkTransform>().syncRotation = false;

        if (currentInteractable.GetComponent<SP_ShipSystem>().meshPlayerCockpit != null)
        {
            currentInteractable.GetComponent<SP_ShipSystem>().meshPlayerCockpit.SetActive(true);
        }

        // deactive rigidbody
        _ship.GetComponent<Rigidbody>().useGravity = false;

        // Snaps the AI into the seat at once instead of waiting for the next Update.
        transform.position = _ship.GetComponent<SP_ShipSystem>().playerPlace.transform.position;
        transform.rotation = _ship.GetComponent<SP_ShipSystem>().playerPlace.transform.rotation;

        // AI
        DisableComponentToEnterInShip(false);

        // ExitShip resets this to Team.NONE.
        _ship.GetComponent<BaseShipIA>().team = groundAI.team;
    }

    [ClientRpc]
    public void RpcExitShip()
    {
        ExitShip();
    }

    [Server]
    public void CmdExitShip()
    {
        // Mirrors CmdEnterShip: the server alone sends the exit to all clients.
        if (isServer)
        {
            RpcExitShip();
        }
    }

    public void ExitShip()
    {
        if (isServer)
        {
            // Runs before currentInteractable is cleared at the end, as every step here reads it.
            currentInteractable.gameObject.GetComponent<SP_ShipSystem>().isOccupiedByPilot = false;
            currentInteractable.gameObject.GetComponent<SP_ShipSystem>().currentPilot = null;
            currentInteractable.GetComponent<SP_ShipSystem>().SetUpShieldOnEnter(false);
        }

        // Sync is restored, since the AI moves on its own once it leaves the seat.
        GetComponent<NetworkTransform>().syncPosition = true;
        GetComponent<NetworkTransform>().syncRotation = true;

        // deactive rigidbody
        currentInteractable.GetComponent<Rigidbody>().useGravity = false;

        if (currentInteractable.GetComponent<SP_ShipSystem>().meshPlayerCockpit != null)
        {
            currentInteractable.GetComponent<SP_ShipSystem>().meshPlayerCockpit.SetActive(false);
        }

        // Places the AI at the ship's exit point rather than its seat.
        transform.position = currentInteractable.gameObject.GetComponent<SP_ShipSystem>().playerExitPlace.transform.position;
        transform.rotation = currentInteractable.gameObject.GetComponent<SP_ShipSystem>().playerExitPlace.transform.rotation;

        // Called while currentSlot is still PILOT, so the ship's AI components are disabled;
        // resetting the slot first would skip them.
        DisableComponentToEnterInShip(true);

        // With canEnterShip false, AIManager.UpdateTeam does not send this unit straight back to a
        // ship.
        GetComponent<GroundAI>().canEnterShip = false;

        currentSlot = TypeSlot.NOTHING;
        currentInteractable.GetComponent<BaseShipIA>().team = Team.NONE;
        currentInteractable = null;
    }

    /// <summary>
    /// true means on foot: the AI's own parts are enabled and the seat's AI components disabled;
    /// false is the reverse. It expects a child named CameraPivot.
    /// </summary>
    public void DisableComponentToEnterInShip(bool value)
    {
        GetComponent<CapsuleCollider>().enabled = value;

        GetComponent<NavMeshAgent>().enabled = value;

        GetComponent<WeaponController>().enabled = value;

        transform.Find("CameraPivot").gameObject.SetActive(value);

        if (currentInteractable != null)
        {
            // The seat's component list is read from SP_ShipSystem for PILOT and TT_TurretSystem
            // for GUNNER; NOTHING and PLACE leave it alone.
            switch (currentSlot)
            {
                case TypeSlot.NOTHING:
                    break;
                case TypeSlot.PLACE:
                    break;
                case TypeSlot.PILOT:
                    foreach(Behaviour obj in currentInteractable.GetComponent<SP_ShipSystem>().IAComponentList)
                    {
                        obj.enabled = !value;
                    }
                    break;
                case TypeSlot.GUNNER:
                    foreach (Behaviour obj in currentInteractable.GetComponent<TT_TurretSystem>().IAComponentList)
                    {
                        obj.enabled = !value;
                    }
                    break;
                default:
                    break;
            }
        }

        foreach(GameObject obj in visuals)
        {
            obj.SetActive(value);
        }
        foreach (Behaviour obj in components)
        {
            obj.enabled = value;
        }

    }
}
