/*
 * Single-method contract that assigns a targeter GameObject, which defaults to null.
 */
using UnityEngine;

public interface ITargetable
{
    void SetTarget(GameObject targeter = null);
}
