/*
 * Fires decorative volleys: after a random interval drawn from minMax, it spawns one
 * CS_FakeProjectile per target and then draws a new interval.
 */
using System.Collections.Generic;
using UnityEngine;

public class CS_FakeFire : MonoBehaviour
{
    [SerializeField] private GameObject pfProjectile;
    [SerializeField] private List<Transform> targets;

    [SerializeField] private Vector2 minMax;
    [SerializeField] private float fireRate;
    private float curfireRate;

    private void Start()
    {
        fireRate = Random.Range(minMax.x, minMax.y);
        curfireRate = 0;
    }

    void Update()
    {
        curfireRate += Time.deltaTime;
        if (curfireRate >= fireRate)
        {
            foreach (Transform target in targets)
            {
                // Each component lies between 0 and 100; half the vector offsets the spawn point
                // and the full vector offsets the point the projectile aims at.
                Vector3 random = new Vector3(Random.Range(0f, 100f), Random.Range(0f, 100f), Random.Range(0f, 100f));
                var projectile = Instantiate(pfProjectile, transform.position + random / 2, transform.rotation);
                projectile.GetComponent<CS_FakeProjectile>().Init(gameObject, target, random);
            }
            curfireRate = 0;
            fireRate = Random.Range(minMax.x, minMax.y);
        }
    }

}
