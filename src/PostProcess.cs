/*
 * Keeps a single post-processing volume alive across scene loads and lets other code set or read
 * the alpha of its Lift Gamma Gain gamma and gain. The first instance becomes the static instance,
 * and any later copy destroys its own object.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class PostProcess : MonoBehaviour
{
    public static PostProcess instance;
    Volume volume;
    LiftGammaGain lGG;

    private void Awake()
    {
        volume = GetComponent<Volume>();
        if (instance != null)
        {
            Destroy(this.gameObject);
            return;
        }
        DontDestroyOnLoad(this.gameObject);
        instance = this;
        // Throws when the profile has no LiftGammaGain override, because every setter and getter
        // below dereferences lGG.
        if (!volume.profile.TryGet(out lGG))
            throw new System.NullReferenceException(nameof(lGG));
    }

    public void SetGammaAlpha(float gammaAlpha)
    {
        lGG.gamma.Override(new Vector4(1, 1, 1, gammaAlpha));
    }
    public void SetGainAlpha(float gammaAlpha)
    {
        lGG.gain.Override(new Vector4(1, 1, 1, gammaAlpha));
    }

    public Vector4 GetGainAlpha()
    {
        return lGG.gain;
    }
    public Vector4 GetGammaAlpha()
    {
        return lGG.gamma;
    }
}
