/*
 * Keeps attack positions around an object as offsets, plus an engage radius and a retreat radius
 * around them. Start turns each offset by the object's rotation and scale once, and every getter
 * then adds the current position, so the points follow the object's movement but not later
 * rotation. Callers can look up one point by index, all points, or the point nearest a given
 * position. Start also records whether a Rigidbody makes the object mobile. Selecting the object
 * draws the points and radii in the scene view.
 */
using System.Collections.Generic;
using UnityEngine;

public class AttackPoints : MonoBehaviour
{
    public List<Vector3> attackPoints = new List<Vector3>();

    [SerializeField]
    private Vector3 attackPoint = Vector3.zero;

    [SerializeField]
    private float retreatRadius = 10;

    [SerializeField]
    private float engageRadius = 10;
    
    public float EngageRadius
    {
        get
        {
            return engageRadius;
        }
    }

    public float RetreatRadius
    {
        get
        {
            return retreatRadius;
        }
    }

    public Vector3 AttackPoint
    {
        get
        {
            // Multiplying by the matrix turns the Vector3 into a Vector4 with w of zero, so only
            // rotation and scale apply; the position is added afterwards.
            return (Vector3)(transform.localToWorldMatrix * attackPoint) + transform.position;
        }
    }

    public bool isMobile;

    public Vector3 GetAttackPoint(int i = 0)
    {
        if (attackPoints.Count > 0)
        {
            return attackPoints[i] + transform.position;
        }

        return Vector3.zero;
    }

    public Vector3[] GetAttackPoints()
    {
        if (attackPoints.Count > 0)
        {
            Vector3[] points = new Vector3[attackPoints.Count];

            for (int i = 0; i < attackPoints.Count; i++)
            {
                points[i] = (transform.position + attackPoints[i]);
            }
            
            return points;
        }

        return null;
    }

    public Vector3 GetClosestAttackPoint(Vector3 position)
    {
        // With an empty list no distance is ever smaller, and the result stays at positive
        // infinity.
        Vector3 closestPoint = Vector3.positiveInfinity;
        float closestDistance = float.MaxValue;

        foreach (Vector3 point in attackPoints)
        {
            Vector3 comparedPoint = transform.position + point;
            float dist = Vector3.Distance(position, comparedPoint);

            if (dist < closestDistance)
            {
                closestDistance = dist;
                closestPoint = comparedPoint;
            }
        }

        return closestPoint;
    }
    
    void Start()
    {
        isMobile = TryGetComponent(out Rigidbody _);

        for (int i = 0; i < attackPoints.Count; i++)
        {
            attackPoints[i] = transform.localToWorldMatrix * attackPoints[i];
        }
    }
    
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(AttackPoint, retreatRadius);
        
        foreach (Vector3 point in attackPoints)
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawSphere(transform.position + point, 1);

            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(transform.position + point, engageRadius);
        }
    }
}
