/*
 * Plays a flash-bang effect: FadeBang starts the audio unless it is already playing, then runs a
 * coroutine that turns img fully white while RemainImage grabs the screen into imgRemaining as a
 * half-alpha afterimage. After a half-second hold, both images fade each frame, the afterimage at
 * a third of the white's rate. When the white is gone, both images are cleared and the audio is
 * stopped.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FlashBangUi : MonoBehaviour
{


    [SerializeField] Image img;

    [SerializeField] Image imgRemaining;

    [SerializeField] AudioSource audio;

    /// <summary>
    /// Alpha removed from img per second. For example, 2 empties the white in about 0.5 s after the
    /// hold, while the afterimage drops from 0.5 to about 0.17 and is then cleared.
    /// </summary>
    float revertFadeWhiteCoef;

    Texture2D captured;

    Color customFade = new Color(0f, 0f, 0f, 0.5f);

    IEnumerator FadeBangCoroutine(float _revertFade)
    {

        // Runs alongside this coroutine; both wait for the end of the same frame, so the
        // screenshot is taken before the white is applied.
        StartCoroutine(RemainImage());

        yield return new WaitForEndOfFrame();

        revertFadeWhiteCoef = _revertFade;
        img.color = UnityEngine.Color.white;
        imgRemaining.color = customFade;

        yield return new WaitForSeconds(.5f);

        while (img.color.a > .00001f)
        {
            img.color = new UnityEngine.Color(1, 1, 1, img.color.a - Time.deltaTime * revertFadeWhiteCoef);
            // Only the alpha carries over from customFade: after the first loop frame the
            // afterimage tint is white.
            imgRemaining.color = new UnityEngine.Color(1, 1, 1, imgRemaining.color.a - Time.deltaTime * (revertFadeWhiteCoef / 3));

            yield return null;
        }

        img.color = UnityEngine.Color.clear;
        imgRemaining.color = UnityEngine.Color.clear;

        audio.Stop();
    }

    IEnumerator RemainImage()
    {
        yield return new WaitForEndOfFrame();
        // ReadPixels needs the end-of-frame wait above. A new texture is created on each call, so
        // the previous one and its sprite are released first.
        if (captured != null) { Destroy(captured); Destroy(imgRemaining.sprite); }
        Texture2D t = captured = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        t.ReadPixels(new UnityEngine.Rect(0, 0, Screen.width, Screen.height), 0, 0);
        t.Apply();
        imgRemaining.sprite = Sprite.Create(t, new UnityEngine.Rect(0, 0, Screen.width, Screen.height), new Vector2(.5f, .5f), 100.0f);
    }

    public void FadeBang(float _coef)
    {
        // A repeat bang does not restart the sound, but it does start another fade coroutine.
        if (!audio.isPlaying) { audio.Play(); }
        
        StartCoroutine(FadeBangCoroutine(_coef));
    }
}
