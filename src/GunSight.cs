/*
 * Sight accessory asset type, created from the Gun/Accessory menu; it adds no fields of its own.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "Sight", menuName = "Gun/Accessory/Create Sight", order = 1)]
public class GunSight : GunAccessory
{
}
