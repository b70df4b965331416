/*
 * Silencer accessory asset whose two modifiers are limited to 0 to 1 in the inspector, with
 * defaults of 0.025 and 0.02.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "Silencer", menuName = "Gun/Accessory/Create Silencer", order = 1)]
public class GunSilencer : GunAccessory
{

    [Range(0f, 1f)]
    public float damageReduction = 0.025f;
    [Range(0f, 1f)]
    public float accuracyAugmentation = 0.02f;
}
