using UnityEngine;
using Mirror;

[System.Serializable]
public class SP_Place
{
    public GameObject slot;
    public Transform exit;

    [SyncVar]
    public GameObject currentPlayer;
    [SyncVar]
    public bool isOccupied;
}
