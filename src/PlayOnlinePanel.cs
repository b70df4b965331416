/*
 * Pre-fills the name field with the stored player name when the panel first starts.
 */
using UnityEngine;
using TMPro;

public class PlayOnlinePanel : MonoBehaviour
{
    [SerializeField] TMP_InputField playerNameInputField = null;

    private void Start()
    {
        playerNameInputField.text = NetworkPlayerData.Instance.PlayerName;
    }
}
