/*
 * Networked death-camera object, linked to a NetworkPlayer through a synced GameObject reference.
 * On the owning client it places the camera at the player's stored death pose, picks the killer
 * and marks the player DEAD. It then keeps the camera aimed at the killer and shows the death
 * screen. On the server it counts down deadTime and then asks ServerGameManager to respawn the
 * player.
 */
using Mirror;
using UnityEngine;

public class DeadPlayer : NetworkBehaviour
{
    [SerializeField] private float deadTime = 3.0f;
    [SerializeField] public Camera deadCam;
    [SerializeField] public GameObject canvasDeadScrenn;

    public GameObject killer;

    [SyncVar]
    public GameObject networkPlayerGO;

    public NetworkPlayer networkPlayer;
    private bool killedShip;

    public override void OnStartClient() {
        networkPlayer = networkPlayerGO.GetComponent<NetworkPlayer>();
        networkPlayer.deadPlayer = this;

        if (hasAuthority) // if this is the local player
        {
            deadCam.transform.position = networkPlayer.deathCamPosition;
            deadCam.transform.rotation = networkPlayer.deathCamRotation;

            // A recorded attacker in a ship takes precedence over lastAttacker.
            if (networkPlayer.lastAttackerInShip != null)
            {
                killedShip = true;
                killer = networkPlayer.lastAttackerInShip;
            }
            else
            {
                killedShip = false;
                killer = networkPlayer.lastAttacker;
            }

            networkPlayer.ChangePlayerState(PlayerState.DEAD);
        }
    }

    public override void OnStopClient() {
        if(networkPlayer != null)
        {
            networkPlayer.deadPlayer = null;
        }
    }

    private void Update() {
        if(hasAuthority && killer != null) {
            if (!killedShip)
            {
                // Aims one unit above the killer's position.
                Vector3 killerHeadPos = killer.transform.position;
                killerHeadPos.y += 1;

                deadCam.transform.LookAt(killerHeadPos);
            }
            else
            {
                Vector3 killerHeadPos = killer.transform.position;
                killerHeadPos.y += 1;

                deadCam.transform.LookAt(killerHeadPos);
                // Also drifts backward at 2 units per second along this object's forward axis, not
                // the camera's.
                deadCam.transform.Translate(-transform.forward * 2 * Time.deltaTime, Space.World);
            }

            if(!canvasDeadScrenn.activeSelf)
            {
                canvasDeadScrenn.SetActive(true);
            }
        }

        if(isServer) {
            deadTime -= Time.deltaTime;

            // With the default of 3 s, this fires after about three seconds of server frames.
            if(deadTime <= 0) {
                ServerGameManager.instance.RespawnPlayer(networkPlayer);
            }
        }
    }
}
