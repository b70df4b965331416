/*
 * On enable, waits until the client game manager reports a winning team, then spawns the victory
 * prefab under this object if it matches the local player's team, and the loss prefab otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiEndGame : MonoBehaviour
{

    [SerializeField] GameObject victoryObj;
    [SerializeField] GameObject looseObj;


    IEnumerator StartWLTeam()
    {
        yield return new WaitUntil(() => ClientGameManager.instance.winningTeam != Team.NONE);

        if (ClientGameManager.instance.winningTeam == NetworkPlayer.Local.playerTeam)
        {
            Instantiate(victoryObj, transform);

        }
        else
        {
            Instantiate(looseObj, transform);
        }

    }

    /// <summary>
    /// Each enable starts a new wait, so re-enabling after a result spawns another panel.
    /// </summary>
    private void OnEnable()
    {
        StartCoroutine(StartWLTeam());
    }


}
