/*
 * Ramps six ship engines and applies ship forces. EngineBehaviour moves a time value along its
 * AnimationCurve, up while active and down while inactive, and reports the curve value there as
 * the engine's strength. ShipControlBehaviour builds the engines from ShipSettings curves in Start
 * and ticks them in FixedUpdate, on the authority client or else the server. While ticking, it
 * mirrors each engine's state into thruster effects and forwards the fire flag. AddForce and
 * AddTorqueForce take local-space accelerations, clamp torque per axis and apply both to the
 * rigidbody in world space.
 */
using Mirror;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EngineBehaviour
{
    public bool isActive;
    public float time;
    public AnimationCurve curve;

    public EngineBehaviour(AnimationCurve ac)
    {
        curve = ac;
        isActive = false;
        time = 0;
    }

    void UpdateTimeCurve(float increment)
    {
        // time stays between 0 and the last key's time, so the curve needs at least one key.
        // Example: a last key at 1 s and a fixedDeltaTime of 0.02 take 50 ticks to reach full
        // strength and 50 to return to zero.
        time = Mathf.Clamp(time + increment, 0, curve[curve.length - 1].time);
    }

    public void Update()
    {
        // It steps by fixedDeltaTime, matching its call from FixedUpdate through UpdateEngines.
        if (!isActive) { UpdateTimeCurve(-Time.fixedDeltaTime); }
        else { UpdateTimeCurve(Time.fixedDeltaTime); }
    }

    public bool IsActive
    {
        get { return isActive; }
    }

    public void Desactivate()
    {
        isActive = false;
    }

    public void Activate()
    {
        isActive = true;
    }

    public float Evaluate
    {
        get { return curve.Evaluate(time); }
    }
}

public class ShipControlBehaviour : NetworkBehaviour
{
    [SerializeField] public ShipSettings sets = null;

    //Si je fait une feature de TIR (curseur de tire + tourelle aligné avec)
    [HideInInspector] public bool fireInput;
    
    //Elements de la physique
    public Rigidbody rb;

    //Variables d'accélération
    public EngineBehaviour thruster = null, front = null, right = null, left = null, up = null, down = null;

    //Liste d'arme
    [SerializeField] public List<ShipGunAim> weapons = null;
    //Systeme permettant de géré le use des thrusters  
    private SP_ThrusterFxManager fxManager = null;

    private ShipGunManagement gunManagement = null;

    #region Unity Function
    private SP_ShipSystem system = null;
    #endregion

    #region Scripts Functions
    public void AddTorqueForce(Vector3 dir)
    {
        // Each axis is clamped in magnitude and keeps its sign: with maxPitchForce 5, x = -7
        // becomes -5.
        float xAbs = Mathf.Min(Mathf.Abs(dir.x), sets.maxPitchForce);
        float yAbs = Mathf.Min(Mathf.Abs(dir.y), sets.maxYawForce);
        float zAbs = Mathf.Min(Mathf.Abs(dir.z), sets.maxRollForce);

        float x = dir.x < 0 ? -xAbs : xAbs;
        float y = dir.y < 0 ? -yAbs : yAbs;
        float z = dir.z < 0 ? -zAbs : zAbs;

        //Converti les dir de local en world
        dir = transform.localToWorldMatrix * new Vector3(x, y, z);

        // The matrix product uses w = 0, so the vector is rotated and scaled but not translated.
        // Acceleration mode ignores the rigidbody's mass.
        rb.AddTorque(dir.x, dir.y, dir.z, ForceMode.Acceleration);
    }

    public void AddForce(Vector3 dir)
    {
        // This is the same local-to-world conversion as the torque, without clamping.
        dir = transform.localToWorldMatrix * dir;

        //On applique les forces sur le vaisseau
        rb.AddForce(dir, ForceMode.Acceleration);
    }

    void UpdateEngines()
    {
        thruster.Update();
        front.Update();
        right.Update();
        left.Update();
        up.Update();
        down.Update();

        #region Update Particules
        if (thruster.isActive)    { fxManager.UpdatePowerFX(SP_ThrusterFxManager.ThrusterMode.INCREASE, SP_ThrusterFxManager.ThrusterSide.BACK); }  else { fxManager.UpdatePowerFX(SP_ThrusterFxManager.ThrusterMode.DECREASE, SP_ThrusterFxManager.ThrusterSide.BACK); }
        // The right engine drives the LEFT effect and the left engine drives the RIGHT one. front
        // has no effect call.
        if (right.isActive)       { fxManager.UpdatePowerFX(SP_ThrusterFxManager.ThrusterMode.INCREASE, SP_ThrusterFxManager.ThrusterSide.LEFT); }  else { fxManager.UpdatePowerFX(SP_ThrusterFxManager.ThrusterMode.DECREASE, SP_ThrusterFxManager.ThrusterSide.LEFT); }
        if (left.isActive)        { fxManager.UpdatePowerFX(SP_ThrusterFxManager.ThrusterMode.INCREASE, SP_ThrusterFxManager.ThrusterSide.RIGHT); } else { fxManager.UpdatePowerFX(SP_ThrusterFxManager.ThrusterMode.DECREASE, SP_ThrusterFxManager.ThrusterSide.RIGHT); }
        if (up.isActive)          { fxManager.UpdatePowerFX(SP_ThrusterFxManager.ThrusterMode.INCREASE, SP_ThrusterFxManager.ThrusterSide.TOP); }   else { fxManager.UpdatePowerFX(SP_ThrusterFxManager.ThrusterMode.DECREASE, SP_ThrusterFxManager.ThrusterSide.TOP); }
        if (down.isActive)        { fxManager.UpdatePowerFX(SP_ThrusterFxManager.ThrusterMode.INCREASE, SP_ThrusterFxManager.ThrusterSide.BOT); }   else { fxManager.UpdatePowerFX(SP_ThrusterFxManager.ThrusterMode.DECREASE, SP_ThrusterFxManager.ThrusterSide.BOT); }
        #endregion

        // gunManagement is found only for HUNTER ships, so other ships skip forwarding fireInput.
        if(gunManagement != null) { gunManagement.fireInput = fireInput; }
    }
    #endregion

    #region Unity Functions
    // Start is called before the first frame update
    void Start()
    {
        system = GetComponent<SP_ShipSystem>();
        fxManager = GetComponent<SP_ThrusterFxManager>();
        if (system.type == SP_ShipSystem.ShipType.HUNTER) { gunManagement = GetComponent<ShipGunManagement>(); }

        //Initialise les engines avec leur courbe
        thruster    = new EngineBehaviour(sets.ACThruster);
        // left, right, up and down all use the ACSide curve, so they ramp alike.
        front       = new EngineBehaviour(sets.ACFront);
        right       = new EngineBehaviour(sets.ACSide);
        left        = new EngineBehaviour(sets.ACSide);
        up          = new EngineBehaviour(sets.ACSide);
        down        = new EngineBehaviour(sets.ACSide);
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        //En ligne si je controle
        if (hasAuthority)
        {
            // A client with authority ticks the engines; otherwise the server does. A host with
            // authority ticks them once per step.
            UpdateEngines();
        }
        //offline avec la possibilité de controler en réseau
        else if(isServer)
        {
            UpdateEngines();
        }
    }
    #endregion
}
