/*
 * Trigger on the last door: on the server, an object tagged GroundPlayer or Entity that enters or
 * stays asks the parent Airlock to begin its cycle, a request retried every physics step until
 * firstDoorIsClose is false.
 */
using UnityEngine;
using Mirror;

public class AirlockLastDoor : MonoBehaviour
{
    private Airlock parent;

    void Start()
    {
        parent = GetComponentInParent<Airlock>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "GroundPlayer" || other.tag == "Entity")
        {
            if (NetworkServer.active)
                parent.CmdBeginSequences(true);
        }
    }
    private void OnTriggerStay(Collider other)
    {
        if (other.tag == "GroundPlayer" || other.tag == "Entity")
        {
            if (NetworkServer.active)
                parent.CmdBeginSequences(true);
        }
    }
}
