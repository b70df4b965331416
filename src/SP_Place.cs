/*
 * Describes one seat on a ship: its slot, its exit point, and an occupant and occupied flag that
 * Mirror syncs from server to clients.
 */
using UnityEngine;
using Mirror;

[System.Serializable]
public class SP_Place : NetworkBehaviour
{
    public GameObject slot;
    public Transform exit;

    [SyncVar]
    public GameObject currentPlayer;
    [SyncVar]
    public bool isOccupied;
}
