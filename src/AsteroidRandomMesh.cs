using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class AsteroidRandomMesh : NetworkBehaviour
{
    [UnityEngine.SerializeField] Vector2 randomSize;
    [UnityEngine.SerializeField] private List<GameObject> go_meshes;
    [SyncVar] private float size = 0;
    [HideInInspector] [SyncVar] public int random;
    [HideInInspector] public bool isInit = false;
    [HideInInspector] public bool isMaster = false;

    public override void OnStartServer()
    {
        // Runs on the server only, where isMaster is set; clients get the mesh and size through
        // the SyncVars before they start.
        random = Random.Range(0, go_meshes.Count);
        if (isMaster)
            size = (int)Random.Range(randomSize.x * 5, randomSize.y * 5);
        else
            size = (int)Random.Range(randomSize.x, randomSize.y);
        StartCoroutine(InitAsteroid());
    }

    public override void OnStartClient()
    {
        // A host has started it in OnStartServer.
        if (!isServer) StartCoroutine(InitAsteroid());
    }

    WaitForSeconds cd = new WaitForSeconds(0.1f);
    IEnumerator InitAsteroid()
    {
        // Waits cd first, so the server still removes an asteroid that overlaps another at spawn.
        yield return cd;
        if (!isInit)
        {
            go_meshes[random].SetActive(true);
            go_meshes[random].transform.localScale = Vector3.one * size;
            isInit = true;
        }
        yield return null;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (isMaster)
            return;
        // The server destroys an asteroid that collides before its init, so overlapping spawns
        // get removed.
        if (isServer && !isInit)
        {
            Destroy(gameObject);
        }
    }
}
