using UnityEngine;

[CreateAssetMenu]
public class ShipDecoySetting : ScriptableObject
{
    public int ammoMax;
    public float fireRate;
    /// <summary>
    /// lifeTime and reloadTime are seconds; fireRate is the minimum gap between decoys in seconds.
    /// </summary>
    public float lifeTime;
    public float reloadTime;

    public GameObject pfDecoy;
}
