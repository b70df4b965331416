/*
 * Back-layer overlay whose coroutines fade a CanvasGroup from 0 to 1 or from 1 to 0, at speed
 * alpha units per second; the last Awake sets the static instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TransitionScreenBack : MonoBehaviour
{
    public static TransitionScreenBack instance;

    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private float speed = 1;

    private void Awake() {
        instance = this;
    }

    public IEnumerator StartTransitionCoroutine() {
        canvasGroup.alpha = 0;

        // Speed 1 takes about a second and speed 2 half that; speed must be positive, or the loop
        // never ends.
        while (canvasGroup.alpha < 1)
        {
            canvasGroup.alpha += speed * Time.deltaTime;

            yield return null;
        }

        canvasGroup.alpha = 1;
    }

    public IEnumerator EndTransitionCoroutine() {
        canvasGroup.alpha = 1;

        while (canvasGroup.alpha > 0)
        {
            canvasGroup.alpha -= speed * Time.deltaTime;

            yield return null;
        }

        canvasGroup.alpha = 0;
    }
}
