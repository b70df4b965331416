/*
 * Holds Inspector-assigned Animation Rigging references for a character: two-bone hand IK with
 * hint transforms, plus position and parent constraints for weapon pose and aim; it has no logic.
 */
using UnityEngine;
using UnityEngine.Animations.Rigging;

public class CharacterIK : MonoBehaviour
{
    public RigBuilder rigBuilder;

    public TwoBoneIKConstraint rightHandIK;
    public TwoBoneIKConstraint leftHandIK;

    public Transform rightHint;
    public Transform leftHint;

    public MultiPositionConstraint weaponPosePosConstraint;

    public MultiParentConstraint aimWeaponPoseParentConstraint;
    public MultiPositionConstraint aimWeaponPosePosConstraint;


}
