/*
 * Keeps one team ship spawned from a prefab at a spawn point, on the server only. A space spawner
 * spawns again on any frame with no tracked ship and starts that ship's AI without a path. A
 * ground spawner counts TimeToSpawn seconds while no ship holds its trigger; a ship inside pauses
 * the count, and a tracked ship that is destroyed or gone lets it resume.
 */
using Cinemachine;
using Mirror;
using UnityEngine;

public class ShipSpawner : NetworkBehaviour
{
    #region VARIABLES

    [SerializeField] private Team team;
    [SerializeField] private GameObject pfShip;
    public Transform spawnPoint;
    /// <summary>
    /// Requests one spawn at server start; a ground spawner's timer does not run while it is still
    /// true.
    /// </summary>
    [SerializeField] [SyncVar] private bool firstSpawn;
    /// <summary>
    /// True while a ship is inside the trigger, pausing the ground timer.
    /// </summary>
    [SyncVar] [SerializeField] private bool lockTime;
    [SerializeField] private float TimeToSpawn = 5f;
    private float curTime;
    [SyncVar] [SerializeField] private GameObject shipClone;

    [Header("=== AI Variables ===")]
    [SerializeField] private CinemachinePath path;
    [SerializeField, Range(0, 6)] private int startAlignIndex;
    [SerializeField, Range(0, 6)] private int canTakeOffIndex;

    [Space]
    [SerializeField] private bool SpaceSpawner;

    #endregion

    #region PUBLIC ACCESSORS
    public Team Team => team;
    public CinemachinePath Path => path;
    public int StartAlignIndex => startAlignIndex;
    public int CanTakeOffIndex => canTakeOffIndex;

    #endregion

    #region METHODS

    public override void OnStartServer()
    {
        // If firstSpawn is false, a ground spawner's first ship comes only after TimeToSpawn
        // seconds.
        if(firstSpawn == true)
        {
            if (NetworkServer.active)
            {
                if (isServer)
                {
                    CmdSpawnShip();
                    firstSpawn = false;
                }
            }
        }
    }

    void Update()
    {
        if (isServer == false || NetworkServer.active == false)
            return;

        if (SpaceSpawner == false)
        {
            if (lockTime == false)
            {
                if (firstSpawn == false)
                {
                    // With TimeToSpawn 5, a spawn happens on the first frame curTime reaches 5,
                    // then the timer restarts from zero.
                    curTime += Time.deltaTime;
                    if(curTime >= TimeToSpawn)
                    {
                        CmdSpawnShip();
                        curTime = 0f;
                    }
                    
                }
            }

            // Clearing the lock when nothing is tracked lets the timer resume even if the ship
            // vanished without a trigger exit.
            if (shipClone == null)
            {
                if (lockTime == true)
                {
                    lockTime = false;
                }
            }
            else
            {
                if (shipClone)
                {
                    if (shipClone.GetComponent<SP_ShipSystem>())
                    {
                        if (shipClone.GetComponent<SP_ShipSystem>().IsDestroy == true)
                        {
                            lockTime = false;
                            shipClone = null;
                        }
                    }
                }
            }
        }
        else
        {
            // Space spawners respawn on the first frame with no tracked ship, with no delay.
            if(shipClone == null)
            {
                CmdSpawnShip();
            }
        }
    }

    private void CmdSpawnShip()
    {
        if(isServer)
        {
            GameObject _shipObject = Instantiate(pfShip, spawnPoint.position, spawnPoint.rotation);
            _shipObject.GetComponent<SP_ShipSystem>().team = team;

            NetworkServer.Spawn(_shipObject);
            if (SpaceSpawner)
            {
                _shipObject.GetComponent<BaseShipIA>().enabled = true;
                _shipObject.GetComponent<SP_ShipSystem>().InitStartIA();
                _shipObject.GetComponent<BaseShipIA>().InitWithoutPath(GetComponent<ShipSpawner>());
            }
            else
            {
                // Ground ships get Init with this spawner but keep their AI and dolly cart off and
                // are registered with ShipEntityManager.
                _shipObject.GetComponent<BaseShipIA>().enabled = false;
                _shipObject.GetComponent<BaseShipIA>().Init(GetComponent<ShipSpawner>());
                _shipObject.GetComponent<CinemachineDollyCart>().enabled = false;
                ShipEntityManager.Instance.Register(_shipObject.GetComponent<SP_ShipSystem>());
            }
            shipClone = _shipObject;
        }
    }
    void OnTriggerEnter(Collider other)
    {
        if (isServer == false || NetworkServer.active == false || SpaceSpawner)
            return;

        // Uses the root tag, so any child collider of a ship counts; objects whose root is not
        // tagged Ship are ignored.
        if (other.transform.root.tag == "Ship")
        {
            lockTime = true;
            shipClone = other.transform.root.gameObject;
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (isServer == false || NetworkServer.active == false || SpaceSpawner)
            return;

        // Re-asserts the lock each physics step, so a ship still inside keeps the timer paused.
        if (other.transform.root.tag == "Ship")
        {
            lockTime = true;
            shipClone = other.transform.root.gameObject;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (isServer == false || NetworkServer.active == false || SpaceSpawner)
            return;

        if (other.transform.root.tag == "Ship")
        {
            // Any ship leaving clears tracking even if another remains inside; OnTriggerStay then
            // relocks it.
            lockTime = false;
            shipClone = null;
        }
    }

    #endregion
}
