using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AteroidRandomRotation : MonoBehaviour
{
    [SerializeField] private Vector2 speedRotation;
    private float speed = 0;

    void Start()
    {
        // Each asteroid spins at its own fixed speed picked from the x to y range.
        speed = Random.Range(speedRotation.x, speedRotation.y);
        StartCoroutine(Rotate());
    }


    WaitForSeconds timecd = new WaitForSeconds(0.1f);
    IEnumerator Rotate()
    {
        // Rotates about ten times a second about its own forward axis, a tenth of speed each time;
        // disabling it ends the coroutine for good.
        while(isActiveAndEnabled)
        {
            yield return timecd;
            transform.Rotate(Vector3.forward, speed * 0.1f);
        }
    }
}
