/*
 * Shows the end-of-match screen: Start writes both team scores and starts a chain that fades in
 * the background, then the title, then the score image. Each step waits until the previous image
 * is exactly white. The score texts are enabled as soon as the score fade starts.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiEndMatchScreen : MonoBehaviour
{

    [SerializeField] Image background;

    [SerializeField] Image title;
    [SerializeField] Image score;

    [SerializeField] float globalSpeedFade;

    [SerializeField] float waitTimeBackGroundFade;
    [SerializeField] float waitTimeTitleFade;
    [SerializeField] float waitTimeScoreFade;

    [SerializeField] TextMeshProUGUI blueScore;
    [SerializeField] TextMeshProUGUI redScore;


    /// <summary>
    /// Each step waits waitTime, then adds deltaTime × globalSpeedFade. At 60 fps with a speed of
    /// 1, that is about 62 steps from 0 to 0.99. A speed of zero never ends the loop and stalls the
    /// whole chain. RGB is forced to white throughout.
    /// </summary>
    IEnumerator FadeAlpha(Image _img, float waitTime)
    {
        while (_img.color.a < .99f)
        {
            yield return new WaitForSeconds(waitTime);
            _img.color = new Color(1, 1, 1, _img.color.a + Time.deltaTime * globalSpeedFade);
        }
        // This exact white is what lets the WaitUntil in GlobalFadeLaunch pass, since the loop
        // stops just short of full alpha.
        _img.color = Color.white;
    }

    IEnumerator GlobalFadeLaunch()
    {
        StartCoroutine(FadeAlpha(background, waitTimeBackGroundFade));

        yield return new WaitUntil(() => background.color == Color.white);

        StartCoroutine(FadeAlpha(title, waitTimeTitleFade));

        yield return new WaitUntil(() => title.color == Color.white);

        StartCoroutine(FadeAlpha(score, waitTimeScoreFade));

        blueScore.enabled = true;
        redScore.enabled = true;

    }

    private void Start()
    {
        StartCoroutine(GlobalFadeLaunch());

        blueScore.text = ClientGameManager.instance.blueTeamPoint.ToString();
        redScore.text = ClientGameManager.instance.redTeamPoint.ToString();
    }

}
