/*
 * Holds the references one spawned gun model needs, such as its muzzle, sight anchors, helpers and
 * animator, and plays its shoot trigger.
 */
using UnityEngine;
using Mirror;

public class LocalGun : MonoBehaviour
{
    public Gun gun;
    public bool isFPS;

    [SerializeField] public ParticleSystem muzzleFlash;
    [SerializeField] public Transform shootPoint;
    public WeaponKick weaponKick;
    public WeaponReload weaponReload;
    [SerializeField] public SoundManager sounds;

    [SerializeField] public Transform sightPoint;
    public LocalGunSight localSight;
    [SerializeField] public Transform defaultSightPoint;

    public Animator animator;

    private void Start()
    {
        // The animator is looked up only once at Start, in this object or its children.
        animator = GetComponentInChildren<Animator>();
    }

    public void PlayShootAnimation()
    {
        // Guns without an animator or controller skip the trigger.
        if (animator != null && animator.runtimeAnimatorController != null)
        {
            animator.SetTrigger("Shoot");
        }
    }
}
