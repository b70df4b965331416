/*
 * Links a Gun asset to its models, its dropped-gun prefab and its logo sprite.
 */
using UnityEngine;

[System.Serializable]
public class GunData
{
    public Gun gun;
    public GameObject model;
    public GameObject modelFPS;
    public Sprite logo;
    public GameObject droppedGun;
}
