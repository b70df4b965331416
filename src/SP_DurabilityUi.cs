/*
 * Resizes a foreground bar to the ship's durability ratio each time the ship raises
 * eventDurability. Subscribing in OnEnable and unsubscribing in OnDisable ties the listening to
 * the component's active state.
 */
using UnityEngine;
using UnityEngine.UI;

public class SP_DurabilityUi : MonoBehaviour
{
    [SerializeField] private SP_ShipSystem system;
    [SerializeField] private Image bg;
    [SerializeField] private Image cur;
    private float widthMax;

    private void OnEnable()
    {
        system.eventDurability += UpdateDurability;
    }

    private void OnDisable()
    {
        system.eventDurability -= UpdateDurability;
    }

    private void Start()
    {
        // The background's width sets the bar's full length.
        widthMax = bg.rectTransform.rect.width;
    }

    private void UpdateDurability(float _newValue)
    {
        // Reads curDurability directly rather than the event argument. For example, 30 / 120 =
        // 0.25, so a 200 px background gives a 50 px bar.
        float currentPercent = system.curDurability / system.settings.durabilityMax;
        cur.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, currentPercent * widthMax);
    }
}
