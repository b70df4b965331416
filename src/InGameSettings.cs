/*
 * Settings panel. When shown, it loads sensitivity, gain and gamma into its sliders; when hidden,
 * it writes the sensitivity back to ControlSettingsManager. SetGamma and SetGain push their slider
 * values to PostProcess as soon as they are called.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameSettings : MonoBehaviour
{
    [SerializeField] Slider slideSensi;
    [SerializeField] Slider slideGamma;
    [SerializeField] Slider slideGain;

    private void OnEnable()
    {
        if (ControlSettingsManager.instance != null)
        {
            slideSensi.value = ControlSettingsManager.instance.mouseSentivity;

            // Gain and gamma are read only when both singletons exist, because this check sits
            // inside the sensitivity check.
            if (PostProcess.instance != null)
            {
                // Only the w component of the returned vector is used for the slider.
                slideGain.value = PostProcess.instance.GetGainAlpha().w;
                slideGamma.value = PostProcess.instance.GetGammaAlpha().w;
            }
        }
    }
    private void OnDisable()
    {

        if (ControlSettingsManager.instance != null)
        {
            ControlSettingsManager.instance.mouseSentivity = slideSensi.value;
        }
    }


    public void SetGamma()
    {
        if (PostProcess.instance == null)
        {
            Debug.Log("post procss singleton null ");
            return;
        }
        PostProcess.instance.SetGammaAlpha(slideGamma.value);
    }
    public void SetGain()
    {
        if (PostProcess.instance == null)
        {
            Debug.Log("post procss singleton null ");
            return;
        }
        PostProcess.instance.SetGainAlpha(slideGain.value);
    }

}
