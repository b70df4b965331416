using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class SP_BoostUi : MonoBehaviour
{
    [SerializeField] private PlayerShipController playerShipController;
    [SerializeField] private Image bg;
    [SerializeField] private Image cur;
    private float height;

    void Start()
    {
        // The full background height is cached once, so resizing later will not rescale the gauge.
        height = bg.rectTransform.rect.height;
    }

    // Update is called once per frame
    void Update()
    {
        if(playerShipController.GetComponent<Mirror.NetworkIdentity>().hasAuthority)
        {
            // At full boost the bar takes the full height. For example, 30 of 100 boost with a
            // height of 200 gives 60.
            if(playerShipController.curBoost < playerShipController.boostAmount)
            {
                float heightCur = playerShipController.curBoost / playerShipController.boostAmount * height;
                cur.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, heightCur);
            }
            else
            {
                cur.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
            }
        }
    }
}
