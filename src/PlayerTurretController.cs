/*
 * Turns gamepad or mouse input into turret aim for the gunner who has authority. Input callbacks
 * update a shared viewVector and the fire flag on the TT_TurretSystem in the turret field. Each
 * Update then passes viewVector to the turret's body rotation and separately swings the weapon
 * toward whatever lies under the screen crosshair. Start must run first: it caches the system and
 * settings, detects a turret mounted upside down relative to its link, and seeds viewVector.
 */
using UnityEngine;
using Mirror;
using UnityEngine.InputSystem;

public class PlayerTurretController : NetworkBehaviour
{

    // =>> Turret Mouvement <<=

    private TurretControlSettings settings;
    /// <summary>
    /// Scales stick deflection into degrees per call: a full stick at 0.02 s per frame turns the
    /// view 0.2 degrees.
    /// </summary>
    float rotationSpeed = 10;


    public float maxViewDst = 500;


    // =>> Turret Health <<=


    [HideInInspector] public TT_TurretSystem system;


    // =>> Controller value <<=

    [HideInInspector] public bool canFire;
    private bool isUpsideDown = false;
    [Header("Controller value Sam")]
    [SerializeField] private TT_TurretSystem turret;
    [SerializeField] private GameObject Crosshair;
    /// <summary>
    /// Aim direction, with a length of maxViewDst after Start; rotations keep that length, though
    /// flattening onto the base plane can shorten it.
    /// </summary>
    public Vector3 viewVector;

    [SerializeField] private LayerMask AimLayerMask;


    // =>> Start & Update <<=
    #region Controller Input 

    public void onFire(InputAction.CallbackContext context)
    {
            if (context.started) // When press l-Trigger
            {
                turret.fireInput = true;
            }
            else if (context.canceled) // When release l-Trigger
            {
                turret.fireInput = false;
            }
    }

    public void onTarget(InputAction.CallbackContext context)
    {
        if (!hasAuthority) { return; }
        if(context.performed && GetComponent<TT_TurretSystem>().localUi != null)
        {
            GetComponent<TT_TurretSystem>().SetForwardTarget();
            GetComponent<TT_TurretSystem>().localUi.GetComponentInChildren<SP_ChangeTarget>().SetTextMesh();
           
        }
    }


    public void XYRotation(InputAction.CallbackContext context)
    {
        Vector2 XYPos = context.ReadValue<Vector2>();
        Vector3 previousVector = viewVector;

        // On a mount flipped relative to its link, both axes are reversed so stick directions
        // still match what the realigned cameras show.
        if (isUpsideDown)
        {
            viewVector = Quaternion.AngleAxis(-XYPos.x * rotationSpeed * Time.deltaTime, turret.Referential.up) * viewVector;
            viewVector = Quaternion.AngleAxis(XYPos.y * rotationSpeed * Time.deltaTime, turret.GetYRotationPoint.right) * viewVector;
        }
        else
        {
            viewVector = Quaternion.AngleAxis(XYPos.x * rotationSpeed * Time.deltaTime, turret.Referential.up) * viewVector;
            viewVector = Quaternion.AngleAxis(-XYPos.y * rotationSpeed * Time.deltaTime, turret.GetYRotationPoint.right) * viewVector;
        }


        // Aim below the base plane is flattened onto that plane, keeping the view out of the mount.
        if (Vector3.Dot(viewVector, turret.Referential.up) < 0)
        {
            viewVector = Vector3.ProjectOnPlane(viewVector, turret.Referential.up);
        }
        // A step that leaves the view nearly perpendicular to, or behind, the pitch pivot's
        // forward is discarded whole, restoring the vector from before this call.
        if(Vector3.Dot(viewVector, turret.GetYRotationPoint.forward) < 0.1f)
        {
            viewVector = previousVector;
        }
    }


    public void onExit(InputAction.CallbackContext context)
    {
        if (turret.NetworkcurrentGunner != null)
        {
            turret.NetworkcurrentGunner.GetComponent<PlayerInteractShip>().OnExit(context);
        }
    }

    #endregion


    private void RotateWeaponToCrosshair()
    {
        // The crosshair's transform position is taken as a screen point; with no hit in
        // AimLayerMask the weapon aims at the ray's point maxViewDst away.
        Ray ray = Camera.main.ScreenPointToRay(Crosshair.transform.position);
        Vector3 viewEnd = ray.origin + ray.direction * maxViewDst;

        Vector3 offsetFromTurret = viewEnd - turret.Referential.position;

        if (Physics.Raycast(ray, out RaycastHit hit, maxViewDst, AimLayerMask))
        {
            offsetFromTurret = hit.point - turret.Referential.position;
        }

        turret.RotateWeaponOnly(offsetFromTurret);
    }

    void Start()
    {
        system = GetComponent<TT_TurretSystem>();
        settings = system.settings;
        turret.NetworkcanExit = true;
        if(system.Networklink != null && system.Networklink.transform.up != transform.up)
        {
            isUpsideDown = true;
            // Aligning a camera's up changes its forward, so the forward read beforehand is
            // written back; both cameras get the FPS camera's forward.
            Vector3 tmp = turret.fpsCamera.transform.forward;
            turret.fpsCamera.transform.up = system.Networklink.transform.up;
            turret.fpsCamera.transform.forward = tmp;
            turret.tpsCamera.transform.up = system.Networklink.transform.up;
            turret.tpsCamera.transform.forward = tmp;
        }
        viewVector = transform.forward * maxViewDst;
    }
    void Update()
    {
        if (!hasAuthority) { return; }

        if (turret.isOccupiedByGunner)
        {

            // Firing is blocked while the ship at the root of the link reports canLand; an
            // unlinked turret can always fire.
            if(system.Networklink != null)
            { 
                if(system.Networklink.transform.root.GetComponent<SP_ShipSystem>().canLand)
                { canFire = false; }
                else { canFire = true; }
            }
            else { canFire = true; }

            turret.Rotate(viewVector);

            RotateWeaponToCrosshair();

        }

    }

}
