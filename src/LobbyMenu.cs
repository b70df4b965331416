/*
 * Lobby UI singleton that shows the launch button for the host, lets the server launch through the
 * local lobby player, and leaves by stopping the host or the client.
 */
using Mirror;
using UnityEngine;
using UnityEngine.UI;

public class LobbyMenu : MonoBehaviour
{
    public static LobbyMenu instance;

    [SerializeField] Button launchButton;

    public RectTransform playerInfoList_Grid;

    void Awake()
    {
        instance = this;
    }

    public void ClientIsHost()
    {
        launchButton.gameObject.SetActive(true);
    }

    public void Launch()
    {
        if (!NetworkServer.active) return;

        LobbyPlayer.local.LaunchGameCallback();
    }

    public void Leave()
    {
        // A host is both server and connected client, so both are stopped together, while a plain
        // client only disconnects.
        if (NetworkServer.active && NetworkClient.isConnected)
        {
            NetworkManager.singleton.StopHost();
        }
        else if(NetworkClient.isConnected)
        {
            NetworkManager.singleton.StopClient();
        }
    }
}
