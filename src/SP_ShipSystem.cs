/*
 * A Mirror-networked ship component that keeps durability and a rebuilding shield in server-driven
 * SyncVars, routes incoming damage by the damager's team, plays destruction effects, and handles
 * cameras, HUD, layers and an out-of-bounds countdown for the owning client. Damage enters on the
 * server through IDamageable.TakeDamage, which sends friendly hits to CmdFakeTakeDamage (shield
 * effect only) and other hits to CmdTakeDamage. CmdTakeDamage lowers curShield and curDurability,
 * whose hooks raise eventShield and eventDurability. When durability reaches zero it sets
 * isDestroy, and Death then runs its effects once on each instance. Update runs the shield
 * animation and cooldown on every instance, while free look, HUD and the border countdown run only
 * where hasAuthority is true. OnStartAuthority and OnStopAuthority move the ship's objects between
 * local and remote layers through PlayerEnterShip and PlayerExitShip.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using Mirror;
using TMPro;
using Cinemachine;
using UnityEngine.UI;
using System;


/// <summary>
/// Implements IDamageable so weapons can damage it through TakeDamage, and ITargetable so
/// SetForwardTarget on other ships accepts it as a target.
/// </summary>
public class SP_ShipSystem : NetworkBehaviour, IDamageable, ITargetable
{
     /// <summary>
     /// HUNTER is the only type that gets the TPS weapon UI copy in SetUi and the aim handling in
     /// SetFreeLook, while both types clear their target icons when authority changes.
     /// </summary>
     public enum ShipType
    {
        HUNTER,
        DROPSHIP,
    }

    #region IA Lists

    public List<Behaviour> PlayerComponentList; //liste des composants à désactiver quand le vaisseau est détruit
    public List<Behaviour> IAComponentList; //liste des composants à désactiver quand le vaisseau est détruit
    #endregion
    // _________________________________________________ Debug ___________________________________________________
    #region Debug
    [Header("Debug")]
    [SerializeField]
    public bool isTargetedByMissile;
    [SerializeField]
    public bool isMissileClose;

    /// <summary>
    /// When true, Update skips the free-look controller. SetController sets it to the negation of
    /// its argument.
    /// </summary>
    private bool gamePaused;
    #endregion

    // _________________________________________________ Camera variables ___________________________________________________
    #region camera variables
    [Header("Camera")]
    public CinemachineBrain camBrain; //CinemachineBrain ressorti de la cam et attaché à vaisseau, permet de ne pas détruire la cam lors des changements de camera

    public GameObject fpsCamera;
    public GameObject tpsCamera;
    public GameObject freeLookCamera;
    public GameObject freeLookFollow;

    public Camera camMainObjectif;
    /// <summary>
    /// Holds whichever of the TPS or FPS camera was active when free look began. It is reactivated
    /// once when LeftAlt is released.
    /// </summary>
    private GameObject lastCam;

    [HideInInspector]
    public bool isFreeLook;
    /// <summary>
    /// False while free look is held. The first frame after release restores lastCam and sets it
    /// back to true, so the restore happens only once.
    /// </summary>
    private bool resetUi;
    #endregion

    #region ___Placement player___
    [Space]
    [Header("___For Pilot___")]
    [Tooltip("Pos where player will be placed in Cockpit")]
    public Transform playerPlace; //position dure le joueur quand il entre dans le vaisseau
    [Tooltip("Pos where player will be placed when exited ship")]
    public Transform playerExitPlace; //position du joueur quand il sort du vaisseau
    /// <summary>
    /// Written by the server and synced. Update uses it to play power-on and power-off sounds, and
    /// other ships' SetForwardTarget only locks onto ships where it is true.
    /// </summary>
    [SyncVar]
    public bool isOccupiedByPilot;                                  //check if ship is occupied by player
    /// <summary>
    /// Read by isGod for god mode and by SetAttacker to forward the attacker to the pilot's network
    /// player.
    /// </summary>
    [SyncVar]
    public GameObject currentPilot;                                 //player occupying the ship
    public GameObject NetworkcurrentPilot { get => currentPilot; set => currentPilot = value; }

    [HideInInspector]
    //calcul du facteur de vitesse lors de l'atterissage
    public float landFactor;
    /// <summary>
    /// playEnter and playExit are edge flags, so each power sound plays once per change in
    /// occupancy. playExit starts true, so an empty ship plays no PowerOff on its first frame.
    /// </summary>
    private bool playEnter; //time sound enter and exit
    private bool playExit = true;
    #endregion

    #region ___For capitol___
    //variable for capitol spawn
    public Team whichCapitol;
    [SyncVar]
    public Team team;                                               //Team of the player occupying the ship
    public Team Networkteam { get => team; set => team = value; }
    #endregion

    #region ToBeDeprecated
    private Rigidbody rb;
    public ShipControlSettings settings;
    #endregion

    #region ___Shield___
    [Space]
    [Header("___Shield___")]
    [SerializeField] private GameObject shieldInt;
    [SerializeField] private GameObject shieldExt;

    [ColorUsage(true, true)]
    [SerializeField] private Color shieldBlueColor;
    [ColorUsage(true, true)]
    [SerializeField] private Color shieldRedColor;

    /// <summary>
    /// The two-argument UpdateShield overload is the SyncVar hook. The parameterless overload is
    /// the per-frame shield animation.
    /// </summary>
    [SyncVar(hook = nameof(UpdateShield))]
    [SerializeField] public float curShield;                       //current Shield of the ship
    /// <summary>
    /// shieldActive means the shield absorbs damage. shieldIsDissolving means it is fading out or
    /// down. shieldInitialized is set by SetUpShieldOnEnter and lets the cooldown run. These flags
    /// only sync to clients when they are written on the server.
    /// </summary>
    [SyncVar]
    [SerializeField] public bool shieldActive;
    [SyncVar]
    [SerializeField] private bool shieldIsDissolving;
    [SyncVar]
    private bool shieldInitialized;
    /// <summary>
    /// Seconds left before a broken or not yet active shield starts rebuilding. It is reset to
    /// settings.shieldCooldown in Start and again each time the shield reactivates.
    /// </summary>
    private float curShieldCooldown;                               //current Shield Cooldown of the ship
    [SerializeField] private ForceShieldController shieldController;
    #endregion

    #region ___Health___
    [Header("___Health___")]
    [SyncVar(hook = nameof(UpdateDurability))] public float curDurability; //current Durability of the ship
    /// <summary>
    /// Set on the server once durability reaches zero. Because it is synced, every instance's Death
    /// sees it and plays the destruction.
    /// </summary>
    [SyncVar] private bool isDestroy;
    /// <summary>
    /// A per-instance guard that stops Death's effects from running more than once.
    /// </summary>
    private bool hasExploded;

    /// <summary>
    /// Subscribers receive only the new value, raised from the SyncVar hooks below.
    /// </summary>
    public event Action<float> eventDurability;
    public event Action<float> eventShield;

    private void UpdateShield(float _oldValue, float _newValue)
    {
        eventShield?.Invoke(_newValue);
    }

    /// <summary>
    /// The setter writes the SyncVar field directly, so the change reaches other peers only when it
    /// is made on the server.
    /// </summary>
    public bool IsDestroy
    {
        get { return isDestroy; }
        set { isDestroy = value; }
    }

    private void UpdateDurability(float _oldValue, float _newValue)
    {
        eventDurability?.Invoke(_newValue);
    }

    #endregion

    #region ___UI___
    [Header("UI")]
    public GameObject helpInput; //Input help button
    public GameObject localUi; //ui fps
    public GameObject uiCadreFps; //ui cadre fps vaisseau
    public GameObject persistantCanvas;
    public GameObject outBorderAreaImg; //out border ui
    public TextMeshProUGUI outBorderAreaText; //out border text time 

    public GameObject localUiTps; //ui tps
    /// <summary>
    /// curTimeBeforeDeath gathers seconds until it passes timeBeforDeath (0.5 s). Each time it
    /// does, the border image toggles, and countBeforeDeath drops only when the image turns
    /// visible.
    /// </summary>
    private float curTimeBeforeDeath;
    private int countBeforeDeath = 5;
    private float timeBeforDeath = 0.5f;
    private bool blinkBorderArea;
    /// <summary>
    /// RightControl toggles this on the owning client. While it is true, the TPS UI and the FPS
    /// frame are hidden and SetUi is skipped.
    /// </summary>
    public bool hideHUD;

    /// <summary>
    /// Mirror calls this on the client that gains authority. It turns on the camera brain, FPS
    /// camera, local UIs and cockpit light, then puts the ship on local layers through
    /// PlayerEnterShip.
    /// </summary>
    public override void OnStartAuthority()
    {
        camBrain.gameObject.SetActive(true);
        fpsCamera.gameObject.SetActive(true);

        localUi.SetActive(true);
        localUiTps.SetActive(true);
        lightCockpit.SetActive(true);

        if (type == ShipType.HUNTER || type == ShipType.DROPSHIP)
        {
            localUi.GetComponentInChildren<SP_IconTargetUi>().ClearListShipTarget();
        }

        PlayerEnterShip();
    }

    /// <summary>
    /// Runs when authority is lost and undoes OnStartAuthority. The layers are only switched back
    /// to remote when the ship is not destroyed.
    /// </summary>
    public override void OnStopAuthority()
    {
        camBrain.gameObject.SetActive(false);
        fpsCamera.gameObject.SetActive(false);
        tpsCamera.gameObject.SetActive(false);

        if (type == ShipType.HUNTER || type == ShipType.DROPSHIP)
        {
            localUi.GetComponentInChildren<SP_IconTargetUi>().ClearListShipTarget();
        }

        localUi.SetActive(false);
        localUiTps.SetActive(false);
        lightCockpit.SetActive(false);

        if (!isDestroy)
        {
            PlayerExitShip();
        }
    }
    #endregion

    #region ___Miscs___
    [Header("Miscs")]
    public GameObject meshPlayerCockpit; //visual player when player is not in cockpit
    public GameObject lightCockpit; //light cockpit object
    public GameObject cockpit; //cockpit object
    public GameObject applyLayerOn;  //object where we apply layer
    public GameObject PS_Explosion;                                                   //particule vehicle impact ou explosion
    public GameObject PS_ExplosionShockwave;                                                   //particule vehicle impact ou explosion
    public GameObject cameraShakeTrigger; //Perlin shake when ship is dead
    public GameObject placeParent;

    /// <summary>
    /// Set on the server to the last non-null damager, both by CmdTakeDamage and by SetAttacker.
    /// </summary>
    [HideInInspector] public GameObject lastDamager;
    #endregion

    #region ___Scripts___
    public SoundManager soundManager;
    public SP_FreeLookController freeLookController;
    #endregion

    #region ___Type of ship___
    public ShipType type;
    #endregion

    #region  ___Ship area
    /// <summary>
    /// While true on the owning client, BlinkExitBorderGame runs the countdown that leads to border
    /// damage.
    /// </summary>
    public bool isExitGameArea;

    #endregion
    //___ToBeDeprecated___
    #region ___Variables for Colliders___
    [Header("Collider")]
    public List<GameObject> globalColliders;
    public GameObject turretSightCollider;
    #endregion

    #region ___Animator___
    [Space]
    public Animator anim;
    #endregion

    #region ___ToBeDeprecated___
    //ToBeDeprecated
    #region scriptShip
    public ShipGunManagement shipGunManagement;
    public AIEnterCockpit aIEnterCockpit;
    #endregion

    #region ___Variable is camera change___
    [HideInInspector]
    public bool resetTpsUi;
    #endregion



    /// <summary>
    /// Records that a HUNTER entered free look. On release, the ShipControlBehaviour weapons are
    /// disabled once and the flag is cleared.
    /// </summary>
    private bool resetAim; //reset aim check
    /// <summary>
    /// Set by InitStartIA so that Start leaves gravity off if the AI initialised first. If Start
    /// ran first, InitStartIA turns gravity off itself.
    /// </summary>
    private bool IaInit;
    [HideInInspector]
    public bool canSpawnIA;
    #endregion

    #region  ___Start of script & Layer___
    /// <summary>
    /// Switches the free-look camera and the camera brain together. A true value also makes Update
    /// run the free-look controller on an instance without authority.
    /// </summary>
    public void SetCameraPlace(bool _value)
    {
        isFreeLook = _value;
        freeLookCamera.SetActive(_value);
        camBrain.gameObject.SetActive(_value);
    }

    //change layer when enter
    public void PlayerEnterShip()
    {
        // Every transform under applyLayerOn, including applyLayerOn itself, moves to LocalShip.
        // globalColliders stay on Targetable in both enter and exit.
        foreach (Transform child in applyLayerOn.GetComponentsInChildren<Transform>())
        {
            child.gameObject.layer = LayerMask.NameToLayer("LocalShip");
        }

        shieldInt.gameObject.layer = LayerMask.NameToLayer("LocalShip");
        shieldExt.gameObject.layer = LayerMask.NameToLayer("LocalShip");

        foreach (GameObject col in globalColliders)
        {
            col.gameObject.layer = LayerMask.NameToLayer("Targetable");
        }

        if (GetComponent<TurretSpawner>() != null)
        {
            // Each spawned turret of this ship moves to LocalTurret, and its playerPlace object is
            // deactivated.
            foreach (uint turretId in GetComponent<TurretSpawner>().turretsId)
            {
                // A turret id not yet spawned on this client is skipped.
                if (NetworkClient.spawned.ContainsKey(turretId) && NetworkClient.spawned[turretId] != null)
                {
                    foreach (Transform part in NetworkClient.spawned[turretId].GetComponentsInChildren<Transform>())
                    {
                        part.gameObject.layer = LayerMask.NameToLayer("LocalTurret");
                    }

                    NetworkClient.spawned[turretId].GetComponent<TT_TurretSystem>().playerPlace.gameObject.SetActive(false);
                }
            }
        }

        if (turretSightCollider != null)
        {
            turretSightCollider.layer = LayerMask.NameToLayer("TurretAISight");
        }
    }

    //change layer when exit
    public void PlayerExitShip()
    {
        foreach (Transform child in applyLayerOn.GetComponentsInChildren<Transform>())
        {
            child.gameObject.layer = LayerMask.NameToLayer("RemoteShip");
        }

        shieldInt.gameObject.layer = LayerMask.NameToLayer("RemoteShip");
        shieldExt.gameObject.layer = LayerMask.NameToLayer("RemoteShip");

        foreach (GameObject col in globalColliders)
        {
            col.gameObject.layer = LayerMask.NameToLayer("Targetable");
        }

        if (GetComponent<TurretSpawner>() != null)
        {
            foreach (uint turretId in GetComponent<TurretSpawner>().turretsId)
            {
                if (NetworkClient.spawned.ContainsKey(turretId) && NetworkClient.spawned[turretId] != null)
                {
                    foreach (Transform part in NetworkClient.spawned[turretId].GetComponentsInChildren<Transform>())
                    {
                        part.gameObject.layer = LayerMask.NameToLayer("RemoteTurret");
                    }

                    NetworkClient.spawned[turretId].GetComponent<TT_TurretSystem>().playerPlace.gameObject.SetActive(true);
                    NetworkClient.spawned[turretId].GetComponent<TT_TurretSystem>().playerPlace.gameObject.layer = LayerMask.NameToLayer("Interactable");
                }
            }
        }

        if (turretSightCollider != null)
        {
            turretSightCollider.layer = LayerMask.NameToLayer("TurretAISight");
        }

        if (placeParent != null)
        {
            placeParent.gameObject.layer = LayerMask.NameToLayer("Interactable");
        }
    }

    //start the ship driven by the IA
    public void InitStartIA()
    {
        isOccupiedByPilot = true;
        GetComponent<Rigidbody>().useGravity = false;
        GetComponent<BaseShipIA>().team = team;
        GetComponent<BaseShipIA>().state = ShipIAState.reaching;
        GetComponent<BaseShipIA>().SetTarget();
        IaInit = true;
    }
    #endregion

    /// <summary>
    /// Runs on every instance. The SyncVar values set here only propagate when set on the server.
    /// The shield starts inactive, dissolving and hidden, and stays that way until
    /// SetUpShieldOnEnter is called.
    /// </summary>
    private void Start()
    {
        curDurability = settings.durabilityMax;
        rb = GetComponent<Rigidbody>();

        if (!IaInit)
        {
            rb.useGravity = true;
        }

        if (settings.hasShield)
        {
            curShield = settings.shieldMax;
            curShieldCooldown = settings.shieldCooldown;
            shieldActive = false;
            shieldIsDissolving = true;
            shieldInt.SetActive(false);
            shieldExt.SetActive(false);
        }
        else
        {
            shieldExt.SetActive(false);
            shieldInt.SetActive(false);
        }

        // Teams other than BLUE and RED keep the controller's existing colour.
        if (team == Team.BLUE)
        {
            shieldController._color = shieldBlueColor;
        }
        else if (team == Team.RED)
        {
            shieldController._color = shieldRedColor;
        }

        cameraShakeTrigger.SetActive(false);

    }


    /// <summary>
    /// Change of camera in tps and fps
    /// </summary>
    private void SetUi()
    {
        // For HUNTER in TPS, on the first frame after the switch (resetTpsUi false), this enables
        // all TPS images and text, including inactive ones. It copies each weapon's ammo and
        // reload state and each missile icon colour from the FPS weapons UI by index, so the FPS
        // lists must be at least as long as the TPS lists.
        if (type == ShipType.HUNTER)
        {
            localUiTps.GetComponentInChildren<SP_WeaponsUi>(true).isTps = tpsCamera.activeSelf;

            if (localUiTps.GetComponentInChildren<SP_WeaponsUi>(true).isTps)
            {
                if (!resetTpsUi)
                {
                    foreach (Image img in localUiTps.GetComponentsInChildren<Image>(true))
                    {
                        img.enabled = true;
                    }

                    foreach (TextMeshProUGUI txt in localUiTps.GetComponentsInChildren<TextMeshProUGUI>(true))
                    {
                        txt.enabled = true;
                    }

                    for (int i = 0; i < localUiTps.GetComponentInChildren<SP_WeaponsUi>(true).weaponUiList.Count; i++)
                    {
                        localUiTps.GetComponentInChildren<SP_WeaponsUi>(true).weaponUiList[i].currentAmmo = localUi.GetComponentInChildren<SP_WeaponsUi>().weaponUiList[i].currentAmmo;
                        localUiTps.GetComponentInChildren<SP_WeaponsUi>(true).weaponUiList[i].curReloadingTime = localUi.GetComponentInChildren<SP_WeaponsUi>().weaponUiList[i].curReloadingTime;
                        localUiTps.GetComponentInChildren<SP_WeaponsUi>(true).weaponUiList[i].ammoIsUpdated = localUi.GetComponentInChildren<SP_WeaponsUi>().weaponUiList[i].ammoIsUpdated;
                        localUiTps.GetComponentInChildren<SP_WeaponsUi>(true).weaponUiList[i].ammoTxt.text = localUi.GetComponentInChildren<SP_WeaponsUi>().weaponUiList[i].ammoTxt.text;
                        localUiTps.GetComponentInChildren<SP_WeaponsUi>(true).weaponUiList[i].color = localUi.GetComponentInChildren<SP_WeaponsUi>().weaponUiList[i].color;
                        localUiTps.GetComponentInChildren<SP_WeaponsUi>(true).weaponUiList[i].isReloading = localUi.GetComponentInChildren<SP_WeaponsUi>().weaponUiList[i].isReloading;
                        localUiTps.GetComponentInChildren<SP_WeaponsUi>(true).weaponUiList[i].progressReload.enabled = localUi.GetComponentInChildren<SP_WeaponsUi>().weaponUiList[i].progressReload.enabled;
                    }

                    for (int i = 0; i < localUiTps.GetComponentInChildren<SP_WeaponsUi>(true).missileIconList.Count; i++)
                    {
                        localUiTps.GetComponentInChildren<SP_WeaponsUi>(true).missileIconList[i].GetComponent<Image>().color = localUi.GetComponentInChildren<SP_WeaponsUi>().missileIconList[i].GetComponent<Image>().color;
                    }

                    resetTpsUi = true;
                }
            }
            else
            {
                // Without the true argument only active children are found, so graphics under
                // inactive objects keep their state.
                foreach (Image img in localUiTps.GetComponentsInChildren<Image>())
                {
                    img.enabled = false;
                }

                foreach (TextMeshProUGUI txt in localUiTps.GetComponentsInChildren<TextMeshProUGUI>())
                {
                    txt.enabled = false;
                }

                resetTpsUi = false;
            }
        }

        // The TPS UI root and the FPS frame are always shown opposite each other, following the
        // TPS camera's state.
        localUiTps.SetActive(tpsCamera.activeSelf);
        uiCadreFps.SetActive(!tpsCamera.activeSelf);
    }

    private void BlinkExitBorderGame()
    {

        // Trace from the in-area reset (count 10, image hidden). At 0.5 s the image shows and the
        // text reads 9. At 1.0 s it hides. The count reaches 0 at 9.5 s. At 10.5 s it becomes -1,
        // and from then on border damage is commanded on every 0.5 s tick.
        if (isExitGameArea)
        {
            curTimeBeforeDeath += Time.deltaTime;
            if (curTimeBeforeDeath > timeBeforDeath)
            {
                outBorderAreaImg.transform.parent.gameObject.SetActive(true);


                outBorderAreaImg.SetActive(!outBorderAreaImg.activeSelf);

                if (outBorderAreaImg.activeSelf)
                {
                    countBeforeDeath--;

                }

                if (countBeforeDeath < 0)
                {
                    CmdTakeBorderDamage();
                }
                else
                {
                    outBorderAreaText.text = countBeforeDeath.ToString();
                }

                // Resetting to zero instead of subtracting drops any overshoot from the frame, so
                // ticks can land slightly later than every 0.5 s.
                curTimeBeforeDeath = 0;

            }
        }
        else
        {
            curTimeBeforeDeath = 0;
            countBeforeDeath = 10;
            outBorderAreaImg.SetActive(false);
            outBorderAreaImg.transform.parent.gameObject.SetActive(false);
        }
    }

    // The owning client counts down; the server applies the out-of-bounds damage.
    [Command]
    void CmdTakeBorderDamage()
    {
        // 150 damage with the ship itself as damager goes straight to CmdTakeDamage. It bypasses
        // the team routing in TakeDamage but is still absorbed by an active shield and ignored in
        // god mode.
        CmdTakeDamage(150, Vector3.zero, gameObject);
    }

    private void Update()
    {
        // Death, OnLand and the shield animation run on every instance, whether it is the server,
        // the owner or a remote client.
        Death();
        OnLand();

        if (settings.hasShield)
        {
            UpdateShield();
        }

        if (hasAuthority)
        {
            SetFreeLook();
            if (!gamePaused)
            {
                freeLookController.FreeLookController();
            }
            // Sent every frame. The server relays its own canLand value to all clients as the
            // landing gear animator bool.
            CmdDeployLandingGear();
            BlinkExitBorderGame();

            if (Input.GetKeyDown(KeyCode.RightControl))
            {
                hideHUD = !hideHUD;
            }

            if (hideHUD)
            {
                uiCadreFps.SetActive(false);
                localUiTps.SetActive(false);
                
            }
            else
            {
                if (!localUi.activeSelf)
                {
                    localUi.SetActive(true);
                }

                SetUi();

                if (Input.GetKeyDown(KeyCode.F1))
                {
                    helpInput.SetActive(!helpInput.activeSelf);
                }
            }
        }


        // Passengers run the free-look controller here; the owning client has run it above.
        if (isFreeLook && !gamePaused && !hasAuthority)
        {
            freeLookController.FreeLookController();
        }

        //sound management ibn ship
        if (!isOccupiedByPilot)
        {
            if (!playExit)
            {
                soundManager.PlaySoundOneTime("PowerOff");
                soundManager.StopSound("AmbiantPower");
                playExit = true;
            }
            playEnter = false;
        }
        else
        {
            if (!playEnter)
            {
                soundManager.PlaySoundOneTime("PowerOn");
                soundManager.PlaySoundOneTime("StartHUD");
                playEnter = true;
            }
            playExit = false;

            if (!soundManager.isPlaying("PowerOn"))
            {
                soundManager.PlaySoundOneTime("AmbiantPower");
            }
        }
    }
    #region ___Landing Gear___
    [Space]
    [Header("___Ship Other Settings___")]
    [SyncVar]
    public bool canLand = true;

    [Command]
    //landing Gear handler
    void CmdDeployLandingGear()
    {
        RpcDeployLandingGear();
    }

    [ClientRpc]
    void RpcDeployLandingGear()
    {
        anim.SetBool("DeployLanding", canLand);
    }
    #endregion

    //enable free look cam
    private void SetFreeLook()
    {   isFreeLook = Input.GetKey(KeyCode.LeftAlt);
        if (isFreeLook)
        {
            if (type == ShipType.HUNTER && !resetAim)
            {
                ShipControlBehaviour controlBehaviour = GetComponent<ShipControlBehaviour>();
                resetAim = true;
            }
            if (persistantCanvas != null)
            {
                persistantCanvas.SetActive(false);
            }

            if (tpsCamera.activeSelf)
            {
                lastCam = tpsCamera;

                if (lastCam != null)
                {
                    tpsCamera.SetActive(false);
                }
            }
            else if (fpsCamera.activeSelf)
            {
                lastCam = fpsCamera;
                if (lastCam != null)
                {
                    fpsCamera.SetActive(false);
                }
            }

            freeLookCamera.SetActive(true);

            resetUi = false;
        }
        else
        {
            if (type == ShipType.HUNTER && resetAim)
            {
                ShipControlBehaviour controlBehaviour = GetComponent<ShipControlBehaviour>();
                for (int i = 0; i < controlBehaviour.weapons.Count; i++)
                {
                    controlBehaviour.weapons[i].enabled = false;
                }
                resetAim = false;
            }
            if (persistantCanvas != null)
            {
                persistantCanvas.SetActive(true);
            }


            if (!resetUi)
            {
                if (lastCam != null)
                {
                    lastCam.SetActive(true);
                }

                resetUi = true;
            }

            freeLookCamera.SetActive(false);
        }
    }


    /// <summary>
    ///Server ==> set shield dissolve server side
    /// </summary>
    /// <param name="value"></param>
    ///
    [Server]
    public void SetUpShieldOnEnter(bool value)
    {
        if (settings.hasShield)
        {
            shieldActive = false;
            shieldIsDissolving = !value;
            shieldInitialized = value;
            if (value)
            {
                shieldInt.gameObject.SetActive(true);
                shieldExt.gameObject.SetActive(true);
            }
        }
    }
    ///<summary>
    ///Server  ==> set Strength of shield server side
    ///</summary>
    [Server]
    private void CmdSetShieldDurability()
    {
        curShield = settings.shieldMax;
    }

    /// <summary>
    /// Shield handler update
    /// if shield are dissolving, set dissolve value more than 1 on update
    /// else is shield setup at 0 and is cooldown you handle cooldown on update 
    /// </summary>
    private void UpdateShield()
    {
        // dissolveValue runs from 0 (formed) to 1 (gone). Dissolving raises it by 1 per second,
        // then hides the shield objects. Rebuilding lowers it to 0 and then activates the shield,
        // so each phase takes about 1 s.
        if (shieldIsDissolving)
        {
            if (shieldController.dissolveValue < 1)
            {
                shieldController.dissolveValue += Time.deltaTime;
            }
            else
            {
                if (shieldController.dissolveValue >= 1.0f)
                {
                    shieldInt.gameObject.SetActive(false);
                    shieldExt.gameObject.SetActive(false);
                }
            }

            if (shieldController.visibilyValue < 1)
            {
                // Visibility rises at 2 per second while dissolving and falls at 0.7 per second
                // while initialised and not dissolving, so dropping from 1 to 0 takes about 1.43
                // s.
                shieldController.visibilyValue += Time.deltaTime * 2;
            }
        }
        //not  dissolving and not active
        else if (!shieldIsDissolving && !shieldActive)
        {
            if (shieldController.dissolveValue > 0)
            {
                shieldInt.gameObject.SetActive(true);
                shieldExt.gameObject.SetActive(true);
                shieldController.dissolveValue -= Time.deltaTime;
            }
            else if (shieldController.dissolveValue <= 0)
            {
                curShieldCooldown = settings.shieldCooldown;
                if (isServer)
                {
                    CmdSetShieldDurability(); //server side
                }
                // shieldActive is also set locally on clients here, while only the server refills
                // curShield.
                shieldActive = true;
                soundManager.PlaySoundOneTime("ShieldOn");
            }
        }

        if (shieldController.visibilyValue >= 0 && shieldInitialized && !shieldIsDissolving)
        {
            shieldController.visibilyValue -= Time.deltaTime * 0.7f;
        }
        //cooldown
        if (shieldInitialized && !shieldActive)
        {
            curShieldCooldown -= Time.deltaTime;

            if (curShieldCooldown <= 0)
            {
                shieldIsDissolving = false; //send server side
            }
        }
    }
    /// <summary>
    /// Handler of landings
    /// </summary>
    private void OnLand()
    {
        if (canLand)
        {
            landFactor = 0.3f;
        }
        else
        {
            landFactor = 1.0f;
        }

    }

    //settarget for turret if the player look on him 

    public void SetForwardTarget()
    {

        // Casts from the brain camera forward for up to 5000 units against the gun's targetable
        // mask. It accepts only a root tagged Ship that implements ITargetable, belongs to another
        // team and is piloted, then sends the SetTarget command.
        if (shipGunManagement != null)
        {
            RaycastHit hit;
            Camera camHit = camBrain.GetComponent<Camera>();

            if (Physics.Raycast(camHit.transform.position, camHit.transform.forward, out hit, 5000, shipGunManagement.layerMaskTargetable))
            {
                if (hit.collider != null && hit.collider.transform.root.GetComponent<ITargetable>() != null && hit.collider.transform.root.tag == "Ship" && hit.collider.transform.root.GetComponent<SP_ShipSystem>().team != team && hit.collider.transform.root.GetComponent<SP_ShipSystem>().isOccupiedByPilot)
                {
                    SetTarget(hit.collider.transform.root.gameObject);                
                }
            }
        }
    }

    #region ___Damage Ship Handler___

    /// <summary>
    /// command to client-server side set the target of ship gun
    /// </summary>
    /// <param name="targeter"></param>
    [Command]
    public void SetTarget(GameObject targeter)
    {
        if (shipGunManagement != null)
        {
            shipGunManagement.target = targeter;
        }
    }
    /// <summary>
    ///Get if player is in strategyMode
    /// </summary>
    private bool isGod()
    {
        if (currentPilot == null)
        {
            return false;
        }
        if (currentPilot.GetComponent<GroundPlayerSystem>() == null)
        {
            return false;
        }

        return currentPilot.GetComponent<GroundPlayerSystem>().GetGodMode();
    }




    /// <summary>
    /// Death initializer: despawn the ship, enable particule and exploit scripts
    /// </summary>
    private void Death()
    {

        // Disables both component lists, stops all fire input and any dolly cart, and blackens
        // every child mesh material.
        if (IsDestroy && !hasExploded)
        {
            foreach (Behaviour item in PlayerComponentList)
            {
                item.enabled = false;
            }
            foreach (Behaviour item in IAComponentList)
            {
                item.enabled = false;
            }
            if (shipGunManagement != null)
            {
                shipGunManagement.fireInput = false;
            }
            if (TryGetComponent<CinemachineDollyCart>(out CinemachineDollyCart cart))
            {
                cart.enabled = false;
            }

            GetComponent<ShipControlBehaviour>().fireInput = false;

            // Random.Range with ints returns 0 to 99, so values 16 to 99 (84%) play the normal
            // explosion and 0 to 15 (16%) play the shockwave. The chosen effect is detached from
            // the ship and destroyed after 5 s.
            if (UnityEngine.Random.Range(0, 100) > 15)
            {
                PS_Explosion.GetComponentInChildren<ParticleSystem>().Play();
                PS_Explosion.transform.SetParent(null);
                Destroy(PS_Explosion, 5);
            }
            else
            {
                PS_ExplosionShockwave.GetComponentInChildren<ParticleSystem>().Play();
                PS_ExplosionShockwave.transform.SetParent(null);
                Destroy(PS_ExplosionShockwave, 5);
            }


            foreach (MeshRenderer item in GetComponentsInChildren<MeshRenderer>())
            {
                item.material.color = Color.black;
            }
            cameraShakeTrigger.SetActive(true);

            cameraShakeTrigger.transform.SetParent(null);


            // Only the server plays the explosion sound, unregisters the ship from
            // ShipEntityManager and destroys the object after 3 s.
            if (isServer)
            {
                soundManager.PlaySoundOneTime("ShipExplosion");
                ShipEntityManager.Instance.UnRegister(this);
                Destroy(gameObject, 3);
            }

            hasExploded = true;
            if (hasAuthority)
            {
                localUi.SetActive(false);
                localUiTps.SetActive(false);
            }

            // Runs on every instance that executes Death, not only on the server.
            ClientGameManager.instance.DecreaseTeamPoint(1, team);
        }
    }

    /// <summary>
    /// Server side take damage handler
    /// </summary>
    /// <param name="value"></param>
    [Server]
    public void CmdTakeDamage(float value, Vector3 hitPos, GameObject dammager)
    {
        if (isGod())
        {
            return;
        }

        if (!isDestroy)
        {

            if (shieldActive) //shield is active
            {
                if (curShield > 0)
                {
                    curShield -= value;

                    if (curShield <= 0)
                    {
                        curDurability -= value;
                        if (curDurability <= 0)
                        {
                            isDestroy = true;
                        }

                        shieldIsDissolving = true; //enable shield breaking
                        shieldActive = false; //server side
                        soundManager.PlaySoundOneTime("ShieldOff");
                    }

                }
                HitShield(hitPos, value);
            }
            else if (!shieldActive)//shield not enabled
            {
                curDurability -= value;

                if (curDurability <= 0)
                {
                    isDestroy = true;
                }
            }
            // The damager is recorded only while the ship is not yet destroyed.
            if (dammager != null)
            {
                lastDamager = dammager;
            }
        }
    }

    [Server]
    public void CmdFakeTakeDamage (float value, Vector3 hitPos)
    {
        if (!isDestroy)
        {
            

            if (shieldActive) //shield is active
            {
                HitShield(hitPos, value);
            }
        }
    }

    /// <summary>
    /// hit shield handler, is the size of the shield Hit cannot be bigger than the shield
    /// </summary>
    /// <param name="hitPos"></param>
    /// 

    [ClientRpc]
    private void HitShield(Vector3 hitPos, float damage)
    {
        // The hit size scales as damage / 30, so 150 gives 5 and 15 gives 0.5. Zero damage is
        // replaced by 0.1 so the hit still shows.
        float clampDamage = damage / 30;

        if (clampDamage == 0)
        {
            clampDamage = 0.1f;
        }

        shieldController.AddHit(hitPos, clampDamage, clampDamage);
    }

    /// <summary>
    /// The attacker is passed to the pilot's network player, and lastDamager is updated, only while
    /// a pilot is present.
    /// </summary>
    private void SetAttacker(GameObject _damager)
    {
        if (currentPilot != null)
        {
            if (currentPilot.GetComponent<GroundPlayerSystem>() != null)
            {
                currentPilot.GetComponent<GroundPlayerSystem>().networkPlayer.SetAttacker(_damager);
            }
            if (_damager != null)
            {
                lastDamager = _damager;
            }
        }
    }

    /// <summary>
    /// At hit command to client to client enable hitmarker
    /// </summary>
    [ClientRpc]
    private void ClientHitMarker(GameObject _damager, string _mode)
    {
        // Runs on every client and sets hasHit on the damager's local UI feedback component. Mode
        // strings other than Ship and Turret are ignored.
        switch (_mode)
        {
            case "Ship":
                _damager.GetComponent<SP_ShipSystem>().localUi.GetComponentInChildren<SP_DammageFeedBack>(true).hasHit = true;
                break;


            case "Turret":
                _damager.GetComponent<TT_TurretSystem>().localUi.GetComponentInChildren<SP_DammageFeedBack>(true).hasHit = true;
                break;
        }
    }

    #endregion

    #region ___ITargetable handler___
    //When IDammageable take damage send values and player who is dammager
    void IDamageable.TakeDamage(float _damage, Vector3 hitPos, GameObject _damager)
    {
        // Acts only on the server and routes by the damager's tag. A same-team GroundPlayer, Ship
        // or linked Turret gets the fake hit. An enemy ground player deals 75% damage (40 becomes
        // 30) with no hit marker. Enemy ships and turrets deal full damage and show a hit marker,
        // and an unlinked turret always counts as hostile.
        if (isServer)
        {
            if (isServer)
            {
                if (NetworkServer.active)
                {
                    if (_damager.tag == "GroundPlayer")
                    {
                        if (_damager.GetComponent<GroundPlayerSystem>().groundPlayerTeam == team)
                        {
                            CmdFakeTakeDamage(_damage, hitPos);
                        }
                        else
                        {
                            SetAttacker(_damager);
                            CmdTakeDamage(_damage * 0.75f, hitPos, _damager);
                        }
                    }
                    else if (_damager.tag == "Ship")
                    {
                        if (_damager.GetComponent<SP_ShipSystem>().team == team)
                        {
                            CmdFakeTakeDamage(_damage, hitPos);
                        }
                        else
                        {
                            SetAttacker(_damager);
                            CmdTakeDamage(_damage, hitPos, _damager);
                            ClientHitMarker(_damager, "Ship");
                        }
                    }

                    else if (_damager.tag == "Turret")
                    {
                        if (_damager.GetComponent<TT_TurretSystem>().link != null)
                        {
                            if (_damager.GetComponent<TT_TurretSystem>().link.GetComponent<SP_ShipSystem>().team == team)
                            {
                                CmdFakeTakeDamage(_damage, hitPos);
                            }
                            else
                            {
                                SetAttacker(_damager);
                                CmdTakeDamage(_damage, hitPos, _damager);
                                ClientHitMarker(_damager, "Turret");

                            }
                        }
                        else
                        {
                            SetAttacker(_damager);
                            CmdTakeDamage(_damage, hitPos, _damager);
                            ClientHitMarker(_damager, "Turret");

                        }
                    }

                    else
                    {
                        SetAttacker(_damager);
                        CmdTakeDamage(_damage, hitPos, _damager);
                    }
                }
            }
        }
    }

    #endregion

    #region ___Controls var if player Pause the game___
    /// <summary>
    /// A true argument clears gamePaused and, when a pilot is present, enables PlayerInput. A false
    /// argument sets gamePaused and disables it.
    /// </summary>
    public void SetController(bool _isPause)
    {
        gamePaused = !_isPause;
        if (currentPilot != null)
        {
            GetComponent<PlayerInput>().enabled = _isPause;
        }
    }
    #endregion

    #region ___Get Private Values OF Ship___
    //get Teammate setup to mirror sync var when local by the code itself
    public Team GetTeam()
    {
        return team;
    }

    //get curDurability of this object
    public float GetLife()
    {
        return curDurability;
    }
    #endregion
}
