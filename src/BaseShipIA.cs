/*
 * Server-side autopilot for a networked ship: it takes off along a spawner's dolly path, then
 * picks objectives, enemy ships or patrol points and flies toward them by switching paired engines
 * on and off and adding steering torque. Update runs only on the server: each frame it rebuilds
 * five forward probe directions, stops every engine, runs the handler for the current state and
 * then sums the forces of the engines left on. CollisionBehaviour sets the obstacle flags that the
 * state handlers pass to UpdateInput later in the same frame. LateUpdate drives takeoff and, when
 * the state has changed, resets the retarget timer and adjusts the cart and gravity. Init or
 * InitWithoutPath must run before flight, since they create the cart and cache the gun and
 * ship-system components.
 */
using System.Collections.Generic;
using UnityEngine;
using Mirror;
using System;
using Cinemachine;

/// <summary>
/// SCB, rb and ACTurnIntensity are dereferenced every server frame, so they must be assigned in the
/// inspector. The target fields (target, targetAP, targetPP, engagePoint) are shared by all state
/// handlers and by the collision sweep.
/// </summary>
public class BaseShipIA : NetworkBehaviour
{
    [SerializeField] private ShipControlBehaviour SCB;
    [SerializeField] private SP_ShipSystem SP_SS;
    /// <summary>
    /// Other code moves the ship out of unactive through StartIAFlight. LateUpdate compares this
    /// value with lastState to detect transitions.
    /// </summary>
    public ShipIAState state = ShipIAState.unactive;
    public Team team = Team.NONE;
    [SerializeField] private Rigidbody rb;
    [SerializeField] private AnimationCurve ACTurnIntensity;

    /// <summary>
    /// Holds the state seen at the end of the previous LateUpdate, so StateChanged runs once per
    /// transition.
    /// </summary>
    ShipIAState lastState;

    //Collision
    [SerializeField] float collisionDst = 150f;
    [SerializeField] private Vector3 collisionOffset = Vector3.zero;
    /// <summary>
    /// Rebuilt from the current orientation at the start of each Update. Slot 0 points straight
    /// ahead; slots 1–4 add half of up, down, right or left to forward and normalize the result, so
    /// each tilts about 26.6° off forward.
    /// </summary>
    private Vector3[] forwardCollisionVectors = new Vector3[5];
    /// <summary>
    /// Written only when a target exists and the direct sweep toward engagePoint is blocked.
    /// </summary>
    private bool[] forwardCollisionresult = new bool[5];
    /// <summary>
    /// Length of the forward probes. Engaging halves it to collisionDst / 2, and retreating
    /// restores the full collisionDst.
    /// </summary>
    private float usedCollisionDst = 150f;

    [Header("=== Obstacles Rays ===")]
    [SerializeField] private LayerMask obstacleMask;
    [SerializeField] private ObstacleRay[] obstacleRays;
    /// <summary>
    /// These six flags are cleared and then set by each CollisionBehaviour call. UpdateInput reads
    /// them afterward in the same handler, so the collision pass must come before the engine calls.
    /// </summary>
    private bool activateUp;
    private bool activateDown;
    private bool activateRight;  
    private bool activateLeft;
    private bool activateFront;
    private bool activateThruster;

    //TakeOff
    [Header("== Takeoff variables ==")]
    private ShipSpawner spawner;
    /// <summary>
    /// Created by Init or InitWithoutPath. It moves the ship along the spawner path only while
    /// enabled during takeoff.
    /// </summary>
    private CinemachineDollyCart cart;
    /// <summary>
    /// Takeoff has three phases. First the ship glides onto waypoint 0 while takeOffInit is set.
    /// Then, while takeOffStart is set, it holds a level heading until it reaches StartAlignIndex.
    /// Finally it blends its rotation over one second.
    /// </summary>
    bool takeOffStart = true;
    bool takeOffInit = true;
    [SerializeField] float takeOffSpeedMax = 20f;
    /// <summary>
    /// Starts at 0 and grows by one unit per second of frame time, so it reaches the default max of
    /// 20 after 20 seconds.
    /// </summary>
    float takeOffSpeed = 0f;
    /// <summary>
    /// Progress of the one-second rotation blend after StartAlignIndex. It goes past 1 only to end
    /// the blend.
    /// </summary>
    float t;

    //Engines Control
    [Range(0.01f, 10f)]
    [SerializeField] float DotPower = 1f;

    //Ship Control
    [Header("=== Ship steering ===")]
    [SerializeField] public Transform target;
    /// <summary>
    /// Last steering goal: the closest attack point in reaching, or the target position in
    /// attackMvt. Reaching compares distance to it with EngageRadius, and CollisionBehaviour sweeps
    /// toward it.
    /// </summary>
    [SerializeField] Vector3 engagePoint;
    [SerializeField] float timeApplyingForceMax = 0.5f;
    /// <summary>
    /// Update cycles this from 0 up to timeApplyingForceMax. An engine fires only while the value
    /// is below usedTimerApplyingForce times the dot product, which gives pulse-width control.
    /// </summary>
    float timeApplyingForce = 0f;
    /// <summary>
    /// Engage lowers this to 0.3. With the default max of 0.5 and dot 1, the engine then fires for
    /// the first 0.3 s of each roughly 0.5 s cycle.
    /// </summary>
    float usedTimerApplyingForce = 0.5f;

    //Target
    [Header("======= Target =======")]
    [SerializeField] float viewShipDst = 200f;
    /// <summary>
    /// Counts down through UpdateTimer and is refilled by StateChanged on every state change.
    /// </summary>
    [SerializeField] private float timerChangeTarget;
    [SerializeField] private float timerChangeTargetMax = 15f;
    [Range(0f, 1f)]
    [SerializeField] private float chanceChangeTarget = 0.33f;
    [Range(0f, 1f)]
    [SerializeField] private float chanceTargetingMvt = 0.75f;

    //Gun Control
    [Header("===== Attacking =====")]
    [SerializeField] float shotDistance = 200f;
    private bool canFire = false;
    private ShipGunManagement SGM;

    //Attack Mouvement point
    public AttackPoints targetAP;
    public ShipPatrolPoints targetPP;
    private Transform targetPatrol;

    [Header("==== Debug Render ====")]
    [SerializeField] private bool renderRays;
    [SerializeField] bool debugConsole = true;

    public CinemachineDollyCart Cart { get => cart; }
    public ShipSpawner Spawner { get => spawner; }
    public ShipIAState State {get => state;}
    /// <summary>
    /// Builds a new SpawnerRegister on every access.
    /// </summary>
    public SpawnerRegister GetRegister => new SpawnerRegister(this.Spawner, this);

    /// <summary>
    /// Picks a random objective transform from the set the manager gives for the ship's team.
    /// Team.NONE keeps the empty array and returns false. It returns true even when the picked
    /// transform has no AttackPoints, in which case TryGetComponent leaves targetAP null.
    /// </summary>
    public bool SetTarget()
    {
        var targetPoint = new Transform[0];
        switch(team)
        {
            case Team.BLUE:
                targetPoint = ShipIAManager.Instance.GetBlueTeamTargets.GetComponent<CS_SpawnObjectif>().GetObjectifsExt;
                break;
            case Team.RED:
                targetPoint = ShipIAManager.Instance.GetRedTeamTargets.GetComponent<CS_SpawnObjectif>().GetObjectifsExt;
                break;
        }
        if(targetPoint != null && targetPoint.Length > 0)
        {
            target = targetPoint[UnityEngine.Random.Range(0, targetPoint.Length)];
            target.TryGetComponent<AttackPoints>(out targetAP);
            return true;
        }
        return false;
    }
    /// <summary>
    /// Uses the ship's own team's capital ship for protectPatrol and the opposing one for
    /// attackPatrol. Any team other than BLUE is treated as red. In any other state targetPP keeps
    /// its old value, so callers set state before calling.
    /// </summary>
    void SetPatrolTarget()
    {
        switch(state)
        {
            case ShipIAState.protectPatrol:
                if(team == Team.BLUE)
                {
                    targetPP = ShipIAManager.Instance.GetBlueTeamCapitalShip.GetComponent<ShipPatrolPoints>();
                }
                else
                {
                    targetPP = ShipIAManager.Instance.GetRedTeamCapitalShip.GetComponent<ShipPatrolPoints>();
                }
                break;
            case ShipIAState.attackPatrol:
                if(team == Team.BLUE)
                {
                    targetPP = ShipIAManager.Instance.GetRedTeamCapitalShip.GetComponent<ShipPatrolPoints>();
                }
                else
                {
                    targetPP = ShipIAManager.Instance.GetBlueTeamCapitalShip.GetComponent<ShipPatrolPoints>();
                }
                break;
        }
        // A fresh random point is drawn on each call, so every retarget into patrol picks a new
        // destination.
        targetPatrol = targetPP.GetRandomPoint();
    }

    /// <summary>
    /// Reached from TakeOff both near CanTakeOffIndex and at the end of the path.
    /// </summary>
    private void NotifySpawnerEndTakeOff() => ShipIAManager.Instance.UnRegister(spawner, this);

    /// <summary>
    /// Desired velocity is the direction at speed 54, minus the current velocity, limited to length
    /// 6. Example: aim forward while moving forward at 50, and the result is 4 forward.
    /// </summary>
    protected Vector3 SteerTowards(Vector3 vector) => Vector3.ClampMagnitude((vector.normalized * 54.00f) - rb.velocity, 6f);

    /// <summary>
    /// Returns true on the call where the countdown reaches zero and refills it. With timerMax 15
    /// that is about every 15 s, but only while a caller keeps calling it.
    /// </summary>
    protected bool UpdateTimer(ref float Timer, float timerMax)
    {
        Timer -= Time.deltaTime;
        var output = Timer <= 0;
        if(output) Timer = timerMax;
        return output;
    }

    /// <summary>
    /// Places the ship at the spawn point and attaches a dolly cart on the spawner path. The cart
    /// speed is the current takeOffSpeed, which is 0 before takeoff begins.
    /// </summary>
    public void Init(ShipSpawner spawner)
    {
        this.spawner = spawner;
        transform.position = spawner.spawnPoint.position;
        gameObject.AddComponent<CinemachineDollyCart>();
        cart = GetComponent<CinemachineDollyCart>();
        cart.m_Path = spawner.Path;
        cart.m_Speed = takeOffSpeed;
        usedTimerApplyingForce = timeApplyingForceMax;
        SGM = GetComponent<ShipGunManagement>();
        SP_SS = GetComponent<SP_ShipSystem>();
    }

    /// <summary>
    /// Sets up the same components without moving the ship or assigning a cart path. The spawner
    /// argument is not stored, so spawner keeps its previous value.
    /// </summary>
    public void InitWithoutPath(ShipSpawner spawner)
    {
        gameObject.AddComponent<CinemachineDollyCart>();
        cart = GetComponent<CinemachineDollyCart>();
        usedTimerApplyingForce = timeApplyingForceMax;
        SGM = GetComponent<ShipGunManagement>();
        SP_SS = GetComponent<SP_ShipSystem>();
    }

    private void Start()
    {
        // Only the server runs the AI. A ship that starts in reaching skips registration with the
        // manager.
        if (!isServer) return;
        if (state != ShipIAState.reaching) ShipIAManager.Instance.Register(spawner, this);
        // Seeding lastState stops the first LateUpdate from treating the inspector state as a
        // transition.
        lastState = state;
    }

    #region PropulseurControl

    /// <summary>
    /// Drives one opposed pair of engines from how far dir lies along dotVector. Obstacle flags win
    /// outright: colPos alone fires the positive engine, colNeg alone the negative one, both leave
    /// both off as ActivateEngine set them, and the dot product is ignored for that frame.
    /// </summary>
    void UpdateInput(Vector3 dir, Vector3 dotVector, EngineBehaviour positive, bool colPos, EngineBehaviour negative, bool colNeg)
    {
        // With DotPower 1 and a unit dir, this is the cosine of the angle between dir and the
        // axis. For example, 1 means dead ahead and -1 means directly behind.
        var dot = Vector3.Dot(dotVector, dir);
        if (colPos | colNeg)
        {
            if (colPos && !colNeg) positive.Activate();
            else if (colNeg && !colPos) negative.Activate();
            return;
        }
        if (dot > 0)
        {
            negative.Desactivate();
            // Example: usedTimerApplyingForce 0.5 and dot 0.6 keep the engine on while the cycle
            // timer is under 0.3, so a goal nearer the axis gets longer pulses.
            if (timeApplyingForce < usedTimerApplyingForce * dot) positive.Activate();
            else positive.Desactivate();
        }
        else
        {
            positive.Desactivate();
            if (timeApplyingForce < usedTimerApplyingForce * -dot) negative.Activate();
            else negative.Desactivate();
        }
    }

    /// <summary>
    /// Each active engine adds its maximum force along a fixed axis constant, scaled by its
    /// Evaluate value. The up and front engines push along negative axes, and down and thruster
    /// push along positive ones.
    /// </summary>
    void UpdateEngineControl()
    {
        Vector3 directionalForce = Vector3.zero;
        if (SCB.thruster.IsActive) directionalForce += Vector3.forward * SCB.sets.maxZAxisPropForce * SCB.thruster.Evaluate;
        if (SCB.front.IsActive) directionalForce += -Vector3.forward * SCB.sets.maxZAxisInvertPropForce * SCB.front.Evaluate;
        if (SCB.left.IsActive) directionalForce += -Vector3.right * SCB.sets.maxXAxisPropForce * SCB.left.Evaluate;
        if (SCB.right.IsActive) directionalForce += Vector3.right * SCB.sets.maxXAxisPropForce * SCB.right.Evaluate;
        if (SCB.up.IsActive) directionalForce += -Vector3.up * SCB.sets.maxYAxisPropForce * SCB.up.Evaluate;
        if (SCB.down.IsActive) directionalForce += Vector3.up * SCB.sets.maxYAxisPropForce * SCB.down.Evaluate;
        SCB.AddForce(directionalForce);
    }

    /// <summary>
    /// Called at the start of each Update so that only engines switched on in this frame contribute
    /// force.
    /// </summary>
    void StopEngines()
    {
        SCB.thruster.Desactivate();
        SCB.front.Desactivate();
        SCB.right.Desactivate();
        SCB.left.Desactivate();
        SCB.up.Desactivate();
        SCB.down.Desactivate();
    }

    #endregion

    void ShotCommand()
    {
        // Each iteration overwrites canFire, so only the last weapon's ray decides. The ray has no
        // layer mask and hits any collider within shotDistance. With no weapons, canFire keeps its
        // previous value.
        foreach (var weapon in SCB.weapons)
        {
            Ray ray = new Ray(weapon.WeaponRotationPoint.position, weapon.WeaponRotationPoint.forward);
            if (Physics.Raycast(ray, out RaycastHit hit, shotDistance))
                canFire = true;
            else
                canFire = false;
        }
        if (canFire)
        {
            SGM.fireInput = true;
            SGM.UpdateGun();
        }
    }

    #region TakeOff

    bool IsNearPoint(int index)
    {
        // The Vector3 to Vector4 cast sets w to 0, so the matrix applies only rotation and scale.
        // The spawner position is then added separately. The ship counts as near the waypoint
        // within 1 unit.
        return Vector3.Distance(transform.position, (Vector3)(spawner.transform.localToWorldMatrix * spawner.Path.m_Waypoints[index].position) + spawner.transform.position) <= 1;
    }

    void TakeOff()
    {
        if (takeOffInit)
        {
            var pos = (Vector3)(spawner.transform.localToWorldMatrix * spawner.Path.m_Waypoints[0].position);
            var goal = spawner.transform.position + pos;
            // Moves 10% of the remaining gap per frame, which depends on frame rate. From 10 units
            // away it takes 44 frames to come within 0.1, and then the cart is enabled.
            if (Vector3.Distance(transform.position, goal) > 0.1f)
                transform.position = Vector3.Lerp(transform.position, goal, 0.1f);
            else
            {
                takeOffInit = false;
                cart.enabled = true;
            }
        }
        else
        {
            // Speed and cart speed rise together, so the ship accelerates smoothly along the path.
            takeOffSpeed = Mathf.Clamp(takeOffSpeed + Time.deltaTime, 0f, takeOffSpeedMax);
            cart.m_Speed = takeOffSpeed;
            //Straight line
            if (takeOffStart)
            {
                // Cross(right, up) is the forward direction kept level with world up. Resetting it
                // each frame keeps the ship flat until the align waypoint.
                if (IsNearPoint(spawner.StartAlignIndex) == false)
                    transform.forward = Vector3.Cross(transform.right, Vector3.up);
                else
                    takeOffStart = false;
            }
            else
            {
                // Computes the level rotation, restores the rotation from before, then lerps
                // between them with t. At t = 0 the result is fully level, and as t nears 1 the
                // ship's own rotation takes over.
                if(t <= 1)
                {
                    t += Time.deltaTime;
                    var curFor = transform.forward;
                    var curQua = transform.rotation;
                    transform.forward = Vector3.Cross(transform.right, Vector3.up);
                    var newQua = transform.rotation;
                    transform.forward = curFor;
                    transform.rotation = Quaternion.Lerp(newQua, curQua, t);
                }
                else
                if (IsNearPoint(spawner.CanTakeOffIndex))
                    NotifySpawnerEndTakeOff();
            }
            // At the end of the path the ship leaves the cart, keeps its speed along forward and
            // chooses a goal. It prefers enemy ships in view, then a random objective, then a
            // 50/50 patrol.
            if (cart.m_Position >= cart.m_Path.PathLength)
            {
                state = ShipIAState.reaching;
                cart.enabled = false;
                rb.velocity = transform.forward * takeOffSpeed;
                NotifySpawnerEndTakeOff();

                // A found ship sets target, so the two checks below are skipped.
                if(TargetingOtherShips()) state = ShipIAState.attackMvt;
                if (target == null && SetTarget()) state = ShipIAState.reaching;
                if (target == null)
                {
                    if(UnityEngine.Random.Range(0,2) == 0)
                        state = ShipIAState.protectPatrol;
                    else
                        state = ShipIAState.attackPatrol;
                    SetPatrolTarget();
                }
            }
        }
    }

    #endregion

    void ChangingTarget()
    { 
        // Example: with chanceTargetingMvt 0.75, three retargets in four go to an objective or a
        // patrol, and the rest look for enemy ships first.
        if (UnityEngine.Random.Range(0f, 1f) < chanceTargetingMvt)
        {
            if(SetTarget()) state = ShipIAState.reaching;
            else
            {
                // Random.Range with ints excludes the upper bound, so this returns 0 or 1 and each
                // patrol kind has a 50% chance.
                if(UnityEngine.Random.Range(0,2) == 0)
                    state = ShipIAState.attackPatrol;
                else
                    state = ShipIAState.protectPatrol;
                SetPatrolTarget();
            }
        }
        else
        {
            //? Attacking other cap ship after attaking asset
            if(TargetingOtherShips()) state = ShipIAState.attackMvt;
            else
            {
                if(UnityEngine.Random.Range(0,2) == 0)
                    state = ShipIAState.attackPatrol;
                else
                    state = ShipIAState.protectPatrol;
                SetPatrolTarget();
            }
        }
    }

    #region Mouvement Script

    void Reaching()
    {
        Vector3 pos = transform.position + transform.forward * 10;

        //? Look if we need to change the target
        //* Timer to change target
        if (target == null || UpdateTimer(ref timerChangeTarget, timerChangeTargetMax))
        {
            ChangingTarget();
            return; //! Stopping method for the remaining of the frame.
        }

        //* if the target is null
        //* if the attack Point is destroyed
        if (target == null || target != null && target.GetComponent<CS_Objectif>().IsDestroy)
        {
            ChangingTarget();
            return; //! Stopping method for the remaining of the frame.
        }

        //? shipstate

        if (target != null && Vector3.Distance(transform.position, engagePoint) < targetAP.EngageRadius)
        {
            //* Chance to change targets.
            if (target != null && target.GetComponent<CS_Objectif>().IsDestroy || IsChangingTarget())
            {
                ChangingTarget();
                return; //! Stopping method for the remaining of the frame.
            }
            else
            {
                state = ShipIAState.engage;
                usedTimerApplyingForce = 0.3f;
                usedCollisionDst = collisionDst / 2;
                return;
            }
        }

        if (target != null) // if the target assault
        {
            // The chosen point becomes this frame's goal and the engagePoint for next frame's
            // engage check and collision sweep.
            pos = targetAP.GetClosestAttackPoint(transform.position);
            engagePoint = pos;
        }

        var dir = (pos - transform.position).normalized;
        Vector3 steeringForce = Vector3.zero;

        // Besides returning torque and a surface normal, this call sets the obstacle flags and
        // engine states that UpdateInput relies on below.
        var tupleCol = CollisionBehaviour();

        if (tupleCol.Item2.magnitude != 0)
        {
            // Replaces the goal with a direction perpendicular to the ship's right axis and the
            // hit normal. Example: a wall straight ahead has normal -forward, and Cross(right,
            // -forward) is up, so the ship climbs.
            dir = Vector3.Cross(transform.right, tupleCol.Item2);
        }

        var yawAngle = Vector3.SignedAngle(transform.forward, dir, transform.up);
        var pitchAngle = Vector3.SignedAngle(transform.forward, dir, transform.right);

        // The curve is sampled on 0..1 (angle / 180) and the sign is put back afterward. Example:
        // a 90° yaw error reads the curve at 0.5, and -90° gives the negated value.
        float yawIntensity = ACTurnIntensity.Evaluate(Mathf.Abs(yawAngle) / 180);
        if (yawAngle < 0f) yawIntensity = -yawIntensity;
        float pitchIntensity = ACTurnIntensity.Evaluate(Mathf.Abs(pitchAngle) / 180);
        if (pitchAngle < 0f) pitchIntensity = -pitchIntensity;

        // x carries pitch and y carries yaw. z stays 0 because steeringForce starts at zero, so
        // roll comes only from the collision term.
        steeringForce += new Vector3(pitchIntensity * SCB.sets.maxPitchForce, yawIntensity * SCB.sets.maxYawForce, steeringForce.z);
        // Obstacle torque is weighted three times here and in Patrol, but only once in Engage and
        // AttackMvt.
        steeringForce += tupleCol.Item1 * 3;

        // The pairs are thruster/front along forward, down/up along up and right/left along right.
        // Each pair is matched to the force sign used in UpdateEngineControl.
        UpdateInput(dir, transform.forward * DotPower, SCB.thruster, activateThruster, SCB.front, activateFront);
        UpdateInput(dir, transform.up * DotPower, SCB.down, activateDown, SCB.up, activateUp);
        UpdateInput(dir, transform.right * DotPower, SCB.right, activateRight, SCB.left, activateLeft);

        SCB.AddTorqueForce(steeringForce);
        if (target != null)
        {
            foreach (var weapon in SCB.weapons)
            {
                weapon.RotateWeapon((target.position - transform.position).normalized);
            }
        }
    }

    void Engage()
    {
        // Coming within RetreatRadius of the attack point sends the ship back to reaching and
        // restores the full pulse length and probe distance.
        if (Vector3.Distance(transform.position, targetAP.AttackPoint) < targetAP.RetreatRadius)
        {
            state = ShipIAState.reaching;
            usedTimerApplyingForce = timeApplyingForceMax;
            usedCollisionDst = collisionDst;
            return;
        }

        var dir = (targetAP.AttackPoint - transform.position).normalized;

        Vector3 steeringForce = Vector3.zero;

        var yawAngle = Vector3.SignedAngle(transform.forward, dir, transform.up);
        var pitchAngle = Vector3.SignedAngle(transform.forward, dir, transform.right);
        float yawIntensity = ACTurnIntensity.Evaluate(Mathf.Abs(yawAngle) / 180);
        if (yawAngle < 0f) yawIntensity = -yawIntensity;
        float pitchIntensity = ACTurnIntensity.Evaluate(Mathf.Abs(pitchAngle) / 180);
        if (pitchAngle < 0f) pitchIntensity = -pitchIntensity;

        steeringForce += new Vector3(pitchIntensity * SCB.sets.maxPitchForce, yawIntensity * SCB.sets.maxYawForce, steeringForce.z);

        var tupleCol = CollisionBehaviour();
        // The normal is added after the turn angles are computed, so this frame it changes only
        // the engine pulses, not the torque.
        dir += tupleCol.Item2;
        steeringForce += tupleCol.Item1;

        UpdateInput(dir, transform.forward * DotPower, SCB.thruster, activateThruster, SCB.front, activateFront);
        UpdateInput(dir, transform.up * DotPower, SCB.down, activateDown, SCB.up, activateUp);
        UpdateInput(dir, transform.right * DotPower, SCB.right, activateRight, SCB.left, activateLeft);

        SCB.AddTorqueForce(steeringForce);

        if (target != null)
        {
            foreach (var weapon in SCB.weapons)
            {
                weapon.RotateWeapon((target.position - transform.position).normalized);
            }
        }

        // Fires every engage frame if the last weapon's ray hits something.
        ShotCommand();
    }

    void AttackMvt()
    {
        Vector3 pos = transform.position + transform.forward * 10;

        //? Target null
        //* If timer is triggered
        if (target == null || UpdateTimer(ref timerChangeTarget, timerChangeTargetMax) && IsChangingTarget())
        {
            ChangingTarget();
            return; //! Stopping method for the remaining of the frame.
        }
        // Only a mobile target can outrun viewShipDst and trigger a retarget.
        if (target != null && targetAP != null && targetAP.isMobile && Vector3.Distance(target.position, transform.position) > viewShipDst)
        {
            ChangingTarget();
            return; //! Stopping method for the remaining of the frame.
        }

        //? Target not null
        if (target != null)
        {
            pos = target.position;
            engagePoint = pos;
        }

        // Steering uses the attack point and not pos, which only feeds engagePoint.
        var dir = (targetAP.AttackPoint - transform.position).normalized;

        Vector3 steeringForce = Vector3.zero;
        var yawAngle = Vector3.SignedAngle(transform.forward, dir, transform.up);
        var pitchAngle = Vector3.SignedAngle(transform.forward, dir, transform.right);

        float yawIntensity = ACTurnIntensity.Evaluate(Mathf.Abs(yawAngle) / 180);
        if (yawAngle < 0f) yawIntensity = -yawIntensity;
        float pitchIntensity = ACTurnIntensity.Evaluate(Mathf.Abs(pitchAngle) / 180);
        if (pitchAngle < 0f) pitchIntensity = -pitchIntensity;

        steeringForce += new Vector3(pitchIntensity * SCB.sets.maxPitchForce, yawIntensity * SCB.sets.maxYawForce, steeringForce.z);

        var tupleCol = CollisionBehaviour();
        dir += tupleCol.Item2;
        steeringForce += tupleCol.Item1;

        SCB.AddTorqueForce(steeringForce);

        UpdateInput(dir, transform.forward * DotPower, SCB.thruster, activateThruster, SCB.front, activateFront);
        UpdateInput(dir, transform.up * DotPower, SCB.down, activateDown, SCB.up, activateUp);
        UpdateInput(dir, transform.right * DotPower, SCB.right, activateRight, SCB.left, activateLeft);

        // engagePoint was just set to the target position, so fire control is gated on distance to
        // the target.
        if (target != null && Vector3.Distance(transform.position, engagePoint) < shotDistance)
        {
            if (target != null)
            {
                foreach (var weapon in SCB.weapons)
                {
                    weapon.RotateWeapon((target.position - transform.position).normalized);
                }
            }
            ShotCommand();
        }
    }

    void Patrol()
    {
        Vector3 pos = transform.position + transform.forward * 10;

        // Patrols end when the shared countdown expires, and the ship then retargets.
        if (UpdateTimer(ref timerChangeTarget, timerChangeTargetMax))
        {
            ChangingTarget();
            return; //! Stopping method for the remaining of the frame.
        }

        //? Attacking other cap ship after attaking asset
        if(TargetingOtherShips())
        {
            state = ShipIAState.attackMvt;
            return;
        }

        // Reaching the patrol point counts as finishing the patrol and triggers a new choice.
        if (targetPatrol != null && targetPP != null && Vector3.Distance(transform.position, targetPatrol.position) < targetPP.ArrivedRadius)
        {
            ChangingTarget();
            return; //! Stopping method for the remaining of the frame.
        }

        // Without a patrol point the goal stays 10 units straight ahead.
        if (targetPatrol != null && targetPP != null)
            pos = targetPatrol.position;

        var dir = (pos - transform.position).normalized;
        Vector3 steeringForce = Vector3.zero;

        var tupleCol = CollisionBehaviour();

        if (tupleCol.Item2.magnitude != 0)
        {
            dir = Vector3.Cross(transform.right, tupleCol.Item2);
        }

        var yawAngle = Vector3.SignedAngle(transform.forward, dir, transform.up);
        var pitchAngle = Vector3.SignedAngle(transform.forward, dir, transform.right);

        float yawIntensity = ACTurnIntensity.Evaluate(Mathf.Abs(yawAngle) / 180);
        if (yawAngle < 0f) yawIntensity = -yawIntensity;
        float pitchIntensity = ACTurnIntensity.Evaluate(Mathf.Abs(pitchAngle) / 180);
        if (pitchAngle < 0f) pitchIntensity = -pitchIntensity;

        steeringForce += new Vector3(pitchIntensity * SCB.sets.maxPitchForce, yawIntensity * SCB.sets.maxYawForce, steeringForce.z);
        steeringForce += tupleCol.Item1 * 3;

        UpdateInput(dir, transform.forward * DotPower, SCB.thruster, activateThruster, SCB.front, activateFront);
        UpdateInput(dir, transform.up * DotPower, SCB.down, activateDown, SCB.up, activateUp);
        UpdateInput(dir, transform.right * DotPower, SCB.right, activateRight, SCB.left, activateLeft);

        SCB.AddTorqueForce(steeringForce);
    }

    #endregion

    void StateChanged()
    {
        // Each new state gets the full retarget countdown, because the timer only ticks in states
        // that call UpdateTimer.
        timerChangeTarget = timerChangeTargetMax;
        switch(lastState)
        {
            case ShipIAState.takeOff:
                if (state == ShipIAState.reaching) cart.enabled = false;
                break;
            case ShipIAState.unactive:
                // Gravity goes off when flight starts, so the ship can hover on its engines and
                // the cart.
                if (state == ShipIAState.takeOff) rb.useGravity = false;
                break;
        }
    }

    /// <summary>
    /// The LateUpdate that follows sees the change from unactive and turns gravity off.
    /// </summary>
    public void StartIAFlight() => state = ShipIAState.takeOff;

    #region Changing Target

    /// <summary>
    /// Example: chanceChangeTarget 0.33 gives true on about one call in three.
    /// </summary>
    private bool IsChangingTarget() => UnityEngine.Random.Range(0f,1f) < chanceChangeTarget;

    /// <summary>
    /// Looks for enemy ships unless the current targetAP is mobile (a ship). It keeps
    /// enemies within viewShipDst that are active and flying, not unactive or in takeoff. If none
    /// qualify, both target and targetAP are cleared.
    /// </summary>
    private bool TargetingOtherShips()
    {
        // While chasing a mobile target the search is skipped and the current target is kept, with
        // a return of false.
        if(targetAP == null || !targetAP.isMobile)
        {
            var shipList = ShipEntityManager.Instance.shipList;
            var shipTargeting = new List<SP_ShipSystem>();
            foreach (var ship in shipList)
                if (ship != null && ship.team != team)
                    if(Vector3.Distance(ship.transform.position, transform.position) < viewShipDst)
                    {
                        var ia = ship.GetComponent<BaseShipIA>();
                        // Ships that are inactive, unactive or still taking off are never picked.
                        if(ia.isActiveAndEnabled && ia.state != ShipIAState.unactive && ia.state != ShipIAState.takeOff)
                            shipTargeting.Add(ship);
                    }
 
            if (shipTargeting.Count > 0)
            {
                target = shipTargeting[UnityEngine.Random.Range(0, shipTargeting.Count)].transform;
                target.TryGetComponent<AttackPoints>(out targetAP);
                return true;
            }
            // Clearing both fields here lets callers fall back on SetTarget or patrol by checking
            // target for null.
            target = null;
            targetAP = null;
        }
        return false;
    }
    #endregion

    void Update()
    {
        // Clients do nothing here, and movement is computed only on the server.
        if (!isServer) return;

        forwardCollisionVectors[0] = transform.forward;
        forwardCollisionVectors[1] = (transform.forward + transform.up / 2).normalized;
        forwardCollisionVectors[2] = (transform.forward - transform.up / 2).normalized;
        forwardCollisionVectors[3] = (transform.forward + transform.right / 2).normalized;
        forwardCollisionVectors[4] = (transform.forward - transform.right / 2).normalized;

        // Stopping first means that engines not switched on by this frame's handler add no force.
        StopEngines();
        switch (state)
        {
            case ShipIAState.reaching:
                Reaching();
                UpdateEngineControl();
                break;
            case ShipIAState.engage:
                Engage();
                UpdateEngineControl();
                break;
            // Only obstacle torque and the collision-driven engines act in this state. Takeoff and
            // unactive have no case, so their engines stay off; takeoff is moved in LateUpdate.
            case ShipIAState.onlyObs:
                SCB.AddTorqueForce(CollisionBehaviour().Item1);
                UpdateEngineControl();
                break;
            case ShipIAState.attackMvt:
                AttackMvt();
                UpdateEngineControl();
                break;
            case ShipIAState.protectPatrol:
                Patrol();
                UpdateEngineControl();
                break;
            case ShipIAState.attackPatrol:
                Patrol();
                UpdateEngineControl();
                break;
        }
        // canFire is cleared outside the two combat states or when the ship is destroyed.
        // ShotCommand sets it again on its next call.
        if ((state != ShipIAState.engage && state != ShipIAState.attackMvt) || SP_SS.IsDestroy)
        {
            canFire = false;
        }
        // Example: with max 0.5, the timer wraps to 0 on the first frame it passes 0.5, which
        // gives the cycle UpdateInput measures pulses against.
        timeApplyingForce += Time.deltaTime;
        if (timeApplyingForce > timeApplyingForceMax)
            timeApplyingForce = 0f;
        foreach (var weapon in SCB.weapons)
        {
            // This aim runs after the state handler, so this vector is the last aim given to each
            // weapon in the frame. With no target, the weapons return to their reference forward.
            if (target != null)
                weapon.RotateWeapon((target.position - transform.position));
            else
                weapon.RotateWeapon(weapon.Referential.forward);
        }
    }

    #region Collision Behaviour

    /// <summary>
    /// Both flags set leaves both engines off. One flag turns that engine on and its partner off.
    /// Neither flag leaves both as StopEngines left them.
    /// </summary>
    void ActivateEngine(bool boolEngine1, EngineBehaviour engine1, bool boolEngine2, EngineBehaviour engine2)
    {
        if (boolEngine1 && boolEngine2)
        {
            engine1.Desactivate();
            engine2.Desactivate();
        }
        else
        {
            if (boolEngine1)
            {
                engine1.Activate();
                engine2.Desactivate();
            }
            if (boolEngine2)
            {
                engine2.Activate();
                engine1.Desactivate();
            }
        }
    }

    (Vector3, Vector3) CollisionBehaviour()
    {
        // Each call starts from no avoidance, so the flags reflect only this frame's rays.
        activateUp = false;
        activateDown = false;
        activateRight = false;
        activateLeft = false;
        activateFront = false;
        activateThruster = false;

        float counterPitch = 0;
        float counterYaw = 0;
        float counterRoll = 0;

        RaycastHit hit;

        foreach (var obstacle in obstacleRays)
        {
            // The hit result is stored on the ray object, and hit holds valid data only when it is
            // true.
            obstacle.collision = Physics.Raycast(obstacle.GetRay(transform),
                                    out hit,
                                    obstacle.Dst,
                                    obstacleMask);

            if (obstacle.collision)
            {
                switch (obstacle.Function)
                {
                    case RayCastFunction.Translation:
                        switch (obstacle.Translation)
                        {
                            case RayTranslationMode.x:
                                // A hit on the positive side of an axis fires the engine that
                                // pushes the opposite way. For example, a positive-x hit activates
                                // left.
                                if (obstacle.IsPositiveWay) activateLeft = true;
                                else activateRight = true;
                                break;
                            case RayTranslationMode.y:
                                if (obstacle.IsPositiveWay) activateUp = true;
                                else activateDown = true;
                                break;
                            case RayTranslationMode.z:
                                if (obstacle.IsPositiveWay) activateFront = true;
                                else activateThruster = true;
                                break;
                        }
                        break;
                    case RayCastFunction.Rotation:
                        switch (obstacle.Rotation)
                        {
                            case RayRotationMode.pitch:
                                if (obstacle.IsPositiveWay)
                                {
                                    switch (obstacle.Side)
                                    {
                                        case RaySide.Positive:
                                            // Weight grows as the obstacle gets closer: 1 -
                                            // distance / Dst. Example: Dst 50 with a hit at 10
                                            // gives 0.8, and a hit at 50 gives 0. Matching way and
                                            // side add, and mixed ones subtract.
                                            counterPitch += 1 * (1 - hit.distance / obstacle.Dst);
                                            break;
                                        case RaySide.Negative:
                                            counterPitch -= 1 * (1 - hit.distance / obstacle.Dst);
                                            break;
                                    }
                                }
                                else
                                {
                                    switch (obstacle.Side)
                                    {
                                        case RaySide.Positive:
                                            counterPitch -= 1 * (1 - hit.distance / obstacle.Dst);
                                            break;
                                        case RaySide.Negative:
                                            counterPitch += 1 * (1 - hit.distance / obstacle.Dst);
                                            break;
                                    }
                                }
                                break;
                            case RayRotationMode.yaw:
                                if (obstacle.IsPositiveWay)
                                {
                                    switch (obstacle.Side)
                                    {
                                        case RaySide.Positive:
                                            counterYaw += 1 * (1 - hit.distance / obstacle.Dst);
                                            break;
                                        case RaySide.Negative:
                                            counterYaw -= 1 * (1 - hit.distance / obstacle.Dst);
                                            break;
                                    }
                                }
                                else
                                {
                                    switch (obstacle.Side)
                                    {
                                        case RaySide.Positive:
                                            counterYaw -= 1 * (1 - hit.distance / obstacle.Dst);
                                            break;
                                        case RaySide.Negative:
                                            counterYaw += 1 * (1 - hit.distance / obstacle.Dst);
                                            break;
                                    }
                                }
                                break;
                            case RayRotationMode.roll:
                                if (obstacle.IsPositiveWay)
                                {
                                    switch (obstacle.Side)
                                    {
                                        case RaySide.Positive:
                                            counterRoll += 1 * (1 - hit.distance / obstacle.Dst);
                                            break;
                                        case RaySide.Negative:
                                            counterRoll -= 1 * (1 - hit.distance / obstacle.Dst);
                                            break;
                                    }
                                }
                                else
                                {
                                    switch (obstacle.Side)
                                    {
                                        case RaySide.Positive:
                                            counterRoll -= 1 * (1 - hit.distance / obstacle.Dst);
                                            break;
                                        case RaySide.Negative:
                                            counterRoll += 1 * (1 - hit.distance / obstacle.Dst);
                                            break;
                                    }
                                }
                                break;
                        }
                        break;
                }

            }
        }
        // The z pair puts thruster first, so a hit from a negative-way z ray pushes the ship
        // forward.
        ActivateEngine(activateUp, SCB.up, activateDown, SCB.down);
        ActivateEngine(activateRight, SCB.right, activateLeft, SCB.left);
        ActivateEngine(activateThruster, SCB.thruster, activateFront, SCB.front);

        // Each sum is clamped before scaling. Example: two pitch rays giving 0.8 and 0.6 add up to
        // 1.4 and are capped at 1 times maxPitchForce.
        Vector3 impactForce = new Vector3(Mathf.Clamp(counterPitch, -1, 1) * SCB.sets.maxPitchForce,
                                          Mathf.Clamp(counterYaw, -1, 1) * SCB.sets.maxYawForce,
                                          Mathf.Clamp(counterRoll, -1, 1) * SCB.sets.maxRollForce);

        Vector3 dirForce = Vector3.zero;
        // With a target, a radius-10 sphere is swept the whole way to engagePoint, and the five
        // probes are tested only when that sweep is blocked. Without a target, the probes are
        // always tested.
        if (target != null)
        {
            Vector3 dir = engagePoint - transform.position;
            if (Physics.SphereCast(transform.position + collisionOffset, 10,
                                dir.normalized, out hit, dir.magnitude, obstacleMask))
            {
                for (var i = 0; i < forwardCollisionVectors.Length; i++)
                {
                    forwardCollisionresult[i] = Physics.SphereCast(transform.position + collisionOffset, 10,
                                forwardCollisionVectors[i], out hit, usedCollisionDst, obstacleMask);
                    // Probes are tried in slot order (straight, up, down, right, left), and the
                    // first hit's normal wins. A zero vector means nothing was hit, which callers
                    // test by magnitude.
                    if (forwardCollisionresult[i]) { dirForce = hit.normal; break; }
                }
            }
        }
        else
        {
            foreach (var forward in forwardCollisionVectors)
            {
                if (Physics.SphereCast(transform.position + collisionOffset, 10,
                                forward, out hit, usedCollisionDst, obstacleMask))
                {
                    dirForce = hit.normal;
                    break;
                }
            }
        }

        return (impactForce, dirForce);
    }

    #endregion

    void LateUpdate()
    {
        // Runs after Update, so state changes made by this frame's handlers are seen below.
        if (!isServer) return;

        // Takeoff moves the transform directly and runs alongside the cart.
        if (state == ShipIAState.takeOff) TakeOff();

        // StateChanged switches on the previous state, so it runs here before lastState is
        // overwritten.
        if (state != lastState)
            StateChanged();

        lastState = state;
    }
}
