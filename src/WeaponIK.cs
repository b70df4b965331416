/*
 * Holds two Inspector-assigned hand target transforms; it has no logic.
 */
using UnityEngine;
using UnityEngine.Animations.Rigging;

public class WeaponIK : MonoBehaviour
{
    public Transform rightHandTarget;
    public Transform leftHandTarget;
}
