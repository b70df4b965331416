using UnityEngine;
using System.Collections.Generic;
using Mirror;

public class TurretIA : NetworkBehaviour
{
    [SerializeField]
    private float rotationSpeed = 2;

    private float sqrTargetDst = Mathf.Infinity;

    [SerializeField]
    private float distViewTargets = 200.0f;

    [SerializeField]
    private float distShotTargets = 30.0f;

    // Timer entre chaque recherche d'entre
    private float timerTargetFollowingMax = 5f;

    // Le mask physic (doit toucher ennemies leurs shields ET leur mesh)
    [SerializeField]
    private LayerMask layerAim;

    // Choisi l'entite le plus proche en cas de multiple presence entre joueur
    [SerializeField]
    private bool nearestMode;

    // La cible visee
    [SerializeField]
    private Transform target;

    [SerializeField]
    private TT_TurretSystem turretSys;

    // Les scripts
    private List<ShipWeapons> sw;
    private List<ShipWeapons> sg;
    private List<ShipWeapons> sc;

    // Team
    private Team team;

    // Sert a choisir si la tourelle a ete enclenchee sur un navire(moitie version standalone pour le moment)
    private bool turretInShip = false;

    // Timer qui se declanche

    private float timerTargetFollowing;

    // Voit la cible oui/non
    [SerializeField]
    private bool canSeeTarget = false;




    // Permet d'avoir des update plus reguliere
    protected bool UpdateTimer(ref float Timer, float timerMax)
    {
        // Counts down each frame and reports true once per period, then rearms to timerMax; for
        // example, with timerMax 5 this returns true about every 5 seconds.
        Timer -= Time.deltaTime;
        bool endTimer = Timer <= 0.0f;
        if (endTimer)
        {
            Timer = timerMax;
        }
        return endTimer;
    }





    // Tirer
    private void Shoot()
    {
        // Compares squared distances to avoid a square root; with distShotTargets 30, firing
        // starts inside 900 squared units.
        if (target != null && sqrTargetDst < (distShotTargets * distShotTargets))
        {
            if (sw.Count >= 1)
            {
                foreach (ShipWeapons tir in sw)
                {
                    tir.isFiring();
                }
            }
            if (sg.Count >= 1)
            {
                foreach (ShipWeapons tir in sg)
                {
                    tir.isFiring();
                }
            }

            if (sc.Count >= 1)
            {
                foreach (ShipWeapons tir in sc)
                {
                    tir.isFiring();
                }
            }
        }
    }

    private void RotateWeapon()
    {
        if (target == null) { return; }

        // Calcul de ou il sera au moment ou les obus arrivent
        // calcul de la distance entre le firepoint et le model
        Vector3 dir = target.position - turretSys.Referential.position;
        float distance = dir.magnitude;

        // Estimation de la vitesse moyenne des obus
        float estimatedShellVelocity = 300f;

        // On inverse la vitesse moyenne des obus pour obtenir la vitesse sec/m
        float shellDuration = distance / estimatedShellVelocity;
        if (target.TryGetComponent<Rigidbody>(out Rigidbody rg))
        {
            // Calcul du vecteur de prediction => sommaire
            // Vitesse * timesec + position cible = pos estimer en cas de deplacement lineare
            dir = (target.position + rg.velocity * shellDuration) - turretSys.Referential.position;
        }

        // Rotation 
        Vector3 referentialdir = Quaternion.AngleAxis(Mathf.Min(Vector3.Angle(dir, turretSys.Referential.forward), 180.0f), Vector3.Cross(turretSys.Referential.forward, dir)) * turretSys.Referential.forward;
        Quaternion qtarget = Quaternion.LookRotation(turretSys.Referential.worldToLocalMatrix * referentialdir, Vector3.up);

        // Annule la rotation sur l'axe X
        if (Vector3.Dot(dir, turretSys.Referential.up) <= 0.001f) { qtarget.eulerAngles = new Vector3(0, qtarget.eulerAngles.y, qtarget.eulerAngles.z); }


        // Each pivot moves only a fraction of the way toward qtarget per frame, scaled by
        // rotationSpeed, and keeps only its own axis.
        turretSys.GetYRotationPoint.localEulerAngles = new Vector3(0, Quaternion.Lerp(turretSys.GetYRotationPoint.localRotation, qtarget, Time.deltaTime * rotationSpeed).eulerAngles.y, 0);
        turretSys.GetXRotationPoint.localEulerAngles = new Vector3(Quaternion.Lerp(turretSys.GetXRotationPoint.localRotation, qtarget, Time.deltaTime * rotationSpeed).eulerAngles.x, 0, 0);
    }

    // Cherche si il y a des entites proche dans la scenes
    private Transform ChangeTarget()
    {
        SP_ShipSystem[] list = ShipEntityManager.Instance.shipList;
        if (list.Length == 0) { return null; }
        List<Transform> listMember = new List<Transform>();


        // Choisit la cible avec la plus faible distance si active
        Transform tr = null;
        float minst = float.MaxValue;
        foreach (var item in list)
        {
            if (item != null && item.team != team)
            {
                // Squared distance, compared against the squared view radius below.
                float dst = Vector3.SqrMagnitude(item.transform.position - transform.position);
                if (dst <= distViewTargets * distViewTargets)
                {
                    // la distance
                    if (tr == null || dst < minst)
                    {
                        tr = item.transform;
                        minst = dst;
                    }
                    listMember.Add(item.transform);
                }
            }
        }

        // In nearest mode the closest enemy in range wins; otherwise a random enemy in range is
        // picked, so the target may change at each retarget even when several are equally valid.
        if (nearestMode) { return tr; }
        else
        {
            if (listMember.Count != 0)
            {
                return listMember[Random.Range(0, listMember.Count)];
            }
            else { return null; }
        }
    }

    // Recherche une nouvelle entite
    private void AcquireTarget()
    {
        if (target != null)
        {
            // sqrTargetDst is only refreshed here, and Shoot relies on it for the firing range
            // check.
            sqrTargetDst = Vector3.SqrMagnitude(target.position - transform.position);

            // Soit cool down fini pour changer de cible soit l'entite est partie trop loin
            if (UpdateTimer(ref timerTargetFollowing, timerTargetFollowingMax) || sqrTargetDst > distViewTargets * distViewTargets)
            {
                // Retargeting can return null when no enemy is in view range, which stops aiming
                // and firing.
                target = ChangeTarget();
            }
        }
        else
        {
            target = ChangeTarget();
        }
    }

    // Permet de voir une cible et ne l'attaquer que si il ya a ligne de vu
    private void SeeTarget()
    {
        if (target != null)
        {
            Vector3 direction = target.position - transform.position;
            RaycastHit hit;
            // Only the first collider hit on layerAim counts, and only the target's own colliders
            // give sight; canSeeTarget keeps its old value when the ray hits nothing.
            if (Physics.Raycast(transform.position, direction, out hit, distViewTargets, layerAim.value))
            {
                if (hit.collider != null)
                {
                    if (turretSys.Networklink != null)
                    {
                        // A hit on the turret's own ship is rejected, so a turret mounted on a
                        // ship never fires through its own hull.
                        if (hit.collider.transform.root.gameObject != turretSys.Networklink.gameObject && hit.collider.transform.root == target.root)
                        {
                            // Tourelle attache sur un navire, donc si on rentre dans le navire ca fait de l'autotir sur le navir
                            // Verif si ce nest pas le navire
                            canSeeTarget = true;
                        }
                        else
                        {
                            // Le navire
                            canSeeTarget = false;
                        }
                    }
                    else
                    {
                        // Pas de navire
                        if (hit.collider.transform.root.gameObject != gameObject && hit.collider.transform.root == target.root)
                        {
                            canSeeTarget = true;
                        }
                        else
                        {
                            canSeeTarget = false;
                        }
                    }
                }
            }
        }
    }








    // Recherche le script d'arme du navire correspondant en faisant la recherche une seul fois au debut
    private void Start()
    {
        sw = GetComponent<ShipGunManagement>().repeaterScripts;
        sg = GetComponent<ShipGunManagement>().gatlingScripts;
        sc = GetComponent<ShipGunManagement>().canonScripts;
        team = GetComponent<TT_TurretSystem>().team;
        // A random starting timer staggers retargeting between turrets so they do not all switch
        // targets on the same frame.
        timerTargetFollowing = Random.Range(0, timerTargetFollowingMax);
    }
    // Update is called once per frame
    private void Update()
    {
        // Targeting and firing run only on the server.
        if (!isServer) { return; }
        // AcquiredTarget (changement de cible)
        // Soit la tourelle est autonome
        if (!turretInShip) { AcquireTarget(); }
        // Soit elle est sur un navire + vaisseau pas dans le hangar
        else { if (turretSys.Networklink != null && !turretSys.Networklink.GetComponent<SP_ShipSystem>().canLand) { AcquireTarget(); } }

        // vu target
        SeeTarget();

        // Rotation
        if (canSeeTarget && target != null)
        {
            RotateWeapon();

            // Guner
            Shoot();
        }

    }

    // Debugage system
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(transform.position, distViewTargets);
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, distShotTargets);
        if (target != null)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawRay(transform.position, target.position - transform.position);
        }
    }
}
