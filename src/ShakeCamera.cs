/*
 * Shakes the object's local position for a set time whenever Shaking is called, then eases it back
 * to the position it had at Start.
 */
using UnityEngine;

public class ShakeCamera : MonoBehaviour
{
    [SerializeField] private Vector3 originalPos;
    [SerializeField] private bool isShacking;

    private float elapsed;
    private float duration;
    private float magnitude;

    #region Core Logic

    private void Start() {
        originalPos = transform.localPosition;
    }

    public void Shaking(float _duration, float _magnitude) {
        elapsed = 0;
        duration = _duration;
        magnitude = _magnitude;
    }

    #endregion
    #region Unity Callback

    private void Update() {
        if(elapsed < duration)
        {
            // Offsets add up frame after frame, so the position wanders: a magnitude of 0.2 allows
            // up to ±0.1 per axis each frame.
            float x = UnityEngine.Random.Range(-.5f, .5f) * magnitude;
            float y = UnityEngine.Random.Range(-.5f, .5f) * magnitude;

            transform.localPosition += new Vector3(x, y, 0);
            elapsed += Time.deltaTime;
            isShacking = true;
        }

        if(elapsed >= duration)
        {
            isShacking = false;
        }

        if(!isShacking) {
            // Closes 2 × deltaTime of the remaining gap each frame (about 3% at 60 fps), so the
            // return slows as it nears originalPos.
            transform.localPosition = Vector3.Lerp(transform.localPosition, originalPos, 2 * Time.deltaTime);
        }
    }

    #endregion
}
