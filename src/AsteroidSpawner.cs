/*
 * Spawns a cluster of asteroids around this object on the server and keeps their netIds in a
 * synced list. Positions fall on a flat disc in the XZ or XY plane, on a sphere's surface or
 * inside a sphere of the given radius, with an optional master asteroid at the centre. Clients go
 * through that list when they start and again on each later add, look up each id among their
 * spawned objects and put the object under parent, so asteroids sit under the same transform on
 * both sides. The radius is drawn as a yellow wire sphere while DEBUG is set.
 */
using Mirror;
using UnityEngine;

public partial class AsteroidSpawner : NetworkBehaviour
{
    [SerializeField] private TypeShape shape;
    [SerializeField] private int numberSpawn = 0;
    [SerializeField] private float radius = 0;
    [SerializeField] private bool spawnMasterAsteroid = false;
    [SerializeField] private GameObject pfAsteroid;
    [SerializeField] private Transform parent;

    [Space()]
    [SerializeField] private bool DEBUG = false;

    /// <summary>
    /// Only ids go in here, because a GameObject can't be synced directly. Each entry is added on
    /// the server right after the matching NetworkServer.Spawn.
    /// </summary>
    public readonly SyncList<uint> asteroidId = new SyncList<uint>();

    #region Start & Stop Callbacks

    public override void OnStartClient()
    {
        // The callback fires only for changes made after it is attached. The loop below replays
        // every entry that was already synced as an OP_ADD with an old id of 0.
        asteroidId.Callback += OnAsteroidListUpdated;

        for (int i = 0; i < asteroidId.Count; i++) {
            OnAsteroidListUpdated(SyncList<uint>.Operation.OP_ADD, i, 0, asteroidId[i]);
        }
    }

    public override void OnStartServer() 
    {
        if (NetworkServer.active)
        {
            if (spawnMasterAsteroid)
            {
                GameObject go = Instantiate(pfAsteroid, transform.position, Random.rotation, parent);
                // isMaster has to be set before Spawn, because AsteroidRandomMesh reads it in
                // OnStartServer to choose a size range five times larger.
                go.GetComponent<AsteroidRandomMesh>().isMaster = true;
                NetworkServer.Spawn(go);
                asteroidId.Add(go.GetComponent<NetworkIdentity>().netId);
            }

            for (int i = 0; i < numberSpawn; ++i)
            {
                // pos stays at zero for any shape that has no case below, so that asteroid spawns
                // at the spawner's centre.
                Vector3 pos = new Vector3(0, 0, 0);
                Vector2 circle = Random.insideUnitCircle;
                switch (shape)
                {
                    case TypeShape.CIRCLE_X:
                        // One insideUnitCircle sample gives both coordinates, so the point stays
                        // within the radius.
                        pos = new Vector3(circle.x * radius, 0, circle.y * radius);
                        break;
                    case TypeShape.CIRCLE_Y:
                        pos = new Vector3(circle.x * radius, circle.y * radius, 0);
                        break;
                    // SPHERE_OUT puts the asteroid exactly radius away from the centre, and
                    // SPHERE_IN puts it anywhere within that distance.
                    case TypeShape.SPHERE_OUT:
                        pos = Random.onUnitSphere * radius;
                        break;
                    case TypeShape.SPHERE_IN:
                        pos = Random.insideUnitSphere * radius;
                        break;
                }

                // The offset is added in world axes and isn't turned by the spawner's rotation.
                // For example, CIRCLE_X with radius 50 and a sample of (0.2, -0.6) places the
                // asteroid at (10, 0, -30) from the spawner.
                var asteroid = Instantiate(pfAsteroid, transform.position + pos, transform.rotation * Random.rotation, parent);
                NetworkServer.Spawn(asteroid);
                asteroidId.Add(asteroid.GetComponent<NetworkIdentity>().netId);
            }
        }
    }

    public enum TypeShape
    {
        CIRCLE_X = 0,
        CIRCLE_Y = 1,
        SPHERE_OUT = 2,
        SPHERE_IN = 3,
    }
    #endregion

    /// <summary>
    /// Puts a client's copy of each spawned asteroid under the same parent as the server's.
    /// </summary>
    void OnAsteroidListUpdated(SyncList<uint>.Operation op, int index, uint oldId, uint newId)
    {
        // Other operations are ignored. If newId isn't in NetworkClient.spawned yet, the object
        // keeps its current parent.
        if (op == SyncList<uint>.Operation.OP_ADD && NetworkClient.spawned.TryGetValue(newId, out NetworkIdentity asteroid))
        {
            asteroid.transform.SetParent(parent);
        }
    }

    #region Gizmos

    void OnDrawGizmos()
    {
        if (DEBUG) {
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(transform.position, radius);
        }
    }

    #endregion
}
