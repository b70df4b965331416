/*
 * Lets an AI entity board a ship through a trigger collider on the ship. When a matching entity
 * enters, its interact component is asked to enter the ship.
 */
using UnityEngine;
using Mirror;

public class AIEnterCockpit : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        // Boarding needs all of these: an "Entity" tag, the same team as the parent ship, an empty
        // pilot seat, this trigger's parent as the AI's current target, and the AI's permission
        // flag.
        if (other.tag == "Entity" &&
            other.GetComponent<GroundAI>().team == GetComponentInParent<SP_ShipSystem>().team &&
            GetComponentInParent<SP_ShipSystem>().NetworkcurrentPilot == null &&
            other.GetComponent<GroundAI>().currentTarget == gameObject.transform.parent.gameObject &&
            other.GetComponent<GroundAI>().canEnterShip)
        {
            // The root object is passed, so the whole ship is entered, not just this trigger
            // child.
            other.GetComponent<AIIneractShip>().CmdEnterShip(transform.root.gameObject);
        }
    }
}
