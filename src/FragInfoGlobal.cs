/*
 * Fades out one kill-feed entry: after 2 s, both texts lose 0.5 alpha per second until the killer
 * text drops to 0.1 (about 1.8 s from full alpha), then the entry's GameObject destroys itself.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class FragInfoGlobal : MonoBehaviour
{
    [SerializeField] public TextMeshProUGUI infoFragKiller;
    [SerializeField] public TextMeshProUGUI infoFragKilled;

    IEnumerator StartFade()
    {
        yield return new WaitForSeconds(2f);

        // Only the killer text's alpha ends the loop; the killed text fades at the same rate
        // alongside it.
        while (infoFragKiller.color.a > .1)
        {
            infoFragKiller.color = new Color(infoFragKiller.color.r, infoFragKiller.color.g, infoFragKiller.color.b, infoFragKiller.color.a - Time.deltaTime * .5f);
            infoFragKilled.color = new Color(infoFragKilled.color.r, infoFragKilled.color.g, infoFragKilled.color.b, infoFragKilled.color.a - Time.deltaTime * .5f);
            yield return null;
        }

        Destroy(this.gameObject);

    }


    private void Start()
    {
        StartCoroutine(StartFade());

    }

}
