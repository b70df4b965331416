/*
 * Pairs a sight asset with its model and its logo sprite.
 */
using UnityEngine;

[System.Serializable]
public class GunSightData
{
    public GunSight sight;
    public GameObject model;
    public Sprite logo;
}
