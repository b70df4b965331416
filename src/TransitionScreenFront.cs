/*
 * Front-layer overlay that works like the back one: its coroutines fade a CanvasGroup in or out at
 * speed alpha units per second, and the last Awake sets instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TransitionScreenFront : MonoBehaviour
{
    public static TransitionScreenFront instance;

    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private float speed = 1;

    private void Awake()
    {
        instance = this;
    }

    public IEnumerator StartTransitionCoroutine() {
        // Each fade resets alpha first, so interrupting a fade-in with a fade-out jumps straight
        // to opaque.
        canvasGroup.alpha = 0;

        while (canvasGroup.alpha < 1)
        {
            canvasGroup.alpha += speed * Time.deltaTime;

            yield return null;
        }

        canvasGroup.alpha = 1;
    }

    public IEnumerator EndTransitionCoroutine()
    {
        canvasGroup.alpha = 1;

        while(canvasGroup.alpha > 0)
        {
            canvasGroup.alpha -= speed * Time.deltaTime;

            yield return null;
        }

        canvasGroup.alpha = 0;
    }
}
