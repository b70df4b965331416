/*
 * Tracks seat places on a networked object: it returns the first place that is neither occupied
 * nor held by a player, marks a place as taken by an owner with its slot shown, and releases it
 * again, while a synced counter follows the taken count.
 */
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class SP_PlaceManager : NetworkBehaviour
{
    [SerializeField] private SP_ShipSystem system;

    [SyncVar]
    public int count;
    public List<SP_Place> places;

    public SP_Place FindFreePlace()
    {
        foreach (SP_Place _place in places)
        {
            if (!_place.isOccupied && _place.currentPlayer == null)
            {
                return _place;
            }
        }
        return null;
    }

    public void LockPlace(SP_Place _place, GameObject _owner)
    {
        _place.slot.SetActive(true);

        _place.isOccupied = true;
        _place.currentPlayer = _owner;
        // count is a SyncVar, so only a server-side change reaches clients; locking an already
        // locked place still adds one.
        count = count + 1;
        
    }

    public void UnlockPlace(SP_Place _place)
    {
        _place.isOccupied = false;
        _place.currentPlayer = null;
        _place.slot.SetActive(false);
        count = count - 1;
    }
}
