/*
 * Swaps which settings tab object is visible and greys out a tab button's normal color.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputSettings : MonoBehaviour
{
    [SerializeField] GameObject curTab;
    [SerializeField] Button curBtnTab;
    [SerializeField] Button tabStartFighter;
    [SerializeField] Button tabInfantry;

    Color disableColor = new Color(0.56f, 0.56f, 0.56f, 1f);

    public void SwitchTab(GameObject _tab)
    {
        curTab.SetActive(false);
        _tab.SetActive(true);
        curTab = _tab;

        // curBtnTab is not reassigned here, so every switch recolors the same button.
        ColorBlock _colors = curBtnTab.colors;
        _colors.normalColor = disableColor;
        curBtnTab.colors = _colors;
    }
}
