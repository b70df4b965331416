/*
 * Ship slot button panel that refreshes according to the slot type it is accessed by. Only the
 * pilot case does any work. It reads the current pilot from the SP_ShipSystem on the root object
 * and labels the pilot button with the pilot's name in red, or with None in green when the seat is
 * free.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SetButtonShipSlotUi : MonoBehaviour
{
    
    public PlayerInteractShip.TypeSlot accessingBy;
    [Tooltip("if the current ship link with this Ui can have turret")]
    [SerializeField] bool hasTurret;
    [Tooltip("if the current ship link with this Ui can have place slot")]
    [SerializeField] bool hasPlace;
#region pilotUi

    [SerializeField] Button pilotBtn;
    [SerializeField] List<Button> turretBtns;
    [SerializeField] List<Button> placeBtns;

#endregion

        public void Refresh()
    {
        switch (accessingBy)
        {
            case PlayerInteractShip.TypeSlot.NOTHING:
                break;
            case PlayerInteractShip.TypeSlot.PILOT:
                // SP_ShipSystem must sit on this transform's root object, and it is looked up
                // again to read the name.
                if (transform.root.GetComponent<SP_ShipSystem>().NetworkcurrentPilot != null)
                {
                    pilotBtn.GetComponentInChildren<Text>().text = transform.root.GetComponent<SP_ShipSystem>().NetworkcurrentPilot.name;
                    // Red marks an occupied seat and green a free one; the first Image found on
                    // the button or its children is recolored, and that can be the button's own
                    // image.
                    pilotBtn.GetComponentInChildren<Image>().color = Color.red;
                }
                else
                {
                    pilotBtn.GetComponentInChildren<Text>().text = "None";
                    pilotBtn.GetComponentInChildren<Image>().color = Color.green;
                }
                break;
            case PlayerInteractShip.TypeSlot.GUNNER:
                break;
            case PlayerInteractShip.TypeSlot.PLACE:
                break;
            default:
                break;
        }
    }
}
