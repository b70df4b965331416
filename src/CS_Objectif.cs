/*
 * Defines a networked objective whose durability drops under hits from the other team and whose
 * loss is reported to the UI, its spawner and the team score. The server filters hits in
 * TakeDamage and forwards them through CmdTakeDammage to RpcExplode, where each client subtracts
 * durability, flashes the hit effect and, under 1 durability, marks the objective destroyed. On
 * start, InitObjective waits for the local player and its team before adding the objective to that
 * player's UI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Mirror;

/// <summary>
/// Pairs an objective's UI image with its game object; the UI adds and removes it by reference.
/// </summary>
[System.Serializable]
public struct Objectif
{
    public Image img;
    public GameObject go;

    public Objectif(Image _img, GameObject _go)
    {
        go  = _go;
        img = _img;
    }
}

public class CS_Objectif : NetworkBehaviour, IDamageable
{
    [SyncVar]
    public Team team;

    public ObjectifType Type { get { return type;} }

    [SyncVar]
    public float durability;

    /// <summary>
    /// Points taken from the objective's team when it is destroyed.
    /// </summary>
    [HideInInspector]
    public int loseTicketOnDestroy;

    [SerializeField]
    private Image imageObj;
    [SerializeField]
    private ObjectifType type;

    public bool IsDestroy { get { return isDestroy; } }
    public bool isDestroy = false;
    bool hasPlayDestroy = false;

    /// <summary>
    /// When set, hits toggle the outline instead of swapping materials, and starting materials are
    /// not cached.
    /// </summary>
    [SerializeField]
    private bool alreadyInstaciate = false;

    public CS_SpawnObjectif objectifSpawner;

    private Objectif obj;

    // Matériau
    private Dictionary<MeshRenderer, Material> matInitial = new Dictionary<MeshRenderer, Material>();
    [SerializeField]
    private Material MAT_Hit;

    // Particule
    [SerializeField]
    private GameObject PS_Dammaged;

    [SerializeField]
    private GameObject outline;
    [SerializeField]
    private GameObject fxThruster;

    /// <summary>
    /// Called directly from RpcExplode; removes the objective from the local player's space or
    /// ground list according to its type.
    /// </summary>
    [Client]
    void ObjectifDestroyed(bool _old, bool _destroyed)
    {
        if (_destroyed)
        {
            switch (type)
            {
                case ObjectifType.exterior:
                    NetworkPlayer.Local.uiGlobal.RemoveObjectifLstOnSpace(ref obj);
                    break;
                case ObjectifType.interior:
                    NetworkPlayer.Local.uiGlobal.RemoveObjectifLstOnGround(ref obj);
                    break;
            }
        }
    }

    IEnumerator InitObjective()
    {
        obj = new Objectif(imageObj, gameObject);

        // Both waits are checked every frame, so the objective is added only once the local player
        // exists and has a team.
        yield return new WaitUntil(() => NetworkPlayer.Local != null);
        yield return new WaitUntil(() => NetworkPlayer.Local.playerTeam != Team.NONE);

        NetworkPlayer.Local.uiGlobal.AddObjectiveLst(ref obj, type, team);

    }
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(InitObjective());
    

        // Caches each child renderer's starting material so MaterialClipping can restore it after
        // a hit.
        if (!alreadyInstaciate && GetComponentInChildren<MeshRenderer>() != null)
            foreach (MeshRenderer mr in GetComponentsInChildren<MeshRenderer>())
                matInitial[mr] = mr.material;

        if (outline != null)
            outline.SetActive(false);
        PS_Dammaged.SetActive(false);
    }

    public void TakeDamage(float _damage, Vector3 hitPos, GameObject _damager = null)
    {
        // Hits count only on the server, only before destruction and only from another team; a
        // damager with any other tag deals nothing.
        if (isServer && NetworkServer.active && !isDestroy)
        {
            // With no damager there is no team to compare, so the hit counts.
            if (_damager == null)
                CmdTakeDammage(_damage);
            else
            if (_damager.tag == "GroundPlayer")
            {
                if (_damager.GetComponent<GroundPlayerSystem>().groundPlayerTeam != team)
                    CmdTakeDammage(_damage);
            }
            else
            if (_damager.tag == "Ship")
            {
                if (_damager.GetComponent<SP_ShipSystem>().team != team)
                    CmdTakeDammage(_damage);
            }
            else
             if (_damager.tag == "Entity")
            {
                if(_damager.GetComponent<GroundAI>().team != team)
                    CmdTakeDammage(_damage);
            }
        }
    }

    [Server]
    void CmdTakeDammage(float _damage)
    {
        // Damage reaches durability through the RPC, so every client, including a host, subtracts
        // it on its own. A server with no client runs no RPC, so it lowers durability, marks the
        // objective destroyed and takes its team's points here.
        if (!isClient)
        {
            durability -= _damage;
            if (durability < 1)
            {
                isDestroy = true;
                ClientGameManager.instance.DecreaseTeamPoint(loseTicketOnDestroy, team);
            }
        }
        RpcExplode(_damage);
    }

    [ClientRpc]
    void RpcExplode(float _damage)
    {
        // Once destroyed, later hits no longer lower durability or flash.
        if (!isDestroy)
        {
            // On désactive le materiau de base pour mettre le matériau de touché
            durability -= _damage;

            StartCoroutine(MaterialClipping());
        }
        // Example: durability 5 hit for 4.5 leaves 0.5, below 1, so the objective is destroyed and
        // removed from both spawner target lists.
        if (durability < 1)
        {
            isDestroy = true;
            ObjectifDestroyed(false, true);

            if (objectifSpawner != null)
            {
                objectifSpawner.targetsExt.Remove(transform);
                objectifSpawner.targetsInt.Remove(transform);
            }
        }

        // Point loss runs once on every client; hasPlayDestroy stops a later RPC from running it
        // again.
        if (!hasPlayDestroy && isDestroy)
        {
            ClientGameManager.instance.DecreaseTeamPoint(loseTicketOnDestroy, team);
            if (PS_Dammaged != null)
            {
                PS_Dammaged.SetActive(true);
                PS_Dammaged.GetComponentInChildren<ParticleSystem>().Play();
            }
            if (fxThruster != null)
                fxThruster.SetActive(false);

            hasPlayDestroy = true;
        }
    }


    IEnumerator MaterialClipping()
    {
        if (!alreadyInstaciate)
        {
            foreach(MeshRenderer mr in GetComponentsInChildren<MeshRenderer>())
             mr.material = MAT_Hit;
        }
        else
        {
            if(outline != null)
                outline.SetActive(true);
        }
       
        // The hit look lasts 0.03 seconds before the cached materials return or the outline hides
        // again.
        yield return new WaitForSeconds(0.03f);
        if (!alreadyInstaciate)
        {
            foreach (KeyValuePair<MeshRenderer, Material> initial in matInitial)
                initial.Key.material = initial.Value;
        }
        else
        {
            if (outline != null)
                outline.SetActive(false);
        }
    }

    #region Interface
    /// <summary>
    /// GetTeam and GetLife serve the IDamageable interface.
    /// </summary>
    public Team GetTeam()
    {
        return team;
    }

    public float GetLife()
    {
        return durability;
    }
    #endregion
}
