using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AIWorldUI : MonoBehaviour
{
    #region Attributes (1)

    /// <summary>
    /// UI who show the name of an ally
    /// </summary>
    [SerializeField] private TMP_Text playerNameAllyText;

    #endregion Attributes

    #region Public Methods (3)

    // Update is called once per frame
    void Update()
    {
        PlayerNameAllyLook();
    }

    /// <summary>
    ///  Rotate the name of an ally to face the camera
    /// </summary>
    private void PlayerNameAllyLook()
    {
        // LookAt points the text's forward at the camera, which would show it mirrored, so X and Z
        // are negated and Y turned by 180 to read it the right way.
        if (playerNameAllyText.gameObject.activeSelf == true && Camera.main != null)
        {
            playerNameAllyText.transform.LookAt(Camera.main.transform);
            playerNameAllyText.rectTransform.rotation = Quaternion.Euler(new Vector3(-playerNameAllyText.rectTransform.eulerAngles.x, playerNameAllyText.rectTransform.eulerAngles.y + 180, -playerNameAllyText.rectTransform.eulerAngles.z));
        }
    }

    /// <summary>
    /// Getter / Setter of player name text
    /// </summary>
    public void SetActivePlayerNameAllyText(bool _active)
    {
       playerNameAllyText.gameObject.SetActive(_active);
    }
    public void SetPlayerNameAllyText(string _name)
    {
        playerNameAllyText.text = _name;
    }

    #endregion Public Methods
}
