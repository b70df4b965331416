/*
 * Exposes a tick value, a count and a list of images to the Inspector; Update performs no work.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class SP_GlitchOnPowerUi : MonoBehaviour
{
    [SerializeField] private float tick;
    [SerializeField] private int count;
    [SerializeField] private List<Image> imgGlitch;

    private void Update()
    {
    }
}
