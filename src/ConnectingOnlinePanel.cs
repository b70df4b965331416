/*
 * Shows an animated "Connecting to address" message while a client is active, and as soon as it is
 * no longer active it sends the main menu back to the join panel with a failure message.
 */
using UnityEngine;
using Mirror;

public class ConnectingOnlinePanel : MonoBehaviour
{
    [SerializeField] NetworkManager networkManager = null;
    [SerializeField] MainMenu mainMenu = null;
    [SerializeField] GameObject joinOnlinePanel = null;

    [SerializeField] TMPro.TMP_Text connectingText = null;
    [SerializeField] float pointTimer = 0.5f;
    float defaultPointTimer;

    [SerializeField] NetworkErrorMessage connectionFailedErrorMessage;

    int pointCount = 0;

    private void Start()
    {
        defaultPointTimer = pointTimer;
    }

    void Update()
    {
        // OpenPanel hides whichever panel MainMenu last opened, so this check stops repeating only
        // if that panel was this one.
        if(!NetworkClient.active)
        {
            OnConnectionFailed();
            return;
        }

        pointTimer -= Time.deltaTime;

        if(pointTimer <= 0)
        {
            // Cycles 0, 1, 2; with the fixed " ." the text shows one to three dots, gaining one
            // every pointTimer seconds (0.5 s by default).
            pointCount = (pointCount + 1) % 3;
            pointTimer = defaultPointTimer;
        }

        connectingText.text = "Connecting to " + networkManager.networkAddress + " .";

        for (int i = 0; i < pointCount; ++i)
        {
            connectingText.text += ".";
        }
    }

    void OnConnectionFailed()
    {
        mainMenu.OpenPanel(joinOnlinePanel);
        connectionFailedErrorMessage.EnableMessage("Connection failed !");
    }
}
