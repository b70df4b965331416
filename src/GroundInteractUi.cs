/*
 * Fills a progress bar for a timed interaction. While a positive duration is supplied each frame,
 * the foreground grows from zero to the background's width, and DisableInteractImg hides both
 * images and resets progress.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class GroundInteractUi : MonoBehaviour
{
    [SerializeField]
    private Image bgInteractImg;
    [SerializeField]
    private Image curInteractImg;   
    [SerializeField]
    private TextMeshProUGUI text;
    private float widthMax;
    private float curWidth;

    void Start()
    {
        // Full width is read once at Start from the background rect.
        widthMax  = bgInteractImg.rectTransform.rect.width;
        curWidth  = 0;
    }

    public void ActivePreview()
    {
        text.enabled = true;
    }
    public void DisablePreview()
    {
        text.enabled = false;
    }

    public void UpdateInteractImg(float time)
    {
        if (time > 0)
        {
            curInteractImg.gameObject.SetActive(true);
            bgInteractImg.gameObject.SetActive(true);
            // Elapsed seconds accumulate only until they pass the duration. With time 2 and 1 s
            // elapsed, res is 0.5 and the bar is half of widthMax.
            if (curWidth <= time)
            {
                curWidth += Time.deltaTime;
            }
            if (curWidth > 0)
            {
                float res = curWidth / time;
                curInteractImg.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, res * widthMax);
            }
        }
    }

    public void DisableInteractImg()
    {
        curWidth  = 0;
        curInteractImg.gameObject.SetActive(false);
        bgInteractImg .gameObject.SetActive(false);
    }
}
