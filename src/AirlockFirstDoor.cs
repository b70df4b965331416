/*
 * Trigger on the first door: on the server, an object tagged GroundPlayer or Entity that enters or
 * stays calls CmdSetIsClose(true) on the parent Airlock, so the close timer keeps restarting while
 * it remains.
 */
using UnityEngine;
using Mirror;

public class AirlockFirstDoor : MonoBehaviour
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
                parent.CmdSetIsClose(true);
        }
    }
    private void OnTriggerStay(Collider other)
    {
        if (other.tag == "GroundPlayer" || other.tag == "Entity")
        {
            if (NetworkServer.active)
                parent.CmdSetIsClose(true);
        }
    }
}
