/*
 * Marks a ship as outside the game area when one of its colliders leaves this trigger, and back
 * inside when one enters, through the SP_ShipSystem on the collider's root; ships without that
 * component are ignored.
 */
using UnityEngine;

public class BorderGame : MonoBehaviour
{
    #region Core Logic

    private void OnTriggerExit(Collider other) {
        if (other.transform.root.tag == "Ship")
        {
            if(other.transform.root.GetComponent<SP_ShipSystem>() != null)
            {
                other.transform.root.GetComponent<SP_ShipSystem>().isExitGameArea = true;
            }
        }
    }

    private void OnTriggerEnter(Collider other) {
        if (other.transform.root.tag == "Ship")
        {
            if (other.transform.root.GetComponent<SP_ShipSystem>() != null)
            {
                other.transform.root.GetComponent<SP_ShipSystem>().isExitGameArea = false;
            }
        }
    }

    #endregion
}
