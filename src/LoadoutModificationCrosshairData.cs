/*
 * Links one selectable sight, with null meaning none, to its button.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class LoadoutModificationCrosshairData
{
    public GunSight sight;
    public Button button;
}
