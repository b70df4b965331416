/*
 * On start, hides every object in currentSlot and shows only the one whose index equals the
 * numeric value of the where ship type.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChangeSlotUi : MonoBehaviour
{
    public enum ShipType {
        FIGHTER,
        DROP_SHIP,
        BOMBER
    };

    public GameObject changeSlotParent;
    public ShipType where;
    public List<GameObject> currentSlot;

    private void Start()
    {
        for (int i = 0; i < currentSlot.Count; i++)
        {
            currentSlot[i].SetActive(false);
        }
        // The enum value is used as a list index, so FIGHTER is 0, DROP_SHIP is 1 and BOMBER is 2,
        // and the list must follow that order.
        currentSlot[((int)where)].SetActive(true);
    }
    private void Update()
    {
    }
}
