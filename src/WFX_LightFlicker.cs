/*
 * Toggles the attached Light on and off in a loop, waiting at least time seconds between toggles.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Light))]
public class WFX_LightFlicker : MonoBehaviour
{
    // Flicker intervals in secs
    public float time = 0.05f;
    private float timer;
    private void Start()
    {
        timer = time;
        StartCoroutine("Flicker");
    }

    //Make the light flicker at regular intervals
    private IEnumerator Flicker()
    {
        while (true)
        {
            GetComponent<Light>().enabled = !GetComponent<Light>().enabled;
            do
            {
                // The timer drops by the frame time each frame, and any overshoot is discarded on
                // reset, so each interval lasts at least time; for example, 0.05 at 100 fps is
                // about 5 frames.
                timer -= Time.deltaTime;
                yield return null;
            } while (timer > 0f);
            timer = time;
        }
    }
}
