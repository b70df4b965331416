/*
 * Team choice panel: it is hidden on start, and each button joins the local player to a team and
 * then hides the panel.
 */
using UnityEngine;

public class SelectTeam : MonoBehaviour
{
    public GameObject panel;

    void Start()
    {
        panel.SetActive(false);
    }

    public void JoinBlue()
    {
        NetworkPlayer.Local.JoinTeam(Team.BLUE);
        panel.SetActive(false);
    }
    public void JoinRed()
    {
        NetworkPlayer.Local.JoinTeam(Team.RED);
        panel.SetActive(false);
    }
}
