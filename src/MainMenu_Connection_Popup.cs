/*
 * While this popup is enabled, invokes connectionFailedEvents on every frame in which Mirror's
 * NetworkClient is not active.
 */
using UnityEngine;
using Mirror;

public class MainMenu_Connection_Popup : MonoBehaviour
{
    #region Variables
    [SerializeField] NetworkManager manager;
    [SerializeField] UnityEngine.Events.UnityEvent connectionFailedEvents;

    #endregion

    #region Base Methods
    private void Update()
    {
        if (!NetworkClient.active)
        {
            connectionFailedEvents.Invoke();
            return;
        }


    }
    #endregion
}
