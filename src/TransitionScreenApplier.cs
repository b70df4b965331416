/*
 * Runs a full-screen transition on either the front or the back overlay singleton. It fades the
 * cover in, invokes transitionEvent while the screen is hidden, waits timePauseTransition seconds,
 * then fades the cover out. LaunchEndTransition only fades out. Every coroutine is started on the
 * overlay rather than on this component, so the overlay owns it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class TransitionScreenApplier : MonoBehaviour
{
    [SerializeField] private bool transitionIsFront;
    [SerializeField] private float timePauseTransition;
    [SerializeField] private UnityEvent transitionEvent;

    public void LaunchTransition() {
        if (transitionIsFront)
        {
            // Stopping the overlay's coroutines first cancels any transition already running on
            // it, including one begun by another applier.
            TransitionScreenFront.instance.StopAllCoroutines();
            TransitionScreenFront.instance.StartCoroutine(TransitionFrontCoroutine());
        }
        else
        {
            TransitionScreenBack.instance.StopAllCoroutines();
            TransitionScreenBack.instance.StartCoroutine(TransitionBackCoroutine());
        }
    }

    public void LaunchEndTransition() {
        if (transitionIsFront)
        {
            TransitionScreenFront.instance.StopAllCoroutines();
            TransitionScreenFront.instance.StartCoroutine(TransitionScreenFront.instance.EndTransitionCoroutine());
        }
        else
        {
            TransitionScreenBack.instance.StopAllCoroutines();
            TransitionScreenBack.instance.StartCoroutine(TransitionScreenBack.instance.EndTransitionCoroutine());
        }
    }

    private IEnumerator TransitionFrontCoroutine() {
        // Yielding the nested coroutine waits until the fade-in has finished.
        yield return TransitionScreenFront.instance.StartCoroutine(TransitionScreenFront.instance.StartTransitionCoroutine());

        transitionEvent.Invoke();

        // Uses scaled time, so a zero time scale holds the pause.
        yield return new WaitForSeconds(timePauseTransition);

        yield return TransitionScreenFront.instance.StartCoroutine(TransitionScreenFront.instance.EndTransitionCoroutine());
    }

    private IEnumerator TransitionBackCoroutine()
    {
        yield return TransitionScreenBack.instance.StartCoroutine(TransitionScreenBack.instance.StartTransitionCoroutine());

        transitionEvent.Invoke();

        yield return new WaitForSeconds(timePauseTransition);

        yield return TransitionScreenBack.instance.StartCoroutine(TransitionScreenBack.instance.EndTransitionCoroutine());
    }
}
