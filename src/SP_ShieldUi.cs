/*
 * Resizes a foreground bar to the ship's shield ratio each time eventShield fires. The handler is
 * attached in OnEnable and detached in OnDisable.
 */
using UnityEngine;
using UnityEngine.UI;

public class SP_ShieldUi : MonoBehaviour
{
    [SerializeField] private SP_ShipSystem system;
    [SerializeField] private Image bg;
    [SerializeField] private Image cur;
    private float widthMax;

    private void OnEnable()
    {
        system.eventShield += UpdateShield;
    }

    private void OnDisable()
    {
        system.eventShield -= UpdateShield;
    }

    private void Start()
    {
        // The background's width sets the bar's full length.
        widthMax = bg.rectTransform.rect.width;
    }

    private void UpdateShield(float _newValue)
    {
        // Uses curShield rather than the event argument. For example, 50 / 200 = 0.25 of the
        // background's width.
        float currentPercent = system.curShield / system.settings.shieldMax;
        cur.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, currentPercent * widthMax);
    }
}
