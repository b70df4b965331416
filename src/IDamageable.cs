/*
 * Contract for anything that takes damage and can report its team and its life.
 */
using UnityEngine;

public interface IDamageable
{
    void TakeDamage(float _damage, Vector3 _hitPoint, GameObject _damager = null);
    Team GetTeam();
    float GetLife();
}
