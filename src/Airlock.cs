/*
 * Runs a two-door airlock on a networked object. The server decides when the first door shuts and
 * when a cycle starts, and every peer animates the doors, smoke and lights each frame from the
 * synced flags. Trigger scripts on the doors call CmdSetIsClose and CmdBeginSequences on the
 * server. A cycle waits for isClose; then smoke plays, the lights spin for timeToDepress seconds,
 * and the last door lowers until the server ends the cycle and the door rises again.
 */
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class Airlock : NetworkBehaviour
{
    //for the first door
    [Header("FirstDoor")]
    [SerializeField]
    private GameObject firstDoorVisual;
    /// <summary>
    /// firstDoorMax and firstDoorMin are world heights that bound the travel of both the first and
    /// the last door.
    /// </summary>
    [SerializeField]
    private float firstDoorMax;
    [SerializeField]
    private float firstDoorMin;
    [SerializeField]
    private float timeToClose;
    [SyncVar] public bool firstDoorIsClose = false;
    private float curTimeToClose;
    /// <summary>
    /// Only the server sets this: it is true while the first door, with firstDoorIsClose false,
    /// sits at or above firstDoorMax, and the cycle waits on it.
    /// </summary>
    [SyncVar] bool isClose = false;

    //for the last door
    [Space, Header("LastDoor")]
    [SerializeField]
    private GameObject lastDoorVisual;
    [SyncVar] public bool beginSequences = false;

    //for the lights
    [Space, Header("Light")]
    [SerializeField]
    private List<GameObject> lights;
    [SerializeField]
    private float intensityMax = 10f;
    [SerializeField]
    private float rotationSpeed = 150f;

    //for the other stuff
    [Space, Header("Miscs")]
    [SerializeField]
    private List<GameObject> smokes;
    [SerializeField]
    private GameObject indicator;
     
    [SerializeField]
    private float doorSpeed;
    [SerializeField]
    private float timeToDepress;
    private float curTimeToDepress;

    private bool activeLights;
    [SerializeField]
    private bool activeSmoke;

    [Server]
    public void CmdSetIsClose(bool value)
    {
        if (isServer && NetworkServer.active)
        {
            // The call is ignored while a cycle runs. Each call restarts both timers, so repeated
            // calls from a trigger keep the first door shut until timeToClose passes with no call.
            if (!beginSequences)
            {
                firstDoorIsClose = value;
                curTimeToClose = 0f;
                curTimeToDepress = 0f;
            }
        }
    }


    [Server]
    public void CmdBeginSequences(bool value)
    {
        if (NetworkServer.active && !firstDoorIsClose)
            beginSequences = value;
    }

    private void OpenCloseFirstDoor()
    {
        if (firstDoorIsClose)
        {
            // Each frame moves the door by doorSpeed * Time.deltaTime, so it can stop up to one
            // step past a limit; with doorSpeed 2 at 50 fps the step is 0.04.
            if (firstDoorVisual.transform.position.y > firstDoorMin)
            {
                firstDoorVisual.transform.Translate(new Vector3(0, -doorSpeed * Time.deltaTime, 0f));
            }
        }
        else
        {
            if (firstDoorVisual.transform.position.y < firstDoorMax)
            {
                firstDoorVisual.transform.Translate(new Vector3(0, doorSpeed * Time.deltaTime, 0f));
                if(isServer)
                    isClose = false;
            }
            else if (firstDoorVisual.transform.position.y >= firstDoorMax)
            {
                if(isServer)
                    isClose = true;
            }
        }

        // Only the server times the close: once curTimeToClose passes timeToClose,
        // CmdSetIsClose(false) clears the flag and zeroes the timer, unless a cycle is running.
        if (isServer && NetworkServer.active)
        {
            curTimeToClose += Time.deltaTime;
            if (curTimeToClose > timeToClose)
            {
                CmdSetIsClose(false);
            }
        }
    }

    private void BeginAirlockSequences()
    {
        if (beginSequences)
        {
            if (isClose)
            {
                // The timer is zero only until the first frame of a cycle has run, and PlaySmoke
                // clears activeSmoke, so smoke and lights start once per arming by Update.
                if (curTimeToDepress <= 0f)
                {
                    if (activeSmoke)
                    {
                        PlaySmoke();
                        activeLights = true;
                    }
                }

                // Example: with timeToDepress 3 the lights stay on for three seconds while the
                // last door holds; then they switch off and the door lowers until it reaches
                // firstDoorMin.
                if (lastDoorVisual.transform.position.y > firstDoorMin)
                {
                    curTimeToDepress += Time.deltaTime;
                    if (curTimeToDepress > timeToDepress)
                    {
                        activeLights = false;
                        lastDoorVisual.transform.Translate(new Vector3(0, -doorSpeed * Time.deltaTime, 0f));
                    }
                }
                else if (lastDoorVisual.transform.position.y <= firstDoorMin)
                {
                    if (isServer && NetworkServer.active)
                    {
                        beginSequences = false;
                        firstDoorIsClose = false;
                    }
                }
            }
        }

        if (!beginSequences)
        {
            if (lastDoorVisual.transform.position.y < firstDoorMax)
            {
                lastDoorVisual.transform.Translate(new Vector3(0, doorSpeed * Time.deltaTime, 0f));
            }
        }
    }

    private void ActiveLight()
    {
        if (activeLights)
        {
            foreach(GameObject light in lights)
            {
                light.SetActive(true);
                // Intensity rises by 10 per second until it reaches intensityMax, possibly one
                // frame's step past it, while the light's parent spins about its up axis at
                // rotationSpeed degrees per second.
                if (light.GetComponent<Light>().intensity < intensityMax)
                    light.GetComponent<Light>().intensity += 10 * Time.deltaTime;
                light.transform.parent.transform.Rotate(Vector3.up * rotationSpeed * Time.deltaTime);
            }

            indicator.GetComponent<MeshRenderer>().material.color = Color.red;
        }
        else
        {
            foreach (GameObject light in lights)
            {
                if (light.GetComponent<Light>().intensity <= 0)
                    light.SetActive(false);
                else
                    light.GetComponent<Light>().intensity -= 10 * Time.deltaTime;
            }
            indicator.GetComponent<MeshRenderer>().material.color = Color.green;
        }

    }

    private void PlaySmoke()
    {
        foreach (GameObject smoke in smokes)
        {
            smoke.GetComponentInChildren<ParticleSystem>().Play();
        }
        // Clearing the flag plays the smoke once per arming; Update sets it again.
        activeSmoke = false;
    }

    private void Update()
    {
        // Re-arms the smoke and the depressurisation timer whenever the first door is shutting and
        // no sequence is running; clients never get the server's timer reset.
        if (!beginSequences && firstDoorIsClose)
        {
            activeSmoke = true;
            curTimeToDepress = 0f;
        }
        // Order matters: the first door updates isClose before the cycle reads it, and the cycle
        // sets activeLights before the lights read it.
        OpenCloseFirstDoor();
        BeginAirlockSequences();
        ActiveLight();
    }
}
