/*
 * Stores the index of the selected main button, starting from the configured default on Start; no
 * button styling happens here.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainButtonManager : MonoBehaviour
{
    [SerializeField] int defaultSelectedButton;
    int selectedButton;

    [SerializeField] List<Button> buttonList = new List<Button>();

    // Start is called before the first frame update
    void Start()
    {
        SelectButton(defaultSelectedButton);
    }

    public void SelectButton(int _buttonID)
    {
        selectedButton = _buttonID;
    }
}
