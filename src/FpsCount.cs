/*
 * Shows debug text: once a local NetworkPlayer exists, it activates godObj on the server and
 * starts two loops. Every 0.03 s, one loop writes the frame rate and the other writes the ground
 * player's god-mode flag. Both loops run while the component is active and enabled, and OnEnable
 * starts a fresh chain.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class FpsCount : MonoBehaviour
{

    /// <summary>
    /// One cached wait instance is shared by both loops.
    /// </summary>
    WaitForSeconds timer = new WaitForSeconds(0.03f);

    int cur;

    [SerializeField] TextMeshProUGUI fps;
    [SerializeField] TextMeshProUGUI godMode;

    [SerializeField] GameObject godObj;


    IEnumerator GloCouroutine()
    {
        yield return new WaitUntil(() => NetworkPlayer.Local != null);

        if (NetworkPlayer.Local.isServer)
        {
            godObj.SetActive(true);
        }

        StartCoroutine(GetFps());
        StartCoroutine(GetGod());
    }

    private void OnEnable()
    {
        StartCoroutine(GloCouroutine());
    }

    /// <summary>
    /// Reports false while no ground player exists instead of dereferencing null.
    /// </summary>
    bool Test()
    {
        if (NetworkPlayer.Local.groundPlayer == null)
        {
            return false;
        }
        else
        {
            return NetworkPlayer.Local.groundPlayer.GetGodMode();
        }
        
    }

    IEnumerator GetGod()
    {
        while (isActiveAndEnabled)
        {
            yield return new WaitUntil(() => NetworkPlayer.Local != null);
            // Each pass waits again, so losing the ground player pauses the text rather than
            // throwing.
            yield return new WaitUntil(() => NetworkPlayer.Local.groundPlayer != null);

            godMode.text = "God mode :" + Test();
            yield return timer;
        }
    }

    IEnumerator GetFps()
    {
        while (isActiveAndEnabled)
        {
            // Truncated reciprocal of the smoothed frame time, e.g. 0.016 s gives 62.5, shown as
            // 62.
            cur = (int)(1f / Time.smoothDeltaTime);
            fps.text = "FPS: " + cur;
            yield return timer;
        }
        
    }




}
