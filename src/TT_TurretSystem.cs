/*
 * Runs one turret, which either sits on a parent ship through link or stands alone. Each frame it
 * snaps to its spawn point on the parent, hands the gunner's fire input to ShipGunManagement, and
 * switches the AI on or off. The server keeps durability through IDamageable.TakeDamage and
 * CmdTakeDamage and sends hit markers to clients. The synced isDestroy flag makes every instance
 * play the destruction effects once. Gaining or losing authority moves layers, local UI and ship
 * enter/exit calls between local and remote states.
 */
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;
using UnityEngine.UI;
using TMPro;
using Mirror;
using Random = UnityEngine.Random;
using UnityEngine.InputSystem;

public class TT_TurretSystem : NetworkBehaviour, IDamageable
{
    #region Variables

    public TurretControlSettings settings;
    public SoundManager soundManager;
    public ShipGunManagement shipGunManagement;
    public TurretIA turretIA;

    [SyncVar]
    public GameObject link;                             //Link to parent drone
    public GameObject Networklink { get => link; set => link = value; }

    [SyncVar]
    public int index;                                   //Turret Index

    [SerializeField] [SyncVar]
    private float curDurability;                        //Current durability

    [Header("Miscs")]
    public GameObject cockpit;
    public GameObject PS_Explosion;
    public GameObject PS_DestroyState;

    [HideInInspector]
    public GameObject lastDamager;

    [SyncVar]
    public Team team;
    public Team Networkteam { get => team; set => team = value; }

    [SyncVar]
    private bool isDestroy = false;                              //Is dead?
    /// <summary>
    /// Not synced, so each instance tracks on its own whether it has already played the destruction
    /// effects.
    /// </summary>
    private bool hasExploded = false;                              //Is destroy particle play?


    /// <summary>
    /// When set on a linked turret, Start moves secondCockpit to the spawner's first
    /// posSecondCockpit entry.
    /// </summary>
    public bool doubleEntry;                            //Can player and IA enter the ship
    public GameObject secondCockpit;                    //Cokcpit prefab & spawn
    public List<Behaviour> PlayerComponentList;         //Player components list to be activated when possessed
    public List<Behaviour> IAComponentList;             //IA components list to be activated when idle


    [Header("Turret Controls")]
    [SerializeField] private Transform referential;            //Turret side independan referential
    [SerializeField] private Transform XRotationPoint;         //Turret up/down rotation axis
    [SerializeField] private Transform YRotationPoint;         //Turret left/rihght rotation axis
    [SerializeField] private Transform WeaponRotationPoint;    //Turret weapon rotation axis
    public float angleLimitMin;
    /// <summary>
    /// rotation.y becomes the X Euler angle of XRotationPoint, so these bounds limit pitch to
    /// between -85 and 15 degrees.
    /// </summary>
    private float minLookY = -85f;                        //Min vertical limit
    private float maxLookY = 15f;                        //Max vertical limit
    /// <summary>
    /// x holds accumulated yaw and y holds accumulated pitch, both in degrees and kept between
    /// calls to Rotate.
    /// </summary>
    private Vector2 rotation = Vector2.zero;  //Rotation values
    /// <summary>
    /// Copied to shipGunManagement.fireInput every frame while this instance has authority.
    /// </summary>
    public bool fireInput;                                      //Alteres values to actually fire
    [SyncVar]
    public bool isUpsideDown;


    [Header("UI")]
    public GameObject localUi;
    public bool hideHUD;

    [Header("Camera")]

    public GameObject fpsCamera;
    public GameObject tpsCamera;

    [Space]
    [Tooltip("Pos where player will be placed in Cockpit")]
    public Transform playerPlace;
    public Transform playerExitPlace;



    [Space]
    [SerializeField] private Material mat_Red;
    [SerializeField] private Material mat_Blue;
    [SerializeField] private List<Renderer> renderers;

    [Header("Debug")]

    [SyncVar]
    public GameObject currentGunner;         //Actual passenger inside
    public GameObject NetworkcurrentGunner { get => currentGunner; set => currentGunner = value; }

    [SyncVar]
    public bool isOccupiedByGunner = false;  //Is there someone in right now?

    [SyncVar]
    public bool canExit = false;             //Is someone please open the door?
    public bool NetworkcanExit { get => canExit; set => canExit = value; }

    [SerializeField] private bool isOutside;


    #endregion
    #region Functions

    public bool IsDestroy { get => isDestroy; set => isDestroy = value; }
    public Transform Referential { get => referential; }
    public Transform GetYRotationPoint => YRotationPoint;
    public Transform GetXRotationPoint => XRotationPoint;
    public Transform GetWeaponRotationPoint => WeaponRotationPoint;

    /// <summary>
    /// The direction argument is not read. Each call adds 0.1 degree per unit of the Horizontal and
    /// Vertical axes, so holding Horizontal at 1 for 100 calls turns the turret 10 degrees.
    /// isUpsideDown flips the sign of both axes.
    /// </summary>
    public void Rotate(Vector3 direction)
    {
        if (isUpsideDown)
        {
            rotation.x -= Input.GetAxisRaw("Horizontal") * 0.1f;
            rotation.y -= Input.GetAxisRaw("Vertical") * 0.1f;
        }
        else
        {
            rotation.x += Input.GetAxisRaw("Horizontal") * 0.1f;
            rotation.y += Input.GetAxisRaw("Vertical") * 0.1f;
        }
        
        // Only pitch is clamped, so a pitch of -90 becomes -85. Yaw keeps accumulating, and Euler
        // angles read 370 as 10.
        rotation.y = Mathf.Clamp(rotation.y, minLookY, maxLookY);

        //We update the rotation of our transforms
        YRotationPoint.localEulerAngles = new Vector3(0, rotation.x, 0);
        XRotationPoint.localEulerAngles = new Vector3(rotation.y, 0, 0);
    }

    public void RotateWeaponOnly(Vector3 direction)
    {
        // Uses the referential's up as the up vector, so the weapon's roll follows the side of the
        // ship the turret is mounted on.
        WeaponRotationPoint.rotation = Quaternion.LookRotation(direction, Referential.up);
    }
    public override void OnStartAuthority()
    {
        base.OnStartAuthority();

        // Moves the turret and the whole parent ship hierarchy onto the local layers.
        // OnStopAuthority puts them back on the remote ones.
        foreach(Transform c in GetComponentsInChildren<Transform>()) c.gameObject.layer = LayerMask.NameToLayer("LocalTurret");

        if(link != null) foreach(Transform c in link.transform.root.GetComponentsInChildren<Transform>()) c.gameObject.layer = LayerMask.NameToLayer("LocalShip");
          
        // Clears stale target icons before the UI is shown. OnStopAuthority clears them the same
        // way before hiding it.
        localUi.GetComponentInChildren<SP_IconTargetUi>(true).ClearListShipTarget();
        localUi.SetActive(true);
        if(link != null && link.GetComponent<SP_ShipSystem>() != null) link.GetComponent<SP_ShipSystem>().PlayerEnterShip();
        // The else pairs with the team check, so an outside turret on BLUE uses the blue capital
        // ship, on RED uses the red one, and on any other team does nothing.
        if(isOutside) if(team == Team.BLUE) ShipIAManager.Instance.GetBlueTeamCapitalShip.GetComponent<ModelsActivator>().EnableOutside(gameObject);
                      else if(team == Team.RED) ShipIAManager.Instance.GetRedTeamCapitalShip.GetComponent<ModelsActivator>().EnableOutside(gameObject);
    }

    public override void OnStopAuthority()
    {
        base.OnStopAuthority();

        foreach(Transform c in GetComponentsInChildren<Transform>()) c.gameObject.layer = LayerMask.NameToLayer("RemoteTurret");

        if(link != null) foreach(Transform c in link.transform.root.GetComponentsInChildren<Transform>()) c.gameObject.layer = LayerMask.NameToLayer("RemoteShip");
                                
        localUi.GetComponentInChildren<SP_IconTargetUi>(true).ClearListShipTarget();
        localUi.SetActive(false);
        // PlayerExitShip is skipped when the parent ship is already destroyed.
        if(link != null && link.GetComponent<SP_ShipSystem>() != null && !link.GetComponent<SP_ShipSystem>().IsDestroy)
            link.GetComponent<SP_ShipSystem>().PlayerExitShip();

        if(isOutside) if(team == Team.BLUE) ShipIAManager.Instance.GetBlueTeamCapitalShip.GetComponent<ModelsActivator>().EnableInside(gameObject);
                      else if(team == Team.RED) ShipIAManager.Instance.GetRedTeamCapitalShip.GetComponent<ModelsActivator>().EnableInside(gameObject);
    }

    /// <summary>
    /// Teams other than BLUE and RED leave the current materials in place.
    /// </summary>
    public void SetRenderer(Team _team)
    {
        switch(_team)
        {
            case Team.BLUE:
                foreach (Renderer r in renderers)
                {
                    r.material = mat_Blue;
                }
                break;

            case Team.RED:
                foreach (Renderer r in renderers)
                {
                    r.material = mat_Red;
                }
                break;
        }
    }
    #endregion    
    #region Base fonctions

    private void Start()
    {
        // Every instance starts at settings.durabilityMax, and only the server's copy is then
        // reduced by damage.
        curDurability = settings.durabilityMax;

        if(PS_DestroyState != null ) PS_DestroyState.SetActive(false);

        if(link != null && doubleEntry)
        {
            // Requires a TurretSpawner on link with at least one posSecondCockpit entry.
            secondCockpit.transform.position = link.GetComponent<TurretSpawner>().posSecondCockpit[0].position;
            secondCockpit.transform.rotation = link.GetComponent<TurretSpawner>().posSecondCockpit[0].rotation;
        }

        // Linked turrets get their colours from the spawner, so only standalone turrets colour
        // themselves here.
        if(link == null) SetRenderer(team);
    }

    private void Update()
    {
        // The AI runs exactly while no gunner is inside, until the turret is destroyed.
        if(!isDestroy && turretIA != null) turretIA.enabled = !isOccupiedByGunner;

        SoftParenting();
        
        if(isServer)
        {
            // When the parent ship is destroyed, float.MaxValue drives any durability to zero or
            // below, and the object is removed two seconds later.
            if(link != null && link.GetComponentInChildren<SP_ShipSystem>() != null && link.GetComponentInChildren<SP_ShipSystem>().IsDestroy)
            {
                CmdTakeDamage(float.MaxValue);         
                Destroy(gameObject, 2);     
            }
        }

        if(hasAuthority)
        {
            shipGunManagement.fireInput = fireInput;

            // RightControl toggles the HUD. It is only reactivated when found inactive, so hideHUD
            // wins every frame it is set.
            if (Input.GetKeyDown(KeyCode.RightControl))  //Hide UI
            {
                hideHUD = !hideHUD;
            }

            if(hideHUD)
            {
                localUi.SetActive(false);
            }
            else
            {
                if(!localUi.activeSelf)
                {
                    localUi.SetActive(true);
                }
            }
        }

        // isDestroy is synced, so this branch runs on every instance once the server marks the
        // turret dead, and hasExploded stops it from repeating.
        if(isDestroy && !hasExploded)
        {
            soundManager.PlaySoundOneTime("ShipExplosion");
            PS_Explosion.GetComponentInChildren<ParticleSystem>().Play();
            
            PS_DestroyState.SetActive(true);
            PS_DestroyState.GetComponentInChildren<ParticleSystem>().Play();

            if(turretIA != null) turretIA.enabled = false;

            MeshRenderer[] meshs = GetComponentsInChildren<MeshRenderer>();
            // Going through .material gives each renderer its own material copy before it is
            // tinted black, for the turret and its cockpit alike.
            foreach(MeshRenderer m in meshs) m.material.color = Color.black;

            MeshRenderer[] meshs2 = cockpit.GetComponentsInChildren<MeshRenderer>();
            foreach(MeshRenderer m in meshs2) m.material.color = Color.black;

            if(link == null)
            {
                if(PS_DestroyState != null ) PS_DestroyState.SetActive(true);
            }
                
            hasExploded = true;
         }
    }

    //Call every frame in update, make the drone flow with parent rotation
    private void SoftParenting()
    {
        // Copies the spawn point's pose each frame instead of parenting. The rotation assignment
        // overrides the forward one, and after destruction the wreck stays where it last was.
        if(!IsDestroy && link != null && link.transform.GetComponent<TurretSpawner>().posToSpawns[index] != null)
        {
            transform.forward = link.transform.GetComponent<TurretSpawner>().posToSpawns[index].forward;
            transform.position = link.transform.GetComponent<TurretSpawner>().posToSpawns[index].position;
            transform.rotation = link.transform.GetComponent<TurretSpawner>().posToSpawns[index].rotation;
        }
    }

    /// <summary>
    /// Sent by the server to every client
    /// </summary>
    /// <param name="_damager"></param>
    /// <param name="_mode"></param>    
    [ClientRpc]
    private void ClientHitMarker(GameObject _damager, string _mode)
    {
        // Sets the hit flag on the damager's own HUD feedback, hidden or not; _mode picks which
        // system component to read.
        if(_mode == "Ship")
        {
            _damager.GetComponent<SP_ShipSystem>().localUi.GetComponentInChildren<SP_DammageFeedBack>(true).hasHit = true;
        }
        else if (_mode == "Turret")
        {
            _damager.GetComponent<TT_TurretSystem>().localUi.GetComponentInChildren<SP_DammageFeedBack>(true).hasHit = true;
        }
    }

    /// <summary>
    /// Damage by weapon impact
    /// </summary>
    /// <param name="value">HowMuch?</param>      
    [Server] 
    public void CmdTakeDamage(float value)
    {
        // [Server] keeps this on the server. With 100 durability, a 30 hit leaves 70, and a
        // further 80 leaves -10 and sets isDestroy. Later hits are then ignored, and a negative
        // value raises durability with no cap.
        if (!isDestroy)
        {
            curDurability = curDurability - value;

            if(curDurability <= 0)
            {
                isDestroy = true;
            }
        }
    }

    void IDamageable.TakeDamage(float _damage, Vector3 hitPos, GameObject _damager)
    {
        // Damage only counts on the server. Hit markers go out only for damagers tagged Ship or
        // Turret, and other damagers still deal damage.
        if(isServer)
        {
            CmdTakeDamage(_damage);

            if(_damager.tag == "Ship")
            {
                ClientHitMarker(_damager, "Ship");

            }else if(_damager.tag == "Turret")
            {
                ClientHitMarker(_damager, "Turret");
            }
        }
    }
    #endregion    
    #region Inputs functions and utilities
    public void SetController(bool _isPause)
    {
        // Passing true enables PlayerInput and false disables it.
        GetComponent<PlayerInput>().enabled = _isPause;
    }

    /// <summary>
    /// //Set player own forward target.
    /// </summary>
    public void SetForwardTarget()
    {
        //Send a raycast
        RaycastHit hit;
        Camera _activeCam;

        // The third-person camera is used whenever it is active in the hierarchy, and the
        // first-person camera otherwise.
        if(tpsCamera.activeInHierarchy) _activeCam = tpsCamera.GetComponent<Camera>();
        else _activeCam = fpsCamera.GetComponent<Camera>();

        // Casts up to 5000 units on the gun's targetable layers. A hit only becomes a target if
        // its root is tagged Ship, implements ITargetable and belongs to another team.
        if (Physics.Raycast(_activeCam.transform.position, _activeCam.transform.forward, out hit, 5000, shipGunManagement.layerMaskTargetable))
        {
            if (hit.collider != null && hit.collider.transform.root.GetComponent<ITargetable>() != null && hit.collider.transform.root.tag == "Ship" && hit.collider.transform.root.GetComponent<SP_ShipSystem>().team != this.team)
            {
                SetTarget(hit.collider.transform.root.gameObject);
            }
        }
    }

    /// <summary>
    /// As a Command this runs on the server and sets the target on this turret's ShipGunManagement,
    /// so it needs client authority.
    /// </summary>
    [Command]
    public void SetTarget(GameObject targeter)
    {
        gameObject.GetComponent<ShipGunManagement>().target = targeter;
    }

    public Team GetTeam()
    {
        return team;
    }

    /// <summary>
    /// Returns the synced durability, which can be negative after the killing hit.
    /// </summary>
    public float GetLife()
    {
        return curDurability;
    }
#endregion
}
