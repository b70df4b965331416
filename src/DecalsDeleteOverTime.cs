/*
 * Counts down timeToDelete seconds and destroys the decal object when the countdown reaches zero.
 * The countdown is paused while any parent carries a DecalsDeleteWrapper.
 */
using UnityEngine;

/// <summary>
/// Delete DecalsObject (don't use if you have DecalsDeleteWrapper)
/// </summary>

public class DecalsDeleteOverTime : MonoBehaviour
{
    private float curTime;
    [SerializeField] private float timeToDelete = 4f;

    private void Start()
    {
        curTime = timeToDelete;
    }
    void Update()
    {
        // Checked every frame, so the countdown resumes if the object is later moved out from
        // under a wrapper.
        if(GetComponentInParent<DecalsDeleteWrapper>() == null)
        {
            curTime -= Time.deltaTime;

            if (curTime <= 1f)
            {
                if (curTime <= 0f)  
                {
                    Destroy(gameObject);
                }
            }
        }
    }
}
