/*
 * Controls a ground soldier on the server, which can take damage through IDamageable. Each server
 * frame, until the end camera has started, it does these steps in order: it heals, runs down the
 * ship and attacked timers, chooses a state from currentTarget and its flags, and acts on that
 * state. Acting means steering the NavMeshAgent toward currentTarget, turning to aim, or firing
 * through WeaponController after a delay. Last, it passes the agent's speed to the Animator.
 * TakeDamage switches currentTarget to whoever hit it, and the public query methods check targets,
 * objectives and ships against the manager's and ServerGameManager's lists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Mirror;

public class GroundAI : NetworkBehaviour, IDamageable
{    
    AIManager manager;
    NavMeshAgent agent;
    [SerializeField]
    Animator animator;
    [SerializeField]
    NetworkAnimator netAnim;

    public string nameAI = "";
    [SyncVar]
    public Team team;
    public Team capitol; 
    /// <summary>
    /// These values are static, so every soldier shares the same max hp and regen delay.
    /// </summary>
    static float maxHp = 100f;
    public float hp = 100f;
    public int direction;
    /// <summary>
    /// A value of -1 means no target has been chosen. FindObjectif treats any negative
    /// objectifTarget as none.
    /// </summary>
    public int shipTarget = -1;
    public int objectifTarget = -1;
    public IAState currentState;
    public GameObject currentTarget;
    public float range = 20f;
    float timerRegen = 5f;
    static float timeForRegen = 5f;
    float timerShip;
    float timeForShip;
    float stamina = 100f;
    float staminaMax = 100f;
    /// <summary>
    /// Stamina drains at 20 per second while sprinting and comes back at 10 per second otherwise,
    /// so refilling from empty takes 10 seconds.
    /// </summary>
    float decreaseStamina = 20f;
    float regenStamina = 10f;
    float timerAttacked = 5f;
    float timeForAttacked = 5f;
    public bool canEnterShip = false;
    public bool isAttacked = false;
    bool sprinting = false;
    bool rechargeStamina;
    /// <summary>
    /// When this is true the ship timer never runs, so the soldier never sets canEnterShip itself.
    /// </summary>
    public bool defenseMode = true;
    public bool fromDropShip;

    //Shoot
    LayerMask layerMask;
    WeaponController weaponController;
    Gun weapon;

    // Start is called before the first frame update
    void Start()
    {
        manager = AIManager.instance;
        direction = -1;
        // direction stays -1, which means no patrol, unless the capitol's patrol list has more
        // than one point.
        if (capitol == Team.RED && manager.patrolCapitalRed.Count > 1)
        {
            direction = Random.Range(0, manager.patrolCapitalRed.Count);
        }
        else if (capitol == Team.BLUE && manager.patrolCapitalBlue.Count > 1)
        {
            direction = Random.Range(0, manager.patrolCapitalBlue.Count);
        }
        agent = GetComponent<NavMeshAgent>();
        weaponController = gameObject.GetComponent<WeaponController>();
        weapon = weaponController.equippedGun;
        // Range is kept 2.5 units shorter than the gun's reach; for example, a shootDistance of 30
        // gives 27.5. This needs an equipped gun at Start.
        range = weapon.shootDistance-2.5f;

        if (!defenseMode)
        {
            // Each attacking soldier waits a random 0 to 240 seconds before it first uses a ship.
            // The same delay is reused every time the timer resets.
            timerShip = Random.Range(0f, 240f);
            timeForShip = timerShip;
        }       
        canEnterShip = false;
        layerMask = LayerMask.GetMask("Default") | LayerMask.GetMask("Targetable") | LayerMask.GetMask("Ignore Raycast");
    }

    void Update()
    {        
        if (!isServer)
        {
            return;
        }
        
        // Once the end camera has started, every soldier stops healing, timing, moving and
        // animating.
        if (!manager.endCameraManager.isInit)
        {            
            Regen();
            ShipTimer();
            AttackedTimer();
            UpdateAI();
            UpdateAnimation();
        }
    }

    void UpdateAI()
    {
        // The state is chosen before SetSpeed so that the agent's speed matches this frame's
        // state.
        UpdateState();
        SetSpeed();

        switch (currentState)
        {
            case IAState.PATROL:
                Move();
                break;
            case IAState.USE_SHIP:
                Move();
                break;
            case IAState.CHASE:
                Move();
                break;
            case IAState.FIND:
                Find();
                break;
            case IAState.ATTACK:
                Attack();
                break;
            default:
                Move();
                break;
        }

        // Leaving ATTACK cancels a shot that is still waiting and stops any fire.
        if (currentState != IAState.ATTACK)
        {            
            IsNotAttacking();
        }
    }

    void UpdateState()
    {
        // Using a ship comes first, unless the soldier was attacked recently. Next comes a target
        // that is in either of the two lists the manager gives for this team. Otherwise the
        // soldier patrols when direction is 0 or more; when it isn't, the state stays as it was. A
        // human target out of range gives CHASE. In range, the state is ATTACK if the shoot point
        // already faces the target, and FIND otherwise.
        if (canEnterShip && !isAttacked)
        {
            currentState = IAState.USE_SHIP;
            return;
        }
        else if (IsTargetHuman(currentTarget, manager.GetTargetsAI(team), manager.GetTargetsPlayer(team)))//check player
        {
            currentState = IAState.CHASE;

            if (IsTargetInRange(currentTarget)) // En Range
            {
                if (IsTargetInSight()) // En Vue
                {                    
                        currentState = IAState.ATTACK;
                }
                else
                {
                    currentState = IAState.FIND;
                }
            }
        }
        else
        {
            if (direction >= 0)
            {
                currentState = IAState.PATROL;
            }
        }
    }

    /// <summary>
    /// The countdown only runs outside ATTACK, FIND and CHASE. When it reaches zero it reloads and
    /// allows ship use.
    /// </summary>
    void ShipTimer()
    {
        if (!defenseMode && !canEnterShip && !isAttacked)
        {
            if (currentState != IAState.ATTACK && currentState != IAState.FIND && currentState != IAState.CHASE)
            {
                timerShip -= Time.deltaTime;
                if (timerShip <= 0f)
                {
                    timerShip = timeForShip;
                    canEnterShip = true;
                }
            }
        }
    }

    public void ResetShipTimer()
    {
        canEnterShip = false;
        timerShip = timeForShip;
    }

    public void ResetAttackedTimer()
    {
        isAttacked = true;
        timerAttacked = timeForAttacked;
    }

    /// <summary>
    /// The attacked flag clears once timeForAttacked seconds have passed outside the combat states.
    /// TakeDamage restarts the countdown.
    /// </summary>
    void AttackedTimer()
    {
        if (isAttacked)
        {
            if (currentState != IAState.ATTACK && currentState != IAState.FIND && currentState != IAState.CHASE)
            {
                timerAttacked -= Time.deltaTime;
                if (timerAttacked <= 0f)
                {
                    timerAttacked = timeForAttacked;
                    isAttacked = false;
                }
            }
        }
    }

    /// <summary>
    /// A new objective is chosen at random over the whole array when there is none, or when the
    /// current one has durability 0 or less. The stored index is then used on whatever array is
    /// passed in.
    /// </summary>
    public GameObject FindObjectif(Transform[] targets)
    {
        if (objectifTarget < 0)
        {
            objectifTarget = Random.Range(0, targets.Length);
        }
        else
        {
            if (!ObjectifAvailable(targets[objectifTarget]))
            {
                objectifTarget = Random.Range(0, targets.Length);
            }
        }        
        return targets[objectifTarget].gameObject;
    }

    bool ObjectifAvailable(Transform objectif)
    {
        if (objectif.GetComponent<CS_Objectif>().durability > 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool IsTargetHuman(GameObject target, List<GameObject> targetsAI, List<GameObject> targetsPlayer)
    {
        if (target != null) //target trouver (ennemi)
        {
            if (targetsAI.Contains(target) || targetsPlayer.Contains(target))
            {
                return true;
            }
        }
        return false;
    }

    public bool IsTargetPlayer(GameObject target)
    {
        if (target != null) //target trouver (ennemi)
        {
            if (team == Team.BLUE)
            {
                if (ServerGameManager.instance.redTeamGroundPlayer.Contains(target))
                {
                    return true;
                }
            }
            else
            {
                if (ServerGameManager.instance.blueTeamGroundPlayer.Contains(target))
                {
                    return true;
                }
            }
        }
        return false;
    }

    public bool IsTargetObjectif(GameObject target, Transform[] objectifs)
    {
        if (target != null)
        {
            foreach (Transform transform in objectifs)
            {
                if (transform == target.transform)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public bool IsTargetShip(GameObject target, SP_ShipSystem[] ships)
    {       
        foreach (SP_ShipSystem ship in ships)
        {
            if (ship != null)
            {
                if (ship.gameObject == target || manager.GetCockpit(ship.gameObject) == target)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Squared distances are compared, so no square root is taken. For example, a range of 20 is
    /// tested against 400.
    /// </summary>
    public bool IsTargetInRange(GameObject target)
    {
        if (Vector3.SqrMagnitude(transform.position - target.transform.position) <= (range * range))
        {
            return true;
        }
        return false;
    }

    public bool CanShootTarget(GameObject target, bool isObjectif)
    {
        if (isObjectif)
        {
            // For an objective, the point tested is the first child of its second child, not the
            // objective's root.
            return CanShoot(target.transform.GetChild(1).GetChild(0).gameObject);
        }
        else
        {
            return CanShoot(target);
        }
    }

    bool CanShoot(GameObject target)
    {
        // It aims 0.25 units above the target's pivot. The distance check is measured from the
        // shoot point, and the ray returns true only if the first thing it hits on the mask is the
        // target itself.
        Vector3 targetHitPos = target.transform.position + Vector3.up * 0.25f;
        Vector3 shotDir = targetHitPos - weaponController.shootPoint.position;
        
        RaycastHit hit;
        if (shotDir.magnitude <= range)
        {
            if (Physics.Raycast(weaponController.shootPoint.position, shotDir, out hit, 100f, layerMask))
            {
                if (hit.transform.gameObject == target)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public bool IsTargetInFront(GameObject target, float angle)
    {       
        if (IsTargetInRange(target))
        {
            Vector3 vectorTarget = target.transform.position - transform.position;
            if (Vector3.Angle(transform.forward, vectorTarget) < angle)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// This follows where the shoot point is facing now, not the direction to the target. It
    /// becomes true only once Find has turned the soldier and the shoot point onto currentTarget.
    /// </summary>
    public bool IsTargetInSight()
    {
        RaycastHit hit;
        Ray forward = new Ray(weaponController.shootPoint.position, weaponController.shootPoint.forward);
        if (Physics.Raycast(forward, out hit, 100f, layerMask))
        {
            if (hit.transform.gameObject == currentTarget)
            {
                return true;
            }
        }
        return false;
    }

    bool IsAttackerFromAnotherTeam(GameObject attacker)
    {
        if (attacker != null)
        {
            if (team == Team.BLUE)
            {
                if (ServerGameManager.instance.redTeamGroundPlayer.Contains(attacker) || manager.redAI.Contains(attacker))
                {
                    return true;
                }
            }
            else
            {
                if (ServerGameManager.instance.blueTeamGroundPlayer.Contains(attacker) || manager.blueAI.Contains(attacker))
                {
                    return true;
                }
            }
        }
        return false;
    }

    bool IsAttackerTurret(GameObject attacker)
    {
        if (attacker != null)
        {
            TT_TurretSystem turret = attacker.GetComponent<TT_TurretSystem>();
            if (turret != null)
            {
                // Turret damage counts as coming from an enemy only when the turret's current
                // gunner belongs to the other team.
                return IsAttackerFromAnotherTeam(turret.NetworkcurrentGunner);
            }
        }
        return false;
    }

    void StopFocusObjectif()
    {
        // currentTarget must have a CS_Objectif component here.
        if (currentTarget.GetComponent<CS_Objectif>().durability <= 0)
        {
            currentTarget = null;
            objectifTarget = -1;
        }
    }

    void Move()
    {
        if (currentTarget != null)
        {
            agent.SetDestination(currentTarget.transform.position);
        }
    }

    /// <summary>
    /// ATTACK and FIND stop the agent. USE_SHIP and CHASE run at 4 × moveFactor while there is
    /// stamina and it isn't recharging, and walk otherwise. For example, a moveFactor of 0.8 gives
    /// a run of 3.2 and a walk of 1.6.
    /// </summary>
    void SetSpeed()
    {
        if (currentState == IAState.ATTACK || currentState == IAState.FIND)
        {
            agent.isStopped = true;
        }
        else if (currentState == IAState.USE_SHIP || currentState ==  IAState.CHASE)
        {
            agent.isStopped = false;
            if (stamina > 0f && !rechargeStamina) 
            {
                if (weapon != null)
                {
                    agent.speed = 4f * weapon.moveFactor;
                }
                else
                {
                    agent.speed = 4f;
                }
            }
            else
            {
                WalkSpeed();
            }
        }
        else
        {
            WalkSpeed();
        }       
        StaminaManagement();
    }

    void WalkSpeed()
    {
        agent.isStopped = false;
        agent.speed = 2f * weapon.moveFactor;
    }

    /// <summary>
    /// sprinting is the value SetSprintParameters left from the previous frame. Any drop below
    /// staminaMax while not sprinting sets rechargeStamina, which holds the soldier to walking. The
    /// flag clears only when stamina rises past staminaMax and is clamped back to it.
    /// </summary>
    void StaminaManagement()
    {
        if (sprinting)
        {
            stamina -= decreaseStamina * Time.deltaTime;
        }
        else
        {
            if (stamina < staminaMax)
            {
                stamina += regenStamina * Time.deltaTime;
                rechargeStamina = true;
            }
            else
            {
                if (stamina != staminaMax)
                {
                    stamina = staminaMax;
                    rechargeStamina = false;
                }
            }
        }
    }

    void SetSprintParameters()
    {
        // A speed of 3 or more counts as sprinting, so the walk speed of 2 × moveFactor stays
        // under it unless moveFactor is 1.5 or higher.
        if (agent.velocity.magnitude >= 3f)
        {
            sprinting = true;
        }
        else
        {
            sprinting = false;
        }
    }

    public void Patrol(List<GameObject> patrolPoints)
    {
        // Once the soldier is within about 2.24 units of the point (5 when squared), it picks a
        // new random point, which can be the same one again.
        if (Vector3.SqrMagnitude(transform.position - patrolPoints[direction].transform.position) <= 5f)
        {
            direction = Random.Range(0, patrolPoints.Count);
        }
    }

    /// <summary>
    /// Each frame the soldier turns halfway toward the target, so how fast it turns depends on the
    /// frame rate. The shoot point is aimed only once the target is in range and within 30 degrees
    /// of the soldier's forward direction.
    /// </summary>
    void Find()
    {        
        //turret
        Quaternion targetRotationTurret = Quaternion.LookRotation(FindVector(transform), Vector3.up);
        transform.rotation = Quaternion.Slerp(transform.rotation, targetRotationTurret, 0.5f);

        //canon
        if (IsTargetInFront(currentTarget, 30f))
        {
            Quaternion targetCanon = Quaternion.LookRotation(FindVector(weaponController.shootPoint), Vector3.up);
            weaponController.shootPoint.rotation = Quaternion.Slerp(weaponController.shootPoint.rotation, targetCanon, 0.5f);
        }
    }

    Vector3 FindVector(Transform dir)
    {
        // Player targets are aimed at one unit above their pivot.
        if (IsTargetPlayer(currentTarget))
        {
            return currentTarget.transform.position + Vector3.up - dir.transform.position;
        }
        else
        {
            return currentTarget.transform.position - dir.transform.position;
        }
    }

    private bool attack = true;
    private Coroutine shooting;
    void Attack()
    {
        // An empty magazine ends the attack before any shot is scheduled.
        if (weapon.curMagazineAmmo <= 0)
        {
            IsNotAttacking();
            return;
        }
        if (attack)
        {
            shooting = StartCoroutine(Shoot());
        }
    }

    IEnumerator<WaitForSeconds> Shoot()
    {
        // attack is set to false at once, so later ATTACK frames don't start a second coroutine.
        // After one second, the soldier fires with a spread of 0.03 and then calls IsNotAttacking,
        // which sets attack back to true for the next shot.
        attack = false;
        yield return new WaitForSeconds(1f);
        weapon.curSpreadFactor = 0.03f;
        weaponController.StartShoot();
        IsNotAttacking();
    }

    void IsNotAttacking()
    {
        // A shot still pending from ATTACK is dropped with it.
        if (shooting != null) StopCoroutine(shooting);
        weaponController.StopShoot();
        attack = true;
    }

    void Regen()
    {
        // After timeForRegen seconds with no damage, hp goes straight back to maxHp. TakeDamage
        // restarts this wait.
        if (hp != maxHp)
        {
            timerRegen -= Time.deltaTime;
            if (timerRegen <= 0f)
            {
                hp = maxHp;
                timerRegen = timeForRegen;
            }
        }
    }

    public void TakeDamage(float damage, Vector3 _hitPoint, GameObject attacker)
    {
        // Damage counts only if it comes from an enemy player or AI, or from a turret manned by an
        // enemy; anything else is ignored. When it counts, the attacker, or the turret itself,
        // becomes the target, the ship plan is dropped and allies are called for help.
        if ((attacker != null && IsAttackerFromAnotherTeam(attacker)) || IsAttackerTurret(attacker))
        {
            currentTarget = attacker;

            hp -= damage;
            timerRegen = timeForRegen;
            ResetAttackedTimer();
            ResetShipTimer();
            manager.CallForHelp(this);
        }
    }

    void UpdateAnimation()
    {
        SetVelocity();
    }

    void SetVelocity()
    {
        SetSprintParameters();
        animator.SetBool("IsSprinting", sprinting);
        // The Animator is given the sprint flag and the agent's actual speed.
        animator.SetFloat("VelocityZ", agent.velocity.magnitude);
    }
    
    public Team GetTeam()
    {
        return team;
    }
    
    public float GetLife()
    {
        return hp;
    }
}
