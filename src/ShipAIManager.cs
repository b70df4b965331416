/*
 * Keeps one server-side queue per team of spawner and AI-ship pairs and gives out each team's
 * capital ship and target transforms. Spawners call Register and UnRegister to join and leave the
 * queues. On each server frame Update hands both lists to TakeOffAutorise, which starts flight for
 * the ship at the head. A queued ship leaves the head only when it is unregistered, so queue order
 * decides take-off order.
 */
using UnityEngine;
using System.Collections.Generic;
using Mirror;

[System.Serializable]
public class SpawnerRegister
{
    public ShipSpawner spawner;
    public BaseShipIA ship;

    public SpawnerRegister(ShipSpawner spawner, BaseShipIA ship)
    {
        this.spawner = spawner;
        this.ship = ship;
    }
}

public class ShipIAManager : NetworkBehaviour
{
    [SerializeField]
    private Transform blueTeamCapitalShip;
    [SerializeField]
    private Transform blueTeamCapitalShipTargets;

    [SerializeField]
    private Transform redTeamCapitalShip;
    [SerializeField]
    private Transform redTeamCapitalShipTargets;


    #region RegisterShips
    /// <summary>
    /// Set either by OnStartServer on a scene object or by the Instance getter, whichever runs
    /// first.
    /// </summary>
    private static ShipIAManager instance;

    public void Register(ShipSpawner spawner, BaseShipIA ship)
    {
        SpawnerRegister register = new SpawnerRegister(spawner, ship);
        // Contains on the list compares references, because SpawnerRegister does not override
        // Equals, so this fresh object is never found there.
        Register(register);
    }

    public void Register(SpawnerRegister registre)
    {
        switch (registre.spawner.Team)
        {
            case Team.BLUE:
                if (!takeOffOrderBlue.Contains(registre)) { takeOffOrderBlue.Add(registre); }
                break;
            case Team.RED:
                if (!takeOffOrderRed.Contains(registre)) { takeOffOrderRed.Add(registre); }
                break;
            case Team.NONE:
                // Spawners with no team are logged and left out of both queues.
                Debug.LogError("On Register from ShipSpawnerManager, Unknown team spawner, have selected the spawner's team ?");
                break;
            default:
                break;
        }
    }

    public void UnRegister(ShipSpawner spawner, BaseShipIA ship)
    {
        SpawnerRegister register = new SpawnerRegister(spawner, ship);
        UnRegister(register);
    }
    public void UnRegister(SpawnerRegister register)
    {
        var team = register.spawner.Team;
        switch (team)
        {
            case Team.BLUE:
                // Unlike Register, a match here compares the spawner and ship fields, so a new
                // pair object can still remove an entry; only the first match goes.
                for (int i = 0; i < takeOffOrderBlue.Count; i++)
                {
                    if (takeOffOrderBlue[i].spawner == register.spawner && takeOffOrderBlue[i].ship == register.ship)
                    {
                        takeOffOrderBlue.RemoveAt(i);
                        return;
                    }
                }
                break;
            case Team.RED:
                for (int i = 0; i < takeOffOrderRed.Count; i++)
                {
                    if (takeOffOrderRed[i].spawner == register.spawner && takeOffOrderRed[i].ship == register.ship)
                    {
                        takeOffOrderRed.RemoveAt(i);
                        return;
                    }
                }
                break;
            case Team.NONE:
                Debug.LogError("On Unregister from ShipSpawnerManager, Unknown team spawner, have selected the spawner's team ?");
                break;
            default:
                break;
        }
    }
    #endregion

    // Accesseur
    #region GetCapitalShip
    public static ShipIAManager Instance
    {
        get
        {
            if (instance == null) //auto-generate
            {
                // An object created here has none of the serialized capital ship fields assigned,
                // so its getters return null.
                GameObject ShipIAManager = new GameObject("@ShipIAManager");
                instance = ShipIAManager.AddComponent<ShipIAManager>();
            }
            return instance;
        }
    }

    public override void OnStartServer()
    {
        // A second manager that starts on the server destroys itself and keeps the first instance.
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
    }

    public Transform GetBlueTeamCapitalShip { get { return blueTeamCapitalShip; } }
    /// <summary>
    /// A team's targets come from the opposing team's capital ship target transform.
    /// </summary>
    public Transform GetBlueTeamTargets { get { return redTeamCapitalShipTargets; } }
    public Transform GetRedTeamCapitalShip { get { return redTeamCapitalShip; } }
    public Transform GetRedTeamTargets { get { return blueTeamCapitalShipTargets; } }
    #endregion


    #region TakeOffOrder
    public List<SpawnerRegister> takeOffOrderBlue = new List<SpawnerRegister>();
    public List<SpawnerRegister> takeOffOrderRed = new List<SpawnerRegister>();

    private void TakeOffAutorise(List<SpawnerRegister> registerList)
    {
        // An empty queue, or a head entry whose spawner was destroyed, starts nothing.
        if (registerList.Count > 0 && registerList[0].spawner != null)
        {
            // The head stays in place, so this call repeats on every frame until that pair is
            // unregistered.
            registerList[0].ship.StartIAFlight();
        }
    }
    #endregion

    #region TestChantier
    private void Update()
    {
        // Take-off is decided only on the server, red queue before blue.
        if (!isServer) { return; }
        TakeOffAutorise(takeOffOrderRed);
        TakeOffAutorise(takeOffOrderBlue);
    }
    #endregion
}
