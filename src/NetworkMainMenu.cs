/*
 * Menu controls for the network manager that host or join only when no client is active, cancel an
 * active client, and copy input field text into the address or the stored player name.
 */
using UnityEngine;
using Mirror;
using TMPro;

public class NetworkMainMenu : MonoBehaviour
{

    [SerializeField] NetworkManager manager = null;

    private void Start()
    {
        // Joining targets the local machine until the join field changes this address.
        manager.networkAddress = "localhost";
    }


    public void HostGame()
    {

        if(!NetworkClient.active)
        {
            manager.StartHost();
        }
       
    }

    public void JoinGame()
    {
        if (!NetworkClient.active)
        {
            manager.StartClient();
        }
    }

    public void CancelConnection()
    {
        if (NetworkClient.active)
        {
            manager.StopClient();
        }
    }

    public void UpdateJoinNetworkAddress(TMP_InputField sender)
    {
        manager.networkAddress = sender.text;
    }

    public void UpdatePlayerName(TMP_InputField sender)
    {
        NetworkPlayerData.Instance.PlayerName = sender.text;
    }
}
