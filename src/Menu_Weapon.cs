/*
 * Spawns a gun's sight, looked up through MenuGunHandler, as a child of sightPoint; a null sight
 * spawns nothing.
 */
using UnityEngine;

public class Menu_Weapon : MonoBehaviour
{
    public Transform sightPoint;

    public void SpawnSight(GunSight _sight)
    {
        if (_sight == null) return;

        Instantiate(MenuGunHandler.instance.GetSightPrefab(_sight), sightPoint);
    }
}
