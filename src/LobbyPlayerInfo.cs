/*
 * Lobby grid row that displays the name pushed to it by its LobbyPlayer.
 */
using UnityEngine;
using TMPro;

public class LobbyPlayerInfo : MonoBehaviour
{
    [SerializeField] TMP_Text playerNameText = null;

    public void OnPlayerNameChanged(string name)
    {
        playerNameText.text = name;
    }
}
