/*
 * Groups Inspector-assigned Animator and Animation Rigging references for a first-person
 * character: two-bone hand IK with hints, plus separate Rig layers with their targets for aiming,
 * reloading and sprinting; it contains no logic.
 */
using UnityEngine;
using UnityEngine.Animations.Rigging;

public class CharacterIKFPS : MonoBehaviour
{
    public Animator animator;
    public RigBuilder rigBuilder;

    public Rig handRig;

    public TwoBoneIKConstraint rightHandIK;
    public TwoBoneIKConstraint leftHandIK;

    public Transform rightHint;
    public Transform leftHint;

    public Transform weaponPoseTransform;

    public Rig weaponAimRig;
    public Transform weaponAimTransform;

    public Rig weaponReloadRig;
    public MultiPositionConstraint weaponReloadPosConstraint;

    public Rig weaponSprintRig;
    public Transform weaponSprintTransform;
}
