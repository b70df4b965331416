/*
 * Runs the world-space name labels above a player. Each visible label is turned every frame to
 * face the main camera. The enemy label is revealed only while the local player aims down sights
 * at this player's root object. When that stops, a coroutine waits half a second, fades the enemy
 * label's alpha out and then deactivates it. Update handles visibility before facing, so a label
 * switched on this frame is also turned toward the camera in the same frame.
 */
using System.Collections;
using UnityEngine;
using TMPro;

public class GroundWorldUI : MonoBehaviour
{
    [SerializeField]
    private TMP_Text playerNameAllyText;
    [SerializeField]
    private TMP_Text playerNameEnemyText;

    public bool      isEnemy;

    private Coroutine playerNameEnemyAlphaProcess;

    void Update()
    {
        PlayerNameAllyLook();
        PlayerEnemyIsLook();
        PlayerNameEnemyLook();
    }

    void PlayerNameAllyLook()
    {
        if (playerNameAllyText.gameObject.activeSelf && Camera.main != null)
        {
            playerNameAllyText.transform.LookAt(Camera.main.transform);
            // LookAt points the label's forward at the camera, which shows the text mirrored.
            // Adding 180 on Y and negating X and Z turns the readable side toward the camera.
            playerNameAllyText.rectTransform.rotation = Quaternion.Euler(new Vector3(-playerNameAllyText.rectTransform.eulerAngles.x
                , playerNameAllyText.rectTransform.eulerAngles.y + 180, -playerNameAllyText.rectTransform.eulerAngles.z));
        }
    }

    void PlayerNameEnemyLook()
    {
        if (playerNameEnemyText.gameObject.activeSelf && Camera.main != null)
        {
            playerNameEnemyText.transform.LookAt(Camera.main.transform);
            playerNameEnemyText.rectTransform.rotation = Quaternion.Euler(new Vector3(-playerNameEnemyText.rectTransform.eulerAngles.x
                , playerNameEnemyText.rectTransform.eulerAngles.y + 180, -playerNameEnemyText.rectTransform.eulerAngles.z));
        }
    }

    void PlayerEnemyIsLook()
    {
        // Allies never show the enemy label through this path; SetIsEnemy decides which mode
        // applies.
        if (!isEnemy)
            return;

        if (NetworkPlayer.Local == null)
        {
            return;
        }

        if (NetworkPlayer.Local.groundPlayer == null)
        {
            return;
        }

        // Both conditions are needed: looking at this player without aiming, or aiming at someone
        // else, falls through to the fade branch.
        if (NetworkPlayer.Local.groundPlayer.otherPlayerLooked == transform.root.gameObject && NetworkPlayer.Local.groundPlayer.weaponController.isADS)
        {
            if (playerNameEnemyAlphaProcess != null)
            {
                // Looking back during a fade cancels it, so the label returns to full alpha
                // instead of hiding.
                StopCoroutine(playerNameEnemyAlphaProcess);
                playerNameEnemyAlphaProcess = null;
            }
            SetActivePlayerNameEnemy(true);
            Color newColor = new Color(playerNameEnemyText.color.r, playerNameEnemyText.color.g, playerNameEnemyText.color.b, 1);
            // Eases alpha toward 1 at rate 10 per second, reaching near-opaque within a few
            // frames.
            playerNameEnemyText.color = Color.Lerp(playerNameEnemyText.color, newColor, Time.deltaTime * 10);
        }
        else if(playerNameEnemyText.gameObject.activeSelf && playerNameEnemyAlphaProcess == null)
        {
            playerNameEnemyAlphaProcess =  StartCoroutine(DecreasePlayerNameEnemyAlphaCoroutine());
        }
        
    }

    IEnumerator DecreasePlayerNameEnemyAlphaCoroutine()
    {
        yield return new WaitForSeconds(0.5f);
        Color finalColor = new Color(playerNameEnemyText.color.r, playerNameEnemyText.color.g,
        playerNameEnemyText.color.b, 0);
        // A lerp toward 0 never reaches it exactly, so the loop stops at 0.1 and the label is then
        // deactivated outright.
        while(playerNameEnemyText.color.a > 0.1f)
        {
            playerNameEnemyText.color = Color.Lerp(playerNameEnemyText.color, finalColor, Time.deltaTime * 4);
            yield return null;
        }
        SetActivePlayerNameEnemy(false);
        playerNameEnemyAlphaProcess = null;
    }

    public void SetActivePlayerNameAllyText(bool _active)
    {
        playerNameAllyText.gameObject.SetActive(_active);
    }

    public void SetPlayerNameAllyText(string _name)
    {
        playerNameAllyText.text = _name;
    }

    public void SetActivePlayerNameEnemy(bool _active)
    {
        playerNameEnemyText.gameObject.SetActive(_active);
    }

    public void SetPlayerNameEnemyText(string _name)
    {
        playerNameEnemyText.text = _name;
    }

    public void SetIsEnemy(bool _isEnemy)
    {
        isEnemy = _isEnemy;
    }
}
