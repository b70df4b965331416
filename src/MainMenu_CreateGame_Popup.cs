/*
 * Starts hosting through the assigned Mirror NetworkManager and invokes enterEvents when Return is
 * pressed.
 */
using UnityEngine;
using Mirror;
using TMPro;

public class MainMenu_CreateGame_Popup : MonoBehaviour
{
    #region Variables
    [SerializeField] NetworkManager manager;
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

    #region Connection
    public void HostGame()
    {
        // StartHost is skipped while a client is active, so a repeated call during a connection
        // does nothing.
        if (!NetworkClient.active)
            manager.StartHost();
    }
    #endregion
}
