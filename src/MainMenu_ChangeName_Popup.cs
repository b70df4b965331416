/*
 * Backs the player-name popup. It fills the field from NetworkPlayerData.Instance.PlayerName,
 * passes edited text to ChangePlayerName, and invokes enterEvents when Return is pressed.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class MainMenu_ChangeName_Popup : MonoBehaviour
{
    #region Variables
    [SerializeField] TMP_InputField nameInputField;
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

    #region Name
    public void InitNameInputField()
    {
        nameInputField.text = NetworkPlayerData.Instance.PlayerName;
    }

    /// <summary>
    /// Passes the text exactly as typed; this method does no checking of its own.
    /// </summary>
    public void ChangeName(TMP_InputField _inputField)
    {
        NetworkPlayerData.Instance.ChangePlayerName(_inputField.text);
    }
    #endregion
}
