/*
 * Moves a fired projectile along its forward axis every physics step and finds hits by casting a
 * ray ahead. A gun calls InitProjectile right after spawning it, and missiles also get a target
 * through SetTarget. A bullet damages the first IDamageable it hits outside its owner, leaves a
 * decal, plays an impact sound and destroys itself. A missile steers toward its target in Update
 * and explodes on contact, unless a Decoy hit sent it off course; then it turns away and explodes
 * on a timer. While homing, it raises the target ship's isTargetedByMissile flag and, within 60
 * units, its isMissileClose flag.
 */
using UnityEngine;
using Mirror;

public class SP_Projectile : NetworkBehaviour
{
    [SerializeField] SoundManager soundManager;
    [Header("Projectile")]
    ShipWeapons.GunType type;
    float speed;
    float damage;
    GameObject pfDecal;
    [SerializeField] LayerMask layerMask;
    Vector3 lastPos;
    /// <summary>
    /// Owner of the shot: its colliders are excluded from hits and it is credited as the damage
    /// source.
    /// </summary>
    public GameObject dammager;

    /// <summary>
    /// Set only through SetTarget. Missile steering and the target ship's warning flags both depend
    /// on it.
    /// </summary>
    public GameObject target;

    [Header("Missile")]
    [SerializeField] bool isMissile;
    [SerializeField] float rotationSpeed;
    [SerializeField] GameObject PS_explosion;
    [SerializeField] GameObject PS_smoke;
    /// <summary>
    /// Seconds a deviated missile keeps flying before it explodes. RotateMissile counts it down and
    /// never restores it.
    /// </summary>
    [SerializeField] float timeToExplodeDeviated;
    [SerializeField] LayerMask layerMaskMissile;


    [Header("Misc")]
    [SerializeField] GameObject cameraShakeArea;

    /// <summary>
    /// Update steers a missile only after InitProjectile has run.
    /// </summary>
    bool isInit;
    /// <summary>
    /// Set when a missile's ray hits a Decoy-tagged collider. RotateMissile then flies away from
    /// the target, and contact hits no longer explode it.
    /// </summary>
    bool deviate;

    Rigidbody rb;
    /// <summary>
    /// Keeps RotateMissile from raising the target's flags again once MissileExplode has cleared
    /// them.
    /// </summary>
    bool missileExplode = false;

    #region Init Projectil

    /// <summary>
    /// Until this runs, speed is 0, so FixedUpdate sets zero velocity and the ray has zero length.
    /// </summary>
    public void InitProjectile(float _damage, float _speed, GameObject _pfDecal, LayerMask _layerMask,GameObject _dammager,ShipWeapons.GunType _type)
    {
        lastPos = transform.position;
        damage = _damage;
        speed = _speed;
        pfDecal = _pfDecal;
        layerMask = _layerMask;
        dammager = _dammager;
        type = _type;
        isInit = true;
    }

    /// <summary>
    /// A null argument is ignored, so any earlier target is kept.
    /// </summary>
    public void SetTarget(GameObject _target)
    {
        if(_target != null)
            target = _target;
    }

    private void Start()
    {
        rb = GetComponent<Rigidbody>();
        // The shake area stays hidden until an impact activates and detaches it.
        cameraShakeArea.SetActive(false);
    }

    private void Update()
    {
        if (isInit && isMissile)
        {
            RotateMissile();
        }
    }
    #endregion

    #region Bullet Type
    void PerformShoot()
    {
        if (!isMissile)
        {
            // The ray length is the distance covered in one physics step. For example, speed 500
            // with a fixedDeltaTime of 0.02 gives a 10-unit ray, so a fast bullet checks the
            // stretch it is about to cross.
            if (Physics.Raycast(transform.position, transform.forward * speed * Time.fixedDeltaTime, out RaycastHit hit, speed * Time.fixedDeltaTime, layerMask))
            {
                // IndexOf returns -1 when the hit collider is not one of the owner's child
                // colliders. Only then is damage applied and the object destroyed in this block.
                if (hit.collider != null && dammager != null && System.Array.IndexOf(dammager.GetComponentsInChildren<Collider>(), hit.collider) < 0)
                {
                    // The search starts at the hit collider and goes up through its parents. The
                    // collider's own transform is tried again as a fallback.
                    IDamageable hitComp = hit.collider.transform.GetComponentInParent<IDamageable>();
                    if (hitComp == null)
                        hitComp = hit.collider.transform.GetComponent<IDamageable>();
                    if (hitComp != null)
                        hitComp.TakeDamage(damage, hit.point, dammager);
                    Destroy(gameObject);
                }

                // The decal gets a random world-z offset of up to 0.1. It is parented to the hit
                // object's root so it moves with that object.
                Instantiate(pfDecal, hit.point + new Vector3(0, 0, Random.Range(-0.1f, 0.1f)), Quaternion.LookRotation((hit.normal)), hit.collider.transform.root);

                switch(type)
                {
                    case ShipWeapons.GunType.Laser:
                        soundManager.PlaySoundOneTime("LaserImpact");
                        break;
                    case ShipWeapons.GunType.Repeater:
                        soundManager.PlaySoundOneTime("RepeaterImpact");
                        break;
                    case ShipWeapons.GunType.Gatling:
                        soundManager.PlaySoundOneTime("GatlingImpact");
                        break;
                    case ShipWeapons.GunType.Canon:
                        soundManager.PlaySoundOneTime("CanonImpact");
                        break;
                }

                // The sound manager and shake area are detached before the projectile is destroyed
                // so they outlive it: 2 seconds for the impact sound and 1 second for the shake.
                soundManager.transform.SetParent(null);
                cameraShakeArea.SetActive(true);
                cameraShakeArea.transform.SetParent(null);
                Destroy(cameraShakeArea, 1f);
                Destroy(soundManager.gameObject, 2f);
                Destroy(gameObject);


            }

            lastPos = transform.position;
        }
        else
        {
            // Missiles use a fixed 3-unit ray instead of the per-step distance used by bullets.
            if (Physics.Raycast(transform.position, transform.forward, out RaycastHit hit, 3, layerMask))
            {
                // The root comparison keeps a missile from hitting anything in the object tree of
                // the ship that fired it.
                if (hit.collider != null && hit.collider.GetComponentsInChildren<Collider>() != dammager.GetComponentsInChildren<Collider>() && hit.collider.transform.root.gameObject != dammager.transform.root.gameObject)
                {
                    IDamageable hitComp = hit.collider.transform.GetComponentInParent<IDamageable>();
                    if (hitComp != null)
                        hitComp.TakeDamage(damage, hit.point, dammager);
                    // A Decoy still takes damage if it has an IDamageable. After that, deviate
                    // stays true, and this and every later contact skip MissileExplode.
                    if(hit.collider.tag == "Decoy")
                    {
                        deviate = true;
                    }
                    if(!deviate)
                    {
                        MissileExplode();
                    }
                }

                Instantiate(pfDecal, hit.point + new Vector3(0, 0, Random.Range(-0.1f, 0.1f)), Quaternion.LookRotation((hit.normal)), hit.collider.transform.root);
            }
        }
    }

    /// <summary>
    /// Velocity is reset each physics step along the current forward, so the rotation from
    /// RotateMissile bends the flight path. The hit check then runs from the updated pose.
    /// </summary>
    private void FixedUpdate()
    {
        rb.velocity = transform.forward * speed;
        PerformShoot();
    }

    /// <summary>
    /// Clears the target ship's missile flags so its warning stops. It then detaches the sound,
    /// smoke, explosion and shake objects with delayed destruction so they finish playing after the
    /// missile object is gone.
    /// </summary>
    private void MissileExplode()
    {
        missileExplode = true;
        if(target != null && target.transform.root.GetComponent<SP_ShipSystem>() != null)
        { 
            target.transform.root.GetComponent<SP_ShipSystem>().isTargetedByMissile = false;
            target.transform.root.GetComponent<SP_ShipSystem>().isMissileClose = false;
        }
        soundManager.PlaySoundOneTime("MissileImpact");
        soundManager.transform.SetParent(null);
        Destroy(soundManager.gameObject, 2f);
        PS_smoke.transform.SetParent(null);
        Destroy(PS_smoke, 2f);
        Destroy(PS_explosion, 3f);
        PS_explosion.transform.SetParent(null);
        PS_explosion.GetComponent<ParticleSystem>().Play();
        cameraShakeArea.SetActive(true);
        cameraShakeArea.transform.SetParent(null);
        Destroy(cameraShakeArea, 1f);
        Destroy(gameObject);
    }

    private void RotateMissile()
    {
        if(target != null)
        {
            Quaternion lookRotation;
            if(deviate)
            {
                // A deviated missile turns at a fixed 200 degrees per second, whatever
                // rotationSpeed was serialized.
                rotationSpeed = 200;
                timeToExplodeDeviated -= Time.deltaTime;
                if(timeToExplodeDeviated <= 0)
                {
                    MissileExplode();
                }
                // Position minus target position points away from the target, so a deviated
                // missile turns away from it.
                lookRotation = Quaternion.LookRotation(transform.position - target.transform.position);
                // RotateTowards caps each frame's turn at rotationSpeed * deltaTime degrees; at
                // 200 degrees per second and 60 frames per second, that is about 3.3 degrees.
                rb.MoveRotation(Quaternion.RotateTowards(transform.rotation, lookRotation, rotationSpeed * Time.deltaTime));
            }
            else
            {
                Vector3 direction = target.transform.position - transform.position;
                if (target.transform.root.GetComponent<SP_ShipSystem>() != null && !missileExplode)
                {
                    target.transform.root.GetComponent<SP_ShipSystem>().isTargetedByMissile = true;
                    float distanceToShip = Vector3.Distance(target.transform.position, transform.position);
                    Vector3 directionShip = target.transform.position - transform.position;
                    // Scaling the unit vector by the distance gives back the same vector, so its
                    // magnitude is the distance to the target.
                    directionShip = directionShip.normalized * distanceToShip;

                    // The close flag follows distance every frame. At 45 units it is set, and at
                    // 80 units it is cleared again.
                    if (directionShip.magnitude <= 60 )
                        target.transform.root.GetComponent<SP_ShipSystem>().isMissileClose = true;
                    else
                        target.transform.root.GetComponent<SP_ShipSystem>().isMissileClose = false;
                }

                lookRotation = Quaternion.LookRotation(direction);
                rb.MoveRotation(Quaternion.RotateTowards(transform.rotation, lookRotation, rotationSpeed * Time.deltaTime));
            }

        }

    }
    #endregion
}
