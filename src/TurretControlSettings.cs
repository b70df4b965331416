/*
 * Asset holding tunable turret values: yaw and pitch torque, the pitch range and the maximum
 * durability.
 */
using UnityEngine;

[CreateAssetMenu]
public class TurretControlSettings : ScriptableObject { // Settings value

    [Header("___Turret Mouvement Settings___")]
    [Header("-> Torque")]
    public float yawTorque = 500f;
    public float pitchTorque = 1000f;
    public float pitchMax = 90f;
    public float pitchMin = -15f;

    [Header("___Turret Health Settings___")]
    public float durabilityMax = 500;
}
