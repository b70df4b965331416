/*
 * Toggles each listed renderer's material between a high and a low "_Power" value, each element on
 * its own timer, after tinting every material with its element's color at Start. Update starts the
 * Blink coroutine whenever no pass is running. A pass walks all elements, so without a toggle it
 * finishes within the same frame and the next frame starts a new one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BlinkElement
{
    public Renderer renderer;
    public float blinkMax = 1;
    public float blinkMin;
    [HideInInspector] public float curBlink;
    public float emissiveMax;
    [HideInInspector] public bool isBlinking;
    [ColorUsage(true, true)]
    public Color color = Color.white;
}

public class BlinkEmissive : MonoBehaviour
{
    [SerializeField] private List<BlinkElement> elements = new List<BlinkElement>();

    #region Core Logic
    private IEnumerator Blink() {
        foreach (BlinkElement element in elements)
        {
            element.curBlink += Time.deltaTime;
            
            // Each phase lasts blinkMax seconds, except the first, which also includes blinkMin
            // because curBlink starts at 0. With blinkMax 1 and blinkMin 0.5, the first toggle
            // comes at 1.5 s and then one every 1 s.
            if(element.curBlink >= element.blinkMax + element.blinkMin)
            {
                element.isBlinking = !element.isBlinking;
                element.curBlink = element.blinkMin;
                // Pauses this pass for one frame; coroutineStarted stays true meanwhile, so Update
                // starts no new pass.
                yield return element;
            }

            if(element.isBlinking)
            {
                element.renderer.material.SetFloat("_Power", element.emissiveMax);
            }
            else
            {
                element.renderer.material.SetFloat("_Power", .5f);
            }
        }

        coroutineStarted = false;
    }
    #endregion

    #region Unity Callback

    private void Start() {
        //set color
        foreach (BlinkElement element in elements)
        {
            element.renderer.material.SetColor("_Color", element.color);
        }
    }

    private void OnDestroy() {
        // The per-renderer material instances made through .material go with this component.
        foreach (BlinkElement element in elements)
            Destroy(element.renderer.material);
    }

    private bool coroutineStarted;

    private void Update() {
        if(!coroutineStarted) {
            coroutineStarted = true;
            StartCoroutine(Blink());
        }
    }

    #endregion
}
