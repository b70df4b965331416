/*
 * Adds itself to its team's static spawn list on Awake and removes itself when destroyed.
 */
using UnityEngine;
using Mirror;

public class SpawnPoint : MonoBehaviour
{
    [SerializeField] public Team team;

    private void Awake()
    {
        ServerGameManager.AddSpawnPoint(this);
    }

    private void OnDestroy()
    {
        ServerGameManager.RemoveSpawnPoint(this);
    }
}
