/*
 * One scoreboard row. Its handlers write a player's ping, name, kills and deaths into text fields,
 * and move the row under the preview object of the player's team.
 */
using UnityEngine;
using TMPro;

public class ScoreboardPlayerInfo : MonoBehaviour
{
    [SerializeField] private TMP_Text pingText;
    [SerializeField] private TMP_Text nameText;
    [SerializeField] private TMP_Text killText;
    [SerializeField] private TMP_Text deathText;

    public void OnPlayerTeamChanged(Team playerTeam)
    {
        // Reparenting moves the row into the team's container; any team other than blue or red
        // goes to the fallback object from SelectTeamPreview.
        transform.SetParent(SelectTeamPreview.instance.GetTeamPreviewObject(playerTeam).transform);
    }
    public void OnPlayerPingChanged(float playerPing)
    {
        pingText.text = playerPing.ToString();
    }
    public void OnPlayerNameChanged(string playerName)
    {
        nameText.text = playerName;
    }
    public void OnPlayerKillChanged(int playerKill)
    {
        killText.text = playerKill.ToString();
    }
    public void OnPlayerDeathChanged(int playerDeath)
    {
        deathText.text = playerDeath.ToString();
    }
}
