/*
 * Holds patrol points and an arrival radius for AI ships, and draws each point and radius in the
 * editor when selected.
 */
using UnityEngine;

public class ShipPatrolPoints : MonoBehaviour
{
    [SerializeField]
    private Transform[] patrolPoints;

    [SerializeField]
    private float arrivedRadius;
    public float ArrivedRadius { get { return arrivedRadius; } }


    public Transform GetRandomPoint()
    {
        // The integer Range leaves out its upper bound, so any point can be chosen; an empty array
        // gives index 0, which is out of range.
        return patrolPoints[Random.Range(0, patrolPoints.Length)];
    }

    public Transform[] GetAttackPoints()
    {
        // The serialized array itself is returned, not a copy.
        return patrolPoints;
    }


    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        foreach (Transform point in patrolPoints)
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawSphere(point.position, 1);
            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(point.position, ArrivedRadius);
        }
    }
}
