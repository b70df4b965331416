/*
 * Turns a player's input into ship motion and aim; the callbacks and Update act only where this
 * object has authority. The input callbacks only record intent: they switch ShipControlBehaviour's
 * engines on or off, accumulate roll and a screen-space cursor offset, and pick weapons or
 * actions. Each frame, Update sums a local-space acceleration from the active engines' ramped
 * values, drains or refills boost, drives thruster sounds and hands force and torque to
 * ShipControlBehaviour. It then turns the cursor offset into pitch and yaw through two clamped
 * crosshairs. For HUNTER ships it also aims every weapon, at the crosshairs or, in free look,
 * along the ship's forward axis.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using Mirror;

public class PlayerShipController : NetworkBehaviour
{
    [SerializeField] private SP_ShipSystem SP_Systeme = null;

    [SerializeField] private ShipGunManagement shipGunManagement = null;

    [Space]
    public ShipControlBehaviour SCB = null;

    [SerializeField] private Camera mainCam = null;
    [SerializeField] private Transform weaponCrossHair = null;
    [SerializeField] private Transform mainCrossHair = null;
    [SerializeField] private Transform directionCrossHair = null;
    [SerializeField] private Transform gimbalCircle = null;

    [SerializeField] AnimationCurve mouseControl;
    /// <summary>
    /// Both values are fractions of Screen.width: they give the clamp radii of the direction
    /// crosshair and the weapon crosshair, and their difference normalises the curve input.
    /// </summary>
    [SerializeField, Range(0, 0.5f)] float maxDistDirection;
    [SerializeField, Range(0, 0.5f)] float maxDistWeapon;

    /// <summary>
    /// This is the local angular acceleration request: x (pitch) and y (yaw) come from UpdateMouse
    /// and z (roll) from onRoll. AddTorqueForce clamps each axis.
    /// </summary>
    public Vector3 rotAcceleration = Vector3.zero;
    public Vector3 cursorPosition = Vector3.zero;

    public Vector3 weaponDir = Vector3.zero;

    [Space]
    public float boostAmount = 2.0f;
    public bool isBoosting = false;
    [HideInInspector] public float curBoost = 2.0f;
    [HideInInspector] public bool reloadBoost = false;

    #region Controles
    public void onRoll(InputAction.CallbackContext context)
    {
        if (!hasAuthority) { return; }

        float contextValue = context.ReadValue<float>();

        // Each nonzero callback adds another maxRollForce, so z can grow past the limit until
        // AddTorqueForce clamps it. Negative input gives +Z roll and positive input gives -Z. Zero
        // clears only roll.
        if (contextValue < 0) { rotAcceleration += Vector3.forward * SCB.sets.maxRollForce; }
        else if (contextValue > 0) { rotAcceleration += -Vector3.forward * SCB.sets.maxRollForce; }
        else { rotAcceleration = new Vector3(rotAcceleration.x, rotAcceleration.y, 0); }
    }

    public void onPitchYaw(InputAction.CallbackContext context)
    {
        if (!hasAuthority) { return; }

        Vector2 contextVector = context.ReadValue<Vector2>();
        // The mouse delta grows the cursor offset from the main crosshair, and UpdateMouse later
        // turns that offset into pitch and yaw.
        cursorPosition += new Vector3(contextVector.x, contextVector.y, 0); //au lieux d'appel les touches X et Y pour le pitch et yaw on utilise une crosshair
    }

    public void onStraf(InputAction.CallbackContext context)
    {
        if (!hasAuthority) { return; }

        float contextValue = context.ReadValue<float>();

        // Only a zero value switches the side engines off, stopping whichever one is running.
        if (contextValue < 0) { SCB.left.Activate(); }
        else if (contextValue > 0) { SCB.right.Activate(); }
        else
        {
            if (SCB.left.isActive) { SCB.left.Desactivate(); }
            if (SCB.right.isActive) { SCB.right.Desactivate(); }
        }
    }

    public void onFire(InputAction.CallbackContext context)
    {
        if (!hasAuthority) { return; }

        // performed is false for started or canceled callbacks, so only the performed phase sets
        // the flag. ShipControlBehaviour passes it to ShipGunManagement in FixedUpdate.
        GetComponent<ShipControlBehaviour>().fireInput = context.performed;
    }

    public void onDecoy(InputAction.CallbackContext context)
    {
        if (!hasAuthority) { return; }

        if (context.performed)
        {
            if (GetComponent<ShipDecoy>() != null) { GetComponent<ShipDecoy>().LauncheDecoy(); }
        }
           
    }

    public void onChangeTarget(InputAction.CallbackContext context)
    {
        if (!hasAuthority) { return; }

        if (context.performed)
        {
            if(SP_Systeme.localUi != null)
            {
                SP_Systeme.SetForwardTarget();
                // The target changes before the text refreshes, so the UI shows the new target.
                SP_Systeme.localUi.GetComponentInChildren<SP_ChangeTarget>().SetTextMesh();
            }
        }
    }

    public void onWeaponRepeater(InputAction.CallbackContext context)
    {
        if (!hasAuthority) { return; }

        // A weapon switch needs a HUNTER ship, the performed phase and an assigned
        // shipGunManagement. The other four weapon handlers repeat this with a different GunType.
        if (SP_Systeme.type == SP_ShipSystem.ShipType.HUNTER)
        {
            if (context.performed)
            {
                if (shipGunManagement != null)
                {
                    shipGunManagement.SetWeapon(ShipWeapons.GunType.Repeater);
                }
            }
        }
    }

    public void onWeaponGatling(InputAction.CallbackContext context)
    {
        if (!hasAuthority) { return; }

        if (SP_Systeme.type == SP_ShipSystem.ShipType.HUNTER)
        {
            if (context.performed)
            {
                if (shipGunManagement != null)
                {
                    shipGunManagement.SetWeapon(ShipWeapons.GunType.Gatling);
                }
            }
        }
    }

    public void onWeaponCanon(InputAction.CallbackContext context)
    {
        if (!hasAuthority) { return; }

        if (SP_Systeme.type == SP_ShipSystem.ShipType.HUNTER)
        {
            if (context.performed)
            {
                if (shipGunManagement != null)
                {
                    shipGunManagement.SetWeapon(ShipWeapons.GunType.Canon);
                }
            }
        }
    }

    public void onWeaponMissile(InputAction.CallbackContext context)
    {
        if (!hasAuthority) { return; }

        if (SP_Systeme.type == SP_ShipSystem.ShipType.HUNTER)
        {
            if (context.performed)
            {
                if (shipGunManagement != null)
                {
                    shipGunManagement.SetWeapon(ShipWeapons.GunType.Missile);
                }
            }
        }
    }

    public void onWeaponLaser(InputAction.CallbackContext context)
    {
        if (!hasAuthority) { return; }

        if (SP_Systeme.type == SP_ShipSystem.ShipType.HUNTER)
        {
            if (context.performed)
            {
                if (shipGunManagement != null)
                {
                    shipGunManagement.SetWeapon(ShipWeapons.GunType.Laser);
                }
            }
        }
    }
    
    public void onUpDown(InputAction.CallbackContext context)
    {
        if (!hasAuthority) { return; }

        float contextValue = context.ReadValue<float>();

        // Negative input runs the up engine, which Update turns into a push along local -Y, and
        // positive input runs down (+Y). Zero stops both.
        if (contextValue < 0) { SCB.up.Activate(); }
        else if (contextValue > 0) { SCB.down.Activate(); }
        else
        {
            if (SCB.up.isActive) { SCB.up.Desactivate(); }
            if (SCB.down.isActive) { SCB.down.Desactivate(); }
        }
    }

    public void onThrust(InputAction.CallbackContext context)
    {
        if (!hasAuthority) { return; }

        float contextValue = context.ReadValue<float>();

        // Negative input runs the front engine, giving a reverse -Z push, and positive input runs
        // thruster, giving +Z. Zero stops both.
        if (contextValue < 0) { SCB.front.Activate(); }
        else if (contextValue > 0) { SCB.thruster.Activate(); }
        else
        {
            if (SCB.front.isActive) { SCB.front.Desactivate(); }
            if (SCB.thruster.isActive) { SCB.thruster.Desactivate(); }
        }
    }

    public void onExit(InputAction.CallbackContext context)
    {
        if (!hasAuthority) { return; }

        // With no current pilot, exit does nothing.
        if (context.performed) { if (SP_Systeme.NetworkcurrentPilot != null) { SP_Systeme.NetworkcurrentPilot.GetComponent<PlayerInteractShip>().OnExit(context); } }
    }
    #endregion

    void Start()
    {
        // Crosshair positions are screen pixels, as the later ScreenPointToRay and
        // ScreenToWorldPoint calls read them. The cursor offset starts at zero from the screen
        // centre.
        mainCrossHair.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        cursorPosition = Vector3.zero;
        gimbalCircle.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
    }

    public override void OnStartAuthority()
    {
        Cursor.lockState = CursorLockMode.Locked;
    }

    void UpdateMouse()
    {
        Vector3 mainCrosshairV3 = new Vector3(mainCrossHair.position.x, mainCrossHair.position.y);

        #region Crosshair
        Vector2 v2CursorPos = new Vector2(cursorPosition.x, cursorPosition.y);
        // calcul du vecteur unitaire
        float mag = v2CursorPos.magnitude;
        // clamp du vecteur
        if (mag > 0)
        {
            // The offset is clamped to Screen.width * maxDistDirection pixels and written back, so
            // mouse movement past that edge is lost.
            Vector3 dir = v2CursorPos / mag;

            float maxMag = Screen.width * maxDistDirection;
            mag = Mathf.Clamp(mag, 0, maxMag);

            cursorPosition = dir * mag;
            cursorPosition = new Vector3(cursorPosition.x, cursorPosition.y);

            // set la position de vision  
            directionCrossHair.position = mainCrosshairV3 + cursorPosition;
            directionCrossHair.position = new Vector3(directionCrossHair.position.x, directionCrossHair.position.y);

            //position de la petite crosshair   

            mag = v2CursorPos.magnitude;

            // v2CursorPos still holds the unclamped offset, so the weapon crosshair keeps the same
            // direction but is clamped to the maxDistWeapon radius.
            dir = v2CursorPos / mag;

            maxMag = Screen.width * maxDistWeapon;

            mag = Mathf.Clamp(mag, 0, maxMag);

            Vector3 weaponMag = mainCrosshairV3 + dir * mag;
            weaponMag = new Vector3(weaponMag.x, weaponMag.y);

            weaponCrossHair.position = weaponMag;

            #region Ship Rotation
            Vector3 direction = directionCrossHair.position - weaponCrossHair.position;

            // Example: Screen.width 1920 with radii 0.25 and 0.1 gives 480 px and 192 px, so dist
            // is 288. A cursor offset of (300,0) puts the crosshairs at +300 and +192, the gap is
            // 108, and yaw = mouseControl(0.375) * maxYawForce. Per axis the ratio never exceeds
            // 1, and it stays finite only while maxDistDirection exceeds maxDistWeapon.
            float dist = Screen.width * (maxDistDirection - maxDistWeapon);

            float pitch = -mouseControl.Evaluate(Mathf.Abs(direction.y) / dist) * SCB.sets.maxPitchForce;
            // Pitch takes the opposite sign of the vertical gap, while yaw keeps the sign of the
            // horizontal gap.
            if (direction.y < 0) { pitch = -pitch; }

            float yaw = mouseControl.Evaluate(Mathf.Abs(direction.x) / dist) * SCB.sets.maxYawForce;
            if (direction.x < 0) { yaw = -yaw; }

            rotAcceleration = new Vector3(pitch, yaw, rotAcceleration.z);
            #endregion
        }
        #endregion

        // The offset is pulled toward the weapon crosshair at twice its own length per second.
        // Once the mouse stops, the gap that drives pitch and yaw shrinks. Inside the weapon
        // radius the two offsets already match, so nothing moves.
        cursorPosition = Vector3.MoveTowards(cursorPosition, weaponCrossHair.position - mainCrosshairV3, cursorPosition.magnitude * 2 * Time.deltaTime);
    }

    private void RotateWeaponToCrosshair()
    {
        foreach (var weapon in SCB.weapons)
        {

            Ray ray = Camera.main.ScreenPointToRay(weaponCrossHair.position);

            // The default aim point lies maxViewDst along the crosshair's camera ray. A hit on
            // AimLayerMask within that range replaces it, so the guns converge on the surface
            // under the crosshair.
            Vector3 dir = ray.origin + ray.direction * weapon.maxViewDst - weapon.Referential.position;

            if (Physics.Raycast(ray, out RaycastHit hit, weapon.maxViewDst, weapon.AimLayerMask))
            {
                dir = (hit.point - weapon.Referential.position);
            }

            weapon.RotateWeaponOnly(dir);
        }
    }

    #region UpdateThrust
    private void Update()
    {
        if (!hasAuthority) { return; }

        Vector3 accel = Vector3.zero;

        float thrusterVolume = 0.4f;

        if (SCB.thruster.IsActive)
        {
            SP_Systeme.soundManager.PlaySoundOneTime("ThrusterForward");
            SP_Systeme.soundManager.IncreaseSound("ThrusterForward", SCB.thruster.Evaluate * 3, thrusterVolume);
            SP_Systeme.soundManager.IncreasePitch("ThrusterForward", SCB.thruster.Evaluate * 3, 2);

            // Boosting gives maxZAxisPropForce * 1.5 * Evaluate * 2, three times the normal
            // forward push.
            if (Input.GetKey(KeyCode.LeftShift) && !reloadBoost)
            {
                isBoosting = true;
                accel += Vector3.forward * (SCB.sets.maxZAxisPropForce * 1.5f) * (SCB.thruster.Evaluate * 2) * GetComponent<SP_ShipSystem>().landFactor;
            }
            else
            {
                isBoosting = false;
                accel += Vector3.forward * SCB.sets.maxZAxisPropForce * SCB.thruster.Evaluate * GetComponent<SP_ShipSystem>().landFactor;
            }

        }
        else
        {
            isBoosting = false;
            SP_Systeme.soundManager.DecreaseSound("ThrusterForward", 0.3f, 0);
            SP_Systeme.soundManager.DecreasePitch("ThrusterForward", 0.5f, 0);
        }

        #region Boost
        // Boost drains at 0.5 per second while in use and refills at 0.8 per second below
        // boostAmount. When it empties, reloadBoost blocks boosting until a third has refilled.
        // With boostAmount 2, a full bar lasts 4 s, and boost returns about 0.83 s after it runs
        // out.
        if (isBoosting)
        {
            curBoost -= 0.5f * Time.deltaTime;
            if (curBoost <= 0)
            {
                reloadBoost = true;
            }
        }
        else
        {
            if (curBoost < boostAmount)
            {
                curBoost += 0.8f * Time.deltaTime;
            }
            if (reloadBoost)
            {
                if(curBoost >= boostAmount / 3)
                {
                    reloadBoost = false;
                }
            }
        }
        #endregion

        // front, up and down reuse the ThrusterForward clip. This fade runs only when neither
        // front nor thruster is active.
        if (SCB.front.IsActive )
        {
            SP_Systeme.soundManager.PlaySoundOneTime("ThrusterForward");
            SP_Systeme.soundManager.IncreaseSound("ThrusterForward", SCB.front.Evaluate * 3, thrusterVolume);
            SP_Systeme.soundManager.IncreasePitch("ThrusterForward", SCB.front.Evaluate * 3, 1);

            accel += -Vector3.forward * SCB.sets.maxZAxisInvertPropForce * SCB.front.Evaluate * GetComponent<SP_ShipSystem>().landFactor;
        }
        else if (!SCB.thruster.IsActive)
        {
            SP_Systeme.soundManager.DecreaseSound("ThrusterForward", 0.3f, 0);
            SP_Systeme.soundManager.DecreasePitch("ThrusterForward", 0.5f, 0);
        }


        if (SCB.left.IsActive)
        {
            SP_Systeme.soundManager.PlaySoundOneTime("ThrusterLeft");
            SP_Systeme.soundManager.IncreaseSound("ThrusterLeft", SCB.left.Evaluate * 3, thrusterVolume/2);
            SP_Systeme.soundManager.IncreasePitch("ThrusterLeft", SCB.left.Evaluate * 3, 2);

            accel += -Vector3.right * SCB.sets.maxXAxisPropForce * SCB.left.Evaluate * GetComponent<SP_ShipSystem>().landFactor;
        }
        else
        {
            SP_Systeme.soundManager.DecreaseSound("ThrusterLeft", 0.3f, 0);
            SP_Systeme.soundManager.DecreasePitch("ThrusterLeft", 0.5f, 0);
        }
        
        if (SCB.right.IsActive)
        {
            SP_Systeme.soundManager.PlaySoundOneTime("ThrusterRight");
            SP_Systeme.soundManager.IncreaseSound("ThrusterRight", SCB.right.Evaluate * 3, thrusterVolume/2);
            SP_Systeme.soundManager.IncreasePitch("ThrusterRight", SCB.right.Evaluate * 3, 2);
            accel += Vector3.right * SCB.sets.maxXAxisPropForce * SCB.right.Evaluate * GetComponent<SP_ShipSystem>().landFactor; 
        }
        else
        {
            SP_Systeme.soundManager.DecreaseSound("ThrusterRight", 0.3f, 0);
            SP_Systeme.soundManager.DecreasePitch("ThrusterRight", 0.5f, 0);
        }


        if (SCB.up.IsActive)  { accel += -Vector3.up * SCB.sets.maxYAxisPropForce * SCB.up.Evaluate * SP_Systeme.landFactor; SP_Systeme.soundManager.IncreaseSound("ThrusterForward", SCB.up.Evaluate * 3, thrusterVolume); }
        else                  { SP_Systeme.soundManager.DecreaseSound("ThrusterForward", SCB.up.Evaluate * 3, thrusterVolume); }
        
        
        if (SCB.down.IsActive)    { SP_Systeme.soundManager.IncreaseSound("ThrusterForward", SCB.down.Evaluate * 3, thrusterVolume); accel += Vector3.up * SCB.sets.maxYAxisPropForce * SCB.down.Evaluate * SP_Systeme.landFactor; }
        else                      { SP_Systeme.soundManager.DecreaseSound("ThrusterForward", SCB.down.Evaluate * 3, thrusterVolume); }


        // accel is in local axes and ShipControlBehaviour converts it. This torque uses the pitch
        // and yaw from the previous frame, because UpdateMouse runs after this call.
        SCB.AddForce(accel);
        SCB.AddTorqueForce(rotAcceleration);

        #region gimbal Management & Aim
        // Free look skips cursor handling and zeroes pitch and yaw, keeping only roll.
        if (!GetComponent<SP_ShipSystem>().isFreeLook)
        {
            UpdateMouse();
        }
        else
        {
            rotAcceleration = new Vector3(0, 0, rotAcceleration.z);
        }

        if (SP_Systeme.type == SP_ShipSystem.ShipType.HUNTER)
        {
            if (!SP_Systeme.isFreeLook)
            {
                //visée depuis le mouse  
                foreach (var weapon in SCB.weapons)
                {
                    // With z = maxViewDst, ScreenToWorldPoint gives the point under the direction
                    // crosshair at that distance from the camera. weaponDir keeps the last
                    // weapon's point, and the gun barrels are then aimed at the weapon crosshair.
                    weaponDir = mainCam.ScreenToWorldPoint(new Vector3(directionCrossHair.position.x, directionCrossHair.position.y, weapon.maxViewDst));

                    //tourelle vers le curseur de la souris  
                    weapon.RotateWeapon(weaponDir - weapon.Referential.position);
                }

                //canon alignée avec la croix de visée
                RotateWeaponToCrosshair();
            }
            else
            {
                //visée depuis le vaisseau
                foreach (var weapon in SCB.weapons)
                {
                    weapon.RotateWeapon(SP_Systeme.transform.forward);
                }
            }
        }
        #endregion
    }
    #endregion
}
