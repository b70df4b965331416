/*
 * Asset holding the tunable values for one ship: whether it has a shield, torque on each axis,
 * thrust in each direction, boost capacity and rates, and the maximum durability, maximum shield
 * and shield cooldown.
 */
using UnityEngine;

[CreateAssetMenu]
public class ShipControlSettings : ScriptableObject
{
    public bool hasShield = false;

    [Header("___Ship Mouvement Settings___")]
    [Header("-> Torque")]
    public float yawTorque = 500.0f;
    public float pitchTorque = 1000.0f;
    public float rollTorque = 1000.0f;
    [Header("-> Thrust")]
    public float thrust = 100.0f;
    public float upDownThrust = 50.0f;
    public float strafeThrust = 50.0f;

    [Header("___Ship Boost Settings___")]
    public float maxBoostAmount = 2.0f;
    public float boostLessRate = 0.25f;
    public float boostRechargeRate = 0.5f;
    public float boostMultiplier = 4.0f;

    [Header("___Ship Health Settings___")]
    public float durabilityMax = 500f;
    public float shieldMax = 1000f;
    public float shieldCooldown = 3f;
}
