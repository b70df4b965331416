/*
 * Networked base for ship weapons: it holds a camera reference, the gun type enum that selects
 * sounds and missile behaviour, and empty virtual hooks that ShipGun overrides.
 */
using UnityEngine;
using Mirror;
using UnityEngine.VFX;

public class ShipWeapons : NetworkBehaviour
{
    [HideInInspector]
    public GameObject Camera;

    public enum GunType
    {
        Laser,
        Repeater,
        Missile,
        Gatling,
        Canon,
        None
    };

    public virtual void isFiring() { }
    public virtual void RefreshOverHeat() { }
    public virtual void RefreshFireRate() { }
}
