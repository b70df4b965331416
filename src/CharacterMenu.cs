/*
 * Drives a menu character scene: shortly after start it resets one animator and its rig so they
 * rebuild together, and afterwards it periodically rolls a coin to fire an idle variation on a
 * second animator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Animations.Rigging;

public class CharacterMenu : MonoBehaviour
{
    [SerializeField] float timerMax = 20f;
    float timer;

    [SerializeField] Animator akAnimator;
    [SerializeField] Animator charaAnimator;

    [SerializeField] RigBuilder rigBuilder;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(rigBuilderUnbugCoroutine());
    }

    /// <summary>
    /// After 0.2 s, the yields put disabling, rebuilding and re-enabling on three separate frames.
    /// </summary>
    IEnumerator rigBuilderUnbugCoroutine()
    {
        yield return new WaitForSeconds(0.2f);

        charaAnimator.enabled = false;
        rigBuilder.enabled = false;

        yield return null;

        charaAnimator.Rebind();
        rigBuilder.Build();

        yield return null;

        charaAnimator.enabled = true;
        rigBuilder.enabled = true;
    }

    // Update is called once per frame
    void Update()
    {
        timer += Time.deltaTime;
        if (timer >= timerMax)
        {
            timer = 0;
            // The integer overload of Random.Range excludes the upper bound, so this yields 0 or 1
            // and about half of the timerMax intervals fire the trigger.
            if (Random.Range(0, 2) == 0)
            {
                akAnimator.SetTrigger("Idle2");
            }
        }
    }
}
