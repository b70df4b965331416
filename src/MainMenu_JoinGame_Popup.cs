/*
 * Joins a game as a Mirror client at the address held in the static ipAddress, which the input
 * field shows and edits; pressing Return invokes enterEvents.
 */
using UnityEngine;
using Mirror;
using TMPro;

public class MainMenu_JoinGame_Popup : MonoBehaviour
{
    #region Variables
    [SerializeField] NetworkManager manager;
    [SerializeField] TMP_InputField ipAddressInputField;
    [SerializeField] UnityEngine.Events.UnityEvent enterEvents;

    /// <summary>
    /// Static, so the last address typed is shared by every instance and outlives this object; it
    /// starts as "localhost".
    /// </summary>
    private static string ipAddress = "localhost";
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
    public void JoinGame()
    {
        // Ignored while a client is already active, so pressing Return again during a connection
        // does not start another client.
        if (!NetworkClient.active)
        {
            manager.networkAddress = ipAddress;
            manager.StartClient();
        }
    }
    #endregion

    #region IP Address InputField

    public void InitIPAddressInputField()
    {
        ipAddressInputField.text = ipAddress;
    }



    /// <summary>
    /// Stored exactly as typed and used by the next JoinGame.
    /// </summary>
    public void ChangeIPAddress(TMP_InputField _sender)
    {
        ipAddress = _sender.text;
    }
    #endregion
}
