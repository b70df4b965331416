/*
 * On each client, shows this AI's synced name as ally text, but only to a local player on the same
 * team, and hides it for enemies. It runs once from OnStartClient. If there is no local player or
 * ground player yet, the text is neither shown nor hidden.
 */
using UnityEngine;
using Mirror;

public class Net_AIWorldUI : NetworkBehaviour
{
    [Header("Name")]
    [SyncVar]
    public string aiName;
    /// <summary>
    /// EntitySpawner writes the name through this property before it spawns the AI.
    /// </summary>
    public string NetworkaiName { get => aiName; set => aiName = value; }

    [Header("World UI")]
    [SerializeField]
    public AIWorldUI worldUI;

    public override void OnStartClient()
    {
        InitWorldUI();
    }

    [Client]
    public void InitWorldUI()
    {
        if (NetworkPlayer.Local == null)
            return;

        if (NetworkPlayer.Local.groundPlayer == null)
            return;

        if (GetComponent<GroundAI>().team == NetworkPlayer.Local.groundPlayer.groundPlayerTeam)
        {
            worldUI.SetPlayerNameAllyText(aiName);
            worldUI.SetActivePlayerNameAllyText(true);
        }
        else
        {
            worldUI.SetActivePlayerNameAllyText(false);
        }
    }
}
