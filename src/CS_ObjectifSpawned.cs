/*
 * Inspector data for one spawnable objective: its prefab, spawn point, durability, ticket loss and
 * type, plus the spawned instance.
 */
using UnityEngine;
using Mirror;

[System.Serializable]
public class CS_ObjectifSpawned
{
    public string name;
    public Transform spawnPoint;
    public GameObject pfObjectif;
    [HideInInspector]
    public CS_Objectif refObjectif;
    public float durability;
    public int loseTicketOnDestroy;
    public PlayerState type;
}
