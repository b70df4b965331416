/*
 * Base asset type for gun accessories, carrying only a display name.
 */
using UnityEngine;

[System.Serializable]
public class GunAccessory : ScriptableObject
{
    public string accesoryName = "Name";
}
