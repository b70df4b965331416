/*
 * Networked lobby entry for each connection. The server keeps each instance in
 * CustomNetworkManager's lobbyPlayerList, and every client spawns a name row in the lobby grid and
 * forwards the synced playerName to it. The local player sends its stored name to the server by
 * command and becomes LobbyPlayer.local. Launching shows the loading screen on all clients, then
 * the server starts the game one second later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mirror;
using UnityEngine;

public class LobbyPlayer : NetworkBehaviour
{
    public static LobbyPlayer local;

    [SerializeField] GameObject playerInfoPrefab = null;
    GameObject playerInfoObject;


    /// <summary>
    /// The hook runs on clients when the server changes the value and relays the new name to the
    /// row.
    /// </summary>
    [SyncVar(hook = nameof(PlayerNameChanged))] public string playerName;
    public string NetworkplayerName { get => playerName; set => playerName = value; }

    public event Action<string> OnPlayerNameChanged = delegate { };


    void PlayerNameChanged(string oldPlayerName, string newPlayerName)
    {
        OnPlayerNameChanged(newPlayerName);
    }





    public override void OnStartServer()
    {
        (NetworkManager.singleton as CustomNetworkManager).lobbyPlayerList.Add(this);
    }

    public override void OnStopServer()
    {
        (NetworkManager.singleton as CustomNetworkManager).lobbyPlayerList.Remove(this);
    }

    IEnumerator LaunchGameCoroutine()
    {
        yield return new WaitForSeconds(1f);

        (NetworkManager.singleton as CustomNetworkManager).LaunchGame();
    }

    [Server]
    public void LaunchGameCallback()
    {
        RpcLaunchGame();

        StartCoroutine(LaunchGameCoroutine());
    } 

    [ClientRpc]
    void RpcLaunchGame()
    {
        // Each RPC copy acts on LobbyPlayer.local, so every client opens its own loading screen,
        // whichever player object received it.
        LobbyPlayer.local.OpenLoadingScreen();
    }

    public override void OnStartClient()
    {
        playerInfoObject = Instantiate(playerInfoPrefab, LobbyMenu.instance.playerInfoList_Grid);
        LobbyPlayerInfo playerInfo = playerInfoObject.GetComponent<LobbyPlayerInfo>();

        // Assignment replaces earlier subscribers with the row's handler, and the immediate call
        // shows the name already synced at spawn.
        OnPlayerNameChanged = playerInfo.OnPlayerNameChanged;
        OnPlayerNameChanged(playerName);
    }

    public override void OnStopClient()
    {
        OnPlayerNameChanged = delegate { };
        Destroy(playerInfoObject);
    }

    public override void OnStartLocalPlayer()
    {
        LobbyPlayer.local = this;

        CmdUpdatePlayerName(NetworkPlayerData.Instance.PlayerName);

        if (isServer)
        {
            LobbyMenu.instance.ClientIsHost();
        }


        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }


    [Command]
    void CmdUpdatePlayerName(string newPlayerName) => NetworkplayerName = newPlayerName;

    [Client]
    void OpenLoadingScreen()
    {
        LobbyLoadingScreen.instance.gameObject.SetActive(true);
    }
}
