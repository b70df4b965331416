using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;

/// <summary>
/// This class is the central class for every server side Game logic
/// </summary>
public class ClientGameManager : NetworkBehaviour
{

    /// <summary>
    /// Set in OnStartServer and OnStartClient, cleared in OnStopClient.
    /// </summary>
    public static ClientGameManager instance;

    /// <summary>
    /// Indicate the state of the end of the game
    /// </summary>
    [SyncVar] public bool gameEnd;

    /// <summary>
    /// Hooks run on clients when the value syncs, then forward the new value to UI listeners
    /// through the events below.
    /// </summary>
    [SyncVar(hook = nameof(BlueTeamPointChange))] public int blueTeamPoint;
    [SyncVar(hook = nameof(RedTeamPointChange))] public int redTeamPoint;

    [Header("Team Point")]
    public int maxTeamPoint = 3;

    [SyncVar] public Team winningTeam = Team.NONE;

    public event Action<int> OnBlueTeamPointChange;
    public event Action<int> OnRedTeamPointChange;

    private void BlueTeamPointChange(int _prev, int _cur)
    {
        OnBlueTeamPointChange?.Invoke(_cur);
    }
    private void RedTeamPointChange(int _prev, int _cur)
    {
        OnRedTeamPointChange?.Invoke(_cur);
    }

    /// <summary>
    /// Both pools start full on the server; clients receive them through the SyncVars.
    /// </summary>
    public override void OnStartServer()
    {
        instance = this;
        blueTeamPoint = maxTeamPoint;
        redTeamPoint = maxTeamPoint;
    }
    public override void OnStartClient()
    {
        instance = this;
    }
    public override void OnStopClient()
    {
        instance = null;
    }

    /// <summary>
    /// This method decrease the team points with players informations
    /// </summary>
    [Server]
    public void DecreaseTeamPoint(ref NetworkPlayer _np)
    {
        // Once either pool is empty the match is over, so later deaths neither lower a pool nor
        // start a second end sequence.
        if (blueTeamPoint <= 0 || redTeamPoint <= 0) return;

        if (_np.playerTeam == Team.BLUE) blueTeamPoint --;
        else if (_np.playerTeam == Team.RED) redTeamPoint --;

        CheckTeamWin(_np);
    }
    /// <summary>
    /// This method decrease the team points without players informations
    /// </summary>
    [Server]
    public void DecreaseTeamPoint(int _nbPts, Team _team)
    {
        // Same end-of-match guard as the overload above. _nbPts is not clamped, so a pool may go
        // below zero until CheckTeamWin sets it back to 0.
        if (blueTeamPoint <= 0 || redTeamPoint <= 0) return;

        switch (_team)
        {
            case Team.BLUE: blueTeamPoint -= _nbPts;break;
            case Team.RED: redTeamPoint -= _nbPts;break;
        }

        // The end screen RPC is sent through the local NetworkPlayer because this overload has no
        // player to use.
        CheckTeamWin(NetworkPlayer.Local);
    }

    /// <summary>
    /// This method check if a team has lose
    /// </summary>
    [Server]
    private void CheckTeamWin(NetworkPlayer _np)
    {
        // Blue is checked first, so if both pools reach zero together Red wins. The pool is set to
        // 0 so clients never see a negative count.
        if (blueTeamPoint <= 0)
        {
            gameEnd = true;
            blueTeamPoint = 0;
            winningTeam = Team.RED;
            StartCoroutine(TransitionLobby(_np, Team.RED));
        }
        else if (redTeamPoint <= 0)
        {
            gameEnd = true;
            redTeamPoint = 0;
            winningTeam = Team.BLUE;
            StartCoroutine(TransitionLobby(_np, Team.BLUE));
        }
    }

    [Server]
    private IEnumerator TransitionLobby(NetworkPlayer _np, Team _winningTeam)
    {
        _np.RpcEndOfMatchScreen(_winningTeam);

        // Seventeen seconds gives the end-of-match camera sequence time to play before everyone
        // goes back to the lobby.
        yield return new WaitForSeconds(17f);
        (NetworkManager.singleton as CustomNetworkManager).LaunchLobby();
    }
}
