/*
 * Stores shared agent tuning as a project asset: a collision layer mask, speed and steering-force
 * limits, four behaviour weights, view angle and distances, and a bounding radius.
 */
using UnityEngine;

[CreateAssetMenu]
public class AgentSettings : ScriptableObject
{
    public LayerMask colMask;

    [Header("Forces")] 
    public float maxSpeed = 3;
    public float minSpeed = 1;
    public float maxSteeringForce = 10;

    [Header("Weights")] 
    public float SepWeight = 1;
    public float ColWeight = 3;
    public float TarWeight = 2;
    public float SquWeight = 2;
    
    [Header("View Dst")] 
    public float maxAngleView = 135;
    public float DistViewSep = 3;
    public float DistViewCol = 10;
    
    [Header("Collisions")] 
    public float boundRad = 0.27f;

}
