/*
 * Keeps one menu panel active at a time: Start shows the start panel and frees the cursor, and
 * OpenPanel hides the current panel before showing the requested one.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour
{
    [SerializeField] GameObject startPanel;
    GameObject curPanel;

    private void Start()
    {
        curPanel = startPanel;
        curPanel.SetActive(true);

        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    public void OpenPanel(GameObject panel)
    {
        curPanel.SetActive(false);
        panel.SetActive(true);
        curPanel = panel;
    }

    public void Quit()
    {
        Application.Quit();
    }
}
