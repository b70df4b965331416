/*
 * Quit confirmation popup: QuitGame calls Application.Quit, and pressing Return invokes
 * enterEvents. Application.Quit has no effect in the Unity editor.
 */
using UnityEngine;

public class MainMenu_Quit_Popup : MonoBehaviour
{
    #region Variables
    [SerializeField] UnityEngine.Events.UnityEvent enterEvents;
    #endregion

    #region Base Methods
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Return))
        {
            enterEvents.Invoke();
        }
    }
    #endregion

    #region Action
    public void QuitGame()
    {
        Application.Quit();
    }
    #endregion
}
