/*
 * Pairs a gun with the model prefab the main menu spawns to show it.
 */
using UnityEngine;

[System.Serializable]
public class LoadoutMainMenuVisualData 
{
    public Gun gun;
    public GameObject model;
}
